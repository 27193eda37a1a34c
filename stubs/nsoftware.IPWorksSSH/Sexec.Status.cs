// Stand-in for the nsoftware IPWorks SSH Sexec component (library not served here), continued: the status, error
// and connected events that 018_AldeZo's test connect logs. They report what SSH.NET's connect does.
using System;
using Renci.SshNet;

namespace nsoftware.IPWorksSSH
{
    public class SexecSSHStatusEventArgs : EventArgs { public string Message { get; set; } }
    public class SexecErrorEventArgs : EventArgs { public int ErrorCode { get; set; } public string Description { get; set; } }
    public class SexecConnectedEventArgs : EventArgs { public int StatusCode { get; set; } public string Description { get; set; } }

    public partial class Sexec
    {
        public delegate void OnSSHStatusHandler(object sender, SexecSSHStatusEventArgs e);
        public delegate void OnErrorHandler(object sender, SexecErrorEventArgs e);
        public delegate void OnConnectedHandler(object sender, SexecConnectedEventArgs e);
        public event OnSSHStatusHandler OnSSHStatus;
        public event OnErrorHandler OnError;
        public event OnConnectedHandler OnConnected;

        // connects, raising OnSSHStatus before and OnConnected after (StatusCode 0 when it worked), and OnError on failure
        private void ConnectAndReport(SshClient sshClient, string host, int port)
        {
            OnSSHStatus?.Invoke(this, new SexecSSHStatusEventArgs { Message = $"Connecting to {host}:{port} as {SSHUser} ({SSHAuthMode})" });
            try
            {
                sshClient.Connect();
            }
            catch (Exception ex)
            {
                int code = ex is System.Net.Sockets.SocketException se ? se.ErrorCode : ex.HResult;
                OnConnected?.Invoke(this, new SexecConnectedEventArgs { StatusCode = code == 0 ? -1 : code, Description = ex.Message });
                OnError?.Invoke(this, new SexecErrorEventArgs { ErrorCode = code, Description = ex.Message });
                throw;
            }
            OnSSHStatus?.Invoke(this, new SexecSSHStatusEventArgs { Message = $"Connected, server {sshClient.ConnectionInfo.ServerVersion}" });
            OnConnected?.Invoke(this, new SexecConnectedEventArgs { StatusCode = 0, Description = "OK" });
        }
    }
}
