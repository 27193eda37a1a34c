/*
 * Hosts a supervisor that starts a worker executable, restarts it every time it exits
 * unexpectedly, and on shutdown asks the children to exit, waits up to about a minute, then kills
 * any that remain. Either Topshelf (Configure) or a console mode (RunACL) drives it; both call
 * Initialize first. Start runs ServiceMainProc on a background thread. Stop, or Ctrl-C in console
 * mode, sets the stop event, and the caller then waits on the internal-stop event, which
 * ServiceMainProc sets in its finally block once the children are handled.
 */
using System;
using Topshelf;
using Topshelf.ServiceConfigurators;
using System.Reflection;
using log4net;
using System.Diagnostics;
using System.Threading;
using CallaBex;
using System.Configuration;

using System.Security.Principal;
using log4net.Config;
using DrareVel;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using PelvatraOmegaFileInfo;

namespace AOFSvc
{
    class MyService
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Setting e.Cancel keeps the process alive after Ctrl-C, so RunACL's waits can finish the
        /// orderly shutdown instead of the runtime ending the process.
        /// </summary>
        static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            try
            {
                log.Info("Ctrl-C detected. Shutting down service");

                GlobalVariables.SignalShutDown(false);

                e.Cancel = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Turns any exception from the log4net setup into a false result.
        /// </summary>
        static bool ConfigureLogger()
        {
            try
            {
                Log4NetWrapper w = new Log4NetWrapper();

                return w.ConfigureLog4Net(false, null, false, true);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Must run before anything signals shutdown or names the service. An alias from the
        /// command line wins over the "alias" app setting, and the stop event is created only after
        /// the alias is settled, because its name comes from EngineName.
        /// </summary>
        static bool Initialize()
        {
            try
            {
                if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    GlobalVariables.g_EngineAlias = ConfigurationManager.AppSettings["alias"];
                }

                // Manual-reset, initially unsignalled and named with a Global prefix, so every
                // process that opens the same name for this engine shares this stop signal.
                GlobalVariables.g_eventStop = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset, "Global\\AOFSvcSharp@" + GlobalVariables.EngineName);

                ConfigureLogger();

                log.Info(DrareVel.Utilities.PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName));
                log.Info(DrareVel.Utilities.PairValues("Product Name", GlobalVariables.ProductName));
                log.Info(DrareVel.Utilities.PairValues("Product Version", string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion)));

                // The comparison ignores case. An alias that only repeats the machine name is
                // cleared, so StartWorkerProcess does not pass it on as /ENGINE_ALIAS.
                if (!String.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && (string.Compare(GlobalVariables.g_EngineAlias, Environment.MachineName, true) != 0))
                {
                    log.Info(DrareVel.Utilities.PairValues("Generator Machine Name", Environment.MachineName));
                    log.Info(DrareVel.Utilities.PairValues("Generator Alias", GlobalVariables.g_EngineAlias));
                }
                else
                {
                    GlobalVariables.g_EngineAlias = String.Empty;
                }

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
        /// Returns false on exception rather than throwing.
        /// </summary>
        bool RunTimeInit()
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

        void DoMaintenance(bool bFirstTime = false)
        {
        }

        /// <summary>
        /// Disposes any earlier Process object before creating a new one, because
        /// MonitorWorkerProcess calls this again to restart the worker.
        /// </summary>
        static void StartWorkerProcess()
        {
            try
            {
                GlobalVariables.g_DaughterProcess?.Dispose();
                GlobalVariables.g_DaughterProcess = new Process();
                // With shell execute off, the executable path is launched directly rather than
                // through the shell.
                GlobalVariables.g_DaughterProcess.StartInfo.UseShellExecute = false;
                GlobalVariables.g_DaughterProcess.StartInfo.FileName = System.IO.Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "AOFMain.exe");

                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    // Arguments is empty on a fresh Process, so the space is only a separator if
                    // earlier arguments existed.
                    if (!string.IsNullOrEmpty(GlobalVariables.g_DaughterProcess.StartInfo.Arguments))
                    {
                        GlobalVariables.g_DaughterProcess.StartInfo.Arguments += " ";
                    }

                    GlobalVariables.g_DaughterProcess.StartInfo.Arguments += string.Format("/ENGINE_ALIAS:{0}", GlobalVariables.g_EngineAlias);
                }

                GlobalVariables.g_DaughterProcess.Start();

                log.InfoFormat("Started Daughter Process: {0} {1}", GlobalVariables.g_DaughterProcess.StartInfo.FileName, GlobalVariables.g_DaughterProcess.StartInfo.Arguments);
            }
            catch (Exception ex)
            {
                log.InfoFormat("Failed to start Daughter Process: {0} {1}", GlobalVariables.g_DaughterProcess.StartInfo.FileName, GlobalVariables.g_DaughterProcess.StartInfo.Arguments);
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);

