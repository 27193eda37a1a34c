/*
 * Provides a static data layer over three database backends, SQL Server, SQL Server Compact and
 * SQLite. Initialize picks one backend and stores it in GlobalVariables, along with the connection
 * string and tuning values that backend reports. Every later call reads those globals. Schema
 * checks and table clears build a fresh backend object of the stored type, while GetDbContext
 * builds the matching Entity Framework context that the Get, Query, Add, Update, Delete and lock
 * methods use. Each generic method dispatches on typeof(T) to one table or DbSet, and most come in
 * pairs: the overload without a context opens and disposes its own.
 */
using AOF_DATA;
using AOF_DATA.Models;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using RalriTor.MSSQL;
using RalriTor.SCE;
using RalriTor.SQLITE;
using GarroLia;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;

namespace AOF_DAL
{
    /*
       This class represents the MSSQL, MSSQLCE or SQLite DAL data store layer.
       It allows user to perform CRUD operations.
    */
    public static class AOF_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Initialization

        /// <summary>
        /// Builds the SQL Server init JSON that Initialize later hands to the backend. The text is
        /// indented and null members are dropped, so a null log_sql_to_console is left out of the
        /// output rather than written as null.
        /// </summary>
        public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool? log_sql_to_console = null)
        {
            // The two certificate and encryption flags are plain bools, so they are always
            // written, false included, unlike the nullable logging flag.
            SQLServerInitJson json = new SQLServerInitJson()
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                log_sql_to_console = log_sql_to_console,
                TrustServerCertificate= trust_server_certificate,
                Encrypt= encrypt      
            };

            // A null or empty sqlmi leaves the logon option at the object's default. Otherwise
            // matching is case-insensitive through ToUpper: "adpass" becomes ADPASS, "AdIntegrate"
            // becomes ADINTEGRATE, and any other text, such as "windows", falls back to SQLSERVER.
            if (!string.IsNullOrEmpty(sqlmi))
            {               
                if(sqlmi.ToUpper() == "ADINTEGRATE")
                    json.sqlmi = SQLMILogonOption.ADINTEGRATE;
                else if (sqlmi.ToUpper() == "ADPASS")
                    json.sqlmi = SQLMILogonOption.ADPASS;
                else 
                    json.sqlmi = SQLMILogonOption.SQLSERVER;
            }

            // serialize JSON to a string
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Same shape as the SQL Server builder, but it carries only the database file path and the
        /// optional logging flag, and the flag is omitted from the JSON when null.
        /// </summary>
        public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
        {
            SQLServerCompactInitJson json = new SQLServerCompactInitJson()
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };

            // serialize JSON to a string
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// SQLite counterpart of the compact builder: the file path plus the optional logging flag,
        /// with null members left out of the serialized text.
        /// </summary>
        public static string GetSqliteJson(string path, bool? log_sql_to_console = null)
        {
            SQLiteInitJson json = new SQLiteInitJson()
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };

            // serialize JSON to a string
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// A stored size of zero or below falls back to 30, so an unset global still gives a usable
        /// batch. For example, 0 or -5 returns 30 and 50 returns 50. The global is set from the
        /// backend's init extras in Initialize.
        /// </summary>
        public static int GetBatchUpdateSize()
        {
            if (GlobalVariables.g_batch_update_size <= 0)
                return 30;
            else
                return GlobalVariables.g_batch_update_size;
        }
        
        /// <summary>
        /// Returns the string exactly as Initialize last assembled it, including any extra suffix
        /// appended there.
        /// </summary>
        public static string GetConnectionString()
        {
            return GlobalVariables.g_connection_string;
        }

        /// <summary>
        /// Exposes the stored backend type as its integer enum value.
        /// </summary>
        public static int GetDBType()
        {
            return (int)GlobalVariables.g_db_type;
        }

        /// <summary>
        /// Selects the backend for the given type and lets it parse Json into a connection string
        /// and optional extras. The results go into GlobalVariables for every later call. The
        /// return value is the backend's own success flag. An unknown type or any exception gives
        /// false after logging, so no exception escapes this method.
        /// </summary>
        public static bool Initialize(AOF_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                // The progress callback is stored before any backend is built, because the backend
                // constructors here, in CheckObjectDB and in ClearObjectDB all receive the global
                // rather than the parameter.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;
                COPIA_Interface copia;

                switch (type)
                {
                    case AOF_DBType.SQLServer:

                        copia = new AOF_DB_MSSQL.AOF_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    case AOF_DBType.SQLServerCompact:

                        copia = new AOF_DB_SCE.AOF_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    case AOF_DBType.SQLite:

                        copia = new AOF_DB_SQLITE.AOF_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    // On an unknown type the method returns before touching g_db_type, so the
                    // backend type stored earlier stays in effect.
                    default:
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                }

                // The type is recorded before the backend's Initialize runs, so it stays set even
                // when that call returns false or throws. Check this method's return value, not
                // GetDBType, to know whether setup succeeded.
                GlobalVariables.g_db_type = type;

                COPIA_InitExtra initExtra;

                // The backend writes the connection string straight into the global through the
                // out parameter, and it may hand back null extras.
                bool b = copia.Initialize(Json, out GlobalVariables.g_connection_string, out initExtra);

                // The extra text is appended only after a successful backend init, with a
                // separator added when missing. For example, "Server=a;Database=b" with extra
                // "Pooling=false" becomes "Server=a;Database=b;Pooling=false", while a string
                // already ending in ';' gets no second one.
                if (b==true && !String.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                        GlobalVariables.g_connection_string += ";";
                    GlobalVariables.g_connection_string += connectionStringExtra;
                }

                // The extras are applied whether or not b is true. Each one overrides its global
                // only when it has a value, so fields the backend leaves null keep what the
                // globals already held. GetBatchUpdateSize still guards against a non-positive
                // size.
                if(initExtra!=null)
                {
                    if (initExtra.lock_stale_minutes.HasValue)
                        GlobalVariables.g_lock_stale_minutes = initExtra.lock_stale_minutes.Value;

                    if (initExtra.batch_update_size.HasValue)
                        GlobalVariables.g_batch_update_size = initExtra.batch_update_size.Value;

                    if (initExtra.log_sql_to_console.HasValue)
                        GlobalVariables.g_sql_log = initExtra.log_sql_to_console.Value;
                }

                return b;
            }
            catch (Exception ex)
            {
                // Failures are logged as fatal with the method name and stack trace, then fall
                // through to return false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Reports whether a connection can be opened with the current settings. The connection
        /// string is copied out first, so the caller has it even when the test fails. Any
        /// exception, including the one GetDbContext throws for an unrecognised backend type,
        /// becomes false without logging.
        /// </summary>
        public static bool TestSqlBackend(out string connectionString)
        {
            connectionString = GlobalVariables.g_connection_string;

            try
            {
                using (var context = GetDbContext())
                {
                    // Opening and closing the context's underlying connection checks the server
                    // and credentials without running any query.
                    context.Database.Connection.Open();
                    context.Database.Connection.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }            
        }

        /// <summary>
        /// Asks the current backend whether the table or tables behind T exist, as TestSqlTable
        /// reports them. A new backend object is built on each call from the stored type. An
        /// unrecognised backend type logs and returns false, while an unrecognised T throws
        /// MyUserException.
        /// </summary>
        public static bool CheckObjectDB<T>(bool bNoChildTable = false)
        {
            COPIA_Interface copia;

            switch (GlobalVariables.g_db_type)
            {
                case AOF_DBType.SQLServer:
                    copia = new AOF_DB_MSSQL.AOF_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case AOF_DBType.SQLServerCompact:
                    copia = new AOF_DB_SCE.AOF_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case AOF_DBType.SQLite:
                    copia = new AOF_DB_SQLITE.AOF_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                default:
                    log.Error("DAL library has not been initialized yet");
                    return false;
            }

            // With bNoChildTable true, each type maps to exactly one table and the chain below is
            // walked type by type. With it false, the else branch here tests the datastore table
            // and its custom-interval table and returns, so for every T the later branches run
            // only when bNoChildTable is true.
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(DataStoreTable))
                {
                    return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_DATASTORE");
                }
            }
            else
            {
                // The tests stop at the first missing table, so a false result does not say which
                // of the two failed.
                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_DATASTORE") == false)
                    return false;

                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL") == false)
                    return false;

                return true;
            }

            if (typeof(T) == typeof(DataStoreCustomIntervalTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL");
            }
            else if (typeof(T) == typeof(ConfigTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONFIGURATION");
            }
            else if (typeof(T) == typeof(PerfViewLayoutTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PERFVIEW_LAYOUT");
            }
            else if (bNoChildTable)
            {
                if (typeof(T) == typeof(BookmarkTable))
                {
                    return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK");
                }
            }
            else
            {
                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK") == false)
                    return false;

                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET") == false)
                    return false;

                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER") == false)
                    return false;

                return true;
            }

            if (typeof(T) == typeof(BookmarkWidgetTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET");
            }
            else if (typeof(T) == typeof(BookmarkLogViewerOtherTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER");
            }
            else if(bNoChildTable)
            {
                if (typeof(T) == typeof(PerfDataMotherTable))
                {
                    return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_MOTHER");
                }
            }
            else
            {
                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_MOTHER") == false)
                    return false;

                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW") == false)
                    return false;

                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_SLA_INTERVAL") == false)
                    return false;

                return true;
            }

            if (typeof(T) == typeof(PerfDataDaughterRawTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW");
            }
            else if (typeof(T) == typeof(PerfDataSLAIntervalTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_SLA_INTERVAL");
            }
            else if (bNoChildTable)
            {
                if (typeof(T) == typeof(PerfAggrDataTable))
                {
                    return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_AGGR_DATA");
                }
            }
            else
            {
                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_AGGR_DATA") == false)
                    return false;

                if (copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL") == false)
                    return false;

                return true;
            }

            if (typeof(T) == typeof(PerfAggrDataIntervalTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL");
            }
            else if (typeof(T) == typeof(PerfDataAdhocTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_ADHOC_DATA");
            }
            else
            {
                // An unmatched T is treated as a caller error and thrown, unlike an unmatched
                // backend type, which only returns false.
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }

        /// <summary>
        /// Verifies the schema by checking each of the thirteen types CheckObjectDB recognises,
        /// always with bNoChildTable true, so each call tests one table. The first missing table is
        /// logged with its type and ends the check with false. Exceptions are logged as fatal and
        /// also give false.
        /// </summary>
        public static bool CheckDatabase()
        {
            try
            {
                if (CheckObjectDB<DataStoreTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(DataStoreTable));
                    return false;
                }

                if (CheckObjectDB<DataStoreCustomIntervalTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(DataStoreCustomIntervalTable));
                    return false;
                }

                if (CheckObjectDB<ConfigTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ConfigTable));
                    return false;
                }

                if (CheckObjectDB<PerfViewLayoutTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfViewLayoutTable));
                    return false;
                }

                if (CheckObjectDB<BookmarkTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(BookmarkTable));
                    return false;
                }

                if (CheckObjectDB<BookmarkWidgetTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(BookmarkWidgetTable));
                    return false;
                }

                if (CheckObjectDB<BookmarkLogViewerOtherTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(BookmarkLogViewerOtherTable));
                    return false;
                }

                if (CheckObjectDB<PerfDataMotherTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfDataMotherTable));
                    return false;
                }

                if (CheckObjectDB<PerfDataDaughterRawTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfDataDaughterRawTable));
                    return false;
                }

                if (CheckObjectDB<PerfDataSLAIntervalTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfDataSLAIntervalTable));
                    return false;
                }

                if (CheckObjectDB<PerfAggrDataTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfAggrDataTable));
                    return false;
                }

                if (CheckObjectDB<PerfAggrDataIntervalTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfAggrDataIntervalTable));
                    return false;
                }

                if (CheckObjectDB<PerfDataAdhocTable>(true) == false)
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfDataAdhocTable));
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Empties the table behind T through the current backend. Unlike CheckObjectDB, it throws
        /// when the stored backend type is unrecognised. The third argument to ClearSqlTable is
        /// false for the datastore, console bookmark, mother and aggregate tables and true for the
        /// rest, and it is passed through unchanged.
        /// </summary>
        public static void ClearObjectDB<T>()
        {
            COPIA_Interface copia;

            switch (GlobalVariables.g_db_type)
            {
                case AOF_DBType.SQLServer:
                    copia = new AOF_DB_MSSQL.AOF_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case AOF_DBType.SQLServerCompact:
                    copia = new AOF_DB_SCE.AOF_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case AOF_DBType.SQLite:
                    copia = new AOF_DB_SQLITE.AOF_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }

            if (typeof(T) == typeof(DataStoreCustomIntervalTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL", true);
                return;
            }

            if (typeof(T) == typeof(DataStoreTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_DATASTORE", false);
                return;
            }

            if (typeof(T) == typeof(ConfigTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONFIGURATION", true);
                return;
            }

            if (typeof(T) == typeof(PerfViewLayoutTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PERFVIEW_LAYOUT", true);
                return;
            }

            // BookmarkTable and all four bookmark subtypes pass the same console bookmark table
            // name, so which of them is chosen makes no difference to what is cleared.
            if (typeof(T) == typeof(BookmarkPerfGraphTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK", false);
                return;
            }

            if (typeof(T) == typeof(BookmarkSLATable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK", false);
                return;
            }

            if (typeof(T) == typeof(BookmarkDashboardTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK", false);
                return;
            }

            if (typeof(T) == typeof(BookmarkLogViewerTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK", false);
                return;
            }

            if (typeof(T) == typeof(BookmarkTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK", false);
                return;
            }

            if (typeof(T) == typeof(PerfDataDaughterRawTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW", true);
                return;
            }

            if (typeof(T) == typeof(PerfDataSLAIntervalTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_SLA_INTERVAL", true);
                return;
            }

            if (typeof(T) == typeof(PerfDataMotherTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_MOTHER", false);
                return;
            }

            if (typeof(T) == typeof(PerfAggrDataIntervalTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL", true);
                return;
            }

            if (typeof(T) == typeof(PerfAggrDataTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_PRD_AGGR_DATA", false);
                return;
            }

            if (typeof(T) == typeof(PerfDataAdhocTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_FORECASTER_ADHOC_DATA", true);
                return;
            }

            // Types with no branch throw here. That includes the widget and log-viewer-other
            // bookmark types, which CheckObjectDB does recognise.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Reads the current UTC time from the database server. SqlUtc starts as the local clock,
        /// so every path leaves a usable value. For backends other than SQL Server the method
        /// returns true with the local time. For SQL Server it takes the first row of GETUTCDATE(),
        /// and returns false if no row comes back or, after logging, if the query throws.
        /// </summary>
        public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            SqlUtc = DateTime.UtcNow;

            try
            {

                if (GlobalVariables.g_db_type == AOF_DBType.SQLServer)
                {
                    // A SQL Server context is built directly because this branch is entered only
                    // when the stored type is SQL Server.
                    using (var context = new AOF_DB_MSSQL.AOF_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                    {
                        var query = context.Database.SqlQuery<DateTime>("select GETUTCDATE();");
                        // The loop returns on its first element, so reaching the line after it
                        // means the query yielded no rows.
                        foreach (DateTime utc in query)
                        {
                            SqlUtc = utc;
                            return true;
                        }

                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        #endregion Initialization

        #region Main CRUD

        /// <summary>
        /// Creates the Entity Framework context class for the stored backend, bound to the current
        /// connection string and SQL logging flag, and attaches the optional audit user to it. The
        /// caller owns the returned context and must dispose it. An unrecognised backend type
        /// throws MyUserException.
        /// </summary>
        public static AOF_DataContext GetDbContext(DbAuditUser auditUser = null)
        {
            AOF_DataContext ctx;

            switch (GlobalVariables.g_db_type)
            {
                case AOF_DBType.SQLServer:
                    ctx = new AOF_DB_MSSQL.AOF_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case AOF_DBType.SQLServerCompact:
                    ctx = new AOF_DB_SCE.AOF_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case AOF_DBType.SQLite:
                    ctx = new AOF_DB_SQLITE.AOF_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }

            ctx.auditUser = auditUser;

            return ctx;
        }

        /// <summary>
        /// Decides whether this process may take the lock, checking in order: no status or a free
        /// status; then an owner whose user, machine, domain and process id all match this process;
        /// then a missing lock time; then a lock older than g_lock_stale_minutes. For example, with
        /// 10 stale minutes a lock taken 15 minutes ago is granted because 15 &gt; 10. One taken
        /// exactly 10 minutes ago is not, since the comparison is strict.
        /// </summary>
        private static LockOperationStatus RequireLockHelper(STLock lck)
        {
            if (!lck.status.HasValue || lck.status.Value == LockStatus.LOCK_STATUS_FREE)
                return LockOperationStatus.GOT_LOCK;

            // Thread id is not compared, so any thread of the same process counts as the owner and
            // the lock is re-entrant for it.
            if (lck.user == Environment.UserName
                        && lck.machine == Environment.MachineName
                        && lck.domain == Environment.UserDomainName
                        && lck.process_id == Process.GetCurrentProcess().Id)
                return LockOperationStatus.GOT_LOCK;

            if (!lck.lock_time_utc.HasValue)
                return LockOperationStatus.GOT_LOCK;

            // Elapsed time is the local UTC clock minus the stored UTC lock time.
            var ts = DateTime.UtcNow - lck.lock_time_utc.Value;

            if (ts.TotalMinutes > GlobalVariables.g_lock_stale_minutes)
                return LockOperationStatus.GOT_LOCK;

            // This line is reached only when lock_time_utc has a value, which RequireLock relies
            // on when it formats its message.
            return LockOperationStatus.LOCK_NOT_AVAILABLE;
        }

        /// <summary>
        /// Takes the lock on a tracked STLock by stamping it with this process's identity and the
        /// current UTC time. It changes the object only in memory, so the caller must call
        /// SaveChanges for the lock to reach the database, as Get does. A lock held elsewhere that
        /// is not yet stale throws a MyUserException naming the owner.
        /// </summary>
        private static LockOperationStatus RequireLock(STLock lck)
        {
            var ls = RequireLockHelper(lck);

            if (ls == LockOperationStatus.LOCK_NOT_AVAILABLE)
                throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));

            if (ls == LockOperationStatus.STOLE_LOCK)
                log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));

            // Every ownership field is overwritten, even when this process already held the lock.
            // Re-acquiring therefore refreshes lock_time_utc and restarts the staleness window.
            lck.status = LockStatus.LOCK_STATUS_HELD;
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            lck.user = Environment.UserName;
            lck.machine = Environment.MachineName;
            lck.domain = Environment.UserDomainName;
            // Module records only the entry executable's file name, not its full path.
            lck.module = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            lck.process_id = Process.GetCurrentProcess().Id;
            lck.thread_id = Thread.CurrentThread.ManagedThreadId;
            lck.lock_time_utc = DateTime.UtcNow;

            return ls;
        }

        /// <summary>
        /// Returns the first entity of type T that matches pr in the given context, or null when
        /// none matches. The as cast turns the generic predicate into the branch's concrete type,
        /// so pr must be written against T itself. DataStoreTable and BookmarkTable can be locked
        /// while reading. Requesting a lock on any other found type throws, and an unknown T
        /// throws.
        /// </summary>
        public static T Get<T>(AOF_DataContext context, System.Linq.Expressions.Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            if (typeof(T) == typeof(DataStoreTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<DataStoreTable, bool>>;
                // Include loads the custom-interval children in the same query, so they are filled
                // in on the returned object even after a short-lived context is disposed.
                var item = context.datastores.Include("datastorecustomintervals").Where(where).FirstOrDefault();
                if (item == null)
                    return null;
                if (requireLock)
                {
                    // The lock is stamped on the tracked entity and saved at once. Any save
                    // failure is rethrown as MyUserException carrying the original message.
                    RequireLock(item.record_lock);

                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return item as T;
            }

            if (typeof(T) == typeof(ConfigTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<ConfigTable, bool>>;
                var item = context.configs.Where(where).FirstOrDefault();
                // A missing row returns null before the lock request is checked, so asking to lock
                // a type that cannot be locked throws only when a row is found.
                if (item == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(ConfigTable));
                return item as T;
            }

            if (typeof(T) == typeof(PerfViewLayoutTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfViewLayoutTable, bool>>;
                var item = context.perfviewlayouts.Where(where).FirstOrDefault();
                if (item == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfViewLayoutTable));
                return item as T;
            }

            if (typeof(T) == typeof(BookmarkTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var item = context.bookmarks.Where(where).FirstOrDefault();
                if (item == null)
                    return null;
                if (requireLock)
                {
                    RequireLock(item.record_lock);

                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return item as T;
            }

            if (typeof(T) == typeof(PerfDataMotherTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataMotherTable, bool>>;
                // Mother rows come back with both child collections, daughter raw rows and SLA
                // intervals, loaded in the same query.
                var item = context.perfdatamothers.Include("perfdatadaughterraws")
                    .Include("perfdataslaintervals")
                    .Where(where).FirstOrDefault();
                if (item == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfDataMotherTable));
                return item as T;
            }

            if (typeof(T) == typeof(PerfAggrDataTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfAggrDataTable, bool>>;
                var item = context.perfaggrdatas.Include("perfaggrdataintervals")
                    .Where(where).FirstOrDefault();
                if (item == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfAggrDataTable));
                return item as T;
            }

            if (typeof(T) == typeof(PerfDataAdhocTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataAdhocTable, bool>>;
                var item = context.perfdataadhocs.Where(where).FirstOrDefault();
                if (item == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfDataAdhocTable));
                return item as T;
            }

            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Convenience overload that opens and disposes its own context. The returned entity is no
        /// longer tracked afterwards, so edits to it are not saved by later calls. A lock requested
        /// here is still saved before the context closes.
        /// </summary>
        public static T Get<T>(System.Linq.Expressions.Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            using (var context = GetDbContext())
            {
                return Get<T>(context, pr, requireLock);
            }
        }

        /// <summary>
        /// Releases a lock object in memory. It returns false when the lock is already free,
        /// meaning nothing needs saving. It returns true after marking the lock free when user,
        /// machine, domain and process id all match this process. A lock held by anyone else
        /// throws, reporting its current owner.
        /// </summary>
        private static bool FreeLock(STLock lck)
        {
            if (!lck.status.HasValue || lck.status.Value == LockStatus.LOCK_STATUS_FREE)
                return false;

            if (lck.user == Environment.UserName
                        && lck.machine == Environment.MachineName
                        && lck.domain == Environment.UserDomainName
                        && lck.process_id == Process.GetCurrentProcess().Id)
            {
                lck.status = LockStatus.LOCK_STATUS_FREE;
                return true;
            }

            throw new MyUserException("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
        }

        /// <summary>
        /// Finds the first entity matching pr in a fresh context, frees its lock, and saves only
        /// when FreeLock changed something. Only DataStoreTable and BookmarkTable carry locks.
        /// Other known types throw that they do not support one, and finding no match throws as
        /// well.
        /// </summary>
        public static void ReleaseLock<T>(System.Linq.Expressions.Expression<Func<T, bool>> pr) where T : class
        {
            using (var context = GetDbContext())
            {
                if (typeof(T) == typeof(DataStoreTable))
                {
                    var where = pr as System.Linq.Expressions.Expression<Func<DataStoreTable, bool>>;
                    // Child rows are not loaded, because only record_lock on the row itself is
                    // read and changed.
                    var item = context.datastores.Where(where).FirstOrDefault();
                    if (item == null)
                        throw new MyUserException("No object is found");
                    if (FreeLock(item.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                            return;
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("Failed to release object lock: DataStoreTable. Exception: {0}", ex.Message);
                        }
                    }
                    return;
                }

                if (typeof(T) == typeof(ConfigTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(ConfigTable));
                }

                if (typeof(T) == typeof(PerfViewLayoutTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfViewLayoutTable));
                }

                if (typeof(T) == typeof(BookmarkTable))
                {
                    var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                    var item = context.bookmarks.Where(where).FirstOrDefault();
                    if (item == null)
                        throw new MyUserException("No object is found");
                    if (FreeLock(item.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                            return;
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("Failed to release object lock: BookmarkTable. Exception: {0}", ex.Message);
                        }
                    }
                    return;
                }

                if (typeof(T) == typeof(PerfDataMotherTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfDataMotherTable));
                }

                if (typeof(T) == typeof(PerfAggrDataTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfAggrDataTable));
                }

                if (typeof(T) == typeof(PerfDataAdhocTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(PerfDataAdhocTable));
                }

                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }

        /// <summary>
        /// Returns every entity of type T that matches pr, or all of them when pr is null, as a
        /// materialised List cast to ICollection&lt;T&gt;. The same Include calls as in Get load
        /// the child collections. This overload covers only the base entity types; bookmark
        /// subtypes go through Query&lt;T, TBase&gt;.
        /// </summary>
        public static ICollection<T> Query<T>(AOF_DataContext context, System.Linq.Expressions.Expression<Func<T, bool>> pr = null) where T : class
        {
            if (typeof(T) == typeof(DataStoreTable))
            {
                if(pr == null)
                { 
                    // With no predicate the whole table is read, child rows included.
                    return context.datastores.Include("datastorecustomintervals").ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<DataStoreTable, bool>>;
                return context.datastores.Include("datastorecustomintervals").Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ConfigTable))
            {
                if (pr == null)
                {
                    return context.configs.ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<ConfigTable, bool>>;
                return context.configs.Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfViewLayoutTable))
            {
                if (pr == null)
                {
                    return context.perfviewlayouts.ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<PerfViewLayoutTable, bool>>;
                return context.perfviewlayouts.Where(where).ToList() as ICollection<T>;
            }


            if (typeof(T) == typeof(BookmarkTable))
            {
                if (pr == null)
                {
                    return context.bookmarks.ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                return context.bookmarks.Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfDataMotherTable))
            {
                if (pr == null)
                {
                    return context.perfdatamothers.Include("perfdatadaughterraws").Include("perfdataslaintervals").ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataMotherTable, bool>>;
                return context.perfdatamothers.Include("perfdatadaughterraws").Include("perfdataslaintervals").Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfAggrDataTable))
            {
                if (pr == null)
                {
                    return context.perfaggrdatas.Include("perfaggrdataintervals").ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<PerfAggrDataTable, bool>>;
                return context.perfaggrdatas.Include("perfaggrdataintervals").Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfDataAdhocTable))
            {
                if (pr == null)
                {
                    return context.perfdataadhocs.ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataAdhocTable, bool>>;
                return context.perfdataadhocs.Where(where).ToList() as ICollection<T>;
            }

            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Runs the query in its own short-lived context. ToList has already pulled the rows, so
        /// the collection stays usable after the context is disposed.
        /// </summary>
        public static ICollection<T> Query<T>(System.Linq.Expressions.Expression<Func<T, bool>> pr = null) where T : class
        {
            using (var context = GetDbContext())
            {
                return Query<T>(context, pr);
            }
        }

        /// <summary>
        /// Same as Query&lt;T&gt;, but the predicate is typed on TBase, so bookmark subtypes can be
        /// filtered with a predicate over BookmarkTable. For the other types TBase must equal T,
        /// because otherwise the as cast yields null and Where cannot use it.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(AOF_DataContext context, System.Linq.Expressions.Expression<Func<TBase, bool>> pr = null) where T : class
        {
            if (typeof(T) == typeof(DataStoreTable))
            {
                if (pr == null)
                {
                    return context.datastores.Include("datastorecustomintervals").ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<DataStoreTable, bool>>;
                return context.datastores.Include("datastorecustomintervals").Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ConfigTable))
            {
                if (pr == null)
                {
                    return context.configs.ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<ConfigTable, bool>>;
                return context.configs.Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfViewLayoutTable))
            {
                if (pr == null)
                {
                    return context.perfviewlayouts.ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<PerfViewLayoutTable, bool>>;
                return context.perfviewlayouts.Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(BookmarkTable))
            {
                if (pr == null)
                {
                    return context.bookmarks.ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                return context.bookmarks.Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(BookmarkPerfGraphTable))
            {
                if (pr == null)
                {
                    // OfType narrows the bookmark set to one subtype inside the database query.
                    return context.bookmarks.OfType<BookmarkPerfGraphTable>().ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                // Applying a BookmarkTable predicate turns the query back into one over
                // BookmarkTable, so ToList gives base-typed items. The second OfType narrows them
                // again, so the result is a subtype list that the as cast can turn into
                // ICollection<T> instead of null.
                return context.bookmarks.OfType<BookmarkPerfGraphTable>().Where(where).ToList().OfType<BookmarkPerfGraphTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(BookmarkSLATable))
            {
                if (pr == null)
                {
                    return context.bookmarks.OfType<BookmarkSLATable>().ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                return context.bookmarks.OfType<BookmarkSLATable>().Where(where).ToList().OfType<BookmarkSLATable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(BookmarkDashboardTable))
            {
                if (pr == null)
                {
                    return context.bookmarks.OfType<BookmarkDashboardTable>().ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                return context.bookmarks.OfType<BookmarkDashboardTable>().Where(where).ToList().OfType<BookmarkDashboardTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(BookmarkLogViewerTable))
            {
                if (pr == null)
                {
                    return context.bookmarks.OfType<BookmarkLogViewerTable>().ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                return context.bookmarks.OfType<BookmarkLogViewerTable>().Where(where).ToList().OfType<BookmarkLogViewerTable>().ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfDataMotherTable))
            {
                if (pr == null)
                {
                    return context.perfdatamothers.Include("perfdatadaughterraws").Include("perfdataslaintervals").ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataMotherTable, bool>>;
                return context.perfdatamothers.Include("perfdatadaughterraws").Include("perfdataslaintervals").Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfAggrDataTable))
            {
                if (pr == null)
                {
                    return context.perfaggrdatas.Include("perfaggrdataintervals").ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<PerfAggrDataTable, bool>>;
                return context.perfaggrdatas.Include("perfaggrdataintervals").Where(where).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfDataAdhocTable))
            {
                if (pr == null)
                {
                    return context.perfdataadhocs.ToList() as ICollection<T>;
                }

                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataAdhocTable, bool>>;
                return context.perfdataadhocs.Where(where).ToList() as ICollection<T>;
            }

            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        public static ICollection<T> Query<T, TBase>(System.Linq.Expressions.Expression<Func<TBase, bool>> pr = null) where T : class
        {
            using (var context = GetDbContext())
            {
                return Query<T, TBase>(context, pr);
            }
        }

        /// <summary>
        /// Inserts one entity and saves at once, returning the count SaveChanges reports. A fresh
        /// uuid replaces any uuid the caller set. Types with a record header also have it
        /// initialised for creation with the audit user, and the checksum is computed after the
        /// uuid and header are set. BookmarkTable itself has no branch; bookmarks are added as one
        /// of the four subtypes.
        /// </summary>
        public static int Add<T>(AOF_DataContext context, T data, DbAuditUser auditUser = null)
        {
            if (typeof(T) == typeof(DataStoreTable))
            {
                var tbl = data as DataStoreTable;
                tbl.uuid = Guid.NewGuid();
                tbl.record_header.Initialize(true, auditUser);
                tbl.record_header.md5_checksum = tbl.calculateCheckSum();
                context.datastores.Add(tbl);
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(ConfigTable))
            {
                var tbl = data as ConfigTable;
                tbl.uuid = Guid.NewGuid();
                tbl.record_header.Initialize(true, auditUser);
                tbl.record_header.md5_checksum = tbl.calculateCheckSum();
                context.configs.Add(tbl);
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(PerfViewLayoutTable))
            {
                var tbl = data as PerfViewLayoutTable;
                tbl.uuid = Guid.NewGuid();
                tbl.record_header.Initialize(true, auditUser);
                tbl.record_header.md5_checksum = tbl.calculateCheckSum();
                context.perfviewlayouts.Add(tbl);
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkPerfGraphTable))
            {
                var tbl = data as BookmarkPerfGraphTable;
                tbl.uuid = Guid.NewGuid();
                tbl.record_header.Initialize(true, auditUser);
                tbl.record_header.md5_checksum = tbl.calculateCheckSum();
                // Each bookmark subtype goes into the shared bookmarks set, and its runtime type
                // decides which kind is stored.
                context.bookmarks.Add(tbl);
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkSLATable))
            {
                var tbl = data as BookmarkSLATable;
                tbl.uuid = Guid.NewGuid();
                tbl.record_header.Initialize(true, auditUser);
                tbl.record_header.md5_checksum = tbl.calculateCheckSum();
                context.bookmarks.Add(tbl);
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkDashboardTable))
            {
                var tbl = data as BookmarkDashboardTable;
                tbl.uuid = Guid.NewGuid();
                tbl.record_header.Initialize(true, auditUser);
                tbl.record_header.md5_checksum = tbl.calculateCheckSum();
                context.bookmarks.Add(tbl);
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkLogViewerTable))
            {
                var tbl = data as BookmarkLogViewerTable;
                tbl.uuid = Guid.NewGuid();
                tbl.record_header.Initialize(true, auditUser);
                tbl.record_header.md5_checksum = tbl.calculateCheckSum();
                context.bookmarks.Add(tbl);
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(PerfDataMotherTable))
            {
                // Mother, aggregate and adhoc rows get only a new uuid here, with no header
                // initialisation or checksum.
                var tbl = data as PerfDataMotherTable;
                tbl.uuid = Guid.NewGuid();
                context.perfdatamothers.Add(tbl);
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(PerfAggrDataTable))
            {
                var tbl = data as PerfAggrDataTable;
                tbl.uuid = Guid.NewGuid();
                context.perfaggrdatas.Add(tbl);
                return context.SaveChanges();
            }


            if (typeof(T) == typeof(PerfDataAdhocTable))
            {
                var tbl = data as PerfDataAdhocTable;
                tbl.uuid = Guid.NewGuid();
                context.perfdataadhocs.Add(tbl);
                return context.SaveChanges();
            }

            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Opens a context carrying the audit user and also passes that user on to the header
        /// initialisation, so the context and the record see the same identity.
        /// </summary>
        public static int Add<T>(T data, DbAuditUser auditUser = null)
        {
            using (var context = GetDbContext(auditUser))
            {
                return Add<T>(context, data, auditUser);
            }
        }

        /// <summary>
        /// Callback that receives each matched entity while the context tracks it, so any change it
        /// makes is written by the SaveChanges that follows.
        /// </summary>
        public delegate void ProcessData<T>(AOF_DataContext context, T data) where T : class;
        /// <summary>
        /// Loads every entity of T that matches pr and runs func on each. Where the type has a
        /// header and checksum, it refreshes the header for an update and recomputes the checksum,
        /// then saves after every entity. The result sums the SaveChanges counts, which can exceed
        /// the number of entities when child rows change too. Since each entity is saved on its
        /// own, a failure part way leaves the earlier saves committed.
        /// </summary>
        public static int Update<T, TBase>(AOF_DataContext context, ProcessData<T> func, System.Linq.Expressions.Expression<Func<TBase, bool>> pr, DbAuditUser auditUser=null, bool bNoUpdateMTime=false)
            where T : class
            where TBase : class
        {
            int num = 0;

            if (typeof(T) == typeof(DataStoreTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<DataStoreTable, bool>>;
                // The list is materialised before the loop, so saving inside it does not
                // interleave with reading the query results.
                var col = context.datastores.Include("datastorecustomintervals")
                    .Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    // The header is updated after func runs and the checksum after that, so the
                    // checksum reflects the callback's edits. bNoUpdateMTime is passed through to
                    // Initialize.
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    item.record_header.md5_checksum = item.calculateCheckSum();
                    num += context.SaveChanges();
                }

                return num;
            }

            if (typeof(T) == typeof(ConfigTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<ConfigTable, bool>>;
                var col = context.configs.Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    item.record_header.md5_checksum = item.calculateCheckSum();
                    num += context.SaveChanges();
                }

                return num;
            }

            if (typeof(T) == typeof(PerfViewLayoutTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfViewLayoutTable, bool>>;
                var col = context.perfviewlayouts.Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    item.record_header.md5_checksum = item.calculateCheckSum();
                    num += context.SaveChanges();
                }

                return num;
            }

            if (typeof(T) == typeof(BookmarkTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var col = context.bookmarks.Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);

                    // A BookmarkTable query yields items of their concrete subtypes, so the
                    // checksum comes from whichever of the four kinds the item is. An item of none
                    // of those kinds keeps its previous checksum.
                    var bm_item = item as BookmarkPerfGraphTable;
                    var bds_item = item as BookmarkSLATable;
                    var bdb_item = item as BookmarkDashboardTable;
                    var bl_item = item as BookmarkLogViewerTable;

                    if (bm_item != null)
                        item.record_header.md5_checksum = bm_item.calculateCheckSum();
                    else if (bds_item != null)
                        item.record_header.md5_checksum = bds_item.calculateCheckSum();
                    else if (bdb_item != null)
                        item.record_header.md5_checksum = bdb_item.calculateCheckSum();
                    else if (bl_item != null)
                        item.record_header.md5_checksum = bl_item.calculateCheckSum();

                    num += context.SaveChanges();
                }

                return num;
            }

            if (typeof(T) == typeof(BookmarkPerfGraphTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                // The BookmarkTable predicate makes col a list of BookmarkTable, which is why the
                // item is cast back to the subtype for both func and the checksum.
                var col = context.bookmarks.OfType<BookmarkPerfGraphTable>().Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);

                    item.record_header.md5_checksum = (item as BookmarkPerfGraphTable).calculateCheckSum();

                    num += context.SaveChanges();
                }

                return num;
            }

            if (typeof(T) == typeof(BookmarkSLATable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var col = context.bookmarks.OfType<BookmarkSLATable>().Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);

                    item.record_header.md5_checksum = (item as BookmarkSLATable).calculateCheckSum();

                    num += context.SaveChanges();
                }

                return num;
            }

            if (typeof(T) == typeof(BookmarkDashboardTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var col = context.bookmarks.OfType<BookmarkDashboardTable>().Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);

                    item.record_header.md5_checksum = (item as BookmarkDashboardTable).calculateCheckSum();

                    num += context.SaveChanges();
                }

                return num;
            }

            if (typeof(T) == typeof(BookmarkLogViewerTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var col = context.bookmarks.OfType<BookmarkLogViewerTable>().Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);

                    item.record_header.md5_checksum = (item as BookmarkLogViewerTable).calculateCheckSum();

                    num += context.SaveChanges();
                }

                return num;
            }

            if (typeof(T) == typeof(PerfDataMotherTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataMotherTable, bool>>;
                // Performance rows get no header or checksum refresh; only the changes func makes
                // are saved.
                var col = context.perfdatamothers.Include("perfdatadaughterraws")
                    .Include("perfdataslaintervals")
                    .Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    num += context.SaveChanges();
                }
                return num;
            }

            if (typeof(T) == typeof(PerfAggrDataTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfAggrDataTable, bool>>;
                var col = context.perfaggrdatas.Include("perfaggrdataintervals")
                    .Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    num += context.SaveChanges();
                }
                return num;
            }

            if (typeof(T) == typeof(PerfDataAdhocTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataAdhocTable, bool>>;
                var col = context.perfdataadhocs.Where(where).ToList();
                foreach (var item in col)
                {
                    func(context, item as T);
                    num += context.SaveChanges();
                }
                return num;
            }

            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Wraps the update in its own context created with the audit user. All the per-entity
        /// saves run on that one context before it is disposed.
        /// </summary>
        public static int Update<T, TBase>(ProcessData<T> func, System.Linq.Expressions.Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            using (var context = GetDbContext(auditUser))
            {
                return Update<T,TBase>(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }

        /// <summary>
        /// Shorthand where the predicate is typed on T itself. For bookmark subtypes use
        /// Update&lt;T, BookmarkTable&gt; instead, because with TBase set to a subtype the branch's
        /// cast to a BookmarkTable predicate yields null.
        /// </summary>
        public static int Update<T>(AOF_DataContext context, ProcessData<T> func, System.Linq.Expressions.Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
        {
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Context-owning form of the same shorthand.
        /// </summary>
        public static int Update<T>(ProcessData<T> func, System.Linq.Expressions.Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
        {
            return Update<T,T>(func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Marks every entity of T that matches pr as deleted and commits them all with one
        /// SaveChanges, returning its count; no match gives 0. Unlike Update, the deletions go in a
        /// single save, so they succeed or fail together. Rows are loaded without their child
        /// collections.
        /// </summary>
        public static int Delete<T, TBase>(AOF_DataContext context, System.Linq.Expressions.Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null)
            where T : class
            where TBase : class
        {
            if (typeof(T) == typeof(DataStoreTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<DataStoreTable, bool>>;
                var col = context.datastores.Where(where).ToList();
                foreach (var item in col)
                {
                    // Setting the entry state marks the loaded entity for deletion; nothing
                    // reaches the database until the SaveChanges below.
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(ConfigTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<ConfigTable, bool>>;
                var col = context.configs.Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(PerfViewLayoutTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfViewLayoutTable, bool>>;
                var col = context.perfviewlayouts.Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var col = context.bookmarks.Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkPerfGraphTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                // Bookmark subtypes are narrowed with OfType and filtered with a BookmarkTable
                // predicate, as in Query<T, TBase>.
                var col = context.bookmarks.OfType<BookmarkPerfGraphTable>().Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkSLATable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var col = context.bookmarks.OfType<BookmarkSLATable>().Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkDashboardTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var col = context.bookmarks.OfType<BookmarkDashboardTable>().Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(BookmarkLogViewerTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var col = context.bookmarks.OfType<BookmarkLogViewerTable>().Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            if (typeof(T) == typeof(PerfDataMotherTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfDataMotherTable, bool>>;
                var col = context.perfdatamothers.Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(PerfAggrDataTable))
            {
                var where = pr as System.Linq.Expressions.Expression<Func<PerfAggrDataTable, bool>>;
                var col = context.perfaggrdatas.Where(where).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }

            if (typeof(T) == typeof(PerfDataAdhocTable))
            {
                System.Linq.Expressions.Expression<Func<PerfDataAdhocTable, bool>> count_pr = pr as System.Linq.Expressions.Expression<Func<PerfDataAdhocTable, bool>>;

                var col = context.perfdataadhocs.Where(count_pr).ToList();
                foreach (var item in col)
                {
                    context.Entry(item).State = EntityState.Deleted;
                }

                return context.SaveChanges();
            }

            // Unknown types throw before any entity is loaded or marked.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Runs the delete in its own context created with the audit user.
        /// </summary>
        public static int Delete<T, TBase>(System.Linq.Expressions.Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null)
            where T : class
            where TBase : class
        {
            using (var context = GetDbContext(auditUser))
            {
                return Delete<T, TBase>(context, pr, auditUser);
            }
        }
        /// <summary>
        /// Shorthand for a predicate typed on T. Bookmark subtypes need Delete&lt;T,
        /// BookmarkTable&gt; for the same cast reason as Update.
        /// </summary>
        public static int Delete<T>(AOF_DataContext context, System.Linq.Expressions.Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(context, pr, auditUser);
        }

        /// <summary>
        /// Context-owning form of that shorthand.
        /// </summary>
        public static int Delete<T>(System.Linq.Expressions.Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(pr, auditUser);
        }

        #endregion Main CRUD
    }
}
