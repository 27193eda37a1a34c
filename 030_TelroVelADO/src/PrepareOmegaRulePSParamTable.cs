/*
 * Describes one table, dbo.VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM, to the PrepareSqlTables base. The
 * constructor fixes the connection string, schema and table name, GetSchemaCheckObjectName gives
 * the model type name for the schema check, and GetCreationScript returns the statements that
 * build the table.
 */
using TelroVel.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaRulePSParamTable : PrepareSqlTables
    {
        public PrepareOmegaRulePSParamTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Type.Name is the bare class name, "OmegaRulePSParamTable", without its namespace.
            return typeof(OmegaRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // These must run in order: the key and index need the table, and
            // VALNEVO_OMEGA_BASELINE_RULE must already exist. ON DELETE CASCADE removes these rows
            // together with their rule row.
            return new List<string>()
            {
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL
)
",
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEPSPARAM_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
