/*
 * Gives PrepareSqlTables the table name, the model class name used for the schema check, and the
 * two DDL statements for VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT. Each row points at a
 * VALNEVO_OMEGA_BASELINE_RULE row through MOTHER_UUID and is deleted with it under ON DELETE
 * CASCADE.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleDownScriptTable : PrepareSqlTables
    {
        public PrepareOmegaRuleDownScriptTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the bare class name without its namespace, so renaming
            // OmegaRuleDownScriptTable changes this value.
            return typeof(OmegaRuleDownScriptTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SEND] [bit] NOT NULL,
	[KEYWORDS] [nvarchar](256) NULL,
	[MATCH_CASE] [bit] NOT NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[END_WITH_NEWLINE] [bit] NOT NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEDOWNSCRIPT_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_D881F2D3-FC37-5050-8ED0-3D796AA3ED30] ON [VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
