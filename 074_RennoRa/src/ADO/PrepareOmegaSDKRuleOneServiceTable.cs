// The Web Defender rule tables on SQLite: the SQL Server tables of NorlaNia, in SQLite's column types, foreign keys inline.
using System.Collections.Generic;

namespace RennoRa.ADO
{
    public class PrepareOmegaSDKRuleOneServiceTable : RennoRa.Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneServiceTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE") {}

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
CREATE TABLE [VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[USE_REGEXP] [bit] NOT NULL,
	[USE_MACRO] [bit] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGAWEBDEFENDER_OMEGASDKRULEONESERVICE_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WEBDEFENDER_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [IX_VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE_MOTHER_UUID] ON [VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE] ([MOTHER_UUID] ASC)
"
            }.ToArray(); ;
        }
    }
}
