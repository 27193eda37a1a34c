/*
 * Gives generic, type-dispatched access to the database tables: it clears a table, reads the
 * server's UTC clock, opens a provider-specific context, loads one record and records locks on
 * that record. Each entry point reads GlobalVariables.g_db_type to choose among three database
 * back ends, so that setting and g_connection_string must be in place before any call. A record
 * lock lives in the record's own record_lock fields: Get with requireLock stamps the current user,
 * machine, domain and process into it and saves, and ReleaseLock later marks it free through a
 * fresh context. The generic parameter is matched by exact type equality, and each method accepts
 * its own fixed set of table types, throwing for any other.
 */
using QuaroVia;
using QuaroVia.Models;
using DrareVel;
using RalriTor.Helper;
using GarroLia;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using RalriTor;
namespace JalroRio
{
    public static partial class PelvatraAtlas_COPIA
    {
        /// <summary>
        /// Clears the database table that backs the table type T, through the clear routine of
        /// whichever back end is configured. Every entity subtype (Azure, SNMP, SQL, Unix server,
        /// printer queue and so on) passes the same table name as EntityTable, and every credential
        /// subtype passes the same name as OmegaCredentialTable, so the call made for, say,
        /// UnixServerTable is identical to the one made for EntityTable.
        /// </summary>
        public static void ClearObjectDB<T>()
        {
            // Stays null only until the switch below assigns it; the default branch throws, so the
            // table dispatch never runs with a null target.
            COPIA_Interface target = null;
            // The back-end object is chosen by the configured database type, and each one receives
            // the shared progress-message callback so it can report as it clears.
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraAtlas_DBType.SQLServer:
                    target = new CalleDex.WelvoTo_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case PelvatraAtlas_DBType.SQLServerCompact:
                    target = new AlbeLor.WelvoTo_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                case PelvatraAtlas_DBType.SQLite:
                    target = new FenleRo.WelvoTo_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;
                default:
                    // This branch runs when g_db_type holds none of the three supported values,
                    // for example before the data layer has been set up.
                    throw new MyUserException("DAL library has not been initialized yet");
            }
            // The types are compared with ==, so a type derived from one of these tables matches
            // no branch and falls to the final throw. The third argument is true for the child
            // tables and false for the network group, entity, and credential tables; ClearSqlTable
            // decides what the flag does.
            if (typeof(T) == typeof(MonitoringGroupTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_MONITORING_GROUP", true);

            else if (typeof(T) == typeof(OmegaKnownApplicationTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_KNOWN_APPLICATION", true);

            else if (typeof(T) == typeof(NetworkGroupPreferredEngineTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE", true);

            else if (typeof(T) == typeof(NetworkGroupExtendedPropertyTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY", true);

            else if (typeof(T) == typeof(NetworkGroupTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP", false);

            else if (typeof(T) == typeof(EntityLicensedProductTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT", true);

            else if (typeof(T) == typeof(EntityExtendedPropertyTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY", true);

            else if (typeof(T) == typeof(EntityRoleTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ROLE", true);

            else if (typeof(T) == typeof(EntityApplicationTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_APPLICATION", true);

            else if (typeof(T) == typeof(EntityDependencyTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEPENDENCY", true);

            else if (typeof(T) == typeof(EntityPreferredEngineTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE", true);

            else if (typeof(T) == typeof(EntityAzureTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(EntitySnmpTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(EntitySQLTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(EntityExchangeTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(EntityOracleTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(WindowServerTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(UnixServerTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(IpDeviceTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(AS400ServerTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(XenServerTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(WindowClusterTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(PrinterQueueTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(VMwareObjectTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(InternetObjectTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(GenericObjectTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(Office365Table))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(AzureSQLMITable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(LinkTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(EAPTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(EntityTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY", false);

            else if (typeof(T) == typeof(DeviceConfigurationTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_DEVICE_CONFIGURATION_BACKUP", true);

            else if (typeof(T) == typeof(OmegaCredentialPasswordTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL", false);

            else if (typeof(T) == typeof(OmegaCredentialVMwareTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL", false);

            else if (typeof(T) == typeof(OmegaCredentialXenTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL", false);

            else if (typeof(T) == typeof(OmegaCredentialAzureTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL", false);

            else if (typeof(T) == typeof(OmegaCredentialHyperVTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL", false);

            else if (typeof(T) == typeof(OmegaCredentialSnmpTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL", false);

            else if (typeof(T) == typeof(OmegaCredentialTable))
                target.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL", false);

            else
                throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Reads the current UTC time from the database server and returns whether the value in
        /// SqlUtc can be used. SqlUtc is first set from the local clock, so every path leaves it
        /// holding a value.
        /// </summary>
        public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            SqlUtc = DateTime.UtcNow;
            try
            {
                // Only SQL Server is queried. For the compact and SQLite back ends the method
                // skips this block and returns true with the local UTC time.
                if (GlobalVariables.g_db_type == PelvatraAtlas_DBType.SQLServer)
                    using (var db = new CalleDex.QuaroViaContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                    {
                        // The raw query does not run until it is enumerated, so connection or SQL
                        // errors surface inside the foreach below, where the surrounding try still
                        // catches them.
                        var list = db.Database.SqlQuery<System.DateTime>("select GETUTCDATE();");
                        // Only the first row is used. Returning from inside the loop stops the
                        // enumeration as soon as one value has been read.
                        foreach (var value in list)
                        {
                            SqlUtc = value;
                            return true;
                        }
                        // Reached when the query yields no rows; SqlUtc still holds the local time
                        // set at the top.
                        return false;
                    }
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged at fatal level but not rethrown, so the caller sees false with
                // the local time in SqlUtc instead of an exception.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// Builds a new database context for the configured back end and returns it to the caller,
        /// who owns it and must dispose it, as the one-argument Get and ReleaseLock do with using
        /// blocks. The optional auditUser is stored on the context, and passing null leaves it
        /// unset.
        /// </summary>
        public static QuaroViaContext GetDbContext(DbAuditUser auditUser = null)
        {
            QuaroViaContext context = null;
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraAtlas_DBType.SQLServer:
                    context = new CalleDex.QuaroViaContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case PelvatraAtlas_DBType.SQLServerCompact:
                    context = new AlbeLor.QuaroViaContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case PelvatraAtlas_DBType.SQLite:
                    context = new FenleRo.QuaroViaContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }
            // Set after construction, so every back end's context receives the audit user in the
            // same way.
            context.auditUser = auditUser;
            return context;
        }
        /// <summary>
        /// Decides, without changing anything, whether the caller may take the lock. It is granted
        /// when the lock has no status or is marked free, when the current user, machine, domain
        /// and process already hold it, or when no lock time was recorded. The thread id is not
        /// compared, so any thread of the owning process counts as the holder.
        /// </summary>
        private static LockOperationStatus RequireLockHelper(STLock lck)
        {
            if (!lck.status.HasValue || lck.status.Value == LockStatus.LOCK_STATUS_FREE)
                return LockOperationStatus.GOT_LOCK;

            if (lck.user == Environment.UserName &&
                    lck.machine == Environment.MachineName &&
                    lck.domain == Environment.UserDomainName &&
                    lck.process_id == System.Diagnostics.Process.GetCurrentProcess().Id)
                return LockOperationStatus.GOT_LOCK;

            if (!lck.lock_time_utc.HasValue)
                return LockOperationStatus.GOT_LOCK;

            // A lock older than the configured stale limit may be taken over. With
            // g_lock_stale_minutes at 30, a lock taken 45 minutes ago gives 45 > 30 and is stolen;
            // one taken exactly 30 minutes ago is not, because the test is strictly greater.
            TimeSpan time_diff = DateTime.UtcNow - lck.lock_time_utc.Value;
            if (time_diff.TotalMinutes > GlobalVariables.g_lock_stale_minutes)
                return LockOperationStatus.STOLE_LOCK;

            return LockOperationStatus.LOCK_NOT_AVAILABLE;
        }
        /// <summary>
        /// Enforces the decision from RequireLockHelper and then writes the current process's
        /// ownership into the lock fields. Only the in-memory object changes here; the callers in
        /// Get persist it with SaveChanges.
        /// </summary>
        private static LockOperationStatus RequireLock(STLock lck)
        {
            LockOperationStatus status = RequireLockHelper(lck);
            // Both lock_time_utc.Value uses below are reached only when the helper found a
            // recorded lock time, since a missing time already returned GOT_LOCK.
            if (status == LockOperationStatus.LOCK_NOT_AVAILABLE)
                throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})",
                        lck.domain, lck.user, lck.machine,
                        lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss")
                );
            // A stolen lock is logged as a warning and the steal goes ahead, overwriting the
            // previous owner's details below.
            if (status == LockOperationStatus.STOLE_LOCK)
                log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})",
                        lck.domain, lck.user, lck.machine,
                        lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss")
                );

            // Each field is overwritten on every grant, including when the caller already held the
            // lock, so the lock time is refreshed and the stale timer restarts.
            lck.status = LockStatus.LOCK_STATUS_HELD;
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            // Populate additional information
            lck.user = Environment.UserName;
            lck.machine = Environment.MachineName;
            lck.domain = Environment.UserDomainName;
            // The entry assembly's file name identifies the running module. It is read from the
            // process's entry assembly, not from the assembly that contains this code.
            lck.module = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            lck.process_id = Process.GetCurrentProcess().Id;
            lck.thread_id = Thread.CurrentThread.ManagedThreadId;
            lck.lock_time_utc = DateTime.UtcNow;
            return status;
        }
        /// <summary>
        /// Loads the first record of type T that matches the predicate from the given context, or
        /// returns null when none matches. When requireLock is true it also takes and saves the
        /// record's lock. Only six table types are handled, so other types that ClearObjectDB
        /// accepts, such as the entity and credential subtypes, throw here.
        /// </summary>
        public static T Get<T>(QuaroViaContext context,
                Expression<Func<T, bool>> pr, bool requireLock = false)
                where T : class
        {
            if (typeof(T) == typeof(MonitoringGroupTable))
            {
                // The cast cannot fail, because the branch has already proven that T is exactly
                // MonitoringGroupTable. The same holds in every branch below.
                var pricate = pr as Expression<Func<MonitoringGroupTable, bool>>;
                MonitoringGroupTable target = context.monitoringgroups.Where(pricate).FirstOrDefault();
                if (target == null)
                    return null;

                // The lock is checked and stamped on the loaded record and then written through
                // the same context. A lock held by someone else makes RequireLock throw before
                // anything is saved.
                if (requireLock == true)
                {
                    RequireLock(target.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        // Any save failure, including a concurrency or connection error, is
                        // reported as a user-level exception that carries only the original
                        // message.
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                // The returned object is the instance the context tracks, so any further changes
                // to it can be saved through this same context.
                return target as T;
            }

            else if (typeof(T) == typeof(OmegaKnownApplicationTable))
            {
                var pricate = pr as Expression<Func<OmegaKnownApplicationTable, bool>>;
                OmegaKnownApplicationTable target = context.omegaknownapplications.Where(pricate).FirstOrDefault();
                if (target == null)
                    return null;

                if (requireLock == true)
                {
                    RequireLock(target.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return target as T;
            }

            else if (typeof(T) == typeof(NetworkGroupTable))
            {
                var pricate = pr as Expression<Func<NetworkGroupTable, bool>>;
                // Both child collections are loaded in the same query, so they are filled on the
                // returned object even when the one-argument overload has already disposed the
                // context.
                NetworkGroupTable target = context.networkgroups.Include("networkgrouppreferredengines").Include("networkgroupextendedpropertys").Where(pricate).FirstOrDefault();
                if (target == null)
                    return null;

                if (requireLock == true)
                {
                    RequireLock(target.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return target as T;
            }

            else if (typeof(T) == typeof(EntityTable))
            {
                var pricate = pr as Expression<Func<EntityTable, bool>>;
                EntityTable target = context.entitys.Where(pricate).FirstOrDefault();
                if (target == null)
                    return null;

                if (requireLock == true)
                {
                    RequireLock(target.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return target as T;
            }

            else if (typeof(T) == typeof(DeviceConfigurationTable))
            {
                var pricate = pr as Expression<Func<DeviceConfigurationTable, bool>>;
                DeviceConfigurationTable target = context.deviceconfigurations.Where(pricate).FirstOrDefault();
                if (target == null)
                    return null;

                // The lookup runs before this check, so a missing record still returns null; the
                // lock request is rejected only when a record exists.
                if (requireLock == true)
                    throw new MyUserException("Object does not support lock:{0}", typeof(DeviceConfigurationTable));
                return target as T;
            }

            else if (typeof(T) == typeof(OmegaCredentialTable))
            {
                var pricate = pr as Expression<Func<OmegaCredentialTable, bool>>;
                OmegaCredentialTable target = context.omegacredentials.Where(pricate).FirstOrDefault();
                if (target == null)
                    return null;

                if (requireLock == true)
                {
                    RequireLock(target.record_lock);
                    try
                    {
                        context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
                    }
                }
                return target as T;
            }

            else
                throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Convenience overload that opens its own context, loads the record (and optionally locks
        /// it), then disposes the context. Any lock that was requested is already saved before the
        /// dispose, but the returned object can no longer be saved through that context.
        /// </summary>
        public static T Get<T>(Expression<Func<T, bool>> pr, bool requireLock = false)
                where T : class
        {
            using (var context = GetDbContext())
            {
                return Get<T>(context, pr, requireLock);
            }
        }
        /// <summary>
        /// Marks the lock free in memory and returns true when the current user, machine, domain
        /// and process own it. It returns false when the lock is already free or has no status, in
        /// which case the caller has nothing to save.
        /// </summary>
        private static bool FreeLock(STLock lck)
        {
            if (!lck.status.HasValue || lck.status.Value == LockStatus.LOCK_STATUS_FREE)
                return false;

            if (lck.user == Environment.UserName &&
                    lck.machine == Environment.MachineName &&
                    lck.domain == Environment.UserDomainName &&
                    lck.process_id == System.Diagnostics.Process.GetCurrentProcess().Id)
            {
                // Only the status is reset. The previous owner's details and lock time remain in
                // the record.
                lck.status = LockStatus.LOCK_STATUS_FREE;
                return true;
            }

            // Reached when another identity now owns the lock, typically after a stale takeover by
            // RequireLock, so the caller is told it no longer holds the lock.
            throw new MyUserException("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})",
                    lck.domain, lck.user, lck.machine,
                    lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss")
                );
        }
        /// <summary>
        /// Releases the lock on the first record that matches the predicate, through a context of
        /// its own. It throws when no record matches, when the lock belongs to someone else, or
        /// when the save fails. Nothing is written when the lock was already free.
        /// </summary>
        public static void ReleaseLock<T>(Expression<Func<T, bool>> pr)
                where T : class
        {
            using (var context = GetDbContext())
            {
                if (typeof(T) == typeof(MonitoringGroupTable))
                {
                    var pricate = pr as Expression<Func<MonitoringGroupTable, bool>>;
                    MonitoringGroupTable target = context.monitoringgroups.Where(pricate).FirstOrDefault();
                    if (target == null)
                        throw new MyUserException("No object is found");
                    // SaveChanges runs only when FreeLock actually changed the status, which
                    // avoids a database write for an already free lock.
                    if (FreeLock(target.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("Failed to release object lock: MonitoringGroupTable. Exception: {0}", ex.Message);
                        }
                    }
                }

                else if (typeof(T) == typeof(OmegaKnownApplicationTable))
                {
                    var pricate = pr as Expression<Func<OmegaKnownApplicationTable, bool>>;
                    OmegaKnownApplicationTable target = context.omegaknownapplications.Where(pricate).FirstOrDefault();
                    if (target == null)
                        throw new MyUserException("No object is found");
                    if (FreeLock(target.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("Failed to release object lock: OmegaKnownApplicationTable. Exception: {0}", ex.Message);
                        }
                    }
                }

                else if (typeof(T) == typeof(NetworkGroupTable))
                {
                    var pricate = pr as Expression<Func<NetworkGroupTable, bool>>;
                    // Unlike Get, this lookup does not load the child collections, because only
                    // the lock fields are changed.
                    NetworkGroupTable target = context.networkgroups.Where(pricate).FirstOrDefault();
                    if (target == null)
                        throw new MyUserException("No object is found");
                    if (FreeLock(target.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("Failed to release object lock: NetworkGroupTable. Exception: {0}", ex.Message);
                        }
                    }
                }

                else if (typeof(T) == typeof(EntityTable))
                {
                    var pricate = pr as Expression<Func<EntityTable, bool>>;
                    EntityTable target = context.entitys.Where(pricate).FirstOrDefault();
                    if (target == null)
                        throw new MyUserException("No object is found");
                    if (FreeLock(target.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("Failed to release object lock: EntityTable. Exception: {0}", ex.Message);
                        }
                    }
                }

                else if (typeof(T) == typeof(DeviceConfigurationTable))
                    throw new MyUserException("Object does not support lock:{0}", typeof(DeviceConfigurationTable));

                else if (typeof(T) == typeof(OmegaCredentialTable))
                {
                    var pricate = pr as Expression<Func<OmegaCredentialTable, bool>>;
                    OmegaCredentialTable target = context.omegacredentials.Where(pricate).FirstOrDefault();
                    if (target == null)
                        throw new MyUserException("No object is found");
                    if (FreeLock(target.record_lock))
                    {
                        try
                        {
                            context.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("Failed to release object lock: OmegaCredentialTable. Exception: {0}", ex.Message);
                        }
                    }
                }
                else
                    throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }
    }
}
