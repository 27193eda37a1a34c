// Stand-in for the Remote Desktop client ActiveX control: a plain WinForms control that lets TalsaRio run.
// It speaks no RDP and logs nobody on: Connect() opens a TCP connection to Server:RDPPort, raises OnConnected
// when the port answers and OnDisconnected (reason 516, connection failed) when it does not; it paints that state.
using System;
using System.Drawing;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AxMSTSCLib
{
    public class IMsTscAxEvents_OnDisconnectedEvent
    {
        public int discReason;
        public IMsTscAxEvents_OnDisconnectedEvent(int reason) { discReason = reason; }
    }

    public class IMsTscAxEvents_OnFatalErrorEvent
    {
        public int errorCode;
        public IMsTscAxEvents_OnFatalErrorEvent(int code) { errorCode = code; }
    }

    public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);
    public delegate void IMsTscAxEvents_OnFatalErrorEventHandler(object sender, IMsTscAxEvents_OnFatalErrorEvent e);

    public class AxMsRdpClient9NotSafeForScripting : Control
    {
        TcpClient client;
        string state = "Not connected";

        public string Server { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// ClearTextPassword, ConnectToAdministerServer and StartProgram are only stored and never
        /// read, and UserName only shows in the painted text, whereas the real control uses them
        /// for the remote session.
        /// </summary>
        public string ClearTextPassword { get; set; }
        public int RDPPort { get; set; } = 3389;
        public bool ConnectToAdministerServer { get; set; }
        public string StartProgram { get; set; }
        /// <summary>
        /// Connected stays 0 while the TCP attempt is pending and becomes 1 only on success,
        /// whereas the real control also reports a connection in progress.
        /// </summary>
        public short Connected { get; private set; }

        public event EventHandler OnConnected;
        public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;
        public event IMsTscAxEvents_OnFatalErrorEventHandler OnFatalError;

        public void Connect()
        {
            if (String.IsNullOrEmpty(Server))
            {
                OnFatalError?.Invoke(this, new IMsTscAxEvents_OnFatalErrorEvent(1));
                return;
            }
            Show("Connecting to " + Server + ":" + RDPPort + " as " + UserName + "...");
            client = new TcpClient();
            client.ConnectAsync(Server, RDPPort).ContinueWith(t => BeginInvoke((Action)(() =>
            {
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    Connected = 1;
                    Show("Connected to " + Server + ":" + RDPPort + " (stand-in: no remote desktop session)");
                    OnConnected?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    Show("Connection to " + Server + ":" + RDPPort + " failed: " + t.Exception?.GetBaseException().Message);
                    OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(516));
                }
            })));
        }

        public void Disconnect()
        {
            if (Connected == 0)
                return;
            client.Close();
            Connected = 0;
            Show("Disconnected");
            OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(1));
        }

        void Show(string text)
        {
            state = text;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.FromArgb(0, 51, 102));
            TextRenderer.DrawText(e.Graphics, "Remote Desktop (stand-in)\n" + state, Font, ClientRectangle, Color.White,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
