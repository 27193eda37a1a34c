/*
 * Writes one entry to a Windows event log, registering the event source first when needed.
 * FireAlert maps LogType to a log name, makes sure Source is registered for that log, and then
 * writes Message with EventType and EventId. EventLog.SourceExists finds a source in any log, so
 * an existing source is also checked against the target log's registry subkeys through
 * FindSourceNamesFromLog. When it is missing there, it is deleted and re-created under that log.
 * Any exception, such as lacking the rights to create a source, is logged and yields false.
 */
using System;
using System.Diagnostics;
using log4net;
using System.Reflection;
using AAMCommon;
using DrareVel;
using System.Collections.Generic;
using System.ServiceProcess;

namespace BrabeNor
{
    public class WindowsEventLog : PelvatraAlert
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);       // Logging

        /// <summary>
        /// Null or empty also means the Application log.
        /// </summary>
        public string LogType { get; set; } = "Application";

        public string Source { get; set; }
        public EventLogEntryType EventType { get; set; }
        public Int32 EventId { get; set; }
        public string Message { get; set; }

        public bool IsLongRunning()
        {
            return false;
        }

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            try
            {
                using (EventLog ev = new EventLog())
                {
                ev.Source = this.Source;

                if (String.IsNullOrEmpty(this.LogType))
                    ev.Log = "Application";     // Default
                else
                {
                    // The three built-in logs match in any letter case and are normalised to their
                    // canonical names, so "SYSTEM" becomes "System".
                    switch (this.LogType.ToLower())
                    {
                        case "system":
                            ev.Log = "System";
                            break;

                        case "security":
                            ev.Log = "Security";
                            break;

                        case "application":
                            ev.Log = "Application";
                            break;

                        default:
                            // Any other name is used exactly as given, which targets or creates a
                            // custom log.
                            ev.Log = this.LogType;
                            break;
                    }
                }

                // Do we have to create a new source?
                if (!EventLog.SourceExists(Source))
                {
                    // Create a new source for log. 
                    EventLog.CreateEventSource(this.Source, ev.Log);
                    // A new source is logged once; later calls find it and skip this branch.
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, String.Format("Created event source {0} for log '{1}'", this.Source, ev.Log));
                }
                else
                {
                    // Somehow, EventLog.SourceExist always returns true even if the log is removed.

                    List<string> sources = FindSourceNamesFromLog(ev.Log);
                    // The match is case-sensitive, so a source registered as "myapp" does not
                    // match a Source of "MyApp" and is re-created.
                    if (sources.IndexOf(this.Source) < 0)
                    {
                        // Deleting first removes the registration from whichever log held it, so
                        // the re-created source is bound to the target log.
                        EventLog.DeleteEventSource(this.Source);
                        EventLog.CreateEventSource(this.Source, ev.Log);
                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, String.Format("Re-created event source {0} for log '{1}'", this.Source, ev.Log));
                    }
                }

                // Runs only after the source is known to be registered under ev.Log.
                ev.WriteEntry(this.Message, this.EventType, this.EventId);
                
                return true;
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                if (logger != null)
                    logger(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data);
            }
            return false;
        }

        /// <summary>
        /// Lists the source names registered under one log by reading the subkeys of its key in
        /// HKEY_LOCAL_MACHINE. A missing key or a key without subkeys gives an empty list, which
        /// makes FireAlert re-create the source.
        /// </summary>
        public List<string> FindSourceNamesFromLog(string logName)
        {
            // Results are stored in \Eventlog\[log_name]\[source_name]
            List<string> found = new List<string>();

            using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Eventlog\\" + logName))
            {
            if (rk != null)
            {
                if (rk.SubKeyCount > 0)
                {
                    string[] sources = rk.GetSubKeyNames();
                    // Sized to the subkey count before adding the names.
                    found.Capacity = rk.SubKeyCount;
                    found.AddRange(sources);
                }
            }
            }

            return found;
        }
    }
}
