/*
 * Describes how the VALNEVO_OMEGA_VMWARE_RULE table is built in SQL Server and which type name it
 * reports through GetSchemaCheckObjectName. The class hands the table name to the base constructor
 * and overrides two hooks: one returns a type name and one returns the creation statements. It
 * keeps no state of its own. The table is the parent of the PS parameter and one-counter tables,
 * whose MOTHER_UUID foreign keys reference its UUID column, so its script has to run before
 * theirs.
 */
using System.Collections.Generic;

using RalriTor.SCE;
using RalriTor;
using System.Linq;

using System.Data.SqlClient;

using MiroNex.Common;

using FenraBex;


namespace MiroNex.ADO
{
    /// <summary>
    /// The table name given to the base is a separate literal from the name written into every
    /// statement of GetCreationScript and into the child tables' foreign key scripts, so renaming
    /// the table means changing all of them. Each row holds one rule: a block of shared fields,
    /// then column groups by prefix (PERF_, STAT_, HST_STAT_, VM_STAT_, HST_HWD_, VIM_SNAPSHOT_,
    /// VCNTR_PATCH_, VC_SESS_, VM_TOOL_, DSTR_VOL_, DSTR_VIS_). Every column after CHECK_OCCURRENCE
    /// allows NULL, so a row can leave any of these groups empty.
    /// </summary>
    public class PrepareOmegaSDKRuleTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Passes null for the base's schema parameter, along with the connection string and the
        /// fixed table name.
        /// </summary>
        public PrepareOmegaSDKRuleTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_VMWARE_RULE")
        {
        }

