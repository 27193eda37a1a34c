/*
 * Takes or releases a named lock that is shared through a database table, with one row per product
 * and lock name. The constructor inserts a row when none exists. It takes over a row that is free,
 * already held by this engine, or held by another engine but stale, and it backs off when another
 * engine holds a fresh one. Each write is conditional and is retried with a pause between
 * attempts. Unlock deletes the row only while this instance still owns it. Dispose calls Unlock,
 * so a using block holds the lock for its scope.
 */
using System;
using System.Threading;
using System.Diagnostics;
using ZalriLix;
using log4net;
using DrareVel;
using System.Reflection;
using ArgentGSO_DATA.Models;
using System.Linq.Expressions;

namespace VelvaLor
{
    public abstract class ClusterLockBase : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// True only after this instance's insert or conditional update changed at least one row;
        /// callers should check it before doing guarded work.
        /// </summary>
        public bool bLocked;
        /// <summary>
        /// Holds this engine's name once the lock is taken, or the other holder's name when a fresh
        /// foreign lock made the constructor give up.
        /// </summary>
        public string lockOwner;
        public DateTime lockUtc;
        bool bToLock;
        string lockName = string.Empty;
        /// <summary>
        /// The loops run from 0 to this value inclusive, so the default of 3 gives four attempts.
        /// </summary>
        int iRetryAttempt = 3;
        /// <summary>
        /// Pause in milliseconds passed to Thread.Sleep after each failed attempt.
        /// </summary>
        int iPauseAfterRetry = 1000;

        public ClusterLockBase(string name, bool bToLock, int iStaleMinutes, int iRetryAttempt = 3, int iPauseAfterRetry = 1000)
        {
            try
            {
                this.iRetryAttempt = iRetryAttempt;
                this.iPauseAfterRetry = iPauseAfterRetry;
                lockName = name;

                this.bToLock = bToLock;
                if (!bToLock)
                {
                    this.bLocked = false;
                    return;
                }

                string product = GetProductName();
                string engine = GetEngineName();
                // Read once before the loop, so every attempt stamps and compares against the same
                // time.
                DateTime utcNow = GetSqlServerUtcNow();

                for (int iAttempt = 0; iAttempt <= iRetryAttempt; iAttempt++)
                {
                    ClusterLockTable reg;

                    try
                    {
                        // A failed read counts as a used attempt and is retried after the pause.
                        reg = PelvatraGSO_COPIA.Get<ClusterLockTable>(r => r.product == product && r.lock_name == name);
                    }
                    catch
                    {
                        Thread.Sleep(iPauseAfterRetry);
                        continue;
                    }

                    if (reg == null)
                    {
                        reg = new ClusterLockTable
                        {
                            product = product,
                            lock_name = name,
                            lock_owner = engine,
                            lock_utc = utcNow
                        };

                        lock (IpcLock)
                        {
                            try
                            {
                                // If another engine inserts the same row first, this add fails or
                                // changes no rows, and the next attempt finds that row and takes
                                // the ownership path.
                                if (PelvatraGSO_COPIA.Add(reg, null) > 0)
                                {
                                    this.bLocked = true;
                                    this.lockOwner = engine;
                                    this.lockUtc = utcNow;
                                    break;
                                }
                            }
                            catch
                            {
                                ;
                            }
                        }

                        Thread.Sleep(iPauseAfterRetry);
                        continue;
                    }

                    if (!String.IsNullOrEmpty(reg.lock_owner) && reg.lock_owner != engine)
                    {
                        // A null time or a year of 2020 or earlier counts as unusable, so the row
                        // is taken over with no log.
                        if (reg.lock_utc != null && reg.lock_utc.Value.Year > 2020)
                        {
                            // Example: with iStaleMinutes 10, a row stamped 8 minutes ago is
                            // respected and the constructor returns unlocked, while one stamped 12
                            // minutes ago is stale and taken over.
                            if ((utcNow - reg.lock_utc.Value).TotalMinutes <= iStaleMinutes)
                            {
                                this.lockOwner = reg.lock_owner;
                                this.lockUtc = reg.lock_utc.Value;
                                this.bLocked = false;
                                return;
                            }

                            string message = string.Format("Found stale cluster lock '{0}' owned by {1} and locked at {2}", name, reg.lock_owner, reg.lock_utc == null ? null : reg.lock_utc.Value.ToLocalTime().ToString("dd MMM yyyy HH:mm:ss"));
                            // This uses the local clock rather than utcNow, and it only picks the
                            // log level.
                            if (reg.lock_utc != null && (DateTime.UtcNow - reg.lock_utc.Value).TotalSeconds < 60)
                            {
                                log.Debug(message);
                            }
                            else
                            {
                                log.Warn(message);
                            }
                        }
                    }

                    lock (IpcLock)
                    {
                        try
                        {
                            // Acts as a compare-and-swap. The row changes only if its owner still
                            // matches the value just read, so if two engines take over at once,
                            // only one update affects a row.
                            if (PelvatraGSO_COPIA.Update<ClusterLockTable>((context, e) =>
                            {
                                e.lock_owner = engine;
                                e.lock_utc = utcNow;
                            },
                            e => (e.uuid == reg.uuid && e.lock_owner == reg.lock_owner), null) > 0)
                            {
                                this.bLocked = true;
                                this.lockOwner = engine;
                                this.lockUtc = utcNow;
                                break;
                            }
                        }
                        catch
                        {
                            ;
                        }
                    }

                    Thread.Sleep(iPauseAfterRetry);
                }
            }
            catch (Exception ex)
            {
                // Exceptions end the attempt silently, so bLocked keeps its last value, which is
                // false unless it was set earlier.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return;
        }

        /// <summary>
        /// Returns true when nothing is held, when the row is gone or now belongs to someone else,
        /// or after a successful delete. It returns false only when every attempt failed or an
        /// exception escaped.
        /// </summary>
        public bool Unlock()
        {
            try
            {
                if (!this.bLocked)
                    return true;

                string product = GetProductName();

                for (int iAttempt = 0; iAttempt <= iRetryAttempt; iAttempt++)
                {
                    ClusterLockTable reg;

                    try
                    {
                        reg = PelvatraGSO_COPIA.Get<ClusterLockTable>(r => r.product == product && r.lock_name == lockName);
                    }
                    catch
                    {
                        Thread.Sleep(iPauseAfterRetry);
                        continue;
                    }

                    // A row with another owner means the lock was taken over as stale, so it is
                    // treated as already released and is never deleted.
                    if (reg == null || reg.lock_owner != this.lockOwner)
                    {
                        this.bLocked = false;
                        return true;
                    }

                    lock (IpcLock)
                    {
                        try
                        {
                            if (PelvatraGSO_COPIA.Delete<ClusterLockTable>(r => r.uuid == reg.uuid, null) > 0)
                            {
                                this.bLocked = false;
                                this.lockOwner = string.Empty;
                                return true;
                            }
                        }
                        catch
                        {
                            ;
                        }
                    }

                    Thread.Sleep(iPauseAfterRetry);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ClusterLockBase()
        {
            // Passes false so that the finalizer makes no database calls, and an undisposed lock
            // is left in place until it goes stale.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Unlock();
        }


        /// <summary>
        /// Serializes the database writes made through this instance only.
        /// </summary>
        private readonly object IpcLock = new object();
        protected abstract string GetEngineName();
        protected abstract string GetProductName();
        /// <summary>
        /// Time source for both stamping rows and measuring staleness, so all engines comparing
        /// against a row should use the same clock.
        /// </summary>
        protected abstract DateTime GetSqlServerUtcNow();
    }
}
