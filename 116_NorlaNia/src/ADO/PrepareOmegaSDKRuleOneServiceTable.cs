using System.Collections.Generic;

namespace NorlaNia.ADO
{
    public class PrepareOmegaSDKRuleOneServiceTable : NorlaNia.Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE") {}

        /// <summary>
        /// Returns the database object name used for schema existence check (one of the main tables).
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(RalriTor.OmegaSDKRuleOneServiceTable).Name;
        }

        /// <summary>
        /// Returns the SQL statement for creating the table and indexes as a string array.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL
)
",
                // Foreign key constraints
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAWEBDEFENDER_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE] ([UUID])
ON DELETE CASCADE
",
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE] CHECK CONSTRAINT [FK_ARGENTOMEGAWEBDEFENDER_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID]
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray(); ;
        }
    }
}
