/*
 * Defines the database schema for a set of alert-monitoring tables. Each table gets one subclass
 * of Common.PrepareSqlTables that hands its connection string, a null second argument and a fixed
 * table name to the base constructor. Each subclass reports the simple name of a matching
 * AAM_DATA.Models type through GetSchemaCheckObjectName. Its GetCreationScript returns two
 * statements: CREATE TABLE at index 0 and one CREATE INDEX at index 1. The console table is the
 * root of a hierarchy: keyword and instance rows point to it through MOTHER_UUID, and memo and
 * escalation rows point to instance rows, each link declared with ON DELETE CASCADE.
 */
using AAM_DB_SQLITE.Common;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace AAM_DB_SQLITE.ADO
{
    /// <summary>
    /// Runtime statistics table with no foreign keys, so its script refers to no other table in
    /// this set. Each row carries a NAME, a DATE, an integer CATEGORY, an optional VENDOR and four
    /// NOT NULL integer columns (REQUEST, INSTANCE, ALERT, DISCARDED).
    /// </summary>
    public class PrepareAAMRuntimeStatTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here is repeated literally inside both statements of
        /// GetCreationScript. Renaming the table means changing this argument and every script
        /// string together, because nothing links them.
        /// </summary>
        public PrepareAAMRuntimeStatTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_RUNTIME_STAT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name yields only the bare class name, here "AAMRuntimeStatTable" with no
            // namespace, so it differs from the SQL table name. Renaming that model class changes
            // the value returned.
            return typeof(AAM_DATA.Models.AAMRuntimeStatTable).Name;
        }


        /// <summary>
        /// The index at position 1 names the table created at position 0, so it can only succeed
        /// after that statement has run. Neither statement uses IF NOT EXISTS, so running either
        /// against a database that already holds the table or index raises an error.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // A new list and array are built on every call, so a caller that alters the returned
            // array does not affect the next call.
            return new List<string>
            {
                // 0 TABLE
                @"
CREATE TABLE [VALNEVO_AAM_RUNTIME_STAT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DATE] [datetime] NOT NULL,
	[CATEGORY] [int] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[REQUEST] [int] NOT NULL,
	[INSTANCE] [int] NOT NULL,
	[ALERT] [int] NOT NULL,
	[DISCARDED] [int] NOT NULL
)
"
              , // 1 INDEX
                @"
CREATE UNIQUE INDEX [IX_NAME_1F126AEF-F5EE-443B-8A4B-8F2554357D2E] ON [VALNEVO_AAM_RUNTIME_STAT] ([NAME] ASC, [DATE] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// Alert definition table: one wide row per alert, with audit columns, lock columns, an
    /// MD5_CHECKSUM sized to 32 characters (the length of an MD5 hex string) and a DISCRIMINATOR.
    /// Apart from UUID, CREATE_TIME_UTC, MODIFY_TIME_UTC, MD5_CHECKSUM, DISCRIMINATOR, NAME and
    /// BUNDLED, every column is nullable, so a row only has to fill the columns that apply to it.
    /// </summary>
    public class PrepareAlertTable : Common.PrepareSqlTables
    {
        public PrepareAlertTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_ALERT")
        {
        }

        /// <summary>
        /// Returns "AlertTable", the simple class name of the model type, not the SQL table name
        /// "VALNEVO_AAM_ALERT".
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.AlertTable).Name;
        }


        /// <summary>
        /// The unique index on NAME alone means a second alert row with an existing NAME is
        /// rejected on insert or update. For example, two alerts both named "disk" cannot coexist,
        /// whatever their other columns hold.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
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
	[ROWVERSION] [timestamp] NULL,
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
"
              , // 1 INDEX
                @"
CREATE UNIQUE INDEX [IX_NAME_6BA2CD8F-46AA-4C85-B654-379B835D5FB5] ON [VALNEVO_AAM_ALERT] ([NAME] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// Root console table that the keyword and instance tables reference by UUID. Deleting a row
    /// here cascades to its keyword and instance rows, and through the instances on to their memo
    /// and escalation rows. RELATOR, MACHINE, RULE, PRIORITY, STATUS, PENDING_INSTANCE_COUNT and
    /// the LATEST_* times other than LATEST_ALERT_FIRE_TIME_UTC are NOT NULL and must be supplied
    /// on insert.
    /// </summary>
    public class PrepareEventConsoleTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The table name given here is the one that five other scripts' foreign keys also name,
        /// either directly or through the instance table. Renaming it means editing the REFERENCES
        /// clauses of the keyword and instance tables as well.
        /// </summary>
        public PrepareEventConsoleTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_CONSOLE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EventConsoleTable).Name;
        }


        /// <summary>
        /// The index on (MACHINE, RULE) is not unique, so several console rows may share the same
        /// machine and rule. As a composite index it serves filters on MACHINE alone or on MACHINE
        /// with RULE, but not on RULE alone, since MACHINE is its leading column.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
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
	[ROWVERSION] [timestamp] NULL,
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
"
              , // 1 INDEX
                @"
