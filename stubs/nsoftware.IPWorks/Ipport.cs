// Stand-in for the nsoftware IPWorks Ipport component (library not served here): only the members that
// 179_DalbeLio calls - a TCP client, optionally over SSL, that raises DataIn per record, Disconnected, and
// SSLServerAuthentication - done by System.Net.Sockets.TcpClient and System.Net.Security.SslStream.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace nsoftware.IPWorks
{
    public class IpportDataInEventArgs : EventArgs
    {
        /// <summary>
        /// DataIn here carries only the received bytes, while the library's event also gives them
        /// as Text and has an EOL flag.
        /// </summary>
        public byte[] TextB { get; internal set; }
    }

    public class IpportDisconnectedEventArgs : EventArgs
    {
        /// <summary>
        /// This is never assigned in this stub, so it reads 0 even when the connection ends on an
        /// error, and only Description carries the message. The library reports a nonzero status
        /// code there and 0 only for a normal close.
        /// </summary>
        public int StatusCode { get; internal set; }
        public string Description { get; internal set; }
    }

    public class IpportSSLServerAuthenticationEventArgs : EventArgs
    {
        // true when the certificate chain and name are valid; a handler may set it
        public bool Accept { get; set; }
        public string CertSubject { get; internal set; }
        public string CertIssuer { get; internal set; }
        public string Status { get; internal set; }
    }

    public partial class Ipport : IDisposable
    {
        private TcpClient client;
        private Stream stream;
        private Thread reader;
        private int disconnected;
        private volatile bool closing;

        /// <summary>
        /// Nothing in this stub reads this value, whereas the library uses the runtime licence to
        /// license the component.
        /// </summary>
        public string RuntimeLicense { get; set; }
        public bool SSLEnabled { get; set; }

        // bytes per DataIn event; 0 delivers whatever arrives
        public int RecordLength { get; set; }

        public event EventHandler<IpportDataInEventArgs> OnDataIn;
        public event EventHandler<IpportDisconnectedEventArgs> OnDisconnected;
        public event EventHandler<IpportSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

        public void Connect(string host, int port)
        {
            client = new TcpClient();
            client.Connect(host, port);
            stream = client.GetStream();
            if (SSLEnabled)
            {
                var ssl = new SslStream(stream, false, ValidateServer);
                ssl.AuthenticateAsClient(host);
                stream = ssl;
            }
            disconnected = 0;
            closing = false;
            reader = new Thread(ReadLoop) { IsBackground = true };
            reader.Start();
        }

        private bool ValidateServer(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            var e = new IpportSSLServerAuthenticationEventArgs
            {
                Accept = errors == SslPolicyErrors.None,
                CertSubject = cert?.Subject,
                CertIssuer = cert?.Issuer,
                Status = errors.ToString()
            };
            OnSSLServerAuthentication?.Invoke(this, e);
            return e.Accept;
        }

        // sends the bytes at once
        public byte[] DataToSendB
        {
            set
            {
                stream.Write(value, 0, value.Length);
                stream.Flush();
            }
        }

        private void ReadLoop()
        {
            var pending = new MemoryStream();
            var buffer = new byte[65536];
            string reason = string.Empty;
            try
            {
                while (!closing)
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n <= 0) break;
                    pending.Write(buffer, 0, n);
                    pending = Deliver(pending.ToArray());
                }
            }
            catch (Exception e)
            {
                if (!closing) reason = e.Message;
            }
            RaiseDisconnected(reason);
        }

        // raise DataIn for each whole record (RecordLength may change in a handler); keep the rest
        private MemoryStream Deliver(byte[] all)
        {
            int off = 0;
            while (off < all.Length && !closing)
            {
                int len = RecordLength > 0 ? RecordLength : all.Length - off;
                if (all.Length - off < len) break;
                byte[] record = new byte[len];
                Array.Copy(all, off, record, 0, len);
                off += len;
                OnDataIn?.Invoke(this, new IpportDataInEventArgs { TextB = record });
            }
            var rest = new MemoryStream();
            rest.Write(all, off, all.Length - off);
            return rest;
        }

        private void RaiseDisconnected(string reason)
        {
            if (Interlocked.Exchange(ref disconnected, 1) == 1) return;
            OnDisconnected?.Invoke(this, new IpportDisconnectedEventArgs { Description = reason });
        }

        public void Disconnect()
        {
            closing = true;
            stream?.Dispose();
            client?.Close();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) Disconnect();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
