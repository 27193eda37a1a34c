/*
 * Defines the parent rule table that the counter, service and parameter tables point their
 * MOTHER_UUID foreign keys at. One wide row holds a rule's settings. It starts with audit fields
 * for creation and modification, a checksum, a row version and a discriminator. These are followed
 * by groups of columns for service, performance-data, volume-label, script, LDAP, DNS and
 * directory-logon settings, almost all nullable so a rule fills only the groups it uses. The class
 * itself only passes this script and a schema-check name to the shared base.
 */
using System.Collections.Generic;
using RalriTor;
using SelsaTec.Common;

namespace SelsaTec.ADO
{

    #region PrepareOmegaSDKRuleTable dbo.class
    /// <summary>
    /// Unlike the child tables, this table declares no foreign key of its own. The child tables'
    /// constraints reference its UUID column.
    /// </summary>
    public class PrepareOmegaSDKRuleTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// This is the table name the three child scripts use in their REFERENCES clauses, so
        /// renaming it means changing them as well.
        /// </summary>
        public PrepareOmegaSDKRuleTable(string connectionString)
           : base(connectionString, null, "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the simple name "OmegaSDKRuleTable" of the row type as the object whose
            // schema is checked.
            return typeof(OmegaSDKRuleTable).Name;
        }

        /// <summary>
        /// Each call builds a fresh two-element array, ordered as the statements must be executed.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Several columns are NOT NULL and must be supplied on every insert: UUID, both UTC
            // times, MD5_CHECKSUM, DISCRIMINATOR, NAME, RULE_TYPE, and the BUNDLED,
            // NO_RAISE_EVENT, SAVE_TO_APU, LOGEACH and CHECK_OCCURRENCE flags. MD5_CHECKSUM is
            // sized at 32 characters, the length of an MD5 digest written in hexadecimal. The
            // second statement makes NAME unique, so inserting a rule whose name already exists
            // fails. It also has to run after the CREATE TABLE it refers to.
            return new List<string>
	        {
		        "\r\nCREATE TABLE [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n	[CREATE_TIME_UTC] [datetime] NOT NULL,\r\n	[CREATE_USER] [nvarchar](256) NULL,\r\n	[CREATE_MACHINE] [nvarchar](256) NULL,\r\n	[CREATE_DOMAIN] [nvarchar](256) NULL,\r\n	[MODIFY_TIME_UTC] [datetime] NOT NULL,\r\n	[MODIFY_USER] [nvarchar](256) NULL,\r\n	[MODIFY_MACHINE] [nvarchar](256) NULL,\r\n	[MODIFY_DOMAIN] [nvarchar](256) NULL,\r\n	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,\r\n	[ROWVERSION] [timestamp] NULL,\r\n	[DISCRIMINATOR] [nvarchar](128) NOT NULL,\r\n	[NAME] [nvarchar](256) NOT NULL,\r\n	[RULE_TYPE] [uniqueidentifier] NOT NULL,\r\n	[GROUP_ACCESS] [int] NULL,\r\n	[OTHER_ACCESS] [int] NULL,\r\n	[BUNDLED] [bit] NOT NULL,\r\n	[NO_RAISE_EVENT] [bit] NOT NULL,\r\n	[DESCRIPTION] [ntext] NULL,\r\n	[RULE_CATEGORY] [nvarchar](256) NULL,\r\n	[SUBCATEGORY] [nvarchar](256) NULL,\r\n	[FOLDER_PATH] [nvarchar](512) NULL,\r\n	[CONSOLE_COMMENT] [nvarchar](256) NULL,\r\n	[SAVE_TO_APU] [bit] NOT NULL,\r\n	[DATA_STORE] [nvarchar](256) NULL,\r\n	[LOGEACH] [bit] NOT NULL,\r\n	[LOGEACH_AFTER] [int] NULL,\r\n	[CHECK_OCCURRENCE] [bit] NOT NULL,\r\n	[OCCURRENCE] [int] NULL,\r\n	[RESET_AFTER] [int] NULL,\r\n	[IGNORE_SAME_EVENT_LOOKBACK] [int] NULL,\r\n	[URL] [nvarchar](256) NULL,\r\n	[RUNBOOK] [ntext] NULL,\r\n	[APPLICATION] [nvarchar](256) NULL,\r\n	[STALLED] [bit] NULL,\r\n	[INSTALLED] [bit] NULL,\r\n	[NOT_INSTALLED] [bit] NULL,\r\n	[RUNNING] [bit] NULL,\r\n	[STOPPED] [bit] NULL,\r\n	[PAUSED] [bit] NULL,\r\n	[START_PENDING] [bit] NULL,\r\n	[STOP_PENDING] [bit] NULL,\r\n	[CONTINUE_PENDING] [bit] NULL,\r\n	[PAUSE_PENDING] [bit] NULL,\r\n	[SERVICE_METHOD] [int] NULL,\r\n	[ACTION] [int] NULL,\r\n	[FIRE_EVEN_CORRECTED] [bit] NULL,\r\n	[SERVICE_FIRE_INDIVIDUAL] [bit] NULL,\r\n	[SERVICE_FINA] [bit] NULL,\r\n	[IGNORE_DISABLED] [bit] NULL,\r\n	[RULE_OPTION] [int] NULL,\r\n	[PERF_DATA_METHOD] [int] NULL,\r\n	[PERF_OBJECT] [nvarchar](256) NULL,\r\n	[PERF_COUNTER] [nvarchar](256) NULL,\r\n	[PERF_INSTANCE_INCLUDE] [bit] NULL,\r\n	[PERF_INSTANCE] [nvarchar](256) NULL,\r\n	[INSTANCE_USE_REGEXP] [bit] NULL,\r\n	[ALGORITHM] [int] NULL,\r\n	[CALCULATION] [int] NULL,\r\n	[DELTA_INTERVAL] [int] NULL,\r\n	[SCALE] [int] NULL,\r\n	[COMPARE] [int] NULL,\r\n	[VALUE_1] [int] NULL,\r\n	[VALUE_2] [int] NULL,\r\n	[ACCEPTABLE_OPERATION] [int] NULL,\r\n	[APPROACHING_LIMIT] [int] NULL,\r\n	[AT_LIMIT] [int] NULL,\r\n	[EXCEED_LIMIT] [int] NULL,\r\n	[MAJOR_OVERLOAD] [int] NULL,\r\n	[CONTINUE_CHECK] [int] NULL,\r\n	[SUBRULE_LOGIC] [int] NULL,\r\n	[PERF_DATA_FIRE_INDIVIDUAL] [bit] NULL,\r\n	[PERF_DATA_FINA] [bit] NULL,\r\n	[MATCH_INSTANCE] [bit] NULL,\r\n	[SAVE_PRD_ONLY] [bit] NULL,\r\n	[VOLUME_LABEL_CONDITION] [int] NULL,\r\n	[VOLUME_LABEL_VALUE] [nvarchar](256) NULL,\r\n	[VOLUME_LABEL_MATCH_CASE] [bit] NULL,\r\n	[VOLUME_LABEL_MATCH_WHOLE_WORD] [bit] NULL,\r\n	[PS_TIMEOUT] [int] NULL,\r\n	[BROKEN_IF_PS_TIMEOUT] [bit] NULL,\r\n	[PS_TITILE] [nvarchar](256) NULL,\r\n	[HIDE_PS_SCRIPT] [bit] NULL,\r\n	[PS_SCRIPT] [ntext] NULL,\r\n	[TAG_1] [nvarchar](256) NULL,\r\n	[TAG_2] [nvarchar](256) NULL,\r\n	[TAG_3] [nvarchar](256) NULL,\r\n	[PS_PRE_SCRIPT] [nvarchar](256) NULL,\r\n	[LDAP_CONTAINER] [nvarchar](256) NULL,\r\n	[LDAP_GROUP_NAME] [nvarchar](256) NULL,\r\n	[LDAP_INCLUDE_NESTED] [bit] NULL,\r\n	[LDAP_IGNORE_PAST] [int] NULL,\r\n	[LDAP_PAST_UNIT] [int] NULL,\r\n	[LDAP_QUERY_TYPE] [int] NULL,\r\n	[LDAP_PARAM_VALUE_1] [int] NULL,\r\n	[LDAP_PARAM_VALUE_2] [int] NULL,\r\n	[LDAP_COMPARE] [int] NULL,\r\n	[LDAP_ACCEPTABLE_OPERATION] [int] NULL,\r\n	[LDAP_APPROACHING_LIMIT] [int] NULL,\r\n	[LDAP_AT_LIMIT] [int] NULL,\r\n	[LDAP_EXCEED_LIMIT] [int] NULL,\r\n	[LDAP_MAJOR_OVERLOAD] [int] NULL,\r\n	[LDAP_AD_TYPE] [int] NULL,\r\n	[LDAP_AD_PATH] [nvarchar](256) NULL,\r\n	[LDAP_APPEND_TO_AD_PATH] [bit] NULL,\r\n	[LDAP_CLASS_NAME_VALUE] [nvarchar](256) NULL,\r\n	[LDAP_CUSTOM_FILTER] [nvarchar](256) NULL,\r\n	[LDAP_MATCH_ALL_NODES] [bit] NULL,\r\n	[LDAP_ATTR_NAME_1] [nvarchar](256) NULL,\r\n	[LDAP_COMPARE_1] [int] NULL,\r\n	[LDAP_ATTR_1_VALUE_1] [int] NULL,\r\n	[LDAP_ATTR_1_VALUE_2] [int] NULL,\r\n	[LDAP_ATTR_1_VALUE] [nvarchar](256) NULL,\r\n	[LDAP_ATTR_1_MATCH_CASE] [bit] NULL,\r\n	[LDAP_ATTR_1_MATCH_WHOLE_WORD] [bit] NULL,\r\n	[LDAP_ADDITIONAL_LOGIC] [int] NULL,\r\n	[LDAP_ATTR_NAME_2] [nvarchar](256) NULL,\r\n	[LDAP_COMPARE_2] [int] NULL,\r\n	[LDAP_ATTR_2_VALUE_1] [int] NULL,\r\n	[LDAP_ATTR_2_VALUE_2] [int] NULL,\r\n	[LDAP_ATTR_2_VALUE] [nvarchar](256) NULL,\r\n	[LDAP_ATTR_2_MATCH_CASE] [bit] NULL,\r\n	[LDAP_ATTR_2_MATCH_WHOLE_WORD] [bit] NULL,\r\n	[LDAP_ATTR_MULVAL] [int] NULL,\r\n	[LDAP_SAVE_PRD_ONLY] [bit] NULL,\r\n	[LDAP_FINA] [bit] NULL,\r\n	[DNS_OBJECT_NAME] [nvarchar](256) NULL,\r\n	[DNS_OBJECT_TYPE] [int] NULL,\r\n	[DNS_TEST_RESPONSE_TIME] [bit] NULL,\r\n	[DNS_SAVE_PRD_ONLY] [bit] NULL,\r\n	[DNS_ACCEPTABLE_OPERATION] [int] NULL,\r\n	[DNS_APPROACHING_LIMIT] [int] NULL,\r\n	[DNS_AT_LIMIT] [int] NULL,\r\n	[DNS_EXCEED_LIMIT] [int] NULL,\r\n	[DNS_MAJOR_OVERLOAD] [int] NULL,\r\n	[ACTIVE_DIRECTORY_LOGON_USER] [nvarchar](256) NULL,\r\n	[ACTIVE_DIRECTORY_PASSWORD] [nvarchar](256) NULL,\r\n	[ACTIVE_DIRECTORY_TEST_RESPONSE_TIME] [bit] NULL,\r\n	[ACTIVE_DIRECTORY_SAVE_PRD_ONLY] [bit] NULL,\r\n	[ACTIVE_DIRECTORY_ACCEPTABLE_OPERATION] [int] NULL,\r\n	[ACTIVE_DIRECTORY_APPROACHING_LIMIT] [int] NULL,\r\n	[ACTIVE_DIRECTORY_AT_LIMIT] [int] NULL,\r\n	[ACTIVE_DIRECTORY_EXCEED_LIMIT] [int] NULL,\r\n	[ACTIVE_DIRECTORY_MAJOR_OVERLOAD] [int] NULL\r\n)\r\n",
		        "\r\nCREATE UNIQUE INDEX [IX_NAME_B58F0B81-2DE0-4657-A706-833CA2542E77] ON [VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE] ([NAME] ASC)\r\n"
	        }.ToArray();
        }
    }
    #endregion PrepareOmegaSDKRuleTable dbo.class

}
