/*
 * Runs a list of external command-line jobs, each on its own schedule measured from its last run,
 * from a JSON file beside the assembly. DoMaintenance loads the list and passes each job to Test,
 * which checks whether the job is due, may call the stop delegate, launches the command, waits a
 * bounded time, logs its output and stamps LastRunTime. After the pass, the start delegate runs if
 * any due job asked for a restart, and the list is written back so the new run times persist.
 * PrepareSampleMaintenance writes a one-job template when none exists.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace DrareVel
{
    public class MaintenaceJob
    {
        public const string MaintTaskJson = "maintenance.json";
        /// <summary>
        /// Environment variables such as %SYSTEMROOT% are expanded at launch, and the expanded
        /// path's directory becomes the working directory.
        /// </summary>
        public string CLI { get; set; }
        public string Arguments { get; set; }
        /// <summary>
        /// Unit for Interval; any value outside these three falls to the minute branch in Test.
        /// </summary>
        public enum MaintenaceJobInterval { MINUTE, HOUR, DAY };
        public MaintenaceJobInterval IntervalType { get; set; }
        /// <summary>
        /// Compared with &gt;=, so with HOUR and 1 a job last run 59 minutes ago gives TotalHours
        /// 0.98 and is skipped, while 0 makes a job due on every pass.
        /// </summary>
        public int Interval { get; set; }
        /// <summary>
        /// Waited in one-second steps; zero or less means no wait at all, so a still-running
        /// process is terminated at once.
        /// </summary>
        public int MaxWaitSeconds { get; set; }
        public bool RestartDaughter { get; set; }
        public int PauseSecondsBeforeRestart { get; set; }
        /// <summary>
        /// Null means never run, so the job is due on its first pass; the null-ignoring serializer
        /// leaves it out of the file until set.
        /// </summary>
        public DateTime? LastRunTime { get; set; }

        /// <summary>
        /// Returns true only when the job was due and its process was launched and collected;
        /// bRestartDaughter is shared by all jobs of one pass, so the stop delegate is called at
        /// most once, by the first due job with RestartDaughter set.
        /// </summary>
        public bool Test(ref bool bRestartDaughter, StopDaughterProcess stopDaughterProc)
        {
            // Taken before the launch, so LastRunTime records the start and the next interval is
            // measured from it, not from the finish.
            DateTime now = DateTime.Now;
            bool run = false;
            if (LastRunTime == null)
            {
                run = true;
            }
            else
            {
                TimeSpan diff = now - (DateTime)LastRunTime;

                switch (IntervalType)
                {
                    case MaintenaceJobInterval.DAY:
                        run = diff.TotalDays >= Interval;
                        break;
                    case MaintenaceJobInterval.HOUR:
                        run = diff.TotalHours >= Interval;
                        break;
                    case MaintenaceJobInterval.MINUTE:
                    default:
                        run = diff.TotalMinutes >= Interval;
                        break;
                }
            }
            if (run)
            {
                if (RestartDaughter)
                {
                    if (!bRestartDaughter)
                    {
                        bRestartDaughter = true;

                        if (null != stopDaughterProc)
                        {
                            stopDaughterProc(PauseSecondsBeforeRestart);
                        }
                    }
                }

                // If launching throws, LastRunTime stays unchanged and the job is due again next
                // pass, but a stop already requested keeps bRestartDaughter true.
                try
                {
                    using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
                    {
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.FileName = Environment.ExpandEnvironmentVariables(CLI);
                        proc.StartInfo.Arguments = Arguments;
                        proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(proc.StartInfo.FileName);
                        proc.StartInfo.RedirectStandardOutput = true;
                        proc.StartInfo.RedirectStandardError = true;
                        proc.Start();

                        log.ErrorFormat("STARTED maintenace job: {0} {1}", CLI, Arguments);

                        string sOut = String.Empty;
                        string sErr = String.Empty;
                        // Both pipes are drained asynchronously before waiting, so a child that
                        // writes a lot cannot block on a full pipe while it is being waited for.
                        var outTask = proc.StandardOutput.ReadToEndAsync();
                        var errTask = proc.StandardError.ReadToEndAsync();
                        for (int i = 0; i < MaxWaitSeconds; i++)
                        {
                            if (proc.WaitForExit(1000))
                            {
                                break;
                            }
                        }
                        // Reached either by early exit from the loop or after MaxWaitSeconds polls
                        // without exit.
                        if (!proc.HasExited)
                        {
                            log.WarnFormat("*** TIMEOUT running maintenance job");
                            Utilities.TerminateProcessAndChildren(proc, true, null, null, true, 3);
                        }
                        else
                        {
                            log.WarnFormat("*** COMPLETED maintenance job");
                        }
                        // Result blocks until each stream reaches its end.
                        sOut += outTask.Result;
                        sOut = sOut.Trim();
                        if (!String.IsNullOrEmpty(sOut))
                        {
                            log.InfoFormat("Output:" + Environment.NewLine + sOut);
                        }
                        sErr += errTask.Result;
                        sErr = sErr.Trim();
                        if (!String.IsNullOrEmpty(sErr))
                        {
                            log.InfoFormat("Error:" + Environment.NewLine + sErr);
                        }
                        // Set after a timeout too, so a killed job counts as run and waits a full
                        // interval.
                        LastRunTime = now;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Failed to run maintenace job: {0} {1} ({2})", CLI, Arguments, ex.ExceptionSimpleToString());
                }
            }
            return false;
        }
        public static void PrepareSampleMaintenance(string maintTaskJson)
        {
            // The ".tmpl" suffix keeps the sample apart from the live file, and an existing
            // template is never overwritten.
            string sample = Utilities.GetCurrentAssemblyDirectory() + "\\" + maintTaskJson + ".tmpl";
            if (!File.Exists(sample))
            {
                var rec = new MaintenaceJob()
                {
                    CLI = "%SYSTEMROOT%\\system32\\tasklist.exe",
                    Arguments = "/v",
                    IntervalType = MaintenaceJobInterval.HOUR,
                    Interval = 1,
                    MaxWaitSeconds = 60,
                    RestartDaughter = false,
                    PauseSecondsBeforeRestart = 10
                };
                var samples = new List<MaintenaceJob>() { rec };
                // Objects type handling writes $type entries, matching the settings
                // ReadMaintenanceJobs uses to read the list back.
                var jsonList = JsonConvert.SerializeObject(samples, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    NullValueHandling = NullValueHandling.Ignore
                });

                File.WriteAllText(sample, jsonList);
                log.InfoFormat("Generated {0}", Path.GetFileName(sample));
            }
        }
        public MaintenaceJob()
        {
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Returns null both for a missing file and for one that fails to parse, which
        /// DoMaintenance treats like an empty list.
        /// </summary>
        private static List<MaintenaceJob> ReadMaintenanceJobs(string maintTaskJson)
        {
            string file = Utilities.GetCurrentAssemblyDirectory() + "\\" + maintTaskJson;
            if (File.Exists(file))
            {
                try
                {
                    return JsonConvert.DeserializeObject<List<MaintenaceJob>>(File.ReadAllText(file), new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.Objects
                    });
                }
                catch
                {
                    log.WarnFormat("Bad File Format: {0}", file);
                }
            }
            return null;
        }

        /// <summary>
        /// One maintenance pass; any exception is logged as fatal and not rethrown, so the caller
        /// continues.
        /// </summary>
        public static void DoMaintenance(string maintTaskJson, StopDaughterProcess stopDaughterProc,
            StartDaughterProcess startDaughterProc)
        {
            try
            {
                List<MaintenaceJob> jobs = ReadMaintenanceJobs(maintTaskJson);
                if (null != jobs && jobs.Count > 0)
                {
                    bool anyrun = false;
                    bool restartDaughter = false;
                    foreach (MaintenaceJob job in jobs)
                    {
                        if (job.Test(ref restartDaughter, stopDaughterProc))
                        {
                            anyrun = true;
                        }
                    }
                    // Called once, after every job has been tested, so all due jobs have finished
                    // or timed out before the start delegate runs.
                    if (restartDaughter)
                    {
                        if (null != startDaughterProc)
                        {
                            startDaughterProc();
                        }
                    }

                    // Rewritten only when some job ran, to persist the new LastRunTime values; if
                    // no job ran, the file is left untouched.
                    if (anyrun)
                    {
                        string file = Utilities.GetCurrentAssemblyDirectory() + "\\" + maintTaskJson;
                        var jsonList = JsonConvert.SerializeObject(jobs, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings
                        {
                            TypeNameHandling = TypeNameHandling.Objects,
                            NullValueHandling = NullValueHandling.Ignore
                        });
                        File.WriteAllText(file, jsonList);
                        log.InfoFormat("Updated: {0}", Path.GetFileName(file));
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                     MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }
}
