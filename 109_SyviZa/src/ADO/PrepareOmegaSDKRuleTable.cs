/*
 * Defines how the VALNEVO_OMEGA_MICROSOFT365_RULE table is prepared, as a subclass of
 * Common.PrepareSqlTables. The constructor passes the connection string, a null schema and the
 * fixed table name to the base class. The two overrides supply what the base class needs: a
 * schema-check string taken from the OmegaSDKRuleTable type, and the T-SQL that builds the table
 * and its index. Callers reach this class through the inherited TestSqlTable, which calls
 * CreateTable and then checks the table structure when the base reports existing table info. This
 * table must exist before VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM is created, because that
 * table's MOTHER_UUID foreign key references this table's UUID. Deleting a rule row also deletes
 * its parameter rows through that key's ON DELETE CASCADE.
 */
using System.Collections.Generic;
using RalriTor;
using SyviZa.Common;

namespace SyviZa.ADO
{
    /// <summary>
    /// To prepare the OMEGA_SDK_RULE SQLite table
    /// </summary>
    public class PrepareOmegaSDKRuleTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionString">The connection string to the database</param>
        public PrepareOmegaSDKRuleTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_MICROSOFT365_RULE")
        {
        }

        /// <summary>
        /// To get a string. In general, the string is used to check whether the underlying data schema has been changed to make sure
        /// the data table is up to date.
        /// </summary>
        /// <returns>A string for checking schema</returns>
        public override string GetSchemaCheckObjectName()
        {
            // Returns only the simple type name, "OmegaSDKRuleTable", without its namespace. The
            // doc comment describes this string as the check for whether the underlying data
            // schema has changed, so renaming the OmegaSDKRuleTable class changes the returned
            // value even when no column changes.
            return typeof(OmegaSDKRuleTable).Name;
        }

