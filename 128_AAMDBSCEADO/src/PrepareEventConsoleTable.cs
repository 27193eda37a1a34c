/*
 * Builds the statements for VALNEVO_AAM_CONSOLE. This is the parent table: the foreign keys of the
 * instance and keyword tables point at its UUID, so it has to be created before either of them.
 * GetCreationScript returns the table and then a non-unique index on MACHINE and RULE.
 * GetSchemaCheckObjectName reports the EventConsoleTable model name.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;

#endregion

    public class PrepareEventConsoleTable : Common.PrepareSqlTables
    {
        public PrepareEventConsoleTable(string connectionString) : base(connectionString: connectionString, schema: null,
            sqlTable: "VALNEVO_AAM_CONSOLE") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventConsoleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            // Besides UUID, an insert needs the create and modify times, MD5_CHECKSUM, RELATOR,
            // MACHINE, NO_DST, RULE, FIRE_INDIVIDUAL, PRIORITY, STATUS, RESET_OCCUR_WHEN_ANSWER
            // and PENDING_INSTANCE_COUNT. It also needs the LATEST alert, record, status change
            // and issue times, but LATEST_ALERT_FIRE_TIME_UTC may be null. ROWVERSION is filled by
            // SQL Server and changes on every update.
            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_CONSOLE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[RELATOR] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[TZ] [nvarchar](256) NULL,
	[NO_DST] [bit] NOT NULL,
	[TZ_UTC_DIFF] [int] NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[RULE_DESCRIPTION] [ntext] NULL,
	[PORT] [nvarchar](256) NULL,
	[SERVICE] [nvarchar](256) NULL,
	[FIRE_INDIVIDUAL] [bit] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[LATEST_ALERT_TIME_UTC] [datetime] NOT NULL,
	[LATEST_RECORD_TIME_UTC] [datetime] NOT NULL,
	[LATEST_ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[LATEST_STATUS_CHANGE_TIME_UTC] [datetime] NOT NULL,
	[LATEST_ISSUE_TIME_UTC] [datetime] NOT NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[STATUS] [int] NOT NULL,
	[RESET_OCCUR_WHEN_ANSWER] [bit] NOT NULL,
	[ANSWER_TIME_UTC] [datetime] NULL,
	[MAINTENANCE_UNTIL_TIME_UTC] [datetime] NULL,
	[URL] [ntext] NULL,
	[RUNBOOK] [ntext] NULL,
	[AGSCHEDULETIMEZONE] [nvarchar](256) NULL,
	[AGMONITORINGGROUP] [nvarchar](256) NULL,
	[SCHEDULER] [nvarchar](256) NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[PENDING_INSTANCE_COUNT] [int] NOT NULL,
	[REMEDY_ENTRY_ID] [nvarchar](256) NULL,
	[TEAMS_MESSAGE_ID] [nvarchar](256) NULL,
	[TEAM_ID] [nvarchar](256) NULL,
	[CHANNEL_ID] [nvarchar](256) NULL,
	[TEAMS_REPLY_URL] [ntext] NULL,
	[SERVICENOW_ENTRY_ID] [nvarchar](256) NULL,
	[SERVICENOW_INCIDENT_NUMBER] [nvarchar](256) NULL,
	[SERVICENOW_EXTRA] [ntext] NULL,
	[OPSGENIE_ENTRY_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ALIAS] [nvarchar](256) NULL,
	[OPSGENIE_EXTRA] [ntext] NULL,
	[SERVICEMANAGER_ENTRY_ID] [nvarchar](256) NULL
)
");

            // The index is not unique, so several rows may share a MACHINE and RULE pair. Because
            // MACHINE is the leading column, it helps lookups by MACHINE alone or by MACHINE and
            // RULE together, but not by RULE alone.
            stringList.Add(@"
CREATE INDEX [IX_RULE] ON [VALNEVO_AAM_CONSOLE] ([MACHINE] ASC, [RULE] ASC)
");

            // The table statement comes first because the index names it.
            return stringList.ToArray();
        }
    }
}
