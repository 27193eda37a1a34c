using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Owin.Hosting;
using Owin;
using Xunit;

namespace Backend.Tests
{
    // The host's part for RalneZo's Web API handlers: an OWIN self-host on 127.0.0.1 with the
    // IP allow-list and the static-site handler registered as message handlers.
    public class WebHandlersTests
    {
        // What a site host supplies: its files and its health-check path.
        class SiteHandler : RalneZo.SimpleWebFileHandler
        {
            /// <summary>
            /// Serves only "/index.html" and sets bNoMatch for any other suffix. The "/missing.js"
            /// request therefore expects 404, while "/Index.html" is expected to succeed.
            /// </summary>
            protected override Stream GetStream(string suffix, out bool bNoMatch)
            {
                bNoMatch = suffix != "/index.html";
                return bNoMatch ? null : new MemoryStream(Encoding.UTF8.GetBytes("<html>site</html>"));
            }
            /// <summary>
            /// A fixed UTC modification time, so each response carries the same timestamp.
            /// </summary>
            protected override DateTime GetLastWriteTimeUtc(string suffix) { return new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc); }
            /// <summary>
            /// Five minutes, which the test expects to see as "max-age=300" in the response.
            /// </summary>
            protected override int GetJSCacheMinutes() { return 5; }
            protected override HttpResponseMessage HandleHealthCheck(HttpRequestMessage request, out bool bProcessed)
            {
                // The base response is kept, but bProcessed is true only for "/health", so only
                // that path is treated as the health check.
                var rsp = base.HandleHealthCheck(request, out bProcessed);
                bProcessed = request.RequestUri.AbsolutePath == "/health";
                return rsp;
            }
        }

