using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DB_MSSQL.Common;
namespace AAM_DB_MSSQL.ADO
{
    /// <summary>
    /// This is to prepare event instance table in AAM MSSQL database.
    /// </summary>
    public class PrepareEventInstanceTable : PrepareSqlTables
    {
		/// <summary>
        /// Instantiate with connectionString.
		/// For further information please refer to the constructor of base class.
        /// </summary>
        public PrepareEventInstanceTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_AAM_CONSOLE_INSTANCE") { }

        /// <summary>
        /// This is used to override name of the object for checking schema.
        /// Usually this is the name of the model in AAM DB Project.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(EventInstanceTable).Name;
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
CREATE TABLE [dbo].[VALNEVO_AAM_CONSOLE_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SCHEDULER] [nvarchar](max) NULL,
	[ENGINE] [nvarchar](max) NULL,
	[PRIORITY] [int] NOT NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[ALERT_TIME_UTC] [datetime2](7) NOT NULL,
	[RECORD_TIME_UTC] [datetime2](7) NOT NULL,
	[SHORT_DESCRIPTION] [nvarchar](max) NULL,
	[LONG_DESCRIPTION] [nvarchar](max) NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[CORRELATION] [nvarchar](max) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[ROOT_CAUSE] [nvarchar](max) NULL,
	[DEFAULT_EMAIL] [nvarchar](256) NULL,
	[DEFAULT_SMS] [nvarchar](256) NULL,
	[ALERT_FIRE_TIME_UTC] [datetime2](7) NULL,
	[HANDLED] [bit] NOT NULL,
	[ATTACHMENT_FILE_NAME] [nvarchar](256) NULL,
	[ATTACHMENT_FILE_CONTENT] [nvarchar](max) NULL,
	[REQUEST_SERVER] [nvarchar](256) NULL,
	[REQUEST_ACCOUNT] [nvarchar](256) NULL,
	[REMEDY_ENTRY_ID] [nvarchar](256) NULL,
	[TEAMS_MESSAGE_ID] [nvarchar](256) NULL,
	[TEAM_ID] [nvarchar](256) NULL,
	[CHANNEL_ID] [nvarchar](256) NULL,
	[TEAMS_REPLY_URL] [nvarchar](max) NULL,
	[SERVICENOW_ENTRY_ID] [nvarchar](256) NULL,
	[SERVICENOW_INCIDENT_NUMBER] [nvarchar](256) NULL,
	[SERVICENOW_ASSIGNMENT_GROUP_ID] [nvarchar](256) NULL,
	[SERVICENOW_CALLER_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ID] [nvarchar](256) NULL,
	[OPSGENIE_ENTRY_ALIAS] [nvarchar](256) NULL,
	[SERVICEMANAGER_ENTRY_ID] [nvarchar](256) NULL
)
"
            );

            script.Add
            (
@"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_INSTANCE] WITH CHECK ADD CONSTRAINT [FK_AAM_EVENTINSTANCE_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_AAM_CONSOLE] ([UUID])
ON DELETE CASCADE
"
            );

            script.Add
            (
@"
ALTER TABLE [dbo].[VALNEVO_AAM_CONSOLE_INSTANCE] CHECK CONSTRAINT [FK_AAM_EVENTINSTANCE_EVENTCONSOLE_MOTHER_UUID]
"
            );

            script.Add
            (
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_AAM_CONSOLE_INSTANCE] ([MOTHER_UUID] ASC)
"
            );

            return script.ToArray();
        }
	}
}
