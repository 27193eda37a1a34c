/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE, whose rows reference VALNEVO_OMEGA_BASELINE_RULE
 * through MOTHER_UUID. The referenced table has to exist before this script runs, and deleting a
 * parent rule removes its rows here.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleOneServiceTable : PrepareSqlTables
    {
        public PrepareOmegaRuleOneServiceTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // DISPLAY_NAME and SERVICE_NAME are both nullable, so the schema requires neither
            // name; the two bit flags have no default and must be set.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEONESERVICE_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_60E063B1-81CC-52D8-96AF-64B8AFE165AF] ON [VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
