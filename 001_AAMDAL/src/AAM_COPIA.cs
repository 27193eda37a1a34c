/*
 * Builds connection-setup JSON for three database backends (SQL Server, SQL Server Compact and
 * SQLite), initializes the data layer from that JSON, and checks that the expected tables exist.
 * Callers first turn connection details into JSON with one of the Get*Json methods, then pass it
 * with a backend type to Initialize. Initialize records the type, connection string, batch size,
 * lock staleness and SQL logging in GlobalVariables. CheckDatabase and CheckObjectDB read that
 * shared state back to rebuild a backend object and test each table by name, so Initialize has to
 * have run before them. Every public entry point reports failure as false, except CheckObjectDB,
 * which throws for a model type it does not know.
 */
using System;
using System.Data.Common;
using System.Reflection;
using DrareVel;
using RalriTor;
using log4net;
using AAM_DATA;
using AAM_DATA.Models;
using System.Data.Entity;
using Newtonsoft.Json;
using RalriTor.MSSQL;
using RalriTor.SCE;
using RalriTor.SQLITE;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        #region Json Functions

        /// <summary>
        /// Copies the arguments into a SQLServerInitJson and turns sqlmi into a SQLMILogonOption.
        /// The match ignores case because both sides are compared in upper case: "adpass" gives
        /// ADPASS, "AdIntegrate" gives ADINTEGRATE, and any other non-empty text such as "sql"
        /// gives SQLSERVER.
        /// </summary>
        public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool? log_sql_to_console = null)
        {
            SQLServerInitJson init = new SQLServerInitJson
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                TrustServerCertificate = trust_server_certificate,
                Encrypt = encrypt,
                log_sql_to_console = log_sql_to_console
            };

            // A null or empty sqlmi skips the mapping, so init.sqlmi keeps whatever value the
            // initializer type gives it.
            if (!string.IsNullOrEmpty(sqlmi))
            {
                if (sqlmi.ToUpper() == "ADINTEGRATE")
                    init.sqlmi = SQLMILogonOption.ADINTEGRATE;
                else if (sqlmi.ToUpper() == "ADPASS")
                    init.sqlmi = SQLMILogonOption.ADPASS;
                else
                    init.sqlmi = SQLMILogonOption.SQLSERVER;
            }

            // With NullValueHandling.Ignore, properties that are null are left out of the JSON
            // instead of being written as null. A null log_sql_to_console therefore does not
            // appear in the output at all.
            string jsonString = JsonConvert.SerializeObject(init, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return jsonString;
        }

        /// <summary>
        /// Same pattern for SQL Server Compact. The file path goes into the database property, and
        /// the optional logging flag is dropped from the JSON when it is null.
        /// </summary>
        public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
        {
            SQLServerCompactInitJson init = new SQLServerCompactInitJson
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };

            string jsonString = JsonConvert.SerializeObject(init, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return jsonString;
        }

        /// <summary>
        /// SQLite form of the same JSON. Only the file path and the optional logging flag are set.
        /// </summary>
        public static string GetSqliteJson(string path, bool? log_sql_to_console = null)
        {
            SQLiteInitJson init = new SQLiteInitJson
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };

            string jsonString = JsonConvert.SerializeObject(init, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return jsonString;
        }
        #endregion

        /// <summary>
        /// Falls back to 30 when the configured size is zero or negative. For example,
        /// g_batch_update_size 0 returns 30 and 50 returns 50. The global is set only by
        /// Initialize, from the backend's extra settings.
        /// </summary>
        public static int GetBatchUpdateSize() { return GlobalVariables.g_batch_update_size > 0 ? GlobalVariables.g_batch_update_size : 30; }
        public static string GetConnectionString() { return GlobalVariables.g_connection_string; }
        /// <summary>
        /// Returns the AAM_DBType stored by the last Initialize as its underlying integer.
        /// </summary>
        public static int GetDBType() { return (int)GlobalVariables.g_db_type; }

        /// <summary>
        /// Sets up the global data-layer state in four steps. It picks the backend implementation
        /// for the type, lets that backend parse the JSON into a connection string and optional
        /// extra settings, appends connectionStringExtra, and copies the extra settings into
        /// GlobalVariables. It returns the backend's own success flag. Any exception is logged as
        /// fatal and gives false.
        /// </summary>
        public static bool Initialize(AAM_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage=null)
        {
            try
            {
                // The progress callback is stored before anything else, so it is set even when the
                // type turns out to be unknown. The same stored callback is also handed to
                // backends built later in CheckObjectDB.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;
                COPIA_Interface aam;
                switch (type)
                {
                    case AAM_DBType.SQLServer:
                        aam = new AAM_DB_MSSQL.AAM_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    case AAM_DBType.SQLServerCompact:
                        aam = new AAM_DB_SCE.AAM_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    case AAM_DBType.SQLite:
                        aam=new AAM_DB_SQLITE.AAM_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    // An unknown type returns false before g_db_type or the connection string are
                    // touched. Only the progress callback has already been replaced at this point.
                    default:
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                }

                // The type is recorded before the backend parses the JSON. If aam.Initialize then
                // returns false, later CheckObjectDB calls still build this backend type.
                GlobalVariables.g_db_type = type;

                COPIA_InitExtra extra;
                // The backend writes the connection string straight into the global through the
                // out parameter. extra may come back null when there are no additional settings.
                bool res = aam.Initialize(Json, out GlobalVariables.g_connection_string, out extra);

                // The extra text is appended only when the backend reported success. A semicolon
                // is inserted only when needed: "Server=a;Database=b" plus "Pooling=false" becomes
                // "Server=a;Database=b;Pooling=false", and a string already ending in ";" gets no
                // second separator.
                if (res && !string.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                        GlobalVariables.g_connection_string += ";";
                    GlobalVariables.g_connection_string += connectionStringExtra;
                }

                // Extra settings are applied even when res is false. Only the values that are
                // present overwrite the globals; absent ones keep their previous values, including
                // values left from an earlier Initialize.
                if (extra != null)
                {
                    if (extra.lock_stale_minutes.HasValue)
                        GlobalVariables.g_lock_stale_minutes = extra.lock_stale_minutes.Value;
                    if (extra.batch_update_size.HasValue)
                        GlobalVariables.g_batch_update_size = extra.batch_update_size.Value;
                    if (extra.log_sql_to_console.HasValue)
                        GlobalVariables.g_sql_log = extra.log_sql_to_console.Value;
                }

                return res;
            }
            catch (Exception ex)
            {
                // The exception and its stack trace are logged separately at fatal level. Control
                // then falls through to the final return false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// The out parameter is assigned before the try block, so the caller gets the current
        /// connection string even when the test fails.
        /// </summary>
        public static bool TestSqlBackend(out string connectionString)
        {
            connectionString = GlobalVariables.g_connection_string;
 
            try
            {
                // The context from GetDbContext(null) is disposed by the using block. An explicit
                // Open and Close are needed because merely creating a context does not contact the
                // server.
                using (var _context = GetDbContext(null))
                {
                    _context.Database.Connection.Open();
                    _context.Database.Connection.Close();
                    return true;
                }
            }
            catch
            {
                // Any exception, from creating the context or from opening the connection, is
                // swallowed and reported only as false, with no log entry.
                return false;
            }
        }

        /// <summary>
        /// Maps the model type T to one or more table names and asks the current backend whether
        /// each exists. When bNoChildTable is true, a parent type checks only its own table. When
        /// it is false, the parent's dependent tables are also checked in a fixed order, and the
        /// first missing table returns false. Types are tested one after another, and a T that
        /// matches nothing reaches the throw at the end.
        /// </summary>
        public static bool CheckObjectDB<T>(bool bNoChildTable = false)
        {
            // A fresh backend object is built from the stored g_db_type on every call. Nothing
            // from Initialize is reused except the global connection string and the progress
            // callback.
            COPIA_Interface aam;
            switch (GlobalVariables.g_db_type)
            {
                case AAM_DBType.SQLServer:
                    aam = new AAM_DB_MSSQL.AAM_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case AAM_DBType.SQLServerCompact:
                    aam = new AAM_DB_SCE.AAM_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case AAM_DBType.SQLite:
                    aam = new AAM_DB_SQLITE.AAM_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                // This branch is reached when g_db_type holds none of the three supported values.
                // It logs and returns false instead of throwing.
                default:
                    log.Error("DAL library has not been initialized yet");
                    return false;
            }

            //AAM RUNTIME STATE
            if (typeof(T) == typeof(AAMRuntimeStatTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_RUNTIME_STAT");

            //ALERTS
            if (bNoChildTable)
            {
                // In the bNoChildTable case a non-matching T falls through to the next group. Only
                // a matching T returns here.
                if (typeof(T) == typeof(AlertTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT");
            }
            else if (typeof(T) == typeof(AlertTable))
            {
                // For AlertTable, both values of bNoChildTable end up testing just the one alert
                // table.
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT"))
                    return false;
                return true;
            }

            //EVENT CONSOLE
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(EventConsoleTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE");
            }
            else if (typeof(T) == typeof(EventConsoleTable))
            {
                // The full console check covers ten tables in this order. For example, if
                // VALNEVO_AAM_CONSOLE_KEYWORD is missing, the method returns false without testing
                // VALNEVO_AAM_CONSOLE_INSTANCE or any later table.
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_KEYWORD"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_INSTANCE"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_EAP_MEMO"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ALERT_MEMO"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ESCALATION_USER"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ESCALATION_ALERT"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_DELAY_ALERT"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_USER_MEMO"))
                    return false;
                return true;
            }

            // Child types of the console group map to a single table each, whatever the value of
            // bNoChildTable.
            if (typeof(T) == typeof(EventKeywordTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_KEYWORD");
            if (typeof(T) == typeof(EventInstanceTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_INSTANCE");
            if (typeof(T) == typeof(EventEAPMemoTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_EAP_MEMO");
            if (typeof(T) == typeof(EventAlertMemoTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ALERT_MEMO");
            if (typeof(T) == typeof(EscalationEnvironmentTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ESCALATION_ENVIRONMENT");
            if (typeof(T) == typeof(EscalationUserTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ESCALATION_USER");
            if (typeof(T) == typeof(EscalationAlertTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ESCALATION_ALERT");
            if (typeof(T) == typeof(EventDelayAlertTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_DELAY_ALERT");
            if (typeof(T) == typeof(EventUserMemoTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_USER_MEMO");

            //MACRO ALERTS
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(MacroAlertTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ALERT");
            }
            else if (typeof(T) == typeof(MacroAlertTable))
            {
                // With children included, a macro alert needs both its own table and its item
                // table. Macro email, SMS, service, program and account repeat this two-table
                // pattern below.
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ALERT"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ALERT_ITEM"))
                    return false;
                return true;
            }

            // Item types are matched on their own and always check just their one table.
            if (typeof(T) == typeof(MacroAlertItemTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ALERT_ITEM");

            //MACRO EMAIL
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(MacroEmailTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_EMAIL");
            }
            else if (typeof(T) == typeof(MacroEmailTable))
            {
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_EMAIL"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_EMAIL_ITEM"))
                    return false;
                return true;
            }

            if (typeof(T) == typeof(MacroEmailItemTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_EMAIL_ITEM");

            //MACRO SMS
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(MacroSMSTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SMS");
            }
            else if (typeof(T) == typeof(MacroSMSTable))
            {
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SMS"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SMS_ITEM"))
                    return false;
                return true;
            }

            if (typeof(T) == typeof(MacroSMSItemTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SMS_ITEM");

            //MACRO SERVICE
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(MacroServiceTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SERVICE");
            }
            else if (typeof(T) == typeof(MacroServiceTable))
            {
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SERVICE"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SERVICE_ITEM"))
                    return false;
                return true;
            }

            if (typeof(T) == typeof(MacroServiceItemTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SERVICE_ITEM");

            //MAP
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(MapTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP");
            }
            else if (typeof(T) == typeof(MapTable))
            {
                // The map group is the largest after the console group. Its full check requires
                // the map table plus four dependent tables, tested in order.
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_DOT"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_DOT_RULE"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_LINK"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_STICKER"))
                    return false;
                return true;
            }

            // Each map child type maps to one table, independent of bNoChildTable.
            if (typeof(T) == typeof(MapDotTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_DOT");
            if (typeof(T) == typeof(MapDotRuleTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_DOT_RULE");
            if (typeof(T) == typeof(MapLinkTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_LINK");
            if (typeof(T) == typeof(MapStickerTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_STICKER");

            //CONFIG
            if (typeof(T) == typeof(ConfigTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONFIGURATION");

            //EVENT ARCHIVES
            if (typeof(T) == typeof(EventArchiveTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ARCHIVE");

            //EVENT FIRED
            if (typeof(T) == typeof(EventFiredTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_EVENT_FIRED");

            //KB
            if (typeof(T) == typeof(KBTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_KB");

            //MACRO PROGRAM
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(MacroProgramTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_PROGRAM");
            }
            else if (typeof(T) == typeof(MacroProgramTable))
            {
                // The program parent and its item table are tested in that order, and the method
                // stops at the first one missing.
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_PROGRAM"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_PROGRAM_ITEM"))
                    return false;
                return true;
            }

            if (typeof(T) == typeof(MacroProgramItemTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_PROGRAM_ITEM");

            //MACRO ACCOUNT
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(MacroAccountTable))
                    return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ACCOUNT");
            }
            else if (typeof(T) == typeof(MacroAccountTable))
            {
                // The account parent and its item table follow the same parent-then-item order.
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ACCOUNT"))
                    return false;
                if (!aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ACCOUNT_ITEM"))
                    return false;
                return true;
            }

            // Account items are the last two-level group. The types after it each map to a single
            // table.
            if (typeof(T) == typeof(MacroAccountItemTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ACCOUNT_ITEM");

            //MACRO_USER
            if (typeof(T) == typeof(MacroUserTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_USER");

            //MACRO_EVENTID
            if (typeof(T) == typeof(MacroEventIDTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_EVENT_ID");

            //EVENT OCCURENCE
            if (typeof(T) == typeof(EventOccurTable))
                return aam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_OCCUR");
            // Throws only when T matched none of the checks above. CheckDatabase calls this inside
            // its try block, so there the exception is logged as fatal and becomes false.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Checks every known table exactly once. It calls CheckObjectDB with bNoChildTable set to
        /// true for 36 model types, so no table is tested twice through its parent. The checks stop
        /// at the first failure, which is logged with the model type's name before false is
        /// returned. If Initialize has not run, the first call already fails.
        /// </summary>
        public static bool CheckDatabase()
        {
            try
            {
                //AAM RUNTIME STAT
                if (!CheckObjectDB<AAMRuntimeStatTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(AAMRuntimeStatTable));
                    return false;
                }

                //ALERTS
                if (!CheckObjectDB<AlertTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(AlertTable));
                    return false;
                }

                //EVENT CONSOLE
                if (!CheckObjectDB<EventConsoleTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventConsoleTable));
                    return false;
                }
                // Testing each console child with its own call covers the same ten tables as
                // CheckObjectDB<EventConsoleTable>(false). The difference is that a failure here
                // names the exact type in the log.
                if (!CheckObjectDB<EventKeywordTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventKeywordTable));
                    return false;
                }
                if (!CheckObjectDB<EventInstanceTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventInstanceTable));
                    return false;
                }
                if (!CheckObjectDB<EventEAPMemoTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventEAPMemoTable));
                    return false;
                }
                if (!CheckObjectDB<EventAlertMemoTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventAlertMemoTable));
                    return false;
                }
                if (!CheckObjectDB<EscalationEnvironmentTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EscalationEnvironmentTable));
                    return false;
                }
                if (!CheckObjectDB<EscalationUserTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EscalationUserTable));
                    return false;
                }
                if (!CheckObjectDB<EscalationAlertTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EscalationAlertTable));
                    return false;
                }
                if (!CheckObjectDB<EventDelayAlertTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventDelayAlertTable));
                    return false;
                }
                if (!CheckObjectDB<EventUserMemoTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventUserMemoTable));
                    return false;
                }

                //MACRO ALERT
                if (!CheckObjectDB<MacroAlertTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroAlertTable));
                    return false;
                }
                // Each macro group's item table is checked right after its parent, so a missing
                // item table is reported under the item type.
                if (!CheckObjectDB<MacroAlertItemTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroAlertItemTable));
                    return false;
                }

                //MACRO EMAIL
                if (!CheckObjectDB<MacroEmailTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroEmailTable));
                    return false;
                }
                if (!CheckObjectDB<MacroEmailItemTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroEmailItemTable));
                    return false;
                }

                //MACRO SMS
                if (!CheckObjectDB<MacroSMSTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroSMSTable));
                    return false;
                }
                if (!CheckObjectDB<MacroSMSItemTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroSMSItemTable));
                    return false;
                }

                //MACRO SERVICE
                if (!CheckObjectDB<MacroServiceTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroServiceTable));
                    return false;
                }
                if (!CheckObjectDB<MacroServiceItemTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroServiceItemTable));
                    return false;
                }

                //MAP
                if (!CheckObjectDB<MapTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MapTable));
                    return false;
                }
                // The four map child tables are checked separately after the map table, each with
                // its own log message.
                if (!CheckObjectDB<MapDotTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MapDotTable));
                    return false;
                }
                if (!CheckObjectDB<MapDotRuleTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MapDotRuleTable));
                    return false;
                }
                if (!CheckObjectDB<MapLinkTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MapLinkTable));
                    return false;
                }
                if (!CheckObjectDB<MapStickerTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MapStickerTable));
                    return false;
                }

                //CONFIG
                if (!CheckObjectDB<ConfigTable>(true))
                {
                    // From here on, each type maps to one table, so one call each is enough.
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ConfigTable));
                    return false;
                }

                //EVENT ARCHIVE
                if (!CheckObjectDB<EventArchiveTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventArchiveTable));
                    return false;
                }

                //EVENT FIRED
                if (!CheckObjectDB<EventFiredTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventFiredTable));
                    return false;
                }

                //KBS
                if (!CheckObjectDB<KBTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(KBTable));
                    return false;
                }

                //MACRO PROGRAM
                if (!CheckObjectDB<MacroProgramTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroProgramTable));
                    return false;
                }
                // Program and account groups each contribute a parent check and an item check.
                if (!CheckObjectDB<MacroProgramItemTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroProgramItemTable));
                    return false;
                }

                //MACRO ACCOUNT
                if (!CheckObjectDB<MacroAccountTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroAccountTable));
                    return false;
                }
                if (!CheckObjectDB<MacroAccountItemTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroAccountItemTable));
                    return false;
                }

                //MACRO_USER
                if (!CheckObjectDB<MacroUserTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroUserTable));
                    return false;
                }

                //MACRO_EVENTID
                if (!CheckObjectDB<MacroEventIDTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MacroEventIDTable));
                    return false;
                }

                //EVENT OCCURENCE
                if (!CheckObjectDB<EventOccurTable>(true))
                {
                    // The event occurrence table is the last of the 36 checks. Reaching the
                    // following return means every table reported as present.
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EventOccurTable));
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // This catches exceptions thrown by a backend while testing a table, and
                // MyUserException from CheckObjectDB. Both are logged as fatal and lead to the
                // return false below.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }
    }
}
