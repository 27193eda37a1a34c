/*
 * Describes the Kerberos authentication audit table: client endpoint, ticket options, result code,
 * encryption and pre-auth type, and certificate fields. The constructor hands the schema and table
 * name to PrepareSqlTables, and the overrides return the model type name and the table-then-index
 * script.
 */
using ZalleVex.Common;
using NorveNex.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalleVex.ADO
{
    public class PrepareComplianceKerberosAuthTable : PrepareSqlTables
    {
        public PrepareComplianceKerberosAuthTable(String connectionString)
             : base(connectionString, $"dbo", "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(ComplianceKerberosAuthTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var list = new List<String>();
            // UUID is the primary key, which SQL Server makes clustered by default when no
            // clustered index exists, so IX_MACHINE becomes a separate nonclustered index.
            // CLIENT_PORT and RESULT_CODE are stored as text, so they sort lexically: "10" comes
            // before "9".
            list.Add($@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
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
");

            list.Add($@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            // List keeps insertion order, so the array holds the table statement at index 0 and
            // the index statement at index 1.
            return list.ToArray();
        }
    }
}
