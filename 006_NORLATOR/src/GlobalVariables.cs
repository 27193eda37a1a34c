/*
 * Static fields and properties that hold process-wide state for the mail service: stop events, the
 * loaded mail configuration, polling, send and bad-mail settings, access-token cache values and
 * the protocol order list. Other code reads and writes these fields directly, with no
 * synchronisation shown here. SignalShutDown sets g_eventStop, which starts null, so that event
 * must be assigned before any shutdown is signalled. The naming properties build service and
 * engine strings from g_EngineAlias.
 */
using System;
using System.IO;
using System.Threading;
using System.Configuration;
using DrareVel;
using AAMCommon;
using System.Runtime.CompilerServices;

namespace NORLATOR
{
	public static class GlobalVariables
	{
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //global variable
        public static ResourceLimit g_ResourceLimit;
        public static EventWaitHandle g_eventStop = null;
        /// <summary>
        /// Created signalled and manual-reset, so waits on it return at once and keep doing so
        /// until something calls Reset.
        /// </summary>
        public static EventWaitHandle g_eventStopInternal = new EventWaitHandle(true, EventResetMode.ManualReset);
        public static EventWaitHandle g_eventLongQueue = null;
		public static bool g_bNormalShutdown = false;
        public static bool g_bRunACL = false;
        public static string g_MailConfigXml = String.Empty;
		public static MyFileInfo g_MailConfigXmlInfo = null;
		public static MailConfig g_MailConfig = null;
		/// <summary>
		/// Multiplies the configured interval by 60; for example, a PollInterval of 5 yields 300.
		/// It returns null when no configuration is loaded or the interval is absent, so callers
		/// must handle null.
		/// </summary>
		public static int? g_iPollInterval
		{
			get
			{
				if ( g_MailConfig == null || g_MailConfig.PollInterval == null )
					return null;
				else
					return g_MailConfig.PollInterval.Value * 60;
			}
		}
		public static string g_WOInputPath = String.Empty;
		public static int g_iLongQueueLimit = Constants.DefaultLongQueueLimit;			//number of WOs that can be included in a single email.
		public static int g_iLoopInterval = 3;
		public static int g_iSendDelay = 10;
		public static int g_iSendRetry = 3;
        public static ExchangeServerVersion g_ExchangeVersion = ExchangeServerVersion.Exchange2007_SP1;
        public static bool g_bExchangeAcceptExpiredCertificate = false;
        public static string g_EWSAccessToken = String.Empty;
        public static DateTime? g_EWSAccessToken_Acquired_Time = null;
        public static int g_EWSAccessToken_Keep_Minutes = Constants.DefaultEWSTokenKeepMinutes;
        public static bool g_bInboxShareMode = false;
		public static string g_DebugLevel = String.Empty;
		public static int g_BadMailRetainHours = 24;
		public static int g_BadMailRetryMinutes = 5;

		public static object g_lckProtocolOrders = new object ();
		public static MailType[] g_ProtocolOrders = null;
        public static string g_EngineAlias = String.Empty;

		/// <summary>
		/// The compiler fills the caller attributes at each call site, so the log shows where
		/// shutdown was requested. If the caller or path is passed in empty, only the plain message
		/// is logged.
		/// </summary>
		public static void
		SignalShutDown ([CallerLineNumber] int lineNumber=0, [CallerMemberName] string caller="", [CallerFilePath] string path="")
		{
			if ( String.IsNullOrEmpty (caller) || String.IsNullOrEmpty (path) )
				log.Warn ($"*** EXIT EVENT SIGNALLED");
			else
				log.Warn ($"*** EXIT EVENT SIGNALLED at line {lineNumber} ({Path.GetFileNameWithoutExtension (path)}: {caller})");
			g_eventStop.Set ();
		}

        /// <summary>
        /// Falls back to the machine name when the alias is null or empty.
        /// </summary>
        public static string EngineName
        {
            get
            {
                if (String.IsNullOrEmpty(g_EngineAlias))
                    return System.Environment.MachineName;
                return g_EngineAlias;
            }
        }

        public static string OmegaServiceName
        {
            get
            {
                // Passes g_EngineAlias as it stands, even when empty, unlike EngineName, which
                // substitutes the machine name.
                return DrareVel.Utilities.GetServiceInternalString("AAMMail", g_EngineAlias);
            }
        }

        public static string OmegaServiceDisplayName
        {
            get
            {
                return Utilities.GetServiceDisplayString("Silvan Mail Generator", g_EngineAlias);
            }
        }

        public static string OmegaServiceDescription
        {
            get
            {
                return "Download WO from Silvan Alert Generator and fire Email alerts";
            }
        }

        public static string OmegaEngineName
        {
            get
            {
                return Utilities.GetServiceEngineString("Silvan Mail Generator", g_EngineAlias);
            }
        }

        public static string ProductName
        {
            get
            {
                // Requires the executing assembly to carry an AssemblyProductAttribute; if none is
                // found, the cast yields null and reading Product throws.
                return ((System.Reflection.AssemblyProductAttribute)System.Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute), false)).Product;
            }
        }

        public static string ProductVersion
        {
            get
            {
                // Reads the entry assembly, the started executable, rather than the executing
                // assembly used by ProductName; the two differ when this code runs from a library.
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

        public static Configuration GetAAMSvcConfiguration (string toPath)
		{
			// The file name is joined with a backslash, so toPath must be a directory without a
			// trailing separator; for example, D:\Svc gives D:\Svc\AAMMailGenerator.exe.config.
			return Utilities.GetExternalConfiguration (toPath + @"\AAMMailGenerator.exe.config");
		}
    }
}
