/*
 * Supplies the SQL that creates the central rule table, where one wide row holds every setting any
 * kind of rule may use, together with a unique index on the rule name. The constructor sets which
 * table the shared base class works on, and GetCreationScript returns the statements in the order
 * they have to run. GetSchemaCheckObjectName returns the OmegaSDKRuleTable type's name rather than
 * the SQL table name. The three child tables in this document each carry a MOTHER_UUID foreign key
 * to this table's UUID, so this script must run before theirs, and deleting a rule row removes its
 * child rows through ON DELETE CASCADE.
 */
using System.Collections.Generic;
using System.Data.Entity;
using RalriTor;
using DraviTra.Common;

namespace DraviTra.ADO
{
    /// <summary>
    /// Prepare SQL tables for OmegaSDKRuleTable
    /// </summary>
    public class PrepareOmegaSDKRuleTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Hands the connection string through unchanged, with null for the schema and the table
        /// name. The same name is also typed out by hand inside the CREATE TABLE and CREATE INDEX
        /// strings below and in the REFERENCES clause of each child table's foreign key, and none
        /// of those read it from this argument. Renaming the table therefore means editing all of
        /// those places together, or the scripts and the base class will name different tables.
        /// Each preparer in this document follows the same pattern and passes only its own table
        /// name, so one instance covers exactly one table.
        /// </summary>
        public PrepareOmegaSDKRuleTable(string connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXCHANGE_RULE")
        {
        }

        /// <summary>
        /// Returns the short type name, the string OmegaSDKRuleTable, not the
        /// VALNEVO_OMEGA_EXCHANGE_RULE table name given to the base constructor. The sibling
        /// preparers do the same with their own types, which pairs each table with exactly one
        /// type.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // typeof is resolved at compile time to the type itself, so renaming the
            // OmegaSDKRuleTable class changes this string along with it, with no literal left
            // behind to update. Name carries no namespace, so two types that share a short name in
            // different namespaces would return the same string.
            return typeof(OmegaSDKRuleTable).Name;
        }

