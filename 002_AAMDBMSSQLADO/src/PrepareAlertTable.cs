/*
 * Supplies the SQL Server definition of the dbo.VALNEVO_AAM_ALERT table by deriving from
 * PrepareSqlTables, which receives the connection string, the "dbo" schema and the table name
 * through the constructor. GetSchemaCheckObjectName returns the name of the AlertTable model type
 * for the base class's schema check. GetCreationScript returns an array of two separate
 * statements: the table creation, then a unique index on NAME. The index statement names the
 * table, so it can only succeed after the table statement has run.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DB_MSSQL.Common;
namespace AAM_DB_MSSQL.ADO
{
    /// <summary>
    /// This is to prepare alert table in AAM MSSQL database.
    /// </summary>
    public class PrepareAlertTable : PrepareSqlTables
    {
		/// <summary>
        /// Instantiate with connectionString.
		/// For further information please refer to the constructor of base class.
        /// </summary>
        public PrepareAlertTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_AAM_ALERT") {}

		/// <summary>
        /// This is used to override name of the object for checking schema.
        /// Usually this is the name of the model in AAM DB Project.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the simple class name without its namespace, so this returns
            // "AlertTable", and renaming the model class changes the value used for the schema
            // check.
            return typeof(AlertTable).Name;
        }

        /// <summary>
        /// This is to return a paragraph of creation (include alter and create) scripts.
		/// This paragraph should contains whole table and indexes.
        /// </summary>
        protected override  string[] GetCreationScript()
        {
            // Each SQL statement goes into its own list element, so table creation and index
            // creation stay separate entries rather than one combined batch.
            List<string> script = new List<string>();

            // Only UUID, CREATE_TIME_UTC, MODIFY_TIME_UTC, MD5_CHECKSUM, ROWVERSION,
            // DISCRIMINATOR, NAME and BUNDLED are NOT NULL, so every insert must supply values for
            // these, except ROWVERSION. The timestamp type is SQL Server's rowversion, which the
            // server fills and changes on every insert and update, so an insert that gives it an
            // explicit value fails. MD5_CHECKSUM is sized at 32 characters, which is exactly the
            // hexadecimal form of a 16-byte MD5 digest. Every other column accepts NULL.
            script.Add
            (
@"
CREATE TABLE [dbo].[VALNEVO_AAM_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime2](7) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[ALERT_TYPE] [nvarchar](256) NULL,
	[ALERT_SUBTYPE] [nvarchar](256) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[CALLER_ID] [nvarchar](256) NULL,
	[ASSIGNMENT_GROUP_ID] [nvarchar](256) NULL,
	[SERVICENOW_SUMMARY] [nvarchar](max) NULL,
	[SERVICENOW_MESSAGE] [nvarchar](max) NULL,
	[SERVICENOW_COMMENT] [nvarchar](max) NULL,
	[SERVICENOW_PARAMETER_JSON] [nvarchar](max) NULL,
	[PRIORITY] [nvarchar](256) NULL,
	[OPSGENIE_MESSAGE] [nvarchar](max) NULL,
	[OPSGENIE_DESCTEXT] [nvarchar](max) NULL,
	[NOTE] [nvarchar](max) NULL,
	[TEAMS] [nvarchar](256) NULL,
	[RECIPIENTS] [nvarchar](256) NULL,
	[ACTIONS] [nvarchar](256) NULL,
	[TAGS] [nvarchar](256) NULL,
	[OPSGENIE_PARAMETER_JSON] [nvarchar](max) NULL,
	[SERVICEMANAGER_PARAMETER_JSON] [nvarchar](max) NULL,
	[COMMAND_LINE] [nvarchar](max) NULL,
	[REPEAT] [int] NULL,
	[WAVEFILE] [nvarchar](max) NULL,
	[COMMAND] [nvarchar](512) NULL,
	[ARGUMENTS] [nvarchar](max) NULL,
	[COMMAND_TIMEOUT] [int] NULL,
	[NO_LOG] [bit] NULL,
	[TEAMS_ID] [nvarchar](256) NULL,
	[TEAMS_CHANNEL_ID] [nvarchar](256) NULL,
	[TEAMS_POWER_AUTOMATE_URL] [nvarchar](max) NULL,
	[TEAMS_MESSAGE_TYPE] [int] NULL,
	[TEAMS_IMPORTANCE] [int] NULL,
	[TEAMS_MESSAGE] [nvarchar](max) NULL,
	[EMAIL_TYPE] [int] NULL,
	[EMAIL_TO] [nvarchar](256) NULL,
	[EMAIL_CC] [nvarchar](256) NULL,
	[SENDER_NAME] [nvarchar](256) NULL,
	[REPLY_TO] [nvarchar](256) NULL,
	[IMPORTANCE] [int] NULL,
	[SUBJECT] [nvarchar](256) NULL,
	[EMAIL_MESSAGE] [nvarchar](max) NULL,
	[ATTACH] [nvarchar](512) NULL,
	[EMAIL_REPLACE_ESCALATION_RECIPIENTS] [bit] NULL,
	[EMAIL_USE_PLAIN_TEXT] [bit] NULL,
	[EMAIL_INCLUDE_CORRELATION] [bit] NULL,
	[EMAIL_CORRELATION_PAST] [int] NULL,
	[EMAIL_CORRELATION_PAST_UNIT] [int] NULL,
	[EMAIL_CORRELATION_LAYOUT] [int] NULL,
	[EMAIL_RUN_REPORT] [nvarchar](256) NULL,
	[EMAIL_REPORT_NODES] [nvarchar](256) NULL,
	[EMAIL_REPORT_PAST] [int] NULL,
	[EMAIL_REPORT_PAST_UNIT] [int] NULL,
	[EMAIL_REPORT_UNTIL_PAST_END] [bit] NULL,
	[EVENT_ID] [int] NULL,
	[SEVERITY] [int] NULL,
	[DETAIL] [nvarchar](max) NULL,
	[SOURCE] [nvarchar](256) NULL,
	[LOG] [nvarchar](256) NULL,
	[LOG_FILE_PATH] [nvarchar](512) NULL,
	[SAVE_RAW] [bit] NULL,
	[ESCAPE_NEWLINE] [bit] NULL,
	[CUSTOMFORMAT] [nvarchar](max) NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[SERVER] [nvarchar](256) NULL,
	[NETWORK_MESSAGE] [nvarchar](max) NULL,
	[MESSAGE_TIMEOUT] [int] NULL,
	[PSSCRIPT] [nvarchar](max) NULL,
	[PS_SCRIPT_TIMEOUT] [int] NULL,
	[USE_PS_REMOTING] [bit] NULL,
	[PS_PRE_SCRIPT] [nvarchar](256) NULL,
	[REBOOT_MESSAGE] [nvarchar](max) NULL,
	[FORCED_REBOOT] [bit] NULL,
	[REBOOT_AFTER_SHUTDOWN] [bit] NULL,
	[REBOOT_TIMEOUT] [int] NULL,
	[OPERATION] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[PHONE_NUMBER] [nvarchar](256) NULL,
	[SMS_SUBJECT] [nvarchar](256) NULL,
	[SMS_MESSAGE] [nvarchar](max) NULL,
	[SMS_REPLACE_ESCALATION_RECIPIENTS] [bit] NULL,
	[IS_WHATAPP] [bit] NULL,
	[TRAP_MESSAGE] [nvarchar](max) NULL,
	[SNMP_MANAGER_IP] [nvarchar](256) NULL,
	[SNMP_VERSION] [int] NULL,
	[CUSTOM_ENTERPRISE_OID] [nvarchar](256) NULL,
	[ENTERPRISE_SPECIFIC] [int] NULL,
	[COMMUNITY] [nvarchar](256) NULL,
	[SNMP_USER] [nvarchar](256) NULL,
	[AUTH_PASSWORD] [nvarchar](256) NULL,
	[ENCRYPT_PASSWORD] [nvarchar](256) NULL,
	[AUTH_PROTOCOL] [int] NULL,
	[ENCRYPT_ALGORITHM] [int] NULL,
	[SQL_QUERY] [nvarchar](max) NULL,
	[USE_AS_STORED_PROCEDURE] [bit] NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON] [nvarchar](256) NULL,
	[SQL_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NULL,
	[ENCRYPT] [bit] NULL,
	[USER_ACCESS_TOKEN] [nvarchar](256) NULL,
	[USER_ACCESS_SECRET] [nvarchar](256) NULL,
	[CONSUMER_KEY] [nvarchar](256) NULL,
	[CONSUMER_SECRET] [nvarchar](256) NULL,
	[TW_TEXT] [nvarchar](max) NULL,
	[SHELL_SCRIPT] [nvarchar](max) NULL,
	[SCRIPT_TIMEOUT] [int] NULL,
	[CATEGORY] [int] NULL,
	[VBSCRIPT] [nvarchar](max) NULL,
	[WMI_SCRIPT_TIMEOUT] [int] NULL
)
"
            );
            
            // The unique index makes a second row with an existing NAME fail on insert or update.
            // Because NAME is NOT NULL, uniqueness never involves NULL values. Whether names that
            // differ only in letter case count as duplicates depends on the column's collation. In
            // SQL Server, index names are scoped to their table, so the same IX_NAME can exist on
            // other tables.
            script.Add
            (
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_AAM_ALERT] ([NAME] ASC)
"
            );

            // ToArray keeps the order in which the statements were added: CREATE TABLE first,
            // CREATE UNIQUE INDEX second.
            return script.ToArray();
        }
	}
}
