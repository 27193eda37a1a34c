/*
 * Supplies PrepareSqlTables with the table name, schema-check class name and creation DDL for
 * VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC. Rows are children of
 * VALNEVO_OMEGA_BASELINE_RULE via MOTHER_UUID; the foreign key needs that parent table to exist
 * first, and ON DELETE CASCADE removes these rows when their parent is deleted.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleDownCascadeLogicTable : PrepareSqlTables
    {
        public PrepareOmegaRuleDownCascadeLogicTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleDownCascadeLogicTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // SQL Server does not index foreign-key columns on its own, so the second statement
            // adds the MOTHER_UUID index used for parent lookups and cascading deletes.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[OPTION] [int] NOT NULL,
	[PARAMETERS] [ntext] NULL,
	[SUCCESS] [int] NOT NULL,
	[FAILURE] [int] NOT NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEDOWNCASCADELOGIC_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_F329FBD3-C77D-51E5-A9D0-D551D35376CB] ON [VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
