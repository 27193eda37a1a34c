/*
 * Checks that the PowerShell script lookup finds eight named scripts as embedded, non-blank
 * resources and that it throws a user exception naming any unknown script. It also checks that the
 * Microsoft 365 mail helper's send and read calls go to the Azure sign-in host through the HTTPS
 * proxy named in the environment. A local TCP listener stands in for that proxy: it records the
 * first line of each request and closes the connection without a reply, so both calls fail with an
 * HttpRequestException at their base. The proxy variable is restored and the listener stopped
 * before the recorded lines are checked.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Backend.Tests
{
    // Microsoft 365 mail (122 MSGraphEmail) and the PowerShell scripts that 143 BelvaNix runs for Microsoft 365 and Teams.
    public class Microsoft365MailTests
    {
        [Fact]
        public void BelvaNixShipsTheEightPowerShellScriptsItLoads()
        {
            string[] scripts = { "ConnectAzureAD.ps", "ConnectMicrosoftTeam.ps", "GetTeamChannel.ps", "PostTeamsMessage.ps",
                "ConnectExchange.ps", "DisconnectExchange.ps", "ConnectSPO.ps", "DisconnectSPO.ps" };
            foreach (string name in scripts)
            {
                string script = BelvaNix.PSExtensions.GetPSResource(name, out bool embedded);
                // embedded reports whether the text came from an embedded resource, and it must be
                // true for all eight.
                Assert.True(embedded, name);
                Assert.False(string.IsNullOrWhiteSpace(script), name);
            }
            string post = BelvaNix.PSExtensions.GetPSResource("PostTeamsMessage.ps");   // reads what PostTeamsMessage sets
            foreach (string variable in new[] { "$OmegaHome", "$flowUrl", "$scope", "$payload", "$applicationID", "$tenantID", "$thumbprint" })
                Assert.Contains(variable, post);
            // An unknown name throws a MyUserException whose message names the script.
            var missing = Assert.Throws<DrareVel.MyUserException>(() => BelvaNix.PSExtensions.GetPSResource("NoSuchScript.ps"));
            Assert.Contains("NoSuchScript.ps", missing.Message);
        }

        [Fact]
        public void SendToTwoRecipientsAndReadEndInTheAzureSignInError()
        {
            // Azure is not here: a local listener stands as the HTTPS proxy, records where the sign-in goes, and closes
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var asked = new List<string>();
            // Accepts connections until Stop makes AcceptTcpClient throw, and the empty catch ends
            // the loop. Each client is read once, up to 256 bytes; the text up to the first
            // carriage return, the request line, is kept before the client is disposed.
            Task.Run(() =>
            {
                try
                {
                    while (true)
                        using (TcpClient c = proxy.AcceptTcpClient())
                        {
                            var buffer = new byte[256];
                            int n = c.GetStream().Read(buffer, 0, buffer.Length);
                            // Locked because the test thread reads the list after the calls.
                            lock (asked) asked.Add(Encoding.ASCII.GetString(buffer, 0, n).Split('\r')[0]);
                        }
                }
                catch { }
            });
            string old = Environment.GetEnvironmentVariable("https_proxy");
            // The listener's own port goes into the proxy URL; the old value, possibly null, is
            // put back in finally.
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            try
            {
                var helper = new MSGraphEmail.Helper { clientId = Guid.NewGuid().ToString(), tenantId = "contoso.onmicrosoft.com", clientSecret = "secret", mailbox = "alerts@contoso.com" };
                // Two recipients in one string, separated by ';'.
                Exception send = Assert.ThrowsAny<Exception>(() => helper.SendMessage("ann@example.com;bob@example.com", 3, "Disk full", "C: is full"));
                Exception read = Assert.ThrowsAny<Exception>(() => helper.ReadMessages(new[] { "ACK" }, true));
                foreach (Exception e in new[] { send, read })
                    Assert.IsType<System.Net.Http.HttpRequestException>(e.GetBaseException());
            }
            finally
            {
                Environment.SetEnvironmentVariable("https_proxy", old);
                proxy.Stop();
            }
            lock (asked)
            {
                // Two tunnel requests in total for the two calls, both to the sign-in host on port
                // 443.
                Assert.Equal(2, asked.Count);
                Assert.All(asked, line => Assert.Equal("CONNECT login.microsoftonline.com:443 HTTP/1.1", line));
            }
        }
    }
}
