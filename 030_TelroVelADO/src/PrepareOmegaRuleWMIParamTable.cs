/*
 * Gives the PrepareSqlTables base the schema dbo, the table VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM,
 * a model type name for the schema check and the creation SQL. The layout matches the PS parameter
 * table; only the table and constraint names differ.
 */
using TelroVel.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaRuleWMIParamTable : PrepareSqlTables
    {
        public PrepareOmegaRuleWMIParamTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "OmegaRuleWMIParamTable", the class name without its namespace.
            return typeof(OmegaRuleWMIParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The scripts build on each other: the table first, then the checked foreign key to
            // VALNEVO_OMEGA_BASELINE_RULE, which must exist by then, then the MOTHER_UUID index.
            return new List<string>()
            {
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL
)
",
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEWMIPARAM_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
