/*
 * Prepares the table that holds every Compliance Automator rule. The constructor names the table,
 * which is also the first entry CheckDatabase tests. GetSchemaCheckObjectName gives the name of
 * the entity class the rows map to. GetCreationScript returns the statements that create the table
 * and its index, as separate strings in the order they must run.
 */
using RalriTor;
using System.Collections.Generic;

namespace SydaLin.ADO
{
    /// <summary>
    /// Creates the table of the Compliance Automator rules (one row per rule, its type in DISCRIMINATOR), as GarteTraContext maps it.
    /// </summary>
    public class PrepareOmegaSDKRuleTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The table name must match the name in the creation script and in the data layer's
        /// sqlTables list; the null second argument is passed on unchanged.
        /// </summary>
        public PrepareOmegaSDKRuleTable(string connectionString) :
            base(connectionString, null, "VALNEVO_OMEGA_COMPLIANCE_RULE") { }

        public override string GetSchemaCheckObjectName()
        {
            // Taken from typeof rather than written out, so the returned name follows the class if
            // it is renamed.
            return typeof(OmegaSDKRuleTable).Name;
        }

        /// <summary>
        /// The script is returned as separate statements because the unique index can only be
        /// created after its table exists.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // UUID is the primary key that Add fills with Guid.NewGuid. The CREATE_ and MODIFY_
            // columns and MD5_CHECKSUM hold the record header and checksum that Add and Update
            // stamp; nvarchar(32) fits the 32 hex digits of an MD5 hash. DISCRIMINATOR names each
            // row's rule type, which OfType<T> filters on. Every type's fields share this one row,
            // so every column after CHECK_OCCURRENCE allows NULL. The unique index on NAME rejects
            // a second rule with the same name.
            return new List<string>
            {
                "\r\n" +
                "CREATE TABLE [VALNEVO_OMEGA_COMPLIANCE_RULE](\r\n" +
                "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
                "\t[CREATE_TIME_UTC] [datetime] NOT NULL,\r\n" +
                "\t[CREATE_USER] [nvarchar](256) NULL,\r\n" +
                "\t[CREATE_MACHINE] [nvarchar](256) NULL,\r\n" +
                "\t[CREATE_DOMAIN] [nvarchar](256) NULL,\r\n" +
                "\t[MODIFY_TIME_UTC] [datetime] NOT NULL,\r\n" +
                "\t[MODIFY_USER] [nvarchar](256) NULL,\r\n" +
                "\t[MODIFY_MACHINE] [nvarchar](256) NULL,\r\n" +
                "\t[MODIFY_DOMAIN] [nvarchar](256) NULL,\r\n" +
                "\t[MD5_CHECKSUM] [nvarchar](32) NOT NULL,\r\n" +
                "\t[ROWVERSION] [timestamp] NULL,\r\n" +
                "\t[DISCRIMINATOR] [nvarchar](128) NOT NULL,\r\n" +
                "\t[NAME] [nvarchar](256) NOT NULL,\r\n" +
                "\t[RULE_TYPE] [uniqueidentifier] NOT NULL,\r\n" +
                "\t[GROUP_ACCESS] [int] NULL,\r\n" +
                "\t[OTHER_ACCESS] [int] NULL,\r\n" +
                "\t[BUNDLED] [bit] NOT NULL,\r\n" +
                "\t[NO_RAISE_EVENT] [bit] NOT NULL,\r\n" +
                "\t[DESCRIPTION] [ntext] NULL,\r\n" +
                "\t[RULE_CATEGORY] [nvarchar](256) NULL,\r\n" +
                "\t[SUBCATEGORY] [nvarchar](256) NULL,\r\n" +
                "\t[FOLDER_PATH] [nvarchar](512) NULL,\r\n" +
                "\t[CONSOLE_COMMENT] [nvarchar](256) NULL,\r\n" +
                "\t[SAVE_TO_APU] [bit] NOT NULL,\r\n" +
                "\t[DATA_STORE] [nvarchar](256) NULL,\r\n" +
                "\t[LOGEACH] [bit] NOT NULL,\r\n" +
                "\t[LOGEACH_AFTER] [int] NULL,\r\n" +
                "\t[CHECK_OCCURRENCE] [bit] NOT NULL,\r\n" +
                "\t[OCCURRENCE] [int] NULL,\r\n" +
                "\t[RESET_AFTER] [int] NULL,\r\n" +
                "\t[IGNORE_SAME_EVENT_LOOKBACK] [int] NULL,\r\n" +
                "\t[URL] [nvarchar](256) NULL,\r\n" +
                "\t[RUNBOOK] [ntext] NULL,\r\n" +
                "\t[APPLICATION] [nvarchar](256) NULL,\r\n" +
                "\t[PS_TIMEOUT] [int] NULL,\r\n" +
                "\t[BROKEN_IF_PS_TIMEOUT] [bit] NULL,\r\n" +
                "\t[PS_TITILE] [nvarchar](256) NULL,\r\n" +
                "\t[HIDE_PS_SCRIPT] [bit] NULL,\r\n" +
                "\t[PS_SCRIPT] [ntext] NULL,\r\n" +
                "\t[TAG_1] [nvarchar](256) NULL,\r\n" +
                "\t[TAG_2] [nvarchar](256) NULL,\r\n" +
                "\t[TAG_3] [nvarchar](256) NULL,\r\n" +
                "\t[PS_PRE_SCRIPT] [nvarchar](256) NULL,\r\n" +
                "\t[LOG_PATH] [ntext] NULL,\r\n" +
                "\t[TIMEOUT] [int] NULL,\r\n" +
                "\t[LOG_PATH_IS_REGEX] [bit] NULL,\r\n" +
                "\t[READ_LAST_LINES] [int] NULL,\r\n" +
                "\t[DT_VARIABLE_HOUR_BIAS] [int] NULL,\r\n" +
                "\t[DT_VARIABLE_USE_YESTERDAY] [bit] NULL,\r\n" +
                "\t[SCAN_OPTION] [int] NULL,\r\n" +
                "\t[TIME_FORMAT] [ntext] NULL,\r\n" +
                "\t[IS_UTC] [bit] NULL,\r\n" +
                "\t[IGNORE_PAST] [int] NULL,\r\n" +
                "\t[PAST_UNIT] [int] NULL,\r\n" +
                "\t[EVENT_FORMAT] [int] NULL,\r\n" +
                "\t[FINA] [bit] NULL,\r\n" +
                "\t[EVENT_ID] [int] NULL,\r\n" +
                "\t[ALERT_IF_CONDITION] [int] NULL,\r\n" +
                "\t[ALERT_CONTAIN_VALUE] [ntext] NULL,\r\n" +
                "\t[ALERT_CONTAIN_VALUE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[ALERT_CONTAIN_VALUE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[CORRECT_IF_CONDITION] [int] NULL,\r\n" +
                "\t[CORRECT_CONTAIN_VALUE] [ntext] NULL,\r\n" +
                "\t[CORRECT_CONTAIN_VALUE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[CORRECT_CONTAIN_VALUE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[ARCHIVE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[ARCHIVE_CONTAIN_VALUE] [ntext] NULL,\r\n" +
                "\t[ARCHIVE_CONTAIN_VALUE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[ARCHIVE_CONTAIN_VALUE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[ADVANCED_FILTER] [ntext] NULL,\r\n" +
                "\t[CORRECT_ADVANCED_FILTER] [ntext] NULL,\r\n" +
                "\t[ARCHIVE_ADVANCED_FILTER] [ntext] NULL,\r\n" +
                "\t[PS] [ntext] NULL,\r\n" +
                "\t[INCLUDE_LINES_BEFORE] [int] NULL,\r\n" +
                "\t[INCLUDE_LINES_AFTER] [int] NULL,\r\n" +
                "\t[ALERT_IF_MORE_THAN] [int] NULL,\r\n" +
                "\t[ALERT_IF_NO_EVENT] [bit] NULL,\r\n" +
                "\t[NO_ALERT_IF_NO_ENOUGH_DATA] [bit] NULL,\r\n" +
                "\t[STARTTIME] [ntext] NULL,\r\n" +
                "\t[ENDTIME] [ntext] NULL,\r\n" +
                "\t[SAVE_ARCHIVE_ALL] [bit] NULL,\r\n" +
                "\t[SAVE_ARCHIVE_ONLY] [bit] NULL,\r\n" +
                "\t[REPOSITORY] [ntext] NULL,\r\n" +
                "\t[GROUP_REGEX] [ntext] NULL,\r\n" +
                "\t[GROUP_INDEX_ID] [int] NULL,\r\n" +
                "\t[GROUP_INDEX_SEVERITY] [int] NULL,\r\n" +
                "\t[GROUP_INDEX_CATEGORY] [int] NULL,\r\n" +
                "\t[GROUP_INDEX_SOURCE] [int] NULL,\r\n" +
                "\t[GROUP_INDEX_USER] [int] NULL,\r\n" +
                "\t[GROUP_INDEX_KEYWORD] [int] NULL,\r\n" +
                "\t[GROUP_INDEX_MESSAGE] [int] NULL,\r\n" +
                "\t[ALERT_TIME_OPTION] [int] NULL,\r\n" +
                "\t[LOG_TYPE] [int] NULL,\r\n" +
                "\t[USER_ID] [ntext] NULL,\r\n" +
                "\t[CLIENT_IP_ADDRESS] [ntext] NULL,\r\n" +
                "\t[OPERATION] [ntext] NULL,\r\n" +
                "\t[RESULT_STATUS] [ntext] NULL,\r\n" +
                "\t[WORKLOAD] [ntext] NULL,\r\n" +
                "\t[CORRECT_EVENT_STATUS] [ntext] NULL,\r\n" +
                "\t[MESSAGE_PRIORITY] [ntext] NULL,\r\n" +
                "\t[MESSAGE_FACILITY] [ntext] NULL,\r\n" +
                "\t[EVENT_NAME] [ntext] NULL,\r\n" +
                "\t[EVENT_NAME_IF_CONDITION] [int] NULL,\r\n" +
                "\t[EVENT_NAME_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[EVENT_NAME_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[SEVERITY] [ntext] NULL,\r\n" +
                "\t[ONLY_MONITORED_OBJECT] [bit] NULL,\r\n" +
                "\t[USER_NAME] [ntext] NULL,\r\n" +
                "\t[USER_NAME_IF_CONDITION] [int] NULL,\r\n" +
                "\t[USER_NAME_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[USER_NAME_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[COMPUTERESOURCE] [ntext] NULL,\r\n" +
                "\t[COMPUTERESOURCE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[COMPUTERESOURCE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[COMPUTERESOURCE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[DATACENTER] [ntext] NULL,\r\n" +
                "\t[DATACENTER_IF_CONDITION] [int] NULL,\r\n" +
                "\t[DATACENTER_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[DATACENTER_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[HOST] [ntext] NULL,\r\n" +
                "\t[HOST_IF_CONDITION] [int] NULL,\r\n" +
                "\t[HOST_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[HOST_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[VM] [ntext] NULL,\r\n" +
                "\t[VM_IF_CONDITION] [int] NULL,\r\n" +
                "\t[VM_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[VM_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[CORRECT_EVENT_TYPE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[CORRECT_EVENT_TYPE_VALUE] [ntext] NULL,\r\n" +
                "\t[CORRECT_EVENT_TYPE_VALUE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[CORRECT_EVENT_TYPE_VALUE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[KEY] [ntext] NULL,\r\n" +
                "\t[ESX_LOG] [bit] NULL,\r\n" +
                "\t[EXCLUDE_ACCOUNT_MANAGEMENT] [bit] NULL,\r\n" +
                "\t[EXCLUDE_COMPUTER_MANAGEMENT] [bit] NULL,\r\n" +
                "\t[EXCLUDE_DS_OBJECT] [bit] NULL,\r\n" +
                "\t[EXCLUDE_FILE_SYSTEM] [bit] NULL,\r\n" +
                "\t[EXCLUDE_GROUP_MANAGEMENT] [bit] NULL,\r\n" +
                "\t[EXCLUDE_HOST_SESSION] [bit] NULL,\r\n" +
                "\t[EXCLUDE_KERBEROS_AUTH] [bit] NULL,\r\n" +
                "\t[EXCLUDE_LOGON_LOGOFF] [bit] NULL,\r\n" +
                "\t[EXCLUDE_NPS_OPERATION] [bit] NULL,\r\n" +
                "\t[EXCLUDE_POLICY_CHANGE] [bit] NULL,\r\n" +
                "\t[EXCLUDE_PROCESS_EVENT] [bit] NULL,\r\n" +
                "\t[EXCLUDE_SYSTEM_EVENT] [bit] NULL,\r\n" +
                "\t[EXCLUDE_TASK_EVENT] [bit] NULL,\r\n" +
                "\t[IGNORE_REPEAT_MINUTES] [int] NULL,\r\n" +
                "\t[EXCLUDE_LOGON_PELVATRA] [bit] NULL,\r\n" +
                "\t[EXCLUDE_LOGON_MACHINE] [bit] NULL,\r\n" +
                "\t[EXCLUDE_LOGON_WHO] [ntext] NULL,\r\n" +
                "\t[EXCLUDE_LOGON_WHO_IF_CONDITION] [int] NULL,\r\n" +
                "\t[EXCLUDE_LOGON_WHO_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[EXCLUDE_LOGON_WHO_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[INCLUDE_LOGON_WHERE] [bit] NULL,\r\n" +
                "\t[EXCLUDE_LOGON_WHERE] [ntext] NULL,\r\n" +
                "\t[ADVANCED_EXCLUDE_FILTER] [ntext] NULL,\r\n" +
                "\t[METHOD] [int] NULL,\r\n" +
                "\t[EVENT_FLOOD] [bit] NULL,\r\n" +
                "\t[DATA_LOSS] [bit] NULL,\r\n" +
                "\t[POLICY_NOT_SET] [bit] NULL,\r\n" +
                "\t[ARCHIVE_AUDIT_FAILURE] [bit] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_ID] [ntext] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_USER] [ntext] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_USER_IF_CONDITION] [int] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_USER_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_USER_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_CATEGORY] [ntext] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_CATEGORY_IF_CONDITION] [int] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_CATEGORY_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_CATEGORY_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_SOURCE] [ntext] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_SOURCE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_SOURCE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_SOURCE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_MESSAGE] [ntext] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_MESSAGE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_MESSAGE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[ARCHIVE_EVENT_MESSAGE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[USE_DATA_XPATH] [ntext] NULL,\r\n" +
                "\t[LOG_NAME] [ntext] NULL,\r\n" +
                "\t[FILTER_OPTION] [int] NULL,\r\n" +
                "\t[EVENT_ID_NTEXT] [ntext] NULL,\r\n" +
                "\t[EVENT_USER] [ntext] NULL,\r\n" +
                "\t[EVENT_USER_IF_CONDITION] [int] NULL,\r\n" +
                "\t[EVENT_USER_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[EVENT_USER_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[EVENT_CATEGORY] [ntext] NULL,\r\n" +
                "\t[EVENT_CATEGORY_IF_CONDITION] [int] NULL,\r\n" +
                "\t[EVENT_CATEGORY_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[EVENT_CATEGORY_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[EVENT_SOURCE] [ntext] NULL,\r\n" +
                "\t[EVENT_SOURCE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[EVENT_SOURCE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[EVENT_SOURCE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[EVENT_MESSAGE] [ntext] NULL,\r\n" +
                "\t[EVENT_MESSAGE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[EVENT_MESSAGE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[EVENT_MESSAGE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[USER_XPATH] [ntext] NULL,\r\n" +
                "\t[USER_XPATH_VALUE] [ntext] NULL,\r\n" +
                "\t[USER_XPATH_IF_CONDITION] [int] NULL,\r\n" +
                "\t[USER_XPATH_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[USER_XPATH_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[USER_DATA_INDEX] [int] NULL,\r\n" +
                "\t[USER_DATA] [ntext] NULL,\r\n" +
                "\t[USER_DATA_IF_CONDITION] [int] NULL,\r\n" +
                "\t[USER_DATA_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[USER_DATA_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[TREAT_SAME_EVENTS] [bit] NULL,\r\n" +
                "\t[CORRECT_EVENT_ID] [ntext] NULL,\r\n" +
                "\t[PERFDATA_XPATH] [ntext] NULL,\r\n" +
                "\t[PERFDATA_MACHINE] [ntext] NULL,\r\n" +
                "\t[PERFDATA_MACHINE_IS_XPATH] [bit] NULL,\r\n" +
                "\t[PERFDATA_OBJECT] [ntext] NULL,\r\n" +
                "\t[PERFDATA_OBJECT_IS_XPATH] [bit] NULL,\r\n" +
                "\t[PERFDATA_COUNTER] [ntext] NULL,\r\n" +
                "\t[PERFDATA_COUNTER_IS_XPATH] [bit] NULL,\r\n" +
                "\t[PERFDATA_INSTANCE] [ntext] NULL,\r\n" +
                "\t[PERFDATA_INSTANCE_IS_XPATH] [bit] NULL,\r\n" +
                "\t[READ_LAST_MB] [int] NULL,\r\n" +
                "\t[SHARE_NAME] [ntext] NULL,\r\n" +
                "\t[SHARE_COMPARE] [int] NULL,\r\n" +
                "\t[MATCH_CASE] [bit] NULL,\r\n" +
                "\t[MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[IGNORE_ADMIN_SHARES] [bit] NULL,\r\n" +
                "\t[USE_AUDIT_LOG] [bit] NULL,\r\n" +
                "\t[FIRE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[SHARE_TEST_TYPE] [int] NULL,\r\n" +
                "\t[TEST_NEW_SHARE] [bit] NULL,\r\n" +
                "\t[TEST_DELETE_SHARE] [bit] NULL,\r\n" +
                "\t[TEST_SHARE_PERM_CHANGES] [bit] NULL,\r\n" +
                "\t[TEST_SHARE_OTHER_CHANGES] [bit] NULL,\r\n" +
                "\t[CHECK_PERM_OBJECTS] [int] NULL,\r\n" +
                "\t[TEST_READ_PERM] [ntext] NULL,\r\n" +
                "\t[TEST_WRITE_PERM] [ntext] NULL,\r\n" +
                "\t[TEST_EXECUTE_PERM] [ntext] NULL,\r\n" +
                "\t[TEST_SHARE_STATUS] [ntext] NULL,\r\n" +
                "\t[PS_REMOTING] [bit] NULL\r\n" +
                ")\r\n",
                "\r\n" +
                "CREATE UNIQUE INDEX [IX_NAME_COMPLIANCE_RULE] ON [VALNEVO_OMEGA_COMPLIANCE_RULE] ([NAME] ASC)\r\n"
            }.ToArray();
        }
    }
}
