// The Web Defender rule tables on SQL Server Compact: the SQL Server tables of NorlaNia, in SQL CE's column types, foreign keys inline.
using System.Collections.Generic;

namespace IxmeBex.ADO
{
    public class PrepareOmegaSDKRulePSParamTable : IxmeBex.Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRulePSParamTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM") {}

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
CREATE TABLE [VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NULL,
	[TYPE] [int] NOT NULL,
	[VALUE] [nvarchar](1024) NULL,

	CONSTRAINT [FK_ARGENTOMEGAWEBDEFENDER_OMEGASDKRULEPSPARAM_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WEBDEFENDER_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [IX_VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM_MOTHER_UUID] ON [VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
