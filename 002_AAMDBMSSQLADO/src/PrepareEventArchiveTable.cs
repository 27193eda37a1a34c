/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_CONSOLE_ARCHIVE to the PrepareSqlTables
 * base; it is a table of alert records with machine, rule, priority, status, operator and UTC time
 * columns. Only UUID, PRIORITY, STATUS, ALERT_TIME_UTC and RECORD_TIME_UTC are NOT NULL, and none
 * has a default, so every insert must set all five.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareEventArchiveTable : PrepareSqlTables
    {
        public PrepareEventArchiveTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE_ARCHIVE")
        {

        }

        /// <summary>
        /// typeof(...).Name yields the simple class name without its namespace, here
        /// EventArchiveTable, so renaming that model class changes this value.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventArchiveTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // MACHINE leads the index, so it helps lookups by machine, or by machine and rule, but
            // not by rule alone; the index is not unique.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE_ARCHIVE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[PORT] [nvarchar](256) NULL,
	[KEYWORDS] [nvarchar](max) NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[SCHEDULER] [nvarchar](max) NULL,
	[ENGINE] [nvarchar](max) NULL,
	[ALERT_TIME_UTC] [datetime2](7) NOT NULL,
	[RECORD_TIME_UTC] [datetime2](7) NOT NULL,
	[SHORT_DESCRIPTION] [nvarchar](max) NULL,
	[LONG_DESCRIPTION] [nvarchar](max) NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[STATUS] [int] NOT NULL,
	[ALERT_MEMO] [nvarchar](max) NULL,
	[ANSWER_TIME_UTC] [datetime2](7) NULL,
	[MEMO] [nvarchar](max) NULL,
	[OPERATOR] [nvarchar](256) NULL,
	[ALERT_FIRE_TIME_UTC] [datetime2](7) NULL,
	[AGMONITORINGGROUP] [nvarchar](256) NULL,
	[OPERATOR_TIME_UTC] [datetime2](7) NULL,
	[AGRECIPIENTS] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL
)
",
@"
CREATE INDEX [IX_RULE_NAME] ON [dbo].[VALNEVO_AAM_CONSOLE_ARCHIVE] ([MACHINE] ASC, [RULE] ASC)
"
            }.ToArray();
        }
    }
}
