/*
 * Defines the SQL Server table of shares per machine and its creation DDL, for the
 * PrepareSqlTables base. VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL references this table's UUID, so this
 * table must exist before that one is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareComplianceShareTable : PrepareSqlTables
    {
        public PrepareComplianceShareTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_SHARE") { }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class's simple name.
            return typeof(NorveNex.Models.ComplianceShareTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // UUID, MACHINE_VC256 and SHARE_NAME_VC256 are required. Deleting a row here cascades
            // to its DACL rows through that table's foreign key.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_SHARE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[SHARE_NAME_VC256] [nvarchar](256) NOT NULL,
	[SHARE_PATH_VC256] [nvarchar](256) NULL,
	[STATUS] [nvarchar](256) NULL,
	[MAX_ALLOWED] [nvarchar](256) NULL,
	[DESCRIPTION] [ntext] NULL
)
",
@"
CREATE INDEX [IX_MACHINE_66212AB0-8AEF-46B6-8C97-C9960812CAB5] ON [VALNEVO_COMPLIANCE_AUDIT_SHARE] ([MACHINE_VC256] ASC)
"
            }.ToArray();
        }
    }

}
