using System.Collections.Generic;

namespace NorlaNia.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : NorlaNia.Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM") {}

        /// <summary>
        /// Returns the database object name used for schema existence check (one of the main tables).
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(RalriTor.OmegaSDKRulePSParamTable).Name;
        }

        /// <summary>
        /// Returns the SQL statement for creating the table and indexes as a string array.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL
)
",
                // Foreign key constraints
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAWEBDEFENDER_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE] ([UUID])
ON DELETE CASCADE
",
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM] CHECK CONSTRAINT [FK_ARGENTOMEGAWEBDEFENDER_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID]
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
