/*
 * Supplies the SQL Server script and schema-check name for the
 * VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM table, with a null schema. Rows hang off a parent rule
 * through MOTHER_UUID, with cascading delete and an index on that column.
 */
using System.Collections.Generic;
using DraraNor.Common;

namespace DraraNor.ADO
{
    public class PrepareOmegaSDKRuleQueryParamTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRuleQueryParamTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM")
        { }

        public override string GetSchemaCheckObjectName()
        {
            // Unlike the sibling tables, the model type comes from WellaFen.Models, not RalriTor.
            return typeof(WellaFen.Models.OmegaSDKRuleQueryParamTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // DIRECTION is a NOT NULL int, so every insert must set it; VALUE is capped at 256
            // characters.
            return new List<string> { @"
CREATE TABLE [VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[DIRECTION] [int] NOT NULL
)
", @"
ALTER TABLE [VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM] ADD CONSTRAINT [FK_ARGENTOMEGAFORORACLE_OMEGASDKRULEQUERYPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_ORACLE_RULE] ([UUID])
ON DELETE CASCADE
", @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
