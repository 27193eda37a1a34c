/*
 * Gives callers one context for working against a single target node: its node record, a table of
 * named script credentials, host callbacks for variables and email, and logging. Logging goes to
 * the logger callback when one is set; otherwise it goes to the messages list, and some paths also
 * write to log4net. Credentials come from dictScriptUser by upper-cased name, falling back to the
 * node's Windows logon, and feed PowerShell remoting, RDP and SSH/SFTP helpers. RunPS runs a
 * pipeline on a background task while the caller polls every 500 ms for cancelEvent, completion or
 * the timeout. The node must be assigned before almost any member is used.
 */
using DrareVel;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace BrabeNor
{
    internal class PSEnvironment
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Target node record; most members dereference it without a null check, so it must be set
        /// first.
        /// </summary>
        public NorviRa.OmegaCMDBXEntity node;
        /// <summary>
        /// Fallback sink used when logger is null; it is not created here, so it must be assigned
        /// before any logging happens without a logger.
        /// </summary>
        public List<string> messages;
        public LogLineCallback logger;
        public Dictionary<string, object> EnvironmentVars { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Passed unchanged as the third argument to every logger call.
        /// </summary>
        public object data;
        /// <summary>
        /// Manual-reset, so once signalled it stays set and every later RunPS poll sees it
        /// immediately until someone resets it.
        /// </summary>
        public EventWaitHandle cancelEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Seconds RunPS waits before cancelling the pipeline; zero or a negative value disables
        /// the timeout.
        /// </summary>
        public int timeout = 30; // 30 seconds
        /// <summary>
        /// Named credentials; GetUserCredential and RDPThenDisconnect upper-case the name before
        /// lookup, so entries are only found under upper-case keys.
        /// </summary>
        public Dictionary<string, ScriptUser> dictScriptUser = new Dictionary<string, ScriptUser>();

        public AAMCommon.GetAGVarCallback fnGetAGVar;
        public AAMCommon.GetCMDBXVarCallback fnGetCMDBXVar;
        public AAMCommon.GetCMDBXExtraVarCallback fnGetCMDBXExtraVar;

        public SendEmail fnSendEmail;
        public ReplaceRecipientMacro fnReplaceRecipientMacro;

        /// <summary>
        /// Script-settable error flag, read and written only through SetErrorStatus,
        /// ResetErrorStatus and GetErrorStatus.
        /// </summary>
        private bool bError { get; set; }

        public PSEnvironment(AAMCommon.GetAGVarCallback fnGetAGVar, AAMCommon.GetCMDBXVarCallback fnGetCMDBXVar, AAMCommon.GetCMDBXExtraVarCallback fnGetCMDBXExtraVar)
        {
            this.fnGetAGVar = fnGetAGVar;
            this.fnGetCMDBXVar = fnGetCMDBXVar;
            this.fnGetCMDBXExtraVar = fnGetCMDBXExtraVar;
        }
        public string AGNodeName => node?.name;
        /// <summary>
        /// Looks up the node's RDPAuth name in dictScriptUser as given, without upper-casing, and
        /// returns that entry's user, or null when RDPAuth is empty or has no entry.
        /// </summary>
        public string RDPAccount
        {
            get
            {
                if (string.IsNullOrEmpty(node.windows?.RDPAuth))
                    return null;
                if (dictScriptUser.ContainsKey(node.windows.RDPAuth))
                    return dictScriptUser[node.windows.RDPAuth].user;
                else return null;
            }
        }

        public string RDPUserName
        {
            get
            {
                string account = RDPAccount;
                if (string.IsNullOrEmpty(account))
                    return null;
                int idx = account.IndexOf('\\');
                if (idx >= 0)
                    return account.Substring(idx + 1);
                idx = account.IndexOf('@');
                if (idx >= 0)
                    return account.Substring(0, idx);
                return account;
            }
        }
        /// <summary>
        /// Builds a credential from the node's Windows logon only, ignoring dictScriptUser; returns
        /// null when no logon is configured.
        /// </summary>
        public PSCredential GetPSCredential()
        {
            if (!string.IsNullOrEmpty(node.windows?.Logon))
            {
                // The password passes through EncryptOrDecryptPassword with false, keyed by the
                // logon, and the result is copied character by character into the SecureString.
                string pwd = Utilities.EncryptOrDecryptPassword(node.windows?.Logon, node.windows?.Password, false);
                SecureString sp = new SecureString();
                foreach (var c in pwd)
                    sp.AppendChar(c);
                return new PSCredential(node.windows?.Logon, sp);
            }
            return null;
        }
        /// <summary>
        /// These three accessors forward to the host callbacks given to the constructor and return
        /// null when a callback is absent.
        /// </summary>
        public object GetAGVar(string name)
        {
            return fnGetAGVar?.Invoke(name);
        }
        public object GetNodeParam(string name)
        {
            return fnGetCMDBXVar?.Invoke(name);
        }
        public object GetNodeCustomParam(string name, string vendor)
        {
            return fnGetCMDBXExtraVar?.Invoke(name, vendor);
        }
        public void SetErrorStatus()
        {
            bError = true;
        }
        public void ResetErrorStatus()
        {
            bError = false;
        }
        public bool GetErrorStatus()
        {
            return bError;
        }
        public void WriteStatus(string message)
        {
            if (logger != null)
                logger(OmegaErrLevel.INFORMATIONAL, message, data);
            else
            {
                // Prefixed so entries in the shared messages list show which helper produced them.
                this.messages.Add("(WriteStatus) " + message);
                log.Info(message);
            }
        }
        /// <summary>
        /// Logs the message, then also shows it through MSG.exe to all sessions ("*").
        /// </summary>
        public void DoMessage(string message)
        {
            if (logger != null)
                logger(OmegaErrLevel.INFORMATIONAL, message, data);
            else
                this.messages.Add("(DoMessage) " + message);
            using (System.Diagnostics.Process process = new System.Diagnostics.Process())
            {
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = "MSG.exe";
                // Double quotes become single quotes so the message stays one quoted argument:
                // Disk "C" full becomes * "Disk 'C' full".
                process.StartInfo.Arguments = string.Format("* \"{0}\"", (message ?? string.Empty).Replace("\"", "'"));
                try
                {
                    // The process is neither awaited nor checked; the using block disposes only
                    // this Process handle right after start.
                    process.Start();
                }
                catch (Exception e)
                {
                    // A launch failure is logged to log4net only and never reaches the caller.
                    log.ErrorFormat("Failed to start {0} ({1})", process.StartInfo.FileName, e.Message);
                }
            }
        }
        /// <summary>
        /// Calls with just a level and a string bind to this overload, so text containing braces is
        /// logged as is rather than formatted.
        /// </summary>
        private void Log(OmegaErrLevel level, string msg)
        {
            try
            {
                if (logger != null)
                    logger(level, msg, data);
                else
                {
                    this.messages.Add(msg);
                    log.Info(msg);
                }
            }
            catch { }
        }
        /// <summary>
        /// Formatting overload; the format string must match args, since string.Format runs before
        /// the swallowing try.
        /// </summary>
        public void Log(DrareVel.OmegaErrLevel level, string format, params object[] args)
        {
            Log(level, string.Format(format, args));
        }
        public void SendEmail(string recipients, string subject, string message)
        {
            // The macro callback may rewrite recipients by ref before anything else, so the
            // success log shows the expanded list.
            fnReplaceRecipientMacro?.Invoke(ref recipients);
            // A missing email callback is logged as an error and the call returns without
            // throwing.
            if (fnSendEmail == null)
            {
                Log(OmegaErrLevel.ERROR, "Failed to run SendEmail. Error: PS interface for Email is not configured");
                return;
            }
            try
            {
                fnSendEmail(recipients, subject, message);
                Log(OmegaErrLevel.INFORMATIONAL, "Sent Email to {0}: {1}", recipients, subject);
            }
            catch(Exception e)
            {
                // Send failures are logged, not rethrown, so callers cannot tell success from
                // failure except through the log.
                Log(OmegaErrLevel.ERROR, "Failed to run SendEmail. Exception: {0}", e.ExceptionSimpleToString());
            }
        }
        /// <summary>
        /// Resolves a named credential: a dictScriptUser entry wins, then the node's Windows logon,
        /// otherwise it throws. The name must be non-null because it is upper-cased first.
        /// </summary>
        public PSCredential GetUserCredential(string credential)
        {
            credential = credential.ToUpper();
            string user, pass;
            SecureString sp;
            ScriptUser cred;
            if (dictScriptUser.ContainsKey(credential))
            {
                cred = dictScriptUser[credential];
                user = cred.user;
                pass = Utilities.EncryptOrDecryptPassword(cred.user, cred.password, false);
            }
            else if (!string.IsNullOrEmpty(node.windows?.Logon)) // Not defined. Take default
            {
                user = node.windows.Logon;
                pass = Utilities.EncryptOrDecryptPassword(node.windows.Logon, node.windows.Password, false);
            }
            else
                throw new Exception("Credential is not defined");
            // Reached after either branch, so an entry or node logon with an empty user is
            // rejected here.
            if (string.IsNullOrEmpty(user))
                throw new MyUserException("Empty credential: {0}", credential);
            sp = new SecureString();
            foreach (var c in pass)
                sp.AppendChar(c);
            return new PSCredential(user, sp);
        }
        /// <summary>
        /// Returns true when the node reports a live RDP session for user, which defaults to
        /// RDPUserName. With a state other than empty or "*", the session text must also contain "
        /// - " plus that state.
        /// </summary>
        public bool TestRDPSessLive(string user = null, string state = null)
        {
            try
            {
                if (string.IsNullOrEmpty(user))
                    user = RDPUserName;
                Log(OmegaErrLevel.INFORMATIONAL, "Test live RDP session (user: {0})", user);
                string lines;
                bool v = global::TalbeVo.RDPExtension.TestRDPSessLive(node.GetNetbios(), user, out lines);
                // The raw session listing is always logged, whether or not a session was found.
                Log(OmegaErrLevel.INFORMATIONAL, lines);
                if (v)
                    return string.IsNullOrEmpty(state) || state == "*" ? true : lines.IndexOf(" - " + state) >= 0;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Opens an RDP session and verifies it stayed up, with at most two attempts.
        /// </summary>
        public void RDPThenDisconnect(string credential = null, bool RDPAdminConsole = false, int? port = null, bool bUseTermSrv = false)
        {
            string user, pass;
            if (!string.IsNullOrEmpty(credential))
            {
                credential = credential.ToUpper();
                if (dictScriptUser.ContainsKey(credential))
                {
                    var cred = dictScriptUser[credential];
                    user = cred.user;
                    pass = Utilities.EncryptOrDecryptPassword(cred.user, cred.password, false);
                }
                else if (!string.IsNullOrEmpty(node.windows?.Logon)) // Not defined. Take default
                {
                    user = node.windows.Logon;
                    pass = Utilities.EncryptOrDecryptPassword(node.windows.Logon, node.windows.Password, false);
                }
                else
                    throw new Exception("Credential is not defined");
            }
            else  // Take what node specifies
            {
                user = node.windows.RDPUser;
                pass = node.windows.RDPPassword;
                RDPAdminConsole = node.windows.RDPAdminConsole;
                port = node.windows.RDPPort;
            }
            if (string.IsNullOrEmpty(user))
                throw new Exception("RDP Logon is not defined");
            // Two iterations: the first retries only when the session did not stay; on the second,
            // that case logs an error and breaks without throwing.
            for (int i = 0; i < 2; i ++)
            {
                string[] lines = null;
                try
                {
                    global::TalbeVo.RDPExtension.ConnectRDP(node.GetIPAddress(), user, pass, RDPAdminConsole, port, bUseTermSrv, out lines, 120);
                    try
                    {
                        // If this check itself throws, the connection is assumed good and the loop
                        // ends normally.
                        if (global::TalbeVo.RDPExtension.TestRDPSessLive(node.GetNetbios(), user, out string s))
                            Log(OmegaErrLevel.INFORMATIONAL, "Successfully RDP Terminal into machine");
                        else
                        {
                            Log(OmegaErrLevel.ERROR, "*** Successfully RDP Terminal into machine but RDP session did not stay");
                            if (i >= 1)
                                break;
                            Log(OmegaErrLevel.INFORMATIONAL, "Try again...");
                            continue;
                        }
                    }
                    catch
                    {
                        Log(OmegaErrLevel.ERROR, "Could not determine live RDP sessions. Assumed RDP Terminal into machine successfully");
                    }
                }
                catch (Exception ex)
                {
                    // On a connect exception, any output captured so far is logged before the
                    // exception is wrapped; there is no retry in that case.
                    if (lines != null && lines.Length > 0)
                        Log(OmegaErrLevel.INFORMATIONAL, "------------------------------------------" + Environment.NewLine + string.Join(Environment.NewLine, lines));
                    throw new MyUserException("*** Failed to RDP Terminal into machine. Exception: {0}", ex.ExceptionSimpleToString());
                }
                if (lines != null && lines.Length > 0)
                    Log(OmegaErrLevel.INFORMATIONAL, "------------------------------------------" + Environment.NewLine + string.Join(Environment.NewLine, lines));
                // Reached after a verified or assumed-good connection; the connect output is
                // logged once, then the loop ends.
                break;
            }
        }
        /// <summary>
        /// Runs script text in the given runspace with name/value parameter pairs. It returns the
        /// pipeline results, or null if the pipeline was cancelled or timed out before Invoke
        /// returned.
        /// </summary>
        private System.Collections.ObjectModel.Collection<PSObject> RunPS(Runspace runspace, string script, params object[] args)
        {
            using (var pipeline = runspace.CreatePipeline())
            {
                // The second argument marks the string as script text rather than a command name.
                var cmd = new Command(script, true);
                if (args != null && args.Length > 0)
                {
                    // args alternate name, value: ("Path", p, "Recurse", true) has 4 items and
                    // makes 2 parameters from indexes 0/1 and 2/3; an odd count throws.
                    if ((args.Length % 2) != 0)
                        throw new MyUserException("Parameters must be in pairs of parameter name and value");
                    for (int i = 0; i < (args.Length / 2); i++)
                    {
                        string name = args[i * 2] as string;
                        if (string.IsNullOrEmpty(name))
                            throw new MyUserException("Parameter name must be of string type");
                        cmd.Parameters.Add(name, args[i * 2 + 1]);
                    }
                }
                pipeline.Commands.Add(cmd);
                Collection<PSObject> results = null;
                PipelineState state = PipelineState.NotStarted;
                string error = null;
                using (var cts = new CancellationTokenSource())
                {
                    CancellationToken ct = cts.Token;
                    // Invoke blocks, so it runs on a task while this thread keeps polling for
                    // cancellation and timeout.
                    var task = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // Thread.CurrentThread is evaluated inside the task, so cancelling the
                            // token aborts the worker thread and lands in the ThreadAbortException
                            // handler.
                            using (var registration = ct.Register(Thread.CurrentThread.Abort))
                            {
                                results = pipeline.Invoke();
                                state = pipeline.PipelineStateInfo.State;
                            }
                        }
                        catch (RuntimeException e)
                        {
                            error = string.Format("PS Runtime Exception: {0}", e.ExceptionSimpleToString());
                            state = PipelineState.Failed;
                        }
                        catch (ThreadAbortException)
                        {
                            error = "Cancelled";
                            state = PipelineState.Failed;
                        }
                        catch (Exception e)
                        {
                            error = e.ExceptionSimpleToString();
                            state = PipelineState.Failed;
                        }
                    }, ct);

                    DateTime dt = DateTime.Now;
                    // Each pass checks the cancel event, then waits up to 500 ms for the task,
                    // then checks the timeout; a 30 second timeout allows about 60 passes.
                    while (true)
                    {
                        if (cancelEvent.WaitOne(0))
                        {
                            // If the pipeline has already finished, the loop just exits; otherwise
                            // the worker is aborted and awaited before exiting. In both cases
                            // nothing is thrown.
                            state = pipeline.PipelineStateInfo.State;
                            if (state != PipelineState.Completed && state != PipelineState.Stopped && state != PipelineState.Failed)
                            {
                                // Cancel the pipeline execution
                                error = "Cancelling PS script because service is shutting down...";
                                cts.Cancel();
                                task.Wait();
                            }
                            break;
                        }
                        // After the task ends, state is re-read from the pipeline itself, and only
                        // a Failed pipeline state raises an exception carrying the worker's error
                        // text, if any.
                        if (task.Wait(500))
                        {
                            state = pipeline.PipelineStateInfo.State;
                            if (state == PipelineState.Failed)
                            {
                                if (string.IsNullOrEmpty(error))
                                    error = "(Remote) PS Runtime Exception: Script throws a terminating error";
                                else
                                    error = "(Remote) " + error;
                                throw new MyUserException(error);
                            }
                            break;
                        }
                        // On timeout the worker is aborted and the method goes on to return,
                        // without throwing.
                        if (timeout > 0 && DateTime.Now.Subtract(dt).TotalSeconds >= timeout)
                        {
                            // Cancel the pipeline execution
                            WriteStatus("(Remote) Cancelling PS script because of timeout...");
                            cts.Cancel();
                            task.Wait();
                            break;
                        }
                    }
                }
                // Non-terminating errors written by the script are printed through WriteStatus
                // after the run, whether it completed, was cancelled or timed out.
                if (pipeline.Error.Count > 0)
                {
                    WriteStatus("---------------- PS Error ----------------");
                    while (!pipeline.Error.EndOfPipeline)
                    {
                        var item = pipeline.Error.Read();
                        WriteStatus(item.ToString());
                    }
                }
                return results;
            }
        }
        /// <summary>
        /// Opens a PowerShell remoting runspace to the node's NetBIOS name with its Windows logon
        /// and password, using HTTPS when the node says so, and then runs the script through RunPS.
        /// </summary>
        public System.Collections.ObjectModel.Collection<PSObject> RunPSRemoting(string script, params object[] args)
        {
            string ip = node.GetNetbios();
            bool https = node.windows?.bPSHttps ?? false;
            string logon = node.windows?.Logon;
            string password = Utilities.EncryptOrDecryptPassword(logon, node.windows?.Password, false);
            using Runspace runspace = global::DrareVel.PSExtensions.GetPSRemotingRunspace(ip, logon, password, node.windows?.PSPort, https, false);
            Log(OmegaErrLevel.INFORMATIONAL, "About to PS Remoting to {0} (User: {1}) ...", ip, logon);
            try
            {
                runspace.Open();
                Log(OmegaErrLevel.INFORMATIONAL, "Connected");
            }
            catch(Exception)
            {
                Log(OmegaErrLevel.WARNING, "*** Failed ***");
                // Open failures are logged as a warning and rethrown unchanged.
                throw;
            }
            return RunPS(runspace, script, args);
        }
        /// <summary>
        /// Opens SSH to the node's IP using its Unix logon settings; throws if the node has no Unix
        /// section.
        /// </summary>
        public SSHContext GetSSHContext(int? timeout = null)
        {
            if (node.unix == null)
                throw new MyUserException("Target is not a LINUX/Unix server");
            SSHLogonInfo logonInfo = new SSHLogonInfo
            {
                Logon = node.unix.Logon,
                Password = node.unix.Password,
                PPK = node.unix.PPK,
                LogonOption = node.unix.LogonOption,
                SSHTimeout = node.unix.SSHTimeout,
                ElevatePassword = node.unix.ElevatePassword,
                RequireDismissBanner = node.unix.RequireDismissBanner
            };
            string ip = node.GetIPAddress();
            // A node port of zero or less means the default SSH port 22.
            int? port = node.unix.Port > 0 ? node.unix.Port : 22;
            // b starts true and is cleared only on an exception, so the finally block logs
            // "Connected" or "*** Failed ***" exactly once while the exception still propagates.
            bool b = true;
            try
            {
                Log(OmegaErrLevel.INFORMATIONAL, "About to SSH to {0} (Logon: {1}...", ip, logonInfo.Logon);
                return new SSHContext(ip, logonInfo, port, timeout);
            }
            catch(Exception)
            {
                b = false;
                throw;
            }
            finally
            {
                Log(OmegaErrLevel.INFORMATIONAL, b ? "Connected" : "*** Failed ***");
            }
        }
        /// <summary>
        /// SSH to an arbitrary host with a PSCredential; the plain password is taken from
        /// GetNetworkCredential.
        /// </summary>
        public SSHContext GetSSHContext(string host, System.Management.Automation.PSCredential cred,
            int? port = null, int? timeout = null, bool RequireDismissBanner = false, string ElevatePassword = null, bool bKBInteractive = false)
        {
            SSHLogonInfo logonInfo = new SSHLogonInfo
            {
                Logon = cred.UserName,
                Password = cred.GetNetworkCredential().Password,
                LogonOption = bKBInteractive ? UnixLogonOption.KB_INTERACTIVE : UnixLogonOption.LOGON_PSWD,
                SSHTimeout = timeout,
                ElevatePassword = ElevatePassword,
                RequireDismissBanner = RequireDismissBanner
            };
            // A null or non-positive port falls back to 22.
            if (port == null || port <= 0)
                port = 22;
            bool b = true;
            try
            {
                Log(OmegaErrLevel.INFORMATIONAL, "About to SSH to {0} (Logon: {1}...", host, logonInfo.Logon);
                return new SSHContext(host, logonInfo, port, timeout);
            }
            catch (Exception)
            {
                b = false;
                throw;
            }
            finally
            {
                Log(OmegaErrLevel.INFORMATIONAL, b ? "Connected" : "*** Failed ***");
            }
        }
        /// <summary>
        /// Same as the PSCredential overload, but with logon and password given as plain strings.
        /// </summary>
        public SSHContext GetSSHContext(string host, string logon, string password,
            int? port = null, int? timeout = null, bool RequireDismissBanner = false, string ElevatePassword = null, bool bKBInteractive = false)
        {
            SSHLogonInfo logonInfo = new SSHLogonInfo
            {
                Logon = logon,
                Password = password,
                LogonOption = bKBInteractive ? UnixLogonOption.KB_INTERACTIVE : UnixLogonOption.LOGON_PSWD,
                SSHTimeout = timeout,
                ElevatePassword = ElevatePassword,
                RequireDismissBanner = RequireDismissBanner
            };
            if (port == null || port <= 0)
                port = 22;
            bool b = true;
            try
            {
                Log(OmegaErrLevel.INFORMATIONAL, "About to SSH to {0} (Logon: {1}...", host, logonInfo.Logon);
                return new SSHContext(host, logonInfo, port, timeout);
            }
            catch (Exception)
            {
                b = false;
                throw;
            }
            finally
            {
                Log(OmegaErrLevel.INFORMATIONAL, b ? "Connected" : "*** Failed ***");
            }
        }
        /// <summary>
        /// Logs the command, then materialises the context's output into an array.
        /// </summary>
        public string[] ExecuteSSH(SSHContext ctx, string command, int? timeout, string passwordPrompt = null)
        {
            Log(OmegaErrLevel.INFORMATIONAL, "Execute: {0}", command);
            return ctx.Execute(command, timeout, passwordPrompt).ToArray();
        }
        /// <summary>
        /// Opens SFTP to the node with its Unix settings, the same way the node-based GetSSHContext
        /// opens SSH.
        /// </summary>
        public SFTPContext GetSFTPContext(int? timeout = null)
        {
            if (node.unix == null)
                throw new MyUserException("Target is not a LINUX/Unix server");
            SSHLogonInfo logonInfo = new SSHLogonInfo
            {
                Logon = node.unix.Logon,
                Password = node.unix.Password,
                PPK = node.unix.PPK,
                LogonOption = node.unix.LogonOption,
                SSHTimeout = node.unix.SSHTimeout,
                ElevatePassword = node.unix.ElevatePassword,
                RequireDismissBanner = node.unix.RequireDismissBanner
            };
            string ip = node.GetIPAddress();
            int? port = node.unix.Port > 0 ? node.unix.Port : 22;
            bool b = true;
            try
            {
                Log(OmegaErrLevel.INFORMATIONAL, "About to SSH to {0} (Logon: {1}...", ip, logonInfo.Logon);
                return new SFTPContext(ip, logonInfo, port, timeout);
            }
            catch(Exception)
            {
                b = false;
                throw;
            }
            finally
            {
                Log(OmegaErrLevel.INFORMATIONAL, b ? "Connected" : "*** Failed ***");
            }
        }
        /// <summary>
        /// SFTP to an arbitrary host with plain credentials; a null or non-positive port becomes
        /// 22.
        /// </summary>
        public SFTPContext GetSFTPContext(string host, string logon, string password,
            int? port = null, int? timeout = null, bool RequireDismissBanner = false, bool ElevatePassword = false, bool bKBInteractive = false)
        {
            SSHLogonInfo logonInfo = new SSHLogonInfo
            {
                Logon = logon,
                Password = password,
                LogonOption = bKBInteractive ? UnixLogonOption.KB_INTERACTIVE : UnixLogonOption.LOGON_PSWD,
                SSHTimeout = timeout,
                ElevatePassword = null,
                RequireDismissBanner = RequireDismissBanner
            };
            if (port == null || port <= 0)
                port = 22;
            bool b = true;
            try
            {
                Log(OmegaErrLevel.INFORMATIONAL, "About to SSH to {0} (Logon: {1}...", host, logonInfo.Logon);
                return new SFTPContext(host, logonInfo, port, timeout);
            }
            catch (Exception)
            {
                b = false;
                throw;
            }
            finally
            {
                Log(OmegaErrLevel.INFORMATIONAL, b ? "Connected" : "*** Failed ***");
            }
        }
        /// <summary>
        /// Returns false instead of throwing on any download error, after logging it.
        /// </summary>
        public bool Download(SFTPContext ctx, string remoteFile, string saveAs, string remotePath = null)
        {
            try
            {
                ctx.Download(remoteFile, saveAs, remotePath);
                Log(OmegaErrLevel.INFORMATIONAL, "Downloaded {0} and saved as {1}", remoteFile, saveAs);
                return true;
            }
            catch(Exception e)
            {
                Log(OmegaErrLevel.ERROR, "Failed to download {0} ({1})", remoteFile, e.ExceptionSimpleToString());
                return false;
            }
        }
        /// <summary>
        /// Returns false instead of throwing on any upload error, after logging it.
        /// </summary>
        public bool Upload(SFTPContext ctx, string localFile, string remoteFile, string remotePath = null)
        {
            try
            {
                ctx.Upload(localFile, remoteFile, remotePath);
                Log(OmegaErrLevel.INFORMATIONAL, "Uploaded {0} to remote file: {1}", localFile, remoteFile);
                return true;
            }
            catch (Exception e)
            {
                Log(OmegaErrLevel.ERROR, "Failed to upload {0} ({1})", localFile, e.ExceptionSimpleToString());
                return false;
            }
        }

        /// <summary>
        /// Fills the context's file list through QueryFileInfoList, then turns each entry into a
        /// PSObject with Path, Type, Size and "Last Write Time".
        /// </summary>
        public Collection<PSObject> ListDirectory(SFTPContext ctx, string path, string pattern, bool bRecursive)
        {
            ctx.QueryFileInfoList(path, pattern, bRecursive, 0);
            Collection<PSObject> ret = new Collection<PSObject>();
            // Reads the list the query just filled on the context, so each call reflects only the
            // latest query on that context.
            foreach (SFTPContext.SftpFileInfo finfo in ctx.ftp.fileInfoList)
            {
                PSObject psObj = new PSObject();
                psObj.Properties.Add(new PSNoteProperty("Path", finfo.path));
                psObj.Properties.Add(new PSNoteProperty("Type", finfo.isDir ? "Folder" : "File"));
                psObj.Properties.Add(new PSNoteProperty("Size", finfo.size));
                // The property name contains spaces, so in PowerShell it is read as $_.'Last Write
                // Time'.
                psObj.Properties.Add(new PSNoteProperty("Last Write Time", finfo.mtime));
                ret.Add(psObj);
            }
            return ret;
        }

    }
}
