/*
 * Prepares the child table of a SQL Server monitoring rule's service entries, one row per display
 * or service name and linked to its rule by MOTHER_UUID. GetSchemaCheckObjectName names the model
 * type RalriTor.OmegaSDKRuleOneServiceTable that these columns must match.
 */
using System.Collections.Generic;
using EvbeRen.Common;

namespace EvbeRen.ADO
{
    public class PrepareOmegaSDKRuleOneServiceTable : PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE")
        { }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(RalriTor.OmegaSDKRuleOneServiceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The table comes first because the ALTER TABLE and the index both refer to it. The
            // constraint also needs VALNEVO_OMEGA_SQLSERVER_RULE to exist, and it deletes a rule's
            // service rows along with the rule.
            return new List<string> { @"
CREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
", @"
ALTER TABLE [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE] ADD CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])
ON DELETE CASCADE
", @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"}.ToArray();
        }
    }
}
