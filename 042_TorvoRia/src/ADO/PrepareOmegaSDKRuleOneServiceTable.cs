/*
 * Defines the SQLite table VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE, holding service entries owned
 * by a parent rule through MOTHER_UUID. Deleting the parent row cascades to these rows. The base
 * class receives a null schema and this table name.
 */
using System.Collections.Generic;
using RalriTor;

namespace TorvoRia.ADO
{
    /// <summary>
    /// Creates and checks the SQLite table VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE (columns as in the SQL Server Compact script of DraviTra).
    /// </summary>
    public class PrepareOmegaSDKRuleOneServiceTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // USE_REGEXP and USE_MACRO are NOT NULL bits with no default, so each insert must give
            // both. The index on MOTHER_UUID serves lookups of one parent's services.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE](
	[UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL,
	CONSTRAINT [FK_RENVAVEL_OMEGASDKRULEONESERVICE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID]) REFERENCES [VALNEVO_OMEGA_EXCHANGE_RULE] ([UUID]) ON DELETE CASCADE
)
",
@"
CREATE INDEX [IX_VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE_MOTHER_UUID] ON [VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
