/*
 * Runs connectivity checks against remote hosts and databases (Telnet login, agent sockets, UNIX
 * agents and relays, SQL Server, Oracle, SNMP) and appends a timestamped text block for each check
 * to the caller's reason string. Each public test except TestUnixPelvatraHelper increments the
 * shared iTestCount and builds a "Test N" status line that it passes to the optional status
 * callback. In most of them, a true return from the callback makes the test throw MyUserException
 * as a cancel. The bool result says pass or fail, and reason holds the details. Most tests close
 * their block with three blank lines in a finally, so early returns inside the try still get them.
 * TestSecureAgent and TestRelay wrap an agent object and hand it to TestUnixPelvatraHelper, which
 * runs shell commands and parses their output into OS and hardware facts.
 */
using System;
using System.Text;
using DrareVel;
using System.Net.NetworkInformation;
using PelvatraUnixCommon;
using NorviRa;
using ValroVan;
using System.Security;
using System.Data.SqlClient;
using nsoftware.IPWorks;
using JalroRio;
using System.Data;
using PelvatraOmegaHelperCPP;
using System.Runtime.Remoting;

namespace AldeZo
{
#region MyTelnet

    public static partial class TestConnect
    {
        /// <summary>
        /// Logs in over Telnet by waiting for the logon prompt, sending the logon, waiting for the
        /// password prompt, sending the password, then waiting for the shell prompt. Only reaching
        /// the shell prompt counts as valid. iTestCount is shared with the caller's other tests and
        /// is incremented once per call.
        /// </summary>
        public static bool TestTelnet(String machine, String logon, String password, int? port, int timeout, string logon_prompt, string password_prompt, string shell_prompt
            , ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Pre-increment, so a caller starting at 0 labels its first test "Test 1".
            string strStatus = string.Format("{0} - Test {1}: Access Of Telnet Connection\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // The cancel check runs before the try, so MyUserException reaches the caller and is
            // not turned into an "Exception" line in reason.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus) == true)
                throw new MyUserException("User Cancelled");

            reason = reason + strStatus;

            // The test is skipped only when both logon and password are empty; if either one is
            // set, it runs. This return is outside the try/finally, so it adds its own trailing
            // blank lines.
            if (String.IsNullOrEmpty(logon) && String.IsNullOrEmpty(password))
            {
                reason = reason + string.Format("{0} - *** Not Configured ***\r\n\t", System.DateTime.UtcNow.ToString("HH:mm:ss"));
                reason = reason + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
                return false;
            }

            try
            {
                // The data and negotiation handlers are attached before connecting, so nothing the
                // host sends right after the connect is missed.
                var mytelnet = new MyTelnet { RuntimeLicense = "IPWORKS_RUNTIME_LICENSE_PLACEHOLDER" };

                mytelnet.OnDataIn += mytelnet.Telnet_OnDataIn;
                mytelnet.OnDo += mytelnet.Telnet_OnDo;
                mytelnet.OnWill += mytelnet.Telnet_OnWill;

                mytelnet.RemoteHost = machine;
                // A null, zero or negative port leaves RemotePort at the component's default.
                if (port.HasValue && port > 0)
                    mytelnet.RemotePort = port.Value;

                // Prompts are matched as substrings, and the defaults drop the first letter:
                // "ogin:" matches both "login:" and "Login:", and "assword:" matches "Password:"
                // and "password:".
                if (string.IsNullOrEmpty(logon_prompt)) logon_prompt = "ogin:";
                if (string.IsNullOrEmpty(password_prompt)) password_prompt = "assword:";
                if (string.IsNullOrEmpty(shell_prompt)) shell_prompt = "$";

                // Actual connection
                try { mytelnet.Connected = true; }
                catch (Exception ex)
                {
                    // A connect failure is logged as "Failed to connect" rather than as a general
                    // exception. The return still passes through the outer finally, which adds the
                    // blank lines.
                    reason = reason + string.Format("{0} - *** Failed to connect *** {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
                    return false;
                }

                // At this point we are definitely connected to the host
                string strData;
                // Retrieve login
                if (!mytelnet.Search(logon_prompt, timeout, out strData))
                {
                    // Each prompt wait uses the same timeout, so the whole login can take up to
                    // three timeouts.
                    reason = reason + string.Format("{0} - *** Missing logon prompt *** {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), logon_prompt);
                    return false;
                }

                // Provide login
                mytelnet.Send(Encoding.ASCII.GetBytes(logon + "\r\n"));
                // Retrieve password
                if (!mytelnet.Search(password_prompt, timeout, out strData))
                {
                    reason = reason + string.Format("{0} - *** Missing password prompt *** {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), password_prompt);
                    return false;
                }

                // Provide password
                mytelnet.Send(Encoding.ASCII.GetBytes(password + "\r\n"));
                // Quick login validation
                if (!mytelnet.Search(shell_prompt, timeout, out strData))
                {
                    // Unlike the prompt failures above, this reports the text gathered in
                    // m_DataIn. That makes a rejected login visible in reason.
                    reason = reason + string.Format("{0} - *** Missing shell prompt *** Received: {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), mytelnet.m_DataIn);
                    return false;
                }

                // Disconnect is called only on this success path.
                mytelnet.Disconnect();
                reason = reason + string.Format("{0} - [VALID]\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"));

                return true;
            }
            catch (Exception ex)
            {
                // Any exception not caught by the inner connect handler, including those from
                // Search or Send, lands here, and the method falls through to return false.
                reason = reason + string.Format("{0} - *** Exception *** {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                // Runs after every return inside the try, success included, so each Telnet block
                // ends with three blank lines.
                reason = reason + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Drops everything up to and including the first occurrence of separator, then trims the
        /// rest. For example, "banner\n@@@@\nLinux\n" with separator "@@@@" becomes "Linux". It
        /// returns false and leaves outputString unchanged when the separator is missing or
        /// outputString is null.
        /// </summary>
        private static bool StripSeparator(this string separator, ref string outputString)
        {
            // On a null outputString, srch is null, and the comparison null >= 0 is false, so the
            // method returns false without throwing.
            int? srch = outputString?.IndexOf(separator);
            if (srch >= 0)
            {
                outputString = outputString.Substring(srch.Value + separator.Length).Trim();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs shell commands through the given agent and parses their output. Only the first
        /// uname is required; it decides the return value. Each later query is independent, so a
        /// failed command or unparsable output leaves that value at the null or empty default set
        /// below.
        /// </summary>
        public static bool TestUnixPelvatraHelper(TestPelvatraUnix unix
            , bool bQueryHW
            , out bool? bLinux, out String OS, out bool? b64Bit, out String TZ, out bool? bDST, out string cpu, out int? core, out int? processor, out int? memory
            , ref string reason)
        {
            // Every out value is assigned at the start, so the early returns below still compile
            // and hand back "unknown" values.
            OS = string.Empty; b64Bit = null; TZ = string.Empty; bDST = null; cpu = null; core = null; processor = null; memory = null; bLinux = null;

            string outputString;
            int iRC;
            UnixErrorType e;
            // Each command echoes this marker first. Anything the agent or login prints before the
            // command's own output is then cut off by StripSeparator.
            string delimiter = "@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@";

            // If the basic uname fails, the error type's description and the raw output are
            // logged, and the test fails.
            if (!unix.ExecuteScript($"echo {delimiter};uname;", ref reason, out iRC, out e))
            {
                outputString = unix.OutputString;
                reason = reason + string.Format("{0} - *** {1} *** {2}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), e.GetDescription(), outputString);
                return false;
            }

            outputString = unix.OutputString;
            // When the marker is not found, the raw output is logged as is and outputString keeps
            // the unstripped text, which later checks still examine.
            if (delimiter.StripSeparator(ref outputString))
                reason = reason + string.Format("{0} - [VALID] {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), outputString);
            else
                reason = reason + String.Format("{0} - {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), unix.OutputString);    // Output non ssh-agent info

            // Skip if we are not querying for HW info
            if (bQueryHW == false)
                return true;

            // The check is case-insensitive and matches "linux" anywhere in the uname output.
            if (outputString?.ToLower().IndexOf("linux") >= 0)
                bLinux = true;
            else
            {
                // Any other OS still counts as a passed connectivity test. The hardware values
                // simply stay unset.
                bLinux = false;
                reason = reason + string.Format("{0} - *** Not a Linux OS *** ({1})\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), outputString);
                return true;
            }

            // uname -r -o gives the kernel release and OS name on one line, stored as is in OS.
            if (unix.ExecuteScript($"echo {delimiter};uname -r -o;", ref reason, out iRC, out e))
            {
                outputString = unix.OutputString;
                if (!delimiter.StripSeparator(ref outputString))
                    reason = reason + String.Format("{0} - {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), unix.OutputString);    // Output non ssh-agent info
                OS = outputString;
            }

            if (unix.ExecuteScript($"echo {delimiter};uname -m;", ref reason, out iRC, out e))
            {
                outputString = unix.OutputString;
                if (!delimiter.StripSeparator(ref outputString))
                    reason = reason + String.Format("{0} - {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), unix.OutputString);    // Output non ssh-agent info
                if (!string.IsNullOrEmpty(outputString))
                {
                    // Only these two exact machine strings are mapped. Anything else, such as
                    // "aarch64", leaves b64Bit null.
                    if (outputString == "x86_64")
                        b64Bit = true;
                    else if (outputString == "x86_32")
                        b64Bit = false;
                }
            }

            // The format gives the numeric offset and zone abbreviation, for example "+02:00
            // CEST", which is passed whole to ParseLinuxTZInfo.
            if (unix.ExecuteScript($"echo {delimiter};date +'%:z %Z';", ref reason, out iRC, out e))
            {
                outputString = unix.OutputString;
                if (!delimiter.StripSeparator(ref outputString))
                    reason = reason + String.Format("{0} - {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), unix.OutputString);    // Output non ssh-agent info
                if (!string.IsNullOrEmpty(outputString))
                    Utilities.ParseLinuxTZInfo(outputString, out TZ, out bDST);
            }

            // cpuinfo repeats "model name" once per logical processor, so only the first line is
            // used.
            if (unix.ExecuteScript($"echo {delimiter};cat /proc/cpuinfo | grep 'model name';", ref reason, out iRC, out e))
            {
                outputString = unix.OutputString;
                if (!delimiter.StripSeparator(ref outputString))
                    reason = reason + String.Format("{0} - {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), unix.OutputString);    // Output non ssh-agent info
                if (!string.IsNullOrEmpty(outputString))
                {
                    string[] lines = outputString?.ParseStringByNewLine();
                    if (lines?.Length > 0)
                    {
                        outputString = lines[0];
                        // For "model name : Intel(R) Xeon(R) ...", the text after the first colon
                        // is kept and trimmed.
                        int index = outputString.IndexOf(':');
                        if (index >= 0)
                            cpu = outputString.Substring(index + 1).Trim();
                    }
                }
            }

            // Pairs each "physical id" line with its following "core id" line, removes duplicate
            // pairs and counts what is left. That counts distinct cores across sockets: 2 sockets
            // × 4 cores gives 8, whatever the hyperthread count.
            if (unix.ExecuteScript($"echo {delimiter};cat /proc/cpuinfo | grep -E '^(physical id|core id)' | paste - - | sort -u | wc -l;", ref reason, out iRC, out e))
            {
                outputString = unix.OutputString;
                if (!delimiter.StripSeparator(ref outputString))
                    reason = reason + String.Format("{0} - {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), unix.OutputString);    // Output non ssh-agent info
                if (!string.IsNullOrEmpty(outputString))
                {
                    string[] lines = outputString?.ParseStringByNewLine();
                    if (lines?.Length > 0)
                    {
                        outputString = lines[0];
                        // A non-numeric first line is swallowed, and core stays null.
                        try { core = int.Parse(outputString.Trim()); }
                        catch { }
                    }
                }
            }

            // Counts lines containing "processor", which cpuinfo gives once per logical processor.
            if (unix.ExecuteScript($"echo {delimiter};cat /proc/cpuinfo | grep processor | wc -l;", ref reason, out iRC, out e))
            {
                outputString = unix.OutputString;
                if (!delimiter.StripSeparator(ref outputString))
                    reason = reason + String.Format("{0} - {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), unix.OutputString);    // Output non ssh-agent info
                if (!string.IsNullOrEmpty(outputString))
                {
                    string[] lines = outputString?.ParseStringByNewLine();
                    if (lines?.Length > 0)
                    {
                        outputString = lines[0];
                        try { processor = int.Parse(outputString.Trim()); }
                        catch { }
                    }
                }
            }

            // The result is converted to whole megabytes, rounded up when the source is in KB or
            // has no unit.
            if (unix.ExecuteScript($"echo {delimiter};cat /proc/meminfo | grep MemTotal;", ref reason, out iRC, out e))
            {
                outputString = unix.OutputString;
                if (!delimiter.StripSeparator(ref outputString))
                    reason = reason + String.Format("{0} - {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), unix.OutputString);    // Output non ssh-agent info
                if (!string.IsNullOrEmpty(outputString))
                {
                    string[] lines = outputString?.ParseStringByNewLine();
                    if (lines?.Length > 0)
                    {
                        outputString = lines[0];
                        int index = outputString.IndexOf(':');
                        if (index >= 0)
                        {
                            try
                            {
                                // For "MemTotal:       16303452 kB" this yields "16303452 KB". The
                                // uppercasing lets one suffix check cover "kB" and "KB".
                                outputString = outputString.Substring(index + 1).Trim().ToUpper();
                                if (outputString.EndsWith("KB"))     // to MB
                                {
                                    outputString = outputString.Substring(0, outputString.Length - 2).TrimEnd();
                                    // 16303452 / 1024 = 15921.34, and the ceiling gives 15922 MB.
                                    memory = (int)(Math.Ceiling(double.Parse(outputString) / 1024));
                                }
                                else if (outputString.EndsWith("MB"))  // to MB
                                {
                                    outputString = outputString.Substring(0, outputString.Length - 2).TrimEnd();
                                    memory = int.Parse(outputString);
                                }
                                else if (outputString.EndsWith("GB"))  // to MB
                                {
                                    outputString = outputString.Substring(0, outputString.Length - 2).TrimEnd();
                                    // A GB value must be a whole number here; "15.5 GB" fails
                                    // int.Parse, and the catch leaves memory null.
                                    memory = int.Parse(outputString) * 1024;
                                }
                                else
                                    memory = (int)(Math.Ceiling(double.Parse(outputString) / 1024 / 1024));
                            }
                            catch { }
                        }
                    }
                }
            }

            // Reaching here means the required uname succeeded, so the result is true even if
            // every optional query failed.
            return true;
        }

        /// <summary>
        /// Labels the test by the node's communication option and then delegates the real work to
        /// TestUnixPelvatraHelper with a secure-agent object. The helper assigns all the hardware
        /// out values, and its result is returned unchanged.
        /// </summary>
        public static bool TestSecureAgent(OmegaCMDBXEntity node
            , bool bQueryHW
            , out bool? bLinux, out String OS, out bool? b64Bit, out String TZ, out bool? bDST, out string cpu, out int? core, out int? processor, out int? memory
            , ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            OS = string.Empty; b64Bit = null; TZ = string.Empty; bDST = null;

            // OPT_SHELL_AGENT is labelled as the shell script agent; every other option is
            // labelled as the UNIX agent.
            string strStatus = string.Format("{0} - Test {1}: Access Of {2}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, node.unix.CommOption == UnixCommOption.OPT_SHELL_AGENT ? "Secure Shell Script Agent" : "Secure UNIX Agent");
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus) == true)
                throw new MyUserException("User Cancelled");

            reason = reason + strStatus;

            // The same option check is passed into the agent object as a bool, so the label and
            // the agent mode agree.
            return TestUnixPelvatraHelper(new PelvatraUnixCommon.TestSecureAgent(node, "TEST", node.unix.CommOption == UnixCommOption.OPT_SHELL_AGENT)
                , bQueryHW, out bLinux, out OS, out b64Bit, out TZ, out bDST, out cpu, out core, out processor, out memory, ref reason);
        }

        /// <summary>
        /// Does the same as TestSecureAgent but through a relay object. The relay host list and the
        /// sequential flag are copied from the node's UNIX settings before the helper runs any
        /// command.
        /// </summary>
        public static bool TestRelay(OmegaCMDBXEntity node
            , bool bQueryHW
            , out bool? bLinux, out String OS, out bool? b64Bit, out String TZ, out bool? bDST, out string cpu, out int? core, out int? processor, out int? memory
            , ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            OS = string.Empty; b64Bit = null; TZ = string.Empty; bDST = null;

            string strStatus = string.Format("{0} - Test {1}: Access Of Relay Agent\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus) == true)
                throw new MyUserException("User Cancelled");

            reason = reason + strStatus;

            return TestUnixPelvatraHelper(new PelvatraUnixCommon.TestRelay(node, "TEST") { relay_host = node.unix.RelayHosts, bSequential = node.unix.bUseRelaySequential }
                , bQueryHW, out bLinux, out OS, out b64Bit, out TZ, out bDST, out cpu, out core, out processor, out memory, ref reason);
        }

        /// <summary>
        /// Only checks that a TCP connection to the agent port can be opened and closed; no data is
        /// exchanged. The option picks both the label and the default port used when port is zero
        /// or negative.
        /// </summary>
        public static bool TestSocket(String machine, int port, int timeout, ValroVan.UnixCommOption? option, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strStatus;

            // A null option means the relay agent, with default port 3062.
            if (option == null)
            {
                strStatus = string.Format("{0} - Test {1}: Access Of Relay Agent\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
                if (port <= 0)
                    port = 3062;
            }
            else
            {
                switch (option.Value)
                {
                    // The rule-engine option is never connected to. The callback receives the
                    // status line, but its result is not checked, the status line is not added to
                    // reason, and no trailing blank lines are written.
                    case ValroVan.UnixCommOption.OPT_UNIX_RE:
                        strStatus = string.Format("{0} - Test {1}: Access Of UNIX Rule Engine\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
                        fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus);
                        reason = reason + string.Format("{0} - *** NOT TESTED ***\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"));
                        return false;
                    case ValroVan.UnixCommOption.OPT_SHELL_AGENT:
                        strStatus = string.Format("{0} - Test {1}: Access Of Secure Shell Script Agent\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
                        // The shell script agent defaults to 3061; every other option falls to
                        // 3060 below.
                        if (port <= 0)
                            port = 3061;
                        break;
                    default:
                        strStatus = string.Format("{0} - Test {1}: Access Of Secure UNIX Agent\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
                        if (port <= 0)
                            port = 3060;
                        break;
                }
            }

            // The port is already settled here, so an explicit positive port always overrides the
            // defaults above.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus) == true)
                throw new MyUserException("User Cancelled");

            reason = reason + strStatus;

            try
            {
                Ipport socket = new Ipport { RuntimeLicense = "IPWORKS_RUNTIME_LICENSE_PLACEHOLDER" };

                socket.RemoteHost = machine;
                socket.RemotePort = port;

                // Actual connection
                try { socket.Connected = true; }
                catch (Exception ex)
                {
                    // The return inside the try still passes through the finally, which adds the
                    // blank lines.
                    reason = reason + string.Format("{0} - *** Failed to connect *** {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
                    return false;
                }

                socket.Disconnect();
                reason = reason + string.Format("{0} - [VALID]\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"));

                return true;
            }
            catch (Exception ex)
            {
                reason = reason + string.Format("{0} - *** Exception *** {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason = reason + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
            }

            return false;
        }

        /// <summary>
        /// Opens a connection and runs a one-row query. Success requires both a working login and a
        /// DateTime result, and the server's UTC time is logged as proof.
        /// </summary>
        public static bool TestSQLServer(
              string sql_server
            , string database
            , string sql_logon
            , string sql_password
            , bool bTrustServerCert
            , bool bEncrypt
            , ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strStatus = string.Format("{0} - Test {1}: Access Of SQL Server '{2}'\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, sql_server);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus) == true)
                throw new MyUserException("User Cancelled");

            reason = reason + strStatus;

            // The stored password is transformed with the logon as an input before it is used; the
            // false flag selects the direction passed to EncryptOrDecryptPassword.
            sql_password = Utilities.EncryptOrDecryptPassword(sql_logon, sql_password, false);

            // The server and database names are upper-cased, and a null database stays null.
            string connectionString = Utilities.MakeConnectionString(SQLType.SQLServer, sql_server.ToUpper(), database?.ToUpper(), null, sql_logon, sql_password, bTrustServerCert, bEncrypt);
            try
            {
                using (SqlConnection c = new SqlConnection(connectionString))
                {
                    // Build and execute query
                    SqlCommand cmd = new SqlCommand("select GETUTCDATE();", c);
                    c.Open();
                    // The cast below assumes GETUTCDATE returns a DateTime. A failed cast would be
                    // caught and logged as an exception like any connection error.
                    object retVal = cmd.ExecuteScalar();
                    // The success line ends with tabs instead of a newline, so the blank lines
                    // added in the finally follow it directly.
                    reason = reason + string.Format("{0} - [VALID] System Time = {1}\r\n\t\t", System.DateTime.UtcNow.ToString("HH:mm:ss"), ((DateTime)retVal).ToString("ddd, dd MMM yyyy HH:mm:ss (UTC)"));
                    return true;
                }
            }
            catch (Exception ex)
            {
                reason = reason + string.Format("{0} - *** Exception *** {1}\r\n\t", System.DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                // This runs after the using block has disposed the connection, on both the success
                // and failure paths.
                reason = reason + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
            }

            return false;
        }

        /// <summary>
        /// Records a SQL Server test as "Not Configured" so the test numbering and the report
        /// layout match a real test. It always returns false.
        /// </summary>
        public static bool TestSQLNotConfigured(ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strStatus = string.Format("{0} - Test {1}: Access of SQL Server\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus) == true)
                throw new MyUserException("User Cancelled");

            reason = reason + strStatus;

            reason = reason + string.Format("{0} - *** Not Configured ***\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"));
            reason = reason + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
            return false;
        }

        /// <summary>
        /// Builds an Oracle TCP connect descriptor from host, port and service name, then opens a
        /// connection. Success is reported with the server version the connection exposes.
        /// </summary>
        public static bool TestOracle(
              string host
            , int? port
            , string service_name
            , string logon
            , string password
            , ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strStatus = string.Format("{0} - Test {1}: Access Of Oracle Service '{2}'\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, service_name);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus) == true)
                throw new MyUserException("User Cancelled");

            reason = reason + strStatus;

            // The password is transformed in the same way as in TestSQLServer before it is used.
            password = Utilities.EncryptOrDecryptPassword(logon, password, false);

            try
            {
                using (var connection = new Oracle.ManagedDataAccess.Client.OracleConnection())
                {
                    var csb = new Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder();
                    // A null port falls back to 1521. For example, host "db1" and service "ORCL"
                    // give HOST=db1, PORT=1521, SERVICE_NAME=ORCL.
                    string dataSource = string.Format("(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1}))(CONNECT_DATA=(SERVICE_NAME={2})))", host, port ?? 1521, service_name);
                    csb.UserID = logon;
                    csb.Password = password;
                    csb.DataSource = dataSource;
                    connection.ConnectionString = csb.ConnectionString;
                    connection.Open();
                    // ServerVersion is read only after Open succeeds; reading it earlier would not
                    // reflect the server.
                    reason = reason + string.Format("{0} - [VALID] Oracle Version = {1}\r\n\t\t\t", System.DateTime.UtcNow.ToString("HH:mm:ss"), connection.ServerVersion);
                    return true;
                }
            }
            catch (Exception ex)
            {
                reason = reason + string.Format("{0} - *** Exception *** {1}\r\n\t", System.DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason = reason + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
            }

            return false;
        }

        /// <summary>
        /// Records an Oracle test as "Not Configured" in the same numbered format. It always
        /// returns false.
        /// </summary>
        public static bool TestOracleNotConfigured(ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strStatus = string.Format("{0} - Test {1}: Access of Oracle Server\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strStatus) == true)
                throw new MyUserException("User Cancelled");

            reason = reason + strStatus;

            reason = reason + string.Format("{0} - *** Not Configured ***\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"));
            reason = reason + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
            return false;
        }

        /// <summary>
        /// Sends one SNMP GET for two system objects and retries on any exception. In total it
        /// makes retry + 1 attempts: with retry = 2, attempts 0, 1 and 2 are made, and the third
        /// failure returns false.
        /// </summary>
        private static bool SendSnmpRequest(nsoftware.IPWorksSNMP.Snmpmgr mgr, int retry, ref string reason)
        {
            // Clearing first keeps objects added by an earlier call on the same manager out of
            // this request.
            mgr.Objects.Clear();

            mgr.Objects.Add(new nsoftware.IPWorksSNMP.SNMPObject("1.3.6.1.2.1.1.5.0", null, nsoftware.IPWorksSNMP.SNMPObjectTypes.sotString));  // .iso.org.dod.internet.mgmt.mib-2.system.sysName
            mgr.Objects.Add(new nsoftware.IPWorksSNMP.SNMPObject("1.3.6.1.2.1.1.2.0", null, nsoftware.IPWorksSNMP.SNMPObjectTypes.sotObjectIdentifier)); // .iso.org.dod.internet.mgmt.mib-2.system.sysObjectID

            // The loop has no exit condition and ends only through break on success or return once
            // the retries are used up. There is no delay between attempts.
            for (int testAttempts = 0; ; testAttempts++)
            {
                try
                {
                    mgr.SendGetRequest();
                }
                catch(Exception ex)
                {
                    // With zero or a negative retry, the first failure already meets this check,
                    // so only one attempt is made.
                    if(testAttempts >= retry)
                    {
                        reason = reason + string.Format("{0} - *** Timeout *** {1}\r\n", System.DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
                        return false;
                    }
                    // Earlier failures are discarded; only the last exception is written into
                    // reason.
                    continue;
                }
                break;
            }

            return true;
        }
    }
}
