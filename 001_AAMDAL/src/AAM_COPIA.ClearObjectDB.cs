/*
 * Provides backend-neutral helpers for the data layer. Each method reads GlobalVariables.g_db_type
 * to pick the SQL Server, SQL Server Compact or SQLite implementation, and throws MyUserException
 * when that value is none of the three. ClearObjectDB maps an entity type to a physical table name
 * and asks the chosen COPIA_Interface to clear it. GetDbContext builds a provider context behind
 * the common AAM_DATA.AAM_DataContext type, and GetSqlServerUtcHelper reads the server clock.
 * RequireLock asks RequireLockHelper whether an STLock record may be taken by this process, then
 * stamps it with this process's identity; the globals must be set before any of these is called.
 */
using System;
using System.Reflection;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;
using System.IO;
using log4net;

using DrareVel;
using GarroLia;
using RalriTor;
using RalriTor.Helper;
using AAM_DATA;
using AAM_DATA.Models;

using AAM_DB_MSSQL;
using AAM_DB_SCE;
using AAM_DB_SQLITE;

namespace AAM_DAL
{
    public static partial class AAM_COPIA
    {
        /// <summary>
        /// Clears the backing table for entity type T. The table name is fixed per type, so types
        /// that share one table all pass the same name. For example,
        /// ClearObjectDB&lt;AlertSMSTable&gt;() passes VALNEVO_AAM_ALERT, the same name used for
        /// every alert type. Types are matched by exact equality, so a subclass is never caught by
        /// its base class's check, and the order of the checks does not change which one fires.
        /// </summary>
        public static void ClearObjectDB<T>()
        {
            // The COPIA implementation is built before T is examined, so an uninitialised backend
            // type fails with the "not been initialized" message even when T is unknown. Each
            // implementation receives the shared g_updateProgressMessage value.
            COPIA_Interface loCopiaInterface = null;
            switch (GlobalVariables.g_db_type)
            {
                case AAM_DBType.SQLServer: loCopiaInterface = new AAM_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage); break;
                case AAM_DBType.SQLServerCompact: loCopiaInterface = new AAM_SCE_COPIA(GlobalVariables.g_updateProgressMessage); break;
                case AAM_DBType.SQLite: loCopiaInterface = new AAM_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage); break;
                default: throw new MyUserException("DAL library has not been initialized yet");
            }

