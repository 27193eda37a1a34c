/*
 * Holds the process-wide state that the service host, its worker thread and the console mode
 * share: the stop, internal-stop and restart wait handles, the mode flags, the worker process and
 * the engine alias, plus the names and version strings derived from them. Shutdown is signalled
 * through SignalShutDown, which can mark a restart first. The stop handle stays null until
 * MyService.Initialize creates it, so shutdown must not be signalled before then.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;
using System.IO;
using PelvatraOmegaFileInfo;
using DrareVel;

namespace AOFSvc
{
    static class GlobalVariables
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sets the restart handle before the stop handle, so a thread woken by stop already sees
        /// the restart request. The caller-info parameters are filled in at the call site and only
        /// change the log text; for example, a call from Stop logs its line number and "(MyService:
        /// Stop)".
        /// </summary>
        public static void SignalShutDown(bool bRestart, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null, [CallerFilePath] string path = null)
        {
            if (bRestart)
            {
                log.WarnFormat("**** Set flag to restart service");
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

        /// <summary>
        /// Falls back to the machine name when no alias is set. Initialize also clears an alias
        /// that equals the machine name, so both cases give the same name, which the named event
        /// handles then use.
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
        /// A named system-wide event created in Initialize. It is manual reset, so once it is set,
        /// every waiter and every later WaitOne(0) sees the shutdown.
        /// </summary>
        public static EventWaitHandle g_eventStop = null;
        /// <summary>
        /// Starts signalled, so a wait on it returns at once if the service thread never ran.
        /// ServiceMainProc resets it on entry and sets it again in its finally block.
        /// </summary>
        public static EventWaitHandle g_eventStopInternal = new EventWaitHandle(true, EventResetMode.ManualReset); 
        /// <summary>
        /// The restart request, tested without blocking through WaitOne(0). It stays set until Stop
        /// has handed the restart off.
        /// </summary>
        public static EventWaitHandle g_eventRestartInternal = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Set only by Stop. It tells ServiceMainProc that the host requested the exit, so
        /// ServiceMainProc does not stop the host itself.
        /// </summary>
        public static bool g_bNormalShutdown = false;
        public static bool g_bRunACL = false;

        public static int g_iCacheRetireMinute = 60;

        public static string g_DebugLevel = string.Empty;
        public static Process g_DaughterProcess = null;

        public static string g_EngineAlias = string.Empty;

        public static string OmegaServiceName
        {
            get
            {
                return Utilities.GetServiceInternalString("AOF", g_EngineAlias);
            }
        }

        public static string OmegaServiceDisplayName
        {
            get
            {
                return Utilities.GetServiceDisplayString("Argent Forecaster", g_EngineAlias);
            }
        }

        public static string OmegaServiceDescription
        {
            get
            {
                return "Receive client request and save Argent Forecaster data";
            }
        }

        public static string ProductName
        {
            get
            {
                // Reads the product attribute of the executing assembly, whereas ProductVersion
                // below reads the version of the entry assembly.
                return ((System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute), false)).Product;
            }
        }

        public static string ProductVersion
        {
            get
            {
                return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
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
