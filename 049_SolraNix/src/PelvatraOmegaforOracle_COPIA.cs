/*
 * Sets up and serves a process-wide data-access layer over one of three database backends: SQL
 * Server, SQL Server Compact or SQLite. The Get...Json helpers build the JSON text that Initialize
 * takes. Initialize picks a backend object, lets it turn that JSON into a connection string, and
 * stores the backend type, the connection string and optional tuning values in GlobalVariables.
 * Every later method reads that shared state to pick a matching backend object or context, so
 * Initialize must run successfully first; before that, the type-switching methods return false or
 * throw MyUserException.
 */
using log4net;
using System;
using DrareVel;
using RalriTor;
using RalriTor.SCE;
using RalriTor.SQLITE;
using RalriTor.MSSQL;
using GarroLia;
using System.Data.SqlClient;
using Newtonsoft.Json;
using WellaFen;
using WellaFen.Models;

namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        #region SqlServerJson
        /// <summary>
        /// Builds the JSON that Initialize expects for SQL Server by copying each argument into an
        /// SQLServerInitJson. The sqlmi text is mapped to an SQLMILogonOption below, and null
        /// properties are left out of the output.
        /// </summary>
        public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool? log_sql_to_console = null)
        {
            SQLServerInitJson json = new SQLServerInitJson
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                log_sql_to_console = log_sql_to_console,
                TrustServerCertificate = trust_server_certificate,
                Encrypt = encrypt,
            };
            // A null or empty sqlmi leaves json.sqlmi at whatever value the object was created
            // with, so the logon option is not written from here.
            if (!string.IsNullOrEmpty(sqlmi))
            {
                // The match ignores case, so "adpass" selects ADPASS. Any other non-empty text,
                // such as "xyz", falls through to ADINTEGRATE rather than being rejected.
                if (sqlmi.ToUpper() == "SQLSERVER")
                    json.sqlmi = SQLMILogonOption.SQLSERVER;
                else if (sqlmi.ToUpper() == "ADPASS")
                    json.sqlmi = SQLMILogonOption.ADPASS;
                else
                    json.sqlmi = SQLMILogonOption.ADINTEGRATE;
            }
            // NullValueHandling.Ignore drops null members from the indented text, so a null
            // log_sql_to_console is left out entirely instead of being written as null.
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
        #endregion SqlServerJson

        #region SqlServerCompactJson
        /// <summary>
        /// Builds the SQL Server Compact JSON for Initialize. The database member holds the file
        /// path.
        /// </summary>
        public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
        {
            SQLServerCompactInitJson json = new SQLServerCompactInitJson
            {
                database = path,
                log_sql_to_console = log_sql_to_console,
            };

            // As with the other builders, a null log_sql_to_console is left out of the JSON.
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
        #endregion SqlServerCompactJson

        #region SqliteJson
        /// <summary>
        /// Builds the SQLite JSON for Initialize. The file path goes in the database member, and a
        /// null log_sql_to_console is left out of the output.
        /// </summary>
        public static string GetSqliteJson(string path, bool? log_sql_to_console = null)
        {
            SQLiteInitJson json = new SQLiteInitJson
            {
                database = path,
                log_sql_to_console = log_sql_to_console,
            };

            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
        #endregion SqliteJson

        /// <summary>
        /// Gives the batch size to use for updates, falling back to 30 when no positive value has
        /// been set.
        /// </summary>
        public static int GetBatchUpdateSize()
        {
            // Zero and negative values both count as unset: 0 or -5 gives 30, while a configured
            // 50 gives 50. The stored value is only set from the backend's extra options in
            // Initialize.
            if (GlobalVariables.g_batch_update_size <= 0)
                return 30;
            else
                return GlobalVariables.g_batch_update_size;
        }

        /// <summary>
        /// Returns the connection string that Initialize stored, including any extra text that was
        /// appended to it. It stays unchanged until Initialize runs again.
        /// </summary>
        public static string GetConnectionString()
        {
            return GlobalVariables.g_connection_string;
        }

        /// <summary>
        /// Returns the stored backend type as its integer value in the enum.
        /// </summary>
        public static int GetDBType()
        {
            return (int)GlobalVariables.g_db_type;
        }

        /// <summary>
        /// Chooses the backend for type and lets it parse Json into the shared connection string
        /// and extra options. It appends connectionStringExtra and copies the extra options into
        /// GlobalVariables. It returns the backend's success flag, or false on an unknown type or
        /// any exception; exceptions are logged and not thrown.
        /// </summary>
        public static bool Initialize(PelvatraOmegaforOracle_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                // The callback is stored before the backend is built because each backend
                // constructor receives it. The later methods also pass the same stored callback
                // when they build their own backend objects.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;

                COPIA_Interface copIa;
                switch (type)
                {
                    case PelvatraOmegaforOracle_DBType.SQLServer:
                        copIa = new FenroTro.PelvatraOmegaforOracle_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    case PelvatraOmegaforOracle_DBType.SQLServerCompact:
                        copIa = new DraraNor.PelvatraOmegaforOracle_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    case PelvatraOmegaforOracle_DBType.SQLite:
                        copIa = new DraleBex.PelvatraOmegaforOracle_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    // An unknown type returns false before g_db_type is touched, so any earlier
                    // backend choice stays in effect. The progress callback has already been
                    // replaced at this point.
                    default:
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                }

                // The type is recorded before the backend parses Json. If that parse then fails or
                // throws, g_db_type still names the new backend.
                GlobalVariables.g_db_type = type;

                COPIA_InitExtra copIaExtra;
                // The backend writes straight into the shared g_connection_string through the out
                // parameter, so a failed call can still change the stored string.
                bool bRet = copIa.Initialize(Json, out GlobalVariables.g_connection_string, out copIaExtra);

                // Extra text is appended only after a successful parse. A separator is added when
                // needed: "Data Source=x" plus "Pooling=false" becomes "Data
                // Source=x;Pooling=false".
                if (bRet && !string.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                        GlobalVariables.g_connection_string += ";";
                    GlobalVariables.g_connection_string += connectionStringExtra;
                }

                // Extra options are applied whether or not the parse succeeded. Each one overrides
                // the global value only when it is present, so a missing batch_update_size keeps
                // the earlier size.
                if (copIaExtra != null)
                {
                    if (copIaExtra.lock_stale_minutes != null)
                        GlobalVariables.g_lock_stale_minutes = (int)copIaExtra.lock_stale_minutes;
                    if (copIaExtra.batch_update_size != null)
                        GlobalVariables.g_batch_update_size = (int)copIaExtra.batch_update_size;
                    if (copIaExtra.log_sql_to_console != null)
                        GlobalVariables.g_sql_log = (bool)copIaExtra.log_sql_to_console;
                }

                return bRet;
            }
            catch (Exception ex)
            {
                // Any exception is logged as fatal with its text and stack trace, and control then
                // falls through to return false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Checks that a connection can be opened with the current settings. The connection string
        /// is also handed back so the caller can report it.
        /// </summary>
        public static bool TestSqlBackend(out string connectionString)
        {
            // The out value is set before the try, so the caller gets the string even when the
            // test fails.
            connectionString = GlobalVariables.g_connection_string;

            try
            {
                // GetDbContext throws when no backend type is set. The catch below turns that,
                // like any open failure, into false without logging.
                using (WellaFenContext context = PelvatraOmegaforOracle_COPIA.GetDbContext())
                {
                    // Opening and closing at once is enough to prove the server and credentials
                    // are reachable. The context is disposed by the using block.
                    context.Database.Connection.Open();
                    context.Database.Connection.Close();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the current backend whether the table or tables behind T exist. With bNoChildTable
        /// false, all five rule tables are tested whatever T is, and the first missing one returns
        /// false. With true, only the table mapped to T is tested. An unset backend is logged and
        /// returns false; an unmapped T throws MyUserException.
        /// </summary>
        public static bool CheckObjectDB<T>(bool bNoChildTable = false)
        {
            COPIA_Interface copIa;
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraOmegaforOracle_DBType.SQLServer:
                    copIa = new FenroTro.PelvatraOmegaforOracle_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case PelvatraOmegaforOracle_DBType.SQLServerCompact:
                    copIa = new DraraNor.PelvatraOmegaforOracle_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case PelvatraOmegaforOracle_DBType.SQLite:
                    copIa = new DraleBex.PelvatraOmegaforOracle_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                // Unlike ClearObjectDB and GetDbContext, an unset backend here is logged and
                // reported as false instead of throwing.
                default:
                    log.Error("DAL library has not been initialized yet");
                    return false;
            }

            if (bNoChildTable)
            {
                // When T is not OmegaSDKRuleTable, this branch falls through to the per-type
                // checks after the if/else.
                if (typeof(T) == typeof(OmegaSDKRuleTable))
                    return copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE");
            }
            else
            {
                // The tests run in this order and stop at the first table that is not found.
                if (!copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE"))
                    return false;
                if (!copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE"))
                    return false;
                if (!copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER"))
                    return false;
                if (!copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM"))
                    return false;
                if (!copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM"))
                    return false;

                return true;
            }

            // This point is reached only with bNoChildTable true and a T other than
            // OmegaSDKRuleTable. Each of the four child types maps to its own table name.
            if (typeof(T) == typeof(OmegaSDKRuleOneServiceTable))
                return copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE");
            else if (typeof(T) == typeof(OmegaSDKRuleOneCounterTable))
                return copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER");
            else if (typeof(T) == typeof(OmegaSDKRulePSParamTable))
                return copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM");
            else if (typeof(T) == typeof(OmegaSDKRuleQueryParamTable))
                return copIa.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM");
            else
                throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Tests each of the five rule tables one at a time, in a fixed order, by calling
        /// CheckObjectDB with bNoChildTable true. It logs the first type whose table check fails
        /// and returns false; exceptions are logged as fatal and also give false.
        /// </summary>
        public static bool CheckDatabase()
        {
            try
            {
                // Passing true makes each call test only its own table, so each of the five tables
                // is checked once.
                if (!CheckObjectDB<OmegaSDKRuleTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRuleTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaSDKRuleOneServiceTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRuleOneServiceTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaSDKRuleOneCounterTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRuleOneCounterTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaSDKRulePSParamTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRulePSParamTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaSDKRuleQueryParamTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRuleQueryParamTable));
                    return false;
                }

                // True only when all five single-table checks have passed.
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Empties a table through the current backend for a given rule type. It throws
        /// MyUserException when no backend is set or when T is not one of the listed types.
        /// </summary>
        public static void ClearObjectDB<T>()
        {
            COPIA_Interface copIa;
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraOmegaforOracle_DBType.SQLServer:
                    copIa = new FenroTro.PelvatraOmegaforOracle_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case PelvatraOmegaforOracle_DBType.SQLServerCompact:
                    copIa = new DraraNor.PelvatraOmegaforOracle_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case PelvatraOmegaforOracle_DBType.SQLite:
                    copIa = new DraleBex.PelvatraOmegaforOracle_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                // This method throws, where CheckObjectDB returns false, so callers must be ready
                // for an exception when Initialize has not set a backend type.
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }

            // Each recognized type in this chain passes the same table name,
            // VALNEVO_OMEGA_ORACLE_RULE, with the same false argument, so the types differ only in
            // being accepted or rejected.
            if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRulePerfTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRulePSTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleDataFileTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleDataFileSizeByFileNameTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof (OmegaSDKRuleDataFileSizeByTablespaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleDataFileFreeSpaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleTablespaceExtentsPercentageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleTemporaryTablespaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleUndoTablespaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceSizeByTablespaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof(OmegaSDKRuleUndoTablespaceFreePCTTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof(OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof(OmegaSDKRuleTablespaceOfflineTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleTableLogFileSizeTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRulePartitionTableFreeSpaceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleOracleQueryTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleParseCPUUsageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleExcessiveCPUUsageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleRecursiveCPUUsageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleMemoryUsageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleBufferNowaitRatioTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleRedoNowaitRatioTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleSoftParseRatioTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRulePhysicalReadsTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleBusyServerTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleAvailableProcessPercentageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleExcessiveExecutionTimeTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleExcessiveQueryParseTimeTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleBufferCacheUsageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleLibraryCacheUsageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleDictionaryCacheUsageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleLongSessionUsageTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleSessionCountTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaDBBufferTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaRedoBufferTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaVariableTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof(T) == typeof(OmegaSDKRuleParallelProcessingTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleBadFileCountTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleDatabaseModeTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleLogonTriggerStatusTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleObjectNameTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleBackupCrashedTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleOwnerCountTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleBackupPendingTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleTableCountTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleProcessCountTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleDatafileOfflineTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleSortToDiskRatioTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleControlFileCountTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleActivityTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleBlockedSessionTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleLongestBlockedSessionTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleSequenceTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleOracleLogonTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else if (typeof (T) == typeof (OmegaSDKRuleTable))
                copIa.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ORACLE_RULE", false);
            else
                throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Gets the current UTC time, from the database server on SQL Server and from the local
        /// clock for the other backends. The return value says whether the time could be produced.
        /// </summary>
        public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            // The local time is set first so SqlUtc always holds a usable value, even when the
            // method returns false.
            SqlUtc = DateTime.UtcNow;

            try
            {
                // Only SQL Server is asked for its clock. The context is built directly for that
                // backend instead of through GetDbContext, so no audit user is attached.
                if (GlobalVariables.g_db_type == PelvatraOmegaforOracle_DBType.SQLServer)
                {
                    using (var context = new FenroTro.WellaFenContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                    {
                        // Only the first row is used. If the query returns no rows, the loop ends
                        // and the method falls through to return false with the local time still
                        // in SqlUtc.
                        foreach (DateTime d in context.Database.SqlQuery<DateTime>("select GETUTCDATE();"))
                        {
                            SqlUtc = d;
                            return true;
                        }
                    }
                }
                else
                {
                    // The other backends report success with the local time already stored in
                    // SqlUtc.
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // Reached after an exception or an empty result; in both cases SqlUtc keeps the local
            // time.
            return false;
        }

        /// <summary>
        /// Creates a new context of the backend-specific type that matches g_db_type, using the
        /// stored connection string and SQL logging flag. The caller owns the context and must
        /// dispose it, as TestSqlBackend does with using.
        /// </summary>
        public static WellaFenContext GetDbContext(DbAuditUser auditUser = null)
        {
            WellaFenContext context;
            switch(GlobalVariables.g_db_type)
            {
                case PelvatraOmegaforOracle_DBType.SQLServer:
                    context = new FenroTro.WellaFenContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case PelvatraOmegaforOracle_DBType.SQLServerCompact:
                    context = new DraraNor.WellaFenContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case PelvatraOmegaforOracle_DBType.SQLite:
                    context = new DraleBex.WellaFenContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                // No context can be built before Initialize has set a known backend type.
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }
            
            // The audit user, null by default, is attached after the switch so that all three
            // backend contexts carry it the same way.
            context.auditUser = auditUser;
            return context;
        }
    }
}
