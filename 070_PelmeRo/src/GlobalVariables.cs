/*
 * Holds process-wide state for a service that runs and supervises helper processes, and derives
 * its service names and product information from that state. Other code sets the engine type and
 * alias and assigns the shared wait handles. It then calls SignalShutDown to wake whatever waits
 * on the stop event, optionally raising the restart event first. The name properties read
 * g_eEngineType and g_EngineAlias at each access, so changes to either show up in later reads.
 */
using System;
using System.Reflection;
using TellaVo;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace PelmeRo
{
	internal static class GlobalVariables
    {
        private readonly static log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Global handle to signal exit from service
        /// <summary>
        /// Global handle to signal exit from service.
        /// </summary>
        static public EventWaitHandle g_eventStop = null;
        /// <summary>
        /// Created already signalled and manual-reset, so it stays set until some code calls Reset.
        /// </summary>
        static public EventWaitHandle g_eventStopInternal = new System.Threading.EventWaitHandle(true, System.Threading.EventResetMode.ManualReset);
        /// <summary>
        /// Starts unsignalled and, being manual-reset, stays set once SignalShutDown raises it
        /// until something resets it.
        /// </summary>
        static public EventWaitHandle g_eventRestartInternal = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
        static public EventWaitHandle g_eventRecycle = null;
        static public bool g_bNormalShutdown = false;
        static public bool g_bRunACL = false;
        static public int g_iCacheRetireMinute = 60;
        static public string g_DebugLevel = String.Empty;
        static public EngineType g_eEngineType = EngineType.PRIMARY_GENERATOR;
        static public string g_MotherEngine = String.Empty;
        static public string g_AAM_share = String.Empty;
        static public string g_AOF_share = String.Empty;
        static public Process g_DaughterProcess = null;
        static public Process g_AAM_Process = null;
        static public Process g_AOF_Process = null;
        static public Process g_SIEM_Process = null;
        /// <summary>
        /// Handles paired with the Process fields above, zero until assigned.
        /// </summary>
        static public IntPtr g_JobDaughterProcess = IntPtr.Zero;
        static public IntPtr g_JobAAM_Process = IntPtr.Zero;
        static public IntPtr g_JobAOF_Process = IntPtr.Zero;
        static public IntPtr g_JobSIEM_Process = IntPtr.Zero;
        static public bool g_bDoingRecycling = false;
        static public bool g_bUseJobObject = true;
        static public string g_EngineAlias = String.Empty;

        static public void SignalShutDown(bool bRestart, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null, [CallerFilePath] string path = null)
        {
            // The restart event is raised before the stop event, so any thread woken by the stop
            // already finds restart set.
            if (bRestart)
            {
                log.WarnFormat("**** Set flag to restart service");
                g_eventRestartInternal.Set();
            }

            // Explicitly passed null or empty values fall back to the plain message.
            if ((String.IsNullOrEmpty(caller)) || (String.IsNullOrEmpty(path)))
            {
                log.Warn("*** EXIT EVENT SIGNALLED");
            }
            else
            {
                string fullPath = System.IO.Path.GetFileNameWithoutExtension(path);
                log.Warn("*** EXIT EVENT SIGNALLED at line " + lineNumber + " (" + fullPath + ": " + caller + ")");
            }

            g_eventStop.Set();
        }
        #endregion

        #region Engine and Service name utilities
        /// <summary>
        /// An empty or null alias means the machine name is used.
        /// </summary>
        static public string EngineName { get { return String.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias; } }

        static public string OmegaServiceName
        {
            get
            {
                // Any engine type outside the three cases gets the primary generator's name below.
                switch (g_eEngineType)
                {
                    case EngineType.PRIMARY_GENERATOR:
                        // The alias is passed through in every case, so aliased engines can get
                        // distinct names.
                        return DrareVel.Utilities.GetServiceInternalString("PelvatraOmegaService", g_EngineAlias);

                    case EngineType.SECONDARY_GENERATOR:
                        return DrareVel.Utilities.GetServiceInternalString("PelvatraSecondaryGeneratorService", g_EngineAlias);

                    case EngineType.OFFLOAD_GENERATOR:
                        return DrareVel.Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService", g_EngineAlias);
                }
                return DrareVel.Utilities.GetServiceInternalString("PelvatraOmegaService", g_EngineAlias);
            }
        }

        static public string OmegaServiceDisplayName
        {
            get
            {
                switch (g_eEngineType)
                {
                    case EngineType.PRIMARY_GENERATOR:
                        return DrareVel.Utilities.GetServiceDisplayString("Pelvatra Omega", g_EngineAlias);

                    case EngineType.SECONDARY_GENERATOR:
                        return DrareVel.Utilities.GetServiceDisplayString("Pelvatra Omega Secondary Generator", g_EngineAlias);

                    case EngineType.OFFLOAD_GENERATOR:
                        return DrareVel.Utilities.GetServiceDisplayString("Pelvatra Omega Offload Generator", g_EngineAlias);
                }
                return DrareVel.Utilities.GetServiceDisplayString("Pelvatra Omega", g_EngineAlias);
            }
        }

        static public string OmegaServiceDescription
        {
            get
            {
                // Unlike the name properties, descriptions are fixed text and ignore the alias.
                switch (g_eEngineType)
                {
                    case EngineType.PRIMARY_GENERATOR:
                        return "Schedule and execute monitoring tasks, and fire Alerts through the Pelvatra Alert Mechanism.";

                    case EngineType.SECONDARY_GENERATOR:
                        return "Download control information from Mother Generator, Schedule and execute monitoring tasks, and fire Alerts through the Pelvatra Alert Mechanism.";

                    case EngineType.OFFLOAD_GENERATOR:
                        return "Execute monitoring tasks scheduled by Pelvatra Omega service.";
                }
                return "Schedule and execute monitoring tasks, and fire Alerts through the Pelvatra Alert Mechanism.";
            }
        }
        #endregion

        #region The programs the service keeps running
        /// <summary>The daughter: the offload generator on an agent, else the Omega engine</summary>
        static public string DaughterProcess { get { return g_eEngineType == EngineType.OFFLOAD_GENERATOR ? "ArgentOmegaAgent.exe" : "ArgentOmegaMain.exe"; } }
        /// <summary>The SIEM main, beside the engine</summary>
        public const string SIEMProcess = "ZenteVel.exe";
        #endregion

        #region Product info
        /// <summary>
        /// Reads the product attribute of the assembly holding this class and expects that
        /// attribute to be present.
        /// </summary>
        static public string ProductName { get { return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product; } }
        /// <summary>
        /// Uses the entry assembly, which can differ from the assembly ProductName reads.
        /// </summary>
        static public string ProductVersion { get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); } }
        /// <summary>
        /// A fixed string, not derived from either assembly's version.
        /// </summary>
        static public string ProductDisplayVersion { get { return "2.2A-2607-A"; } }
        #endregion
    }
}
