/*
 * Runs connectivity tests against a remote machine (Remote Desktop, Hyper-V PowerShell remoting,
 * SSH through plink.exe or through the SSH library's Sexec component) and reads Linux hardware
 * figures over SSH. Each test increments iTestCount, sends its header to the optional status
 * callback, and throws MyUserException if the callback returns true. It then appends timestamped
 * result lines to the shared ref string reason and returns true only on a verified success.
 * GetLinuxHardwareInfo calls GetLinuxSystemInfoSSH once per shell command, and each call opens and
 * disposes its own session. The two static handlers at the end collect that session's stdout and
 * stderr into MySexec.outputString.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using DrareVel;
namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// Success is decided by ConnectRDP alone: if it returns without throwing, the method
        /// returns true. The session-liveness check that follows only chooses between a VALID and a
        /// WARNING line. A failure inside the liveness check is logged and still counts as success.
        /// </summary>
        public static bool TestRDP(string machine, string ip, string logon, string password, bool RDPAdminConsole, int? RDPPort, bool RDPUseMSTSC, ref int iTestCount, ref String reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The count is pre-incremented, so a caller starting from 0 gets "Test 1". Timestamps
            // are UTC in HH:mm:ss.
            string strTest = String.Format("{0} - Test {1}: Access of Remote Desktop{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, DrareVel.Constant.EOL);
            // With a null callback, the null-conditional call yields null, which is not true, so
            // the test runs. The cancel exception is raised before the try block, so none of this
            // method's catch or finally blocks see it and reason is left untouched.
            if (fnUpdateTestConnectStatus?.Invoke(DrareVel.WEBAPI_WO_Status.PROCESSING, strTest, false) == true)
            {
                throw new DrareVel.MyUserException("User Cancelled");
            }
            // The header is appended only after the cancel check has passed.
            reason += strTest;

            try
            {
                string[] retValue;
                // retValue is only written into reason when the liveness check below throws. Any
                // exception from this call skips straight to the outer catch and the method
                // returns false.
                TalbeVo.RDPExtension.ConnectRDP(ip, logon, password, RDPAdminConsole, RDPPort, RDPUseMSTSC, out retValue, 120);

                try
                {
                    string RDPPortString;
                    // The liveness check is made against the machine name, whereas the connection
                    // above used ip.
                    if (!TalbeVo.RDPExtension.TestRDPSessLive(machine, logon, out RDPPortString))
                    {
                        reason += String.Format("{0} - [WARNING] Successfully RDP Terminal into machine but RDP session did not stay{1}", DateTime.UtcNow.ToString("HH:mm:ss"), DrareVel.Constant.EOL);
                    }
                    else
                    {
                        reason += String.Format("{0} - [VALID] Successfully RDP Terminal into machine{1}", DateTime.UtcNow.ToString("HH:mm:ss"), DrareVel.Constant.EOL);
                    }
                }
                catch (Exception)
                {
                    reason += String.Format("{0} - [WARNING] Could not determine live RDP sessions. Assumed RDP Terminal into machine successfully{1}", DateTime.UtcNow.ToString("HH:mm:ss"), DrareVel.Constant.EOL);

                    // The connect output is joined with newlines so each returned line stays on
                    // its own line in reason.
                    if (retValue != null && retValue.Length > 0)
                    {
                        reason += String.Join(Environment.NewLine, retValue) + System.Environment.NewLine;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // The outer catch covers connect failures only, because liveness failures are
                // caught by the inner catch. After it, execution falls through to return false.
                reason += String.Format("{0} - *** Failed to RDP Terminal into machine. Exception: {1}{2}",
                    DateTime.UtcNow.ToString("HH:mm:ss"),
                    e.ExceptionSimpleToString(), DrareVel.Constant.EOL);
            }
            finally
            {
                // The finally runs on both the success return and the failure path, so every RDP
                // block ends with the same three-newline separator.
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }

        /// <summary>
        /// Opens a PowerShell remoting runspace to the Hyper-V host and lists VM names with Get-VM.
        /// It returns true only when one of them equals vm, ignoring case. Open failures, pipeline
        /// failures and a missing VM all return false with a line in reason.
        /// </summary>
        public static bool TestHyperV(string machine, string logon, string password, bool bHttps, int port, string vm, ref int iTestCount, ref String reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strTest = String.Format("{0} - Test {1}: Access of Hyper-V Host PowerShell Remoting{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, DrareVel.Constant.EOL);
            if (fnUpdateTestConnectStatus?.Invoke(DrareVel.WEBAPI_WO_Status.PROCESSING, strTest, false) == true)
            {
                throw new DrareVel.MyUserException("User Cancelled");
            }
            reason += strTest;

            try
            {
                bool found = false;
                // The using block disposes the runspace on every path, including the early return
                // when Open fails.
                using (Runspace runspace = DrareVel.PSExtensions.GetPSRemotingRunspace(machine, logon, password, port, bHttps, false))
                {
                    try
                    {
                        // Open is where authentication and transport errors surface. They are
                        // reported as "*** Error ***" followed by a tab, and the finally below
                        // still appends the separator.
                        runspace.Open();
                    }
                    catch (Exception e)
                    {
                        reason += String.Format("{0} - *** Error *** {1}{2}{3}", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString(), DrareVel.Constant.EOL, "\t");
                        return false;
                    }

                    // Select-Object name reduces each result to a single "name" property, which
                    // the loop reads.
                    using (Pipeline pipeline = runspace.CreatePipeline("Get-VM | select-object name"))
                    {
                        Collection<PSObject> results = pipeline.Invoke();

                        foreach (PSObject outputItem in results)
                        {
                            try
                            {
                                // string.Compare with ignoreCase true, so "web01" matches "WEB01".
                                // If reading one item throws, the empty catch skips it and
                                // scanning continues with the next object.
                                if (0 == string.Compare(outputItem.Properties["name"].Value?.ToString(), vm, true))
                                {
                                    found = true;
                                    // The scan stops at the first match. An empty result set
                                    // leaves found false.
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                if (found)
                {
                    reason += String.Format("{0} - [VALID] Found VM: {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), vm, DrareVel.Constant.EOL);
                }
                else
                {
                    // A host that answered but lists no matching VM lands here and returns false.
                    reason += String.Format("{0} - *** VM '{1}' is NOT found on Hyper-V Host {2}{3}", DateTime.UtcNow.ToString("HH:mm:ss"), vm, machine, DrareVel.Constant.EOL);
                }
                return found;
            }
            catch (Exception e)
            {
                // Errors from creating the runspace or from pipeline.Invoke end up here, and the
                // method then returns false.
                reason += String.Format("{0} - *** Exception *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString(), DrareVel.Constant.EOL);
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }

        /// <summary>
        /// Runs plink.exe with the remote command "exit 99". plink returns the remote command's
        /// exit status, so an exit code of 99 shows that logon succeeded and the command ran on the
        /// host. The surrounding loop repeats the attempt when plink stops at a host-key or y/n
        /// prompt, adjusting arguments and stdin according to the flags below.
        /// </summary>
        public static bool TestPlink(string machine, string logon, string password, string ppk, string PlinkOtherParameters, int? port, int timeout, ref int iTestCount, ref String reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strTest = String.Format("{0} - Test {1}: Access Of SSH Connection{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, DrareVel.Constant.EOL);
            if (fnUpdateTestConnectStatus?.Invoke(DrareVel.WEBAPI_WO_Status.PROCESSING, strTest, false) == true)
            {
                throw new DrareVel.MyUserException("User Cancelled");
            }
            reason += strTest;

            // When logon, password and key file are all empty, no process is started. The
            // separators are written into the message itself because this return is outside the
            // try/finally that normally adds them.
            if (String.IsNullOrEmpty(logon) && String.IsNullOrEmpty(password) && String.IsNullOrEmpty(ppk))
            {
                reason += String.Format("{0} - *** Not Configured ***{1}{2}{3}", DateTime.UtcNow.ToString("HH:mm:ss"), DrareVel.Constant.EOL, "\t", Environment.NewLine + Environment.NewLine + Environment.NewLine);
                return false;
            }

            // When true, the next attempt redirects stdin and types "y" to answer a y/n prompt
            // seen on a timed-out attempt.
            bool bInputY = false;
            // When true, "-batch" is removed from the extra parameters. It is set after plink
            // reports that it cannot confirm a host key in batch mode.
            bool bFailHostKeyNotInCache = false;
            // Set when "-batch" has been restored after a prompt. Once set, it stops further y/n
            // and host-key retries so the next failure is reported.
            bool bReTry = false;

            while (true)
            {
                try
                {
                    using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                    {
                        // A failure to start the executable is caught just below and ends the test
                        // at once, without retrying.
                        process.StartInfo.FileName = "PLINK.EXE";
                        // A key file takes precedence over the password: when ppk is set, the
                        // password is not passed at all.
                        if (!String.IsNullOrEmpty(ppk))
                        {
                            process.StartInfo.Arguments = string.Format("-i {0}", QuoteArgument(ppk));
                        }
                        else
                        {
                            process.StartInfo.Arguments = string.Format("-pw {0}", QuoteArgument(password));
                        }

                        // -P is added only for a positive port other than 22. null, 0, negatives
                        // and 22 all use plink's default; port 2222 adds " -P 2222".
                        if (port != null && port > 0 && port != 22)
                        {
                            process.StartInfo.Arguments += string.Format(" -P {0}", port);
                        }

                        if (!string.IsNullOrEmpty(PlinkOtherParameters))
                        {
                            string tmpPlinkOtherParameters = PlinkOtherParameters;
                            if (bFailHostKeyNotInCache)
                            {
                                // Replace removes every occurrence of the substring "-batch", not
                                // just a standalone token.
                                tmpPlinkOtherParameters = PlinkOtherParameters.Replace("-batch", "");
                            }

                            process.StartInfo.Arguments += " " + tmpPlinkOtherParameters;
                        }

                        // For example, logon "root", machine "h1", password "pw" and port 2222
                        // give: -pw "pw" -P 2222 "root@h1" "exit 99".
                        process.StartInfo.Arguments += string.Format(" {0} \"exit 99\"", QuoteArgument(logon + "@" + machine));

                        // stdin is redirected only on the attempt that answers "y". Otherwise the
                        // child inherits it.
                        process.StartInfo.RedirectStandardInput = bInputY;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardError = true;
                        // UseShellExecute must be false for the stream redirection above to be
                        // allowed.
                        process.StartInfo.UseShellExecute = false;

                        try
                        {
                            process.Start();
                        }
                        catch (Exception e)
                        {
                            reason += String.Format("{0} - *** Exception *** {1} (PLINK){2}", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString(), DrareVel.Constant.EOL);
                            return false;
                        }

                        if (bInputY)
                        {
                            // Waits three seconds so the prompt is showing before "y" is written.
                            // The answer is sent once, whether or not a prompt appeared.
                            System.Threading.Thread.Sleep(3000);
                            process.StandardInput.WriteLine("y");
                        }

                        bool bTimedOut = false;
                        // A timeout of 0 or less means a single three-second wait. Otherwise there
                        // are timeout waits of one second each; for example, 10 allows about ten
                        // seconds. The loop index reaches timeout only when no wait saw the
                        // process exit.
                        if (timeout <= 0)
                        {
                            if (!process.WaitForExit(3000))
                            {
                                process.Kill();
                                bTimedOut = true;
                            }
                        }
                        else
                        {
                            int i = 0;
                            for (; i < timeout; i++)
                            {
                                if (process.WaitForExit(1000))
                                {
                                    break;
                                }
                            }

                            if (i >= timeout)
                            {
                                process.Kill();
                                bTimedOut = true;
                            }
                        }

                        // The streams are read only after the process has exited or been killed,
                        // stdout in full and then stderr.
                        string outputString = process.StandardOutput.ReadToEnd();
                        string standardError = process.StandardError.ReadToEnd();

                        if (bTimedOut)
                        {
                            // The first timed-out attempt that shows a y/n prompt is retried with
                            // stdin redirected to answer "y". This is skipped once bInputY or
                            // bReTry is set.
                            if (!bReTry && !bInputY)
                            {
                                // Lower-casing both texts makes the prompt match case-insensitive.
                                if (outputString.ToLower().IndexOf("y/n") >= 0 || standardError.ToLower().IndexOf("y/n") >= 0)
                                {
                                    bInputY = true;
                                    continue;
                                }
                            }

                            reason += String.Format("{0} - *** Timeout *** (PLINK){1}", DateTime.UtcNow.ToString("HH:mm:ss"), DrareVel.Constant.EOL);
                            if (!string.IsNullOrEmpty(outputString))
                            {
                                reason += "[STDOUT] " + outputString + System.Environment.NewLine;
                            }
                            if (!string.IsNullOrEmpty(standardError))
                            {
                                reason += "[STDERR] " + standardError + System.Environment.NewLine;
                            }

                            // A "press return to" prompt after stripping -batch leads to one retry
                            // with -batch restored and bReTry set. Any other occurrence adds the
                            // advice line instead.
                            if (outputString.ToLower().IndexOf("press return to") >= 0 || standardError.ToLower().IndexOf("press return to") >= 0)
                            {
                                if (!bReTry && bFailHostKeyNotInCache)
                                {
                                    bFailHostKeyNotInCache = false;
                                    bReTry = true;
                                    continue;
                                }
                                else
                                {
                                    reason += System.Environment.NewLine + "*** Please specify '-batch' in CMDB-X property 'Other Params'";
                                }
                            }

                            return false;
                        }
                        else if (process.ExitCode != 99)
                        {
                            // Only the batch-mode host-key refusal is retried, and only while
                            // bReTry is false. Any other non-99 exit is reported with both output
                            // streams.
                            if (!bReTry && standardError.ToLower().IndexOf("cannot confirm a host key in batch mode") >= 0)
                            {
                                if (!bFailHostKeyNotInCache)
                                {
                                    bFailHostKeyNotInCache = true;
                                }

                                continue;
                            }

                            reason += String.Format("{0} - *** Bad Exit Code: {1} *** (PLINK){2}", DateTime.UtcNow.ToString("HH:mm:ss"), process.ExitCode, DrareVel.Constant.EOL);
                            if (!string.IsNullOrEmpty(outputString))
                            {
                                reason += "[STDOUT] " + outputString + System.Environment.NewLine;
                            }
                            if (!string.IsNullOrEmpty(standardError))
                            {
                                reason += "[STDERR] " + standardError + System.Environment.NewLine;
                            }

                            return false;
                        }
                        else
                        {
                            // Success line, followed by a tab.
                            reason += String.Format("{0} - [VALID] PLINK{1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), DrareVel.Constant.EOL, "\t");
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Catches anything thrown while building, waiting on or reading the process,
                    // such as Kill or stream reads, and ends the test.
                    reason += String.Format("{0} - *** Exception *** {1} (PLINK){2}{3}", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString(), DrareVel.Constant.EOL, "\t");
                    return false;
                }
                finally
                {
                    // The finally runs on every pass, including those left by continue, so each
                    // retried attempt adds its own three newlines to reason.
                    reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// Quotes one argument for the standard Windows command-line splitting rules. Backslashes
        /// are literal unless they precede a quote. Before a quote, n backslashes become 2n+1. At
        /// the end, before the closing quote, they become 2n. Examples: empty or null gives "", a"b
        /// gives "a\"b", and C:\dir\ gives "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // A null or empty value still produces an explicit empty argument, so an option
                // such as -pw keeps its operand.
                return "\"\"";
            }

            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    // Backslashes are held back until the next character shows whether they need
                    // doubling.
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    // Doubling turns each pending backslash into a literal one, and the extra
                    // backslash escapes the quote itself. For example, x\" becomes x\\\".
                    quoted.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Before any other character, backslashes are literal and are written
                    // unchanged.
                    quoted.Append('\\', backslashes);
                }
                quoted.Append(c);
                backslashes = 0;
            }
            // A trailing run is doubled so the closing quote added next is not escaped.
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Records an SSH test header plus "Not Configured" and always returns false. It honours
        /// the same cancel check as the real tests.
        /// </summary>
        public static bool TestSSHNotConfigured(ref int iTestCount, ref String reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strTest = String.Format("{0} - Test {1}: Access Of SSH Connection{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, DrareVel.Constant.EOL);
            if (fnUpdateTestConnectStatus?.Invoke(DrareVel.WEBAPI_WO_Status.PROCESSING, strTest, false) == true)
            {
                throw new DrareVel.MyUserException("User Cancelled");
            }
            reason += strTest;

            reason += String.Format("{0} - *** Not Configured ***{1}",
                DateTime.UtcNow.ToString("HH:mm:ss"),
                DrareVel.Constant.EOL);

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;

            return false;
        }

        /// <summary>
        /// Logs on with the SSH component and runs "exit 99". It returns true only when the remote
        /// exit status is 99. Logon failures are split into connection versus authentication
        /// messages using bConnected, with extra hints when a status callback is present.
        /// </summary>
        public static bool TestSSH(string machine, string logon, string password, bool bUseKeyboardInteractive, string ppk, int? port, int timeout, ref int iTestCount, ref String reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string strTest = String.Format("{0} - Test {1}: Access Of SSH Connection{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, DrareVel.Constant.EOL);
            if (fnUpdateTestConnectStatus?.Invoke(DrareVel.WEBAPI_WO_Status.PROCESSING, strTest, false) == true)
            {
                throw new DrareVel.MyUserException("User Cancelled");
            }
            reason += strTest;

            // When logon, password and key file are all empty, no session is created. The
            // separators are part of the message because this return is outside the try/finally.
            if (String.IsNullOrEmpty(logon) && String.IsNullOrEmpty(password) && String.IsNullOrEmpty(ppk))
            {
                reason += String.Format("{0} - *** Not Configured ***{1}{2}{3}",
                    DateTime.UtcNow.ToString("HH:mm:ss"),
                    DrareVel.Constant.EOL,
                    "\t",
                    Environment.NewLine + Environment.NewLine + Environment.NewLine);
                return false;
            }

            MySexec ssh = null;
            try
            {
                ssh = new MySexec();
                ssh.RuntimeLicense = "YOUR_IPWORKS_SSH_RUNTIME_LICENSE";
                // The server host key is accepted without confirmation, so an unknown key does not
                // stop the logon.
                ssh.Config("SSHAcceptAnyServerHostKey=true");

                // A timeout of 0 or less leaves the component's default in place.
                if (timeout > 0)
                {
                    ssh.Timeout = timeout;
                }

                // port is a by-value nullable parameter, so normalizing it to 22 here does not
                // change the caller's value.
                if (port == null || port <= 0)
                {
                    port = 22;
                }

                ssh.SSHUser = logon;
                // Authentication modes: no key file means password, or keyboard-interactive when
                // requested. With a key file, the password is passed as the PPK store password.
                if (String.IsNullOrEmpty(ppk))
                {
                    ssh.SSHPassword = password;

                    if (bUseKeyboardInteractive)
                    {
                        ssh.SSHAuthMode = nsoftware.IPWorksSSH.SexecSSHAuthModes.amKeyboardInteractive;
                        // The keyboard-interactive handler is a method of this same MySexec
                        // instance.
                        ssh.OnSSHKeyboardInteractive += new nsoftware.IPWorksSSH.Sexec.OnSSHKeyboardInteractiveHandler(ssh.Ssh_OnSSHKeyboardInteractive);
                    }
                    else
                    {
                        ssh.SSHAuthMode = nsoftware.IPWorksSSH.SexecSSHAuthModes.amPassword;
                    }
                }
                else
                {
                    ssh.SSHAuthMode = nsoftware.IPWorksSSH.SexecSSHAuthModes.amPublicKey;
                    ssh.SSHCert = new nsoftware.IPWorksSSH.Certificate(nsoftware.IPWorksSSH.CertStoreTypes.cstPPKFile, ppk, password, "*");
                }

                // These handlers are attached before SSHLogon so that connection events and detail
                // logs are captured during logon.
                ssh.OnSSHStatus += new nsoftware.IPWorksSSH.Sexec.OnSSHStatusHandler(ssh.Ssh_OnSSHStatus);
                ssh.OnError += new nsoftware.IPWorksSSH.Sexec.OnErrorHandler(ssh.Ssh_OnError);
                ssh.OnConnected += new nsoftware.IPWorksSSH.Sexec.OnConnectedHandler(ssh.Ssh_OnConnected);

                try
                {
                    // port.Value cannot throw here because port was normalized above.
                    ssh.SSHLogon(machine, port.Value);
                }
                catch (Exception e)
                {
                    // bConnected being true means the TCP connection was made and authentication
                    // failed; false means the host or port could not be reached.
                    if (ssh.bConnected)
                    {
                        reason += String.Format("{0} - *** Logon Failure *** {1}{2}",
                            DateTime.UtcNow.ToString("HH:mm:ss"),
                            e.ExceptionSimpleToString(),
                            DrareVel.Constant.EOL);

                        // The hints and target details are added only when a status callback was
                        // supplied.
                        if (fnUpdateTestConnectStatus != null)
                        {
                            reason += Environment.NewLine + Environment.NewLine + "*** Please check if logon user and password are correct";
                        }
                    }
                    else
                    {
                        reason += String.Format("{0} - *** Connection Failed *** {1}{2}",
                            DateTime.UtcNow.ToString("HH:mm:ss"),
                            e.ExceptionSimpleToString(),
                            DrareVel.Constant.EOL);

                        if (fnUpdateTestConnectStatus != null)
                        {
                            reason += Environment.NewLine + Environment.NewLine + "*** Please check if IP address and SSH port are correct. If they are correctly specified, target server might be down or firewall prevents incoming SSH connection";
                        }
                    }

                    if (fnUpdateTestConnectStatus != null)
                    {
                        reason += Environment.NewLine + Environment.NewLine + string.Format("IP Address: {0}", machine);
                        reason += Environment.NewLine + Environment.NewLine + string.Format("SSH Port: {0}", port);
                        reason += Environment.NewLine + Environment.NewLine + string.Format("Logon User: {0}", logon);
                    }

                    // Any accumulated component log is appended after the hints.
                    if (!String.IsNullOrEmpty(ssh.detailLogs))
                    {
                        reason += Environment.NewLine + Environment.NewLine + "Communication Detail Log ===> " + ssh.detailLogs;
                    }

                    // This return is inside the outer try, so the finally still adds separators
                    // and disposes the session.
                    return false;
                }

                ssh.Execute("exit 99");
                // Any exit status other than 99, including 0, counts as a failure.
                if (ssh.ExitStatus != 99)
                {
                    reason += String.Format("{0} - *** Bad Exit Code: {1} ***{2}",
                        DateTime.UtcNow.ToString("HH:mm:ss"),
                        ssh.ExitStatus,
                        DrareVel.Constant.EOL);

                    return false;
                }
                else
                {
                    reason += String.Format("{0} - [VALID]{1}",
                        DateTime.UtcNow.ToString("HH:mm:ss"),
                        DrareVel.Constant.EOL);

                    return true;
                }
            }
            catch (Exception e)
            {
                reason += String.Format("{0} - *** Exception *** {1}{2}",
                    DateTime.UtcNow.ToString("HH:mm:ss"),
                    e.ExceptionSimpleToString(),
                    DrareVel.Constant.EOL);
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
                // Runs after the separators. The null-conditional is needed because the
                // constructor itself may have thrown.
                ssh?.Dispose();
            }

            return false;
        }

        /// <summary>
        /// Each ref value is overwritten only when its command exits with 0 and its output parses.
        /// Otherwise the caller's value is kept. Every query opens a separate SSH session.
        /// </summary>
        public static void GetLinuxHardwareInfo(string machine, string logon, string password, bool bUseKeyboardInteractive, string ppk, int? port, int timeout,
            ref string cpu, ref int? core, ref int? processor, ref int? memory)
        {
            string outputString;

            // The first "model name" line is taken and the text after its colon becomes cpu. For
            // example, "model name : X CPU" gives "X CPU".
            if (TestConnect.GetLinuxSystemInfoSSH(machine, logon, password, bUseKeyboardInteractive, ppk, port, timeout, "cat /proc/cpuinfo | grep 'model name'", out outputString))
            {
                string[] unstring = outputString?.ParseStringByNewLine(trim: true);
                if (unstring?.Length > 0)
                {
                    outputString = unstring[0];
                    int index = outputString.IndexOf(':');
                    if (index >= 0)
                    {
                        cpu = outputString.Substring(index + 1).Trim();
                    }
                }
            }


            // paste pairs each "physical id" line with the following "core id" line, and sort -u
            // removes duplicate pairs. The count is therefore distinct physical cores; for
            // example, 2 sockets with 4 cores each give 8.
            if (TestConnect.GetLinuxSystemInfoSSH(machine, logon, password, bUseKeyboardInteractive, ppk, port, timeout, "cat /proc/cpuinfo | grep -E '^(physical id|core id)' | paste - - | sort -u | wc -l", out outputString))
            {
                string[] unstring = outputString?.ParseStringByNewLine(trim: true);
                if (unstring?.Length > 0)
                {
                    outputString = unstring[0];
                    // A non-numeric reply is ignored and core stays unchanged.
                    try { core = int.Parse(outputString.Trim()); }
                    catch { }
                }
            }

            // Counts lines containing "processor", one per logical CPU entry in /proc/cpuinfo.
            if (TestConnect.GetLinuxSystemInfoSSH(machine, logon, password, bUseKeyboardInteractive, ppk, port, timeout, "cat /proc/cpuinfo | grep processor | wc -l", out outputString))
            {
                string[] unstring = outputString?.ParseStringByNewLine(trim: true);
                if (unstring?.Length > 0)
                {
                    outputString = unstring[0];
                    try { processor = int.Parse(outputString.Trim()); }
                    catch { }
                }
            }


            // Converts MemTotal to megabytes. For example, "16315412 kB" becomes 16315412 / 1024 =
            // 15932.04, rounded up to 15933.
            if (TestConnect.GetLinuxSystemInfoSSH(machine, logon, password, bUseKeyboardInteractive, ppk, port, timeout, "cat /proc/meminfo | grep MemTotal", out outputString))
            {
                string[] unstring = outputString?.ParseStringByNewLine(trim: true);
                if (unstring?.Length > 0)
                {
                    outputString = unstring[0];
                    {
                        int index = outputString.IndexOf(':');
                        if (index >= 0)
                        {
                            try
                            {
                                // Upper-casing lets "kB" match the "KB" check.
                                outputString = outputString.Substring(index + 1).Trim().ToUpper();
                                if (outputString.EndsWith("KB"))
                                {
                                    outputString = outputString.Substring(0, outputString.Length - 2).TrimEnd();
                                    memory = (int)Math.Ceiling(double.Parse(outputString) / 1024);
                                }
                                else if (outputString.EndsWith("MB"))
                                {
                                    outputString = outputString.Substring(0, outputString.Length - 2).TrimEnd();
                                    memory = int.Parse(outputString);
                                }
                                else if (outputString.EndsWith("GB"))
                                {
                                    outputString = outputString.Substring(0, outputString.Length - 2).TrimEnd();
                                    // GB values are multiplied by 1024 to give megabytes.
                                    memory = int.Parse(outputString) * 1024;
                                }
                                else
                                {
                                    // A value with no unit is treated as bytes. For example,
                                    // 2147483648 / 1024 / 1024 = 2048.
                                    memory = (int)Math.Ceiling(double.Parse(outputString) / 1024 / 1024);
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same session setup as TestSSH, without status handlers. It runs one command and
        /// returns true only when the exit status is 0. outputString receives the trimmed stdout
        /// and stderr together, or a "Logon Failure" message when logon or setup fails.
        /// </summary>
        public static bool GetLinuxSystemInfoSSH(string machine, string logon, string password, bool bUseKeyboardInteractive, string ppk, int? port, int timeout, string command, out string outputString)
        {
            // Assigned first so the out parameter is empty unless a later step sets it.
            outputString = string.Empty;

            MySexec ssh = null;
            try
            {
                ssh = new MySexec();
                ssh.RuntimeLicense = "YOUR_IPWORKS_SSH_RUNTIME_LICENSE";
                ssh.Config("SSHAcceptAnyServerHostKey=true");

                if (timeout > 0)
                {
                    ssh.Timeout = timeout;
                }

                if (port == null || port <= 0)
                {
                    port = 22;
                }

                ssh.SSHUser = logon;
                if (String.IsNullOrEmpty(ppk))
                {
                    ssh.SSHPassword = password;

                    if (bUseKeyboardInteractive)
                    {
                        ssh.SSHAuthMode = nsoftware.IPWorksSSH.SexecSSHAuthModes.amKeyboardInteractive;
                        ssh.OnSSHKeyboardInteractive += new nsoftware.IPWorksSSH.Sexec.OnSSHKeyboardInteractiveHandler(ssh.Ssh_OnSSHKeyboardInteractive);
                    }
                    else
                    {
                        ssh.SSHAuthMode = nsoftware.IPWorksSSH.SexecSSHAuthModes.amPassword;
                    }
                }
                else
                {
                    ssh.SSHAuthMode = nsoftware.IPWorksSSH.SexecSSHAuthModes.amPublicKey;
                    ssh.SSHCert = new nsoftware.IPWorksSSH.Certificate(nsoftware.IPWorksSSH.CertStoreTypes.cstPPKFile, ppk, password, "*");
                }

                try
                {
                    ssh.SSHLogon(machine, port.Value);
                }
                catch (Exception e)
                {
                    outputString = "*** Logon Failure *** Exception: " + e.ExceptionSimpleToString();
                    return false;
                }

                // These are attached after logon and before Execute. Both append to the same
                // buffer, so stderr text is mixed into what callers parse.
                ssh.OnStdout += new nsoftware.IPWorksSSH.Sexec.OnStdoutHandler(Ssh_OnStdout);
                ssh.OnStderr += new nsoftware.IPWorksSSH.Sexec.OnStderrHandler(Ssh_OnStderr);

                ssh.Execute(command);
                // The buffer is trimmed, so callers see no leading or trailing newline.
                outputString = ssh.outputString.Trim();
                return ssh.ExitStatus == 0;
            }
            catch (Exception e)
            {
                outputString = "*** Logon Failure *** Exception: " + e.ExceptionSimpleToString();
            }
            finally
            {
                // The session is disposed on every path, including the return inside the try.
                ssh?.Dispose();
            }

            return false;
        }

        /// <summary>
        /// Appends the text to the buffer of the session that raised the event, so sessions running
        /// at the same time keep separate output. Senders that are not MySexec are ignored.
        /// </summary>
        private static void Ssh_OnStdout(object sender, nsoftware.IPWorksSSH.SexecStdoutEventArgs e)
        {
            if (sender is MySexec)
            {
                (sender as MySexec).outputString += e.Text;
            }
        }

        /// <summary>
        /// Stderr goes into the same buffer as stdout.
        /// </summary>
        private static void Ssh_OnStderr(object sender, nsoftware.IPWorksSSH.SexecStderrEventArgs e)
        {
            if (sender is MySexec)
            {
                (sender as MySexec).outputString += e.Text;
            }
        }
    }
}
