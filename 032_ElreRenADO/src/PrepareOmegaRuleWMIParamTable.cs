/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM, a per-rule parameter list keyed to
 * VALNEVO_OMEGA_BASELINE_RULE by MOTHER_UUID with ON DELETE CASCADE.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleWMIParamTable : PrepareSqlTables
    {
        public PrepareOmegaRuleWMIParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleWMIParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The MOTHER_UUID index has to be created explicitly, since SQL Server creates none
            // for a foreign key; it serves loading a rule's parameters and the cascade.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEWMIPARAM_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_C6ABBC48-B0B3-5D21-BC32-3849BC7D871E] ON [VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