        /// <summary>
        /// Builds a new script on every call and returns one array element per SQL statement: the
        /// CREATE TABLE first, then the unique index. The order is required because the index
        /// statement names the table, and SQL Server rejects it if the table does not exist yet.
        /// Each string opens with a line break and uses CRLF and tab layout for readability only,
        /// since SQL Server ignores that whitespace. When appending a column, the current last line
        /// needs a comma added, because MBU_IMAP_MAILBOX ends the list without one and the closing
        /// parenthesis follows directly.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // UUID is the primary key, followed by the creation and modification audit columns and
            // MD5_CHECKSUM. MD5_CHECKSUM is sized at 32 characters, the length of a 16-byte MD5
            // digest written as two hex characters per byte. ROWVERSION has the SQL Server
            // timestamp type, whose value the server generates and changes on every update of the
            // row, so inserts and updates must leave it out. From NAME on, only NAME, RULE_TYPE,
            // BUNDLED, NO_RAISE_EVENT, SAVE_TO_APU, LOGEACH and CHECK_OCCURRENCE are NOT NULL.
            // Every other column is nullable, including all the prefixed groups such as MAIL_DB_
            // or MBU_POP_, so their bit columns can read true, false or NULL and a row can leave
            // any group empty.
            var mainScript = new List<string>
                {
                    "\r\nCREATE TABLE [VALNEVO_OMEGA_EXCHANGE_RULE](\r\n" +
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
                    "\t[TAG_1] [nvarchar](256) NULL,\r\n" +
                    "\t[TAG_2] [nvarchar](256) NULL,\r\n" +
                    "\t[TAG_3] [nvarchar](256) NULL,\r\n" +
                    "\t[PS_PRE_SCRIPT] [nvarchar](256) NULL,\r\n" +
                    "\t[EEU_RTRP_LOW] [int] NULL,\r\n" +
                    "\t[EEU_RTRP_MEDIUM] [int] NULL,\r\n" +
                    "\t[EEU_RTRP_CRITICAL] [int] NULL,\r\n" +
                    "\t[EEU_RTRP_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[EEU_RTRP_FINA] [bit] NULL,\r\n" +
                    "\t[EEU_RTRP_SENDTO] [int] NULL,\r\n" +
                    "\t[EEU_RTRP_TARGET] [nvarchar](256) NULL,\r\n" +
                    "\t[EEU_MAPI_LOW] [int] NULL,\r\n" +
                    "\t[EEU_MAPI_MEDIUM] [int] NULL,\r\n" +
                    "\t[EEU_MAPI_CRITICAL] [int] NULL,\r\n" +
                    "\t[EEU_MAPI_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[EEU_MAPI_FINA] [bit] NULL,\r\n" +
                    "\t[EEU_MAPI_IDENTITY] [nvarchar](256) NULL,\r\n" +
                    "\t[EEU_MAPI_DATABASE] [nvarchar](256) NULL,\r\n" +
                    "\t[EEU_MAPI_DOMAINCONTROLLER] [nvarchar](256) NULL,\r\n" +
                    "\t[EEU_WS_LOW] [int] NULL,\r\n" +
                    "\t[EEU_WS_MEDIUM] [int] NULL,\r\n" +
                    "\t[EEU_WS_CRITICAL] [int] NULL,\r\n" +
                    "\t[EEU_WS_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[EEU_WS_FINA] [bit] NULL,\r\n" +
                    "\t[EEU_WS_TRUSTANYSSL] [bit] NULL,\r\n" +
                    "\t[EIS_SVH_FINA] [bit] NULL,\r\n" +
                    "\t[EIS_QUEUE_LOW] [int] NULL,\r\n" +
                    "\t[EIS_QUEUE_MEDIUM] [int] NULL,\r\n" +
                    "\t[EIS_QUEUE_CRITICAL] [int] NULL,\r\n" +
                    "\t[EIS_QUEUE_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[EIS_QUEUE_FINA] [bit] NULL,\r\n" +
                    "\t[EIS_QUEUE_QUEUE] [ntext] NULL,\r\n" +
                    "\t[EIS_QUEUE_FAILRETRY] [bit] NULL,\r\n" +
                    "\t[EIS_QUEUE_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[EIS_QUEUE_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[EIS_CNNT_FINA] [bit] NULL,\r\n" +
                    "\t[EIS_CNNT_TYPE] [int] NULL,\r\n" +
                    "\t[EIS_CNNT_CONNECTOR] [ntext] NULL,\r\n" +
                    "\t[EIS_CNNT_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[EIS_CNNT_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[MAIL_DB_LOW] [int] NULL,\r\n" +
                    "\t[MAIL_DB_MEDIUM] [int] NULL,\r\n" +
                    "\t[MAIL_DB_CRITICAL] [int] NULL,\r\n" +
                    "\t[MAIL_DB_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MAIL_DB_FINA] [bit] NULL,\r\n" +
                    "\t[MAIL_DB_STORAGEGROUP] [nvarchar](256) NULL,\r\n" +
                    "\t[MAIL_DB_DATABASE] [ntext] NULL,\r\n" +
                    "\t[MAIL_DB_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[MAIL_DB_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[MAIL_DB_ALGORITHM] [int] NULL,\r\n" +
                    "\t[MAIL_DB_FAILIFNOTMOUNT] [bit] NULL,\r\n" +
                    "\t[MBX_DB_EXTRA] [ntext] NULL,\r\n" +
                    "\t[PFD_DB_LOW] [int] NULL,\r\n" +
                    "\t[PFD_DB_MEDIUM] [int] NULL,\r\n" +
                    "\t[PFD_DB_CRITICAL] [int] NULL,\r\n" +
                    "\t[PFD_DB_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[PFD_DB_FINA] [bit] NULL,\r\n" +
                    "\t[PFD_DB_STORAGEGROUP] [nvarchar](256) NULL,\r\n" +
                    "\t[PFD_DB_DATABASE] [ntext] NULL,\r\n" +
                    "\t[PFD_DB_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[PFD_DB_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[PFD_DB_ALGORITHM] [int] NULL,\r\n" +
                    "\t[PFD_DB_FAILIFNOTMOUNT] [bit] NULL,\r\n" +
                    "\t[MBX_SIZE_LOW] [int] NULL,\r\n" +
                    "\t[MBX_SIZE_MEDIUM] [int] NULL,\r\n" +
                    "\t[MBX_SIZE_CRITICAL] [int] NULL,\r\n" +
                    "\t[MBX_SIZE_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MBX_SIZE_FINA] [bit] NULL,\r\n" +
                    "\t[MBX_SIZE_STORAGEGROUP] [nvarchar](256) NULL,\r\n" +
                    "\t[MBX_SIZE_DATABASE] [nvarchar](512) NULL,\r\n" +
                    "\t[MBX_SIZE_MAILBOX] [ntext] NULL,\r\n" +
                    "\t[MBX_SIZE_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[MBX_SIZE_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[MBX_SIZE_IGNOREDISABLEDMB] [bit] NULL,\r\n" +
                    "\t[MBX_CNT_LOW] [int] NULL,\r\n" +
                    "\t[MBX_CNT_MEDIUM] [int] NULL,\r\n" +
                    "\t[MBX_CNT_CRITICAL] [int] NULL,\r\n" +
                    "\t[MBX_CNT_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MBX_CNT_FINA] [bit] NULL,\r\n" +
                    "\t[MBX_CNT_STORAGEGROUP] [nvarchar](256) NULL,\r\n" +
                    "\t[MBX_CNT_DATABASE] [nvarchar](512) NULL,\r\n" +
                    "\t[MBX_CNT_MAILBOX] [ntext] NULL,\r\n" +
                    "\t[MBX_CNT_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[MBX_CNT_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[MBX_CNT_IGNOREDISABLEDMB] [bit] NULL,\r\n" +
                    "\t[MBX_INA_LOW] [int] NULL,\r\n" +
                    "\t[MBX_INA_MEDIUM] [int] NULL,\r\n" +
                    "\t[MBX_INA_CRITICAL] [int] NULL,\r\n" +
                    "\t[MBX_INA_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MBX_INA_FINA] [bit] NULL,\r\n" +
                    "\t[MBX_INA_STORAGEGROUP] [nvarchar](256) NULL,\r\n" +
                    "\t[MBX_INA_DATABASE] [nvarchar](512) NULL,\r\n" +
                    "\t[MBX_INA_MAILBOX] [ntext] NULL,\r\n" +
                    "\t[MBX_INA_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[MBX_INA_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[MBX_INA_IGNOREDISABLEDMB] [bit] NULL,\r\n" +
                    "\t[MBX_INA_USR_LOW] [int] NULL,\r\n" +
                    "\t[MBX_INA_USR_MEDIUM] [int] NULL,\r\n" +
                    "\t[MBX_INA_USR_CRITICAL] [int] NULL,\r\n" +
                    "\t[MBX_INA_USR_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MBX_INA_USR_FINA] [bit] NULL,\r\n" +
                    "\t[MBX_INA_USR_STORAGEGROUP] [nvarchar](256) NULL,\r\n" +
                    "\t[MBX_INA_USR_DATABASE] [nvarchar](512) NULL,\r\n" +
                    "\t[MBX_INA_USR_MAILBOX] [ntext] NULL,\r\n" +
                    "\t[MBX_INA_USR_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[MBX_INA_USR_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[MBX_INA_USR_IGNOREDISABLEDMB] [bit] NULL,\r\n" +
                    "\t[MBX_QTA_LOW] [int] NULL,\r\n" +
                    "\t[MBX_QTA_MEDIUM] [int] NULL,\r\n" +
                    "\t[MBX_QTA_CRITICAL] [int] NULL,\r\n" +
                    "\t[MBX_QTA_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MBX_QTA_FINA] [bit] NULL,\r\n" +
                    "\t[MBX_QTA_STORAGEGROUP] [nvarchar](256) NULL,\r\n" +
                    "\t[MBX_QTA_DATABASE] [nvarchar](512) NULL,\r\n" +
                    "\t[MBX_QTA_MAILBOX] [ntext] NULL,\r\n" +
                    "\t[MBX_QTA_EXCLUDE] [bit] NULL,\r\n" +
                    "\t[MBX_QTA_USEASREGEXPR] [bit] NULL,\r\n" +
                    "\t[MBX_QTA_ISSUEWARNINGQUOTA] [bit] NULL,\r\n" +
                    "\t[MBX_QTA_PROHIBITSENDQUOTA] [bit] NULL,\r\n" +
                    "\t[MBX_QTA_PROHIBITSENDRECVQUOTA] [bit] NULL,\r\n" +
                    "\t[MBU_SMTP_LOW] [int] NULL,\r\n" +
                    "\t[MBU_SMTP_MEDIUM] [int] NULL,\r\n" +
                    "\t[MBU_SMTP_CRITICAL] [int] NULL,\r\n" +
                    "\t[MBU_SMTP_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MBU_SMTP_FINA] [bit] NULL,\r\n" +
                    "\t[MBU_SMTP_LOGON] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_SMTP_PASSWORD] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_SMTP_PORT] [int] NULL,\r\n" +
                    "\t[MBU_SMTP_AUTHMODE] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_SMTP_SSLMODE] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_SMTP_HELO] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_SMTP_ALLOWUSEEXTENSION] [bit] NULL,\r\n" +
                    "\t[MBU_POP_LOW] [int] NULL,\r\n" +
                    "\t[MBU_POP_MEDIUM] [int] NULL,\r\n" +
                    "\t[MBU_POP_CRITICAL] [int] NULL,\r\n" +
                    "\t[MBU_POP_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MBU_POP_FINA] [bit] NULL,\r\n" +
                    "\t[MBU_POP_LOGON] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_POP_PASSWORD] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_POP_PORT] [int] NULL,\r\n" +
                    "\t[MBU_POP_AUTHMODE] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_POP_SSLMODE] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_IMAP_LOW] [int] NULL,\r\n" +
                    "\t[MBU_IMAP_MEDIUM] [int] NULL,\r\n" +
                    "\t[MBU_IMAP_CRITICAL] [int] NULL,\r\n" +
                    "\t[MBU_IMAP_SAVEPREDICTORONLY] [bit] NULL,\r\n" +
                    "\t[MBU_IMAP_FINA] [bit] NULL,\r\n" +
                    "\t[MBU_IMAP_LOGON] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_IMAP_PASSWORD] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_IMAP_PORT] [int] NULL,\r\n" +
                    "\t[MBU_IMAP_AUTHMODE] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_IMAP_SSLMODE] [nvarchar](256) NULL,\r\n" +
                    "\t[MBU_IMAP_MAILBOX] [nvarchar](256) NULL\r\n" +
                    ")\r\n",
                    "\r\nCREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_EXCHANGE_RULE] ([NAME] ASC)\r\n"
                };


            // ToArray copies the list into an array in the same order, so the index still follows
            // the table. The unique index makes SQL Server reject any insert or update that would
            // give two rules the same NAME. Because NAME is NOT NULL, the rule that a unique index
            // admits only one NULL never applies. NAME is nvarchar(256), so its key takes at most
            // 256 × 2 = 512 bytes, whereas ntext columns such as DESCRIPTION and RUNBOOK could not
            // serve as index keys at all.
            return mainScript.ToArray();
        }
    }
}
