/*
 * Looks up the first entity of a given type that matches a predicate. Get picks the DbSet, and for
 * some types a set of eager-loaded child collections, by exact comparison of T. The overload
 * without a context opens one and disposes it around that lookup. Asking for a lock makes any
 * found object raise an error instead. FreeLock releases an in-memory lock record when the running
 * process owns it, and otherwise throws with the holder's details.
 */
using DrareVel;
using RalriTor.Helper;
using TorsaTor;
using TorsaTor.Models;
using System;
using System.Diagnostics;
using System.Linq;

namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// Returns the first T satisfying pr, or null when none does. Each branch compares T
        /// exactly and casts pr to that same type, so the cast succeeds for any non-null pr. Only
        /// the base rule and network-scan types are listed, so a derived kind such as
        /// OmegaRuleSLATable reaches the final throw. Get&lt;OmegaBaselineRuleTable&gt; can return
        /// a derived instance typed as the base.
        /// </summary>
        public static T Get<T>(TorsaTorContext context, System.Linq.Expressions.Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            // The first branch whose type equals T does all the work and returns, so no later test
            // runs.
            if (typeof(T) == typeof(OmegaLicenseTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaLicenseTable, bool>>;
                // Include names the navigation collection by string, so the products are loaded in
                // the same query and stay filled after the context is disposed. The string must
                // match the property name, or EF throws when the query runs.
                var obj = context.omegalicenses.Include("omegalicenseproducts").Where(predicate).FirstOrDefault();
                // A missing row returns null before the lock check, so requireLock causes an error
                // only for a row that exists.
                if (obj == null)
                    return null;
                // Every branch throws when a lock is requested, so requireLock = true never yields
                // an object; a caller that wants the entity must pass false.
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaLicenseTable));
                // obj already has type T here, so the as conversion only restates that and never
                // yields null.
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaSLAStatusTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaSLAStatusTable, bool>>;
                // FirstOrDefault without an OrderBy leaves the choice among several matching rows
                // to the database, so pr should single out one row wherever the result must be
                // predictable.
                var obj = context.omegaslastatuss.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaSLAStatusTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaRuleExecutionTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaRuleExecutionTable, bool>>;
                var obj = context.omegaruleexecutions.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaRuleExecutionTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaExcessiveAuditFailureTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaExcessiveAuditFailureTable, bool>>;
                var obj = context.omegaexcessiveauditfailures.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaExcessiveAuditFailureTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaDaughterTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaDaughterTable, bool>>;
                var obj = context.omegadaughters.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaDaughterTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaAgentTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaAgentTable, bool>>;
                var obj = context.omegaagents.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaAgentTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaConfigTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaConfigTable, bool>>;
                var obj = context.omegaconfigs.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaConfigTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaTaskStateTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaTaskStateTable, bool>>;
                var obj = context.omegataskstates.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaTaskStateTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaJobWatermarkTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaJobWatermarkTable, bool>>;
                var obj = context.omegajobwatermarks.Include("omegaexecjobs").Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaJobWatermarkTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaRelatorTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaRelatorTable, bool>>;
                // The relator comes back with its seven child collections loaded together, so a
                // caller can read them after the context is gone. A navigation property not named
                // here is not part of this eager load.
                var obj = context.omegarelators.Include("omegarelatorrules").Include("omegarelatormgroups").Include("omegarelatoralerts").Include("omegarelatorescalations").Include("omegarelatornotifications").Include("omegarelatorschedules").Include("omegarelatorscheduleexcludes").Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaRelatorTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaWorkflowTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaWorkflowTable, bool>>;
                var obj = context.omegaworkflows.Include("omegaworkflowsteps").Include("omegaworkflowalerts").Include("omegaworkflowescalations").Include("omegaworkflownotifications").Include("omegaworkflowschedules").Include("omegaworkflowscheduleexcludes").Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaWorkflowTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaPerfLastValueTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaPerfLastValueTable, bool>>;
                var obj = context.omegaperflastvalues.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaPerfLastValueTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaRuleExtraTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaRuleExtraTable, bool>>;
                var obj = context.omegaruleextras.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaRuleExtraTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaBaselineRuleTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaBaselineRuleTable, bool>>;
                // The base rule set materialises each row as its concrete derived class, so the
                // returned object may be an OmegaRuleSLATable or another subclass even though T is
                // OmegaBaselineRuleTable; its runtime type tells which.
                var obj = context.omegabaselinerules.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaBaselineRuleTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaNetworkScanTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaNetworkScanTable, bool>>;
                // The same holds here: a scan row comes back as its concrete derived scan class,
                // typed as the base.
                var obj = context.omeganetworkscans.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaNetworkScanTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(BookmarkTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<BookmarkTable, bool>>;
                var obj = context.bookmarks.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(BookmarkTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaReportTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaReportTable, bool>>;
                var obj = context.omegareports.Include("omegareportparams").Include("omegareportnodes").Include("omegareportperfs").Include("omegareportcolumns").Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaReportTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaRDLTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaRDLTable, bool>>;
                var obj = context.omegardls.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaRDLTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaEasyAutomatorTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaEasyAutomatorTable, bool>>;
                var obj = context.omegaeasyautomators.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaEasyAutomatorTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaReportGroupTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaReportGroupTable, bool>>;
                var obj = context.omegareportgroups.Include("omegareportgroupitems").Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaReportGroupTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(OmegaDaughterEventTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<OmegaDaughterEventTable, bool>>;
                var obj = context.omegadaughterevents.Include("omegadaughtereventkeywords").Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaDaughterEventTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(DeviceConfigurationTaskTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<DeviceConfigurationTaskTable, bool>>;
                // Get loads the task together with its deviceconfigurationexecjobs, while Delete
                // for this type loads only the task rows.
                var obj = context.deviceconfigurationtasks.Include("deviceconfigurationexecjobs").Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(DeviceConfigurationTaskTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(WindowsUpdateManagerTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<WindowsUpdateManagerTable, bool>>;
                var obj = context.windowsupdatemanagers.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(WindowsUpdateManagerTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(PendingUpdateTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<PendingUpdateTable, bool>>;
                var obj = context.pendingupdates.Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(PendingUpdateTable));
                return (obj) as T;
            }
            else if (typeof(T) == typeof(WorkflowAuditTable))
            {
                var predicate = pr as System.Linq.Expressions.Expression<Func<WorkflowAuditTable, bool>>;
                var obj = context.workflowaudits.Include("workflowstepaudits").Where(predicate).FirstOrDefault();
                if (obj == null)
                    return null;
                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(WorkflowAuditTable));
                return (obj) as T;
            }
            else
                throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Opens a context with GetDbContext(null), runs the lookup, and disposes the context when
        /// the using block exits, so the returned entity outlives the context. Only collections
        /// named in an Include above are loaded for certain.
        /// </summary>
        public static T Get<T>(System.Linq.Expressions.Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            using (var context = GetDbContext(null))
            {
                return Get<T>(context, pr, requireLock);
            }
        }

        /// <summary>
        /// Works only on the STLock object passed in: status changes in memory, and persisting it
        /// is left to the caller. Returns false when there is nothing to release, true after
        /// releasing a lock this process holds, and throws when another holder has it.
        /// </summary>
        private static bool FreeLock(STLock lck)
        {
            // An unset status counts the same as a free lock, so the call returns false without
            // touching the record.
            if (!lck.status.HasValue || lck.status.Value == LockStatus.LOCK_STATUS_FREE)
                return false;

            // Ownership needs user name, machine name, user domain and process id to match, with
            // case-sensitive string equality. Example: the same user on the same machine but in a
            // second process has a different id, so that process lands on the throw below.
            if (lck.user == Environment.UserName && lck.machine == Environment.MachineName && lck.domain == Environment.UserDomainName && lck.process_id == Process.GetCurrentProcess().Id)
            {
                lck.status = LockStatus.LOCK_STATUS_FREE;
                return true;
            }
            // The message names the holder's domain, user and machine and the lock time, formatted
            // as day, abbreviated month, year and 24-hour time. The month name follows the current
            // culture, and lock_time_utc must have a value because .Value is read.
            throw new MyUserException("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
        }
    }
}
