/*
 * Builds the creation DDL for the share access audit table for the PrepareSqlTables base.
 * GetCreationScript returns the CREATE TABLE and then the index, which fails if run before the
 * table exists.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareComplianceShareAccessTable : PrepareSqlTables
    {
        public PrepareComplianceShareAccessTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "ComplianceShareAccessTable".
            return typeof(NorveNex.Models.ComplianceShareAccessTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Beyond UUID, only MACHINE_VC256 is required. The non-unique index orders rows by
            // machine, then event time, so a query for one machine over a time window can seek
            // directly. A query on time alone cannot use it.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[USER_NAME_VC256] [nvarchar](256) NULL,
	[DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGIN_ID_VC256] [nvarchar](256) NULL,
	[OPERATION_TYPE_VC256] [nvarchar](256) NULL,
	[SOURCE_ADDRESS_VC256] [nvarchar](256) NULL,
	[SOURCE_PORT_INT] [int] NULL,
	[SHARE_NAME_VC256] [nvarchar](256) NULL,
	[SHARE_PATH_TX1024] [nvarchar](max) NULL,
	[RELATIVE_TARGET_NAME_VC256] [nvarchar](256) NULL,
	[ACCESSES_TX1024] [nvarchar](max) NULL,
	[ACCESS_MASK_VC256] [nvarchar](256) NULL,
	[RESULT_VC256] [nvarchar](256) NULL
)
",
@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
",
            }.ToArray();
        }
    }
}
