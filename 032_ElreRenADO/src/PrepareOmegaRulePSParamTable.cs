/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM, a NAME/TYPE/VALUE list attached to a
 * VALNEVO_OMEGA_BASELINE_RULE row by MOTHER_UUID and deleted with it.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRulePSParamTable : PrepareSqlTables
    {
        public PrepareOmegaRulePSParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Returns the array directly. The table statement precedes the index statement that
            // depends on it. TYPE is required, while NAME and VALUE may be NULL.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEPSPARAM_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_8C20B8D0-2981-5224-BB0A-A73374CA4A3C] ON [VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
