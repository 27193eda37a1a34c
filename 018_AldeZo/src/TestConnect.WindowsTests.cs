/*
 * Runs a set of Windows connectivity checks against a machine and builds a timestamped text report
 * of the results. DoProcessOneTestConnectReq walks the machines in a request, sends status updates
 * through the request's UpdateStatus callback, and joins each machine's results into one report.
 * Each Test method checks one access path: ping, registry, Security log, event log, performance
 * counters, service control manager, admin share, WMI or PowerShell remoting. These methods share
 * a pattern. They raise the iTestCount passed by reference, report a header through a callback
 * that can cancel by returning true, append the header to the reason string passed by reference,
 * and then append a [VALID] or exception line. Because iTestCount and reason are passed by
 * reference, tests run one after another on the same machine are numbered in sequence and fill one
 * report.
 */
using System;
using System.Text;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using log4net;
using log4net.Config;
using DrareVel;
using System.Management.Automation.Runspaces;
using TorraBex;

namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// CharSet.Unicode binds to the wide-character OpenEventLog entry point. SetLastError lets
        /// TestLegacySecurityLog read the failure code through Marshal.GetLastWin32Error after a
        /// zero handle comes back.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr OpenEventLog(string UNCServerName, string sourceName);
        /// <summary>
        /// Releases a handle returned by OpenEventLog. TestLegacySecurityLog only calls it on a
        /// non-zero handle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool CloseEventLog(IntPtr hEventLog);

        /// <summary>
        /// Thread-pool style entry point that takes an object, cast with `as` to
        /// TestConnectReqData. It tests each machine in Req.Machines in order, then sends a single
        /// COMPLETED update carrying the combined text of all machines.
        /// </summary>
        public static void DoProcessOneTestConnectReq(object obj)
        {
            // Filled by the helper's out parameter on every pass, so it needs no initial value.
            string sResults;
            TestConnectReqData Req = obj as TestConnectReqData;
            // Grows as machines are processed. A separator is added before each machine's block
            // except the first.
            string sAllResults = string.Empty;
            bool bFirstMachine = true;
            foreach (string machine in Req.Machines)
            {
                // Every machine after the first gets a blank-line, underline and blank-line
                // separator before its results are added. The separator is added before the helper
                // is called, so sAllResults is already non-empty from the second machine on.
                if (bFirstMachine)
                    bFirstMachine = false;
                else
                    sAllResults += Environment.NewLine + Environment.NewLine +
                                   "____________________________________________________________________________________" + Environment.NewLine +
                                   Environment.NewLine;
                // Sent before the tests start so the caller sees which machine is being tested.
                Req.UpdateStatus(WEBAPI_WO_Status.PROCESSING, "Start connectivity testing (" + machine + ")" + Environment.NewLine);
                // The second argument is true only on the first pass. Later passes already have
                // the separator in sAllResults, even if the first machine produced no text.
                DoProcessOneTestConnectReqHelper(machine, string.IsNullOrEmpty(sAllResults), Req.UpdateStatus, out sResults);
                // On the first pass sAllResults is still empty, so the first block is taken as it
                // is. Later blocks go after the separator with one extra newline.
                if (string.IsNullOrEmpty(sAllResults))
                    sAllResults = sResults;
                else
                {
                    sAllResults += Environment.NewLine;
                    sAllResults += sResults;
                }
            }
            // The full report is sent once, after all machines are done.
            Req.UpdateStatus(WEBAPI_WO_Status.COMPLETED, sAllResults, true);
        }

        #region Ping Testing
        /// <summary>
        /// Returns true if host is pinged succecssfully
        ///         false otherwise
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="timeout"></param>
        /// <param name="retry"></param>
        /// <returns></returns>
        private static bool PingHost(string machine, int timeout, int retry)
        {
            // Any exception from Ping or Send is swallowed, and the method falls through to return
            // false.
            try
            {
                using (Ping pingSender = new Ping())
                {
                    // Create Options 
                    PingOptions options = new PingOptions();

                    // Use the default Ttl value which is 128, 
                    // but change the fragmentation behavior. 
                    options.DontFragment = true;

                    // Create a buffer of 32 bytes of data to be transmitted. 
                    string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                    // The 32-character ASCII string gives a 32-byte payload.
                    byte[] buffer = Encoding.ASCII.GetBytes(data);
                    // The timeout is in seconds, and any value of zero or less becomes 3. It is
                    // multiplied by 1000 below because Ping.Send expects milliseconds.
                    int iTimeout = timeout > 0 ? timeout : 3;

                    // Makes retry + 1 attempts. For example, retry 2 makes 3 attempts, and with
                    // timeout 0 each can wait 3 s, so the call can last about 9 s. A negative
                    // retry makes no attempt and returns false.
                    for (int i = 0; i <= retry; ++i)
                    {
                        // Send the request 
                        PingReply reply = pingSender.Send(machine, iTimeout * 1000, buffer, options);
                        // The first successful reply ends the loop. Other statuses, such as a
                        // timeout, lead to the next attempt.
                        if (reply.Status == IPStatus.Success)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached when every attempt failed, no attempt was made, or an exception was
            // swallowed.
            return false;
        }

        /// <summary>
        /// Returns true if host is valid and connectivit test is successful
        ///         false if the test fails
        ///         MyUserException if user cancelled w/ fnUpdateTestConnectStatus
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestPing(string machine, bool bPingBlocked, int timeout, int retry, ref int iTestCount,
            ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The counter is raised before formatting, so a caller that passes 0 gets "Test 1"
            // here and a count of 1 afterwards.
            string sResult = string.Format("{0} - Test {1}: PING\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), 
                ++iTestCount);
            // A callback that returns true cancels the test. The exception is thrown outside the
            // try block, so it reaches the caller, and the header is not yet in reason.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");

            reason += sResult;
            // With the ping-blocked flag, the test counts as passed without sending packets. The
            // return comes before the try block, so the finally step that adds the three newlines
            // does not run on this path.
            if (bPingBlocked)
            {
                reason += string.Format("{0} - *** SKIPPED *** Node has Ping Blocked flag set\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return true;
            }

            // Time-out and success are both recorded as one line, and the bool from PingHost
            // becomes this method's result.
            try
            {
                bool bPingRet = PingHost(machine, timeout, retry);

                if (bPingRet)
                    reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                else
                    reason += string.Format("{0} - *** TIME OUT ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

                return bPingRet;
            }
            catch (Exception ex)
            {
                // Records the exception text and falls through to return false.
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                // Runs on every exit from the try block, including the returns inside it, so each
                // finished test block ends with three newlines.
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        #endregion Ping Testing

        #region Registry Testing
        /// <summary>
        /// Returns true if host is valid and connectivit test is successful
        ///         false if the test fails
        ///         MyUserException if user cancelled w/ fnUpdateTestConnectStatus
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestRegistry(string machine, string regHive,
            ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Same counter and cancel sequence as TestPing. The hive name given by the caller
            // appears in the header.
            string sResult = string.Format("{0} - Test {1}: Access to registry '{2}'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount, regHive);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");

            reason += sResult;
            try
            {
                // Worked out before the hive switch, but only used when opening the key.
                bool bLocalTest = machine.IsLocalMachine();
                Microsoft.Win32.RegistryHive hive;
                // Upper-casing the name makes the match case-insensitive, so "hkey_local_machine"
                // selects LocalMachine. Only the six full HKEY_ names are accepted, not short
                // forms.
                switch (regHive.ToUpper())
                {
                    case "HKEY_LOCAL_MACHINE":
                        {
                            hive = Microsoft.Win32.RegistryHive.LocalMachine;
                            break;
                        }
                    case "HKEY_CURRENT_USER":
                        {
                            hive = Microsoft.Win32.RegistryHive.CurrentUser;
                            break;
                        }
                    case "HKEY_CLASSES_ROOT":
                        {
                            hive = Microsoft.Win32.RegistryHive.ClassesRoot;
                            break;
                        }
                    case "HKEY_USERS":
                        {
                            hive = Microsoft.Win32.RegistryHive.Users;
                            break;
                        }
                    case "HKEY_PERFORMANCE_DATA":
                        {
                            hive = Microsoft.Win32.RegistryHive.PerformanceData;
                            break;
                        }
                    case "HKEY_CURRENT_CONFIG":
                        {
                            hive = Microsoft.Win32.RegistryHive.CurrentConfig;
                            break;
                        }
                    default:
                        {
                            // An unknown hive name fails the test without any registry call. The
                            // finally step still adds the trailing newlines.
                            reason += string.Format("{0} - *** Unknown registry hive {1} ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), regHive);
                            return false;
                        }
                }
                // An empty machine name makes OpenRemoteBaseKey open the local registry. Opening
                // the base key is the whole test, and the key is disposed at once.
                using (Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.RegistryKey.OpenRemoteBaseKey(hive,
                    bLocalTest ? string.Empty : machine))
                {
                    reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                }
                return true;
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        #endregion Registry Testing

        #region EventLog Testing
        /// <summary>
        /// Returns true if host is valid and connectivit test is successful
        ///         false if the test fails
        ///         MyUserException if user cancelled w/ fnUpdateTestConnectStatus
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestLegacySecurityLog(string machine, ref int iTestCount,
            ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Checks the Security log through the Win32 OpenEventLog call instead of the managed
            // event log classes.
            string sResult = string.Format("{0} - Test {1}: Access to Security log (Legacy API)\r\n", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");

            reason += sResult;
            try
            {
                // Passes the machine name as the server name. A zero handle means the open failed.
                IntPtr elHandle = OpenEventLog(machine, "Security");
                if (elHandle == IntPtr.Zero)
                {
                    int iErr = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    // This MyUserException is raised inside the try block, so the catch below
                    // turns it into a report line and a false result. Only the cancel exception
                    // thrown before the try reaches the caller.
                    throw new MyUserException("Win32 Error Code: {0}", iErr);
                }
                // The handle is only needed to prove access, so it is closed right away.
                CloseEventLog(elHandle);
                reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return true;
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        /// <summary>
        /// Returns true if host is valid and connectivit test is successful
        ///         false if the test fails
        ///         MyUserException if user cancelled w/ fnUpdateTestConnectStatus
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestEventLog(string machine, string logon, string password, string logType, bool bUseVista, 
            ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // In Vista mode the header has no suffix. Otherwise it is marked "(Legacy API)".
            string sResult = string.Format("{0} - Test {1}: Access to event log '{2}' {3}\r\n", 
                DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount, logType, bUseVista ? "" : "(Legacy API)");
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");
            reason += sResult;
            try
            {
                // The Vista path queries through EventLogReader and can use alternate credentials.
                // The legacy path uses the EventLog class with the current credentials only.
                if (bUseVista)
                {
                    int iSeconds = 30;
                    // Selects events created in the last 30 seconds. timediff works in
                    // milliseconds, so 30 * 1000 gives "<= 30000".
                    string queryString = String.Format("*[System[TimeCreated[timediff(@SystemTime) <= {0}]]]", iSeconds * 1000);
                    System.Diagnostics.Eventing.Reader.EventLogQuery qEventLogs = new System.Diagnostics.Eventing.Reader.EventLogQuery(logType,
                        System.Diagnostics.Eventing.Reader.PathType.LogName, queryString);
                    // A session is only attached when the machine name differs from the local
                    // name, compared case-insensitively. Otherwise the query runs on the local log
                    // in the default session.
                    if (string.Compare(machine, Environment.MachineName, true) != 0)
                    {
                        string sDomain;
                        // Called with logon by reference. The logon left afterwards and the
                        // sDomain it outputs are passed as user and domain to the session.
                        Utilities.ParseUserDomain(ref logon, out sDomain);
                        // Explicit credentials are used only when both logon and password are
                        // non-empty. Otherwise the remote session uses the current identity.
                        if (!string.IsNullOrEmpty(logon) && !string.IsNullOrEmpty(password))
                        {
                            using (System.Security.SecureString securePassword = new System.Security.SecureString())
                            {
                                // SecureString has no constructor that takes a string, so the
                                // password is added one character at a time.
                                foreach (char ch in password)
                                {
                                    securePassword.AppendChar(ch);
                                }

                                qEventLogs.Session = new System.Diagnostics.Eventing.Reader.EventLogSession(machine,
                                    sDomain, logon, securePassword, System.Diagnostics.Eventing.Reader.SessionAuthentication.Default);
                            }
                        }
                        else
                            qEventLogs.Session = new System.Diagnostics.Eventing.Reader.EventLogSession(machine);
                    }

                    // Creating the reader and reading one event runs the query against the log.
                    // ReadEvent returns null when nothing matched in the last 30 seconds, and this
                    // still counts as success because access worked.
                    using (System.Diagnostics.Eventing.Reader.EventLogReader readEventLogs = new System.Diagnostics.Eventing.Reader.EventLogReader(qEventLogs))
                    {
                        readEventLogs.ReadEvent();
                        reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                        return true;
                    }
                }
                else
                {
                    // Opens the log by name on the given machine with the caller's own
                    // credentials.
                    using (System.Diagnostics.EventLog ev = new System.Diagnostics.EventLog(logType, machine))
                    {
                        // Reading the entry count, and the newest entry when there is one, makes
                        // the log actually be read. An access failure therefore shows up here as
                        // an exception.
                        int iCount = ev.Entries.Count;
                        System.Diagnostics.EventLogEntry entry = iCount > 0 ? ev.Entries[iCount - 1] : null;
                        reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        #endregion EventLog Testing

        #region Perf Counter

        /// <summary>
        /// Reads total CPU time from the machine's Processor counter to check that remote
        /// performance counters can be reached. The reading itself is recorded in the report.
        /// </summary>
        public static bool TestPerfCounter(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sResult = string.Format("{0} - Test {1}: Access to Performance counters\r\n", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");
            reason += sResult;

            try
            {
                // Builds the counter for Processor\% Processor Time, instance _Total, on the given
                // machine. Creating and sampling it fails with an exception when the counters
                // cannot be reached.
                using (System.Diagnostics.PerformanceCounter cpuPerf = new System.Diagnostics.PerformanceCounter("Processor", "% Processor Time", "_Total", machine))
                {
                    // This is a rate counter. The first NextValue has no earlier sample to compare
                    // with, so it reads as zero, and a second sample one second later gives a real
                    // value.
                    float fCpuTime = cpuPerf.NextValue();
                    System.Threading.Thread.Sleep(1000);
                    fCpuTime = cpuPerf.NextValue();
                    // Writes the counter path and the value with two decimals. For example,
                    // 12.3456 prints as "12.35".
                    reason += string.Format("{0} - [VALID] \\\\{1}\\Processor(_Total)\\% Processor Time = {2:n2}\r\n",
                        DateTime.UtcNow.ToString("HH:mm:ss"), machine, fCpuTime);
                    return true;
                }
            }
            catch(Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }


        #endregion

        #region SCM Testing
        /// <summary>
        /// Returns true if host is valid and connectivit test is successful
        ///         false if the test fails
        ///         MyUserException if user cancelled w/ fnUpdateTestConnectStatus
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestSCM(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Tries stronger access first and falls back to weaker access. The result records
            // which level worked.
            string sResult = string.Format("{0} - Test {1}: Access to Service Control Manager\r\n", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");

            reason += sResult;
            try
            {
                // The first attempt passes true and is reported as full access. Any exception from
                // it is dropped, and the read-only attempt follows.
                try
                {
                    TalbeVo.ServiceInstaller.TestSCMAccess(machine, true);
                    // This line and the other SCM result lines end in a tab after the newline.
                    reason += string.Format("{0} - [VALID] Full Access \r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
                catch (Exception)
                {
                }
                // The second attempt passes false and is reported as read-only. Only this
                // attempt's exception is recorded. The outer try has no catch, so the outer block
                // only adds the trailing newlines.
                try
                {
                    TalbeVo.ServiceInstaller.TestSCMAccess(machine, false);
                    reason += string.Format("{0} - [VALID] Read Access Only \r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
                catch (Exception ex)
                {
                    reason += string.Format("{0} - *** Exception *** {1}\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
                }
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        #endregion SCM Testing

        #region AdminShare Testing
        /// <summary>
        /// Returns true if host is valid and admin share testing is successful.
        ///         false if the test fails
        ///         MyUserException if user cancelled w/ fnUpdateTestConnectStatus
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestAdminShare(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string sResult = string.Format("{0} - Test {1}: Access to Admin Share\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");

            reason += sResult;
            try
            {
                // Listing the top-level folders of the C$ share proves it is reachable. For
                // machine "srv01" the path is \\srv01\C$. The list itself is discarded.
                System.IO.Directory.GetDirectories(string.Format(@"\\{0}\C$",machine));
                reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return true;
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        #endregion AdminShare Testing

        #region WMI Testing
        /// <summary>
        /// Returns true if host is valid and WMI testing is successful
        ///         false if the test fails
        ///         MyUserException if user cancelled w/ fnUpdateTestConnectStatus
        ///         
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="logon">Logon is null, default to current credential</param>
        /// <param name="password"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestWMI(string machine, string logon, string password, bool bTestHardened,
            ref int iTestCount, ref string reason, ref string OS, ref bool? b64Bit, ref string TZ, ref bool? bDST, ref bool? bKB5003635OrLaterInstalled,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Beyond the connection check, this also fills the caller's OS, 64-bit, time zone,
            // daylight saving and security-update values through its ref parameters.
            string sResult = string.Format("{0} - Test {1}: Access of WMI Name Space '\\root\\cimv2'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");

            reason += sResult;
            try
            {
                bool bLocalTest = machine.IsLocalMachine();
                System.Management.ConnectionOptions options = new System.Management.ConnectionOptions();
                // With no logon, WMI impersonates the current identity. With a logon, the given
                // username and password are used instead.
                if (string.IsNullOrEmpty(logon))
                {
                    options.Impersonation = System.Management.ImpersonationLevel.Impersonate;
                }
                else
                {
                    options.Username = logon;
                    options.Password = password;
                }
                string sWmiNamespace;
                // A local machine uses the namespace path without a server prefix. A remote
                // machine uses \\machine\root\cimv2.
                if (bLocalTest)
                    sWmiNamespace = @"\root\cimv2";
                else
                    sWmiNamespace = string.Format(@"\\{0}\root\cimv2", machine);
                System.Management.ManagementScope scope = new System.Management.ManagementScope(sWmiNamespace, options);
                // A connect failure gets its own message naming the namespace and returns false at
                // once. The finally step still adds the newlines.
                try
                {
                    scope.Connect();
                }
                catch(Exception ex)
                {
                    reason += string.Format("{0} - *** Failed to connect to WMI namespace {1} *** {2}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), 
                        sWmiNamespace, ex.ExceptionSimpleToString());
                    return false;
                }
                string sRelease = string.Empty;
                // Fills OS, sRelease, b64Bit, TZ and bDST from the connected scope. The ref values
                // go straight back to the caller.
                scope.GetWindowsOSByWMIHelper(ref OS, ref sRelease, ref b64Bit, ref TZ, ref bDST);

                string sOSInstalledSecurityUpdate = string.Empty;
                // The update check only runs when requested. Without it,
                // bKB5003635OrLaterInstalled keeps whatever value the caller passed in, and that
                // value still decides which message follows.
                if (bTestHardened)
                {
                    TorraBex.TestExtension.TestOSHardened(scope, ref bKB5003635OrLaterInstalled, ref sOSInstalledSecurityUpdate);
                }

                string sOSVersion;
                // Adds the release in parentheses when there is one. For example, OS "X" with
                // release "R" gives "X (R)", and an empty release gives just "X".
                if (string.IsNullOrEmpty(sRelease))
                    sOSVersion = OS;
                else
                    sOSVersion = string.Format("{0} ({1})", OS, sRelease);
                // Three outcomes: null shows only the version, true adds the installed update text
                // from TestOSHardened, and false states that the update is missing.
                if (!bKB5003635OrLaterInstalled.HasValue)
                {
                    reason += string.Format("{0} - [VALID] OS Version: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), sOSVersion);
                }
                else if (bKB5003635OrLaterInstalled == true)
                {
                    reason += string.Format("{0} - [VALID] OS Version: {1}, Installed Security Update: {2}\r\n", 
                        DateTime.UtcNow.ToString("HH:mm:ss"), sOSVersion, sOSInstalledSecurityUpdate);
                }
                else
                {
                    reason += string.Format("{0} - [VALID] OS Version: {1}, Security Update KB5003635 or later is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), sOSVersion);
                }
                // Added only when the helper set bDST. "(DST)" is written only when daylight
                // saving is true.
                if (bDST.HasValue)
                    reason += ", " + TZ + " " + (bDST == true ? "(DST)" : "");
                return true;
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        #endregion WMI Testing

        #region PSRemoting Testing
        /// <summary>
        /// Returns true if host is valid and PS Remoting testing is successful
        ///         false if the test fails
        ///         MyUserException if user cancelled w/ fnUpdateTestConnectStatus
        ///         
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="logon">Logon is null, default to current credential</param>
        /// <param name="password"></param>
        /// <param name="reason"></param>
        /// <param name="fnUpdateTestConnectStatus"></param>
        /// <returns></returns>
        public static bool TestPSRemoting(string machine, string logon, string password, bool bHttps, int port, 
            bool bTestHardened, ref int iTestCount, 
            ref string reason, ref string OS, ref bool? b64Bit, ref string TZ, ref bool? bDST, ref bool? bKB5003635OrLaterInstalled,
            UpdateTestConnectStatus fnUpdateTestConnectStatus, bool bHyperV)
        {
            // bHyperV only changes the header wording. The checks are the same either way.
            string sResult = string.Format("{0} - Test {1}: Access of {2}PowerShell Remoting\r\n", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount, bHyperV ? "Hyper-V Host " : "");
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sResult) == true)
                throw new MyUserException("User Cancelled");

            reason += sResult;
            try
            {
                // Remoting is not tried for the local machine. That counts as a pass, and OS
                // details are left as they were.
                if (machine.IsLocalMachine())
                {
                    reason += string.Format("{0} - [VALID] PS Remoting is not used for local machine\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
                // With no explicit logon and a current account name ending in "$", the test is
                // skipped. It returns true, so the skip does not count as a failure.
                if (string.IsNullOrEmpty(logon) && Environment.UserName.EndsWith("$"))
                {
                    reason += string.Format("{0} - [SKIPPED] PS Remoting is not available for gMSA service account. Alternative Credential is required\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    return true;
                }
                string sRelease = string.Empty;
                string sOSInstalledSecurityUpdate = string.Empty;
                string sOSVersion;
                // The last argument passed to GetPSRemotingRunspace is false. Port and bHttps
                // choose the endpoint. The runspace is disposed when this block ends, before the
                // result lines are written.
                using (Runspace runspace = PSExtensions.GetPSRemotingRunspace(machine, logon, password,
                    port, bHttps, false))
                {
                    try
                    {
                        // Opening the runspace is where connection and authentication failures
                        // show up. They are reported as "*** Error ***" with a false result.
                        runspace.Open();
                    }
                    catch (Exception ex)
                    {
                        reason += string.Format("{0} - *** Error *** {1}\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"),
                            ex.ExceptionSimpleToString());
                        return false;
                    }

                    // Fills the same ref outputs as the WMI path, but reads them over the open
                    // runspace.
                    runspace.GetWindowsOSByPSHelper(ref OS, ref sRelease, ref b64Bit, ref TZ, ref bDST);
                    if (string.IsNullOrEmpty(sRelease))
                        sOSVersion = OS;
                    else
                        sOSVersion = string.Format("{0} ({1})", OS, sRelease);
                    // As in TestWMI, the update flag is only set when bTestHardened is true, so a
                    // value passed in by the caller can still choose the message below.
                    if (bTestHardened)
                    {
                        TorraBex.TestExtension.TestOSHardened(runspace, ref bKB5003635OrLaterInstalled, ref sOSInstalledSecurityUpdate);
                    }
                }
                // sOSVersion is always assigned by this point, because the only way out of the
                // runspace block without setting it is the early return.
                if (!bKB5003635OrLaterInstalled.HasValue)
                {
                    reason += string.Format("{0} - [VALID] OS Version: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), sOSVersion);
                }
                else if (bKB5003635OrLaterInstalled == true)
                {
                    reason += string.Format("{0} - [VALID] OS Version: {1}, Installed Security Update: {2}\r\n", 
                        DateTime.UtcNow.ToString("HH:mm:ss"), sOSVersion, sOSInstalledSecurityUpdate);
                }
                else
                {
                    reason += string.Format("{0} - [VALID] OS Version: {1}, Security Update KB5003635 or later is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), sOSVersion);
                }
                // Unlike the WMI path, this writes a labelled time zone line ending with a
                // newline. It is written only when bDST has a value.
                if (bDST.HasValue)
                    reason += "Time Zone: " + TZ + " " + (bDST == true ? "(DST)" : "") + Environment.NewLine;
                return true;
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                // Runs on every exit from the try block, including the early local, skipped and
                // error returns. Every PS remoting block therefore ends with three newlines.
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }

        #endregion
    }
}
