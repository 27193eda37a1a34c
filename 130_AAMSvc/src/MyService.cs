/*
 * Runs the worker executable either as a Topshelf service or directly from a console. Configure
 * and RunACL both call Initialize first. Initialize reads the alias and generator mode from app
 * settings, creates the named stop event and sets up logging. Start then runs ServiceMainProc on a
 * background thread. That thread launches the worker and polls g_eventStop every 10 seconds; about
 * once a minute it relaunches the worker if it has exited. On stop it sets the child's own named
 * event, waits up to about 60 seconds, then kills the child. Stop raises g_eventStop through
 * SignalShutDown and waits up to 90 seconds for g_eventStopInternal, then performs any requested
 * restart.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Topshelf;
using PelvatraOmegaFileInfo;
using AAMCommon;
using DrareVel;
using CallaBex;

namespace AAMSvc
{
    class MyService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// In console mode Ctrl-C requests a stop without restart. Setting e.Cancel keeps the
        /// process alive, so the worker loop can shut the child down before RunACL's waits return.
        /// </summary>
        private static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            try
            {
                log.Info("Ctrl-C detected. Shutting down service");
                GlobalVariables.SignalShutDown(false);    // Only if there's no restart
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.Message);
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        // Logger initialization
        private static bool ConfigureLogger()
        {
            // Any exception becomes false; Initialize ignores the result, so a logging failure
            // does not block start-up.
            try
            {
                Log4NetWrapper wrapper = new Log4NetWrapper();
                return wrapper.ConfigureLog4Net(bEnableRecentLogView: false, LogFile: null, bBackupLog: false, bPromptToEmailLog: true, bDrivesOnly: false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Configure service name and options
        private static bool Initialize()
        {
            try
            {
                // Engine Alias
                if (String.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    // An alias given on the command line wins; the "alias" setting is read only
                    // when none was given.
                    GlobalVariables.g_EngineAlias = ConfigurationManager.AppSettings["alias"];
                }

                // The null-conditional makes a missing key null, which falls through to NORMAL;
                // ToLower makes the match case-insensitive, e.g. "SMS" selects SMS_ENGINE.
                string strMode = ConfigurationManager.AppSettings["generator"]?.ToLower();
                if (strMode == "sms")
                {
                    GlobalVariables.g_eAAMServiceType = AAMServiceType.SMS_ENGINE;
                }
                else if (strMode == "mail")
                {
                    GlobalVariables.g_eAAMServiceType = AAMServiceType.MAIL_ENGINE;
                }
                else if (strMode == "standalone")
                {
                    GlobalVariables.g_eAAMServiceType = AAMServiceType.STANDALONE;
                }
                else
                {
                    GlobalVariables.g_eAAMServiceType = AAMServiceType.NORMAL;
                }

                // The event is named per engine, e.g. "Global\AAMSvcSharp@SRV01", so instances
                // with different aliases on one machine get separate stop events, while any
                // process opening the same name shares it.
                string strEventName = "Global\\AAMSvcSharp@" + GlobalVariables.EngineName;
                GlobalVariables.g_eventStop = new EventWaitHandle(false, EventResetMode.ManualReset, strEventName);

                // Runs after the alias and mode are set, because the wrapper's GetEngineName reads
                // EngineName.
                ConfigureLogger();

                log.Info(Utilities.PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName, 40));
                log.Info(Utilities.PairValues("Product Name", GlobalVariables.ProductName, 40));
                log.Info(Utilities.PairValues("Product Version", string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion), 40));

                // An alias equal to the machine name, compared case-insensitively, is cleared, so
                // names and the worker arguments behave as if no alias were given. For example,
                // alias "srv01" on host SRV01 compares equal and becomes empty.
                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && (string.Compare(GlobalVariables.g_EngineAlias, System.Environment.MachineName, true) != 0))
                {
                    log.Info(Utilities.PairValues("Generator Machine Name", System.Environment.MachineName, 40));
                    log.Info(Utilities.PairValues("Generator Alias", GlobalVariables.g_EngineAlias, 40));
                }
                else
                {
                    GlobalVariables.g_EngineAlias = string.Empty;
                }

                return true;
            }
            catch (Exception ex)
            {
                // After a failure the method returns false, and Configure and RunACL return
                // without starting anything.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        // Runtime Initialization
        private static bool RunTimeInit()
        {
            try
            {
                DoMaintenance(bFirstTime: true);

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }


        private static void DoMaintenance(bool bFirstTime = false)
        {
            return;
        }

        /// <summary>
        /// Launches the executable chosen by AAMServiceProcess from the assembly's directory,
        /// appending "/ENGINE_ALIAS:EAST" when the alias is EAST. A launch failure requests a
        /// shutdown without restart, which ends the worker loop.
        /// </summary>
        private static void StartWorkerProcess()
        {
            try
            {
                GlobalVariables.g_DaughterProcess?.Dispose();
                GlobalVariables.g_DaughterProcess = new Process();
                GlobalVariables.g_DaughterProcess.StartInfo.UseShellExecute = false;
                GlobalVariables.g_DaughterProcess.StartInfo.FileName = System.IO.Path.Combine(Utilities.GetCurrentAssemblyDirectory(), GlobalVariables.AAMServiceProcess);
                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    if (!string.IsNullOrEmpty(GlobalVariables.g_DaughterProcess.StartInfo.Arguments))
                    {
                        GlobalVariables.g_DaughterProcess.StartInfo.Arguments += @" ";
                    }
                    GlobalVariables.g_DaughterProcess.StartInfo.Arguments += String.Format(@"/ENGINE_ALIAS:{0}", GlobalVariables.g_EngineAlias);
                }
                GlobalVariables.g_DaughterProcess.Start();
                log.InfoFormat(@"Started Daughter Process: {0} {1}", GlobalVariables.g_DaughterProcess.StartInfo.FileName, GlobalVariables.g_DaughterProcess.StartInfo.Arguments);

            }
            catch (Exception ex)
            {
                log.InfoFormat(@"Failed to start Daughter Process: {0} {1}", GlobalVariables.g_DaughterProcess.StartInfo.FileName, GlobalVariables.g_DaughterProcess.StartInfo.Arguments);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                GlobalVariables.SignalShutDown(false);
            }
        }

        /// <summary>
        /// Called about once a minute. It does nothing while the worker is still running, and
        /// otherwise writes a warning event and launches a fresh worker.
        /// </summary>
        private static void MonitorWorkerProcess()
        {
            try
            {
                if (!GlobalVariables.g_DaughterProcess.HasExited)
                {
                    return;
                }

                if (GlobalVariables.g_eventStop.WaitOne(0))
                {
                    return; // Service stopping, daughter process may have exited due errors
                }

                Utilities.WriteOmegaEventLog(@"Daughter Process terminated unexpectedly. Attempt to restart...", EventLogEntryType.Warning, 1000,
                    @"Pelvatra Alert Mechanism", GlobalVariables.g_bRunACL);

                StartWorkerProcess();

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the child's named event, chosen by engine type, e.g. a mail engine on SRV01 uses
        /// "Global\AAMMailSharp@SRV01". OpenExisting throws when no such event exists; that is
        /// logged as a warning, and ServiceMainProc still waits for the child and kills it.
        /// </summary>
        private static void InformChildernToExit()
        {
            const string BaseMainName = @"Global\AAMWebApiSharp@";

            string Event;
            switch (GlobalVariables.g_eAAMServiceType)
            {
                case AAMServiceType.MAIL_ENGINE:
                    Event = @"Global\AAMMailSharp@" + GlobalVariables.EngineName;
                    break;
                case AAMServiceType.SMS_ENGINE:
                    Event = @"Global\AAMSMSSharp@" + GlobalVariables.EngineName;
                    break;
                default:
                    Event = BaseMainName + GlobalVariables.EngineName;
                    break;
            }

            try
            {
                using (EventWaitHandle h = EventWaitHandle.OpenExisting(Event))
                {
                    if (h != null)
                    {
                        h.Set();
                    }
                    else
                    {
                        log.WarnFormat("Could not open event: {0}", Event);
                    }
                }
            }
            catch (Exception e)
            {
                log.WarnFormat("Could not open event: {0} ({1})", Event, e.ExceptionSimpleToString());   // Log on info level
            }
        }

        /// <summary>
        /// Checks the CRC of the worker executable only, and runs before StartWorkerProcess
        /// launches it.
        /// </summary>
        private static void TestSvcFiles()
        {
            string CurrentDirectory = Utilities.GetCurrentAssemblyDirectory() + @"\";

            List<string> FilesToTest = new List<string>
            {
                CurrentDirectory + GlobalVariables.AAMServiceProcess
            };
            // Test CRC
            FileListInfo.TestFileCRC(FilesToTest.ToArray(), null);
        }

        // Service main procedure, loop to do stuff if not stopping, called from a new thread
        private static void ServiceMainProc(object hc)
        {
            // A 10-second wait with a 1-minute check means monitoring runs on the first wake at
            // least a minute after the last check, roughly every sixth timeout.
            const int iTimeOut = 10000; // 10 second;
            const int iTestMinute = 1;  // 1 minute

            HostControl hostControl = hc as HostControl;

            // Marks the loop as running, so Stop's wait blocks until the finally block sets the
            // event again on every exit path.
            GlobalVariables.g_eventStopInternal.Reset();

            try
            {
                RunTimeInit();

                TestSvcFiles();

                StartWorkerProcess();

                DateTime LastTime = DateTime.Now;
                while (!GlobalVariables.g_eventStop.WaitOne(iTimeOut))
                {
                    if (DateTime.Now.Subtract(LastTime).TotalMinutes >= iTestMinute)
                    {
                        LastTime = DateTime.Now;

                        MonitorWorkerProcess();

                        DoMaintenance();
                    }
                }

                // The child is asked to exit before the wait and kill below, giving it a chance to
                // finish cleanly.
                InformChildernToExit();

                List<Process> KillerList = new List<Process>();
                
                if ((GlobalVariables.g_DaughterProcess != null) && !GlobalVariables.g_DaughterProcess.HasExited)
                {
                    KillerList.Add(GlobalVariables.g_DaughterProcess);
                }

                // Up to 60 rounds of one second each drop processes that have exited, so a child
                // still running after about 60 seconds is killed below.
                for (int iExitCount = 0; (iExitCount < 60) && (KillerList.Count > 0); iExitCount++)
                {
                    for (int i = KillerList.Count - 1; i >= 0; i--)
                    {
                        if (KillerList[i].HasExited)
                        {
                            KillerList.RemoveAt(i);
                        }
                    }

                    Thread.Sleep(1000);
                }

                foreach (Process p in KillerList)
                {
                    if (!p.HasExited)
                    {
                        p.Kill();
                    }
                }
            }
            catch (MyUserException uexc)
            {
                log.Error(uexc.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            finally
            {
                GlobalVariables.g_eventStopInternal.Set();

                // When the loop ended without Stop, as after a failed worker launch, the thread
                // asks the host to stop the service; hostControl is null in console mode.
                if (!GlobalVariables.g_bNormalShutdown && (hostControl != null))
                {
                    hostControl.Stop();
                }

            }
        }

        // Service Start
        public bool Start(HostControl hostControl)
        {
            // The thread is a background thread, so it does not keep the process alive by itself.
            // hostControl is passed as the thread argument and is null when RunACL calls Start.
            Thread t = new Thread(ServiceMainProc) { IsBackground = true };
            try
            {
                t.Start(hostControl);
                Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service starts",
                    EventLogEntryType.Information, 1000, "Pelvatra Alert Mechanism", bLogOnly: false);
                return true;
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
                hostControl.Stop();
                return false;
            }
        }

        // Service Stop
        public bool Stop(HostControl hostControl)
        {
            try
            {
                log.Info("Service is stopping...");

                // Set before the stop is signalled, so ServiceMainProc's finally block does not
                // call hostControl.Stop a second time.
                GlobalVariables.g_bNormalShutdown = true;
                // Passes the current restart flag through, so a restart requested earlier is kept
                // rather than dropped.
                GlobalVariables.SignalShutDown(GlobalVariables.g_eventRestartInternal.WaitOne(0));

                // Ask for extra time as this thread waits for all others to terminate gracefully
                const int iCheckIntervalMilliseconds = 3000;
                // 90000 / 3000 gives 30 checks. Each check asks the host for 3 + 7 = 10 more
                // seconds, which covers its own 3-second wait.
                const int iTimeToForceAbort = 90000;
                const int iChecksBeforeForceAbort = iTimeToForceAbort / iCheckIntervalMilliseconds;

                bool bAbandoned = true;
                for (int i = 0; i < iChecksBeforeForceAbort; i++)
                {
                    hostControl.RequestAdditionalTime(TimeSpan.FromSeconds(iCheckIntervalMilliseconds / 1000 + 7));
                    if (GlobalVariables.g_eventStopInternal.WaitOne(iCheckIntervalMilliseconds))
                    {
                        bAbandoned = false;
                        break; // Signalled to stop, or shut down normally
                    }

                    log.Info("Waiting...");
                }

                // The service restart happens only when running as a service. The restart event is
                // reset afterwards, so a later stop does not restart again.
                if (!GlobalVariables.g_bRunACL && GlobalVariables.g_eventRestartInternal.WaitOne(0))
                {
                    if (ServiceCommon.RestartOmegaService(GlobalVariables.OmegaServiceName, 60))
                    {
                        log.Info(@"*** Started service restarting facility");
                    }
                    else
                    {
                        log.Error(@"*** Failed to start service restarting facility");
                    }

                    Utilities.FlushLogger(log, false);
                    GlobalVariables.g_eventRestartInternal.Reset();
                }

                // bAbandoned stays true when all 30 waits time out, meaning the worker thread
                // never reported that it had finished.
                if (bAbandoned)
                {
                    Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped and background worker thread abandoned",
                        EventLogEntryType.Warning, 1000, @"Pelvatra Alert Mechanism", bLogOnly: false);
                }
                else
                {
                    Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped",
                        EventLogEntryType.Information, 1000, @"Pelvatra Alert Mechanism", bLogOnly: false);
                }

                Utilities.FlushLogger(log, false);

            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }

            return true;
        }

        /// <summary>
        /// The service name, display name and description are read after Initialize has fixed the
        /// type and alias. The 120-second stop timeout leaves room for Stop's 90-second wait.
        /// </summary>
        public static void Configure()
        {
            if (!Initialize())
            {
                return; // Service not configured
            }

            HostFactory.Run(configure =>
            {
                configure.Service<MyService>(service =>
                {
                    service.ConstructUsing(s => new MyService());                               // Contruct service
                    service.WhenStarted((s, hostControl) => s.Start(hostControl));              // Start
                    service.WhenStopped((s, hostControl) => s.Stop(hostControl));               // Stop
                });

                configure.SetStartTimeout(TimeSpan.FromSeconds(60));
                configure.SetStopTimeout(TimeSpan.FromSeconds(120));
                configure.RunAsPrompt();

                configure.SetServiceName(GlobalVariables.OmegaServiceName);
                configure.SetDisplayName(GlobalVariables.OmegaServiceDisplayName);
                configure.SetDescription(GlobalVariables.OmegaServiceDescription);
            });
        }

        /// <summary>
        /// Console mode: Stop is never called here. The method returns only after g_eventStop is
        /// set and the worker thread has signalled g_eventStopInternal from its finally block.
        /// </summary>
        public static void RunACL()
        {
            if (!Initialize())
            {
                return; // Service not configured
            }

            Console.CancelKeyPress += new ConsoleCancelEventHandler(Console_CancelKeyPress);

            MyService ms = new MyService();
            ms.Start(null);

            GlobalVariables.g_eventStop.WaitOne();
            GlobalVariables.g_eventStopInternal.WaitOne();
        }

    }
}
