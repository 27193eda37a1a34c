#region using ...
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common;
using NorveNex.Models;
#endregion // using ...

namespace CyvaVan.ADO
{
    /// <summary> Class to work with SQL database tables </summary>
    public class PrepareComplianceNPSOperationTable : PrepareSqlTables
    {
        ///<summary>Constructor</summary>
        public PrepareComplianceNPSOperationTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION") { }

        /// <summary> Returns name of table (or view) to check its existance </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceNPSOperationTable).Name; }

        /// <summary> Returns array of strings to execute script to generate empty table </summary>
        protected override string[] GetCreationScript() { return new List<string>() {
    @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[CALLER_CANONICAL_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CANONICAL_NAME_VC256] [nvarchar](256) NULL,
	[OS_VERSION_VC256] [nvarchar](256) NULL,
	[CALLED_STATION_VC256] [nvarchar](256) NULL,
	[CALLING_STATION_VC256] [nvarchar](256) NULL,
	[NAS_IPV4_ADDRESS_VC256] [nvarchar](256) NULL,
	[NAS_IPV6_ADDRESS_VC256] [nvarchar](256) NULL,
	[NAS_IDENTIFIER_VC256] [nvarchar](256) NULL,
	[NAS_PORT_TYPE_VC256] [nvarchar](256) NULL,
	[NAS_PORT_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[REQUEST_POLICY_NAME_VC256] [nvarchar](256) NULL,
	[NETWORK_POLICY_NAME_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_PROVIDER_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_SERVER_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_TYPE_VC256] [nvarchar](256) NULL,
	[EAP_TYPE_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SESSION_ID_VC256] [nvarchar](256) NULL,
	[RESULT_VC256] [nvarchar](256) NULL,
	[SESSION_IDENTIFIER_VC256] [nvarchar](256) NULL,
	[REASON_CODE_VC256] [nvarchar](256) NULL,
	[REASON_TX1024] [ntext] NULL,
	[EXTENDED_RESULT_VC256] [nvarchar](256) NULL,
	[HELP_URL_TX1024] [ntext] NULL,
	[SYSTEM_HEALTH_VLD_RESULT_VC256] [nvarchar](256) NULL,
	[QUARANTINE_GRACE_TIME_VC256] [nvarchar](256) NULL
)
" ,    @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"}.ToArray();}

    } // public class PrepareComplianceNPSOperationTable : PrepareSqlTables
} // namespace CyvaVan.ADO
