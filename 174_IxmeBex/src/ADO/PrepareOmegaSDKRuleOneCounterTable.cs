// The Web Defender rule tables on SQL Server Compact: the SQL Server tables of NorlaNia, in SQL CE's column types, foreign keys inline.
using System.Collections.Generic;

namespace IxmeBex.ADO
{
    public class PrepareOmegaSDKRuleOneCounterTable : IxmeBex.Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER") {}

        /// <summary>
        /// Returns the database object name used for schema existence check (one of the main tables).
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(RalriTor.OmegaSDKRuleOneCounterTable).Name;
        }

        /// <summary>
        /// Returns the SQL statement for creating the table and indexes as a string array.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER](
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
	[VAR_NAME] [nvarchar](256) NULL,

	CONSTRAINT [FK_ARGENTOMEGAWEBDEFENDER_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WEBDEFENDER_RULE] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [IX_VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER_MOTHER_UUID] ON [VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER] ([MOTHER_UUID] ASC)
"
            }.ToArray(); ;
        }
    }
}
