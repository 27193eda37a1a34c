/*
 * Supplies the schema for per-rule failure statistics. The table is named
 * VALNEVO_OMEGA_BAD_RULE_STAT, not after the class. It passes that name to the base class, names
 * the model type for the schema check, and returns the CREATE TABLE and then a unique index.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRuleExecutionTable : PrepareSqlTables
    {
        /// <summary>
        /// The name passed here matches the table in the script, not the class name.
        /// </summary>
        public PrepareOmegaRuleExecutionTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_BAD_RULE_STAT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRuleExecutionTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index on (MACHINE, VENDOR, RULE, DATE) keeps one row per combination.
            // RULE is nullable, and SQL Server treats nulls as equal in a unique index, so only
            // one null-rule row is allowed per machine, vendor and date.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_BAD_RULE_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[VENDOR] [nvarchar](256) NOT NULL,
	[RULE] [nvarchar](256) NULL,
	[DATE] [datetime] NOT NULL,
	[FAILURE] [int] NULL,
	[LAST_SUCCESS_TIME_UTC] [datetime] NULL,
	[LAST_FAILURE_TIME_UTC] [datetime] NULL,
	[FINA_ENGINE] [nvarchar](256) NULL,
	[FINA_REASON] [ntext] NULL
)
",

            @"
CREATE UNIQUE INDEX [IX_NAME_62D40AC7-3C31-4386-BC33-AD7982AEDBA6] ON [VALNEVO_OMEGA_BAD_RULE_STAT] ([MACHINE] ASC, [VENDOR] ASC, [RULE] ASC, [DATE] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
