/*
 * Measures CPU load for the running process and for the whole machine, and keeps a cached offset
 * between local UTC and a SQL Server's UTC clock. TestCpuOverloaded ties the CPU parts together:
 * it samples process CPU through GetCpuPercentage and system CPU through GetSystemCpuPercentage.
 * When the system limit is reached, it also ranks the busiest processes with ListTopCpuProcesses,
 * then sets or resets the caller's wait handle. GetCpuPercentage keeps its previous sample in
 * instance fields, so its first call only primes them. GetSqlServerUtcNow queries the server once
 * through SqlServerUtc and afterwards adds the stored offset to local time.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using DrareVel;
using log4net;
using System.Diagnostics;
using System.Threading;
using System.Data.SqlClient;

namespace CallaBex
{
    public class ServiceCommon
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Together with g_LastCpuTime, this holds the previous sample for GetCpuPercentage; both
        /// stay null until its first call.
        /// </summary>
        public DateTime? g_LastCpuTimeChecked;
        private TimeSpan? g_LastCpuTime;
        /// <summary>
        /// Shared offset holder; GetSqlServerUtcNow locks on it for each read and write of
        /// tsLocalToSqlDiff.
        /// </summary>
        public SqlServerUtc g_SqlServerUtc = new SqlServerUtc();

        public double GetSystemCpuPercentage()
        {
            try
            {
                using (var cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", Environment.MachineName))
                {
                    // A rate counter's first NextValue only sets a baseline, so the second read
                    // after the one-second sleep gives the average over that second; each call
                    // therefore blocks about one second.
                    cpuCounter.NextValue();
                    Thread.Sleep(1000);
                    return cpuCounter.NextValue();
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            // Any failure yields 0, which callers cannot tell apart from an idle machine.
            return 0;
        }

        public int GetCpuPercentage()
        {
            try
            {
                var p = Process.GetCurrentProcess();
                // The first call only stores the baseline and falls through to return 0; later
                // calls measure the interval since the previous call.
                if (g_LastCpuTime == null)
                {
                    g_LastCpuTime = p.TotalProcessorTime;
                    g_LastCpuTimeChecked = DateTime.Now;
                }
                else
                {
                    var totalUtcDiff = (DateTime.Now - g_LastCpuTimeChecked.Value);
                    var totalCpuTimeDiff = p.TotalProcessorTime - g_LastCpuTime.Value;
                    g_LastCpuTime = p.TotalProcessorTime;
                    g_LastCpuTimeChecked = DateTime.Now;
                    // Share of total capacity across all cores, truncated. Example: 500 ms of CPU
                    // over 1000 ms on 4 cores gives 500/1000/4*100 = 12.5, returned as 12.
                    return (short)((float)totalCpuTimeDiff.TotalMilliseconds / (float)totalUtcDiff.TotalMilliseconds / Environment.ProcessorCount * 100f);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return 0;
        }

        /// <summary>
        /// With no stored offset, or when bSyncWithSql is true, this asks the server and stores
        /// server minus local UTC. Otherwise it adds the stored offset to local UTC. If the query
        /// fails, the helper leaves utcNow at local UTC and the offset is not changed.
        /// </summary>
        public DateTime GetSqlServerUtcNow(string connectionString, bool bSyncWithSql)
        {
            DateTime utcNow = DateTime.UtcNow;
            try
            {
                TimeSpan? localDiff;
                lock (g_SqlServerUtc)
                {
                    localDiff = g_SqlServerUtc.tsLocalToSqlDiff;
                }
                if (localDiff == null || bSyncWithSql)
                {
                    if (SqlServerUtc.GetSqlServerUtcHelper(connectionString, out utcNow))
                    {
                        lock (g_SqlServerUtc)
                        {
                            g_SqlServerUtc.tsLocalToSqlDiff = utcNow - DateTime.UtcNow;
                        }
                    }
                }
                else
                {
                    // Example: the server read 12:00:05 when local UTC was 12:00:00, so the offset
                    // is +5 s; a later local 12:10:00 returns 12:10:05.
                    utcNow += localDiff.Value;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return utcNow;
        }

        /// <summary>
        /// Starts the restart executable from the current assembly's directory and returns
        /// Process.Start's result. It does not wait for that program to finish, and the Process
        /// object is disposed right after starting.
        /// </summary>
        public static bool RestartOmegaService(string service, int iWait = 60)
        {
            try
            {
                using (Process newP = new Process())
                {
                    newP.StartInfo.FileName = Utilities.GetCurrentAssemblyDirectory() + "\\PelvatraOmegaRestart.exe";
                    // Quotes are removed so the name stays inside its quoted argument, and null
                    // becomes empty. Example: service My"Svc with iWait 60 gives "/service=MySvc"
                    // /wait=60.
                    newP.StartInfo.Arguments = string.Format(@"""/service={0}"" /wait={1}", (service ?? string.Empty).Replace("\"", string.Empty), iWait);
                    return newP.Start();
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Returns the name of the busiest process, without its #n suffix, and puts a ranked report
        /// of up to top entries in detail. Each counter is sampled twice, one second apart.
        /// </summary>
        public string ListTopCpuProcesses(int top, out string detail)
        {
            string topProcess = string.Empty;
            detail = string.Empty;
            var lPcps = new List<PerformanceCounter>();
            try
            {
                // Counts processes per name, so repeated names get the instance names name,
                // name#1, name#2 in listing order.
                var cntmap = new Dictionary<string, int>();
                var cpumap = new Dictionary<string, float>();
                foreach (var rawP in Process.GetProcesses().ToList())
                {
                    using (rawP)
                    {
                        var pname = rawP.ProcessName;
                        // The Idle entry is skipped because its CPU figure is idle time, not load.
                        if (string.IsNullOrEmpty(pname) || pname.ToLower() == "idle")
                            continue;
                        string instance;
                        int cnt;
                        try
                        {
                            // A name not seen yet throws KeyNotFoundException, so the catch gives
                            // the first occurrence the bare name.
                            cnt = cntmap[pname];
                            instance = string.Format("{0}#{1}", pname, cnt);
                        }
                        catch
                        {
                            cnt = 0;
                            instance = pname;
                        }
                        cntmap[pname] = ++cnt;
                        lPcps.Add(new PerformanceCounter("Process", "% Processor Time", instance, true));
                    }
                }
                foreach (var pcp in lPcps)
                {
                    try
                    {
                        // Priming pass that sets each counter's baseline; a counter that throws
                        // InvalidOperationException here is skipped.
                        pcp.NextValue();
                    }
                    catch (InvalidOperationException)
                    {
                        // can be ignored, see issue: http://stackoverflow.com/questions/21657594/i-keep-getting-invalidoperationexception-was-unhandled-by-user-code-error-w
                    }
                }
                Thread.Sleep(1000);
                foreach (var pcp in lPcps)
                {
                    try
                    {
                        // A per-process counter can exceed 100 on several cores, so it is scaled
                        // to total capacity: 200 on 4 cores becomes 50. Zero readings are left out
                        // of the ranking.
                        var cpu = pcp.NextValue() / Environment.ProcessorCount;
                        if (cpu == 0)
                            continue;
                        cpumap[pcp.InstanceName] = cpu;
                    }
                    catch (InvalidOperationException)
                    {
                        // can be ignored, see issue: http://stackoverflow.com/questions/21657594/i-keep-getting-invalidoperationexception-was-unhandled-by-user-code-error-w
                    }
                }
                var lDetail = new List<string>();
                lDetail.Add("=========================================================================");
                lDetail.Add("Process List of Top CPU Usage");
                lDetail.Add("=========================================================================");
                var cnt2 = 0;
                // Sorted by CPU, highest first; at most top lines are added.
                foreach (var pair in cpumap.OrderByDescending(d => d.Value).ToList())
                {
                    if (cnt2 >= top) break;
                    if (String.IsNullOrEmpty(topProcess))
                    {
                        topProcess = pair.Key;
                        // Strips the instance suffix, so svchost#3 becomes svchost; a '#' at index
                        // 0 is kept.
                        var iSharp = topProcess.IndexOf('#');
                        if (iSharp > 0)
                            topProcess = topProcess.Substring(0, iSharp);
                    }
                    ++cnt2;
                    lDetail.Add(string.Format("{1} - {0:n2}%", pair.Value, pair.Key));
                }
                lDetail.Add("=========================================================================");
                lDetail.Add("");
                detail = string.Join(Environment.NewLine, lDetail);
                log.Warn(detail);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            finally
            {
                // Counters are disposed even when ranking fails partway.
                foreach (var pcp in lPcps)
                    pcp.Dispose();
            }
            return topProcess;
        }

        /// <summary>
        /// Same check with every measurement output discarded.
        /// </summary>
        public bool TestCpuOverloaded(int iProcessCpuLimit, int iSystemCpuLimit, EventWaitHandle eventCpuOverloaded)
        {
            string unusedProcess, unusedDetail;
            double? unusedCpu, unusedProcCpu;
            return TestCpuOverloaded(iProcessCpuLimit, iSystemCpuLimit, eventCpuOverloaded, out unusedCpu, out unusedProcCpu, out unusedProcess, out unusedDetail);
        }

        /// <summary>
        /// A limit is checked only when it is 1–99; 0 or 100 and above disables that check and
        /// leaves its output null. Each enabled system check takes about one second, plus another
        /// second when the top processes are listed.
        /// </summary>
        public bool TestCpuOverloaded(int iProcessCpuLimit, int iSystemCpuLimit, EventWaitHandle eventCpuOverloaded, out double? systemCpu, out double? processCpu, out string topProc, out string detail, int top = 10)
        {
            var result = false;
            topProc = string.Empty;
            detail = string.Empty;
            systemCpu = null;
            processCpu = null;
            if (!result && iProcessCpuLimit > 0 && iProcessCpuLimit < 100)
            {
                var iCpu = GetCpuPercentage();
                if (iCpu >= iProcessCpuLimit)
                {
                    result = true;
                    log.WarnFormat("Process CPU usage overloaded: {0}% (> {1})", iCpu, iProcessCpuLimit);
                }
                // Reported even when below the limit; it is 0 on the first call, which only primes
                // the sample.
                processCpu = iCpu;
            }
            if (iSystemCpuLimit > 0 && iSystemCpuLimit < 100)
            {
                var systemDefaultCpu = GetSystemCpuPercentage();
                if (systemDefaultCpu >= iSystemCpuLimit)
                {
                    result = true;
                    log.WarnFormat("System CPU usage overloaded: {0:n2}% (> {1})", systemDefaultCpu, iSystemCpuLimit);
                    topProc = ListTopCpuProcesses(top, out detail);
                }
                systemCpu = systemDefaultCpu;
            }
            // The handle is set on every overloaded call. After a recovery it is reset and the
            // info line is logged once, because WaitOne(0) tests the handle without blocking.
            if (result)
                eventCpuOverloaded.Set();
            else if (eventCpuOverloaded.WaitOne(0))
            {
                eventCpuOverloaded.Reset();
                log.Info("CPU usage has come down under limit");
            }
            return result;
        }

    }

    public class SqlServerUtc
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Server UTC minus local UTC; null until the first successful query.
        /// </summary>
        public TimeSpan? tsLocalToSqlDiff;

        /// <summary>
        /// Returns true with the server's UTC in SqlUtc; on any failure, SqlUtc keeps local UTC and
        /// the result is false.
        /// </summary>
        public static bool GetSqlServerUtcHelper(string connectionString, out DateTime SqlUtc)
        {
            SqlUtc = DateTime.UtcNow;
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    using (var cmd = new SqlCommand("select GETUTCDATE()", conn))
                    {
                        // A null or non-DateTime result makes this cast throw, and that is handled
                        // like a connection failure.
                        var x = (DateTime)cmd.ExecuteScalar();
                        SqlUtc = x;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

    }

    public static class Constants
    {
        public const string systemCpuUsageLimit = "SYSTEM_CPU_USAGE_LIMIT";
        /// <summary>
        /// The default limits fall in the 1–99 range that TestCpuOverloaded accepts, so passing
        /// them enables both checks.
        /// </summary>
        public const int DefaultSystemCpuLimit = 90;
        public const string processCpuUsageLimit = "PROCESS_CPU_USAGE_THROTTLE";
        public const int DefaultProcessCpuLimit = 80;
        public const int maxCpuOverloadAllowed = 15;
        public const int maxHardCpuOverloadAllowed = 30;
    }
}