        /// <summary>
        /// To get database creation TSQL script
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Returns two statements in order: the CREATE TABLE, then a CREATE UNIQUE INDEX on
            // NAME. The index statement names the table, so it must run second. UUID is the
            // primary key. The unique index means no two rules can share a NAME, so an insert that
            // repeats an existing name fails. MD5_CHECKSUM is NOT NULL and sized at 32 characters,
            // which is the length of an MD5 digest written in hex. DISCRIMINATOR, NAME, RULE_TYPE,
            // the two UTC times and the BUNDLED, NO_RAISE_EVENT, SAVE_TO_APU, LOGEACH and
            // CHECK_OCCURRENCE flags are also NOT NULL. Every other column accepts NULL. Each
            // string begins and ends with a CR LF pair.
            return new List<string>
            {
                "\r\n" +
                "CREATE TABLE [VALNEVO_OMEGA_MICROSOFT365_RULE](\r\n" +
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
                "\t[CONN_METHOD] [int] NULL,\r\n" +
                "\t[CONN_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[CONN_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[CONN_AT_LIMIT] [int] NULL,\r\n" +
                "\t[CONN_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[CONN_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[SAVE_RESPONSE_TIME] [bit] NULL,\r\n" +
                "\t[WARNING] [bit] NULL,\r\n" +
                "\t[EXPIRED] [bit] NULL,\r\n" +
                "\t[SKU_INCLUDE] [bit] NULL,\r\n" +
                "\t[SKU] [ntext] NULL,\r\n" +
                "\t[SKU_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[SKU_FINA] [bit] NULL,\r\n" +
                "\t[HEALTH_SERVICE_INCLUDE] [bit] NULL,\r\n" +
                "\t[HEALTH_SERVICE] [ntext] NULL,\r\n" +
                "\t[HEALTH_SERVICE_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[IGNORE_STATUS] [ntext] NULL,\r\n" +
                "\t[SERVICE_FINA] [bit] NULL,\r\n" +
                "\t[IGNORE_OLDER_THAN] [int] NULL,\r\n" +
                "\t[CLASSIFICATION] [ntext] NULL,\r\n" +
                "\t[MC_SERVICE_INCLUDE] [bit] NULL,\r\n" +
                "\t[MC_SERVICE] [ntext] NULL,\r\n" +
                "\t[MC_SERVICE_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[MC_FINA] [bit] NULL,\r\n" +
                "\t[MBX_SIZE_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[MBX_SIZE_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_SIZE_AT_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_SIZE_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_SIZE_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[MBX_SIZE_MAILBOX_INCLUDE] [bit] NULL,\r\n" +
                "\t[MBX_SIZE_MAILBOX] [ntext] NULL,\r\n" +
                "\t[MBX_SIZE_MAILBOX_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[MBX_SIZE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[MBX_SIZE_FINA] [bit] NULL,\r\n" +
                "\t[MBX_COUNT_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[MBX_COUNT_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_COUNT_AT_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_COUNT_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_COUNT_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[MBX_COUNT_MAILBOX_INCLUDE] [bit] NULL,\r\n" +
                "\t[MBX_COUNT_MAILBOX] [ntext] NULL,\r\n" +
                "\t[MBX_COUNT_MAILBOX_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[MBX_COUNT_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[MBX_COUNT_FINA] [bit] NULL,\r\n" +
                "\t[MBX_INACTIVE_DAYS_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[MBX_INACTIVE_DAYS_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_INACTIVE_DAYS_AT_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_INACTIVE_DAYS_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[MBX_INACTIVE_DAYS_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[MBX_INACTIVE_DAYS_MAILBOX_INCLUDE] [bit] NULL,\r\n" +
                "\t[MBX_INACTIVE_MAILBOX] [ntext] NULL,\r\n" +
                "\t[MBX_INACTIVE_MAILBOX_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[MBX_INACTIVE_EXCLUDE] [bit] NULL,\r\n" +
                "\t[MBX_INACTIVE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[MBX_INACTIVE_FINA] [bit] NULL,\r\n" +
                "\t[RTT_METHOD] [int] NULL,\r\n" +
                "\t[SEND_TO] [nvarchar](256) NULL,\r\n" +
                "\t[SEND_MESSAGE_ONLY] [bit] NULL,\r\n" +
                "\t[TIMEOUT] [int] NULL,\r\n" +
                "\t[RTT_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[RTT_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[RTT_AT_LIMIT] [int] NULL,\r\n" +
                "\t[RTT_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[RTT_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[MAPI_PROFILE] [nvarchar](256) NULL,\r\n" +
                "\t[MAPI_PASSWORD] [nvarchar](256) NULL,\r\n" +
                "\t[SMTP_LOGON] [nvarchar](256) NULL,\r\n" +
                "\t[SMTP_PASSWORD] [nvarchar](256) NULL,\r\n" +
                "\t[POP3_OR_IMAP] [int] NULL,\r\n" +
                "\t[POP3_IMAP_LOGON] [nvarchar](256) NULL,\r\n" +
                "\t[POP3_IMAP_PASSWORD] [nvarchar](256) NULL,\r\n" +
                "\t[SP_HEALTH_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[SP_HEALTH_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[SP_HEALTH_AT_LIMIT] [int] NULL,\r\n" +
                "\t[SP_HEALTH_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[SP_HEALTH_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[SP_HEALTH_INCLUDE_PERSONAL_SITES] [bit] NULL,\r\n" +
                "\t[SITE_INCLUDE] [bit] NULL,\r\n" +
                "\t[WEB_LOGON] [nvarchar](256) NULL,\r\n" +
                "\t[WEB_PASSWORD] [nvarchar](256) NULL,\r\n" +
                "\t[SITE_URL_1] [ntext] NULL,\r\n" +
                "\t[SITE_URL_2] [ntext] NULL,\r\n" +
                "\t[SITE_URL_3] [ntext] NULL,\r\n" +
                "\t[SITE_URL_4] [ntext] NULL,\r\n" +
                "\t[SITE_URL_5] [ntext] NULL,\r\n" +
                "\t[SITE_URL_6] [ntext] NULL,\r\n" +
                "\t[SITE_URL_7] [ntext] NULL,\r\n" +
                "\t[SITE_URL_8] [ntext] NULL,\r\n" +
                "\t[SITE_URL_9] [ntext] NULL,\r\n" +
                "\t[SITE_URL_10] [ntext] NULL,\r\n" +
                "\t[SITE_URL_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[SP_SIZE_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[SP_SIZE_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[SP_SIZE_AT_LIMIT] [int] NULL,\r\n" +
                "\t[SP_SIZE_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[SP_SIZE_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[SP_SIZE_SITE_URL] [ntext] NULL,\r\n" +
                "\t[SP_SIZE_ROOT_PATH] [ntext] NULL,\r\n" +
                "\t[SP_SIZE_UNIT] [int] NULL,\r\n" +
                "\t[SP_SIZE_CHECK_FOLDER] [bit] NULL,\r\n" +
                "\t[SP_SIZE_OBJECT_INCLUDE] [bit] NULL,\r\n" +
                "\t[SP_SIZE_OBJECT_NAME] [ntext] NULL,\r\n" +
                "\t[SP_SIZE_OBJECT_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[SP_CHANGE_SITE_URL] [ntext] NULL,\r\n" +
                "\t[SP_CHANGE_ROOT_PATH] [ntext] NULL,\r\n" +
                "\t[RECURSIVE] [bit] NULL,\r\n" +
                "\t[SP_CHANGE_CHECK_FOLDER] [bit] NULL,\r\n" +
                "\t[SP_CHANGE_OBJECT_INCLUDE] [bit] NULL,\r\n" +
                "\t[SP_CHANGE_OBJECT_NAME] [ntext] NULL,\r\n" +
                "\t[SP_CHANGE_OBJECT_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[TEST_EXIST] [bit] NULL,\r\n" +
                "\t[TEST_CHANGE] [bit] NULL,\r\n" +
                "\t[CHANGE_IN_PAST_MINUTES] [int] NULL,\r\n" +
                "\t[SP_URL_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[SP_URL_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[SP_URL_AT_LIMIT] [int] NULL,\r\n" +
                "\t[SP_URL_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[SP_URL_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[SP_URL_UNIT] [int] NULL,\r\n" +
                "\t[SP_URL_INCLUDE_PERSONAL_SITES] [bit] NULL,\r\n" +
                "\t[URL_INCLUDE] [bit] NULL,\r\n" +
                "\t[SP_URL_SITE_URL] [ntext] NULL,\r\n" +
                "\t[URL_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[ONE_DRIVE_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[ONE_DRIVE_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[ONE_DRIVE_AT_LIMIT] [int] NULL,\r\n" +
                "\t[ONE_DRIVE_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[ONE_DRIVE_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[ONE_DRIVE_UNIT] [int] NULL,\r\n" +
                "\t[USER_INCLUDE] [bit] NULL,\r\n" +
                "\t[USER] [ntext] NULL,\r\n" +
                "\t[USER_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[TEAMSTOR_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[TEAMSTOR_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[TEAMSTOR_AT_LIMIT] [int] NULL,\r\n" +
                "\t[TEAMSTOR_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[TEAMSTOR_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[TEAMSTOR_UNIT] [int] NULL,\r\n" +
                "\t[TEAM_INCLUDE] [bit] NULL,\r\n" +
                "\t[TEAM] [ntext] NULL,\r\n" +
                "\t[TEAM_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[PS_TIMEOUT] [int] NULL,\r\n" +
                "\t[BROKEN_IF_PS_TIMEOUT] [bit] NULL,\r\n" +
                "\t[PS_TITILE] [nvarchar](256) NULL,\r\n" +
                "\t[HIDE_PS_SCRIPT] [bit] NULL,\r\n" +
                "\t[PS_SCRIPT] [ntext] NULL,\r\n" +
                "\t[TAG_1] [nvarchar](256) NULL,\r\n" +
                "\t[TAG_2] [nvarchar](256) NULL,\r\n" +
                "\t[TAG_3] [nvarchar](256) NULL,\r\n" +
                "\t[PS_PRE_SCRIPT] [nvarchar](256) NULL\r\n" +
                ")\r\n",
                "\r\nCREATE UNIQUE INDEX [IX_NAME_CF2339A1-CC76-4770-BD15-689F17C6920B] ON [VALNEVO_OMEGA_MICROSOFT365_RULE] ([NAME] ASC)\r\n"
            }.ToArray();
        }
    }
}
