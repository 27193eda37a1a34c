/*
 * Runs a configured command-line program as a child ("daughter") process, either as a Windows
 * service hosted by Topshelf or in the console when started with /ACL or RUN. MainHelper parses
 * the arguments and calls RunACL or Configure, and both of these first run Initialize, which reads
 * App.config, sets up logging and checks the program path. Start launches ServiceMainProc on a
 * background thread. That thread starts the daughter, restarts it and runs maintenance jobs about
 * once a minute, and on shutdown asks the daughter to exit or kills it, then waits for it. The
 * threads coordinate through GlobalVariables: g_eventStop requests the stop, g_eventStopInternal
 * reports that the worker thread has finished, and g_eventRestartInternal tells Stop to restart
 * the service.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Topshelf;
using log4net;
using log4net.Core;
using System.Threading;
using static DrareVel.Utilities;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Configuration;
using DrareVel;
using CallaBex;
using PelvatraRTCore;
using System.Reflection;

namespace DravaZa
{
    /// <summary>
    /// Process-wide state shared by MyService, Program and Log4NetWrapper; MainHelper and
    /// Initialize fill most of it before the worker thread starts.
    /// </summary>
    static class GlobalVariables
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stays null until Initialize creates it, so SignalShutDown and the worker loop depend on
        /// Initialize having run first; being manual-reset, once set it releases every current and
        /// later waiter.
        /// </summary>
        public static EventWaitHandle g_eventStop = null;
        /// <summary>
        /// Starts signaled so Stop does not wait if the worker never ran; ServiceMainProc resets it
        /// on entry and sets it in its finally block, and Stop and RunACL wait on it to know
        /// cleanup of the daughter is over.
        /// </summary>
        public static EventWaitHandle g_eventStopInternal = new EventWaitHandle(true, EventResetMode.ManualReset);
        /// <summary>
        /// Used as a flag rather than for waiting: SignalShutDown(true) sets it, Stop tests it with
        /// WaitOne(0), and in service mode restarts the service and then resets it.
        /// </summary>
        public static EventWaitHandle g_eventRestartInternal = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Set by Stop before signalling; the worker's finally calls hostControl.Stop only while
        /// this is false, so a worker that ends on its own stops the host, but one ended by Stop
        /// does not re-enter the stop.
        /// </summary>
        public static bool g_bNormalShutdown = false;
        /// <summary>
        /// True when /ACL or RUN is passed; it selects console mode, skips the service restart in
        /// Stop and is passed to WriteOmegaEventLog when the daughter is restarted.
        /// </summary>
        public static bool g_bRunACL = false;
        public static int g_iCacheRetireMinute = 60;
        public static String g_DebugLevel = String.Empty;

        /// <summary>
        /// Absolute path of the daughter program after Initialize, which resolves a relative
        /// setting against the assembly directory; it also serves as the shutdown program when only
        /// shutdown arguments are configured.
        /// </summary>
        public static String g_CLIPath = String.Empty;
        public static String g_CLIParam = String.Empty;
        /// <summary>
        /// When both the shutdown path and parameters are empty, stopping the daughter means
        /// terminating its process tree; otherwise InformChildernToExit runs this command.
        /// </summary>
        public static String g_ShutdownPath = String.Empty;
        public static String g_ShutdownParam = String.Empty;
        /// <summary>
        /// The current child; StartWorkerProcess disposes and replaces it on every start, and null
        /// means no start has happened yet, which the stop and start callbacks treat as nothing to
        /// do.
        /// </summary>
        public static Process g_DaughterProcess = null;
        public static List<MaintenaceJob> g_MaintenanceJobs = null;

        /// <summary>
        /// Comes from /ENGINE_ALIAS: (upper-cased) or the alias setting; Initialize clears it when
        /// it equals the machine name, ignoring case, so on machine HOST1 the alias "host1" becomes
        /// empty.
        /// </summary>
        public static string g_EngineAlias = String.Empty;
        public static String g_ServiceName = "PelvatraSvcWrapper";
        public static String g_ServiceDisplayName = "DravaZa";
        public static String g_ServiceDescription = "Service wrapper converting CLI to Windows service";

        /// <summary>
        /// Falls back to the machine name when no alias is set.
        /// </summary>
        public static string EngineName
        {
            get { return (String.IsNullOrEmpty(g_EngineAlias) ? System.Environment.MachineName : g_EngineAlias); }
        }
        /// <summary>
        /// Name given to Topshelf and used to build the log file and maintenance JSON names; it is
        /// computed on every read, so its value follows later changes Initialize makes to
        /// g_ServiceName and g_EngineAlias.
        /// </summary>
        public static String OmegaServiceName
        {
            get { return DrareVel.Utilities.GetServiceInternalString(g_ServiceName, g_EngineAlias); }
        }
        public static String OmegaServiceDisplayName
        {
            get { return DrareVel.Utilities.GetServiceDisplayString(g_ServiceDisplayName, g_EngineAlias); }
        }
        public static String OmegaServiceDescription
        {
            get { return g_ServiceDescription; }
        }
        public static String ProductName
        {
            get { return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product; }
        }
        /// <summary>
        /// Build version of the entry assembly, as opposed to the fixed display string below.
        /// </summary>
        public static String ProductVersion
        {
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }
        public static String ProductDisplayVersion
        {
            get { return "2.2A-2607-A"; }
        }

        // This method cannot be attributed "Conditional"
        
        // We don"t know exactly the reason for shutdown but since it is always done internally by the program -- so it is not out of band.
        // When it is out of band, you terminate the process being debugged explicitly.
        // So this just simplifies the inevitable call outs to find who initiate the shutdown
        // (I don"t know how else to find that out)      
        public static void SignalShutDown(bool bRestart, 
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0,
            [System.Runtime.CompilerServices.CallerMemberName]  string caller = null,
            [System.Runtime.CompilerServices.CallerFilePath]    string path   = null)
        {
            // The restart flag is set before g_eventStop, so any code woken by the stop event
            // already sees the restart request.
            if (bRestart)
            {
                log.WarnFormat("**** Set flag to restart service");
                g_eventRestartInternal.Set();
            }

            // The caller attributes fill line, member and file path at compile time, so a call
            // from StartWorkerProcess in Program.cs logs "Program: StartWorkerProcess"; the plain
            // message covers callers that pass empty values explicitly.
            if (String.IsNullOrEmpty(caller) || String.IsNullOrEmpty(path))
                log.Warn("*** EXIT EVENT SIGNALLED");
            else
                log.Warn("*** EXIT EVENT SIGNALLED at line " + lineNumber + 
                    " (" + System.IO.Path.GetFileNameWithoutExtension(path) + ": " + caller + ")");

            // Needs g_eventStop created by Initialize; setting it ends the worker loop and
            // releases RunACL's first wait.
            g_eventStop.Set();
        }
    }

    /// <summary>
    /// Topshelf service object: Start and Stop are the host callbacks, and the static members hold
    /// initialization, the worker thread and daughter process handling.
    /// </summary>
    class MyService
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MyService()
        {
        }

        public bool Start(HostControl hostControl)
        {
            try
            {
                // Start returns at once while the worker runs; as a background thread it does not
                // keep the process alive, and the HostControl is passed so the worker can stop the
                // host if it ends on its own.
                Thread runThread = new Thread(ServiceMainProc)
                {
                    IsBackground = true
                };
                runThread.Start(hostControl);

                // Event id 1000 marks the start; it is written once the thread is launched,
                // regardless of how the worker later fares.
                DrareVel.Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service starts", EventLogEntryType.Information, 1000, GlobalVariables.OmegaServiceDisplayName,
                    false);
                
                return true;
            }
            catch(Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // A failed start asks the host to stop and returns false so Topshelf reports the
                // start as failed.
                hostControl.Stop();
                return false;
            }
        }

        public bool Stop(HostControl hostControl)
        {
            try
            {
                log.Info("Service is stopping...");
                // Must come before signalling so the worker's finally block sees a normal shutdown
                // and does not call hostControl.Stop itself.
                GlobalVariables.g_bNormalShutdown = true;
                // Passes the current restart flag through so an earlier restart request is kept;
                // WaitOne(0) tests it without blocking.
                GlobalVariables.SignalShutDown(GlobalVariables.g_eventRestartInternal.WaitOne(0));

                // Stays true unless the worker reports completion; each of the 30 rounds asks the
                // service manager for 10 more seconds and waits up to 3 seconds, so the wait lasts
                // about 90 seconds at most.
                bool bAbandoned = true;
                for (int i = 0; i < 30; i++)
                {
                    hostControl.RequestAdditionalTime(TimeSpan.FromSeconds(10));

                    // if the background worker thread finishes, we are done
                    if(GlobalVariables.g_eventStopInternal.WaitOne(3000))
                    {
                        bAbandoned = false;
                        break;
                    }

                    log.Info("Waiting...");
                }

                // if little but important facility is still running and we are told to restart, restart the service context

                if (!GlobalVariables.g_bRunACL)
                {
                    // Only in service mode; console mode has no Topshelf host to restart. The flag
                    // is reset afterwards so it does not carry into the next stop.
                    if (GlobalVariables.g_eventRestartInternal.WaitOne(0))
                    {
                        if (ServiceCommon.RestartOmegaService(GlobalVariables.OmegaServiceName))
                            log.Info("*** Started service restarting facility");
                        else
                            log.Error("*** Failed to start service restarting facility");

                        // Flushes the restart result to the log before the service goes down.
                        FlushLogger(log);
                        GlobalVariables.g_eventRestartInternal.Reset();
                    }
                }

                // Both outcomes use event id 1001; an abandoned worker is logged as a warning.
                if (!bAbandoned)
                    DrareVel.Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + 
                        " Service is stopped", EventLogEntryType.Information, 1001, GlobalVariables.OmegaServiceDisplayName,
                    false);
                else
                    DrareVel.Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName +
                        " Service is stopped and background worker thread abandoned", EventLogEntryType.Warning, 1001, GlobalVariables.OmegaServiceDisplayName,
                    false);

                FlushLogger(log);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // Always reports success, even after an exception, so Topshelf carries on with the
            // stop.
            return true;
        }

        /// <summary>
        /// Registered only in console mode by RunACL.
        /// </summary>
        private static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            try
            {
                log.Info("Ctrl-C detected. Shutting down service");

                // actually we can exploit the unhandled special exit but for the sake of robustness, we mustn"t assume it is tripped.

                GlobalVariables.SignalShutDown(false);

                // Cancelling keeps Ctrl-C from ending the process at once, so RunACL can wait
                // until the worker has dealt with the daughter.
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Turns any exception from the wrapper into false; Initialize ignores the result, so a
        /// logging setup failure does not stop startup.
        /// </summary>
        private static bool ConfigureLogger()
        {
            try
            {
                Log4NetWrapper log4NetWrapper = new Log4NetWrapper();
                // The log file path comes from Log4NetWrapper.GetLogFilePath, which uses
                // OmegaServiceName, so Initialize calls this only after the alias and service_name
                // have been read.
                return log4NetWrapper.ConfigureLog4Net(false, null, false, true, false);
            }
            catch (Exception)
            {
                return false;
            }
        }    

        /// <summary>
        /// For an OmegaServiceName of "My Svc" this gives "my_svc_maintenance.json".
        /// </summary>
        private static String GetMaintTaskJson()
        {
            return (GlobalVariables.OmegaServiceName.Replace(' ', '_') + "_maintenance.json").ToLower();
        }

        /// <summary>
        /// Writes a sample job list beside the assembly under the JSON name plus ".tmpl", and only
        /// when that file is missing, so an existing template is never overwritten and is never
        /// read as the live job file.
        /// </summary>
        private static void PrepareSampleMaintenance()
        {
            String strFile = DrareVel.Utilities.GetCurrentAssemblyDirectory() + "\\" + GetMaintTaskJson() + ".tmpl";

            if (!File.Exists(strFile))
            {
                List<MaintenaceJob> SampleMaint = new List<MaintenaceJob> {
                    new MaintenaceJob()
                    {
                        CLI = "C:\\Program Files (x86)\\Certbot\\bin\\certbot.exe",
                        Arguments = "renew",
                        IntervalType = MaintenaceJob.MaintenaceJobInterval.DAY,
                        Interval = 1,
                        MaxWaitSeconds = 60,
                        RestartDaughter = true,
                        PauseSecondsBeforeRestart = 30
                    }
                };

                // TypeNameHandling.Objects writes a $type entry for each object, and null
                // properties are left out.
                string json = JsonConvert.SerializeObject(SampleMaint, Formatting.Indented, new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    NullValueHandling = NullValueHandling.Ignore
                });

                System.IO.File.WriteAllText(strFile, json);

                log.InfoFormat("Generated {0}", System.IO.Path.GetFileName(strFile));
            }
        }

        /// <summary>
        /// Order matters: the alias and service_name must be set before ConfigureLogger because
        /// they name the log file, and a false result makes Configure and RunACL return without
        /// starting anything.
        /// </summary>
        private static bool Initialize()
        {
            String strFile;

            try
            {
                // An alias from the command line wins over the alias setting.
                if (String.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    GlobalVariables.g_EngineAlias = ConfigurationManager.AppSettings["alias"];
                }

                // Created fresh and unsignaled here; SignalShutDown and the worker loop need it to
                // exist.
                GlobalVariables.g_eventStop = new EventWaitHandle(false, EventResetMode.ManualReset);

                // The log directory sits under the assembly directory, matching the relative
                // "LOGS\\" path in GetLogFilePath.
                String strLogDir = DrareVel.Utilities.GetCurrentAssemblyDirectory() + "\\" + "LOGS";

                if (!Directory.Exists(strLogDir))
                {
                    Directory.CreateDirectory(strLogDir);
                }

                // the log file is named after the service
                strFile = ConfigurationManager.AppSettings["service_name"];
                if (!String.IsNullOrEmpty(strFile))
                {
                    GlobalVariables.g_ServiceName = strFile;
                }

                ConfigureLogger();

                log.Info(PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName));
                log.Info(PairValues("Product Name", GlobalVariables.ProductName));
                log.Info(PairValues("Product Version", String.Format("{0} (Build Version: {1})",
                    GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion)));

                // An alias equal to the machine name, ignoring case, counts as no alias, so the
                // names built from it fall back to their defaults.
                if (!String.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && 
                    String.Compare(GlobalVariables.g_EngineAlias, Environment.MachineName, true) != 0)
                {
                    log.Info(PairValues("Generator Machine Name", Environment.MachineName));
                    log.Info(PairValues("Generator Alias", GlobalVariables.g_EngineAlias));
                }
                else
                {
                    GlobalVariables.g_EngineAlias = String.Empty;
                }

                // A relative value such as "tool\\x.exe" becomes "<assembly
                // directory>\\tool\\x.exe"; a missing setting or missing file ends initialization
                // with false.
                strFile = ConfigurationManager.AppSettings["program"];
                if (String.IsNullOrEmpty(strFile))
                {
                    log.Fatal("Missing CLI Path in App.config");
                    return false;
                }

                if (Path.IsPathRooted(strFile))
                    GlobalVariables.g_CLIPath = strFile;
                else
                    GlobalVariables.g_CLIPath = DrareVel.Utilities.GetCurrentAssemblyDirectory() + "\\" + strFile;
                if (!File.Exists(GlobalVariables.g_CLIPath))
                {
                    log.FatalFormat("No CLI Found: {0}", GlobalVariables.g_CLIPath);
                    return false;
                }

                // May be null when the setting is absent; it is passed to the daughter unchanged.
                GlobalVariables.g_CLIParam = ConfigurationManager.AppSettings["arguments"];

                log.Info(PairValues("Service Name", GlobalVariables.OmegaServiceName));

                strFile = ConfigurationManager.AppSettings["service_display_name"];
                if (!String.IsNullOrEmpty(strFile))
                {
                    GlobalVariables.g_ServiceDisplayName = strFile;
                }
                log.Info(PairValues("Service Display Name", GlobalVariables.OmegaServiceDisplayName));

                strFile = ConfigurationManager.AppSettings["service_description"];
                if (!String.IsNullOrEmpty(strFile))
                {
                    GlobalVariables.g_ServiceDescription = strFile;
                }
                log.Info(PairValues("Service Description", GlobalVariables.OmegaServiceDescription));

                strFile = ConfigurationManager.AppSettings["shut_down_cli"];
                if (!String.IsNullOrEmpty(strFile))
                {
                    GlobalVariables.g_ShutdownPath = strFile;
                }

                strFile = ConfigurationManager.AppSettings["shut_down_args"];
                if (!String.IsNullOrEmpty(strFile))
                {
                    GlobalVariables.g_ShutdownParam = strFile;
                }

                // Logs the effective shutdown command: the file name of shut_down_cli, or of the
                // daughter program when only arguments are set, followed by the arguments; with
                // neither set, stopping means terminating the process.
                if (!String.IsNullOrEmpty(GlobalVariables.g_ShutdownPath) || 
                    !String.IsNullOrEmpty(GlobalVariables.g_ShutdownParam))
                {
                    strFile = Path.GetFileName(String.IsNullOrEmpty(GlobalVariables.g_ShutdownPath)? 
                        GlobalVariables.g_CLIPath : GlobalVariables.g_ShutdownPath);
                    if (!String.IsNullOrEmpty(GlobalVariables.g_ShutdownParam))
                    {
                        strFile = strFile + " " + GlobalVariables.g_ShutdownParam;
                    }
                    log.Info(PairValues("Shutdown Command", strFile));
                }
                else
                {
                    log.Info(PairValues("Shutdown Command", "{Terminate Process}"));
                }

                PrepareSampleMaintenance();

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Runs the maintenance jobs once when the worker starts; exceptions are logged and turned
        /// into false, which ServiceMainProc does not check, so the worker goes on to start the
        /// daughter.
        /// </summary>
        private static bool RunTimeInit()
        {
            try
            {
                DoMaintenance(true);
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Stop callback for maintenance jobs. It asks the daughter to exit, polls for up to
        /// PauseSecondsBeforeRestart seconds in one-second steps, then kills it and polls the same
        /// time again. With 30 this is up to 30 seconds for a clean exit and 30 after the kill, and
        /// with 0 HasExited is checked without waiting.
        /// </summary>
        private static void StopDaughterProcess(int PauseSecondsBeforeRestart)
        {
            if (GlobalVariables.g_DaughterProcess == null)
                return;

            log.Warn("*** Attempt to stop daughter process");
            // When no shutdown command is configured, this call already terminates the daughter
            // and its children.
            InformChildernToExit();

            for (int i = 0; i < PauseSecondsBeforeRestart; i++)
            {
                if (GlobalVariables.g_DaughterProcess.WaitForExit(1000))
                    break;
            }

            if (!GlobalVariables.g_DaughterProcess.HasExited)
            {
                log.Warn("*** Daughter process kill signalled but it is still running. Terminate it");
                // Process.Kill() without arguments ends only the daughter itself, unlike
                // TerminateProcessAndChildren used elsewhere.
                GlobalVariables.g_DaughterProcess.Kill();

                for (int i = 0; i < PauseSecondsBeforeRestart; i++)
                {
                    if (GlobalVariables.g_DaughterProcess.WaitForExit(1000))
                        break;
                }
            }

            log.Warn("*** Daughter process stopped");
        }

        /// <summary>
        /// Start callback for maintenance jobs: it starts a new daughter only if one was started
        /// before and has since exited.
        /// </summary>
        private static void StartDaughterProcess()
        {
            if (GlobalVariables.g_DaughterProcess == null)
                return;

            if (GlobalVariables.g_DaughterProcess.HasExited)
                StartWorkerProcess();
            else
                log.Warn("*** Daughter process is still running");
        }

        private static void DoMaintenance(bool bFirstTime = false)
        {
            // Passes the job file name along with the stop and start callbacks that the jobs use
            // around their work.
            MaintenaceJob.DoMaintenance(GetMaintTaskJson(), StopDaughterProcess, StartDaughterProcess);
        }

        private static void StartWorkerProcess()
        {
            try
            {
                // Disposes the previous Process object before replacing it, since each start needs
                // a new one.
                GlobalVariables.g_DaughterProcess?.Dispose();
                GlobalVariables.g_DaughterProcess = new Process();
                // The program is run directly without the shell, and its working directory is set
                // to the program's own folder so its relative paths resolve there.
                GlobalVariables.g_DaughterProcess.StartInfo.UseShellExecute = false;
                GlobalVariables.g_DaughterProcess.StartInfo.FileName = GlobalVariables.g_CLIPath;
                GlobalVariables.g_DaughterProcess.StartInfo.Arguments = GlobalVariables.g_CLIParam;
                GlobalVariables.g_DaughterProcess.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(GlobalVariables.g_CLIPath);
                GlobalVariables.g_DaughterProcess.Start();

                log.InfoFormat("Started Daughter Process: {0} {1}", 
                    GlobalVariables.g_DaughterProcess.StartInfo.FileName,
                    GlobalVariables.g_DaughterProcess.StartInfo.Arguments);
            }
            catch (Exception ex)
            {
                log.InfoFormat("Failed to start Daughter Process: {0} {1}",
                    GlobalVariables.g_DaughterProcess.StartInfo.FileName,
                    GlobalVariables.g_DaughterProcess.StartInfo.Arguments);

                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // Failing to start the daughter shuts down the whole wrapper.
                GlobalVariables.SignalShutDown(false);
            }
        }

        /// <summary>
        /// Called about once a minute from the worker loop; it restarts a daughter that has exited
        /// and writes event id 1002.
        /// </summary>
        private static void MonitorWorkerProcess()
        {
            try
            {
                if (!GlobalVariables.g_DaughterProcess.HasExited)
                    return;

                // Skips the restart when a stop is already under way, so a daughter that exited
                // during shutdown is not brought back.
                if (GlobalVariables.g_eventStop.WaitOne(0))
                    return; // just to be safe !


                DrareVel.Utilities.WriteOmegaEventLog(
                    String.Format("Daughter Process '{0}' terminated unexpectedly. Attempt to restart...",
                                Path.GetFileName(GlobalVariables.g_DaughterProcess.StartInfo.FileName)), 
                                EventLogEntryType.Warning, 1002, GlobalVariables.OmegaServiceDisplayName, GlobalVariables.g_bRunACL);

                StartWorkerProcess();
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);

                return;
            }

        }

        /// <summary>
        /// Runs the configured shutdown command and does not wait for it to finish. The finally
        /// block terminates the daughter and its children when no command is configured, when the
        /// shutdown program is missing, when Start returns false or when starting it throws.
        /// </summary>
        private static void InformChildernToExit()
        {
            bool bShutdownDone = false; 

            try
            {
                // With neither setting present this returns at once, and the finally block does
                // the termination.
                if (String.IsNullOrEmpty(GlobalVariables.g_ShutdownPath) &&
                    String.IsNullOrEmpty(GlobalVariables.g_ShutdownParam))
                    return;

                using (Process process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    if (String.IsNullOrEmpty(GlobalVariables.g_ShutdownPath))
                        process.StartInfo.FileName = GlobalVariables.g_CLIPath;
                    else
                    {
                        String shutdownCLI;
                        if (Path.IsPathRooted(GlobalVariables.g_ShutdownPath))
                            shutdownCLI = GlobalVariables.g_ShutdownPath;
                        else
                            shutdownCLI = DrareVel.Utilities.GetCurrentAssemblyDirectory() + "\\" + GlobalVariables.g_ShutdownPath;

                        if (!File.Exists(shutdownCLI))
                        {
                            log.WarnFormat("*** Missing Shutdown CLI: {0}", shutdownCLI);
                            return;
                        }

                        process.StartInfo.FileName = shutdownCLI;
                    }

                    process.StartInfo.Arguments = GlobalVariables.g_ShutdownParam;
                    process.StartInfo.WorkingDirectory = Path.GetDirectoryName(process.StartInfo.FileName);
                    // True only means a new process was started; the command's own outcome is not
                    // awaited.
                    if (process.Start())
                    {
                        bShutdownDone = true;
                    }

                    return;
                }
            }
            finally
            {
                // Runs on every return path, including exceptions, and skips the kill when the
                // daughter has already exited.
                if (!bShutdownDone && GlobalVariables.g_DaughterProcess != null &&
                    !GlobalVariables.g_DaughterProcess.HasExited)
                    DrareVel.Utilities.TerminateProcessAndChildren(
                        GlobalVariables.g_DaughterProcess, true);
            }
        } 

        /// <summary>
        /// Worker thread body. It starts the daughter, monitors it until a stop is requested, then
        /// shuts it down and waits for it, and finally signals completion.
        /// </summary>
        private static void ServiceMainProc(object hc)
        {          
            HostControl hostControl = hc as HostControl;

            // Reset before any work so that Stop waits for this thread's cleanup.
            GlobalVariables.g_eventStopInternal.Reset();

            try
            {
                RunTimeInit();

                StartWorkerProcess();

                // On some embeded system, this gets too rare. Change from 60s to 10s along with the check interval
                DateTime monitorTimer = DateTime.Now;
                // Wakes every 10 seconds to react quickly to a stop, but monitors and runs
                // maintenance only once a minute has passed: with the timer at 0, the wakes at 10
                // to 50 seconds do nothing and the one at 60 runs both.
                while (!GlobalVariables.g_eventStop.WaitOne(10000))
                {
                    if ((DateTime.Now - monitorTimer).TotalMinutes >= 1)
                    {
                        MonitorWorkerProcess();
                        DoMaintenance();
                        monitorTimer = DateTime.Now;
                    }
                }

                // This must be done synchronously here because when the service is stopped, the class object will be destroyed
                // so it will have no chance to get to the relevant statements
                // We let the shared master to terminte Daughter together to avoid toppling the other other processes
                // dependents on the Daugher.
                InformChildernToExit();

                // wait until daughter exits. Sometimes the daughter exits and then completes the rest of the cleanup
                // leaving the global repository in an inconsistent state. So we MUST wait before completing. 
                List<Process> liDaughters = new List<Process>();

                // Only a daughter that is still running is waited for; the loop checks once a
                // second for up to about 60 seconds, removing entries in reverse so the indexes
                // stay valid.
                if (GlobalVariables.g_DaughterProcess != null && !GlobalVariables.g_DaughterProcess.HasExited)
                    liDaughters.Add(GlobalVariables.g_DaughterProcess);

                for (int i = 0; i < 60 && liDaughters.Count > 0; i++)
                {
                    for (int j = liDaughters.Count - 1; j >= 0; j--)
                        if (liDaughters[j].HasExited)
                            liDaughters.RemoveAt(j);

                    Thread.Sleep(1000);
                }

                // A daughter still running after the wait is terminated together with its
                // children.
                foreach (Process p in liDaughters)
                    if (!p.HasExited)
                        DrareVel.Utilities.TerminateProcessAndChildren(p, true);

                return;
            }
            catch (MyUserException uex)
            {
                // MyUserException is logged by message only, without a stack trace.
                log.Error(uex.Message);
                return;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);

                return;
            }
            finally
            {
                // Releases Stop and RunACL; when the worker ended without a normal shutdown, such
                // as after a failed daughter start, it asks the host to stop, while in console
                // mode hostControl is null and this is skipped.
                GlobalVariables.g_eventStopInternal.Set();

                if(!GlobalVariables.g_bNormalShutdown && hostControl != null)
                    hostControl.Stop();
            }
        }

        /// <summary>
        /// Service mode: Initialize runs first so the service name, display name and description
        /// are settled before Topshelf uses them.
        /// </summary>
        public static void Configure()
        {
            if (!Initialize())
                return;

            HostFactory.Run(configure =>
            {  
                configure.Service<MyService>(
                    service =>
                    {
                        service.ConstructUsing(s => new MyService());
                        service.WhenStarted((s, hostControl) => s.Start(hostControl));
                        service.WhenStopped((s, hostControl) => s.Stop(hostControl));
                    });

                // The 120-second stop timeout leaves room for Stop's wait of up to about 90
                // seconds.
                configure.SetStartTimeout(TimeSpan.FromSeconds(60));
                configure.SetStopTimeout(TimeSpan.FromSeconds(120));

                // Prompts for the account credentials when the service is installed.
                configure.RunAsPrompt();
                
                configure.SetServiceName(GlobalVariables.OmegaServiceName);
                configure.SetDisplayName(GlobalVariables.OmegaServiceDisplayName);
                configure.SetDescription(GlobalVariables.OmegaServiceDescription);

            });
        }

        /// <summary>
        /// Console mode: Start(null) means the worker never calls hostControl.Stop. It waits first
        /// for the stop request, from Ctrl-C or SignalShutDown, and then for the worker to finish
        /// with the daughter. The restart flag is not acted on here.
        /// </summary>
        public static void RunACL()
        {
            if (!Initialize())
                return;

            Console.CancelKeyPress += new ConsoleCancelEventHandler(Console_CancelKeyPress);

            MyService ms = new MyService();
            ms.Start(null);

            GlobalVariables.g_eventStop.WaitOne();

            GlobalVariables.g_eventStopInternal.WaitOne();
        }
    }

    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        static void Main(string[] args)
        {
            // The assembly resolve hook is installed before MainHelper runs, so assemblies that
            // MainHelper references are loaded through the hook.
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            MainHelper(args);
        }

        static void MainHelper(string[] args)
        {

            try
            {
                // Arguments are matched case-insensitively, and the alias is upper-cased, so
                // "/engine_alias:abc" sets "ABC"; other arguments are ignored here.
                foreach (string arg in args)
                {
                    if (arg.ToUpper() == "/ACL")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (arg.ToUpper() == "RUN")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (arg.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    {
                        GlobalVariables.g_EngineAlias = arg.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                    }
                }

                // Any of /ACL or RUN selects console mode; otherwise Topshelf takes over.
                if (GlobalVariables.g_bRunACL == true)
                {
                    MyService.RunACL();
                }
                else
                {
                    MyService.Configure();
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }

    /// <summary>
    /// Supplies product, version, engine name and log path to the shared logging setup;
    /// GetLogFilePath turns a service name of "My Svc" into "LOGS\\My_Svc_Log.txt", relative to the
    /// LOGS folder that Initialize creates.
    /// </summary>
    class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), 
                typeof(AssemblyProductAttribute), false)).Product;
        }

        public override string GetProductVersion()
        {
            return String.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion,
                    GlobalVariables.ProductVersion);
        }

        protected override string GetEngineName()
        {
            return GlobalVariables.EngineName;
        }

        public override bool IsServiceCode()
        {
            return true;
        }

        protected override String GetLogFilePath()
        {
            return "LOGS\\" + GlobalVariables.OmegaServiceName.Replace(' ', '_') + "_Log.txt";
        }
    }
}
