/*
 * Runs the work-order executor either as a Topshelf service (Configure) or in console mode
 * (RunACL), and both paths call Initialize first to load PelmeRo.exe.config, create the stop event
 * and set up logging. Start launches ServiceMainProc on a background thread. Each pass of that
 * thread checks CPU load, reaps exited child processes, and scans the work-order folders for
 * cancel markers and new work-order files. It starts one executor process per work order and
 * records it in the shared dictionary. Stop signals g_eventStop and waits for the worker to set
 * g_eventStopInternal in its finally block. The worker also shuts the service down after five
 * quiet minutes with no children running.
 */
using DrareVel;
using TellaVo;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Topshelf;
using Topshelf.Runtime;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security.Principal;

namespace SelvaNix
{
    class MyService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Handles Ctrl-C in console mode by signalling a stop without restart; setting e.Cancel
        /// keeps the process alive so RunACL can wait for the worker to finish cleanup.
        /// </summary>
        private static void Console_CancelKeyPress(object sender, System.ConsoleCancelEventArgs e)
        {
            try
            {
                log.Info("Ctrl-C detected. Shutting down service");

                GlobalVariables.SignalShutDown(false);
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        private static bool ConfigureLogger()
        {
            try
            {
                string LogFile = "Warning_And_Errors\\GMSA_Executor_Warning_And_Errors.txt";

                Log4NetWrapper log4net = new Log4NetWrapper();

                // Any exception is turned into false; no caller checks the result.
                return log4net.ConfigureLog4Net(false, LogFile, true, false, false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool Initialize()
        {
            try
            {
                // Settings come from PelmeRo.exe.config in the assembly directory, not from this
                // process's own config file.
                var cfg = Utilities.GetExternalConfiguration(System.IO.Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "PelmeRo.exe.config"));

                // machine alias

                if(string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    // An alias that is already set is kept; the config only fills an empty one.
                    GlobalVariables.g_EngineAlias = cfg.AppSettings.Settings["alias"]?.Value;
                }

                // engine type - Mother, Secondary, Agent

                string sEngineTypef = cfg.AppSettings.Settings["type"]?.Value;

                // A missing type means PRIMARY_GENERATOR; matching ignores case through ToUpper,
                // so "agent" maps to OFFLOAD_GENERATOR.
                if (!string.IsNullOrEmpty(sEngineTypef))
                {
                    switch (sEngineTypef.ToUpper())
                    {
                        case "MOTHER":
                            GlobalVariables.g_eEngineType = EngineType.PRIMARY_GENERATOR;
                            break;

                        case "SECONDARY":
                            GlobalVariables.g_eEngineType = EngineType.SECONDARY_GENERATOR;
                            break;

                        case "AGENT":
                            GlobalVariables.g_eEngineType = EngineType.OFFLOAD_GENERATOR;
                            break;

                        default:
                            // The logger is configured here because the regular ConfigureLogger
                            // call comes later in this method and would be skipped by the early
                            // return.
                            ConfigureLogger();
                            log.FatalFormat("*** Invalid Generator Type: {0}", sEngineTypef);
                            return false;
                    }
                }
                else
                {
                    GlobalVariables.g_eEngineType = EngineType.PRIMARY_GENERATOR;
                }

                // process limits

                if (!int.TryParse(cfg.AppSettings.Settings["max_isolate_monitoring_process"]?.Value, out GlobalVariables.g_iMaxIsolateTEs))
                {
                    GlobalVariables.g_iMaxIsolateTEs = 30;
                }
                else if (GlobalVariables.g_iMaxIsolateTEs > 100)
                {
                    GlobalVariables.g_iMaxIsolateTEs = 100;
                }

                // Unlike the process cap, out-of-range CPU limits are reset to the default rather
                // than clamped, so "0" or "120" becomes the default and "85" is kept.
                if (!int.TryParse(cfg.AppSettings.Settings["SYSTEM_CPU_USAGE_LIMIT"]?.Value, out GlobalVariables.g_iSystemCpuLimit))
                {
                    GlobalVariables.g_iSystemCpuLimit = CallaBex.Constants.DefaultSystemCpuLimit;
                }
                else if (GlobalVariables.g_iSystemCpuLimit <= 0 || GlobalVariables.g_iSystemCpuLimit > 100)
                {
                    GlobalVariables.g_iSystemCpuLimit = CallaBex.Constants.DefaultSystemCpuLimit;
                }

                if (!int.TryParse(cfg.AppSettings.Settings["PROCESS_CPU_USAGE_THROTTLE"]?.Value, out GlobalVariables.g_iProcessCpuLimit))
                {
                    GlobalVariables.g_iProcessCpuLimit = CallaBex.Constants.DefaultProcessCpuLimit;
                }
                else if (GlobalVariables.g_iProcessCpuLimit <= 0 || GlobalVariables.g_iProcessCpuLimit > 100)
                {
                    GlobalVariables.g_iProcessCpuLimit = CallaBex.Constants.DefaultProcessCpuLimit;
                }

                // Created here because SignalShutDown and ServiceMainProc use it, so Start must
                // only run after a successful Initialize.
                GlobalVariables.g_eventStop = new EventWaitHandle(false, EventResetMode.ManualReset);

                // enforce internal LOGS folder

                string sLoggerFolder = $@"{Utilities.GetCurrentAssemblyDirectory()}\LOGS";
                // The LOGS folder is made to exist before ConfigureLogger runs.
                if (!Directory.Exists(sLoggerFolder))
                {
                    Directory.CreateDirectory(sLoggerFolder);
                }

                // initialize logger

                ConfigureLogger();

                // display values

                log.Info(Utilities.PairValues("Max Isolated Monitoring Process", GlobalVariables.g_iMaxIsolateTEs.ToString("n0")));
                log.Info(Utilities.PairValues("System CPU Usage Limit", GlobalVariables.g_iSystemCpuLimit.ToString("n0")));
                log.Info(Utilities.PairValues("Process CPU Usage Limit", GlobalVariables.g_iProcessCpuLimit.ToString("n0")));

                log.Info(Utilities.PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName));

                log.Info(Utilities.PairValues("Product Name", GlobalVariables.ProductName));
                log.Info(Utilities.PairValues("Product Version", string.Format("{0} (Build Version: {1})",
                                                                                      GlobalVariables.ProductDisplayVersion,
                                                                                      GlobalVariables.ProductVersion)));

                // The alias is logged only when it differs from the machine name, compared without
                // regard to case. Otherwise it is cleared, so children get no /engine_alias
                // argument and EngineName falls back to the machine name.
                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && String.Compare(GlobalVariables.g_EngineAlias, System.Environment.MachineName, true) != 0)
                {
                    log.Info(Utilities.PairValues("Generator Machine Name", System.Environment.MachineName));
                    log.Info(Utilities.PairValues("Generator Alias", GlobalVariables.g_EngineAlias));
                }
                else
                {
                    GlobalVariables.g_EngineAlias = string.Empty;
                }

                log.Info(Utilities.PairValues("Service Name", GlobalVariables.OmegaServiceName));
                log.Info(Utilities.PairValues("Service Display Name", GlobalVariables.OmegaServiceDisplayName));

                return true;
            }
            catch (Exception ex)
            {
                // After logging, control falls through to return false, and the caller then skips
                // hosting.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        private static bool RunTimeInit()
        {
            try
            {
                // Returns false only if first-time maintenance throws; ServiceMainProc ignores the
                // result.
                DoMaintenance(true);

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        // Ask children to exit

        private static void InformChildernToExit()
        {
            try
            {
                // Keys are copied to a list before the loop. Each live child has its process tree
                // ended before Kill is called on it. Entries stay in the dictionary, and exited
                // ones are skipped.
                lock (GlobalVariables.g_dictRunningIsoTEs)
                {
                    List<Guid> l = GlobalVariables.g_dictRunningIsoTEs.Keys.ToList();
                    foreach (Guid uuid in l)
                    {
                        Process p = GlobalVariables.g_dictRunningIsoTEs[uuid];
                        if (!p.HasExited)
                        {
                            p.TerminateProcessAndChildren(false);
                            p.Kill();
                            log.InfoFormat($"({uuid}) Terminated");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }


        // Perform maintenace task. will be called at start and once in a while

        private static void DoMaintenance(bool bFirstTime = false)
        {

        }

        /// <summary>
        /// Returns null on any read or parse failure, and also when the JSON is the literal null.
        /// The caller treats null as a bad work order. TypeNameHandling.None means embedded $type
        /// values are not used to choose types.
        /// </summary>
        private static OmegaReqWO ReadWO(string path)
        {
            try
            {
                string json = File.ReadAllText(path);

                var settings = new Newtonsoft.Json.JsonSerializerSettings
                {
                    TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None
                };

                return Newtonsoft.Json.JsonConvert.DeserializeObject<OmegaReqWO>(json, settings);
            }
            catch(Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Works in two phases, cancel markers first and then new work orders, each sorted oldest
        /// first by creation time. Matching files need a brace-enclosed part and a suffix built
        /// from the service account; for account svc1 the suffix is ".svc1.WG" and a cancel marker
        /// ends in ".svc1.WG.CANCEL".
        /// </summary>
        private static void ProcessOneFolder(string folder, ref bool bMaxReached, bool bTestMax = true)
        {
            // list user cancelling file

            //  process cancelling folders

            List<FileSystemInfo> infos = null;

            string strExtension = "." + GlobalVariables.ServiceAccount + ".WG";

            try
            {
                // get top level folders only

                DirectoryInfo di = new DirectoryInfo(folder);
                // The Where re-checks, without regard to case, that the last extension really is
                // .CANCEL.
                infos = di.GetFileSystemInfos("*{*}" + strExtension + ".CANCEL")
                    .Where(f => String.Compare(Path.GetExtension(f.FullName), ".CANCEL", true) == 0)
                    .OrderBy(f => f.CreationTimeUtc)
                    .ToList();
            }
            catch
            {
            }

            // If the folder could not be listed, infos stays null and the cancel phase is skipped.
            if (infos != null && infos.Count > 0)
            {
                foreach (FileSystemInfo info in infos)
                {
                    try
                    {
                        string CancelWOFile = info.FullName;
                        string strWOfile = null;

                        // The marker is deleted first, then the work-order file named by dropping
                        // .CANCEL, e.g. "a{x}.svc1.WG.CANCEL" gives "a{x}.svc1.WG". A work order
                        // already claimed as .tmp does not match that name, so a running child is
                        // handled by the uuid lookup below.
                        File.Delete(CancelWOFile);

                        strWOfile = CancelWOFile.Substring(0, CancelWOFile.Length - ".CANCEL".Length);
                        if (File.Exists(strWOfile))
                        {
                            File.Delete(strWOfile);
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        // If the uuid parsed from the file name is tracked, the entry is disposed
                        // and removed even when its process has already exited.
                        Guid uuid = info.FullName.ParseWOUuidByFileName();

                        lock (GlobalVariables.g_dictRunningIsoTEs)
                        {
                            if (GlobalVariables.g_dictRunningIsoTEs.ContainsKey(uuid))
                            {
                                Process p = GlobalVariables.g_dictRunningIsoTEs[uuid];
                                if (!p.HasExited)
                                {
                                    p.TerminateProcessAndChildren(false);
                                    p.Kill();
                                    log.WarnFormat($"({uuid}) CANCELLED");
                                }

                                p.Dispose();
                                GlobalVariables.g_dictRunningIsoTEs.Remove(uuid);
                            }
                        }

                    }
                    catch (MyUserException ex)
                    {
                        log.Error(ex.ExceptionToString());
                    }
                    catch (Exception)
                    {
                        log.ErrorFormat("Could not handle task cancelling request: {0}", info.FullName);
                    }
                }
            }



            infos = null;

            try
            {
                // get top level folders only

                DirectoryInfo di = new DirectoryInfo(folder);
                // The second phase keeps only names ending in the account suffix, compared in
                // lower case, so .tmp, .BAD and .CANCEL files are excluded.
                infos = di.GetFileSystemInfos("*{*}" + strExtension)
                    .Where(f => f.FullName.ToLower().EndsWith(strExtension.ToLower()))
                    .OrderBy(f => f.CreationTimeUtc)
                    .ToList();

            }
            catch
            {
            }

            if (infos == null || infos.Count <= 0)
            {
                return;
            }

            foreach (FileSystemInfo info in infos)
            {
                lock (GlobalVariables.g_dictRunningIsoTEs)
                {
                    // The cap is checked before each file. Reaching it sets bMaxReached and leaves
                    // the remaining files for a later pass.
                    if (bTestMax && GlobalVariables.g_dictRunningIsoTEs.Count >= GlobalVariables.g_iMaxIsolateTEs)
                    {
                        bMaxReached = true;
                        return;
                    }
                }

                OmegaReqWO omegaWO = ReadWO(info.FullName);

                if (omegaWO == null)
                {
                    log.ErrorFormat("Bad WO: {0}", info.FullName);
                    try
                    {
                        // Renaming to .BAD stops the file matching the suffix, so it is not
                        // retried.
                        File.Move(info.FullName, info.FullName + ".BAD");
                    }
                    catch
                    {
                    }

                    continue;
                }

                string strWOTmpPath = info.FullName + ".tmp";

                // change file name to prevent pikup again

                try
                {
                    // The rename to .tmp claims the file: if it fails, the file is skipped. The
                    // new name no longer matches later scans, and the child receives this .tmp
                    // path.
                    File.Move(info.FullName, strWOTmpPath);
                }
                catch
                {
                    continue; // em... another thread got it?
                }

                // Construct TE process

                string currentPath = Utilities.GetCurrentAssemblyDirectory();

                Process p = new Process();

                p.StartInfo.UseShellExecute = false;
                p.StartInfo.FileName = Path.Combine(currentPath, "PelvatraOmegaExecutor.exe");
                p.StartInfo.WorkingDirectory = currentPath;

                // add quote if the full path has embedded spaces

                string strWOPath;
                // Only a space triggers quoting of the path argument.
                if (strWOTmpPath.IndexOf(' ') >= 0)
                {
                    strWOPath = "\"" + strWOTmpPath + "\"";
                }
                else
                {
                    strWOPath = strWOTmpPath;
                }

                p.StartInfo.Arguments = string.Format(@"{0}", strWOPath);

                // add machine alias override

                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    // Here EngineName equals the alias, because the alias is non-empty.
                    p.StartInfo.Arguments += string.Format(@" /engine_alias:{0}", GlobalVariables.EngineName);
                }

                bool bStarted = false;
                try
                {
                    // The process is recorded only after Start returns. A duplicate uuid replaces
                    // the earlier entry, and that process is then no longer tracked.
                    bStarted = p.Start();

                    lock (GlobalVariables.g_dictRunningIsoTEs)
                    {
                        GlobalVariables.g_dictRunningIsoTEs[omegaWO.uuid] = p;
                    }

                    if (Utilities.IsCPUAffinityUsed())
                    {
                        Utilities.SetChildProcessAffinity(p);
                    }

                    log.InfoFormat("({2}) Start isolate monitoring {0} (Relator: {1})", omegaWO.nodes.FirstOrDefault()?.name, omegaWO.relator, omegaWO.uuid);
                }
                catch (Exception e)
                {
                    log.InfoFormat("Failed to start isolate monitoring {0} (Relator: {1}). Exception: {2}", omegaWO.nodes.FirstOrDefault()?.name, omegaWO.relator, e.ExceptionSimpleToString());
                    // If Start itself failed, the .tmp file is renamed back so the next pass picks
                    // it up again. If a later step threw, the file stays .tmp and the process
                    // stays tracked.
                    if (!bStarted)
                    {
                        try
                        {
                            File.Move(strWOTmpPath, info.FullName);
                        }
                        catch
                        {
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Scans each subfolder with the cap enforced and stops at the first folder that reaches
        /// it.
        /// </summary>
        private static void ProcessWOs(string engineFolder)
        {
            bool bMaxReached = false;

            try
            {
                foreach (string folder in Directory.GetDirectories(engineFolder))
                {
                    ProcessOneFolder(folder, ref bMaxReached);
                    if (bMaxReached)
                    {
                        log.InfoFormat("REACHED maximum running executor processes ({0:n0}. Throttling", GlobalVariables.g_iMaxIsolateTEs);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Passes bTestMax as false, so work orders found here are started regardless of the cap. A
        /// primary engine scans WOInputPath and its EngineName subfolder; other engine types scan
        /// every subfolder of WOInputPath.
        /// </summary>
        private static void ProcessUserRequests()
        {
            bool bMaxReached = false;

            try
            {
                if (GlobalVariables.g_eEngineType == EngineType.PRIMARY_GENERATOR)
                {
                    ProcessOneFolder(GlobalVariables.WOInputPath, ref bMaxReached, false);
                    ProcessOneFolder(Path.Combine(GlobalVariables.WOInputPath, GlobalVariables.EngineName), ref bMaxReached, false);
                }
                else
                {
                    foreach (string node_folder in Directory.GetDirectories(GlobalVariables.WOInputPath))
                    {
                        ProcessOneFolder(node_folder, ref bMaxReached, false);
                        if (bMaxReached)
                        {
                            log.InfoFormat("REACHED maximum running executor processes ({0:n0}. Throttling", GlobalVariables.g_iMaxIsolateTEs);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
        /// <summary>
        /// Reaps exited children. ExitCode is read before Dispose, so that order must stay.
        /// </summary>
        private static void MonitorWOs()
        {
            try
            {
                lock (GlobalVariables.g_dictRunningIsoTEs)
                {
                    List<Guid> l = GlobalVariables.g_dictRunningIsoTEs.Keys.ToList();
                    foreach (Guid uuid in l)
                    {
                        Process p = GlobalVariables.g_dictRunningIsoTEs[uuid];

                        if (p.HasExited)
                        {
                            GlobalVariables.g_dictRunningIsoTEs.Remove(uuid);
                            log.InfoFormat($"({uuid}) Completed with Exit Code: {p.ExitCode}");
                            p.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        private static void ServiceMainProc(object hc)
        {
            HostControl hostControl = hc as HostControl;

            try
            {
                // Reset on entry so that Stop blocks until this thread reaches its finally block.
                GlobalVariables.g_eventStopInternal.Reset();

                // Do runtime init

                RunTimeInit();

                // init time

                DateTime dtMaintenance = DateTime.Now;

                // throttling System CPU overloading monitoring interval

                DateTime dtCpuOvertest = DateTime.Now;


                // flag to mark system start empty - used for log cleaning

                Nullable<DateTime> dtStartEmpty = null;

                int sleepInterval = GlobalVariables.g_iLoopInterval;
                // WaitOne returns true once stop is signalled, which ends the loop; otherwise each
                // pass starts after the interval, e.g. 10 gives 10 s. A stop takes effect between
                // passes, not during one.
                while (!GlobalVariables.g_eventStop.WaitOne(sleepInterval * 1000))
                {

                    // test cpu loading

                    if (DateTime.Now.Subtract(dtCpuOvertest).TotalSeconds > 10)
                    {
                        GlobalVariables.g_Diagnositic.TestCpuOverloaded(GlobalVariables.g_iProcessCpuLimit, GlobalVariables.g_iSystemCpuLimit, GlobalVariables.g_eventCpuOverloaded);
                        dtCpuOvertest = DateTime.Now;
                    }


                    // An overloaded CPU skips the whole pass, including reaping, so the child
                    // count and the quiet timer are not updated.
                    if (GlobalVariables.g_eventCpuOverloaded.WaitOne(0))
                    {
                        log.Info($"SKIPPED Scanning WO files. Reason: CPU is heavily loaded");
                        continue;
                    }

                    // update task load

                    MonitorWOs();

                    // look for any WOs to serve

                    ProcessUserRequests();

                    // An offload engine scans every engine folder under WOInputPath; other engine
                    // types scan only their own EngineName folder.
                    if (GlobalVariables.g_eEngineType == EngineType.OFFLOAD_GENERATOR)
                    {
                        foreach (string engine_folder in Directory.GetDirectories(GlobalVariables.WOInputPath))
                        {
                            ProcessWOs(engine_folder);
                        }
                    }
                    else
                    {
                        ProcessWOs($"{GlobalVariables.WOInputPath}\\{GlobalVariables.EngineName}");
                    }

                    // terminate if no activity

                    lock (GlobalVariables.g_dictRunningIsoTEs)
                    {
                        // The quiet timer records when the dictionary was first seen empty and is
                        // cleared whenever any child is tracked.
                        if (GlobalVariables.g_dictRunningIsoTEs.Count > 0)
                        {
                            dtStartEmpty = null;
                        }
                        else if (!dtStartEmpty.HasValue)
                        {
                            dtStartEmpty = DateTime.Now;
                        }
                    }

                    // Checked at most once a minute, so if the dictionary emptied at time t,
                    // shutdown comes at the first minute check at or after t plus 5 minutes.
                    if (DateTime.Now.Subtract(dtMaintenance).TotalMinutes >= 1)
                    {
                        DoMaintenance();
                        dtMaintenance = DateTime.Now;

                        if (dtStartEmpty.HasValue)
                        {
                            if (DateTime.Now.Subtract(dtStartEmpty.Value).TotalMinutes >= 5)
                            {
                                log.Info("*** Maximum Quiet Time Reached *** Shutdown service");
                                GlobalVariables.SignalShutDown(false);
                            }
                        }
                    }
                }

                // Reached only when the loop exits normally; on an exception the finally block
                // still ends the process tree.
                InformChildernToExit();

            }
            catch (MyUserException ex)
            {
                log.Error(ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            finally
            {
                // Just incase we need to stay alive to clean up
                Process.GetCurrentProcess().TerminateProcessAndChildren(false, new string[0]);
                // Setting this releases the wait in Stop and in RunACL. hostControl.Stop is called
                // only when the exit did not come from Stop and a host exists, as in a quiet-time
                // shutdown or an exception.
                GlobalVariables.g_eventStopInternal.Set();
                if (!GlobalVariables.g_bNormalShutdown && hostControl != null)
                {
                    hostControl.Stop();
                }
            }
        }

        public bool Start(HostControl hostControl)
        {
            try
            {
                // A background thread, so it does not keep the process alive; Start returns at
                // once.
                Thread thread = new Thread(new ParameterizedThreadStart(ServiceMainProc))
                {
                    IsBackground = true,
                };
                thread.Start(hostControl);

                Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service starts", System.Diagnostics.EventLogEntryType.Information, 1000, GlobalVariables.OmegaServiceDisplayName, GlobalVariables.g_bRunACL);

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                hostControl.Stop();
                return false;
            }
        }

        public bool Stop(HostControl hostControl)
        {
            try
            {
                log.Info("Service is stopping...");

                // Set before signalling, so the worker's finally block does not call
                // hostControl.Stop.
                GlobalVariables.g_bNormalShutdown = true;
                // Passing the current restart flag keeps a pending restart request;
                // SignalShutDown(true) simply sets the event again.
                GlobalVariables.SignalShutDown(GlobalVariables.g_eventRestartInternal.WaitOne(0));

                bool bStopFinished = true;

                // Waits up to 30 × 3 s = 90 s, asking the host for 10 s more each round.
                // bStopFinished ends false when the worker signalled and stays true only if every
                // wait timed out, which selects the "abandoned" event-log message.
                for (int i = 0; i < 30; i++)
                {
                    hostControl.RequestAdditionalTime(TimeSpan.FromSeconds(10));
                    if (GlobalVariables.g_eventStopInternal.WaitOne(3000))
                    {
                        bStopFinished = false;
                        break;
                    }
                    log.Info("Waiting...");
                }

                if (!GlobalVariables.g_bRunACL)
                {
                    // Restarting happens only in service mode. The log is flushed before the
                    // restart flag is reset.
                    if (GlobalVariables.g_eventRestartInternal.WaitOne(0))
                    {
                        if (CallaBex.ServiceCommon.RestartOmegaService(GlobalVariables.OmegaServiceName, 60))
                        {
                            log.Info("*** Started service restarting facility");
                        }
                        else
                        {
                            log.Error("*** Failed to start service restarting facility");
                        }

                        Utilities.FlushLogger(log);
                        GlobalVariables.g_eventRestartInternal.Reset();
                    }
                }

                if (bStopFinished)
                {
                    Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped and background worker thread abandoned", System.Diagnostics.EventLogEntryType.Warning, 1001, GlobalVariables.OmegaServiceDisplayName, GlobalVariables.g_bRunACL);
                }
                else
                {
                    Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped", System.Diagnostics.EventLogEntryType.Information, 1001, GlobalVariables.OmegaServiceDisplayName, GlobalVariables.g_bRunACL);
                }

                Utilities.FlushLogger(log);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // Returns true even when an exception was logged.
            return true;
        }

        public static void Configure()
        {
            // Initialize must run before HostFactory.Run, because the service names read the alias
            // that it sets.
            if (!Initialize())
            {
                return;
            }

            HostFactory.Run(configure =>
            {
                configure.Service<MyService>(service =>
                {
                    service.ConstructUsing(s => new MyService());
                    service.WhenStarted((s, hostControl) => s.Start(hostControl));
                    service.WhenStopped((s, hostControl) => s.Stop(hostControl));
                });

                configure.SetStartTimeout(TimeSpan.FromSeconds(60));
                // The 120 s stop timeout is longer than the 90 s Stop can spend waiting for the
                // worker.
                configure.SetStopTimeout(TimeSpan.FromSeconds(120));

                configure.RunAsPrompt();

                // service specific
                configure.SetServiceName(GlobalVariables.OmegaServiceName);
                configure.SetDisplayName(GlobalVariables.OmegaServiceDisplayName);
                configure.SetDescription(GlobalVariables.OmegaServiceDescription);
            });
        }

        public static void RunACL()
        {
            if (!Initialize())
            {
                return;
            }

            System.Console.CancelKeyPress += new System.ConsoleCancelEventHandler(Console_CancelKeyPress);

            MyService omegaService = new MyService();
            // A null host means the worker never calls hostControl.Stop in console mode.
            omegaService.Start(null);

            // Waits for the stop request, then for the worker's finally block, so RunACL returns
            // only after cleanup.
            GlobalVariables.g_eventStop.WaitOne();

            GlobalVariables.g_eventStopInternal.WaitOne(); // wait for internal stop signal 

        }
    }
}
