#region using ...
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common;
using NorveNex.Models;
#endregion // using ...

namespace CyvaVan.ADO
{
    /// <summary> Class to work with SQL database tables </summary>
    public class PrepareComplianceKerberosAuthTable : PrepareSqlTables
    {
        ///<summary>Constructor</summary>
        public PrepareComplianceKerberosAuthTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH") { }

        /// <summary> Returns name of table (or view) to check its existance </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceKerberosAuthTable).Name; }

        /// <summary> Returns array of strings to execute script to generate empty table </summary>
        protected override string[] GetCreationScript() { return new List<string>() {
    @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[USERNAME_VC256] [nvarchar](256) NULL,
	[REALM_NAME_VC256] [nvarchar](256) NULL,
	[USER_ID_VC256] [nvarchar](256) NULL,
	[SERVICE_NAME_VC256] [nvarchar](256) NULL,
	[SERVICE_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_HOSTNAME_VC256] [nvarchar](256) NULL,
	[CLIENT_ADDRESS_VC256] [nvarchar](256) NULL,
	[CLIENT_PORT_VC256] [nvarchar](256) NULL,
	[TICKET_OPTIONS_VC256] [nvarchar](256) NULL,
	[RESULT_CODE_VC256] [nvarchar](256) NULL,
	[RESULT_CODE_TEXT_VC256] [nvarchar](256) NULL,
	[ENCRYPTION_TYPE_VC256] [nvarchar](256) NULL,
	[PRE_AUTH_TYPE_VC256] [nvarchar](256) NULL,
	[CERT_ISSUER_VC256] [nvarchar](256) NULL,
	[CERT_SN_VC256] [nvarchar](256) NULL,
	[CERT_THUMBPRINT_VC256] [nvarchar](256) NULL
)
" ,    @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"}.ToArray();}

    } // public class PrepareComplianceKerberosAuthTable : PrepareSqlTables
} // namespace CyvaVan.ADO