                // If the worker cannot be launched, the whole service shuts down without
                // requesting a restart.
                GlobalVariables.SignalShutDown(false);
            }
        }

        /// <summary>
        /// Called about once a minute from ServiceMainProc's loop. It does nothing while the worker
        /// runs. An exit during shutdown is expected and leaves the worker down. Any other exit is
        /// logged to the event log and the worker is started again.
        /// </summary>
        static void MonitorWorkerProcess()
        {
            try
            {
                if (!GlobalVariables.g_DaughterProcess.HasExited)
                {
                    return;
                }

                //
                // The process terminated unexpectedly. Attempt to start it.
                //
                if (GlobalVariables.g_eventStop.WaitOne(0))
                {
                    //
                    // Unless shutdown is happening
                    //
                    return;
                }

                Utilities.WriteOmegaEventLog("Daughter Process terminated unexpectedly. Attempt to restart...", EventLogEntryType.Warning, 1000, "Argent Forecaster", GlobalVariables.g_bRunACL);

                StartWorkerProcess();
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Signals a separately named event for this engine so the child processes can stop on
        /// their own. If no process has created that event, OpenExisting throws, and the exception
        /// is only logged as a warning, so shutdown goes on.
        /// </summary>
        static void InformChildernToExit()
        {
            string strEvent = "Global\\AOFWebApiSharp@" + GlobalVariables.EngineName;

            try
            {
                using (EventWaitHandle g_eventStop = EventWaitHandle.OpenExisting(strEvent))
                {
                    if (g_eventStop != null)
                    {
                        g_eventStop.Set();
                    }
                    else
                    {
                        log.WarnFormat("Could not open event: {0}", strEvent);
                    }
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Could not open event: {0} ({1})", strEvent, ex.ExceptionSimpleToString());
            }

            return;
        }

        /// <summary>
        /// Builds the file list passed to FileListInfo.TestFileCRC. The call runs before the worker
        /// starts, so an exception here reaches ServiceMainProc's catch and the worker is never
        /// launched.
        /// </summary>
        static void TestSvcFiles()
        {
            string strAssemblyDir = Utilities.GetCurrentAssemblyDirectory() + "\\";

            string[] strListFiles =
            {
                strAssemblyDir + "AOFMain.exe"
            };

            FileListInfo.TestFileCRC(strListFiles, null);
        }

        /// <summary>
        /// hostControl is null in console mode, which turns off the host stop in the finally block.
        /// </summary>
        void ServiceMainProc(object hc)
        {
            HostControl hostControl = hc as HostControl;

            // Reset so that Stop and RunACL block until this thread finishes its cleanup.
            GlobalVariables.g_eventStopInternal.Reset();

            try
            {
                RunTimeInit();

                //Test for file's CRC before starting any program
                TestSvcFiles();

                StartWorkerProcess();

                //
                // Monitor the worker process. If it terminated unexpectedly then restart it.
                // Do a periodic maintenance at the same time
                //
                DateTime dtFrom = DateTime.Now;

                // Wakes every 10 seconds to check for stop, but only runs monitoring and
                // maintenance once at least a minute has passed. The effective period is therefore
                // 60 to 70 seconds, e.g. checks at 10, 20, …, 60 seconds trigger the first run.
                while (!GlobalVariables.g_eventStop.WaitOne(10000))
                {
                    if (DateTime.Now.Subtract(dtFrom).TotalMinutes >= 1.0)
                    {
                        dtFrom = DateTime.Now;

                        MonitorWorkerProcess();

                        DoMaintenance();
                    }
                }

                //
                // Ask the child processes to exit
                //
                InformChildernToExit();

                //
                // Wait for all child processes to terminate
                // 
                List<Process> listChildProcesses = new List<Process>();

                // A worker that already exited or never started has nothing to wait for.
                if ((GlobalVariables.g_DaughterProcess != null) && !GlobalVariables.g_DaughterProcess.HasExited)
                {
                    listChildProcesses.Add(GlobalVariables.g_DaughterProcess);
                }

                // Polls once per second for up to 60 seconds, ending early once every child has
                // exited.
                for (int iDelay = 0; iDelay < 60 && listChildProcesses.Count > 0; iDelay++)
                {
                    // Walks backwards so that RemoveAt does not shift entries the loop has yet to
                    // visit.
                    for (int i = listChildProcesses.Count - 1; i >= 0; i--)
                    {
                        if (listChildProcesses[i].HasExited)
                        {
                            listChildProcesses.RemoveAt(i);
                        }
                    }

                    Thread.Sleep(1000);
                }

                //
                // Kill the processes if they still do not terminate
                //
                foreach (Process p in listChildProcesses)
                {
                    if (!p.HasExited)
                    {
                        p.Kill();
                    }
                }
            }
            catch (MyUserException ex)
            {
                log.Error(ex.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            finally
            {
                //
                // The caller signal to exit by calling "Set" but the caller is using "WaitOne (without parameter)".
                // This service code must exit naturally.
                //
                GlobalVariables.g_eventStopInternal.Set();

                if (!GlobalVariables.g_bNormalShutdown && (hostControl != null))
                {
                    //
                    // Natural termination of the main thread doesn't cause Topshelf to exit
                    // We have to stop it, if abnormal exit
                    //
                    hostControl.Stop();
                }
            }
        }

        public bool Start(HostControl hostControl)
        {
            try
            {
                // A background thread does not keep the process alive on its own, which is why
                // Stop and RunACL wait on the internal-stop event explicitly.
                Thread t = new Thread(new ParameterizedThreadStart(ServiceMainProc));
                t.IsBackground = true;
                t.Start(hostControl);

                Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service starts", EventLogEntryType.Information, 1000, "Argent Forecaster");

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);

                // Reached only if the thread or event log call throws. With a null hostControl, as
                // in console mode, this line itself throws inside the catch.
                hostControl.Stop();

                return false;
            }
        }

        public bool Stop(HostControl hostControl)
        {
            try
            {
                log.Info("Service is stopping...");

                GlobalVariables.g_bNormalShutdown = true;
                // Passes the current restart state through, so that a pending restart request is
                // kept rather than cleared.
                GlobalVariables.SignalShutDown(GlobalVariables.g_eventRestartInternal.WaitOne(0));

                bool bEventTimedOut = true;

                // Up to 30 rounds of a 3-second wait is about 90 seconds, inside the 120-second
                // stop timeout set in Configure. Each round asks Topshelf for 10 more seconds.
                for (int i = 0; i < 30; i++)
                {
                    //
                    // Ask Topshelf for more time until our service thread exit
                    //
                    hostControl.RequestAdditionalTime(TimeSpan.FromSeconds(10));

                    if (GlobalVariables.g_eventStopInternal.WaitOne(3000))
                    {
                        bEventTimedOut = false;
                        break;
                    }
                    else
                    {
                        log.Info("Waiting...");
                    }
                }

                // A restart is handed off only when running as a service, not in console mode.
                if (!GlobalVariables.g_bRunACL && GlobalVariables.g_eventRestartInternal.WaitOne(0))
                {
                    if (ServiceCommon.RestartOmegaService(GlobalVariables.OmegaServiceName, 60))
                    {
                        log.Info("*** Started service restarting facility");
                    }
                    else
                    {
                        log.Error("*** Failed to start service restarting facility");
                    }

                    Utilities.FlushLogger(log);

                    //
                    // If process restarts then this resets to false
                    //
                    GlobalVariables.g_eventRestartInternal.Reset();
                }

                // A timeout means ServiceMainProc never finished. Because its thread is a
                // background thread, the worker cleanup it was doing may be cut off when the
                // process ends.
                if (bEventTimedOut)
                {
                    Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped and background worker thread abandoned", EventLogEntryType.Warning, 1000, "Argent Forecaster");
                }
                else
                {
                    Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped", EventLogEntryType.Information, 1000, "Argent Forecaster");
                }

                Utilities.FlushLogger(log);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return true;
        }

        /// <summary>
        /// Initialize must succeed first, because the service name, display name and stop event all
        /// depend on the settled alias.
        /// </summary>
        public static void Configure()
        {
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
                configure.SetStopTimeout(TimeSpan.FromSeconds(120));
                configure.RunAsPrompt();

                configure.SetServiceName(GlobalVariables.OmegaServiceName);
                configure.SetDisplayName(GlobalVariables.OmegaServiceDisplayName);
                configure.SetDescription(GlobalVariables.OmegaServiceDescription);
            });
        }

        /// <summary>
        /// Console mode: the same Start path with no host. It blocks first until shutdown is
        /// signalled, then until ServiceMainProc has finished waiting for or killing the child
        /// processes.
        /// </summary>
        public static void RunACL()
        {
            if (!Initialize())
            {
                return;
            }

            Console.CancelKeyPress += new ConsoleCancelEventHandler(Console_CancelKeyPress);

            MyService svc = new MyService();
            svc.Start(null);

            GlobalVariables.g_eventStop.WaitOne();

            GlobalVariables.g_eventStopInternal.WaitOne();
        }
    }
}
