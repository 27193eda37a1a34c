/*
 * Builds the DDL for the parent table of the SQL Server rules: one CREATE TABLE script, then a
 * unique index on NAME, handed to the PrepareSqlTables base with the table name from the
 * constructor. The columns start with a block shared by all rule types: audit fields, checksum,
 * row version, naming, access, logging and occurrence settings. Blocks for single rule types
 * follow, such as service state, performance counters, PowerShell, SQL queries, SQL jobs, database
 * space, backups, runaway queries and fragmentation. The one-service table's foreign key
 * references this table's UUID, so this table has to be created before that one.
 */
using RalriTor;
using System.Collections.Generic;

namespace SolroZa.ADO
{
    /// <summary>
    /// Creates the table of the SQL Server monitoring rules (one row per rule, its type in DISCRIMINATOR), as the model maps it;
    /// TAG_1..TAG_3 are the tag columns that UpdateTag renames.
    /// </summary>
    public class PrepareOmegaSDKRuleTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Fixes the table name. It must stay identical to the name in both statements below and to
        /// the REFERENCES target of the one-service table, which hardcodes the same string. The
        /// second base argument is null.
        /// </summary>
        public PrepareOmegaSDKRuleTable(string connectionString) :
            base(connectionString, null, "VALNEVO_OMEGA_SQLSERVER_RULE") { }