            // Each branch returns right after its single ClearSqlTable call, so at most one table
            // name is passed per call.
            if(typeof(T) == typeof(AAMRuntimeStatTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_RUNTIME_STAT", detectSchema: true);
                return;
            }

            // all AAM_ALERT tables share the same sql table
            if (typeof(T) == typeof(AlertServiceNowTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertOpsGenieTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertServiceManagerTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertAS400Table))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertBeepTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertCommandTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertTeamsTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertEmailTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertEventLogTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertHelpDeskTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertMessageTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertPSTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertRebootTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertServiceTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertSMSTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertSnmpTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertSqlTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertTweetTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertUnixActionTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(AlertWMIActionTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }
            // The base alert type is checked after its subtypes. Because the match is exact, this
            // branch handles only T == AlertTable itself, and it names the same shared table.
            if (typeof(T) == typeof(AlertTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_ALERT", detectSchema: false);
                return;
            }

            // These three pass detectSchema positionally as true, which is the same argument the
            // named form sets elsewhere.
            if (typeof(T) == typeof(EventKeywordTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_KEYWORD", true);
                return;
            }
            if (typeof(T) == typeof(EventInstanceTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_INSTANCE", true);
                return;
            }
            if (typeof(T) == typeof(EventUserMemoTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_USER_MEMO", true);
                return;
            }
            // The console table itself takes detectSchema false, unlike its keyword, instance and
            // memo tables above.
            if (typeof(T) == typeof(EventConsoleTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE", detectSchema: false);
                return;
            }

            // Macro groups come in pairs: the item table is passed with detectSchema true and its
            // parent table with false.
            if (typeof(T) == typeof(MacroAlertItemTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ALERT_ITEM", detectSchema: true);
                return;
            }
            if (typeof(T) == typeof(MacroAlertTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ALERT", detectSchema: false);
                return;
            }

            if (typeof(T) == typeof(MacroEmailItemTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_EMAIL_ITEM", detectSchema: true);
                return;
            }
            if (typeof(T) == typeof(MacroEmailTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_EMAIL", detectSchema: false);
                return;
            }

            if (typeof(T) == typeof(MacroSMSItemTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SMS_ITEM", detectSchema: true);
                return;
            }
            if (typeof(T) == typeof(MacroSMSTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SMS", detectSchema: false);
                return;
            }

            if (typeof(T) == typeof(MacroServiceItemTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SERVICE_ITEM", detectSchema: true);
                return;
            }
            if (typeof(T) == typeof(MacroServiceTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_SERVICE", detectSchema: false);
                return;
            }

            // map types share one table amongst them
            if (typeof(T) == typeof(SuperMapTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(TopologyMapTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP", detectSchema: false);
                return;
            }
            // Dots, links and stickers each have a table of their own, unlike the map types that
            // share VALNEVO_AAM_MAP.
            if (typeof(T) == typeof(MapDotTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_DOT", detectSchema: false);
                return;
            }
            if (typeof(T) == typeof(MapLinkTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_LINK", detectSchema: true);
                return;
            }
            if (typeof(T) == typeof(MapStickerTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP_STICKER", detectSchema: true);
                return;
            }
            if (typeof(T) == typeof(MapTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MAP", detectSchema: false);
                return;
            }

            if (typeof(T) == typeof(ConfigTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONFIGURATION", detectSchema: true);
                return;
            }

            if (typeof(T) == typeof(EventArchiveTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_CONSOLE_ARCHIVE", detectSchema: true);
                return;
            }

            if (typeof(T) == typeof(EventFiredTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_EVENT_FIRED", detectSchema: true);
                return;
            }

            if (typeof(T) == typeof(KBTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_KB", detectSchema: true);
                return;
            }

            if (typeof(T) == typeof(MacroProgramItemTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_PROGRAM_ITEM", detectSchema: true);
                return;
            }

            if (typeof(T) == typeof(MacroProgramTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_PROGRAM", detectSchema: false);
                return;
            }

            if (typeof(T) == typeof(MacroAccountItemTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ACCOUNT_ITEM", detectSchema: true);
                return;
            }

            if (typeof(T) == typeof(MacroAccountTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_ACCOUNT", detectSchema: false);
                return;
            }

            if (typeof(T) == typeof(MacroUserTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_USER", detectSchema: true);
                return;
            }

            if (typeof(T) == typeof(MacroEventIDTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_MACRO_EVENT_ID", detectSchema: true);
                return;
            }

            if (typeof(T) == typeof(EventOccurTable))
            {
                loCopiaInterface.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_AAM_OCCUR", detectSchema: true);
                return;
            }

            // Reached only when T matched none of the checks above. The COPIA object built earlier
            // goes unused, and the type goes into the message.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }





        /// <summary>
        /// Returns the database server's UTC time in SqlUtc and true on success. The out value
        /// always holds at least the local clock's UtcNow, so callers get a usable time even when
        /// false is returned.
        /// </summary>
        public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            SqlUtc = DateTime.UtcNow;
            try
            {
                // this function works against SQL Server only, or else, SQLite and SQL CE do not have getutcdate() function
                if (GlobalVariables.g_db_type == AAM_DBType.SQLServer)
                {
                    // A short-lived MSSQL context is opened only for this query, and the using
                    // block disposes it even on the early return from inside the loop.
                    using (AAM_DB_MSSQL.AAM_DataContext ctx = new AAM_DB_MSSQL.AAM_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                    {
                        // Only the first row is read. If the query returns no rows, the loop ends
                        // without returning, and the method falls through to false with the local
                        // time still in SqlUtc.
                        foreach (DateTime dt in ctx.Database.SqlQuery<DateTime>("select GETUTCDATE();"))
                        {
                            SqlUtc = dt;
                            return true;
                        }
                    }
                }
                else
                {
                    // For the other two backends, the local UtcNow set above is reported as
                    // success.
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a connection error, is logged at fatal level through the
                // class logger and swallowed, so the caller sees false rather than an exception.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return false;
        }


        /// <summary>
        /// Creates a new provider-specific context for the configured backend. It is typed as the
        /// shared AAM_DATA.AAM_DataContext so callers need not know which provider is in use. The
        /// context is not disposed here; the caller owns it.
        /// </summary>
        public static AAM_DATA.AAM_DataContext GetDbContext(DbAuditUser auditUser = null)
        {
            AAM_DATA.AAM_DataContext dataCtx = null;
            switch (GlobalVariables.g_db_type)
            {
                case AAM_DBType.SQLServer:
                    dataCtx = new AAM_DB_MSSQL.AAM_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log); break;
                case AAM_DBType.SQLServerCompact:
                    dataCtx = new AAM_DB_SCE.AAM_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log); break;
                case AAM_DBType.SQLite:
                    dataCtx = new AAM_DB_SQLITE.AAM_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log); break;
                default: throw new MyUserException("DAL library has not been initialized yet");
            }

            // auditUser is stored on the context as given, including null when the default is
            // used.
            dataCtx.auditUser = auditUser;
            return dataCtx;
        }

        /// <summary>
        /// Decides whether lck may be taken, without changing it. The lock is granted when it has
        /// no status or is free, when this same user, machine, domain and process already hold it,
        /// when no lock time is recorded, or when it is older than g_lock_stale_minutes. Only a
        /// held, timestamped, recent lock owned elsewhere yields LOCK_NOT_AVAILABLE.
        /// </summary>
        private static LockOperationStatus RequireLockHelper(STLock lck)
        {
            // require a lock, returns LockOperationStatus.LockOperationFail if fails to obtain a lock
            if (!lck.status.HasValue || lck.status.Value == LockStatus.LOCK_STATUS_FREE) return LockOperationStatus.GOT_LOCK;

            // Ownership is matched per process. thread_id is recorded by RequireLock but not
            // compared here, so another thread of this same process also passes.
            if (lck.user == Environment.UserName &&
                lck.machine == Environment.MachineName &&
                lck.domain == Environment.UserDomainName &&
                lck.process_id == Process.GetCurrentProcess().Id)
            {
                // dull, I am locking this object
                return LockOperationStatus.GOT_LOCK;
            }

            // A held lock with no timestamp cannot be aged, so it is treated as available.
            if (!lck.lock_time_utc.HasValue) return LockOperationStatus.GOT_LOCK;

            // Age is measured against this machine's UTC clock. If g_lock_stale_minutes were 30, a
            // lock taken 45 minutes ago gives TotalMinutes 45 > 30 and is granted. One taken
            // exactly 30 minutes ago is refused, because the test is strictly greater.
            var ts = DateTime.UtcNow - lck.lock_time_utc.Value;
            if (ts.TotalMinutes > GlobalVariables.g_lock_stale_minutes) return LockOperationStatus.GOT_LOCK;

            return LockOperationStatus.LOCK_NOT_AVAILABLE;
        }

        /// <summary>
        /// Takes lck for this process or throws MyUserException naming the current holder. On
        /// success it overwrites the ownership fields of lck in memory and returns the helper's
        /// status. Nothing is written to the database by this method.
        /// </summary>
        private static LockOperationStatus RequireLock(STLock lck)
        {
            var rt = RequireLockHelper(lck);
            if (rt == LockOperationStatus.LOCK_NOT_AVAILABLE)
            {
                // lock_time_utc always has a value on this path, because the helper returns
                // LOCK_NOT_AVAILABLE only after checking HasValue.
                throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})",
                    lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            }
            else if (rt == LockOperationStatus.STOLE_LOCK)
            {
                log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})",
                    lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            }

            // ok, lock it
            lck.status = LockStatus.LOCK_STATUS_HELD;
            // The user, machine, domain and process fields written below are the ones
            // RequireLockHelper compares, so a later call from this process sees the lock as its
            // own.
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            lck.user = Environment.UserName;
            lck.machine = Environment.MachineName;
            lck.domain = Environment.UserDomainName;
            // module holds only the file name of the entry assembly, without its folder.
            lck.module = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            lck.process_id = Process.GetCurrentProcess().Id;
            lck.thread_id = Thread.CurrentThread.ManagedThreadId;
            // The timestamp is refreshed on every successful call, so re-taking a lock this
            // process already holds restarts its staleness clock.
            lck.lock_time_utc = DateTime.UtcNow;
            return rt;
        }
    }
}