        /// <summary>
        /// Overrides the base hook of this name and is public, unlike GetCreationScript, so code
        /// outside the class hierarchy can read it. The value is derived from a type rather than
        /// written as a literal.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {       
            // typeof(...).Name is the simple class name without namespace, here
            // "OmegaSDKRuleTable", so the string stays the same if the type moves to another
            // namespace.
            return typeof(RalriTor.OmegaSDKRuleTable).Name;
        }

        /// <summary>
        /// Returns two statements in a fixed order: CREATE TABLE first, then the index, which
        /// refers to the table and would fail if run before it exists. IX_NAME is UNIQUE on NAME,
        /// so no two rules can share a name; inserting a row or renaming one to an existing NAME
        /// fails with a duplicate-key error. NAME is nvarchar(256), at most 512 bytes, which stays
        /// under SQL Server's 900-byte index key limit.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // UUID is the primary key. The other NOT NULL columns are CREATE_TIME_UTC,
            // MODIFY_TIME_UTC, MD5_CHECKSUM, ROWVERSION, DISCRIMINATOR, NAME, RULE_TYPE and the
            // BUNDLED, NO_RAISE_EVENT, SAVE_TO_APU, LOGEACH and CHECK_OCCURRENCE bits; an insert
            // lacking any of them other than ROWVERSION fails. ROWVERSION has SQL Server's
            // timestamp type, which the server sets on insert and changes on every update, so
            // statements must never write it. MD5_CHECKSUM holds 32 characters, the length of an
            // MD5 digest in hex. DESCRIPTION, RUNBOOK, PS_SCRIPT and both VCNTR_PATCH text columns
            // are ntext, which cannot be index keys.
            return new List<string>
            {
                "\r\nCREATE TABLE [VALNEVO_OMEGA_VMWARE_RULE](\r\n" +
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
                "\t[ROWVERSION] [timestamp] NOT NULL,\r\n" +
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
                "\t[PERF_RULE_OPTION] [int] NULL,\r\n" +
                "\t[PERF_PERF_DATA_METHOD] [int] NULL,\r\n" +
                "\t[PERF_PERF_OBJECT] [nvarchar](256) NULL,\r\n" +
                "\t[PERF_PERF_COUNTER] [nvarchar](256) NULL,\r\n" +
                "\t[PERF_PERF_INSTANCE_INCLUDE] [bit] NULL,\r\n" +
                "\t[PERF_PERF_INSTANCE] [nvarchar](256) NULL,\r\n" +
                "\t[PERF_INSTANCE_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[PERF_ALGORITHM] [int] NULL,\r\n" +
                "\t[PERF_CALCULATION] [int] NULL,\r\n" +
                "\t[PERF_DELTA_INTERVAL] [int] NULL,\r\n" +
                "\t[PERF_SCALE] [int] NULL,\r\n" +
                "\t[PERF_COMPARE] [int] NULL,\r\n" +
                "\t[PERF_VALUE_1] [int] NULL,\r\n" +
                "\t[PERF_VALUE_2] [int] NULL,\r\n" +
                "\t[PERF_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[PERF_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[PERF_AT_LIMIT] [int] NULL,\r\n" +
                "\t[PERF_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[PERF_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[PERF_CONTINUE_CHECK] [int] NULL,\r\n" +
                "\t[PERF_SUBRULE_LOGIC] [int] NULL,\r\n" +
                "\t[PERF_PERF_DATA_FIRE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[PERF_PERF_DATA_FINA] [bit] NULL,\r\n" +
                "\t[PERF_MATCH_INSTANCE] [bit] NULL,\r\n" +
                "\t[PERF_SAVE_PRD_ONLY] [bit] NULL,\r\n" +
                "\t[STAT_COUNTER_NAME] [nvarchar](256) NULL,\r\n" +
                "\t[STAT_SCALE] [int] NULL,\r\n" +
                "\t[STAT_RULE_OPTION] [int] NULL,\r\n" +
                "\t[STAT_COMPARE] [int] NULL,\r\n" +
                "\t[STAT_VALUE_1] [int] NULL,\r\n" +
                "\t[STAT_VALUE_2] [int] NULL,\r\n" +
                "\t[STAT_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[STAT_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[STAT_AT_LIMIT] [int] NULL,\r\n" +
                "\t[STAT_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[STAT_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[STAT_IGNORE_TOTAL] [bit] NULL,\r\n" +
                "\t[STAT_FIRE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[STAT_SAVE_PRD_ONLY] [bit] NULL,\r\n" +
                "\t[STAT_FINA] [bit] NULL,\r\n" +
                "\t[HST_STAT_CONNECTED] [bit] NULL,\r\n" +
                "\t[HST_STAT_DISCONNECTED] [bit] NULL,\r\n" +
                "\t[HST_STAT_UNRESPONSIVE] [bit] NULL,\r\n" +
                "\t[HST_STAT_MAINTENANCE] [bit] NULL,\r\n" +
                "\t[HST_STAT_FINA] [bit] NULL,\r\n" +
                "\t[VM_STAT_GREEN] [bit] NULL,\r\n" +
                "\t[VM_STAT_YELLOW] [bit] NULL,\r\n" +
                "\t[VM_STAT_RED] [bit] NULL,\r\n" +
                "\t[VM_STAT_GRAY] [bit] NULL,\r\n" +
                "\t[VM_STAT_POWERON] [bit] NULL,\r\n" +
                "\t[VM_STAT_POWEROFF] [bit] NULL,\r\n" +
                "\t[VM_STAT_SUSPENDED] [bit] NULL,\r\n" +
                "\t[VM_STAT_FINA] [bit] NULL,\r\n" +
                "\t[HST_HWD_GREEN] [bit] NULL,\r\n" +
                "\t[HST_HWD_YELLOW] [bit] NULL,\r\n" +
                "\t[HST_HWD_RED] [bit] NULL,\r\n" +
                "\t[HST_HWD_GRAY] [bit] NULL,\r\n" +
                "\t[HST_HWD_SENSOR] [nvarchar](256) NULL,\r\n" +
                "\t[HST_HWD_SENSOR_CONDITION] [int] NULL,\r\n" +
                "\t[HST_HWD_SENSOR_NAME] [nvarchar](256) NULL,\r\n" +
                "\t[HST_HWD_SENSOR_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[HST_HWD_SENSOR_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[HST_HWD_NIC_CONDITION] [int] NULL,\r\n" +
                "\t[HST_HWD_NIC_NAME] [nvarchar](256) NULL,\r\n" +
                "\t[HST_HWD_NIC_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[HST_HWD_NIC_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[HST_HWD_FIRE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[HST_HWD_FINA] [bit] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_VM_CONDITION] [int] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_VM_NAME] [nvarchar](256) NULL,\r\n" +
                "\t[VIM_SNAPSHOT_VM_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_VM_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_OLDER_THAN] [int] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_OLDER_THAN_UNIT] [int] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_EXCEED_COUNT] [int] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_EXCEED_SIZE] [int] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_EXCEED_SIZE_UNIT] [int] NULL,\r\n" +
                "\t[VIM_SNAPSHOT_FINA] [bit] NULL,\r\n" +
                "\t[VCNTR_PATCH_VERSION] [ntext] NULL,\r\n" +
                "\t[VCNTR_PATCH_BUILD] [ntext] NULL,\r\n" +
                "\t[VCNTR_PATCH_FINA] [bit] NULL,\r\n" +
                "\t[VC_SESS_EXCEED_COUNT] [int] NULL,\r\n" +
                "\t[VC_SESS_IDLE_MORE_THAN_MINUTES] [int] NULL,\r\n" +
                "\t[VC_SESS_TERMINATE_USER_CONDITION] [int] NULL,\r\n" +
                "\t[VC_SESS_TERMINATE_USER_NAME] [nvarchar](256) NULL,\r\n" +
                "\t[VC_SESS_TERMINATE_USER_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[VC_SESS_TERMINATE_USER_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[VC_SESS_FINA] [bit] NULL,\r\n" +
                "\t[VM_TOOL_TEST_VERSION] [int] NULL,\r\n" +
                "\t[VM_TOOL_TEST_STATE] [int] NULL,\r\n" +
                "\t[VM_TOOL_TEST_JUST_BOOT_MINUTES] [int] NULL,\r\n" +
                "\t[VM_TOOL_GREEN] [bit] NULL,\r\n" +
                "\t[VM_TOOL_YELLOW] [bit] NULL,\r\n" +
                "\t[VM_TOOL_RED] [bit] NULL,\r\n" +
                "\t[VM_TOOL_GRAY] [bit] NULL,\r\n" +
                "\t[VM_TOOL_FINA] [bit] NULL,\r\n" +
                "\t[DSTR_VOL_DATASTORE] [nvarchar](256) NULL,\r\n" +
                "\t[DSTR_VOL_DATASTORE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[DSTR_VOL_DATASTORE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[DSTR_VOL_DATASTORE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[DSTR_VOL_COUNTER] [int] NULL,\r\n" +
                "\t[DSTR_VOL_TEST_DELTA] [bit] NULL,\r\n" +
                "\t[DSTR_VOL_ONLY_MONITORED_OBJECT] [bit] NULL,\r\n" +
                "\t[DSTR_VOL_IGNORE_OFFLINE] [bit] NULL,\r\n" +
                "\t[DSTR_VOL_SCALE] [int] NULL,\r\n" +
                "\t[DSTR_VOL_RULE_OPTION] [int] NULL,\r\n" +
                "\t[DSTR_VOL_COMPARE] [int] NULL,\r\n" +
                "\t[DSTR_VOL_VALUE_1] [int] NULL,\r\n" +
                "\t[DSTR_VOL_VALUE_2] [int] NULL,\r\n" +
                "\t[DSTR_VOL_ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[DSTR_VOL_APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[DSTR_VOL_AT_LIMIT] [int] NULL,\r\n" +
                "\t[DSTR_VOL_EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[DSTR_VOL_MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[DSTR_VOL_SAVE_PRD_ONLY] [bit] NULL,\r\n" +
                "\t[DSTR_VOL_PERF_DATA_FIRE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[DSTR_VOL_FINA] [bit] NULL,\r\n" +
                "\t[DSTR_VIS_DATASTORE] [nvarchar](256) NULL,\r\n" +
                "\t[DSTR_VIS_DATASTORE_IF_CONDITION] [int] NULL,\r\n" +
                "\t[DSTR_VIS_DATASTORE_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[DSTR_VIS_DATASTORE_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[DSTR_VIS_PERF_DATA_FIRE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[DSTR_VIS_FINA] [bit] NULL\r\n" +
                ")\r\n",

                "\r\nCREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_VMWARE_RULE] ([NAME] ASC)\r\n"
            }.ToArray();
        }
    }
}
