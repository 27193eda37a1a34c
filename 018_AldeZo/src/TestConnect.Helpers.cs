/*
 * Supports connection tests with three kinds of helper: a Windows logon impersonated on the
 * calling thread, a small telnet client, and extension methods that drive a device console or read
 * operating-system facts. MyTelnet runs a background thread that strips telnet commands from
 * incoming bytes and raises events. RunCommand wires those events so that text lands in a shared
 * buffer and every offered option is refused. Search then blocks on that buffer until the expected
 * text appears. The two OS helpers gather caption, version, architecture, time zone and
 * daylight-saving state, by WMI or by PowerShell, and pass them through one common setter into the
 * caller's ref variables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using ATMWebApiData;
using DrareVel;

namespace AldeZo
{
    /// <summary>Impersonates a Windows logon (LogonUser) on the calling thread until Leave.</summary>
    public class WrapperImpersonationContext
    {
        /// <summary>
        /// SetLastError lets Enter read the failure code with Marshal.GetLastWin32Error right after
        /// a failed LogonUser.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out IntPtr token);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr handle);

        const int LOGON32_LOGON_INTERACTIVE = 2, LOGON32_LOGON_NEW_CREDENTIALS = 9, LOGON32_PROVIDER_DEFAULT = 0;
        readonly string domain, user, password;
        /// <summary>
        /// Logon token handle owned by this object; it stays open while impersonating and is closed
        /// only in Leave.
        /// </summary>
        IntPtr token = IntPtr.Zero;
        WindowsImpersonationContext context;

        public WrapperImpersonationContext(string domain, string user, string password)
        {
            this.domain = domain; this.user = user; this.password = password;
        }

        /// <summary>bInteractive: a local interactive logon, else the credentials serve outbound connections only.</summary>
        public bool Enter(bool bInteractive)
        {
            // A failed logon becomes a Win32Exception carrying the Win32 error code, so Enter
            // either throws or returns true and never returns false.
            if (!LogonUser(user, domain, password, bInteractive ? LOGON32_LOGON_INTERACTIVE : LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_DEFAULT, out token))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            // The WindowsIdentity is disposed as soon as Impersonate has returned, while the raw
            // token stays open until Leave.
            using (WindowsIdentity identity = new WindowsIdentity(token))
                context = identity.Impersonate();
            return true;
        }

        public void Leave()
        {
            // Undo restores the thread's earlier identity, and both steps are guarded, so Leave
            // does nothing harmful when called twice or after an Enter that threw.
            context?.Undo();
            context = null;
            if (token != IntPtr.Zero) { CloseHandle(token); token = IntPtr.Zero; }
        }
    }

    /// <summary>A telnet client that collects what the host sends and refuses every option it is offered.</summary>
    public class MyTelnet
    {
        /// <summary>
        /// Telnet command bytes: IAC starts a command, DO/DONT/WILL/WONT are followed by one option
        /// byte, and SB ... IAC SE brackets a subnegotiation.
        /// </summary>
        const byte IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240;
        TcpClient client;
        NetworkStream stream;
        Thread reader;
        /// <summary>
        /// Unconsumed received text. The same object is the lock and monitor that Telnet_OnDataIn
        /// pulses and Search waits on.
        /// </summary>
        readonly StringBuilder received = new StringBuilder();

        public string RuntimeLicense { get; set; }
        public string RemoteHost { get; set; }
        public int RemotePort { get; set; } = 23;
        /// <summary>
        /// Snapshot of the text still in the buffer, that is, everything not yet consumed by a
        /// successful Search.
        /// </summary>
        public string m_DataIn => received.ToString();

        public event EventHandler<byte[]> OnDataIn;
        public event EventHandler<byte> OnDo;
        public event EventHandler<byte> OnWill;

        public bool Connected
        {
            get { return client?.Connected == true; }
            // Setting true opens a fresh TCP connection and starts the reader thread, and setting
            // false calls Disconnect. A failing Connect throws before any thread is started.
            set
            {
                if (!value) { Disconnect(); return; }
                client = new TcpClient();
                client.Connect(RemoteHost, RemotePort);
                stream = client.GetStream();
                // Marked as a background thread so that an open connection does not keep the
                // process alive.
                reader = new Thread(Read) { IsBackground = true };
                reader.Start();
            }
        }

        /// <summary>
        /// Reader loop: it runs until a read returns 0 bytes or throws, and throwing includes the
        /// stream being disposed by Disconnect. For each chunk it raises OnDataIn with the telnet
        /// commands removed. No parse state carries over between reads, so each chunk is parsed on
        /// its own.
        /// </summary>
        void Read()
        {
            var buf = new byte[4096];
            var data = new List<byte>();
            try
            {
                int n;
                while ((n = stream.Read(buf, 0, buf.Length)) > 0)
                {
                    data.Clear();
                    for (int i = 0; i < n; i++)
                    {
                        // Ordinary bytes go straight to the data, and so does an IAC that is the
                        // last byte of the chunk.
                        if (buf[i] != IAC || i + 1 >= n) { data.Add(buf[i]); continue; }
                        // IAC IAC is a literal 255, and DO/WILL/DONT/WONT consume their option
                        // byte. SB skips ahead to the IAC that starts IAC SE, or to the chunk end.
                        // Any other command byte is dropped.
                        byte cmd = buf[++i];
                        if (cmd == IAC) { data.Add(IAC); continue; }
                        // Example: bytes FF FD 18 give cmd DO and opt 0x18, and raise OnDo(0x18).
                        // The DONT and WONT option bytes are consumed without an event.
                        if ((cmd == DO || cmd == WILL || cmd == DONT || cmd == WONT) && i + 1 < n)
                        {
                            byte opt = buf[++i];
                            if (cmd == DO) OnDo?.Invoke(this, opt);
                            else if (cmd == WILL) OnWill?.Invoke(this, opt);
                        }
                        else if (cmd == SB)
                            while (i + 1 < n && !(buf[i] == IAC && buf[i + 1] == SE)) i++;
                    }
                    // A chunk that held only commands raises no event.
                    if (data.Count > 0) OnDataIn?.Invoke(this, data.ToArray());
                }
            }
            catch (Exception) { }
        }

        public void Telnet_OnDataIn(object sender, byte[] text)
        {
            // Appends under the buffer lock, decoding the bytes as ASCII, then wakes every Search
            // waiting for new text.
            lock (received) { received.Append(Encoding.ASCII.GetString(text)); Monitor.PulseAll(received); }
        }

        /// <summary>
        /// Answers every DO with WONT for the same option, and Telnet_OnWill answers every WILL
        /// with DONT, so no option is ever enabled.
        /// </summary>
        public void Telnet_OnDo(object sender, byte option) { Send(new[] { IAC, WONT, option }); }

        public void Telnet_OnWill(object sender, byte option) { Send(new[] { IAC, DONT, option }); }

        /// <summary>
        /// Locks the instance so that negotiation replies sent from the reader thread and commands
        /// sent by the caller do not interleave on the stream.
        /// </summary>
        public void Send(byte[] data) { lock (this) stream.Write(data, 0, data.Length); }

        /// <summary>Waits up to timeout seconds for text to arrive; data is what came until then, the text consumed.</summary>
        public bool Search(string text, int timeout, out string data)
        {
            // A timeout of zero or less means 30 seconds.
            var end = DateTime.UtcNow.AddSeconds(timeout > 0 ? timeout : 30);
            lock (received)
            {
                int at;
                // Rescans the whole buffer after each wake-up. Monitor.Wait releases the lock
                // while waiting, so Telnet_OnDataIn can append in the meantime.
                while ((at = received.ToString().IndexOf(text, StringComparison.Ordinal)) < 0)
                {
                    var left = end - DateTime.UtcNow;
                    // Gives up when the time is spent, or once Disconnect has cleared the stream.
                    // In that case data is the whole unconsumed buffer, and the buffer is left in
                    // place.
                    if (left <= TimeSpan.Zero || !Connected && stream == null) { data = received.ToString(); return false; }
                    Monitor.Wait(received, left);
                }
                // Example: the buffer "login: " searched for "ogin:" gives at = 1, so data is
                // "login:", those 6 characters are removed, and " " remains.
                data = received.ToString(0, at + text.Length);
                received.Remove(0, at + text.Length);
                return true;
            }
        }

        /// <summary>
        /// Disposing the stream also ends the reader thread: its pending Read fails and the
        /// exception is caught there.
        /// </summary>
        public void Disconnect()
        {
            stream?.Dispose(); client?.Close();
            stream = null; client = null;
        }
    }

    /// <summary>
    /// Extension methods used by connection tests for device consoles, runspace setup and Windows
    /// OS details.
    /// </summary>
    public static class TestConnectExtensions
    {
        /// <summary>Logs on to an IP device by telnet and returns the lines its command prints.</summary>
        public static List<string> RunCommand(this OmegaIpDeviceShell shell, string ipaddress, string command)
        {
            // Only telnet consoles are handled here; any other communication option throws
            // NotSupportedException.
            if (!shell.bTelnet)
                throw new NotSupportedException(string.Format("{0} console of {1} is not available here", shell.CommunicationOpiton, ipaddress));
            // StepTimeout is the wait in seconds for each prompt, and it is 30 when unset.
            int timeout = shell.StepTimeout ?? 30;
            var telnet = new MyTelnet { RemoteHost = ipaddress };
            // Wires the instance's own handlers, so received text feeds the Search buffer and
            // every offered option is refused.
            telnet.OnDataIn += telnet.Telnet_OnDataIn;
            telnet.OnDo += telnet.Telnet_OnDo;
            telnet.OnWill += telnet.Telnet_OnWill;
            // Port 23 stays unless a positive port is configured.
            if (shell.Port.HasValue && shell.Port > 0) telnet.RemotePort = shell.Port.Value;
            telnet.Connected = true;
            try
            {
                string data;
                // Logon runs only when a user name is set: wait for the user prompt, send the
                // name, wait for the password prompt, send the password. The default prompts
                // "ogin:" and "assword:" leave out the first letter, so both "Login:" and "login:"
                // match.
                if (!string.IsNullOrEmpty(shell.Logon))
                {
                    // Each successful Search consumes text up to and including the prompt, so the
                    // next Search starts after it.
                    if (!telnet.Search(string.IsNullOrEmpty(shell.LogonPrompt) ? "ogin:" : shell.LogonPrompt, timeout, out data))
                        throw new Exception("Missing logon prompt: " + data);
                    telnet.Send(Encoding.ASCII.GetBytes(shell.Logon + "\r\n"));
                    if (!telnet.Search(string.IsNullOrEmpty(shell.PasswordPrompt) ? "assword:" : shell.PasswordPrompt, timeout, out data))
                        throw new Exception("Missing password prompt: " + data);
                    telnet.Send(Encoding.ASCII.GetBytes(shell.Password + "\r\n"));
                }
                // The optional terminal setup command is sent without waiting for any reply.
                if (!string.IsNullOrEmpty(shell.TerminalCommand))
                    telnet.Send(Encoding.ASCII.GetBytes(shell.TerminalCommand + "\r\n"));
                telnet.Send(Encoding.ASCII.GetBytes(command + "\r\n"));
                // After a one-second pause, a Search for a NUL character with a 1-second limit
                // runs. Unless a NUL arrives, it times out and data holds everything buffered
                // since the last matched prompt.
                Thread.Sleep(1000);
                telnet.Search("\u0000", 1, out data);
                // Splits on CRLF or LF and drops blank lines.
                return new List<string>(data.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
            }
            finally { telnet.Disconnect(); }
        }

        /// <summary>Moves the runspace to the user's home folder, where modules write their files.</summary>
        public static void SetLocation(this Runspace runspace)
        {
            string reason;
            runspace.RunScript("Set-Location -Path $HOME", out reason);
        }

        /// <summary>
        /// Common setter for both OS helpers. It trims the caption and sets b64Bit from whether the
        /// architecture text contains "64": "64-bit" gives true and "32-bit" false. A null
        /// architecture leaves b64Bit as it was, while the other outputs are overwritten even with
        /// null.
        /// </summary>
        static void SetWindowsOS(string caption, string version, string architecture, string tz, bool? dst, ref string OS, ref string sRelease, ref bool? b64Bit, ref string TZ, ref bool? bDST)
        {
            OS = caption?.Trim();
            sRelease = version;
            if (architecture != null) b64Bit = architecture.Contains("64");
            TZ = tz;
            bDST = dst;
        }

        /// <summary>
        /// Runs three WMI queries through the given scope. When a query returns several instances
        /// the last one wins, and a query with no rows leaves its value null.
        /// </summary>
        public static void GetWindowsOSByWMIHelper(this ManagementScope scope, ref string OS, ref string sRelease, ref bool? b64Bit, ref string TZ, ref bool? bDST)
        {
            string caption = null, version = null, arch = null, tz = null; bool? dst = null;
            using (var s = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT Caption, Version, OSArchitecture FROM Win32_OperatingSystem")))
                foreach (ManagementBaseObject o in s.Get())
                { caption = o["Caption"] as string; version = o["Version"] as string; arch = o["OSArchitecture"] as string; }
            using (var s = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT Caption FROM Win32_TimeZone")))
                foreach (ManagementBaseObject o in s.Get())
                    tz = o["Caption"] as string;
            using (var s = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT DaylightInEffect FROM Win32_ComputerSystem")))
                foreach (ManagementBaseObject o in s.Get())
                    dst = o["DaylightInEffect"] as bool?;
            SetWindowsOS(caption, version, arch, tz, dst, ref OS, ref sRelease, ref b64Bit, ref TZ, ref bDST);
        }

        public static void GetWindowsOSByPSHelper(this Runspace runspace, ref string OS, ref string sRelease, ref bool? b64Bit, ref string TZ, ref bool? bDST)
        {
            Collection<PSObject> output;
            string reason;
            // One script builds a single object holding the five values. On script failure or
            // empty output the method returns early and the ref values stay untouched.
            if (!runspace.RunScript("$o = Get-CimInstance Win32_OperatingSystem; $z = Get-TimeZone; " +
                "[pscustomobject]@{ Caption = $o.Caption; Version = $o.Version; Arch = $o.OSArchitecture; TZ = $z.DisplayName; DST = (Get-Date).IsDaylightSavingTime() }", out output, out reason) || output.Count == 0)
                return;
            // Only the first output object is read. A missing property yields null through
            // ?.Value, and the time zone here is the display name from Get-TimeZone.
            var r = output[0];
            SetWindowsOS(r.Properties["Caption"]?.Value as string, r.Properties["Version"]?.Value as string, r.Properties["Arch"]?.Value as string,
                r.Properties["TZ"]?.Value as string, r.Properties["DST"]?.Value as bool?, ref OS, ref sRelease, ref b64Bit, ref TZ, ref bDST);
        }
    }
}
