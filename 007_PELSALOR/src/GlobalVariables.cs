/*
 * Holds process-wide state for the service as static fields: stop events, settings loaded from an
 * XML config, timing values, and naming properties built from an optional engine alias. Any code
 * can end the run through SignalShutDown, which logs where it was called from and sets
 * g_eventStop. g_eventStop starts null, so it must be assigned before SignalShutDown is called.
 */
using DrareVel;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PELSALOR
{
    internal static class GlobalVariables
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static EventWaitHandle g_eventStop = null;
        /// <summary>
        /// Created signalled and manual-reset, so waiters pass straight through until something
        /// calls Reset.
        /// </summary>
        public static EventWaitHandle g_eventStopInternal = new EventWaitHandle(true, EventResetMode.ManualReset);
        public static EventWaitHandle g_eventLongQueue = null;

        public static bool g_bNormalShutdown = false;

        public static bool g_bRunACL = false;

        public static ResourceLimit g_ResourceLimit = null;

        public static string g_GSMConfigXml = String.Empty;
        public static MyFileInfo g_GSMConfigXmlInfo = null;
        public static GSMConfig g_GSMConfig = null;

        public static string g_WOInputPath = String.Empty;
        public static int? g_MaxTextLength = null;

        public static int g_iLongQueueLimit = Constants.DefaultLongQueueLimit;
        public static int g_iLoopInterval = 3;
        public static int g_iSendDelay = 30;
        public static int g_iSendRetry = 3;

        /// <summary>
        /// Null when no config is loaded or it has no PollInterval; otherwise the configured value
        /// times 60, so a configured 5 gives 300.
        /// </summary>
        public static int? g_iPollInterval { get { return ((g_GSMConfig == null || g_GSMConfig.PollInterval == null) ? null : (int?)(g_GSMConfig.PollInterval.Value * 60)); } }

        public static string g_twilio_sandbox_number = String.Empty;

        public static string g_DebugLevel = String.Empty;
        public static string g_EngineAlias = String.Empty;

        /// <summary>
        /// The caller attributes fill these from the call site unless a caller passes them
        /// explicitly.
        /// </summary>
        public static void SignalShutDown([CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null, [CallerFilePath] string path = null)
        {
            // Falls back to the short message when caller details are missing, so the log line
            // never has empty parts.
            if (string.IsNullOrEmpty(caller) || string.IsNullOrEmpty(path))
                log.Warn("*** EXIT EVENT SIGNALLED");
            else
                log.Warn("*** EXIT EVENT SIGNALLED at line " + lineNumber + " (" + Path.GetFileNameWithoutExtension(path) + ": " + caller + ")");

            g_eventStop.Set();
        }

        /// <summary>
        /// An empty or null alias means the machine name is used.
        /// </summary>
        public static string EngineName { get { return string.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias; } }
        public static string OmegaServiceName { get { return Utilities.GetServiceInternalString("AAMSMS", g_EngineAlias); } }
        public static string OmegaServiceDisplayName { get { return Utilities.GetServiceDisplayString("Argent SMS Generator", g_EngineAlias); } }
        public static string OmegaServiceDescription { get { return @"Download WO from Argent Alert Generator and fire SMS alerts"; } }
        public static string OmegaEngineName { get { return Utilities.GetServiceEngineString("Argent SMS Generator", g_EngineAlias); } }

        public static string ProductName { get { return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product; } }
        /// <summary>
        /// Reads the entry assembly, while ProductName reads the executing assembly, so the two can
        /// come from different assemblies.
        /// </summary>
        public static string ProductVersion { get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); } }
        public static string ProductDisplayVersion { get { return @"2.2A-2607-A"; } }

        public static Configuration GetAAMSvcConfiguration(string toPath)
        {
            // Joins toPath and the fixed file name with a backslash, so toPath should be a
            // directory without a trailing separator.
            return Utilities.GetExternalConfiguration(toPath + @"\AAMSMSGenerator.exe.config");
        }
    }
}
