/*
 * Runs a script on a remote host over SSH with the IPWorks SSH Sexec component and reports the
 * result through the log callback. FireAlert clears the two capture buffers, sets credentials,
 * authentication mode and timeout, logs on, and runs the script. While the script runs, the stdout
 * and stderr handlers append to those buffers. Afterwards the exit status decides the return
 * value, and both buffers are logged line by line. The buffers are instance fields shared with the
 * handlers, so concurrent calls on one instance would mix their output.
 */
using System;
using System.Reflection;
using log4net;
using AAMCommon;
using DrareVel;
using System.Net.Mail;
using nsoftware.IPWorksSSH;
using System.Management.Automation;

namespace BrabeNor
{
    public class UnixScript : PelvatraAlert
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);       // Logging

        /// <summary>
        /// Timeout above this value marks the script as long-running.
        /// </summary>
        const int LongRunningTimeout = 30;

        public string User { get; set; }
        public string Password { get; set; }
        public bool bUseKeyboardInteractive { get; set; }

        public string Host { get; set; }
        /// <summary>
        /// Null means port 22.
        /// </summary>
        public Nullable<int> Port { get; set; }

        /// <summary>
        /// Passed to the component only when positive; also drives IsLongRunning.
        /// </summary>
        public int Timeout { get; set; }
        public string Script { get; set; }

        /// <summary>
        /// Filled by the event handlers during Execute and read back by FireAlert afterwards.
        /// </summary>
        private string outputString = string.Empty;
        private string errorString = string.Empty;

        public bool IsLongRunning()
        {
            // A Timeout of 45 reports true; 30 or less, including the unset 0, reports false.
            return Timeout > LongRunningTimeout;
        }

        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            // Clears the previous run's output so the log holds only this run.
            outputString = string.Empty;
            errorString = string.Empty;

            try
            {
                using Sexec ssh = new Sexec();
                ssh.RuntimeLicense = General.IPWorksSSHRuntimeLicense;
                ssh.Config("SSHAcceptAnyServerHostKey=true");

                // Zero or negative keeps the component's own timeout.
                if (Timeout > 0)
                    ssh.Timeout = Timeout;

                ssh.SSHUser = User;
                ssh.SSHPassword = Password;
                ssh.OnStdout += Ssh_OnStdout;
                ssh.OnStderr += Ssh_OnStderr;

                // Keyboard-interactive logon needs the prompt handler to supply the password;
                // plain password mode uses SSHPassword directly.
                if (this.bUseKeyboardInteractive)
                {
                    ssh.SSHAuthMode = SexecSSHAuthModes.amKeyboardInteractive;
                    ssh.OnSSHKeyboardInteractive += Ssh_OnSSHKeyboardInteractive;
                }
                else
                    ssh.SSHAuthMode = SexecSSHAuthModes.amPassword;


                try
                {
                    // A logon failure is logged at ERROR and returns false without reaching the
                    // outer CRITICAL handler.
                    ssh.SSHLogon(this.Host, this.Port ?? 22);
                }
                catch (Exception ex)
                {
                    Logger.LogMessage(logger, data, OmegaErrLevel.ERROR, string.Format("SSH Logon failure ({0})", ex.Message));
                    return false;
                }

                // Windows line endings are turned into bare LF before the script is sent. A null
                // Script throws here and ends in the outer catch.
                string theScript = this.Script.Replace("\r\n", "\n");
                ssh.Execute(theScript);

                bool ret = true;

                // Any nonzero exit status makes the call fail, but the output is still logged
                // below.
                if (ssh.ExitStatus != 0)
                {
                    Logger.LogMessage(logger, data, OmegaErrLevel.WARNING, string.Format("Unix Script returns with exit code: {0}", ssh.ExitStatus));
                    ret = false;
                }
                else
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("Unix Script returns with exit code: {0}", ssh.ExitStatus));

                Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, "---------------- Standard Output ----------------");

                // Empty or whitespace-only output logs "None". Splitting keeps empty entries, so
                // output ending in a newline also logs a final empty line.
                if (string.IsNullOrWhiteSpace(this.outputString))
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, "None");
                else
                    foreach (string line in this.outputString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, line);

                Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, "---------------- Standard Error ----------------");
                if (string.IsNullOrWhiteSpace(this.errorString))
                    Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, "None");
                else
                    foreach (string line in this.errorString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None))
                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, line);

                return ret;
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

        private void Ssh_OnSSHKeyboardInteractive(object sender, SexecSSHKeyboardInteractiveEventArgs e)
        {
            // Answers only prompts that contain "password" in any letter case; other prompts get
            // no response from this handler.
            if (e.Prompt.ToLower().IndexOf("password") >= 0)
                e.Response = this.Password;
        }

        private void Ssh_OnStderr(object sender, SexecStderrEventArgs e)
        {
            // Output can arrive in chunks that split lines, so it is echoed raw and only split
            // into lines after Execute returns.
            Console.Write(e.Text);
            this.errorString += e.Text;
        }

        private void Ssh_OnStdout(object sender, SexecStdoutEventArgs e)
        {
            Console.Write(e.Text);
            this.outputString += e.Text;
        }
    }
}