        // The Web API self-host (WCF) hands the caller's address on as RemoteEndpointMessageProperty,
        // which IPRestrictionHandler reads; under OWIN the host copies it from the OWIN context.
        class OwinRemoteEndpointHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Copies the OWIN caller address into the request property that
                // IPRestrictionHandler reads, using port 0 when OWIN gives none.
                var ctx = request.GetOwinContext();
                if (ctx?.Request.RemoteIpAddress != null)
                    request.Properties["System.ServiceModel.Channels.RemoteEndpointMessageProperty"] =
                        new RemoteEndpointMessageProperty(ctx.Request.RemoteIpAddress, ctx.Request.RemotePort ?? 0);
                // The handler always passes the request on, whether or not it set the property.
                return base.SendAsync(request, cancellationToken);
            }
        }

        /// <summary>
        /// Handlers run in the order they are added, so the address copier must come before the IP
        /// filter.
        /// </summary>
        static IDisposable Start(int port, string[] allowedIPs)
        {
            return WebApp.Start("http://127.0.0.1:" + port + "/", app =>
            {
                var config = new HttpConfiguration();
                config.MessageHandlers.Add(new OwinRemoteEndpointHandler());
                config.MessageHandlers.Add(new IPRestrictionHandler(allowedIPs));
                config.MessageHandlers.Add(new SiteHandler());
                app.UseWebApi(config);
            });
        }

        /// <summary>
        /// Asks the OS for a free loopback port, then releases it so WebApp.Start can bind it.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Plain HTTP/1.0 GET from a chosen local source address; returns the status line and body.
        static string Get(string fromAddress, int port, string path)
        {
            // Binding the local end to the given address makes the server see it as the remote IP.
            using (var client = new TcpClient(new IPEndPoint(IPAddress.Parse(fromAddress), 0)))
            {
                client.Connect(IPAddress.Loopback, port);
                var stream = client.GetStream();
                // HTTP/1.0 makes the server close the connection after replying, which lets
                // ReadToEnd return. The reply's status line still reads HTTP/1.1.
                var req = Encoding.ASCII.GetBytes("GET " + path + " HTTP/1.0\r\nHost: 127.0.0.1:" + port + "\r\n\r\n");
                stream.Write(req, 0, req.Length);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void HealthCheckAndSiteFilesAnswerOnLoopback()
        {
            int port = FreePort();
            using (Start(port, new[] { "10.9.8.*" }))
            {
                Assert.StartsWith("HTTP/1.1 200", Get("127.0.0.1", port, "/health"));
                var page = Get("127.0.0.1", port, "/Index.html");
                Assert.StartsWith("HTTP/1.1 200", page);
                Assert.Contains("<html>site</html>", page);
                Assert.Contains("max-age=300", page);
                // A site path with no match gets 404 and not the health response.
                Assert.StartsWith("HTTP/1.1 404", Get("127.0.0.1", port, "/missing.js"));
            }
        }

        [Fact]
        public void AddressOutsideAllowListIsRefused()
        {
            int port = FreePort();
            // 127.0.0.2 reaches the 127.0.0.1 listener on Linux but is neither the loopback address
            // the handler always admits nor in the allow-list.
            using (Start(port, new[] { "10.9.8.*", "192.168.1.5" }))
            {
                // The refusal is a 403 whose body names the caller's address.
                var refused = Get("127.0.0.2", port, "/health");
                Assert.StartsWith("HTTP/1.1 403", refused);
                Assert.Contains("Access Denied Because Of IP Restriction (Your IP Address: 127.0.0.2)", refused);
            }
            // The same port is reused after the first host is disposed, and the "?" pattern covers
            // 127.0.0.2.
            using (Start(port, new[] { "127.0.0.?" }))
                Assert.StartsWith("HTTP/1.1 200", Get("127.0.0.2", port, "/health"));
        }

        /// <summary>
        /// An empty controller that gives TestClientIP a request to read the caller's address from.
        /// </summary>
        class PlainController : ApiController { }

        // A user's allow-list (TestClientIP) goes by the address the request came from, whatever forwarded-for header it carries.
        [Fact]
        public void UserAllowListGoesByTheCallersAddress()
        {
            // Sets the caller address as the request property and adds an empty X-Forwarded-For.
            // The call must both admit the address and report it back unchanged.
            Func<string, bool> test = from =>
            {
                var req = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/api/x");
                req.Properties["System.ServiceModel.Channels.RemoteEndpointMessageProperty"] = new RemoteEndpointMessageProperty(from, 50000);
                req.Headers.TryAddWithoutValidation("X-Forwarded-For", "");
                return RalneZo.MyWebApiExtension.TestClientIP(new PlainController { Request = req }, "10.9.8.*, 192.168.1.5", true, out string ip) && ip == from;
            };
            Assert.True(test("10.9.8.7"));
            Assert.False(test("127.0.0.2"));
        }

        // The default location is stored as "name,latitude,longitude", whatever the decimal separator of the culture.
        [Fact]
        public void LocationValueKeepsItsCoordinatesUnderACommaDecimalCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, which would clash with the comma that separates
            // the fields.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // A compose-then-parse round trip must give back the exact name and coordinates.
                Assert.True(RalneZo.DefaultValues.ParseLocationValue(RalneZo.DefaultValues.ComposeLocationValue("Berlin", 52.52, 13.405), out string location, out double lat, out double lng));
                Assert.Equal("Berlin", location);
                Assert.Equal(52.52, lat);
                Assert.Equal(13.405, lng);
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }
            /// <summary>
            /// Returns the user name read from the request headers. The test expects a demo user's
            /// request to get 404.
            /// </summary>
            public class WhoAmIController : ApiController
        {
            [DemoUserNoActionFilter]
            public string Get() { return RalneZo.HttpRequestUser.GetHttpRequestUser(Request.Headers); }
        }

        [Fact]
        public void RequestUserComesFromTokenOrBasicAndDemoUsersAreRefused()
        {
            // The in-memory HttpServer needs no port, and the route maps "/api/whoami" to
            // WhoAmIController.
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("api", "api/{controller}");
            using (var client = new HttpClient(new HttpServer(config)))
            {
                Func<string, string, HttpResponseMessage> call = (header, value) =>
                {
                    var req = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/api/whoami");
                    req.Headers.TryAddWithoutValidation(header, value);
                    return client.SendAsync(req).Result;
                };
                DateTime expiry = DateTime.UtcNow.AddHours(1);
                // Builds a "~"-separated token of prefix, user, round-trip expiry, checksum and
                // suffix. The checksum comes from the same prefix, user, expiry and user type, so
                // the demo-user token is well-formed.
                Func<DrasaRex.OmegaUserType, string, string> token = (type, suffix) => "ENG~jdoe~" + expiry.ToString("o") + "~" +
                    DrasaRex.CoreHelper.OmegaCheckSumB("ENG", "jdoe", expiry, type) + "~" + suffix;

                var user = call("OmegaUser", token(DrasaRex.OmegaUserType.USER, "user"));
                Assert.Equal(HttpStatusCode.OK, user.StatusCode);
                // The user name comes back as a JSON string, hence the quotes.
                Assert.Equal("\"jdoe\"", user.Content.ReadAsStringAsync().Result);
                Assert.Equal(HttpStatusCode.NotFound, call("OmegaUser", token(DrasaRex.OmegaUserType.DEMO_USER, "demo")).StatusCode);
                // Basic credentials are Base64 of "name:password", and only the name part is
                // returned.
                var basic = call("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("ann:secret")));
                Assert.Equal("\"ann\"", basic.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
