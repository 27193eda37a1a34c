// Stand-in for the nsoftware IPWorks Smtp, Pop, Imap and Ftp components (library not served here): only the members
// that 018_AldeZo's test connect calls. Connect (Logon for Ftp) opens a TcpClient to the server, reads its greeting,
// starts TLS through SslStream as SSLStartMode says (implicit, or STARTTLS/STLS/AUTH TLS when explicit or automatic and
// offered) and logs on with User/Password (plain user/password only); Smtp and Pop keep that session until Disconnect
// (which logs off) or Dispose, Imap and Ftp log off at once: the callers only test access.
// A refused connection, a failure reply or a TLS error throws IPWorksException with the reply code (or socket error).
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace nsoftware.IPWorks
{
    public enum SmtpAuthMechanisms { amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6 }
    public enum PopAuthMechanisms { amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6 }
    public enum ImapAuthMechanisms { amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6 }
    public enum SmtpSSLStartModes { sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3 }
    public enum PopSSLStartModes { sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3 }
    public enum ImapSSLStartModes { sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3 }
    public enum FtpSSLStartModes { sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3 }

    // one line-based session over TCP, optionally TLS
    internal sealed class TextSession : IDisposable
    {
        private readonly TcpClient client;
        private readonly string host;
        private Stream stream;
        private StreamReader reader;

        public TextSession(string host, int port, bool bImplicitTls, int timeoutSeconds)
        {
            this.host = host;
            client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(host, port).Wait(timeoutSeconds * 1000))
                    throw new IPWorksException(10060, "Timeout connecting to " + host + ":" + port);
            }
            catch (AggregateException ex) when (ex.InnerException is SocketException se)
            {
                throw new IPWorksException((int)se.SocketErrorCode, se.Message, se);
            }
            client.ReceiveTimeout = client.SendTimeout = timeoutSeconds * 1000;
            stream = client.GetStream();
            if (bImplicitTls) StartTls(); else reader = new StreamReader(stream, Encoding.ASCII);
        }

        public void StartTls()
        {
            // Any certificate chain or name error fails the handshake here, and no event is raised
            // first. The library's Smtp, Pop, Imap and Ftp raise SSLServerAuthentication before
            // deciding, and a handler there may accept the certificate anyway.
            var ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => e == SslPolicyErrors.None);
            try { ssl.AuthenticateAsClient(host); }
            catch (Exception ex) { throw new IPWorksException(270, "TLS handshake failed: " + ex.Message, ex); }
            stream = ssl;
            reader = new StreamReader(stream, Encoding.ASCII);
        }

        public string ReadLine()
        {
            string line = reader.ReadLine();
            if (line == null) throw new IPWorksException(10054, "Connection closed by " + host);
            return line;
        }

        public void WriteLine(string line)
        {
            byte[] b = Encoding.ASCII.GetBytes(line + "\r\n");
            stream.Write(b, 0, b.Length);
            stream.Flush();
        }

        // reply of a numeric protocol (SMTP, FTP), multi-line replies joined; throws unless its code is one of ok
        public string Reply(params int[] ok)
        {
            string line = ReadLine(), all = line;
            while (line.Length > 3 && line[3] == '-') all += "\n" + (line = ReadLine());
            int code = line.Length >= 3 && int.TryParse(line.Substring(0, 3), out int c) ? c : 0;
            if (Array.IndexOf(ok, code) < 0) throw new IPWorksException(code, all);
            return all;
        }

        public void Dispose() { try { stream?.Dispose(); } catch { } client.Close(); }
    }

    public abstract class MailClientBase
    {
        /// <summary>
        /// Nothing in this stub reads this value, whereas the library uses the runtime licence to
        /// license the component.
        /// </summary>
        public string RuntimeLicense { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public int Timeout { get; set; } = 60;

        internal static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? string.Empty)); }

        internal static void CheckAuth(int mechanism)
        {
            if (mechanism != 0) throw new IPWorksException(118, "Only user/password logon is available in this stand-in");
        }

        // The session Connect leaves open (Smtp, Pop) until Disconnect or Dispose
        internal TextSession session;

        public void Disconnect()
        {
            if (session == null) return;
            try { session.WriteLine("QUIT"); }
            catch (IOException ex) { throw new IPWorksException(10054, ex.Message, ex); }
            finally { Dispose(); }
        }

        public void Dispose() { session?.Dispose(); session = null; }
    }

    public class Smtp : MailClientBase
    {
        private int? port;
        public string MailServer { get; set; }
        public int MailPort { get { return port ?? (SSLStartMode == SmtpSSLStartModes.sslImplicit ? 465 : 25); } set { port = value; } }
        public SmtpAuthMechanisms AuthMechanism { get; set; } = SmtpAuthMechanisms.amUserPassword;
        public SmtpSSLStartModes SSLStartMode { get; set; } = SmtpSSLStartModes.sslAutomatic;

        public void Connect()
        {
            Dispose();
            var s = session = new TextSession(MailServer, MailPort, SSLStartMode == SmtpSSLStartModes.sslImplicit, Timeout);
            {
                s.Reply(220);
                s.WriteLine("EHLO " + Environment.MachineName);
                string ehlo = s.Reply(250);
                bool tls = ehlo.IndexOf("STARTTLS", StringComparison.OrdinalIgnoreCase) >= 0;
                // With sslAutomatic, TLS starts here only when the EHLO reply offers STARTTLS, and
                // never implicitly. The library treats automatic as explicit on the standard plain
                // port and as implicit on any other port.
                if (SSLStartMode == SmtpSSLStartModes.sslExplicit || (SSLStartMode == SmtpSSLStartModes.sslAutomatic && tls))
                {
                    s.WriteLine("STARTTLS");
                    s.Reply(220);
                    s.StartTls();
                    s.WriteLine("EHLO " + Environment.MachineName);
                    s.Reply(250);
                }
                if (!string.IsNullOrEmpty(User))
                {
                    CheckAuth((int)AuthMechanism);
                    s.WriteLine("AUTH LOGIN");
                    s.Reply(334);
                    s.WriteLine(B64(User));
                    s.Reply(334);
                    s.WriteLine(B64(Password));
                    s.Reply(235);
                }
            }
        }
    }

    public class Pop : MailClientBase
    {
        private int? port;
        public string MailServer { get; set; }
        public int MailPort { get { return port ?? (SSLStartMode == PopSSLStartModes.sslImplicit ? 995 : 110); } set { port = value; } }
        public PopAuthMechanisms AuthMechanism { get; set; } = PopAuthMechanisms.amUserPassword;
        public PopSSLStartModes SSLStartMode { get; set; } = PopSSLStartModes.sslAutomatic;

        private static void Ok(TextSession s)
        {
            string line = s.ReadLine();
            if (!line.StartsWith("+OK")) throw new IPWorksException(118, line);
        }

        public void Connect()
        {
            Dispose();
            var s = session = new TextSession(MailServer, MailPort, SSLStartMode == PopSSLStartModes.sslImplicit, Timeout);
            {
                Ok(s);
                // Only sslExplicit sends STLS, so sslAutomatic starts no TLS at all. The library
                // treats automatic as explicit on the standard plain port and as implicit on any
                // other port.
                if (SSLStartMode == PopSSLStartModes.sslExplicit)
                {
                    s.WriteLine("STLS");
                    Ok(s);
                    s.StartTls();
                }
                if (!string.IsNullOrEmpty(User))
                {
                    CheckAuth((int)AuthMechanism);
                    s.WriteLine("USER " + User);
                    Ok(s);
                    s.WriteLine("PASS " + Password);
                    Ok(s);
                }
            }
        }
    }

    public class Imap : MailClientBase
    {
        private int? port;
        public string MailServer { get; set; }
        public int MailPort { get { return port ?? (SSLStartMode == ImapSSLStartModes.sslImplicit ? 993 : 143); } set { port = value; } }
        public ImapAuthMechanisms AuthMechanism { get; set; } = ImapAuthMechanisms.amUserPassword;
        public ImapSSLStartModes SSLStartMode { get; set; } = ImapSSLStartModes.sslAutomatic;

        // sends a tagged command and reads up to its tagged answer, which must be OK
        private static void Command(TextSession s, string tag, string command)
        {
            s.WriteLine(tag + " " + command);
            string line;
            while (!(line = s.ReadLine()).StartsWith(tag + " ")) { }
            if (!line.StartsWith(tag + " OK", StringComparison.OrdinalIgnoreCase)) throw new IPWorksException(118, line);
        }

        public void Connect()
        {
            using (var s = new TextSession(MailServer, MailPort, SSLStartMode == ImapSSLStartModes.sslImplicit, Timeout))
            {
                string greeting = s.ReadLine();
                if (!greeting.StartsWith("* OK", StringComparison.OrdinalIgnoreCase) && !greeting.StartsWith("* PREAUTH", StringComparison.OrdinalIgnoreCase))
                    throw new IPWorksException(118, greeting);
                // Only sslExplicit sends STARTTLS, so sslAutomatic starts no TLS, unlike the
                // library's automatic mode, which is explicit on the standard plain port and
                // implicit elsewhere.
                if (SSLStartMode == ImapSSLStartModes.sslExplicit)
                {
                    Command(s, "a1", "STARTTLS");
                    s.StartTls();
                }
                if (!string.IsNullOrEmpty(User))
                {
                    CheckAuth((int)AuthMechanism);
                    Command(s, "a2", "LOGIN \"" + User.Replace("\"", "\\\"") + "\" \"" + (Password ?? "").Replace("\"", "\\\"") + "\"");
                }
                s.WriteLine("a3 LOGOUT");
            }
        }
    }

    public class Ftp : MailClientBase
    {
        private int? port;
        public string RemoteHost { get; set; }
        public int RemotePort { get { return port ?? (SSLStartMode == FtpSSLStartModes.sslImplicit ? 990 : 21); } set { port = value; } }
        public FtpSSLStartModes SSLStartMode { get; set; } = FtpSSLStartModes.sslNone;

        public void Logon()
        {
            using (var s = new TextSession(RemoteHost, RemotePort, SSLStartMode == FtpSSLStartModes.sslImplicit, Timeout))
            {
                s.Reply(220);
                if (SSLStartMode == FtpSSLStartModes.sslExplicit || SSLStartMode == FtpSSLStartModes.sslAutomatic)
                {
                    s.WriteLine("AUTH TLS");
                    try { s.Reply(234); s.StartTls(); }
                    catch (IPWorksException) when (SSLStartMode == FtpSSLStartModes.sslAutomatic) { }
                }
                s.WriteLine("USER " + (string.IsNullOrEmpty(User) ? "anonymous" : User));
                if (s.Reply(230, 331).StartsWith("331"))
                {
                    s.WriteLine("PASS " + (Password ?? string.Empty));
                    s.Reply(230, 202);
                }
                s.WriteLine("QUIT");
            }
        }
    }
}
