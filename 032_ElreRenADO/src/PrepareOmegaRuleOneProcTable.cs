/*
 * Gives PrepareSqlTables the table name, the model class name for the schema check and the DDL for
 * VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS. Rows belong to a VALNEVO_OMEGA_BASELINE_RULE row
 * through MOTHER_UUID and are deleted with it.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleOneProcTable : PrepareSqlTables
    {
        public PrepareOmegaRuleOneProcTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneProcTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The table comes first and the MOTHER_UUID index second, because the index statement
            // fails if the table does not exist yet. USE_REGEXP and USE_MACRO have no default and
            // need explicit values on insert.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[PARAMETER] [ntext] NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONEPROC_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_A5D1036A-6261-517F-BA4A-64291CAF808B] ON [VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
