/*
 * Builds the creation DDL for the installed hotfix table for the PrepareSqlTables base, as a
 * CREATE TABLE followed by an index on it.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareComplianceHotfixTable : PrepareSqlTables
    {
        public PrepareComplianceHotfixTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NorveNex.Models.ComplianceHotfixTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The table has no event time, so the index is on machine alone. It is not unique, so
            // one machine can hold many hotfix rows, and HOTFIX_ID_VC256 is required on each.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[HOTFIX_ID_VC256] [nvarchar](256) NOT NULL,
	[INSTALLED_BY_VC256] [nvarchar](256) NULL,
	[INSTALLED_ON_UTC] [datetime2](7) NULL,
	[DESCRIPTION_TX1024] [nvarchar](max) NULL
)
",
@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX] ([MACHINE_VC256] ASC)
",
            }.ToArray();
        }
    }
}
