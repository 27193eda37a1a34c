using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DB_MSSQL.Common;
namespace AAM_DB_MSSQL.ADO
{
    /// <summary>
    /// This is to prepare event console table in AAM MSSQL database.
    /// </summary>
    public class PrepareEventConsoleTable : PrepareSqlTables
    {
		/// <summary>
        /// Instantiate with connectionString.
		/// For further information please refer to the constructor of base class.
        /// </summary>
        public PrepareEventConsoleTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE") {}

		/// <summary>
        /// This is used to override name of the object for checking schema.
        /// Usually this is the name of the model in AAM DB Project.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventConsoleTable).Name;
        }

        /// <summary>
        /// This is to return a paragraph of creation (include alter and create) scripts.
		/// This paragraph should contains whole table and indexes.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            List<string> script = new List<string>();

            script.Add
            (
@"
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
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
	[RULE_DESCRIPTION] [nvarchar](max) NULL,
	[PORT] [nvarchar](256) NULL,
	[SERVICE] [nvarchar](256) NULL,
	[FIRE_INDIVIDUAL] [bit] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[LATEST_ALERT_TIME_UTC] [datetime2](7) NOT NULL,
	[LATEST_RECORD_TIME_UTC] [datetime2](7) NOT NULL,
	[LATEST_ALERT_FIRE_TIME_UTC] [datetime2](7) NULL,
	[LATEST_STATUS_CHANGE_TIME_UTC] [datetime2](7) NOT NULL,
	[LATEST_ISSUE_TIME_UTC] [datetime2](7) NOT NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[SHORT_DESCRIPTION] [nvarchar](max) NULL,
	[LONG_DESCRIPTION] [nvarchar](max) NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[STATUS] [int] NOT NULL,
	[RESET_OCCUR_WHEN_ANSWER] [bit] NOT NULL,
	[ANSWER_TIME_UTC] [datetime2](7) NULL,
	[MAINTENANCE_UNTIL_TIME_UTC] [datetime2](7) NULL,
	[URL] [nvarchar](max) NULL,
	[RUNBOOK] [nvarchar](max) NULL,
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
	[TEAMS_REPLY_URL] [nvarchar](max) NULL,
	[SERVICENOW_ENTRY_ID] [nvarchar](256) NULL,
	[SERVICENOW_INCIDENT_NUMBER] [nvarchar](256) NULL,
	[SERVICENOW_EXTRA] [nvarchar](max) NULL,
	[OPSGENIE_ENTRY_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ALIAS] [nvarchar](256) NULL,
	[OPSGENIE_EXTRA] [nvarchar](max) NULL,
	[SERVICEMANAGER_ENTRY_ID] [nvarchar](256) NULL
)
"
            );
            
            script.Add
            (
@"
CREATE INDEX [IX_RULE] ON [dbo].[VALNEVO_AAM_CONSOLE] ([MACHINE] ASC, [RULE] ASC)
"
            );

            return script.ToArray();
        }
	}
}
