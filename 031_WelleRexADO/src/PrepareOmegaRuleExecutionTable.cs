/*
 * Supplies the DDL for a table named VALNEVO_OMEGA_BAD_RULE_STAT, while the schema-check name
 * comes from OmegaRuleExecutionTable, so the table name and the class name do not match. The
 * script creates the table and then a four-column unique index.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelleRex.Common;
using log4net;
using TorsaTor.Models;

namespace WelleRex.ADO
{
	/// <summary>
	/// Persistence support for PrepareTable
    /// </summary>
    public class PrepareOmegaRuleExecutionTable : PrepareSqlTables
	{
		public PrepareOmegaRuleExecutionTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_BAD_RULE_STAT")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaRuleExecutionTable", not the table name passed to the base class.
			return typeof(OmegaRuleExecutionTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            String send_sql = @"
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
";

            // At most one row exists per machine, vendor, rule and date. RULE is nullable, and a
            // SQL Server unique index treats NULLs as equal, so each machine, vendor and date can
            // hold only one row with a NULL RULE.
            String send_index_0 = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_BAD_RULE_STAT] ([MACHINE] ASC, [VENDOR] ASC, [RULE] ASC, [DATE] ASC)
";

            return (new List<String>(new String[]{send_sql, send_index_0})).ToArray();
        }
	}
}