CREATE INDEX [IX_RULE_E224A9FD-9413-49AA-B637-9986572DD04E] ON [VALNEVO_AAM_CONSOLE] ([MACHINE] ASC, [RULE] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// Keyword rows belong to one console row through MOTHER_UUID. When foreign keys are enforced,
    /// inserting a keyword whose MOTHER_UUID matches no console UUID is rejected, and deleting the
    /// console row deletes its keywords.
    /// </summary>
    public class PrepareEventKeywordTable : Common.PrepareSqlTables
    {
        public PrepareEventKeywordTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_CONSOLE_KEYWORD")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EventKeywordTable).Name;
        }


        /// <summary>
        /// The non-unique MOTHER_UUID index lets one console row own many keyword rows, even with
        /// repeated KEYWORD values. It also serves lookups of all children of a given parent,
        /// including the lookups a cascade delete performs.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_KEYWORD](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEYWORD] [nvarchar](256) NULL,
	[RESOLVED] [bit] NOT NULL,

	CONSTRAINT [FK_AAM_EVENTKEYWORD_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE] ([UUID])
	ON DELETE CASCADE
)
"
              , // 1 INDEX
                @"
CREATE INDEX [MOTHER_UUID_56AC5F79-CDC9-4FA7-880A-9775E679AAF1] ON [VALNEVO_AAM_CONSOLE_KEYWORD] ([MOTHER_UUID] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// Instance table that sits in the middle of the hierarchy. It is a child of the console table
    /// and the parent of the EAP memo, alert memo and the three escalation tables. Deleting an
    /// instance row cascades to those five tables, so their rows never outlive their instance while
    /// foreign keys are enforced.
    /// </summary>
    public class PrepareEventInstanceTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Because five other scripts reference this table name in their REFERENCES clauses,
        /// renaming it here requires the same change in each of them.
        /// </summary>
        public PrepareEventInstanceTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_CONSOLE_INSTANCE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EventInstanceTable).Name;
        }


        /// <summary>
        /// PRIORITY, ALERT_TIME_UTC, RECORD_TIME_UTC and HANDLED are the only NOT NULL columns
        /// besides the two UUIDs. Every integration column (Remedy, Teams, ServiceNow, Opsgenie,
        /// service manager identifiers) may stay NULL.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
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
	[SERVICEMANAGER_ENTRY_ID] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_EVENTINSTANCE_EVENTCONSOLE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE] ([UUID])
	ON DELETE CASCADE
)
"
              , // 1 INDEX
                @"
