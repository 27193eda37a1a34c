/*
 * Hosts a Remote Desktop ActiveX client in a form on its own STA background thread with a message
 * loop, leaving the caller's thread free to block. Connect builds the form and starts that thread,
 * and the session begins when the form is first shown. One ManualResetEvent is set by whichever
 * comes first: connected, disconnected, fatal error, or the loop ending. WaitForConnection blocks
 * on it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using AxMSTSCLib;

namespace TalsaRio
{
    public class RdpDisconnectedEventArgs : EventArgs
    {
        public int DisconnectReason { get; }
        public RdpDisconnectedEventArgs(int reason) { DisconnectReason = reason; }
    }

    public class RdpFatalErrorEventArgs : EventArgs
    {
        public int ErrorCode { get; }
        public RdpFatalErrorEventArgs(int code) { ErrorCode = code; }
    }

    // A window holding the Remote Desktop client control, run on its own UI thread so that the caller can wait on it.
    class RdpConnection : IDisposable
    {
        public event EventHandler Connected;
        public event EventHandler<RdpDisconnectedEventArgs> Disconnected;
        public event EventHandler<RdpFatalErrorEventArgs> FatalError;

        /// <summary>
        /// Never reset, so once it is set every later WaitForConnection returns at once.
        /// </summary>
        readonly ManualResetEvent settled = new ManualResetEvent(false);
        Form form;
        AxMsRdpClient9NotSafeForScripting rdp;

        public bool IsConnected { get { return rdp != null && rdp.Connected == 1; } }

        public void Connect(string host, string user, string password, string remoteBatchFile, int port, bool admin, bool logoffOnDisconnect)
        {
            Thread ui = new Thread(() =>
            {
                form = new Form { Text = String.Format("{0} - {1}:{2} ({3})", GlobalVariables.ProductName, host, port, user), Width = 800, Height = 600 };
                rdp = new AxMsRdpClient9NotSafeForScripting
                {
                    Dock = DockStyle.Fill, Server = host, UserName = user, ClearTextPassword = password, RDPPort = port,
                    ConnectToAdministerServer = admin, StartProgram = remoteBatchFile
                };
                // These run on the UI thread, which raises subscribers before the waiting caller
                // is released.
                rdp.OnConnected += (s, e) => { Connected?.Invoke(this, EventArgs.Empty); settled.Set(); };
                rdp.OnDisconnected += (s, e) => { Disconnected?.Invoke(this, new RdpDisconnectedEventArgs(e.discReason)); settled.Set(); };
                rdp.OnFatalError += (s, e) => { FatalError?.Invoke(this, new RdpFatalErrorEventArgs(e.errorCode)); settled.Set(); };
                form.Controls.Add(rdp);
                form.Shown += (s, e) => rdp.Connect();
                Application.Run(form);
                // Releases waiters even when the window closes without any client event.
                settled.Set();
            });
            // The ActiveX control needs a single-threaded apartment. As a background thread, it
            // does not keep the process alive.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
        }

        public void WaitForConnection()
        {
            settled.WaitOne();
        }

        public void Dispose()
        {
            if (form == null || form.IsDisposed)
                return;
            // Invoke blocks until the UI thread runs the delegate, because the control may only be
            // touched from the thread that created it.
            form.Invoke((Action)(() =>
            {
                rdp.Disconnect();
                form.Close();
            }));
        }
    }
}
