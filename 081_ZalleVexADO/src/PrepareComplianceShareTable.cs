/*
 * Builds the creation DDL for the share table for the PrepareSqlTables base. The share DACL
 * table's foreign key refers to this table's UUID column, so this table must exist before that one
 * is prepared.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareComplianceShareTable : PrepareSqlTables
    {
        public PrepareComplianceShareTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_COMPLIANCE_AUDIT_SHARE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NorveNex.Models.ComplianceShareTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // SHARE_NAME_VC256 is required, and the index on machine is not unique.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[SHARE_NAME_VC256] [nvarchar](256) NOT NULL,
	[SHARE_PATH_VC256] [nvarchar](256) NULL,
	[STATUS] [nvarchar](256) NULL,
	[MAX_ALLOWED] [nvarchar](256) NULL,
	[DESCRIPTION] [nvarchar](max) NULL
)
",
@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_SHARE] ([MACHINE_VC256] ASC)
",
            }.ToArray();
        }
    }
}
