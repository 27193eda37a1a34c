/*
 * Holds the process-wide state shared by the service host: the stop, internal-stop and restart
 * events, the run-mode flags, the handle of the launched worker process, and the engine type and
 * alias from which every derived name is built. g_eAAMServiceType and g_EngineAlias are set during
 * start-up, before the name properties are read, because the worker executable, service name,
 * display name and description are all chosen from them. SignalShutDown is how the shown code asks
 * for an exit: it may raise the restart event, then sets g_eventStop, which the worker loop polls.
 * g_eventStopInternal reports when that loop has finished.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using DrareVel;
using AAMCommon;


namespace AAMSvc
{
    static class GlobalVariables
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until MyService.Initialize creates the named global event, and both SignalShutDown
        /// and the worker loop dereference it, so Initialize must run before either of them.
        /// </summary>
        public static EventWaitHandle g_eventStop = null;  //Reserved for external access
        /// <summary>
        /// Starts signalled, so a wait on it does not block before the worker thread exists;
        /// ServiceMainProc resets it on entry and sets it again in its finally block, and Stop and
        /// RunACL wait on it.
        /// </summary>
        public static EventWaitHandle g_eventStopInternal = new EventWaitHandle(true, EventResetMode.ManualReset);
        /// <summary>
        /// Manual-reset, so a restart request stays set until Stop reads it with WaitOne(0) and
        /// resets it after launching the restart.
        /// </summary>
        public static EventWaitHandle g_eventRestartInternal = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Set only by Stop; while it is false, ServiceMainProc's finally block asks the host to
        /// stop, because the loop ended without a stop request from the host.
        /// </summary>
        public static bool g_bNormalShutdown = false;   // Flag to indicate shutdown were caused by system stop, Ctrl-C, etc. Other than exception or OOM.
        /// <summary>
        /// True in console mode; Stop then skips the service restart, and event-log writes receive
        /// it as their last argument.
        /// </summary>
        public static bool g_bRunACL = false;
        public static int g_iCacheRetireMinute = 60;
        public static string g_DebugLevel = String.Empty;

        /// <summary>
        /// Holds the one worker process; StartWorkerProcess disposes the old handle and replaces it
        /// on each relaunch.
        /// </summary>
        public static Process g_DaughterProcess = null;

        /// <summary>
        /// STANDALONE and NORMAL both fall through to the default executable.
        /// </summary>
        public static string AAMServiceProcess
        {
            get
            {
                if (g_eAAMServiceType == AAMServiceType.MAIL_ENGINE)
                {
                    return @"AAMMailGenerator.exe";
                }
                else if (g_eAAMServiceType == AAMServiceType.SMS_ENGINE)
                {
                    return @"AAMSMSGenerator.exe";
                }
                else
                {
                    return @"AAMMain.exe";
                }
            }
        }

        /// <summary>
        ///     Tell main process to shutdown
        /// </summary>
        /// <param name="bRestart">Restart the service after shutdown</param>
        /// <param name="lineNumber">Line of the caller</param>
        /// <param name="caller">Name of the calling member</param>
        /// <param name="path">Source file of the caller</param>
        public static void SignalShutDown(bool bRestart, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null, [CallerFilePath] string path = null)
        {
            // The restart event is set before g_eventStop, so anything woken by the stop already
            // sees the restart request.
            if (bRestart)
            {
                log.WarnFormat("**** Set flag to restart service");
                g_eventRestartInternal.Set();
            }
            
            // The location is filled from the Caller* attributes; if either string is missing, the
            // message is logged without it.
            if (String.IsNullOrEmpty(caller) || String.IsNullOrEmpty(path))
            {
                log.Warn("*** EXIT EVENT SIGNALLED");
            }
            else
            {
                log.Warn($@"*** EXIT EVENT SIGNALLED at line {lineNumber} ({System.IO.Path.GetFileNameWithoutExtension(path)}: {caller})");
            }

            g_eventStop.Set();
        }

        public static AAMServiceType g_eAAMServiceType = AAMServiceType.NORMAL;
        public static string g_EngineAlias = String.Empty;
        /// <summary>
        /// Falls back to the machine name, so with no alias on host SRV01 this returns "SRV01"; the
        /// global event names are built from it.
        /// </summary>
        public static string EngineName
        {
            get
            {
                if (String.IsNullOrEmpty(g_EngineAlias))
                {
                    return Environment.MachineName;
                }
                else
                {
                    return g_EngineAlias;
                }
            }
        }

        /// <summary>
        /// Combines a per-type base name with g_EngineAlias; Initialize clears the alias when it
        /// equals the machine name.
        /// </summary>
        public static string OmegaServiceName
        {
            get
            {
                switch (g_eAAMServiceType)
                {
                    case AAMServiceType.MAIL_ENGINE:
                        return Utilities.GetServiceInternalString(strBaseName: @"AAMMail", EngineMachineName: g_EngineAlias);
                    case AAMServiceType.SMS_ENGINE:
                        return Utilities.GetServiceInternalString(strBaseName: @"AAMSMS", EngineMachineName: g_EngineAlias);
                    default:
                        return Utilities.GetServiceInternalString(strBaseName: @"AAMSvc", EngineMachineName: g_EngineAlias);
                }
            }
        }

        public static string OmegaServiceDisplayName
        {
            get
            {
                switch (g_eAAMServiceType)
                {
                    case AAMServiceType.MAIL_ENGINE:
                        return Utilities.GetServiceDisplayString(strBaseDisplayName: "Pelvatra Mail Generator", EngineMachineName: g_EngineAlias);
                    case AAMServiceType.SMS_ENGINE:
                        return Utilities.GetServiceDisplayString(strBaseDisplayName: "Pelvatra SMS Generator", EngineMachineName: g_EngineAlias);
                    default:
                        return Utilities.GetServiceDisplayString(strBaseDisplayName: "Pelvatra Alert Mechanism", EngineMachineName: g_EngineAlias);
                }
            }

        }

        public static string OmegaServiceDescription
        {
            get
            {
                switch (g_eAAMServiceType)
                {
                    case AAMServiceType.MAIL_ENGINE:
                        return "Download WO from Pelvatra Alert Generator and fire Email alerts";
                    case AAMServiceType.SMS_ENGINE:
                        return "Download WO from Pelvatra Alert Generator and fire SMS alerts";
                    default:
                        return "Collects Alerts from Pelvatra and third-party products, fires Notifications.";
                }
            }
        }

        /// <summary>
        /// Reads the product attribute of the executing assembly, while ProductVersion takes the
        /// version of the entry assembly.
        /// </summary>
        public static string ProductName
        {
            get
            {
                return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;
            }
        }

        public static string ProductVersion
        {
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        // Product Display Version: Major.Minor[A/B/C/D][A([Letter])/A(Snapshot)]
        public static string ProductDisplayVersion
        {
            get
            {
                return @"2.2A-2607-A";
            }
        }
    }
}
