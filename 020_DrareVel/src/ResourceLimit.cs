/*
 * Reads soft and hard limits for memory and handle count from the app settings, then samples the
 * current process to decide whether the service should be recycled. The constructor loads the
 * limits through ReadConfiguration. TestMemoryHandleUsage compares the process's usage against
 * them and updates the shared consecutive-exceed counter. CheckMemoryHandleUsage turns that result
 * into a recycle decision, or otherwise clears the optional cache and forces a garbage collection.
 * A null limit turns off its check.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

namespace DrareVel
{
    public class ResourceLimit
    {
        /// <summary>
        /// Called by CheckMemoryHandleUsage just before it forces a garbage collection, when a soft
        /// limit is hit but no recycle is due.
        /// </summary>
        public delegate void ClearInternalCache();

        public int? g_iHandleLimit;
        public int? g_iMemoryLimit;
        public int? g_iHandleHardLimit;
        public int? g_iMemoryHardLimit;
        /// <summary>
        /// Number of consecutive over-limit checks tolerated before a recycle; when null,
        /// g_iExceedLimitCount is never updated.
        /// </summary>
        public int? g_iExceedLimitLimit;
        /// <summary>
        /// Goes up on each counted check that hits a soft limit and drops to zero on the first
        /// counted check that does not.
        /// </summary>
        public int g_iExceedLimitCount = 0;
        public ClearInternalCache g_fnClearInternalCache;

        public ResourceLimit(bool bUseLimitLimit = true, bool bUseDefaultHardLimit = false)
        {
            ReadConfiguration(out g_iMemoryLimit, out g_iMemoryHardLimit, out g_iHandleLimit, out g_iHandleHardLimit, bUseDefaultHardLimit);
            if (bUseLimitLimit)
            {
                string f = ConfigurationManager.AppSettings["limit_hit_count_before_recyle"];
                // A missing key makes int.Parse throw, just as non-numeric text does, so either
                // case leaves the value null.
                try
                {
                    g_iExceedLimitLimit = int.Parse(f);
                }
                catch
                {
                    g_iExceedLimitLimit = null;
                }
                // The value is logged only when it is positive; a null or non-positive value is
                // kept but not logged.
                if (g_iExceedLimitLimit > 0)
                {
                    log.Info(Utilities.PairValues("Consecutive Exceeding Limit Before Recycle", g_iExceedLimitLimit?.ToString() ?? "None"));
                }
            }
        }

        /// <summary>
        /// Each setting is parsed on its own, and a missing or non-numeric setting becomes null.
        /// Soft limits must be read before hard ones, because a hard limit's default is derived
        /// from its soft limit.
        /// </summary>
        public static void ReadConfiguration(out int? iMemoryLimit, out int? iMemoryHardLimit, out int? iHandleLimit, out int? iHandleHardLimit, bool bUseDefaultHardLimit = false)
        {
            string f = ConfigurationManager.AppSettings["process_memory_mb_limit"];
            try
            {
                iMemoryLimit = int.Parse(f);
            }
            catch
            {
                iMemoryLimit = null;
            }
            log.Info(Utilities.PairValues("Process Memory Limit (MB)", iMemoryLimit?.ToString() ?? "None"));

            f = ConfigurationManager.AppSettings["process_memory_mb_hard_limit"];
            try
            {
                iMemoryHardLimit = int.Parse(f);
            }
            catch
            {
                // The default applies only when bUseDefaultHardLimit is set and the soft limit is
                // positive; for example, a soft limit of 500 gives a hard limit of 1000.
                iMemoryHardLimit = (bUseDefaultHardLimit && iMemoryLimit > 0) ? iMemoryLimit * 2 : null;
            }
            log.Info(Utilities.PairValues("Process Memory Hard Limit (MB)", iMemoryHardLimit?.ToString() ?? "None"));

            f = ConfigurationManager.AppSettings["process_handle_limit"];
            try
            {
                iHandleLimit = int.Parse(f);
            }
            catch
            {
                iHandleLimit = null;
            }
            log.Info(Utilities.PairValues("Process Handle Limit", iHandleLimit?.ToString() ?? "None"));

            f = ConfigurationManager.AppSettings["process_handle_hard_limit"];
            try
            {
                iHandleHardLimit = int.Parse(f);
            }
            catch
            {
                iHandleHardLimit = (bUseDefaultHardLimit && iHandleLimit > 0) ? iHandleLimit * 2 : null;
            }
            log.Info(Utilities.PairValues("Process Handle Hard Limit", iHandleHardLimit?.ToString() ?? "None"));
        }

        /// <summary>
        /// Returns true when either soft limit is reached (&gt;=); bHitHardLimit is set only when
        /// usage strictly exceeds a hard limit. The usage outputs stay null for resources with no
        /// limit. Exceptions are logged and swallowed, and the flags found before the failure are
        /// returned.
        /// </summary>
        public bool TestMemoryHandleUsage(out double? dvUsedMemory, out double? dvUsedHandles, out bool bHitHardLimit, bool bDoubleCheck = false)
        {
            bool bHitSoftLimit = false;
            bHitHardLimit = false;
            dvUsedMemory = null;
            dvUsedHandles = null;
            try
            {
                using (Process p = Process.GetCurrentProcess())
                {
                    // Refresh makes the process snapshot current before its counters are read.
                    p.Refresh();
                    if (g_iMemoryLimit.HasValue)
                    {
                        // Converts bytes to MB; for example, 734003200 bytes gives 700.0.
                        dvUsedMemory = p.WorkingSet64 / 1024.0 / 1024.0;
                        if (dvUsedMemory >= (double?)g_iMemoryLimit)
                        {
                            // The hard limit is only checked once the soft limit has been reached.
                            if (g_iMemoryHardLimit.HasValue && dvUsedMemory > (double?)g_iMemoryHardLimit)
                            {
                                bHitHardLimit = true;
                                log.WarnFormat("*** Process is using memory {1:F2} MB (> {2} - Hard Limit)", p.StartInfo.FileName, dvUsedMemory, g_iMemoryHardLimit.Value);
                            }
                            else
                                log.WarnFormat("*** Process is using memory {1:F2} MB (> {2})", p.StartInfo.FileName, dvUsedMemory, g_iMemoryLimit.Value);
                            bHitSoftLimit = true;
                        }
                        else
                            log.DebugFormat("Process is using memory {1:F2} MB (< {2})", p.StartInfo.FileName, dvUsedMemory, g_iMemoryLimit.Value);
                    }
                    if (g_iHandleLimit.HasValue)
                    {
                        dvUsedHandles = p.HandleCount;
                        if (p.HandleCount >= g_iHandleLimit)
                        {
                            if (g_iHandleHardLimit.HasValue && p.HandleCount > g_iHandleHardLimit)
                            {
                                bHitHardLimit = true;
                                log.WarnFormat("*** Process is using {1} handles (> {2} - Hard Limit)", p.StartInfo.FileName, p.HandleCount, g_iHandleHardLimit.Value);
                            }
                            else
                                log.WarnFormat("*** Process is using {1} handles (> {2})", p.StartInfo.FileName, p.HandleCount, g_iHandleLimit.Value);
                            bHitSoftLimit = true;
                        }
                        else
                            log.DebugFormat("Process is using {1} handles (< {2})", p.StartInfo.FileName, p.HandleCount, g_iHandleLimit.Value);
                    }
                }
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
            finally
            {
                // Running in finally keeps the counter updated even after an exception.
                // bDoubleCheck lets a caller sample usage again without that sample counting
                // toward the consecutive streak.
                if (g_iExceedLimitLimit.HasValue && !bDoubleCheck)
                {
                    if (bHitSoftLimit)
                        g_iExceedLimitCount++;
                    else
                        g_iExceedLimitCount = 0;
                }
            }
            return bHitSoftLimit;
        }

        /// <summary>
        /// Returns true when the service should be recycled. That happens when a hard limit is
        /// exceeded, or when soft limits have been hit on more consecutive checks than
        /// g_iExceedLimitLimit; with a limit of 3, the fourth consecutive hit gives 4 &gt; 3. Any
        /// other soft hit clears the cache, forces a GC and returns false.
        /// </summary>
        public bool CheckMemoryHandleUsage(out double? dvUsedMemory, out double? dvUsedHandles)
        {
            bool bHitHardLimit;
            // bDoubleCheck is left false, so every call counts toward the consecutive-exceed
            // streak.
            if (TestMemoryHandleUsage(out dvUsedMemory, out dvUsedHandles, out bHitHardLimit))
            {
                // check hard limit w/o wait
                if (bHitHardLimit)
                {
                    log.Warn("*** RECYCLE SERVICE. Reason: Resource Usage Hits Hard Limit");
                    return true;
                }

                if (g_iExceedLimitLimit.HasValue && g_iExceedLimitCount > g_iExceedLimitLimit)
                {
                    log.WarnFormat("*** RECYCLE SERVICE. Reason: Resource Usage Limit Exceeded Consecutively More Than {0} Times", g_iExceedLimitLimit.Value);
                    return true;
                }
                else
                {
                    if (g_fnClearInternalCache != null)
                        g_fnClearInternalCache();
                    // GetTotalMemory(false) measures the managed heap without first forcing a
                    // collection, so the before and after logs show what GC.Collect freed.
                    log.InfoFormat("*** Forcing Garbage Collection (Allocated: {0:n2} MB)", GC.GetTotalMemory(false) / 1024.0 / 1024.0);
                    GC.Collect();
                    log.InfoFormat("*** Finished Garbage Collection (Allocated: {0:n2} MB)", GC.GetTotalMemory(false) / 1024.0 / 1024.0);
                }
            }
            return false;
        }
        /// <summary>
        /// Shared by the static ReadConfiguration and the instance methods, and named after this
        /// class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
