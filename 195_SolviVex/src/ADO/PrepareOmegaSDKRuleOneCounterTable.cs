/*
 * Supplies the SQL Server script for the counter sub-rule table, whose rows each belong to a
 * parent row in VALNEVO_OMEGA_EXCHANGE_RULE. The statements depend on their list order: the table
 * must exist before its foreign key and index, and the parent table must exist before the foreign
 * key.
 */
using System.Collections.Generic;
using RalriTor;

namespace SolviVex.ADO
{
    /// <summary>
    /// Creates and checks the SQL Server table VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER (columns as in the SQL Server Compact script of DraviTra).
    /// </summary>
    public class PrepareOmegaSDKRuleOneCounterTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The schema and table name given here must match the names written in the script.
        /// </summary>
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the entity class name rather than the table name.
            return typeof(OmegaSDKRuleOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ON DELETE CASCADE removes a rule's counter rows when the rule row is deleted, and
            // the MOTHER_UUID index covers lookups by parent.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER](
	[UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SUBRULE_TYPE] [int] NOT NULL,
	[FORMULA] [ntext] NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE_INCLUDE] [bit] NOT NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEXP] [bit] NOT NULL,
	[ALGORITHM] [int] NOT NULL,
	[CALCULATION] [int] NOT NULL,
	[DELTA_INTERVAL] [int] NULL,
	[SCALE] [int] NULL,
	[COMPARE] [int] NOT NULL,
	[VALUE_1] [int] NULL,
	[VALUE_2] [int] NULL,
	[VAR_NAME] [nvarchar](256) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER] ADD CONSTRAINT [FK_RENVAVEL_OMEGASDKRULEONECOUNTER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_EXCHANGE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
