/*
 * Supplies PrepareSqlTables with the table VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM and a null schema,
 * plus a model type name for the schema check and the creation SQL. The statements name the table
 * without a schema prefix.
 */
using WelleRex.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace WelleRex.ADO
{
    public class PrepareOmegaRulePSParamTable : PrepareSqlTables
    {
        public PrepareOmegaRulePSParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "OmegaRulePSParamTable"; Type.Name drops the namespace.
            return typeof(OmegaRulePSParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Order counts: the table, then the foreign key to VALNEVO_OMEGA_BASELINE_RULE, which
            // must already exist, then the index. Rows here are deleted with their parent rule
            // row.
            return new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL
)
",
                @"
ALTER TABLE [VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM] ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARULEPSPARAM_OMEGABASELINERULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_BASELINE_RULE] ([UUID])
ON DELETE CASCADE
",
                @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
