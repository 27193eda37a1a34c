/*
 * Opens an interactive SSH shell in the constructor and runs commands on it, returning the
 * captured standard output as trimmed lines. Stdout and stderr events append to strings on the
 * MyShell instance. Execute clears the output string, sends the command and waits through
 * WaitQuietLapse; when IsPasswordPrompt matches, it sends the elevation password and waits again.
 * Login uses a password, keyboard-interactive prompts or a PPK key, and a failed login disposes
 * the shell and rethrows.
 */
using AAMCommon;
using DrareVel;
using log4net;
using nsoftware.IPWorksSSH;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using System.Threading;
using System.Management.Automation;
using TalbeVo;

namespace BrabeNor
{
    internal class SSHContext : IDisposable
    {
        public MyShell shell { get; set; }
        public SSHLogonInfo logonInfo { get; set; }

        public SSHContext(string host, SSHLogonInfo logonInfo, int? port, int? timeout)
        {
            this.logonInfo = logonInfo;
            shell = new MyShell()
            {
                RuntimeLicense = "YOUR_IPWORKS_SSH_RUNTIME_LICENSE"
            };
            shell.Config("SSHAcceptAnyServerHostKey=true");
            shell.Config("StripANSI=true");
            shell.OnStdout += new nsoftware.IPWorksSSH.Sshell.OnStdoutHandler(Shell_OnStdout);
            shell.OnStderr += new nsoftware.IPWorksSSH.Sshell.OnStderrHandler(Shell_OnStderr);
            // A null or non-positive SSHTimeout falls back to 30.
            shell.Timeout = logonInfo.SSHTimeout > 0 ? logonInfo.SSHTimeout.Value : 30;    // default to try 30s
            shell.SSHUser = logonInfo.Logon;
            if (port > 0)
            {
                shell.SSHPort = port.Value;
            }
            if (string.IsNullOrEmpty(logonInfo.PPK))
            {
                if (logonInfo.LogonOption == UnixLogonOption.KB_INTERACTIVE)
                {
                    // also known as Keyboard-Interactive
                    shell.SSHAuthMode = SshellSSHAuthModes.amKeyboardInteractive;
                    shell.OnSSHKeyboardInteractive += new nsoftware.IPWorksSSH.Sshell.OnSSHKeyboardInteractiveHandler(Shell_OnSSHKeyboardInteractive);
                }
                shell.SSHPassword = logonInfo.Password;
            }
            else
            {
                shell.SSHAuthMode = SshellSSHAuthModes.amPublicKey;
                shell.SSHCert = new nsoftware.IPWorksSSH.Certificate(CertStoreTypes.cstPPKFile, logonInfo.PPK, logonInfo.Password, "*");
            }
            try
            {
                shell.SSHLogon(host, shell.SSHPort);
                // The wait value is the timeout argument, or 3 when that is null or not positive.
                int t = timeout > 0 ? timeout.Value : 3;
                shell.WaitQuietLapse(t);
                // Sends an empty line to dismiss a login banner before the first real command is
                // run.
                if (logonInfo.RequireDismissBanner)
                {
                    shell.Command = "\n";
                    shell.WaitQuietLapse(t);
                }
            }
            catch
            {
                // The half-built shell is released before rethrowing, so a failed constructor
                // leaves nothing connected.
                shell.Dispose();
                shell = null;
                throw;
            }
        }
        /// <summary>
        /// The handlers are static and act on the sender, so each shell instance gathers its own
        /// output and signals its own eventOutput.
        /// </summary>
        static private void Shell_OnStdout(object sender, SshellStdoutEventArgs e)
        {
            (sender as MyShell).outputString += e.Text;
            (sender as MyShell).eventOutput.Set();
        }
        static private void Shell_OnStderr(object sender, SshellStderrEventArgs e)
        {
            (sender as MyShell).errorString += e.Text;
            (sender as MyShell).eventOutput.Set();
        }
        /// <summary>
        /// Answers only prompts containing "password", in any case, reading the password from the
        /// sending shell.
        /// </summary>
        static private void Shell_OnSSHKeyboardInteractive(object sender, SshellSSHKeyboardInteractiveEventArgs e)
        {
            nsoftware.IPWorksSSH.Sshell ssh = sender as nsoftware.IPWorksSSH.Sshell;
            if (e.Prompt.ToLower().IndexOf("password") >= 0)
            {
                e.Response = ssh.SSHPassword;
            }
        }

        /// <summary>
        /// The command "[ENTER]", in any case, sends a bare newline through Stdin instead of
        /// running a command. Only outputString is reset here, so errorString keeps growing across
        /// calls.
        /// </summary>
        public List<string> Execute(string command, int? timeout, string passwordPrompt)
        {
            shell.outputString = string.Empty;
            if (command.ToUpper() == "[ENTER]")
            {
                shell.Stdin = "\n";
            }
            else
            {
                shell.Execute(command);            
            }
            int t = timeout > 0 ? timeout.Value : 3;
            shell.WaitQuietLapse(t);
            if (shell.IsPasswordPrompt(passwordPrompt))
            {
                shell.outputString = string.Empty;
                // ElevatePassword is preferred; when it is empty, the login password is sent
                // instead.
                shell.Execute(string.IsNullOrEmpty(logonInfo.ElevatePassword) ? logonInfo.Password : logonInfo.ElevatePassword);
                shell.WaitQuietLapse(t);
            }
            // Escape sequences of the form ESC [ digits, semicolons or question marks, then a
            // letter, are stripped. The text is then split on newlines and each piece trimmed,
            // which also drops carriage returns: "a\r\nb\n" becomes "a", "b" and a final empty
            // entry.
            return Array.ConvertAll(
                Regex.Replace(shell.outputString, @"\x1B\[[0-9;?]*[A-Za-z]", "").Split('\n'),
                p => p.Trim()).ToList<string>();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                shell?.Dispose();
                shell = null;
            }
        }
    }

}
