/*
 * Holds the process-wide state the service shares between its host callbacks and its worker
 * thread: the stop and restart events, the limits read from configuration, and the table of
 * running child executor processes keyed by work-order Guid. The properties work out fallbacks on
 * each read, so the input folder defaults to a WO folder beside the assembly and the engine name
 * defaults to the machine name. g_eventStop stays null until MyService.Initialize creates it, so
 * SignalShutDown and the worker loop depend on initialization running first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Runtime.InteropServices;
using log4net;
using TellaVo;
using DrareVel;
using CallaBex;


namespace SelvaNix
{
    static class GlobalVariables
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until Initialize creates it; SignalShutDown calls Set on it without a null check.
        /// </summary>
        public static EventWaitHandle   g_eventStop = null;
        /// <summary>
        /// Starts signalled, so a wait on it returns at once if the worker never ran; the worker
        /// resets it on entry and sets it in its finally block.
        /// </summary>
        public static EventWaitHandle   g_eventStopInternal = new EventWaitHandle(true, EventResetMode.ManualReset);
        /// <summary>
        /// Set by SignalShutDown(true); Stop reads it to decide whether to restart, then resets it.
        /// </summary>
        public static EventWaitHandle   g_eventRestartInternal = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Stop sets this so the exiting worker does not call hostControl.Stop a second time.
        /// </summary>
        public static bool              g_bNormalShutdown = false;
        public static bool              g_bRunACL = false;

        /// <summary>
        /// In seconds; the worker waits this value times 1000 ms between passes, so 10 gives 10,000
        /// ms.
        /// </summary>
        public static int               g_iLoopInterval = 10;

        // CPU throttling

        public static EventWaitHandle   g_eventCpuOverloaded = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Both CPU limits are replaced by config values only when those values parse to 1..100.
        /// </summary>
        public static int               g_iSystemCpuLimit = CallaBex.Constants.DefaultSystemCpuLimit;
        public static int               g_iProcessCpuLimit = CallaBex.Constants.DefaultProcessCpuLimit;


        // Service Diagnostic Helper

        public static ServiceCommon     g_Diagnositic = new ServiceCommon();

        /// <summary>
        /// Empty means WOInputPath uses the default folder under the assembly directory.
        /// </summary>
        public static string            g_WOInputPath = String.Empty;

        public static string WOInputPath
        {
            get
            {
                // Plain concatenation, e.g. an assembly directory of C:\Svc gives C:\Svc\WO.
                return string.IsNullOrEmpty(g_WOInputPath) ? Utilities.GetCurrentAssemblyDirectory() + @"\WO" : g_WOInputPath;
            }
        }

        public static int g_iMaxIsolateTEs = 30;

        /// <summary>
        /// Every access in MyService locks this dictionary object itself.
        /// </summary>
        public static Dictionary<Guid, Process> g_dictRunningIsoTEs = new Dictionary<Guid, Process>();

        /// <summary>
        /// The caller-info parameters are filled in automatically, so callers pass only bRestart.
        /// </summary>
        static public void SignalShutDown(bool bRestart, [CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null, [CallerFilePath]string path = null)
        {
            if (bRestart)
            {
                log.WarnFormat($"**** Set flag to restart service");
                // The restart event is set before the stop event so that Stop sees the restart
                // request once it runs.
                g_eventRestartInternal.Set();
            }

            if (string.IsNullOrEmpty(caller) || string.IsNullOrEmpty(path))
            {
                log.Warn("*** EXIT EVENT SIGNALLED");
            }
            else
            {
                log.Warn("*** EXIT EVENT SIGNALLED at line " + lineNumber + " (" + Path.GetFileNameWithoutExtension(path) + ": " + caller + ")");
            }

            g_eventStop.Set();
        }

        public static EngineType g_eEngineType = EngineType.PRIMARY_GENERATOR;

        public static string g_EngineAlias = string.Empty;

        public static string EngineName
        {
            get
            {
                // Initialize clears an alias equal to the machine name, so both cases return the
                // machine name.
                return string.IsNullOrEmpty(g_EngineAlias) ? System.Environment.MachineName : g_EngineAlias;
            }
        }

        /// <summary>
        /// Defaults to the account running the process; it also appears in the work-order file
        /// extension.
        /// </summary>
        public static string ServiceAccount { get; set; } = Environment.UserName;

        public static string OmegaServiceName
        {
            get
            {
                // Both names are computed on every read; only the one this property needs is
                // returned.
                GMSAExecutorExtension.GetGMSAExecutorServiceName(ServiceAccount, g_EngineAlias, out string svcName, out string svcDisplayName);
                return svcName;
            }
        }

        public static string OmegaServiceDisplayName
        {
            get
            {
                GMSAExecutorExtension.GetGMSAExecutorServiceName(ServiceAccount, g_EngineAlias, out string svcName, out string svcDisplayName);

                return svcDisplayName;
            }
        }

        public static string OmegaServiceDescription
        {
            get
            {
                return "Run Monitoring Tasks Under A Different gMSA Account";
            }
        }

        public static string ProductName
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute), false);

                return product.Product;
            }
        }

        public static string ProductVersion
        {
            get
            {
                // Reads the version of the entry assembly, while ProductName reads the executing
                // assembly.
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        public static string ProductDisplayVersion
        {
            get
            {
                return "2.2A-2607-A";
            }
        }
    }
}
