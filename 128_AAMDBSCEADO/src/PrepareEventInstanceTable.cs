/*
 * Builds the statements for VALNEVO_AAM_CONSOLE_INSTANCE, which sits between VALNEVO_AAM_CONSOLE
 * and the escalation and memo tables. Its MOTHER_UUID points to a console row, and their
 * MOTHER_UUID columns point to its UUID. Creation must therefore run in this order: the console
 * table, then this table, then those children.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareEventInstanceTable : Common.PrepareSqlTables
    {
        public PrepareEventInstanceTable(string connectionString) : base(connectionString: connectionString, schema: null,
            sqlTable: "VALNEVO_AAM_CONSOLE_INSTANCE") 
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventInstanceTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            // Apart from the two keys, only PRIORITY, ALERT_TIME_UTC, RECORD_TIME_UTC and HANDLED
            // are required. The attachment body is kept as ntext text in ATTACHMENT_FILE_CONTENT,
            // next to its file name.
            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_CONSOLE_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SCHEDULER] [ntext] NULL,
	[ENGINE] [ntext] NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[ALERT_TIME_UTC] [datetime] NOT NULL,
	[RECORD_TIME_UTC] [datetime] NOT NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[CORRELATION] [ntext] NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[ROOT_CAUSE] [ntext] NULL,
	[DEFAULT_EMAIL] [nvarchar](256) NULL,
	[DEFAULT_SMS] [nvarchar](256) NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[HANDLED] [bit] NOT NULL,
	[ATTACHMENT_FILE_NAME] [nvarchar](256) NULL,
	[ATTACHMENT_FILE_CONTENT] [ntext] NULL,
	[REQUEST_SERVER] [nvarchar](256) NULL,
	[REQUEST_ACCOUNT] [nvarchar](256) NULL,
	[REMEDY_ENTRY_ID] [nvarchar](256) NULL,
	[TEAMS_MESSAGE_ID] [nvarchar](256) NULL,
	[TEAM_ID] [nvarchar](256) NULL,
	[CHANNEL_ID] [nvarchar](256) NULL,
	[TEAMS_REPLY_URL] [ntext] NULL,
	[SERVICENOW_ENTRY_ID] [nvarchar](256) NULL,
	[SERVICENOW_INCIDENT_NUMBER] [nvarchar](256) NULL,
	[SERVICENOW_ASSIGNMENT_GROUP_ID] [nvarchar](256) NULL,
	[SERVICENOW_CALLER_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ALIAS] [nvarchar](256) NULL,
	[SERVICEMANAGER_ENTRY_ID] [nvarchar](256) NULL
)
");

            // Deleting one console row removes all of its instances here. That delete cascades
            // again into the escalation alert, environment and user tables and the alert and EAP
            // memo tables, which all reference this table.
            stringList.Add(@"
ALTER TABLE [VALNEVO_AAM_CONSOLE_INSTANCE] ADD CONSTRAINT [FK_AAM_EVENTINSTANCE_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_AAM_CONSOLE] ([UUID])
ON DELETE CASCADE
");

            // Supports finding every instance of one console row and makes the cascading delete
            // from the parent faster. It allows many rows per MOTHER_UUID.
            stringList.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_AAM_CONSOLE_INSTANCE] ([MOTHER_UUID] ASC)
");

            return stringList.ToArray();
        }
    }
}
