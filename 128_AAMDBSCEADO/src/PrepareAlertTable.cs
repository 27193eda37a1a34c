/*
 * Describes the alert definition table for the shared PrepareSqlTables base. The constructor fixes
 * the table name, GetSchemaCheckObjectName names the matching model type, and GetCreationScript
 * returns two statements in order: the table, then a unique index on NAME. The identifiers are
 * fixed strings, so the table name in the constructor and in both scripts must be kept in step by
 * hand.
 */
namespace AAM_DB_SCE.ADO
{
#region Using Directives

    using System.Collections.Generic;
    using AAM_DATA.Models;
    using AAM_DB_SCE.Common;


#endregion

    public class PrepareAlertTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The connection string is passed on unchanged. Schema is null, so only the bare table
        /// name reaches the base, which matches the unqualified name used in the scripts.
        /// </summary>
        public PrepareAlertTable(string connectionString) : base(connectionString: connectionString, schema: null, sqlTable: "VALNEVO_AAM_ALERT") 
        {
        }

        /// <summary>
        /// Returns the simple type name without its namespace, "AlertTable", so renaming that model
        /// class changes the value returned here.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(AlertTable).Name;
        }

        /// <summary>
        /// Each array element is a separate statement, and their order matters. The index statement
        /// refers to a table that exists only after the first element has run.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            var stringList = new List<string>();

            // Nearly all columns are nullable, so an insert must supply only UUID,
            // CREATE_TIME_UTC, MODIFY_TIME_UTC, MD5_CHECKSUM, DISCRIMINATOR, NAME and BUNDLED.
            // ROWVERSION is a timestamp column that SQL Server fills itself and changes on every
            // update. MD5_CHECKSUM is sized at 32 characters, the length of an MD5 digest written
            // in hex.
            stringList.Add(@"
CREATE TABLE [VALNEVO_AAM_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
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
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[ALERT_TYPE] [nvarchar](256) NULL,
	[ALERT_SUBTYPE] [nvarchar](256) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[CALLER_ID] [nvarchar](256) NULL,
	[ASSIGNMENT_GROUP_ID] [nvarchar](256) NULL,
	[SERVICENOW_SUMMARY] [ntext] NULL,
	[SERVICENOW_MESSAGE] [ntext] NULL,
	[SERVICENOW_COMMENT] [ntext] NULL,
	[SERVICENOW_PARAMETER_JSON] [ntext] NULL,
	[PRIORITY] [nvarchar](256) NULL,
	[OPSGENIE_MESSAGE] [ntext] NULL,
	[OPSGENIE_DESCTEXT] [ntext] NULL,
	[NOTE] [ntext] NULL,
	[TEAMS] [nvarchar](256) NULL,
	[RECIPIENTS] [nvarchar](256) NULL,
	[ACTIONS] [nvarchar](256) NULL,
	[TAGS] [nvarchar](256) NULL,
	[OPSGENIE_PARAMETER_JSON] [ntext] NULL,
	[SERVICEMANAGER_PARAMETER_JSON] [ntext] NULL,
	[COMMAND_LINE] [ntext] NULL,
	[REPEAT] [int] NULL,
	[WAVEFILE] [ntext] NULL,
	[COMMAND] [nvarchar](512) NULL,
	[ARGUMENTS] [ntext] NULL,
	[COMMAND_TIMEOUT] [int] NULL,
	[NO_LOG] [bit] NULL,
	[TEAMS_ID] [nvarchar](256) NULL,
	[TEAMS_CHANNEL_ID] [nvarchar](256) NULL,
	[TEAMS_POWER_AUTOMATE_URL] [ntext] NULL,
	[TEAMS_MESSAGE_TYPE] [int] NULL,
	[TEAMS_IMPORTANCE] [int] NULL,
	[TEAMS_MESSAGE] [ntext] NULL,
	[EMAIL_TYPE] [int] NULL,
	[EMAIL_TO] [nvarchar](256) NULL,
	[EMAIL_CC] [nvarchar](256) NULL,
	[SENDER_NAME] [nvarchar](256) NULL,
	[REPLY_TO] [nvarchar](256) NULL,
	[IMPORTANCE] [int] NULL,
	[SUBJECT] [nvarchar](256) NULL,
	[EMAIL_MESSAGE] [ntext] NULL,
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
	[DETAIL] [ntext] NULL,
	[SOURCE] [nvarchar](256) NULL,
	[LOG] [nvarchar](256) NULL,
	[LOG_FILE_PATH] [nvarchar](512) NULL,
	[SAVE_RAW] [bit] NULL,
	[ESCAPE_NEWLINE] [bit] NULL,
	[CUSTOMFORMAT] [ntext] NULL,
	[ACCOUNT] [nvarchar](256) NULL,
	[SERVER] [nvarchar](256) NULL,
	[NETWORK_MESSAGE] [ntext] NULL,
	[MESSAGE_TIMEOUT] [int] NULL,
	[PSSCRIPT] [ntext] NULL,
	[PS_SCRIPT_TIMEOUT] [int] NULL,
	[USE_PS_REMOTING] [bit] NULL,
	[PS_PRE_SCRIPT] [nvarchar](256) NULL,
	[REBOOT_MESSAGE] [ntext] NULL,
	[FORCED_REBOOT] [bit] NULL,
	[REBOOT_AFTER_SHUTDOWN] [bit] NULL,
	[REBOOT_TIMEOUT] [int] NULL,
	[OPERATION] [int] NULL,
	[SERVICE_NAME] [nvarchar](256) NULL,
	[DISPLAY_NAME] [nvarchar](256) NULL,
	[PHONE_NUMBER] [nvarchar](256) NULL,
	[SMS_SUBJECT] [nvarchar](256) NULL,
	[SMS_MESSAGE] [ntext] NULL,
	[SMS_REPLACE_ESCALATION_RECIPIENTS] [bit] NULL,
	[IS_WHATAPP] [bit] NULL,
	[TRAP_MESSAGE] [ntext] NULL,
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
	[SQL_QUERY] [ntext] NULL,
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
	[TW_TEXT] [ntext] NULL,
	[SHELL_SCRIPT] [ntext] NULL,
	[SCRIPT_TIMEOUT] [int] NULL,
	[CATEGORY] [int] NULL,
	[VBSCRIPT] [ntext] NULL,
	[WMI_SCRIPT_TIMEOUT] [int] NULL
)
");

            // NAME is unique across the whole table. Inserting a new alert with an existing name,
            // or renaming one to an existing name, fails, even though the UUID primary key alone
            // would allow it.
            stringList.Add(@"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_AAM_ALERT] ([NAME] ASC)
");

            // A fresh list is built on every call, so each caller gets its own array with the
            // table statement first and the index second.
            return stringList.ToArray();
        }
    }
}
