using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Linq.Expressions;

using System.Data.Entity;

using WellaFen;

using RalriTor;
using DrareVel;
using RalriTor.Helper;

namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        #region "Lock Helpers"

        /// <summary>
        /// Require lock helper, returns the lock operation status for the calling process
        /// </summary>
        /// <param name="lck"></param>
        private static LockOperationStatus RequireLockHelper(STLock lck)
        {
            if (lck.status == null || lck.status.Value == LockStatus.LOCK_STATUS_FREE) return LockOperationStatus.GOT_LOCK;
            if (lck.user == Environment.UserName &&
                lck.machine == Environment.MachineName &&
                lck.domain == Environment.UserDomainName &&
                lck.process_id == System.Diagnostics.Process.GetCurrentProcess().Id)
            {
                return LockOperationStatus.GOT_LOCK;
            }

            if (lck.lock_time_utc == null) return LockOperationStatus.GOT_LOCK;

            TimeSpan ts = DateTime.UtcNow - lck.lock_time_utc.Value;
            if (ts.TotalMinutes > GlobalVariables.g_lock_stale_minutes) return LockOperationStatus.GOT_LOCK;
            return LockOperationStatus.LOCK_NOT_AVAILABLE;
        }

        /// <summary>
        /// Require lock, takes ownership of the lock object for the calling process
        /// </summary>
        /// <param name="lck"></param>
        /// <exception cref="MyUserException">Lock object is locked by other process</exception>
        private static LockOperationStatus RequireLock(STLock lck)
        {
            LockOperationStatus locStatus = RequireLockHelper(lck);
            if (locStatus == LockOperationStatus.LOCK_NOT_AVAILABLE)
            {
                throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})",
                    lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            }

            if (locStatus == LockOperationStatus.STOLE_LOCK)
            {
                log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})",
                 lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            }
            lck.status = LockStatus.LOCK_STATUS_HELD;
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            lck.user = Environment.UserName;
            lck.machine = Environment.MachineName;
            lck.domain = Environment.UserDomainName;
            lck.module = System.IO.Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().Location);
            lck.process_id = System.Diagnostics.Process.GetCurrentProcess().Id;
            lck.thread_id = System.Threading.Thread.CurrentThread.ManagedThreadId;
            lck.lock_time_utc = DateTime.UtcNow;

            return locStatus;
        }
        #endregion

        #region Get

        /// <summary>
        /// Get object by predicate
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="context">Omega database context</param>
        /// <param name="pr">Predicate</param>
        /// <param name="requireLock">True for locked access, should be paired with Set, optional default: false</param>
        public static T Get<T>(WellaFenContext context, Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
        {
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                OmegaSDKRuleTable qsrt = context.omegasdkrules.Where(pr2).FirstOrDefault();
                if (qsrt == null) return null;

                if (requireLock) throw new MyUserException("Object does not support lock:{0}", typeof(OmegaSDKRuleTable));

                return qsrt as T;
            }

            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

      

        /// <summary>
        /// Get object by predicate
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="pr">Predicate</param>
        /// <param name="requireLock">True for locked access, should be paired with Set, optional default false</param>
        public static T Get<T>(Expression<Func<T, bool>> pr, bool requireLock = false) where T : class 
        {
            using (WellaFenContext context = GetDbContext(null))
            {
                return SolraNix.PelvatraOmegaforOracle_COPIA.Get<T>(context, pr, requireLock);
            }
        }
        #endregion

        #region "Release lock helpers"
        /// <summary>
        /// Frees lock object, disabling promotion (leaving other users to acquire ownership)
        /// </summary>
        /// <param name="lck"></param>
        /// <returns>Lock object was updated and is locked or not </returns>
        private static bool FreeLock(STLock lck)
        {
            if (lck.status == null || lck.status.Value == LockStatus.LOCK_STATUS_FREE)
            {
                return false;
            }

            if (lck.user == Environment.UserName &&
                lck.machine == Environment.MachineName &&
                lck.domain == Environment.UserDomainName &&
                lck.process_id == System.Diagnostics.Process.GetCurrentProcess().Id)
            {
                lck.status = LockStatus.LOCK_STATUS_FREE;
                return true;
            }

            //should never get here
            throw new MyUserException("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})",
                lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
        }


        /// <summary>
        /// Release object lock, effectively setting it free to be locked/modified by other processes
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="pr">Predicate</param>
        /// <exception cref="MyUserException">Object does not support lock operations</exception>
        public static void ReleaseLock<T>(Expression<Func<T, bool>> pr) where T : class
        {
            using (WellaFenContext context = GetDbContext(null))
            {

                if (typeof(T) == typeof(OmegaSDKRuleTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(OmegaSDKRuleTable));
                }
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }
        #endregion

        #region Query
        /// <summary>
        /// Query objects by predicate
        /// </summary>
        /// <param name="context">Omega context</param>
        /// <param name="pr">Predicate</param>
        public static ICollection<T> Query<T>(WellaFenContext context, Expression<Func<T, bool>> pr = null) where T : class
        {
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                if (pr == null) return context.omegasdkrules.ToList() as ICollection<T>;

                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.Where(pr2).ToList() as ICollection<T>;
            }

            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Query objects by predicate
        /// </summary>
        /// <param name="pr">Predicate</param>
        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null) where T : class
        {
            using (WellaFenContext context = GetDbContext(null))
            {
                return SolraNix.PelvatraOmegaforOracle_COPIA.Query<T>(context, pr);
            }
        }
        #endregion
    }
}
