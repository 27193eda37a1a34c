/*
 * Defines the SQL Server table listing installed hotfixes per machine and its creation DDL, for
 * the PrepareSqlTables base. The table is created first and then indexed on MACHINE_VC256 alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareComplianceHotfixTable : PrepareSqlTables
    {
        public PrepareComplianceHotfixTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX") { }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class's bare name.
            return typeof(NorveNex.Models.ComplianceHotfixTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // UUID, MACHINE_VC256 and HOTFIX_ID_VC256 are required. The index is not unique, so
            // the same hotfix id may be stored more than once for one machine.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[HOTFIX_ID_VC256] [nvarchar](256) NOT NULL,
	[INSTALLED_BY_VC256] [nvarchar](256) NULL,
	[INSTALLED_ON_UTC] [datetime] NULL,
	[DESCRIPTION_TX1024] [ntext] NULL
)
",
@"
CREATE INDEX [IX_MACHINE_8E26D27F-6099-42DE-900A-80036E9A1A74] ON [VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX] ([MACHINE_VC256] ASC)
"
            }.ToArray();
        }
    }

}
