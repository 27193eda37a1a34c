/*
 * Returns the SQL Server script for the service sub-rule table, a child of
 * VALNEVO_OMEGA_EXCHANGE_RULE holding service names and two bit flags. The statements must run in
 * list order: the table, then its foreign key, which needs the parent table, then the index.
 */
using System.Collections.Generic;
using RalriTor;

namespace SolviVex.ADO
{
    /// <summary>
    /// Creates and checks the SQL Server table VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE (columns as in the SQL Server Compact script of DraviTra).
    /// </summary>
    public class PrepareOmegaSDKRuleOneServiceTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The schema check is keyed by the entity class name.
            return typeof(OmegaSDKRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Cascade delete drops a rule's service rows together with the rule. The index name
            // MOTHER_UUID also appears in the sibling tables, which SQL Server allows because
            // index names only need to be unique within one table.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE](
	[UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE] ADD CONSTRAINT [FK_RENVAVEL_OMEGASDKRULEONESERVICE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_EXCHANGE_RULE] ([UUID])
ON DELETE CASCADE
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