CREATE INDEX [MOTHER_UUID_67B33AFE-5A15-41D8-BD3D-D69C8199095E] ON [VALNEVO_AAM_CONSOLE_INSTANCE] ([MOTHER_UUID] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// EAP memo rows hang off an instance row through MOTHER_UUID and are removed when that
    /// instance is deleted. SLA is the only NOT NULL column besides the two UUIDs.
    /// </summary>
    public class PrepareEventEAPMemoTable : Common.PrepareSqlTables
    {
        public PrepareEventEAPMemoTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_CONSOLE_EAP_MEMO")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EventEAPMemoTable).Name;
        }


        /// <summary>
        /// The foreign key here targets VALNEVO_AAM_CONSOLE_INSTANCE, not the console table, so
        /// these rows reach a console row only through their instance.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_EAP_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MACHINE] [nvarchar](256) NULL,
	[SLA] [bit] NOT NULL,
	[RULE_CATEGORY] [nvarchar](256) NULL,
	[RULE] [nvarchar](256) NULL,
	[KEYWORDS] [ntext] NULL,
	[APP_NAME] [nvarchar](256) NULL,
	[SHORT_DESCRIPTION] [ntext] NULL,
	[LONG_DESCRIPTION] [ntext] NULL,
	[SEVERITY] [int] NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_EVENTEAPMEMO_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
"
              , // 1 INDEX
                @"
CREATE INDEX [MOTHER_UUID_B7BE6B1E-CBD7-4A39-83FA-5BF8B714CE9F] ON [VALNEVO_AAM_CONSOLE_EAP_MEMO] ([MOTHER_UUID] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// Alert memo rows record alerts tied to one instance. ALERT_SUBMIT_TIME_UTC, STATUS,
    /// ESCALATION and RESOLVED are required, while ALERT_FIRE_TIME_UTC may stay NULL.
    /// </summary>
    public class PrepareEventAlertMemoTable : Common.PrepareSqlTables
    {
        public PrepareEventAlertMemoTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_CONSOLE_ALERT_MEMO")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EventAlertMemoTable).Name;
        }


        /// <summary>
        /// The index on MOTHER_UUID is not unique, so one instance may carry any number of alert
        /// memo rows.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ALERT_MEMO](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NULL,
	[ALERT_SUBMIT_TIME_UTC] [datetime] NOT NULL,
	[ALERT_FIRE_TIME_UTC] [datetime] NULL,
	[STATUS] [int] NOT NULL,
	[ESCALATION] [bit] NOT NULL,
	[RESOLVED] [bit] NOT NULL,
	[MEMO] [ntext] NULL,

	CONSTRAINT [FK_AAM_EVENTALERTMEMO_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
"
              , // 1 INDEX
                @"
CREATE INDEX [MOTHER_UUID_C57332EA-4A16-435A-A08A-D84D30C01404] ON [VALNEVO_AAM_CONSOLE_ALERT_MEMO] ([MOTHER_UUID] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// Key/value rows attached to an instance. KEY is bracketed because it is a reserved SQL word,
    /// and the brackets let it serve as a column name.
    /// </summary>
    public class PrepareEscalationEnvironmentTable : Common.PrepareSqlTables
    {
        public PrepareEscalationEnvironmentTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EscalationEnvironmentTable).Name;
        }


        /// <summary>
        /// No uniqueness is declared on (MOTHER_UUID, KEY), so the schema accepts several rows with
        /// the same KEY for one instance. Any rule against that would have to be kept by the code
        /// that writes these rows.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_ESCALATIONENVIRONMENT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
"
              , // 1 INDEX
                @"
CREATE INDEX [MOTHER_UUID_8518523F-AC16-467A-AA02-CC182767CDD1] ON [VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT] ([MOTHER_UUID] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// User rows attached to an instance, each with a required integer TYPE. USER is bracketed
    /// because it is a reserved SQL word.
    /// </summary>
    public class PrepareEscalationUserTable : Common.PrepareSqlTables
    {
        public PrepareEscalationUserTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_CONSOLE_ESCALATION_USER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EscalationUserTable).Name;
        }


        /// <summary>
        /// Like the other child tables, the non-unique MOTHER_UUID index allows many user rows per
        /// instance, and the cascade removes them with their instance.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_USER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TYPE] [int] NOT NULL,
	[USER] [nvarchar](256) NULL,

	CONSTRAINT [FK_AAM_ESCALATIONUSER_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
"
              , // 1 INDEX
                @"
CREATE INDEX [MOTHER_UUID_C88C3CC6-870F-447D-87C9-2264B5C605AF] ON [VALNEVO_AAM_CONSOLE_ESCALATION_USER] ([MOTHER_UUID] ASC)
" 
            }.ToArray();
        }

    }


    /// <summary>
    /// Escalation alert rows scheduled for an instance: NEXT_FIRE_TIME_UTC, USE_UTC and FIRE_LATER
    /// are required. The time range, calendar and REPEATMINUTES columns are nullable, so a row may
    /// carry none of them.
    /// </summary>
    public class PrepareEscalationAlertTable : Common.PrepareSqlTables
    {
        public PrepareEscalationAlertTable(string connectionString) : 
            base(connectionString, null, "VALNEVO_AAM_CONSOLE_ESCALATION_ALERT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(AAM_DATA.Models.EscalationAlertTable).Name;
        }


        /// <summary>
        /// Deleting the parent instance removes these rows through ON DELETE CASCADE. Deleting a
        /// console row reaches them in two steps, console to instance and instance to this table.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                // 0 TABLE
                @"
CREATE TABLE [VALNEVO_AAM_CONSOLE_ESCALATION_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NEXT_FIRE_TIME_UTC] [datetime] NOT NULL,
	[ALERTNAME] [nvarchar](256) NULL,
	[PARAMETER_1] [nvarchar](256) NULL,
	[PARAMETER_2] [nvarchar](256) NULL,
	[WITHIN_TIME_RANGE] [bit] NULL,
	[START_TIME] [datetime] NULL,
	[END_TIME] [datetime] NULL,
	[USE_UTC] [bit] NOT NULL,
	[FIRE_LATER] [bit] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[REPEATMINUTES] [int] NULL,

	CONSTRAINT [FK_AAM_ESCALATIONALERT_EVENTINSTANCE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_AAM_CONSOLE_INSTANCE] ([UUID])
	ON DELETE CASCADE
)
"
              , // 1 INDEX
                @"
CREATE INDEX [MOTHER_UUID_5CA28248-F377-402E-AE12-CB710615010E] ON [VALNEVO_AAM_CONSOLE_ESCALATION_ALERT] ([MOTHER_UUID] ASC)
" 
            }.ToArray();
        }

    }


}
