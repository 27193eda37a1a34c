/*
 * Fetches one entity from an Entity Framework context by matching the generic type against a fixed
 * list of entity classes, running the caller's predicate on the matching set and returning the
 * first hit or null. Only ArchiveRepositoryTable can be fetched with a lock: its record_lock is
 * passed to RequireLock and the context is saved at once. Every other type throws when a lock is
 * requested. The context-free overload opens its own context, so anything it returns is detached
 * once it returns. FreeLock releases a lock only when the current user, machine, domain and
 * process match those recorded in it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using RalriTor.Helper;
using NorveNex;
using NorveNex.Models;
using DrareVel;
using System.Linq.Expressions;
using System.Data.Entity;

namespace MivoVio
{
    public static partial class PelvatraSIEM_COPIA
    {
        /// <summary>
        /// Checks the type in a fixed order and stops at the first match. Inside each branch, the
        /// cast of pr to the concrete expression type cannot yield null, because T is exactly that
        /// type there. A match runs as a single FirstOrDefault query, so when several rows satisfy
        /// pr, which one comes back depends on the order the database returns them in.
        /// </summary>
        public static T Get<T>(NorveNexContext context, Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            // The comparisons below test exact type equality, so a class derived from one of the
            // listed entities matches no branch and ends in the unknown-type exception.
            Type type = typeof(T);

            if (type == typeof(ConfigTable))
            {
                var result = context.configs.Where(pr as Expression<Func<ConfigTable, bool>>).FirstOrDefault();
                // The null check runs before the lock check, so asking for a lock on a row that
                // does not exist returns null instead of throwing. For example,
                // Get<ConfigTable>(ctx, c => false, true) returns null, while the same call with a
                // predicate that matches a row throws the lock-not-supported exception.
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(SIEMCompleteRuntimeTable))
            {
                var result = context.siemcompleteruntimes.Where(pr as Expression<Func<SIEMCompleteRuntimeTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ArchiveRepositoryTable))
            {
                var result = context.archiverepositorys.Where(pr as Expression<Func<ArchiveRepositoryTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                // The lock is taken on an entity the context already tracks, so SaveChanges writes
                // whatever RequireLock changed in record_lock in the same step that fetched the
                // row.
                if (requireLock)
                {
                    RequireLock(result.record_lock);
                    // Any exception from saving is rethrown as a MyUserException carrying only the
                    // original message, so the inner exception's type and stack trace are lost to
                    // callers.
                    try { context.SaveChanges(); }
                    catch (Exception e) { throw new MyUserException("Failed to lock object. Exception: {0}", e.Message); }
                }
                return result as T;
            }
            if (type == typeof(ComplianceLogArchiveTable))
            {
                var result = context.compliancelogarchives.Where(pr as Expression<Func<ComplianceLogArchiveTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceHotfixTable))
            {
                var result = context.compliancehotfixs.Where(pr as Expression<Func<ComplianceHotfixTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceMSITable))
            {
                var result = context.compliancemsis.Where(pr as Expression<Func<ComplianceMSITable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceShareAccessTable))
            {
                var result = context.complianceshareaccesss.Where(pr as Expression<Func<ComplianceShareAccessTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceShareTable))
            {
                // Include eagerly loads sharedacls in the same query. The share's ACL collection
                // is then filled even when the caller got it through the overload that disposes
                // its context.
                var result = context.complianceshares.Include("sharedacls").Where(pr as Expression<Func<ComplianceShareTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceAccountManagementTable))
            {
                var result = context.complianceaccountmanagements.Where(pr as Expression<Func<ComplianceAccountManagementTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceComputerManagementTable))
            {
                var result = context.compliancecomputermanagements.Where(pr as Expression<Func<ComplianceComputerManagementTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceDSObjectTable))
            {
                var result = context.compliancedsobjects.Where(pr as Expression<Func<ComplianceDSObjectTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceFileSystemTable))
            {
                var result = context.compliancefilesystems.Where(pr as Expression<Func<ComplianceFileSystemTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceGroupManagementTable))
            {
                var result = context.compliancegroupmanagements.Where(pr as Expression<Func<ComplianceGroupManagementTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceHostSessionTable))
            {
                var result = context.compliancehostsessions.Where(pr as Expression<Func<ComplianceHostSessionTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceKerberosAuthTable))
            {
                var result = context.compliancekerberosauths.Where(pr as Expression<Func<ComplianceKerberosAuthTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceLogonLogoffTable))
            {
                var result = context.compliancelogonlogoffs.Where(pr as Expression<Func<ComplianceLogonLogoffTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceNPSOperationTable))
            {
                var result = context.compliancenpsoperations.Where(pr as Expression<Func<ComplianceNPSOperationTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(CompliancePolicyChangeTable))
            {
                var result = context.compliancepolicychanges.Where(pr as Expression<Func<CompliancePolicyChangeTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceProcessEventTable))
            {
                var result = context.complianceprocessevents.Where(pr as Expression<Func<ComplianceProcessEventTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceSystemEventTable))
            {
                var result = context.compliancesystemevents.Where(pr as Expression<Func<ComplianceSystemEventTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(ComplianceTaskEventTable))
            {
                var result = context.compliancetaskevents.Where(pr as Expression<Func<ComplianceTaskEventTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(PolicyTable))
            {
                // policyparams is loaded with the policy for the same reason as the other Include
                // calls: it stays reachable after the context is gone.
                var result = context.policys.Include("policyparams").Where(pr as Expression<Func<PolicyTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(PerfValueTable))
            {
                // Day values come with the performance value in one query rather than on a later
                // access that would need a live context.
                var result = context.perfvalues.Include("perfdayvalues").Where(pr as Expression<Func<PerfValueTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }
            if (type == typeof(WaterMarkTable))
            {
                var result = context.watermarks.Where(pr as Expression<Func<WaterMarkTable, bool>>).FirstOrDefault();
                if (result == null)
                    return null;
                if (requireLock)
                    throw new MyUserException("Object does not support lock:{0}", type);
                return result as T;
            }

            // Reached only when T is none of the types above. Adding an entity type means adding a
            // branch here, or every Get for it fails at run time.
            throw new MyUserException("Unknown object type: {0}", type);
        }

        /// <summary>
        /// The using block disposes the context as soon as the inner Get returns. A lock requested
        /// here has already been saved by then, but the returned entity is no longer tracked. Later
        /// changes to it need a new context, and only the navigations eagerly loaded by Include can
        /// be relied on.
        /// </summary>
        public static T Get<T>(Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            using (var context = GetDbContext())
                return Get(context, pr, requireLock);
        }

        /// <summary>
        /// Returns false when the lock has no status or is already free, and true after freeing a
        /// lock this process owns. The status is changed only on the object passed in and nothing
        /// is saved here, so the caller must persist the change through its context. Any other
        /// owner causes an exception.
        /// </summary>
        private static bool FreeLock(STLock lck)
        {
            // A null status is treated like a free lock, so releasing a lock that was never set is
            // a no-op rather than an error.
            if (!lck.status.HasValue || (lck.status.Value == LockStatus.LOCK_STATUS_FREE))
                return false;

            // All four fields must match. The same user on the same machine and domain but in a
            // different process, for example a restarted instance, does not count as the owner and
            // ends up in the exception below.
            if ((lck.user == Environment.UserName) && (lck.machine == Environment.MachineName) && (lck.domain == Environment.UserDomainName) && (lck.process_id == Process.GetCurrentProcess().Id))
            {
                // Only status is reset. The owner fields and lock time stay as they were, so later
                // reads can still see who last held the lock.
                lck.status = LockStatus.LOCK_STATUS_FREE;
                return true;
            }
            // The message names the current holder and the lock time in UTC, formatted as day,
            // abbreviated month, year and 24-hour time, so a user can see who holds the object and
            // since when.
            throw new MyUserException($"Object was stolen by {lck.domain}\\{lck.user} at workstation {lck.machine} (UTC: {lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss")})");
        }
    }
}
