/*
 * Lists the event log names of a local or remote machine and returns them sorted, using either the
 * Windows Event Log API or a PowerShell runspace chosen by the request's bUseRemoting flag. The
 * native path opens an EventLogSession, with explicit credentials for a remote machine when both
 * the user and the processed password are non-empty. The PowerShell path runs Get-WinEvent
 * -ListLog * and collects each LogName. GetDisplayName resolves a classic log's display name
 * through a wevtapi call that needs the session's handle, which is read by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics.Eventing.Reader;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Runtime.InteropServices;
using DrareVel;

namespace TalbeVo
{
    public class EventLogList
    {

        /// <summary>
        /// Fills displayName with a classic log's display name for the given session; locale and
        /// flags are both passed as zero.
        /// </summary>
        [DllImport("wevtapi.dll", EntryPoint = "EvtIntGetClassicLogDisplayName", CharSet = CharSet.Unicode)]
        static extern bool EvtIntGetClassicLogDisplayName(
            IntPtr session,
            [MarshalAs(UnmanagedType.LPWStr)] string logName,
            int locale,
            int flags,
            int bufferSize,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder displayName,
            out int bufferUsed);

        /// <summary>
        /// EventLogSession keeps its native handle in a non-public instance property named Handle,
        /// which is read here so the native call can use the same session.
        /// </summary>
        static SafeHandle GetSessionHandle(EventLogSession session)
        {
            return (SafeHandle)session.GetType()
                .GetProperty("Handle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(session, null);
        }

        /// <summary>
        /// Returns the display name, or the log name itself when the call fails or anything throws.
        /// The buffer holds up to 512 characters.
        /// </summary>
        static string GetDisplayName(EventLogSession session, string logName)
        {
            try
            {
                var displayName = new StringBuilder(512);
                int bytesRequired;
                if (EvtIntGetClassicLogDisplayName(GetSessionHandle(session).DangerousGetHandle(), logName, 0, 0, displayName.Capacity, displayName, out bytesRequired))
                {
                    return displayName.ToString();
                }
            }
            catch
            {

            }
            return logName;

        }

        static List<string> GetEventLogListNative(string machine, string user, string password)
        {
            // Create the session object
            EventLogSession elsession;

            // Only a case-insensitive match with this computer's name gives a local session in the
            // caller's context, so localhost or an IP address is treated as remote.
            if (string.Compare(machine, Environment.MachineName, true) == 0)
            {
                // local current context
                elsession = new EventLogSession();
            }
            else
            {
                var perfuser = user;
                // The stored password is passed through Utilities.EncryptOrDecryptPassword, with
                // the user and false as the other arguments, before it is used.
                string perfpassword = Utilities.EncryptOrDecryptPassword(user, password, false);
                string perfdomain = null;
                // ParseUserDomain may rewrite perfuser and supplies the domain handed to the
                // session, which may be null.
                Utilities.ParseUserDomain(ref perfuser, out perfdomain);
                if (!string.IsNullOrEmpty(perfuser) && !string.IsNullOrEmpty(perfpassword))
                {
                    // EventLogSession takes the password as a SecureString, so it is copied in
                    // character by character.
                    using (SecureString securePassword = new SecureString())
                    {
                        string pw = perfpassword;
                        foreach (char c in pw)
                            securePassword.AppendChar(c);
                        elsession = new EventLogSession(machine, perfdomain, perfuser, securePassword, SessionAuthentication.Default);
                    }
                }
                else
                {
                    // current context
                    elsession = new EventLogSession(machine);
                }

            }

            // Names come back in API order; GetEventLogList sorts them.
            using (elsession)
            {
                return elsession.GetLogNames().ToList();
            }
        }

        static List<string> GetEventLogListPS(string machine, string user, string password, bool bPSHttps, int PSPort)
        {
            // Create the session object
            List<string> EventLogList = new List<string>();

            Runspace runspace;

            if (string.Compare(machine, Environment.MachineName, true) == 0)
            {
                runspace = RunspaceFactory.CreateRunspace();
            }
            else
            {
                // Get the PS Remoting Runspace
                runspace = PSExtensions.GetPSRemotingRunspace(machine, user, password, PSPort, bPSHttps, false);
            }

            Collection<PSObject> results;
            using (runspace)
            {
                // The runspace must be open before a pipeline can be created on it.
                runspace.Open();

                // set up the PS command
                string _cmdtext = "get-winevent -listlog * | select-object -property LogName";

                // execute the command pipeline
                using (Pipeline pipeline = runspace.CreatePipeline(_cmdtext))
                {
                    results = pipeline.Invoke();
                }
            }

            // process the results
            foreach (PSObject result in results)
            {
                try
                {
                    // A result with no LogName property makes the indexer yield null, and the
                    // resulting exception skips that entry. A null value instead adds a null name.
                    var value = result.Properties["LogName"].Value;
                    var lognameobj = value?.ToString();
                    EventLogList.Add(lognameobj);
                }
                catch
                {
                    ;
                }
            }
            return EventLogList;
        }


        public static List<string> GetEventLogList(OmegaPerfCounterRequest req)
        {
            List<string> EventLogList = null;

            // PSPort and bPSHttps are used only on the PowerShell path.
            if (req.bUseRemoting)
            {
                EventLogList = GetEventLogListPS(req.machine, req.user, req.password, req.bPSHttps, req.PSPort);
            }
            else
            {
                EventLogList = GetEventLogListNative(req.machine, req.user, req.password);
            }

            // sort the logs
            EventLogList.Sort();
            return EventLogList;
        }

    }

    /// <summary>
    /// Connection details for one target machine; the user and password fields feed either the
    /// remoting runspace or the native session.
    /// </summary>
    public class OmegaPerfCounterRequest
    {
        public string machine { get; set; }
        public string user { get; set; }
        public string password { get; set; }
        public bool bUseRemoting { get; set; }
        public bool bPSHttps { get; set; }
        public int PSPort { get; set; }
    }

    public class OmegaPerfCounterEntry
    {
        public string object_name { get; set; }
        public string[] counters { get; set; }
        public string[] instances { get; set; }
    }

    public class OmegaPerfValueEntry
    {
        public string object_name { get; set; }
        public string counter { get; set; }
        public string instance { get; set; }
        public double value { get; set; }
    }

    /// <summary>
    /// List-based internal counterpart of OmegaPerfCounterEntry; both lists start empty so items
    /// can be added without null checks.
    /// </summary>
    class PerfCounterEntry
    {
        public string object_name { get; set; }
        public List<string> counters
        {
            get;set;
        } = new List<string>();
        public List<string> instances
        {
            get; set;
        } = new List<string>();
    }
}
