// Stand-in for the nsoftware IPWorks SSH components (library not served here): only the members that 084_BrabeNor
// calls. Sexec runs a command, Sshell drives an interactive shell and Sftp lists and transfers files, all through
// the SSH.NET package. Any server host key is accepted (SSH.NET's default). A public key is read by SSH.NET's
// PrivateKeyFile (OpenSSH/PEM keys). RuntimeLicense is kept as given: this stand-in has no licence of its own to check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace nsoftware.IPWorksSSH
{
    public enum CertStoreTypes { cstPPKFile = 12, cstPEMKeyFile = 6 }
    public enum SshellSSHAuthModes { amNone = 0, amPassword = 2, amPublicKey = 3, amKeyboardInteractive = 5 }
    public enum SexecSSHAuthModes { amNone = 0, amPassword = 2, amPublicKey = 3, amKeyboardInteractive = 5 }
    public enum SftpSSHAuthModes { amNone = 0, amPassword = 2, amPublicKey = 3, amKeyboardInteractive = 5 }

    public class Certificate
    {
        public Certificate(CertStoreTypes storeType, string store, string storePassword, string subject)
        {
            StoreType = storeType; Store = store; StorePassword = storePassword; Subject = subject;
        }
        public CertStoreTypes StoreType { get; }
        public string Store { get; }
        public string StorePassword { get; }
        public string Subject { get; }
    }

    public class TextEventArgs : EventArgs { public string Text { get; set; } }
    public class SshellStdoutEventArgs : TextEventArgs { }
    public class SshellStderrEventArgs : TextEventArgs { }
    public class SexecStdoutEventArgs : TextEventArgs { }
    public class SexecStderrEventArgs : TextEventArgs { }
    public class PromptEventArgs : EventArgs { public string Prompt { get; set; } public string Response { get; set; } }
    public class SshellSSHKeyboardInteractiveEventArgs : PromptEventArgs { }
    public class SexecSSHKeyboardInteractiveEventArgs : PromptEventArgs { }
    public class SftpSSHKeyboardInteractiveEventArgs : PromptEventArgs { }
    public class SftpDirListEventArgs : EventArgs
    {
        public string FileName { get; set; }
        public string FileTime { get; set; }
        public long FileSize { get; set; }
        public bool IsDir { get; set; }
    }

    // What the three components share: logon settings, Config and the SSH.NET connection settings
    public abstract class SshComponent : IDisposable
    {
        protected readonly Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// RuntimeLicense is only stored in this stub and never checked, whereas IPWorks validates
        /// the runtime licence it is given.
        /// </summary>
        public string RuntimeLicense { get; set; }
        public int Timeout { get; set; } = 60;
        public string SSHUser { get; set; }
        public string SSHPassword { get; set; }
        public int SSHPort { get; set; } = 22;
        public Certificate SSHCert { get; set; }

        public string Config(string configurationString)
        {
            int i = configurationString.IndexOf('=');
            if (i < 0) return config.TryGetValue(configurationString.Trim(), out string v) ? v : string.Empty;
            config[configurationString.Substring(0, i).Trim()] = configurationString.Substring(i + 1);
            return string.Empty;
        }

        /// <summary>
        /// No host key handler is attached, so SSH.NET accepts any server key in this stub; IPWorks
        /// fails the connection unless its SSHServerAuthentication event accepts the key.
        /// </summary>
        protected ConnectionInfo MakeConnectionInfo(string host, int port, int authMode, Func<string, string> answerPrompt)
        {
            AuthenticationMethod method;
            switch (authMode)
            {
                case 3:
                    method = new PrivateKeyAuthenticationMethod(SSHUser, new PrivateKeyFile(SSHCert.Store, SSHCert.StorePassword));
                    break;
                case 5:
                    var kbd = new KeyboardInteractiveAuthenticationMethod(SSHUser);
                    kbd.AuthenticationPrompt += (s, e) =>
                    {
                        foreach (var p in e.Prompts) p.Response = answerPrompt(p.Request) ?? string.Empty;
                    };
                    method = kbd;
                    break;
                // amNone, like amPassword, ends up here and logs on with a password in this stub,
                // whereas IPWorks tries the SSH "none" method for amNone.
                default:
                    method = new PasswordAuthenticationMethod(SSHUser, SSHPassword ?? string.Empty);
                    break;
            }
            // A Timeout of 0 or less becomes 60 seconds in this stub, whereas IPWorks treats a
            // Timeout of 0 as asynchronous operation.
            return new ConnectionInfo(host, port, SSHUser, method) { Timeout = TimeSpan.FromSeconds(Timeout > 0 ? Timeout : 60) };
        }

        public abstract void Dispose();
    }

    public partial class Sexec : SshComponent
    {
        private SshClient client;
        public delegate void OnStdoutHandler(object sender, SexecStdoutEventArgs e);
        public delegate void OnStderrHandler(object sender, SexecStderrEventArgs e);
        public delegate void OnSSHKeyboardInteractiveHandler(object sender, SexecSSHKeyboardInteractiveEventArgs e);
        public event OnStdoutHandler OnStdout;
        public event OnStderrHandler OnStderr;
        public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;
        public SexecSSHAuthModes SSHAuthMode { get; set; } = SexecSSHAuthModes.amPassword;
        public int ExitStatus { get; private set; }

        public void SSHLogon(string sshHost, int sshPort)
        {
            client = new SshClient(MakeConnectionInfo(sshHost, sshPort, (int)SSHAuthMode, prompt =>
            {
                var e = new SexecSSHKeyboardInteractiveEventArgs { Prompt = prompt };
                OnSSHKeyboardInteractive?.Invoke(this, e);
                return e.Response;
            }));
            ConnectAndReport(client, sshHost, sshPort);
        }

        public void Execute(string command)
        {
            using (var cmd = client.CreateCommand(command))
            {
                cmd.CommandTimeout = TimeSpan.FromSeconds(Timeout > 0 ? Timeout : 60);
                // In this stub the whole output reaches OnStdout in one piece after the command
                // ends, whereas IPWorks raises OnStdout as data arrives.
                string output = cmd.Execute();
                if (!string.IsNullOrEmpty(output)) OnStdout?.Invoke(this, new SexecStdoutEventArgs { Text = output });
                if (!string.IsNullOrEmpty(cmd.Error)) OnStderr?.Invoke(this, new SexecStderrEventArgs { Text = cmd.Error });
                ExitStatus = cmd.ExitStatus;
            }
        }

        public override void Dispose() { client?.Dispose(); client = null; }
    }

    public class Sshell : SshComponent
    {
        private SshClient client;
        private ShellStream stream;
        public delegate void OnStdoutHandler(object sender, SshellStdoutEventArgs e);
        public delegate void OnStderrHandler(object sender, SshellStderrEventArgs e);
        public delegate void OnSSHKeyboardInteractiveHandler(object sender, SshellSSHKeyboardInteractiveEventArgs e);
        public event OnStdoutHandler OnStdout;
        public event OnStderrHandler OnStderr;
        public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;
        public SshellSSHAuthModes SSHAuthMode { get; set; } = SshellSSHAuthModes.amPassword;
        public string ErrorMessage { get; protected set; }

        public void SSHLogon(string sshHost, int sshPort)
        {
            client = new SshClient(MakeConnectionInfo(sshHost, sshPort, (int)SSHAuthMode, prompt =>
            {
                var e = new SshellSSHKeyboardInteractiveEventArgs { Prompt = prompt };
                OnSSHKeyboardInteractive?.Invoke(this, e);
                return e.Response;
            }));
            client.Connect();
            stream = client.CreateShellStream("vt100", 200, 48, 0, 0, 4096);
            stream.DataReceived += (s, e) =>
            {
                string text = System.Text.Encoding.UTF8.GetString(e.Data);
                if (Config("StripANSI").Equals("true", StringComparison.OrdinalIgnoreCase))
                    text = Regex.Replace(text, @"\x1B\[[0-9;?]*[A-Za-z]", "");
                OnStdout?.Invoke(this, new SshellStdoutEventArgs { Text = text });
            };
            stream.ErrorOccurred += (s, e) =>
            {
                ErrorMessage = e.Exception.Message;
                OnStderr?.Invoke(this, new SshellStderrEventArgs { Text = e.Exception.Message });
            };
        }

        // Sends the text as typed
        public string Stdin { set { stream.Write(value); stream.Flush(); } }

        // Sends a command line
        public string Command { set { Execute(value); } }

        public void Execute(string command) { stream.WriteLine(command); }

        public override void Dispose() { stream?.Dispose(); stream = null; client?.Dispose(); client = null; }
    }

    public class Sftp : SshComponent
    {
        private SftpClient client;
        public delegate void OnDirListHandler(object sender, SftpDirListEventArgs e);
        public delegate void OnSSHKeyboardInteractiveHandler(object sender, SftpSSHKeyboardInteractiveEventArgs e);
        public event OnDirListHandler OnDirList;
        public event OnSSHKeyboardInteractiveHandler OnSSHKeyboardInteractive;
        public SftpSSHAuthModes SSHAuthMode { get; set; } = SftpSSHAuthModes.amPassword;
        public string RemotePath { get; set; } = string.Empty;
        public string RemoteFile { get; set; } = string.Empty;
        public string LocalFile { get; set; }
        public bool Overwrite { get; set; }

        public void SSHLogon(string sshHost, int sshPort)
        {
            client = new SftpClient(MakeConnectionInfo(sshHost, sshPort, (int)SSHAuthMode, prompt =>
            {
                var e = new SftpSSHKeyboardInteractiveEventArgs { Prompt = prompt };
                OnSSHKeyboardInteractive?.Invoke(this, e);
                return e.Response;
            }));
            client.Connect();
        }

        private string RemoteFullPath => RemoteFile.StartsWith("/") || string.IsNullOrEmpty(RemotePath)
            ? RemoteFile : RemotePath.TrimEnd('/') + "/" + RemoteFile;

        public void Download()
        {
            if (!Overwrite && File.Exists(LocalFile)) throw new IOException("Local file already exists: " + LocalFile);
            using (var fs = File.Create(LocalFile)) client.DownloadFile(RemoteFullPath, fs);
        }

        public void Upload()
        {
            using (var fs = File.OpenRead(LocalFile)) client.UploadFile(fs, RemoteFullPath, Overwrite);
        }

        // Lists RemotePath; RemoteFile, when set, is a file mask (* and ?) for the names listed
        public void ListDirectory()
        {
            string format = Config("FiletimeFormat");
            Regex mask = string.IsNullOrEmpty(RemoteFile) ? null
                : new Regex("^" + Regex.Escape(RemoteFile).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
            foreach (var f in client.ListDirectory(string.IsNullOrEmpty(RemotePath) ? "." : RemotePath))
            {
                if (mask != null && !f.IsDirectory && !mask.IsMatch(f.Name)) continue;
                OnDirList?.Invoke(this, new SftpDirListEventArgs
                {
                    FileName = f.Name,
                    FileTime = string.IsNullOrEmpty(format) ? f.LastWriteTime.ToString() : f.LastWriteTime.ToString(format),
                    FileSize = f.Length,
                    IsDir = f.IsDirectory
                });
            }
        }

        public override void Dispose() { client?.Dispose(); client = null; }
    }
}

namespace nsoftware.IPWorksSSH
{
    // Stand-in: the error the SSH components raise (018 AldeZo catches it around Sftp/Sexec).
    public class IPWorksSSHException : Exception
    {
        public IPWorksSSHException(int code, string message, Exception inner = null) : base(message, inner) { Code = code; }
        public int Code { get; }
    }
}
