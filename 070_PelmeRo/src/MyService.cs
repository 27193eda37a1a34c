/*
 * PelmeRo.MyService: the Omega service (Topshelf; /ACL or RUN runs it at the console). It keeps the generator's programs
 * running as its engine type (PelmeRo.exe.config "type": MOTHER, SECONDARY or AGENT) implies: the daughter (the
 * engine, beside this program) on every generator; the SIEM main beside it on a primary or secondary generator; the
 * alert manager's and the Forecaster's mains in their homes (the registry's HOME_PATH the setup writes) on a primary.
 * A program that ends unexpectedly is started again at the next check (each minute); on stop each is asked to end
 * through its stop event, then ended after a minute.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DrareVel;
using log4net;
using TellaVo;
using Topshelf;

namespace PelmeRo
{
    class MyService
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static string Home => Utilities.GetCurrentAssemblyDirectory();

        // Engine type, alias and homes of the kept programs; false: the service is not configured
        static bool Initialize()
        {
            try
            {
                if (String.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    GlobalVariables.g_EngineAlias = ConfigurationManager.AppSettings["alias"]?.ToUpper();
                if (String.Compare(GlobalVariables.g_EngineAlias, Environment.MachineName, true) == 0)
                    GlobalVariables.g_EngineAlias = String.Empty;
                GlobalVariables.g_eventStop = new EventWaitHandle(false, EventResetMode.ManualReset, DrareVel.Constants.PelvatraOmegaServiceEventName + "@" + GlobalVariables.EngineName);
                new Log4NetWrapper().ConfigureLog4Net();

                string type = ConfigurationManager.AppSettings["type"] ?? "MOTHER";
                switch (type.ToUpper())
                {
                    case "MOTHER": GlobalVariables.g_eEngineType = EngineType.PRIMARY_GENERATOR; break;
                    case "SECONDARY": GlobalVariables.g_eEngineType = EngineType.SECONDARY_GENERATOR; break;
                    case "AGENT": GlobalVariables.g_eEngineType = EngineType.OFFLOAD_GENERATOR; break;
                    default:
                        log.FatalFormat("*** Invalid Generator Type: {0}", type);
                        return false;
                }
                GlobalVariables.g_MotherEngine = ConfigurationManager.AppSettings["mother"] ?? String.Empty;

                log.Info(Utilities.PairValues("Product Name", GlobalVariables.ProductName));
                log.Info(Utilities.PairValues("Product Version", string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion)));
                log.Info(Utilities.PairValues("Generator", GlobalVariables.EngineName));
                log.Info(Utilities.PairValues("Generator Type", type.ToUpper()));

                if (GlobalVariables.g_eEngineType == EngineType.PRIMARY_GENERATOR)
                {
                    GlobalVariables.g_AAM_share = HomeOf(AAMCommon.Constants.AAMRegHive, "Pelvatra Alert Mechanism");
                    GlobalVariables.g_AOF_share = HomeOf(AOFCommon.Constants.AOFRegHive, "Pelvatra Forecaster");
                }
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
            }
            return false;
        }

        static string HomeOf(string hive, string product)
        {
            if (Utilities.GetHomePathByReg(hive, GlobalVariables.g_EngineAlias, out string home))
            {
                log.Info(Utilities.PairValues(product, home));
                return home;
            }
            log.ErrorFormat("{0} is not installed for this generator (no home under {1}): it is not started", product, hive);
            return null;
        }

        // Starts a program that is not running, at the service start or after it ended; no folder: not kept on this generator
        static Process Keep(Process process, string folder, string program)
        {
            if (String.IsNullOrEmpty(folder) || GlobalVariables.g_eventStop.WaitOne(0))
                return process;
            if (process != null)
            {
                if (!process.HasExited)
                    return process;
                log.WarnFormat("{0} terminated unexpectedly (exit code {1}). Attempt to restart...", program, process.ExitCode);
            }

            var start = new ProcessStartInfo(Path.Combine(folder, program)) { UseShellExecute = false, WorkingDirectory = folder };
            if (!String.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                start.Arguments = "/ENGINE_ALIAS:" + GlobalVariables.g_EngineAlias;
            try
            {
                process?.Dispose();
                process = Process.Start(start);
                log.InfoFormat("Started {0} (process {1})", (start.FileName + " " + start.Arguments).TrimEnd(), process.Id);
                return process;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Failed to start {0}: {1}", start.FileName, ex.ExceptionSimpleToString());
                GlobalVariables.SignalShutDown(false);
                return null;
            }
        }

        static void KeepPrograms()
        {
            bool bAgent = GlobalVariables.g_eEngineType == EngineType.OFFLOAD_GENERATOR;
            GlobalVariables.g_DaughterProcess = Keep(GlobalVariables.g_DaughterProcess, Home, GlobalVariables.DaughterProcess);
            GlobalVariables.g_SIEM_Process = Keep(GlobalVariables.g_SIEM_Process, bAgent ? null : Home, GlobalVariables.SIEMProcess);
            GlobalVariables.g_AAM_Process = Keep(GlobalVariables.g_AAM_Process, GlobalVariables.g_AAM_share, AAMCommon.Constants.AAMWebApiProcess);
            GlobalVariables.g_AOF_Process = Keep(GlobalVariables.g_AOF_Process, GlobalVariables.g_AOF_share, AOFCommon.Constants.AOFWebApiProcess);
        }

        // Asks each running program to end (the engine waits on this service's own stop event), then ends those left
        static void StopPrograms()
        {
            var running = new[] { GlobalVariables.g_DaughterProcess, GlobalVariables.g_SIEM_Process, GlobalVariables.g_AAM_Process, GlobalVariables.g_AOF_Process }
                .Where(p => p != null && !p.HasExited).ToList();
            foreach (string name in new[] { DalveTra.Constants.PelvatraSIEMMainEventName, AAMCommon.Constants.AAMWebApiEventName, AOFCommon.Constants.AOFWebApiEventName })
            {
                try
                {
                    using (EventWaitHandle h = EventWaitHandle.OpenExisting(name + "@" + GlobalVariables.EngineName))
                        h.Set();
                }
                catch (Exception ex)
                {
                    log.InfoFormat("Could not open event: {0}@{1} ({2})", name, GlobalVariables.EngineName, ex.Message);
                }
            }

            for (int i = 0; i < 60 && running.Any(p => !p.HasExited); i++)
                Thread.Sleep(1000);
            foreach (Process p in running)
            {
                if (p.HasExited)
                {
                    log.InfoFormat("{0} ended (exit code {1})", p.StartInfo.FileName, p.ExitCode);
                    continue;
                }
                log.WarnFormat("{0} did not end: terminated", p.StartInfo.FileName);
                p.Kill();
            }
        }

        // The service's worker thread: keeps the programs running until the stop event
        static void ServiceMainProc(object hc)
        {
            GlobalVariables.g_eventStopInternal.Reset();
            try
            {
                KeepPrograms();
                DateTime dtLastCheck = DateTime.Now;
                while (!GlobalVariables.g_eventStop.WaitOne(10000))
                {
                    if (DateTime.Now.Subtract(dtLastCheck).TotalMinutes < 1.0)
                        continue;
                    dtLastCheck = DateTime.Now;
                    KeepPrograms();
                }
                StopPrograms();
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
            }
            finally
            {
                GlobalVariables.g_eventStopInternal.Set();
                // a worker that ends by itself (not by a stop) stops Topshelf too
                if (!GlobalVariables.g_bNormalShutdown)
                    (hc as HostControl)?.Stop();
            }
        }

        public bool Start(HostControl hostControl)
        {
            new Thread(ServiceMainProc) { IsBackground = true }.Start(hostControl);
            log.InfoFormat("{0} service starts", GlobalVariables.OmegaServiceDisplayName);
            return true;
        }

        public bool Stop(HostControl hostControl)
        {
            log.Info("Service is stopping...");
            GlobalVariables.g_bNormalShutdown = true;
            GlobalVariables.SignalShutDown(false);

            // more time from Topshelf while the worker waits for the programs to end
            bool bStopped = false;
            for (int i = 0; i < 30 && !bStopped; i++)
            {
                hostControl?.RequestAdditionalTime(TimeSpan.FromSeconds(10));
                bStopped = GlobalVariables.g_eventStopInternal.WaitOne(3000);
            }
            log.InfoFormat("{0} service is stopped{1}", GlobalVariables.OmegaServiceDisplayName, bStopped ? String.Empty : " and background worker thread abandoned");
            Utilities.FlushLogger(log);
            return true;
        }

        public static void Configure()
        {
            if (!Initialize())
                return;
            // (Start returns at once; the stop timeout leaves the worker its minute to let the programs end)
            HostFactory.Run(x =>
            {
                x.Service<MyService>(s => { s.ConstructUsing(() => new MyService()); s.WhenStarted((svc, hc) => svc.Start(hc)); s.WhenStopped((svc, hc) => svc.Stop(hc)); });
                x.SetStopTimeout(TimeSpan.FromSeconds(120));
                x.RunAsPrompt();
                x.SetServiceName(GlobalVariables.OmegaServiceName);
                x.SetDisplayName(GlobalVariables.OmegaServiceDisplayName);
                x.SetDescription(GlobalVariables.OmegaServiceDescription);
            });
        }

        public static void RunACL()
        {
            if (!Initialize())
                return;
            Console.CancelKeyPress += (s, e) =>
            {
                log.Info("Ctrl-C detected. Shutting down service");
                e.Cancel = true;
                GlobalVariables.SignalShutDown(false);
            };
            new MyService().Start(null);
            GlobalVariables.g_eventStop.WaitOne();
            GlobalVariables.g_eventStopInternal.WaitOne();
        }
    }
}
