/*
 * A static data-access layer over three interchangeable backends (SQL Server, SQL Server Compact
 * and SQLite) for two record types, CalendarTable and HolidayTable. Initialize picks a
 * backend-specific COPIA_Interface and stores the backend type, connection string and tuning
 * values in GlobalVariables. Every later call reads those globals to build a fresh coder or data
 * context, so Initialize has to succeed first. The CRUD methods branch on typeof(T) to reach the
 * calendars or holidays set, cast the caller's expression to that entity type, and throw
 * MyUserException for any other type. Each operation has an overload that takes a caller-owned
 * context and one that opens and disposes its own through GetDbContext. Record locks kept in each
 * entity's record_lock are taken by Get with requireLock and cleared by ReleaseLock, and a lock
 * older than g_lock_stale_minutes can be taken over.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using DrareVel;
using CAL_DATA;
using CAL_DATA.Models;
using Newtonsoft.Json;

namespace CAL_DAL
{
    using SCE = CAL_DB_SCE;
    using MSSQL = CAL_DB_MSSQL;
    using SQLITE = CAL_DB_SQLITE;
    using log4net;
    using RalriTor;
    using RalriTor.SCE;
    using RalriTor.MSSQL;
    using RalriTor.SQLITE;
    using GarroLia;
    using RalriTor.Helper;

    /// <summary>
    /// The class holds no state of its own; everything lives in GlobalVariables, so a second
    /// Initialize call switches the backend and connection string for every caller in the process.
    /// </summary>
    public static class CAL_COPIA
    {
        /// <summary>
        /// MethodBase.GetCurrentMethod() inside this static initializer resolves to the type
        /// initializer, so DeclaringType names the logger after CAL_COPIA.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Database Backend definitions

        /// <summary>
        /// Builds the JSON that Initialize expects for SQL Server. sqlmi is free text mapped onto
        /// SQLMILogonOption, and the output leaves out null properties such as an unset
        /// log_sql_to_console.
        /// </summary>
        public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool? log_sql_to_console = null)
        {
            var sqlServerInitJson = new SQLServerInitJson
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                TrustServerCertificate = trust_server_certificate,
                Encrypt = encrypt,
                log_sql_to_console = log_sql_to_console
            };

            // A null or empty sqlmi skips the mapping, so the property keeps whatever
            // SQLServerInitJson gives it by default.
            if (!string.IsNullOrEmpty(sqlmi))
            {
                // ToUpper makes the match case-insensitive, so "adpass", "AdPass" and "ADPASS" all
                // select ADPASS.
                if (sqlmi.ToUpper() == "ADPASS")
                {
                    sqlServerInitJson.sqlmi = SQLMILogonOption.ADPASS;
                }
                else if (sqlmi.ToUpper() == "ADINTEGRATE")
                {
                    sqlServerInitJson.sqlmi = SQLMILogonOption.ADINTEGRATE;
                }
                else
                {
                    // Any other non-empty text, for example "sql", falls back to SQLSERVER instead
                    // of being rejected.
                    sqlServerInitJson.sqlmi = SQLMILogonOption.SQLSERVER;
                }
            }

            // With NullValueHandling.Ignore, a null value such as log_sql_to_console = null drops
            // its key from the JSON instead of writing "null", so the reader can tell "not set"
            // apart from false.
            return JsonConvert.SerializeObject(sqlServerInitJson, Formatting.Indented,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }

        /// <summary>
        /// Create SQL Server Compact Initialization JSON
        /// </summary>
        /// <param name="path">Full path to a SCE file with .sdf extension</param>
        /// <returns></returns>
        public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
        {
            // The file path goes into the database property; no check is made here that the file
            // exists or has a .sdf extension.
            var sqlServerCompactInitJson = new SQLServerCompactInitJson
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };

            // Same serializer settings as the other builders, so an unset log_sql_to_console is
            // left out of the JSON.
            return JsonConvert.SerializeObject(sqlServerCompactInitJson, Formatting.Indented,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }

        /// <summary>
        /// Create SQLite Initialization JSON
        /// </summary>
        /// <param name="path">Full path to SQLite database</param>
        /// <returns></returns>
        public static string GetSqliteJson(string path, bool? log_sql_to_console = null)
        {
            // The SQLite path is stored in the database property, just as for SQL Server Compact.
            var sqliteInitJson = new SQLiteInitJson
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };
            // Indented output with null properties left out, matching the other two builders.
            return JsonConvert.SerializeObject(sqliteInitJson, Formatting.Indented,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }

        /// <summary>
        /// Get batch update size
        /// </summary>
        public static int GetBatchUpdateSize()
        {
            // Zero or negative counts as unset, so g_batch_update_size = 0 or -5 gives 30, while
            // 50 gives 50.
            if (GlobalVariables.g_batch_update_size <= 0) return 30;
            return GlobalVariables.g_batch_update_size;
        }

        /// <summary>
        /// Get connection string
        /// </summary>
        public static string GetConnectionString()
        {
            // Returns the string as Initialize left it, including any connectionStringExtra it
            // appended.
            return GlobalVariables.g_connection_string;
        }

        /// <summary>
        /// Get database type
        /// </summary>
        public static int GetDBType()
        {
            // The backend enum is returned as its underlying integer value.
            return (int)GlobalVariables.g_db_type;
        }

        /// <summary>
        /// Initialize database backend
        /// </summary>
        /// <param name="type">Database backend type</param>
        /// <param name="Json">JSON connection string</param>
        /// <param name="connectionStringExtra">Extra connection string parameters</param>
        /// <param name="updateProgressMessage">Message update callback (optional)</param>
        /// <returns></returns>
        public static bool Initialize(CAL_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
        {
            // Failures surface in two ways: an unknown type or a false result from the coder gives
            // false, and any exception is logged as fatal and also gives false.
            try
            {
                // The callback is stored globally before a coder is built, so the coders that
                // CheckObjectDB and ClearObjectDB create later receive the same callback.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;

                COPIA_Interface coder;

                switch (type)
                {
                    case CAL_DBType.SQLServer:
                        coder = new MSSQL.CAL_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    case CAL_DBType.SQLServerCompact:
                        coder = new SCE.CAL_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    case CAL_DBType.SQLite:
                        coder = new SQLITE.CAL_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    // An unsupported type returns before g_db_type is touched, so the previously
                    // configured backend stays active.
                    default:
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                }

                // The backend type is recorded before the coder parses the JSON, so it changes
                // even when coder.Initialize then returns false.
                GlobalVariables.g_db_type = type;

                // The coder parses the JSON, writes the connection string straight into the global
                // through the out parameter, and may return optional extra settings.
                var success = coder.Initialize(Json, out GlobalVariables.g_connection_string, out var extra);
                // Extra parameters are appended only on success: "Data Source=a.db" plus
                // "Pooling=False" becomes "Data Source=a.db;Pooling=False", and the separator is
                // not doubled when the string already ends in ';'.
                if (success && !string.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";")) GlobalVariables.g_connection_string += ";";

                    GlobalVariables.g_connection_string += connectionStringExtra;
                }

                // Extra settings are applied whether or not the coder succeeded. Only values that
                // are present overwrite the globals; absent ones keep their earlier values.
                if (extra != null)
                {
                    if (extra.lock_stale_minutes.HasValue)
                    {
                        GlobalVariables.g_lock_stale_minutes = extra.lock_stale_minutes.Value;
                    }

                    if (extra.batch_update_size.HasValue)
                    {
                        GlobalVariables.g_batch_update_size = extra.batch_update_size.Value;
                    }

                    if (extra.log_sql_to_console.HasValue)
                    {
                        GlobalVariables.g_sql_log = extra.log_sql_to_console.Value;
                    }
                }

                return success;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; any globals already assigned before it
                // was thrown stay as they are.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Test SQL backend
        /// </summary>
        /// <returns></returns>
        public static bool TestSqlBackend(out string connectionString)
        {
            // The out value is set first so the caller can report which connection string was
            // tried, even on failure.
            connectionString = GlobalVariables.g_connection_string;
            try
            {
                // Opening and closing the raw connection only proves it is reachable. Any
                // exception, including GetDbContext throwing because no backend is set, is
                // swallowed and gives false.
                using (CAL_DataContext context = GetDbContext())
                {
                    context.Database.Connection.Open();
                    context.Database.Connection.Close();

                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Check database object type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool CheckObjectDB<T>(bool bNoChildTable = false)
        {
            // A new backend coder is built from the globals on each call. Unlike ClearObjectDB, an
            // uninitialized backend here is logged and returns false instead of throwing.
            COPIA_Interface coder;
            switch (GlobalVariables.g_db_type)
            {
                case CAL_DBType.SQLServer:
                    coder = new MSSQL.CAL_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case CAL_DBType.SQLServerCompact:
                    coder = new SCE.CAL_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case CAL_DBType.SQLite:
                    coder = new SQLITE.CAL_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                default:
                    log.Error("DAL library has not been initialized yet");
                    return false;
            }

            // Each entity type maps to one fixed table name, and the coder checks that table on
            // the stored connection.
            if (typeof(T) == typeof(CalendarTable))
            {
                return coder.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CALENDAR");
            }
            if (typeof(T) == typeof(HolidayTable))
            {
                return coder.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_HOLIDAY");
            }
            // An unsupported T throws instead of returning false; CheckDatabase catches and logs
            // it.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Check database tables
        /// </summary>
        /// <returns></returns>
        public static bool CheckDatabase()
        {
            // The tables are checked in order, calendars first, and the method stops at the first
            // failure so the log names the table that failed.
            try
            {
                if (!CheckObjectDB<CalendarTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(CalendarTable));
                    return false;
                }
                if (!CheckObjectDB<HolidayTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(HolidayTable));
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // Reached only after an exception, so a thrown check reads the same as a failed one to
            // the caller.
            return false;
        }


        /// <summary>
        /// Clear object database
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void ClearObjectDB<T>()
        {
            // Built the same way as in CheckObjectDB, but an uninitialized backend throws, since
            // there is no result to report.
            COPIA_Interface coder;
            switch (GlobalVariables.g_db_type)
            {
                case CAL_DBType.SQLServer:
                    coder = new MSSQL.CAL_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case CAL_DBType.SQLServerCompact:
                    coder = new SCE.CAL_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case CAL_DBType.SQLite:
                    coder = new SQLITE.CAL_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }

            if (typeof(T) == typeof(CalendarTable))
            {
                // The whole table is cleared through the backend coder; the method returns right
                // after so control never reaches the type error below.
                coder.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CALENDAR", true);

                return;
            }
            if (typeof(T) == typeof(HolidayTable))
            {
                coder.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_HOLIDAY", true);

                return;
            }
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }


        /// <summary>
        /// Get Sql Server UTC Date/Time
        /// </summary>
        /// <param name="SqlUtc">SQL Server UTC Date/Time</param>
        /// <returns></returns>
        public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            // The local UTC clock is assigned first, so the out value is usable even when the
            // method returns false.
            SqlUtc = DateTime.UtcNow;
            try
            {
                // Only SQL Server is asked for its clock; other backends return true with the
                // local clock value set above.
                if (GlobalVariables.g_db_type == CAL_DBType.SQLServer)
                {
                    using (var context = new MSSQL.CAL_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                    {

                        // The first row returned ends the method; if the query yields no rows,
                        // control falls through to return false while keeping the local time.
                        foreach (DateTime date in context.Database.SqlQuery<DateTime>("select GETUTCDATE();"))
                        {
                            SqlUtc = date;
                            return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // A failed query is logged and gives false, and SqlUtc still holds the local UTC
                // time.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Get current database context
        /// </summary>
        /// <returns></returns>
        public static CAL_DataContext GetDbContext(DbAuditUser auditUser = null)
        {
            // Returns a new context on every call, and the caller owns it and must dispose it;
            // every overload below without a context argument wraps this call in a using block.
            CAL_DataContext context;

            switch (GlobalVariables.g_db_type)
            {
                case CAL_DBType.SQLServer:
                    context = new MSSQL.CAL_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case CAL_DBType.SQLServerCompact:
                    context = new SCE.CAL_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case CAL_DBType.SQLite:
                    context = new SQLITE.CAL_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }

            // The audit user is attached to the context itself, so it applies to everything saved
            // through this context.
            context.auditUser = auditUser;

            return context;
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// The checks run in order: no status or free gives GOT_LOCK; the same user, machine,
        /// domain and process id gives GOT_LOCK again; no timestamp gives GOT_LOCK; older than
        /// g_lock_stale_minutes gives STOLE_LOCK; anything else gives LOCK_NOT_AVAILABLE. Thread id
        /// is not compared, so any thread of the owning process counts as the owner.
        /// </summary>
        private static LockOperationStatus RequireLockHelper(STLock lck)
        {
            if (lck.status is null or LockStatus.LOCK_STATUS_FREE) return LockOperationStatus.GOT_LOCK;

            if ((lck.user == Environment.UserName) &&
                (lck.machine == Environment.MachineName) &&
                (lck.domain == Environment.UserDomainName) &&
                (lck.process_id == Process.GetCurrentProcess().Id))
            {
                // Process already owns this object
                return LockOperationStatus.GOT_LOCK;
            }

            // With no timestamp the age cannot be measured, so the lock counts as takeable; this
            // also keeps the cast below from seeing null.
            if (lck.lock_time_utc == null) return LockOperationStatus.GOT_LOCK;
            var lockElapsedTime = DateTime.UtcNow - (DateTime)lck.lock_time_utc;
            // With g_lock_stale_minutes = 30, a lock taken 45 minutes ago by another process gives
            // STOLE_LOCK, one taken 10 minutes ago gives LOCK_NOT_AVAILABLE, and exactly 30.0
            // minutes is still not stale.
            if (lockElapsedTime.TotalMinutes > GlobalVariables.g_lock_stale_minutes)
                return LockOperationStatus.STOLE_LOCK;

            // object has been locked by another process
            return LockOperationStatus.LOCK_NOT_AVAILABLE;
        }

        /// <summary>
        /// Turns the helper's verdict into action: it throws when the lock is held elsewhere,
        /// otherwise it stamps this process as owner. The change is made only on the in-memory
        /// entity, and the caller must call SaveChanges to store it, as Get does.
        /// </summary>
        private static LockOperationStatus RequireLock(STLock lck)
        {
            var status = RequireLockHelper(lck);
            if (status == LockOperationStatus.LOCK_NOT_AVAILABLE)
            {
                // Casting lock_time_utc cannot fail here, because the helper only returns
                // LOCK_NOT_AVAILABLE after checking that the timestamp is not null.
                throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})",
                    lck.domain, lck.user, lck.machine, ((DateTime)lck.lock_time_utc).ToString("dd MMM yyyy HH:mm:ss"));
            }

            if (status == LockOperationStatus.STOLE_LOCK)
            {
                // The warning is written before the fields below are overwritten, so the log still
                // records the previous owner's identity and lock time.
                log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})",
                    lck.domain, lck.user, lck.machine, ((DateTime)lck.lock_time_utc).ToString("dd MMM yyyy HH:mm:ss"));
            }

            // The owner fields are rewritten even when this process already held the lock, so
            // lock_time_utc is refreshed and the stale timer starts again.
            lck.status = LockStatus.LOCK_STATUS_HELD;
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            lck.user = Environment.UserName;
            lck.machine = Environment.MachineName;
            lck.domain = Environment.UserDomainName;
            lck.module = Path.GetFileName(Assembly.GetEntryAssembly()?.Location ?? AppDomain.CurrentDomain.FriendlyName); // no entry assembly in a plug-in AppDomain
            lck.process_id = Process.GetCurrentProcess().Id;
            lck.thread_id = Thread.CurrentThread.ManagedThreadId;
            lck.lock_time_utc = DateTime.UtcNow;

            // The status goes back to the caller, but Get ignores it; a stolen lock shows up only
            // in the warning log.
            return status;
        }
        #endregion

        #region Public CRUD

        /// <summary>
        /// Returns the first record matching pr, or null when none match, in which case no lock is
        /// tried. With requireLock the lock is stamped and saved in this context, and that
        /// SaveChanges also writes any other pending changes the caller has made in the same
        /// context.
        /// </summary>
        public static T Get<T>(CAL_DataContext context, Expression<Func<T, bool>> pr, bool requireLock = false)
            where T : class
        {
            if (typeof(T) == typeof(CalendarTable))
            {
                // The as-cast succeeds because T has just been checked to be CalendarTable, so the
                // expression already has exactly this type.
                Expression<Func<CalendarTable, bool>> expr = pr as Expression<Func<CalendarTable, bool>>;
                CalendarTable temp = context.calendars.Where(expr).FirstOrDefault();

                if (temp == null) return null;

                if (requireLock)
                {
                    // A lock held by another process throws here, before anything is saved.
                    RequireLock(temp.record_lock);

                    try
                    {
                        // Save failures, such as a concurrent change to the row, are wrapped in
                        // MyUserException carrying only the original message.
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }

                return temp as T;
            }
            if (typeof(T) == typeof(HolidayTable))
            {
                Expression<Func<HolidayTable, bool>> expr = pr as Expression<Func<HolidayTable, bool>>;
                // The holiday branch follows the same lock-and-save steps as the calendar branch
                // above.
                HolidayTable temp = context.holidays.Where(expr).FirstOrDefault();

                if (temp == null) return null;

                if (requireLock)
                {
                    RequireLock(temp.record_lock);

                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }

                return temp as T;
            }
            // Reached only for a T that is neither entity type.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// The context is disposed when this returns, so any lock requested here has already been
        /// saved by then.
        /// </summary>
        public static T Get<T>(Expression<Func<T, bool>> pr, bool requireLock = false)
            where T : class
        {
            using (CAL_DataContext context = GetDbContext())
            {
                return Get(context, pr, requireLock);
            }
        }

        /// <summary>
        /// Returns false when the lock is already free (nothing to save), and true after marking it
        /// free when this user, machine, domain and process own it. If anyone else owns it, it
        /// throws, because another process has taken the lock over. Only status changes; the other
        /// owner fields are kept.
        /// </summary>
        private static bool FreeLock(STLock lck)
        {
            if (lck.status is null or LockStatus.LOCK_STATUS_FREE)
                return false;

            if ((lck.user == Environment.UserName) &&
                (lck.machine == Environment.MachineName) &&
                (lck.domain == Environment.UserDomainName) &&
                (lck.process_id == Process.GetCurrentProcess().Id))
            {
                // Process already owns this object
                lck.status = LockStatus.LOCK_STATUS_FREE;
                return true;
            }

            // object has been locked by another process
            throw new MyUserException("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})",
                    lck.domain, lck.user, lck.machine, ((DateTime)lck.lock_time_utc).ToString("dd MMM yyyy HH:mm:ss"));
        }

        /// <summary>
        /// Opens its own context, finds the first matching record, and saves only when FreeLock
        /// actually changed the lock; a missing record throws.
        /// </summary>
        public static void ReleaseLock<T>(Expression<Func<T, bool>> pr)
            where T : class
        {
            using (CAL_DataContext context = GetDbContext())
            {
                if (typeof(T) == typeof(CalendarTable))
                {
                    Expression<Func<CalendarTable, bool>> expr = pr as Expression<Func<CalendarTable, bool>>;
                    CalendarTable temp = context.calendars.Where(expr).FirstOrDefault();

                    if (temp == null)
                    {
                        // Releasing the lock of a record that does not exist counts as an error,
                        // unlike Get, which returns null.
                        throw new MyUserException("No object is found");
                    }

                    // An already-free lock returns false, so releasing twice is harmless and skips
                    // the save.
                    if (FreeLock(temp.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            // The message names the entity type so the caller can tell which
                            // release failed.
                            throw new MyUserException("Failed to release object lock: CalendarTable. Exception: {0}", ex.Message);
                        }
                    }
                    return;
                }
                if (typeof(T) == typeof(HolidayTable))
                {
                    Expression<Func<HolidayTable, bool>> expr = pr as Expression<Func<HolidayTable, bool>>;
                    // The holiday branch repeats the calendar branch step for step, with its own
                    // error text.
                    HolidayTable temp = context.holidays.Where(expr).FirstOrDefault();

                    if (temp == null)
                    {
                        throw new MyUserException("No object is found");
                    }

                    if (FreeLock(temp.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("Failed to release object lock: HolidayTable. Exception: {0}", ex.Message);
                        }
                    }
                    return;
                }
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }

        /// <summary>
        /// Query database
        /// </summary>
        /// <typeparam name="T">Underlying data type</typeparam>
        /// <param name="context"></param>
        /// <param name="pr">Query expression</param>
        /// <returns></returns>
        public static ICollection<T> Query<T>(CAL_DataContext context, Expression<Func<T, bool>> pr = null)
            where T : class
        {
            // A null pr returns the whole table. Results are materialized with ToList, and the
            // List of the entity type is the ICollection<T> the caller asked for, because T has
            // just been matched.
            if (typeof(T) == typeof(CalendarTable))
            {
                if (pr == null) return context.calendars.ToList() as ICollection<T>;

                // The cast matches only because T has just been checked to be CalendarTable.
                Expression<Func<CalendarTable, bool>> expr = pr as Expression<Func<CalendarTable, bool>>;
                return context.calendars.Where(expr).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(HolidayTable))
            {
                if (pr == null) return context.holidays.ToList() as ICollection<T>;

                Expression<Func<HolidayTable, bool>> expr = pr as Expression<Func<HolidayTable, bool>>;
                return context.holidays.Where(expr).ToList() as ICollection<T>;
            }
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Query database
        /// </summary>
        /// <typeparam name="T">Underlying data type</typeparam>
        /// <param name="pr">Query expression</param>
        /// <returns></returns>
        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null)
            where T : class
        {
            // ToList runs inside the callee, so the rows are fully loaded before this context is
            // disposed.
            using (CAL_DataContext context = GetDbContext())
            {
                return Query(context, pr);
            }
        }

        /// <summary>
        /// Query database for derived object
        /// </summary>
        /// <typeparam name="T">Derived object type</typeparam>
        /// <typeparam name="TBase">Base object type</typeparam>
        /// <param name="context">Database context</param>
        /// <param name="pr">Query parameters</param>
        /// <returns></returns>
        public static ICollection<T> Query<T, TBase>(CAL_DataContext context, Expression<Func<TBase, bool>> pr = null)
            where T : class
        {
            // Filtering runs on the entity set itself, so pr has to be written against that entity
            // type; the as-cast matches only that exact expression type.
            if (typeof(T) == typeof(CalendarTable))
            {
                if (pr == null) return context.calendars.ToList() as ICollection<T>;

                Expression<Func<CalendarTable, bool>> expr = pr as Expression<Func<CalendarTable, bool>>;
                return context.calendars.Where(expr).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(HolidayTable))
            {
                if (pr == null) return context.holidays.ToList() as ICollection<T>;

                Expression<Func<HolidayTable, bool>> expr = pr as Expression<Func<HolidayTable, bool>>;
                return context.holidays.Where(expr).ToList() as ICollection<T>;
            }
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Opens and disposes its own context; the list is fully loaded before disposal.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null)
            where T : class
        {
            using (CAL_DataContext context = GetDbContext())
            {
                return Query<T, TBase>(context, pr);
            }
        }


        /// <summary>
        /// Callback used by Update: it receives the context and an entity that the context is
        /// tracking, so edits made to the entity are saved by Update's SaveChanges.
        /// </summary>
        public delegate void ProcessData<T>(CAL_DataContext context, T data)
            where T : class;

        /// <summary>
        /// Add New Data object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="context"></param>
        /// <param name="data"></param>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        public static int Add<T>(CAL_DataContext context, T data, DbAuditUser auditUser = null)
        {
            // A new uuid is always assigned, replacing any value the caller set. The header is
            // initialized as a new record before the checksum is computed, so calculateCheckSum
            // sees the final uuid and header. The return value is SaveChanges' count of entries
            // written.
            if (typeof(T) == typeof(CalendarTable))
            {
                CalendarTable calendar = data as CalendarTable;
                calendar.uuid = Guid.NewGuid();
                calendar.record_header.Initialize(true, auditUser);
                calendar.record_header.md5_checksum = calendar.calculateCheckSum();

                // The holiday branch below applies the same uuid, header and checksum steps.
                context.calendars.Add(calendar);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(HolidayTable))
            {
                HolidayTable holiday = data as HolidayTable;
                holiday.uuid = Guid.NewGuid();
                holiday.record_header.Initialize(true, auditUser);
                holiday.record_header.md5_checksum = holiday.calculateCheckSum();

                context.holidays.Add(holiday);
                return context.SaveChanges();
            }
            // Reached only for a T that is neither entity type.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Add new data object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        public static int Add<T>(T data, DbAuditUser auditUser = null)
        {
            // The audit user goes both to the context and to the header initialization inside Add.
            using (CAL_DataContext context = GetDbContext(auditUser))
            {
                return Add(context, data, auditUser);
            }
        }

        /// <summary>
        /// Update derived object
        /// </summary>
        /// <typeparam name="T">Derived object type</typeparam>
        /// <typeparam name="TBase">Base object type</typeparam>
        /// <param name="context">Object database context</param>
        /// <param name="func">Data processing functor</param>
        /// <param name="pr">Query expression</param>
        /// <param name="auditUser"></param>
        /// <param name="bNoUpdateMTime"></param>
        /// <returns></returns>
        public static int Update<T, TBase>(CAL_DataContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            // Loads every match, then for each one runs func, re-initializes the header as an
            // update (bNoUpdateMTime is passed through), recomputes the checksum and saves. Each
            // item is saved on its own, so if item 3 of 5 fails, items 1 and 2 are already stored.
            // With three matches and one changed entity each, the result is 3; with no matches,
            // func is never called and 0 is returned.
            int count = 0;
            if (typeof(T) == typeof(CalendarTable))
            {
                Expression<Func<CalendarTable, bool>> expr = pr as Expression<Func<CalendarTable, bool>>;
                List<CalendarTable> list = context.calendars.Where(expr).ToList();
                foreach (var item in list)
                {
                    // The item as T cast cannot yield null, because T is CalendarTable on this
                    // branch.
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // The checksum is recomputed after both the callback and the header update, so
                    // it reflects the final values.
                    item.record_header.md5_checksum = item.calculateCheckSum();

                    // Each save also writes anything else func changed through the context, so the
                    // count can be higher than the number of matches.
                    count += context.SaveChanges();
                }
                return count;
            }
            if (typeof(T) == typeof(HolidayTable))
            {
                Expression<Func<HolidayTable, bool>> expr = pr as Expression<Func<HolidayTable, bool>>;
                List<HolidayTable> list = context.holidays.Where(expr).ToList();
                foreach (var item in list)
                {
                    func(context, item as T);
                    item.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    item.record_header.md5_checksum = item.calculateCheckSum();

                    // The holiday branch saves per item in the same way and adds up the counts.
                    count += context.SaveChanges();
                }
                return count;
            }
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Update derived object
        /// </summary>
        /// <typeparam name="T">Derived object type</typeparam>
        /// <typeparam name="TBase">Base object type</typeparam>
        /// <param name="func">Data processing functor</param>
        /// <param name="pr">Query expression</param>
        /// <param name="auditUser"></param>
        /// <param name="bNoUpdateMTime"></param>
        /// <returns></returns>
        public static int Update<T, TBase>(ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            // One context serves the whole update loop and is disposed only after every item has
            // been saved.
            using (CAL_DataContext context = GetDbContext(auditUser))
            {
                return Update<T, TBase>(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }

        /// <summary>
        /// Update data object
        /// </summary>
        /// <typeparam name="T">Data object type</typeparam>
        /// <param name="context">Database context</param>
        /// <param name="func">Data processing functor</param>
        /// <param name="pr">Query expression</param>
        /// <param name="auditUser"></param>
        /// <param name="bNoUpdateMTime"></param>
        /// <returns></returns>
        public static int Update<T>(CAL_DataContext context, ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
        {
            // T serves as its own base type, so pr is already written against the entity.
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Update data object
        /// </summary>
        /// <typeparam name="T">Data object type</typeparam>
        /// <param name="func">Data processing functor</param>
        /// <param name="pr">Query expression</param>
        /// <param name="auditUser"></param>
        /// <param name="bNoUpdateMTime"></param>
        /// <returns></returns>
        public static int Update<T>(ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
        {
            // Goes to the overload that opens its own context, using T as its own base.
            return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
        }
        /// <summary>
        /// Delete derived object
        /// </summary>
        /// <typeparam name="T">Derived object type</typeparam>
        /// <typeparam name="TBase">Base object type</typeparam>
        /// <param name="context">Object database context</param>
        /// <param name="pr">Query expression</param>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        public static int Delete<T, TBase>(CAL_DataContext context, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null)
            where T : class
            where TBase : class
        {
            // Every match is marked Deleted first, and then a single SaveChanges removes them all
            // together; no matches gives 0.
            if (typeof(T) == typeof(CalendarTable))
            {
                Expression<Func<CalendarTable, bool>> expr = pr as Expression<Func<CalendarTable, bool>>;
                List<CalendarTable> list = context.calendars.Where(expr).ToList();
                foreach (var item in list)
                {
                    // Setting the entry state marks the loaded entity for deletion; nothing is
                    // removed until SaveChanges runs.
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(HolidayTable))
            {
                Expression<Func<HolidayTable, bool>> expr = pr as Expression<Func<HolidayTable, bool>>;
                List<HolidayTable> list = context.holidays.Where(expr).ToList();
                foreach (var item in list)
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }
                // The holiday branch also deletes every match in one save.
                return context.SaveChanges();
            }
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Delete derived object with top-level DbContext
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TBase"></typeparam>
        /// <param name="pr"></param>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        public static int Delete<T, TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null)
            where T : class
            where TBase : class
        {
            // Opens a context with the audit user attached and disposes it after the delete.
            using (CAL_DataContext context = GetDbContext(auditUser))
            {
                return Delete<T, TBase>(context, pr, auditUser);
            }
        }

        /// <summary>
        /// Delete data object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="context"></param>
        /// <param name="pr"></param>
        /// <param name="auditUser"></param>
        /// <returns></returns>
        public static int Delete<T>(CAL_DataContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null)
            where T : class
        {
            // T serves as its own base type.
            return Delete<T, T>(context, pr, auditUser);
        }

        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null)
            where T : class
        {
            // Goes to the overload that opens its own context.
            return Delete<T, T>(pr, auditUser);
        }

        #endregion
    }
}
