/*
 * Routes data-access work to one of three database backends (SQL Server, SQL Server Compact or
 * SQLite), chosen by the global database type and opened with the global connection string.
 * ClearObjectDB and GetDbContext both switch on that type to build a backend-specific object. Both
 * throw a user exception when the type is none of the three, so the globals must be set before
 * either is called. GetSqlServerUtcHelper supplies a UTC timestamp, which comes from the server
 * only on SQL Server. RequireLock uses RequireLockHelper to decide whether an STLock can be taken,
 * then stamps it with this process's identity.
 */
using System;
using System.Linq.Expressions;
using RalriTor;
using NorveNex;
using NorveNex.Models;
using ZalleVex;
using CyvaVan;
using SolvaTia;
using GarroLia;
using DrareVel;
using RalriTor.Helper;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace MivoVio
{
    public static partial class PelvatraSIEM_COPIA
    {
        /// <summary>
        /// Empties the table mapped to model type T by calling ClearSqlTable on the backend object
        /// with that table's name. The mapping is a chain of exact type checks, so a type derived
        /// from a listed model falls through to the unknown-type exception, and each new model type
        /// needs its own branch. The compliance share, policy and perf-value-mother tables are
        /// cleared with an extra false argument.
        /// </summary>
        public static void ClearObjectDB<T>()
        {
            RalriTor.COPIA_Interface db_obj_copia;
            // The backend object is built before T is checked, so an uninitialised database type
            // throws first, and an unsupported T fails only after this switch succeeds.
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraSIEM_DBType.SQLServer:
                    db_obj_copia = new ZalleVex.PelvatraSIEM_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case PelvatraSIEM_DBType.SQLServerCompact:
                    db_obj_copia = new CyvaVan.PelvatraSIEM_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case PelvatraSIEM_DBType.SQLite:
                    db_obj_copia = new SolvaTia.PelvatraSIEM_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                default:
                    throw new DrareVel.MyUserException("DAL library has not been initialized yet");
            }

            if (typeof(T) == typeof(ConfigTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_CONFIGURATION");
            else if (typeof(T) == typeof(SIEMCompleteRuntimeTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_RUNTIME_STAT");
            else if (typeof(T) == typeof(ArchiveRepositoryTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_ARCHIVE_REPOSITORY");

                /* COMPLIANCE */
            else if (typeof(T) == typeof(ComplianceLogArchiveTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_LOG_ARCHIVE");
            else if (typeof(T) == typeof(ComplianceHotfixTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX");
            else if (typeof(T) == typeof(ComplianceMSITable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI");
            else if (typeof(T) == typeof(ComplianceShareAccessTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS");
            else if (typeof(T) == typeof(ShareDACLTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL");
            else if (typeof(T) == typeof(ComplianceShareTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE", false);
            else if (typeof(T) == typeof(ComplianceAccountManagementTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT");
            else if (typeof(T) == typeof(ComplianceComputerManagementTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT");
            else if (typeof(T) == typeof(ComplianceDSObjectTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT");
            else if (typeof(T) == typeof(ComplianceFileSystemTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM");
            else if (typeof(T) == typeof(ComplianceGroupManagementTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT");
            else if (typeof(T) == typeof(ComplianceHostSessionTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION");
            else if (typeof(T) == typeof(ComplianceKerberosAuthTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH");
            else if (typeof(T) == typeof(ComplianceLogonLogoffTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF");
            else if (typeof(T) == typeof(ComplianceNPSOperationTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION");
            else if (typeof(T) == typeof(CompliancePolicyChangeTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE");
            else if (typeof(T) == typeof(ComplianceProcessEventTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT");
            else if (typeof(T) == typeof(ComplianceSystemEventTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT");
            else if (typeof(T) == typeof(ComplianceTaskEventTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT");

                /* COMPLIANCE */
            else if (typeof(T) == typeof(PolicyParamTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_POLICY_PARAM");
            else if (typeof(T) == typeof(PolicyTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_POLICY", false);
            else if (typeof(T) == typeof(PerfDayValueTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_PERF_DAY_VALUE");
            else if (typeof(T) == typeof(PerfValueTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_PERF_VALUE_MOTHER", false);
            else if (typeof(T) == typeof(WaterMarkTable))
                db_obj_copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_WATERMARK");
            else
                throw new DrareVel.MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Returns true when a time was obtained. On false, SqlUtc still holds the local
        /// DateTime.UtcNow set on the first line, so callers get a usable value either way.
        /// </summary>
        public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            SqlUtc = DateTime.UtcNow;       //default value to be returned

            try
            {
                //if DB is not SQL Server just return DateTime.UtcNow
                if(GlobalVariables.g_db_type == PelvatraSIEM_DBType.SQLServer)	//SQLServer
                {
                    //SQL Server: ask the server for its UTC time
                    using (var db = new ZalleVex.NorveNexContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                        foreach (var ret_date in db.Database.SqlQuery<DateTime>("select GETUTCDATE();"))
                        {
                            // Only the first row is read, and returning from inside the loop
                            // disposes the context through the using block. If the query yields no
                            // rows, control falls through to return false with the local time.
                            SqlUtc = ret_date;

                            return true;
                        }
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so a failed server query shows up to
                // callers only as a false result.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Builds a new backend-specific context on every call and returns it as the shared
        /// NorveNex base type. The caller owns it and should dispose it, as GetSqlServerUtcHelper
        /// does with its own context. auditUser, null by default, is assigned to the context before
        /// it is returned.
        /// </summary>
        public static NorveNex.NorveNexContext GetDbContext(DbAuditUser auditUser = null)
        {
            NorveNex.NorveNexContext db;
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraSIEM_DBType.SQLServer:
                    db = new ZalleVex.NorveNexContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;

                case PelvatraSIEM_DBType.SQLServerCompact:
                    db = new CyvaVan.NorveNexContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;

                case PelvatraSIEM_DBType.SQLite:
                    db = new SolvaTia.NorveNexContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;

                default:
                    throw new DrareVel.MyUserException("DAL library has not been initialized yet");
            }
            db.auditUser = auditUser;
            return db;
        }

        /// <summary>
        /// The checks run in order and the first match wins, so a lock held by this same user,
        /// machine, domain and process is reclaimed regardless of its age. LOCK_NOT_AVAILABLE is
        /// reached only after lock_time_utc is known to have a value.
        /// </summary>
        private static LockOperationStatus RequireLockHelper(RalriTor.Helper.STLock lck)
        {
            //Return 0 (NoLockNeeded) if object is not locked
            if (!lck.status.HasValue || lck.status.Value == LockStatus.LOCK_STATUS_FREE)
                return LockOperationStatus.GOT_LOCK;

            //Return 0 (NoLockNeeded) if the object is locked by same user, same machine, same process
            if (lck.user == Environment.UserName &&
                lck.machine == Environment.MachineName &&
                lck.domain == Environment.UserDomainName &&
                lck.process_id == System.Diagnostics.Process.GetCurrentProcess().Id)
                return LockOperationStatus.GOT_LOCK;

            //Return 0 (NoLockNeeded) if the lock time is missing
            if (!lck.lock_time_utc.HasValue)
                return LockOperationStatus.GOT_LOCK;

            //Return 0 (NoLockNeeded) if lock is older than GlobalVariables.g_lock_stale_minutes
            TimeSpan elapsedTime = DateTime.UtcNow - lck.lock_time_utc.Value;
            // The comparison is strict. With g_lock_stale_minutes at 30, a lock taken 45 minutes
            // ago gives 45 > 30 and is taken over, while one taken exactly 30 minutes ago still
            // counts as held. A lock time in the future gives a negative span and never counts as
            // stale.
            if (elapsedTime.TotalMinutes > GlobalVariables.g_lock_stale_minutes)
                return LockOperationStatus.GOT_LOCK;

            //Return 2 (LockObtained) for any other case
            return LockOperationStatus.LOCK_NOT_AVAILABLE;
        }

        /// <summary>
        /// Throws MyUserException when RequireLockHelper reports the lock as held elsewhere.
        /// Otherwise it overwrites the owner fields of lck with this process's identity and the
        /// current UTC time, then returns the helper's status.
        /// </summary>
        private static LockOperationStatus RequireLock(RalriTor.Helper.STLock lck)
        {
            LockOperationStatus lck_status = RequireLockHelper(lck);

            if(lck_status == LockOperationStatus.LOCK_NOT_AVAILABLE)
            {
                // lock_time_utc.Value cannot be null here, because RequireLockHelper returns
                // LOCK_NOT_AVAILABLE only when lock_time_utc has a value.
                throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            }
            else if (lck_status == LockOperationStatus.STOLE_LOCK)
            {
                log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            }

            // User, machine, domain and process id are taken from the current environment, so a
            // later RequireLockHelper call from this same process passes its ownership test.
            // Component and user type come from GlobalVariables, and module is the file name of
            // the entry assembly.
            lck.status = LockStatus.LOCK_STATUS_HELD;
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            lck.user = Environment.UserName;
            lck.machine = Environment.MachineName;
            lck.domain = Environment.UserDomainName;
            lck.module = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            lck.process_id = Process.GetCurrentProcess().Id;
            lck.thread_id = System.Threading.Thread.CurrentThread.ManagedThreadId;
            // Stamping the current time restarts the staleness window measured against
            // g_lock_stale_minutes.
            lck.lock_time_utc = DateTime.UtcNow;

            return lck_status;
        }
    }
}
