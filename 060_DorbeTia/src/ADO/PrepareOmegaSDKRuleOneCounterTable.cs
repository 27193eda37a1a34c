/*
 * Supplies the SQL Server definition of a child table of counter rows, each tied to a parent rule
 * row. The base class receives schema dbo and the table name. GetCreationScript returns four
 * statements in order: create the table, link MOTHER_UUID to VALNEVO_OMEGA_SQLSERVER_RULE with
 * cascading delete, enable that constraint, and index MOTHER_UUID.
 */
using System.Collections.Generic;
using RalriTor;
using DorbeTia.Common;

namespace DorbeTia.ADO
{
    public class PrepareOmegaSDKRuleOneCounterTable : Common.PrepareSqlTables
    {
        public PrepareOmegaSDKRuleOneCounterTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER")
        {
        }

        /// <summary>
        /// Returns the simple name of the OmegaSDKRuleOneCounterTable type,
        /// "OmegaSDKRuleOneCounterTable", rather than the SQL table name passed to the base
        /// constructor.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleOneCounterTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // {0} is filled with SqlTable, so this creates
            // dbo.VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER. The bit flags and the int RANK,
            // SUBRULE_TYPE, ALGORITHM, CALCULATION and COMPARE columns are NOT NULL, so every
            // insert must set them.
            const string scriptText = @"
CREATE TABLE [dbo].[{0}](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[RANK] [int] NOT NULL,
	[SUBRULE_TYPE] [int] NOT NULL,
	[FORMULA] [nvarchar](max) NULL,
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
"; // END scriptText

            // ON DELETE CASCADE removes these rows when their parent rule row is deleted. The rule
            // table must already exist, or this statement fails.
            const string scriptTextIndexForeignKey = @"
ALTER TABLE [dbo].[{0}] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_SQLSERVER_RULE] ([UUID])
ON DELETE CASCADE
";
            const string scriptTextIndexForeignKeyCheck =
                @"
ALTER TABLE [dbo].[{0}] CHECK CONSTRAINT [FK_ARGENTOMEGAFORSQLSERVER_OMEGASDKRULEONECOUNTER_OMEGASDKRULE_MOTHER_UUID]
";
            // SQL Server index names only need to be unique within one table, so the same
            // MOTHER_UUID name can be used on sibling tables.
            const string scriptTextIndexCreationMotherUuidName = @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[{0}] ([MOTHER_UUID] ASC)
";
            // END

            string text = string.Format(scriptText, SqlTable);
            var scriptTextIndexForeignKeyScript = string.Format(scriptTextIndexForeignKey, SqlTable);
            var scriptTextIndexForeignKeyCheckScript = string.Format(scriptTextIndexForeignKeyCheck, SqlTable);
            var scriptTextIndexCreationMotherUuidNameScript = string.Format(scriptTextIndexCreationMotherUuidName, SqlTable);

            // Order matters: the table must exist before the constraint is added, and the
            // constraint must exist before it is checked.
            var sqlList = new List<string>();
            sqlList.AddRange(new[]
                                 {
                                     text,
                                     scriptTextIndexForeignKeyScript,
                                     scriptTextIndexForeignKeyCheckScript,
                                     scriptTextIndexCreationMotherUuidNameScript
                                 });

            return sqlList.ToArray();
        } // END GetCreationScript
    }
}
