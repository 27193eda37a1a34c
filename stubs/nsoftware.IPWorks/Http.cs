// Stand-in for the nsoftware IPWorks Http component (library not served here): only the members that 018_AldeZo's
// URL test calls. Get fetches the URL through System.Net.HttpWebRequest (credentials, proxy, redirects, server
// certificate check raised as OnSSLServerAuthentication); an HTTP status >= 400 or a network failure throws
// IPWorksException with the HTTP status (or a socket error number) as Code.
using System;
using System.Net;
using System.Net.Security;

namespace nsoftware.IPWorks
{
    public enum HttpFollowRedirects { frNever = 0, frAlways = 1, frSameScheme = 2 }
    public enum HttpAuthSchemes { authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5 }
    public enum ProxyAuthSchemes { authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5 }
    public enum ProxySSLTypes { psAutomatic = 0, psAlways = 1, psNever = 2, psTunnel = 3 }

    public class IPWorksException : Exception
    {
        public IPWorksException(int code, string message, Exception inner = null) : base(message, inner) { Code = code; }
        public int Code { get; }
    }

    public class HttpSSLServerAuthenticationEventArgs : EventArgs
    {
        // true when the certificate chain and name are valid; a handler may set it
        public bool Accept { get; set; }
        public string CertSubject { get; internal set; }
        public string Status { get; internal set; }
    }

    public class Proxy
    {
        public bool AutoDetect { get; set; }
        public string Server { get; set; }
        public int Port { get; set; } = 80;
        public string User { get; set; }
        public string Password { get; set; }
        public ProxyAuthSchemes AuthScheme { get; set; } = ProxyAuthSchemes.authBasic;
        /// <summary>
        /// Proxy.AuthScheme and SSL are never read; proxy credentials are always a plain
        /// NetworkCredential.
        /// </summary>
        public ProxySSLTypes SSL { get; set; } = ProxySSLTypes.psAutomatic;
    }

    public class Http : IDisposable
    {
        public delegate void OnSSLServerAuthenticationHandler(object sender, HttpSSLServerAuthenticationEventArgs e);
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

        /// <summary>
        /// Never read: no licence is checked.
        /// </summary>
        public string RuntimeLicense { get; set; }
        public HttpFollowRedirects FollowRedirects { get; set; } = HttpFollowRedirects.frNever;
        public int URLPort { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public HttpAuthSchemes AuthScheme { get; set; } = HttpAuthSchemes.authBasic;
        public Proxy Proxy { get; } = new Proxy();
        public int Timeout { get; set; } = 60;
        public int StatusCode { get; private set; }

        public void Get(string url)
        {
            var builder = new UriBuilder(url);
            if (URLPort > 0) builder.Port = URLPort;
            var request = (HttpWebRequest)WebRequest.Create(builder.Uri);
            request.Method = "GET";
            request.Timeout = Timeout * 1000;
            // frSameScheme is handled like frAlways here, whereas IPWorks follows a redirect under
            // frSameScheme only when the scheme stays the same.
            request.AllowAutoRedirect = FollowRedirects != HttpFollowRedirects.frNever;
            if (!string.IsNullOrEmpty(User))
            {
                var cache = new CredentialCache();
                cache.Add(builder.Uri, Scheme(AuthScheme.ToString()), new NetworkCredential(User, Password));
                request.Credentials = cache;
            }
            if (!string.IsNullOrEmpty(Proxy.Server))
            {
                var proxy = new WebProxy(Proxy.Server, Proxy.Port);
                if (!string.IsNullOrEmpty(Proxy.User)) proxy.Credentials = new NetworkCredential(Proxy.User, Proxy.Password);
                request.Proxy = proxy;
            }
            else if (!Proxy.AutoDetect)
                request.Proxy = null;
            request.ServerCertificateValidationCallback = (s, cert, chain, errors) =>
            {
                var e = new HttpSSLServerAuthenticationEventArgs { Accept = errors == SslPolicyErrors.None, CertSubject = cert?.Subject, Status = errors.ToString() };
                OnSSLServerAuthentication?.Invoke(this, e);
                return e.Accept;
            };
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                    StatusCode = (int)response.StatusCode;
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse r)
                {
                    StatusCode = (int)r.StatusCode;
                    string description = r.StatusDescription;
                    r.Dispose();
                    throw new IPWorksException(StatusCode, $"{StatusCode} {description}", ex);
                }
                int code = (ex.InnerException as System.Net.Sockets.SocketException)?.ErrorCode ?? (int)ex.Status;
                throw new IPWorksException(code, ex.Message, ex);
            }
        }

        // the name CredentialCache knows for a scheme ("authBasic" -> "Basic", "authNtlm" -> "NTLM")
        private static string Scheme(string name)
        {
            string s = name.Substring(4);
            return s == "Ntlm" ? "NTLM" : s;
        }

        public void Dispose() { }
    }
}