        /// <summary>
        /// Returns "OmegaSDKRuleTable", the same string the ObreFen class of this name returns,
        /// even though the two classes create different tables; typeof(...).Name drops the RalriTor
        /// namespace.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSDKRuleTable).Name;
        }

        /// <summary>
        /// Every column after APPLICATION allows NULL, so a row of one rule type can leave the
        /// other types' columns empty. An insert must still supply the NOT NULL columns: UUID, both
        /// UTC times, MD5_CHECKSUM, DISCRIMINATOR, NAME, RULE_TYPE, BUNDLED, NO_RAISE_EVENT,
        /// SAVE_TO_APU, LOGEACH and CHECK_OCCURRENCE. MD5_CHECKSUM is sized for an MD5 hash in hex:
        /// 16 bytes give 32 characters. FRAGMENTATION_LOW, FRAGMENTATION_MEDIUM and
        /// FRAGMENTATION_CRITICAL are float and can hold values such as 12.5, while LOW, MEDIUM,
        /// CRITICAL and the other thresholds are int.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Each string is one statement padded with CRLF, and the table comes first so the
            // index finds it. ROWVERSION has the timestamp type, which SQL Server fills and
            // changes itself on every insert and update and which rejects explicit values. The
            // ntext columns hold long text but cannot be indexed or compared with = in T-SQL.
            // SCANLEVEL, the last column, has no trailing comma, so a column appended after it
            // needs one added. The unique index makes any insert or rename to an existing NAME
            // fail.
            return new List<string>
            {
                "\r\n" +
                "CREATE TABLE [VALNEVO_OMEGA_SQLSERVER_RULE](\r\n" +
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
                "\t[STALLED] [bit] NULL,\r\n" +
                "\t[INSTALLED] [bit] NULL,\r\n" +
                "\t[NOT_INSTALLED] [bit] NULL,\r\n" +
                "\t[RUNNING] [bit] NULL,\r\n" +
                "\t[STOPPED] [bit] NULL,\r\n" +
                "\t[PAUSED] [bit] NULL,\r\n" +
                "\t[START_PENDING] [bit] NULL,\r\n" +
                "\t[STOP_PENDING] [bit] NULL,\r\n" +
                "\t[CONTINUE_PENDING] [bit] NULL,\r\n" +
                "\t[PAUSE_PENDING] [bit] NULL,\r\n" +
                "\t[SERVICE_METHOD] [int] NULL,\r\n" +
                "\t[ACTION] [int] NULL,\r\n" +
                "\t[FIRE_EVEN_CORRECTED] [bit] NULL,\r\n" +
                "\t[SERVICE_FIRE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[SERVICE_FINA] [bit] NULL,\r\n" +
                "\t[IGNORE_DISABLED] [bit] NULL,\r\n" +
                "\t[RULE_OPTION] [int] NULL,\r\n" +
                "\t[PERF_DATA_METHOD] [int] NULL,\r\n" +
                "\t[PERF_OBJECT] [nvarchar](256) NULL,\r\n" +
                "\t[PERF_COUNTER] [nvarchar](256) NULL,\r\n" +
                "\t[PERF_INSTANCE_INCLUDE] [bit] NULL,\r\n" +
                "\t[PERF_INSTANCE] [nvarchar](256) NULL,\r\n" +
                "\t[INSTANCE_USE_REGEXP] [bit] NULL,\r\n" +
                "\t[ALGORITHM] [int] NULL,\r\n" +
                "\t[CALCULATION] [int] NULL,\r\n" +
                "\t[DELTA_INTERVAL] [int] NULL,\r\n" +
                "\t[SCALE] [int] NULL,\r\n" +
                "\t[COMPARE] [int] NULL,\r\n" +
                "\t[VALUE_1] [int] NULL,\r\n" +
                "\t[VALUE_2] [int] NULL,\r\n" +
                "\t[ACCEPTABLE_OPERATION] [int] NULL,\r\n" +
                "\t[APPROACHING_LIMIT] [int] NULL,\r\n" +
                "\t[AT_LIMIT] [int] NULL,\r\n" +
                "\t[EXCEED_LIMIT] [int] NULL,\r\n" +
                "\t[MAJOR_OVERLOAD] [int] NULL,\r\n" +
                "\t[CONTINUE_CHECK] [int] NULL,\r\n" +
                "\t[SUBRULE_LOGIC] [int] NULL,\r\n" +
                "\t[PERF_DATA_FIRE_INDIVIDUAL] [bit] NULL,\r\n" +
                "\t[PERF_DATA_FINA] [bit] NULL,\r\n" +
                "\t[MATCH_INSTANCE] [bit] NULL,\r\n" +
                "\t[SAVE_PRD_ONLY] [bit] NULL,\r\n" +
                "\t[VOLUME_LABEL_CONDITION] [int] NULL,\r\n" +
                "\t[VOLUME_LABEL_VALUE] [nvarchar](256) NULL,\r\n" +
                "\t[VOLUME_LABEL_MATCH_CASE] [bit] NULL,\r\n" +
                "\t[VOLUME_LABEL_MATCH_WHOLE_WORD] [bit] NULL,\r\n" +
                "\t[PS_TIMEOUT] [int] NULL,\r\n" +
                "\t[BROKEN_IF_PS_TIMEOUT] [bit] NULL,\r\n" +
                "\t[PS_TITILE] [nvarchar](256) NULL,\r\n" +
                "\t[HIDE_PS_SCRIPT] [bit] NULL,\r\n" +
                "\t[PS_SCRIPT] [ntext] NULL,\r\n" +
                "\t[PS_PRE_SCRIPT] [nvarchar](256) NULL,\r\n" +
                "\t[TAG_1] [nvarchar](256) NULL,\r\n" +
                "\t[TAG_2] [nvarchar](256) NULL,\r\n" +
                "\t[TAG_3] [nvarchar](256) NULL,\r\n" +
                "\t[STATEMENTTOEXECUTE] [ntext] NULL,\r\n" +
                "\t[SQLTIMEOUT] [int] NULL,\r\n" +
                "\t[SQLDATABASENAME] [ntext] NULL,\r\n" +
                "\t[SQLSERVERINSTANCENAME] [ntext] NULL,\r\n" +
                "\t[CHECKOPTION] [ntext] NULL,\r\n" +
                "\t[COMPARISONCOLUMN] [int] NULL,\r\n" +
                "\t[EXECUTEOPTION] [int] NULL,\r\n" +
                "\t[PERFCOLUMN] [int] NULL,\r\n" +
                "\t[RULECONDITION] [ntext] NULL,\r\n" +
                "\t[BREAKRULEWHENSQLSERVERNOTAVAILABLE] [bit] NULL,\r\n" +
                "\t[BREAKRULEWHENANYERROROCCURED] [bit] NULL,\r\n" +
                "\t[INCLUDECOMPLETEQUERYRESULT] [bit] NULL,\r\n" +
                "\t[SAVEFIRSTROW] [bit] NULL,\r\n" +
                "\t[SHOWQUERYINRESULT] [bit] NULL,\r\n" +
                "\t[SHOWRESULTINTABULARFORMAT] [bit] NULL,\r\n" +
                "\t[OBJECT] [ntext] NULL,\r\n" +
                "\t[COUNTER] [ntext] NULL,\r\n" +
                "\t[INSTANCE] [ntext] NULL,\r\n" +
                "\t[EXCLUDESPECIFICINSTANCES] [bit] NULL,\r\n" +
                "\t[ATTACHCSV] [bit] NULL,\r\n" +
                "\t[ATTACHFILENAME] [ntext] NULL,\r\n" +
                "\t[ATTACHLIMITMB] [int] NULL,\r\n" +
                "\t[IGNORENEWROW] [bit] NULL,\r\n" +
                "\t[IGNOREREMOVEDROW] [bit] NULL,\r\n" +
                "\t[IGNORECHANGEDROW] [bit] NULL,\r\n" +
                "\t[IGNOREEMPTYRESULT] [bit] NULL,\r\n" +
                "\t[SQLJOBNAME] [ntext] NULL,\r\n" +
                "\t[CHECKFAILEDJOBS] [bit] NULL,\r\n" +
                "\t[CHECKCANCELLEDJOBS] [bit] NULL,\r\n" +
                "\t[CHECKUNKNOWNJOBS] [bit] NULL,\r\n" +
                "\t[CHECKSUCCEEDEDJOBS] [bit] NULL,\r\n" +
                "\t[CHECKPROGRESSINGJOBS] [bit] NULL,\r\n" +
                "\t[IGNOREJOBLASTRUNTIME] [bit] NULL,\r\n" +
                "\t[LASTRUNTIMETYPE] [int] NULL,\r\n" +
                "\t[LASTRUNTIMETYPEVALUE] [int] NULL,\r\n" +
                "\t[LASTRUNTIMETYPEUNIT] [int] NULL,\r\n" +
                "\t[CHECKJOBISRUNNING] [bit] NULL,\r\n" +
                "\t[JOBRUNNINGHOURS] [int] NULL,\r\n" +
                "\t[JOBRUNNINGMINUTES] [int] NULL,\r\n" +
                "\t[SAVESLA] [bit] NULL,\r\n" +
                "\t[EXCLUDEDISABLEDJOBS] [bit] NULL,\r\n" +
                "\t[RULEBRAKINGCONDITION] [int] NULL,\r\n" +
                "\t[LOW] [int] NULL,\r\n" +
                "\t[MEDIUM] [int] NULL,\r\n" +
                "\t[CRITICAL] [int] NULL,\r\n" +
                "\t[DATABASEOPTION] [int] NULL,\r\n" +
                "\t[CHECKINDIVIDUALDBSPACE] [bit] NULL,\r\n" +
                "\t[EXCLUDESUMOFDB] [bit] NULL,\r\n" +
                "\t[SAVEINDIVIDUALPERFDATA] [bit] NULL,\r\n" +
                "\t[SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                "\t[CHECKINDIVIDUALDB] [bit] NULL,\r\n" +
                "\t[EXCLSIVELOCKS] [bit] NULL,\r\n" +
                "\t[BACKUPDAYS] [int] NULL,\r\n" +
                "\t[BACKUPHOURS] [int] NULL,\r\n" +
                "\t[BACKUPMINUTES] [int] NULL,\r\n" +
                "\t[EXCLUDESPECIFIEDDB] [bit] NULL,\r\n" +
                "\t[CHECKDAYS] [int] NULL,\r\n" +
                "\t[CHECKHOURS] [int] NULL,\r\n" +
                "\t[CHECKMINUTES] [int] NULL,\r\n" +
                "\t[INCLUDEDBS] [ntext] NULL,\r\n" +
                "\t[EXCLUDEDBS] [ntext] NULL,\r\n" +
                "\t[UNIT] [int] NULL,\r\n" +
                "\t[SKIPRECALCULATION] [bit] NULL,\r\n" +
                "\t[EXCLUDELOG] [bit] NULL,\r\n" +
                "\t[FIREALERTFOREACHDB] [bit] NULL,\r\n" +
                "\t[WAITTIME] [int] NULL,\r\n" +
                "\t[BREAKRULEWHENCPUEXCEEDSTHRESHOLD] [bit] NULL,\r\n" +
                "\t[BREAKRULEWHENTIMEEXCEEDSTHRESHOLD] [bit] NULL,\r\n" +
                "\t[CPUTHRESHOLD] [int] NULL,\r\n" +
                "\t[RUNAWAYTHRESHOLD] [int] NULL,\r\n" +
                "\t[RUNAWAYTHRESHOLDUNIT] [int] NULL,\r\n" +
                "\t[EXCLUDESYSTEMQUERIES] [bit] NULL,\r\n" +
                "\t[FRAGMENTATION_LOW] [float] NULL,\r\n" +
                "\t[FRAGMENTATION_MEDIUM] [float] NULL,\r\n" +
                "\t[FRAGMENTATION_CRITICAL] [float] NULL,\r\n" +
                "\t[PAGECOUNT] [int] NULL,\r\n" +
                "\t[SCANLEVEL] [int] NULL\r\n" +
                ")\r\n",
                "\r\n" +
                "CREATE UNIQUE INDEX [IX_NAME_SQLSERVER_RULE] ON [VALNEVO_OMEGA_SQLSERVER_RULE] ([NAME] ASC)\r\n"
            }.ToArray();
        }
    }
}
