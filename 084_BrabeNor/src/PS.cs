/*
 * Runs a configured PowerShell script as an alert action, either locally or over PowerShell
 * remoting, and can first connect the runspace to a service named by pre_script. FireAlert builds
 * a PSEnvironment that shares this object's messages, callbacks and dictScriptUser, opens the
 * runspace and exposes that object to the script as $PSPlayer. It then performs the pre-script
 * connection and invokes the pipeline on a worker task, polling every half second against Timeout.
 * Output, errors and cancellation go to the supplied logger, or to PSLogger when none is given. A
 * finally block disconnects whatever was connected and disposes the runspace. The result is true
 * only when the pipeline completed, wrote no error records and PSPlayer reported no error.
 */
using AAMCommon;
using BelvaNix;
using NorviRa;
using DrareVel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BrabeNor
{
    public class PS : PelvatraAlert
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Measured in seconds, like Timeout in the polling loop of FireAlert. A Timeout of 31
        /// counts as long running; a Timeout of 30 does not.
        /// </summary>
        const int LongRunningTimeout = 30;
        /// <summary>
        /// Passed by reference to PSEnvironment, so entries the script side adds or reads are the
        /// same dictionary held here.
        /// </summary>
        public Dictionary<string, ScriptUser> dictScriptUser = new Dictionary<string, ScriptUser>();
        public string name;
        public OmegaCMDBXEntity node;
        public string Script { get; set; }
        public int Timeout { get; set; }
        public bool use_ps_remoting {get; set;}
        public string pre_script { get; set; }
        /// <summary>
        /// The same list is handed to PSEnvironment. PSLogger also appends every message it
        /// receives, so the list collects the run's log lines when no external logger is supplied.
        /// </summary>
        public List<string> messages = new List<string>();
        /// <summary>
        /// Set by the worker task and by the polling and error-reading code. If it is still false
        /// after the script ends, a single "None" line is logged.
        /// </summary>
        bool hasSomeOutput = false;
        LogLineCallback logger;
        object data;
        public SendEmail fnSendEmail;
        public ReplaceRecipientMacro fnReplaceRecipientMacro;

        public bool IsLongRunning()
        {
            return Timeout > LongRunningTimeout;
        }

        /// <summary>
        /// Fallback used everywhere as "logger ?? PSLogger". It records the message in messages and
        /// mirrors it to log4net at the matching level. Any severity not listed is logged as Info.
        /// The data argument is ignored.
        /// </summary>
        void PSLogger(OmegaErrLevel severity, string message, object data)
        {
            messages.Add(message);
            switch (severity)
            {
                case OmegaErrLevel.CRITICAL:
                    log.Fatal(message);
                    break;
                case OmegaErrLevel.ERROR:
                    log.Error(message);
                    break;
                case OmegaErrLevel.WARNING:
                    log.Warn(message);
                    break;
                case OmegaErrLevel.INFORMATIONAL:
                default:
                    log.Info(message);
                    break;
            }
        }

        /// <summary>
        /// Returns false on every failure path. Early returns inside the inner try still run the
        /// finally cleanup. Exceptions that escape, including a failed runspace Open, are caught at
        /// the end and reported as CRITICAL.
        /// </summary>
        public bool FireAlert(DrareVel.IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            this.logger = logger;
            this.data = data;
            try
            {
                // PSPlayer object the script calls back into. After the run, its GetErrorStatus
                // decides the result of a completed pipeline.
                PSEnvironment psPlayer = new PSEnvironment(fnGetAGVar, fnGetCMDBXVar, fnGetCMDBXExtraVar)
                {
                    node = node,
                    timeout = Timeout,
                    messages = messages,
                    logger = logger,
                    data = data,
                    dictScriptUser = dictScriptUser,
                    fnSendEmail = fnSendEmail,
                    fnReplaceRecipientMacro = fnReplaceRecipientMacro,
                };

                Runspace runspace;
                bool bPSRemoting = false;
                // When pre_script is set, use_ps_remoting is not consulted. Only the Hyper-V
                // action selects a remote runspace to the Hyper-V host. Every other action gets a
                // local runspace and is carried out after Open.
                if (!string.IsNullOrEmpty(pre_script))
                {
                    // Each action accepts a short key or a display name, both compared
                    // case-insensitively.
                    if (string.Compare(pre_script, "ConnectHyperV", true) == 0 || string.Compare(pre_script, "Connect Hyper-V", true) == 0)
                    {
                        OmegaCredential cred = node.GetCredential("hyperv");
                        // The null-conditional chain makes a missing credential, a missing hyperv
                        // section and an empty host all fail the same way.
                        if (string.IsNullOrEmpty(cred?.hyperv?.HyperVHost))
                        {
                            Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.ERROR, $"Invalid Hyper-V Hosting Settings");
                            return false;
                        }
                        runspace = DrareVel.PSExtensions.GetPSRemotingRunspace(
                            cred.hyperv.HyperVHost,
                            cred.hyperv.Logon,
                            cred.hyperv.Password,
                            cred.hyperv.PSPort,
                            cred.hyperv.bPSHttps);
                        // Marking this as remoting makes the pre-script block below skip, so for
                        // Hyper-V the remote runspace itself is the whole connection.
                        bPSRemoting = true;
                    }
                    else
                    {
                        runspace = RunspaceFactory.CreateRunspace();
                    }
                }
                else if (use_ps_remoting)
                {
                    bPSRemoting = true;
                    // If the node's NetBIOS name equals this machine's name (ignoring case), a
                    // local runspace is used instead. bPSRemoting stays true even then.
                    if (string.Compare(Environment.MachineName, node.GetNetbios(), true) == 0)
                    {
                        Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, $"PowerShell Remoting is not used for local machine");
                        runspace = RunspaceFactory.CreateRunspace();
                    }
                    else
                    {
                        string netbios = node.GetNetbios();
                        // A missing windows section yields no HTTPS and a null logon, password and
                        // port.
                        bool bSSL = node.windows?.bPSHttps ?? false;
                        string logon = node.windows?.Logon;
                        // The stored password is passed through Utilities.EncryptOrDecryptPassword
                        // with the logon before it goes to the remoting call. Only the host and
                        // user are logged.
                        string password = Utilities.EncryptOrDecryptPassword(logon, node.windows?.Password, false);
                        Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "About to PS Remoting to {0} (User: {1})...", netbios, logon);
                        runspace = DrareVel.PSExtensions.GetPSRemotingRunspace(
                            netbios,
                            logon,
                            password,
                            node.windows?.PSPort,
                            bSSL);
                    }
                }
                else
                {
                    runspace = RunspaceFactory.CreateRunspace();
                }

                try
                {
                    // Open is where a remoting connection is actually made. The "Connected" and
                    // "*** Failed ***" lines depend on use_ps_remoting only, not on the Hyper-V
                    // path. A failure is rethrown to the outer catch.
                    runspace.Open();
                    if (use_ps_remoting)
                    {
                        Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "Connected");
                    }
                }
                catch
                {
                    if (use_ps_remoting)
                    {
                        Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "*** Failed ***");
                    }
                    throw;
                }
                // Set after Open, because session state is only usable on an opened runspace.
                // Scripts reach PSEnvironment through $PSPlayer.
                runspace.SessionStateProxy.SetVariable("PSPlayer", psPlayer);

                // Each flag is set only after its connection succeeds, so the finally block undoes
                // just what was actually connected.
                bool bExchangeOnline = false;
                bool bSharePointOnline = false;
                bool bVIServer = false;
                bool bXenServer = false;
                bool bAzAccount = false;
                bool bAzureAD = false;
                bool bMicrosoftTeam = false;
                bool bExchangeSession = false;
                try
                {
                    string errMsg = string.Empty;
                    // Service connections run only on a non-remoting runspace. With remoting, the
                    // Hyper-V choice above was the only pre-script handling.
                    if (!bPSRemoting && !string.IsNullOrEmpty(pre_script))
                    {
                        if (string.Compare(pre_script, "ConnectExchange", true) == 0 || string.Compare(pre_script, "Connect Exchange Server", true) == 0)
                        {
                            if (node.exchange == null)
                            {
                                // Fails without running the script when the node has no Exchange
                                // settings.
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "{0} is not an Exchange Server", ((BrireVia.OmegaDbObject)node).name);
                                return false;
                            }
                            string exchangeHost = node.GetNetbios();
                            string connection_uri = node.exchange.connection_uri;
                            if (string.IsNullOrEmpty(connection_uri))
                            {
                                connection_uri = string.Format("http://{0}/powershell?serializationLevel=Full", exchangeHost);
                            }
                            // A null exchange_auth is passed as 0 and a null exchange_ssl as
                            // false. errMsg receives the failure text reported below.
                            bExchangeSession = runspace.ImportRemoteSession(
                                node.windows.Logon,
                                node.windows.Password,
                                connection_uri,
                                "http://schemas.microsoft.com/powershell/Microsoft.Exchange",
                                (int)(node.exchange.exchange_auth ?? 0),
                                node.exchange.exchange_ssl ?? false,
                                ref errMsg);
                            if (!bExchangeSession)
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect Exchange Server. Error: {0}", errMsg);
                                return false;
                            }
                        }
                        else if (string.Compare(pre_script, "ConnectEXO", true) == 0 || string.Compare(pre_script, "Connect Exchange Online", true) == 0)
                        {
                            // The node is validated before connecting. Both failures log the same
                            // prefix, and errMsg tells them apart.
                            if (!node.TestMicrosoft365Node(out errMsg))
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect Exchange Online. Error: {0}", errMsg);
                                return false;
                            }
                            bExchangeOnline = runspace.ConnectExchangeOnline(node, ref errMsg);
                            if (!bExchangeOnline)
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect Exchange Online. Error: {0}", errMsg);
                                return false;
                            }
                        }
                        else if (string.Compare(pre_script, "ConnectSPO", true) == 0 || string.Compare(pre_script, "Connect SharePoint Online", true) == 0)
                        {
                            if (!node.TestMicrosoft365Node(out errMsg))
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect SharePoint Online. Error: {0}", errMsg);
                                return false;
                            }
                            bSharePointOnline = runspace.ConnectSharePointOnline(node, node.office365.SPUrl, ref errMsg);
                            if (!bSharePointOnline)
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect SharePoint Online. Error: {0}", errMsg);
                                return false;
                            }
                        }
                        else if (string.Compare(pre_script, "ConnectAzureAD", true) == 0 || string.Compare(pre_script, "Connect Azure AD", true) == 0)
                        {
                            if (!node.TestMicrosoft365Node(out errMsg))
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect Azure AD. Error: {0}", errMsg);
                                return false;
                            }
                            bAzureAD = runspace.ConnectAzureAD(node, ref errMsg);
                            if (!bAzureAD)
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect Azure AD. Error: {0}", errMsg);
                                return false;
                            }
                        }
                        else if (string.Compare(pre_script, "ConnectTeam", true) == 0 || string.Compare(pre_script, "Connect Microsoft Team", true) == 0)
                        {
                            if (!node.TestMicrosoft365Node(out errMsg))
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect Microsoft Team. Error: {0}", errMsg);
                                return false;
                            }
                            bMicrosoftTeam = runspace.ConnectMicrosoftTeam(node, ref errMsg);
                            if (!bMicrosoftTeam)
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect Microsoft Team. Error: {0}", errMsg);
                                return false;
                            }
                        }
                        else if (string.Compare(pre_script, "365Variables", true) == 0 || string.Compare(pre_script, "Microsoft 365 Environment Variables", true) == 0)
                        {
                            // Only sets script variables and opens no session, so there is no flag
                            // and nothing to disconnect.
                            if (!runspace.GetMicrosoft365ScriptVariables(node, ref errMsg))
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to initialize Microsoft 365 environment variables. Error: {0}", errMsg);
                                return false;
                            }
                        }
                        else if (string.Compare(pre_script, "ConnectVIServer", true) == 0 || string.Compare(pre_script, "Connect vCenter", true) == 0)
                        {
                            OmegaCredential credVM = node.GetCredential("vmware");
                            if (credVM?.vmware == null)
                            {
                                Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.ERROR, $"Invalid VMware Hosting Settings");
                                return false;
                            }
                            // The connect helper reports failure by throwing, so the catch turns
                            // any exception into a logged error and a false result.
                            try
                            {
                                DrareVel.PSExtensions.ConnectVIServer(runspace,
                                    credVM.vmware.VCenter,
                                    credVM.vmware.vm_logon,
                                    credVM.vmware.vm_password,
                                    credVM.vmware.VMPort,
                                    credVM.vmware.bNoHttps);
                                bVIServer = true;
                            }
                            catch (Exception ex)
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect VI Server. Error: {0}", ex.ExceptionSimpleToString());
                                return false;
                            }
                        }
                        else if (string.Compare(pre_script, "ConnectXenServer", true) == 0 || string.Compare(pre_script, "Connect XenServer", true) == 0)
                        {
                            OmegaCredential credXen = node.GetCredential("xen");
                            if (credXen?.xen == null)
                            {
                                Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.ERROR, $"Invalid XenServer Hosting Settings");
                                return false;
                            }
                            try
                            {
                                DrareVel.PSExtensions.ConnectXenServer(runspace,
                                    credXen.xen.XenServer,
                                    credXen.xen.Logon,
                                    credXen.xen.Password);
                                bXenServer = true;
                            }
                            catch (Exception ex)
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect XenServer. Error: {0}", ex.ExceptionSimpleToString());
                                return false;
                            }
                        }
                        else if (string.Compare(pre_script, "ConnectAzAccount", true) == 0 || string.Compare(pre_script, "Connect Azure Account", true) == 0)
                        {
                            OmegaCredential credAzure = node.GetCredential("azure");
                            if (credAzure?.azure == null)
                            {
                                Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.ERROR, $"Invalid Azure Hosting Settings");
                                return false;
                            }
                            try
                            {
                                DrareVel.PSExtensions.ConnectAzAccount(
                                    runspace,
                                    credAzure.azure.ApplicationId,
                                    credAzure.azure.DirectoryId,
                                    credAzure.azure.CertificateThumbPrint,
                                    credAzure.azure.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC));

                                // A subscription is selected only when the node names one. The out
                                // name is the display name, logged alongside the ID.
                                if (!string.IsNullOrEmpty(node.azure.subscription))
                                {
                                    DrareVel.PSExtensions.SelectAzureSubscription(runspace, node.azure.subscription, out string name);
                                    Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "*** Select Azure Subscription: {0} ({1})", name, node.azure.subscription);
                                }

                                // Reached only after both the connect and the optional
                                // subscription selection succeed. If selection throws, bAzAccount
                                // stays false and the finally block does not disconnect the
                                // account.
                                bAzAccount = true;
                            }
                            catch (Exception ex)
                            {
                                Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Failed to connect Azure Account. Error: {0}", ex.ExceptionSimpleToString());
                                return false;
                            }
                        }
                        else
                        {
                            // An unrecognised action fails before any script runs.
                            Logger.LogMessageFormat(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "Unknown pre-script action: {0}", pre_script);
                            return false;
                        }
                    }

                    Pipeline pipeline = runspace.CreatePipeline(Script);
                    PipelineState state = PipelineState.NotStarted;

                    // One token both guards the task start and, through the registration inside
                    // the task, aborts the worker thread.
                    CancellationTokenSource cts = new CancellationTokenSource();
                    CancellationToken ct = cts.Token;
                    TaskFactory tf = new TaskFactory(ct);

                    Task executionTask = tf.StartNew(() =>
                    {
                        try
                        {
                            // Thread.CurrentThread is evaluated here, on the worker thread, so
                            // cancelling from the polling loop aborts the thread running Invoke,
                            // not the caller.
                            CancellationTokenRegistration reg =
                                cts.Token.Register(Thread.CurrentThread.Abort);

                            try
                            {
                                // Invoke blocks until the script ends. Each result object is
                                // logged through ToString, and a conversion failure logs a
                                // placeholder line instead of stopping the loop.
                                Collection<PSObject> results = pipeline.Invoke();
                                Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "Executed");

                                foreach (var p in results)
                                {
                                    try
                                    {
                                        string msg = p.ToString();
                                        Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, msg);
                                        hasSomeOutput = true;
                                    }
                                    catch (Exception)
                                    {
                                        Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "(Format Error) Failed to convert PSObject to string");
                                        hasSomeOutput = true;
                                    }
                                }

                                // Only reached when Invoke returns normally. The exception
                                // handlers below set Failed themselves.
                                state = pipeline.PipelineStateInfo.State;
                            }
                            finally
                            {
                                // Removing the registration once Invoke is done means a later
                                // Cancel cannot abort this thread after it has moved on.
                                reg.Dispose();
                            }
                        }
                        catch (RuntimeException ex)
                        {
                            Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, string.Format("PS Runtime Exception: {0}", ex.Message));
                            state = PipelineState.Failed;
                            hasSomeOutput = true;
                        }
                        catch (ThreadAbortException)
                        {
                            state = PipelineState.Failed;
                            Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "Cancelled");
                            hasSomeOutput = true;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, string.Format("Unhandled Exception: {0}", ex.Message));
                            state = PipelineState.Failed;
                            hasSomeOutput = true;
                        }
                    }, ct);

                    DateTime t1 = DateTime.Now;

                    while (true)
                    {
                        // Wait(500) returns true once the task has finished. The state is then
                        // re-read from the pipeline, replacing whatever the task stored.
                        if (executionTask.Wait(500))  // every half second
                        {
                            state = pipeline.PipelineStateInfo.State;
                            if (state == PipelineState.Failed)
                            {
                                Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, string.Format("PS Runtime Exception: Script throws a terminating error"));
                                hasSomeOutput = true;
                            }
                            break;
                        }
                        // the PS not returning but the timeout exceed
                        if (Timeout > 0)
                        {
                            var t2 = DateTime.Now;
                            TimeSpan ts = t2.Subtract(t1);
                            if (ts.TotalSeconds >= Timeout)
                            {
                                Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "Cancelling PS script because of timeout...");
                                hasSomeOutput = true;
                                // Cancel runs the registered callback, which aborts the worker
                                // thread; the wait below then lets it unwind before the pipeline
                                // is inspected.
                                cts.Cancel();
                                // wait until everything is terminted properly
                                executionTask.Wait();
                                break;
                            }
                        }
                    }

                    // Captured before reading. The reads below drain the error stream, so a count
                    // taken afterwards would no longer say whether errors were written.
                    bool bPSErrors = pipeline.Error.Count > 0;
                    if (pipeline.Error.Count > 0)
                    {
                        Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "---------------- PS Error ----------------");
                        // Every error record is read until the stream reports its end, and each is
                        // logged as an informational line.
                        while (!pipeline.Error.EndOfPipeline)
                        {
                            object result = pipeline.Error.Read();
                            Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, result.ToString());
                            hasSomeOutput = true;
                        }
                    }

                    if (!hasSomeOutput)
                    {
                        Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "None");
                    }

                    // Any error record fails the call, even when the pipeline state is Completed.
                    if (bPSErrors)
                    {
                        Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.INFORMATIONAL, "---------------- PS Error ----------------");
                        while (!pipeline.Error.EndOfPipeline)
                        {
                            object result = pipeline.Error.Read();
                            Logger.LogMessage(logger ?? PSLogger, data, OmegaErrLevel.ERROR, "[PS Error] " + result.ToString());
                        }
                        return false;
                    }

                    // A completed pipeline still fails if the script flagged an error through
                    // PSPlayer. Failed, Stopped or any other state returns false.
                    if (state == PipelineState.Completed)
                    {
                        return !psPlayer.GetErrorStatus();
                    }
                    return false;
                }
                finally
                {
                    // disconnect gracefully
                    try
                    {
                        // Disconnects run in a fixed order after any return or exception above.
                        // Errors here are swallowed so they cannot replace the method's result.
                        if (bExchangeOnline)
                        {
                            runspace.DisconnectExchangeOnline();
                        }
                        if (bSharePointOnline)
                        {
                            runspace.DisconnectSharePointOnline();
                        }
                        if (bVIServer)
                        {
                            DrareVel.PSExtensions.DisconnectVIServer(runspace);
                        }
                        if (bXenServer)
                        {
                            DrareVel.PSExtensions.DisconnectXenServer(runspace);
                        }
                        if (bAzAccount)
                        {
                            DrareVel.PSExtensions.DisconnectAzAccount(runspace);
                        }
                        if (bAzureAD)
                        {
                            runspace.DisconnectAzureAD();
                        }
                        if (bMicrosoftTeam)
                        {
                            runspace.DisconnectMicrosoftTeam();
                        }
                        if (bExchangeSession)
                        {
                            runspace.RemoveRemoteSession();
                        }
                        runspace.Dispose();
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                // Logged to log4net with its trace and forwarded as CRITICAL to the caller's
                // logger when one was given. The method then falls through to return false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                logger?.Invoke(OmegaErrLevel.CRITICAL, ex.ExceptionToString(), data);
            }
            return false;
        }
    }
}
