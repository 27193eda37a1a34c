/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM, whose NAME/TYPE/VALUE rows hang off
 * VALNEVO_OMEGA_BASELINE_RULE through MOTHER_UUID. The foreign key needs the parent table created
 * beforehand and deletes these rows with their parent.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleUnixParamTable : PrepareSqlTables
    {
        public PrepareOmegaRuleUnixParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleUnixParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Same column layout as the PS and WMI parameter tables; the MOTHER_UUID index follows
            // the table it depends on.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEUNIXPARAM_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_6E10111B-152D-51F7-972B-E1868209E904] ON [VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
