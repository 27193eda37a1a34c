/*
 * Tests network discovery and the SNMP helpers against real local endpoints. LocalSnmpAgent runs
 * an snmpd process on a loopback address and a free UDP port. DiscoveryTests shares one such agent
 * through the class fixture, and some tests start further agents with extra configuration lines
 * that supply CDP or LLDP neighbour rows. Scans and queries run through Helper and
 * ScanNetworkHelper, with credentials aimed at the agent's port. A small HttpListener serves fixed
 * answers on the dashboard API paths for the Meraki scan. Tests that change process-wide statics
 * or environment variables reset them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ATMWebApiData;
using DalbeVel;
using DrareVel;
using NorviRa;
using OmegaSnmpHelper;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // A Debian snmpd on a free UDP port of 127.0.0.1 (community "public", sysName "discovery-test", lo at 10 Gbit/s)
    public sealed class LocalSnmpAgent : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can kill the agent.
        /// </summary>
        readonly Process process;
        readonly string dir = Path.Combine(Path.GetTempPath(), "snmpd-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The UDP port the agent listens on; the tests' credentials and scan parameters use it.
        /// </summary>
        public int Port { get; }

        public LocalSnmpAgent() : this("127.0.0.1", 0, "sysName discovery-test\ninterface lo 24 10000000000\n") { }

        // An agent on another loopback address and a given port (0: a free one), with more snmpd.conf lines
        internal LocalSnmpAgent(string address, int port, string conf)
        {
            Directory.CreateDirectory(dir);
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Parse(address), port)))
                Port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            // Gives read access to community public from 127.0.0.1. Requests with any other
            // community get no answer, which the wrong-community test relies on.
            File.WriteAllText(Path.Combine(dir, "snmpd.conf"), "rocommunity public 127.0.0.1\n" + conf);
            // -f keeps snmpd in the foreground so Process tracks it, and -C skips the default
            // config files so only this snmpd.conf applies. The log and pid files stay inside dir.
            var info = new ProcessStartInfo("/usr/sbin/snmpd",
                $"-f -Lf {dir}/log -C -c {dir}/snmpd.conf -p {dir}/pid udp:{address}:{Port}")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["MIBS"] = "";
            process = Process.Start(info);
            process.BeginOutputReadLine();
            // Reading both redirected streams asynchronously keeps the pipes drained.
            process.BeginErrorReadLine();
            // A fixed one-second wait gives snmpd time to bind before any query.
            System.Threading.Thread.Sleep(1000);
        }

        public void Dispose()
        {
            // Kills the process, then waits up to 5 seconds. Any error, such as a process that has
            // already exited, is ignored, as is a failed directory delete.
            try { process.Kill(); process.WaitForExit(5000); } catch { }
            try { Directory.Delete(dir, true); } catch { }
        }
    }

    // Network discovery (196 DalbeVel) and the SNMP helper of the topology manager (197 OmegaSnmpHelper, 236 ATMDll)
    public class DiscoveryTests : IClassFixture<LocalSnmpAgent>
    {
        /// <summary>
        /// One agent serves every test of the class; xUnit creates and disposes it through
        /// IClassFixture.
        /// </summary>
        readonly LocalSnmpAgent agent;
        public DiscoveryTests(LocalSnmpAgent agent) { this.agent = agent; }

        /// <summary>
        /// SNMP version 2 on the agent's port. Passing another community makes a request the agent
        /// leaves unanswered.
        /// </summary>
        OmegaCredentialSnmp Credential(string community = "public") =>
            new OmegaCredentialSnmp { version = 2, Community = community, Port = agent.Port };

        [Fact]
        public void SnmpBrowseReturnsSysNameOfLocalAgent()
        {
            var rows = Helper.BrowseOids("127.0.0.1", null, Credential(), 2, "1.3.6.1.2.1.1", 10);

            // This OID holds the sysName set in snmpd.conf, and every returned row must lie under
            // the requested subtree.
            Assert.Contains(rows, r => r.Oid == "1.3.6.1.2.1.1.5.0" && r.Value == "discovery-test");
            Assert.All(rows, r => Assert.StartsWith("1.3.6.1.2.1.1.", r.Oid));
        }

        [Fact]
        public void SnmpPortTestFindsLoopbackInterfaceAndReportsUnknownPort()
        {
            var result = new OmegaOneMachineResWO();
            // neighbors starts null and is passed by ref, so the helper may fill or replace it.
            List<ATMWebApiData.FoundNeighbor> neighbors = null;

            Assert.True(Helper.TestSnmp("127.0.0.1", "lo", null, Credential(), 2, 1, ref neighbors, "test", ref result, out bool bTimeout, out string err, out long rtt), err);
            Assert.Contains(result.trace_lines, l => l.message.StartsWith("Successfully connected and queried sysObjectId: 1.3.6.1.4.1.8072"));

            // A switch that answers but lacks the named port fails with a plain error rather than
            // a timeout, and the test asserts the exact message.
            Assert.False(Helper.TestSnmp("127.0.0.1", "nosuchport", null, Credential(), 2, 1, ref neighbors, "test", ref result, out bTimeout, out err, out rtt));
            Assert.False(bTimeout);
            Assert.Equal("Port 'nosuchport' of managed switch 127.0.0.1 is not found", err);
        }

        [Fact]
        public void SnmpTestWithWrongCommunityReportsTimeout()
        {
            var result = new OmegaOneMachineResWO();
            var ports = new List<DevicePort>();
            List<ATMWebApiData.FoundNeighbor> neighbors = null;

            // With community wrong, the agent stays silent, so the failure comes back as a timeout
            // with err Timeout.
            Assert.False(Helper.TestSnmpPorts("127.0.0.1", null, Credential("wrong"), 1, 0, ref ports, ref neighbors, "test", ref result, out bool bTimeout, out string err, out long rtt));
            Assert.True(bTimeout);
            Assert.Equal("Timeout", err);
        }

        [Fact]
        public void PingScanOfLoopbackSegmentListsLiveAddress()
        {
            // This static picks the ping implementation for the whole process, so its old value is
            // saved and put back in finally.
            bool old = CommonGlobalVariables.g_UseOldPingImpl;
            CommonGlobalVariables.g_UseOldPingImpl = true;
            try
            {
                var items = ScanNetworkHelper.DoScanPingHelper(new OmegaCMDBXIPScanParams
                {
                    ipranges = new List<ScanNetworkSegment> { new ScanNetworkSegment { start_ip_address = "127.0.0.1", end_ip_address = "127.0.0.2", network_mask = "255.255.255.252" } },
                    timeout = 1,
                    retry = 0,
                }, Guid.Empty);

                Assert.Contains(items, i => i.name == "127.0.0.1" && i.type == "ip");
                Assert.DoesNotContain(items, i => i.name == "127.0.0.3");
            }
            finally { CommonGlobalVariables.g_UseOldPingImpl = old; }
        }

        // SNMP v2c "public" scan of the loopback segment 127.0.0.1..lastAddress on the agent's port
        static OmegaCMDBXSnmpScanParams ScanParams(int port, string lastAddress, bool includeLinks) => new OmegaCMDBXSnmpScanParams
        {
            port = port,
            timeout = 2,
            retry = 0,
            include_links = includeLinks,
            credentials = new List<ScanCredential> { new ScanCredential { snmpver = 2, community = "public" } },
            segments = new List<ScanNetworkSegment> { new ScanNetworkSegment { start_ip_address = "127.0.0.1", end_ip_address = lastAddress, network_mask = "255.255.255.0" } },
        };

        [Fact]
        public void SnmpScanFindsAgentAndReadsItsName()
        {
            var items = ScanNetworkHelper.DoScanSnmpHelper(ScanParams(agent.Port, "127.0.0.1", false), Guid.Empty, out SnmpNetworkScanResults scan);

            Assert.Contains(items, i => i.name == "127.0.0.1" && i.displayName == "discovery-test" && i.sysobjectid.StartsWith("1.3.6.1.4.1.8072"));
            // lo set to 10 Gbit/s reports the Gauge32 maximum
            Assert.Contains(scan.IP2Ports["127.0.0.1"], p => (p.ifname == "lo" || p.ifdesc == "lo") && p.line_speed == int.MaxValue);
        }

        [Fact]
        public void SnmpScanWithLinksNamesCdpLinkBySysNamesAndPorts()
        {
            // a Cisco switch-a whose CDP cache lists switch-b (127.0.0.2) seen on its interface 1, and switch-b itself
            using (var a = new LocalSnmpAgent("127.0.0.1", 0, "sysName switch-a\nsysObjectID .1.3.6.1.4.1.9.1.1\n" +
                "override .1.3.6.1.4.1.9.9.23.1.2.1.1.1.1.5 integer 1\n" +
                "override .1.3.6.1.4.1.9.9.23.1.2.1.1.3.1.5 integer 1\n" +
                "override .1.3.6.1.4.1.9.9.23.1.2.1.1.4.1.5 octet_str 0x7f000002\n" +
                "override .1.3.6.1.4.1.9.9.23.1.2.1.1.6.1.5 octet_str switch-b\n" +
                "override .1.3.6.1.4.1.9.9.23.1.2.1.1.7.1.5 octet_str lo\n"))
            using (var b = new LocalSnmpAgent("127.0.0.2", a.Port, "sysName switch-b\n"))
            {
                ScanNetworkHelper.DoScanSnmpHelper(ScanParams(a.Port, "127.0.0.2", true), Guid.Empty, out SnmpNetworkScanResults scan);

                // The expected name comes from switch-a's own interface 1 as the scan read it, so
                // the test does not hard-code the name format.
                string localPort = scan.IP2Ports["127.0.0.1"].Single(p => p.ifindex == "1").GetPortName();
                var link = Assert.Single(scan.dictConnctions);
                // Exactly one link is found, keyed by the two sysNames in order.
                Assert.Equal("LINK_switch-a_switch-b", link.Key);
                Assert.Equal(localPort, link.Value.port_1);
            }
        }

        [Fact]
        public void LldpNeighborWithMacChassisIdGivesFormattedMacAddress()
        {
            // LLDP remote table row 0.1.1: chassis id subtype 4 (macAddress), chassis id 00:1A:2B:3C:4D:5E, sysName switch-b
            using (var a = new LocalSnmpAgent("127.0.0.1", 0, "override .1.0.8802.1.1.2.1.4.1.1.4.0.1.1 integer 4\n" +
                "override .1.0.8802.1.1.2.1.4.1.1.5.0.1.1 octet_str 0x001a2b3c4d5e\n" +
                "override .1.0.8802.1.1.2.1.4.1.1.9.0.1.1 octet_str switch-b\n"))
            {
                ScanNetworkHelper.DoScanSnmpHelper(ScanParams(a.Port, "127.0.0.1", true), Guid.Empty, out SnmpNetworkScanResults scan);

                // The six chassis-id bytes become upper-case hex pairs joined by dashes.
                Assert.Equal("00-1A-2B-3C-4D-5E", Assert.Single(scan.IP2Neighbors["127.0.0.1"]).mac_address);
            }
        }

        [Fact]
        public void DeviceInterfacesOfAgentGiveOneSegmentPerNonLoopbackAddress()
        {
            var segments = new List<ScanNetworkSegment>();

            // This helper takes its SNMP port from a process-wide static rather than the
            // credential; finally sets it back to 161 whatever the outcome.
            ATMDll.GlobalVariables.g_iSnmpPort = agent.Port;
            try { Assert.True(Helper.QueryDeviceInterfaces("127.0.0.1", new ScanCredential { snmpver = 2, community = "public" }, 2, 0, ref segments)); }
            finally { ATMDll.GlobalVariables.g_iSnmpPort = 161; }

            // The agent runs on this host, so its interface table holds the host's own IPv4
            // addresses; loopback addresses are left out of the expected list.
            var expected = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address))
                .Select(a => new { a.Address, Mask = a.IPv4Mask }).ToList();
            Assert.Equal(expected.Count, segments.Count);
            foreach (var a in expected)
            {
                byte[] ip = a.Address.GetAddressBytes(), mask = a.Mask.GetAddressBytes();
                string start = new IPAddress(ip.Select((b, i) => (byte)(b & mask[i])).ToArray()).ToString();
                string end = new IPAddress(ip.Select((b, i) => (byte)(b | ~mask[i])).ToArray()).ToString();
                Assert.Contains(segments, s => s.start_ip_address == start && s.end_ip_address == end && s.network_mask == a.Mask.ToString());
            }
        }

        [Fact]
        public void PingBlastCountsReplyOfLoopback()
        {
            // TotalRunning starts at 1 for the one ping in flight; HandleOnePing counts the reply
            // and lowers it to 0.
            var info = new PingBlastInfo { ip = "127.0.0.1", timeout = 1, TotalRunning = 1 };

            PingBlastInfo.HandleOnePing(info);

            Assert.Equal(1, info.Success);
            Assert.Equal(0, info.Loss);
            Assert.Equal(0, info.TotalRunning);
        }
        // A local HTTP listener that answers the Meraki dashboard API paths for the key "k1"
        static HttpListener MerakiDashboard(out string baseUrl)
        {
            int port;
            // A TcpListener on port 0 reserves a free port and is stopped at once, so HttpListener
            // can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = $"http://127.0.0.1:{port}/api/v1";
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            // Only these exact paths answer. Device Q2 has no lanIp, and client c2 names serial
            // Q9, which matches no listed device.
            var answers = new Dictionary<string, string>
            {
                ["/api/v1/organizations"] = "[{\"id\":\"o1\",\"name\":\"Lab\"}]",
                ["/api/v1/organizations/o1/devices"] = "[{\"name\":\"sw1\",\"serial\":\"Q1\",\"model\":\"MS120\",\"networkId\":\"N1\",\"lanIp\":\"10.0.0.5\"},{\"name\":\"ap-nolan\",\"serial\":\"Q2\",\"networkId\":\"N1\"}]",
                ["/api/v1/organizations/o1/devices/statuses"] = "[{\"serial\":\"Q1\",\"status\":\"online\"}]",
                ["/api/v1/networks/N1/clients"] = "[{\"id\":\"c1\",\"ip\":\"10.0.0.20\",\"mac\":\"aa:bb:cc:00:00:01\",\"description\":\"printer\",\"recentDeviceSerial\":\"Q1\"},{\"id\":\"c2\",\"ip\":\"10.0.0.21\",\"mac\":\"aa:bb:cc:00:00:02\",\"mdnsName\":\"other\",\"recentDeviceSerial\":\"Q9\"}]",
            };
            new System.Threading.Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContext throws once the listener is closed, which ends the loop; the
                    // thread is a background thread, so it cannot keep the process alive.
                    try { ctx = listener.GetContext(); } catch { return; }
                    // A request gets 200 only with key k1 and a known path; anything else gets 401
                    // with an error body.
                    bool ok = ctx.Request.Headers["X-Cisco-Meraki-API-Key"] == "k1" && answers.ContainsKey(ctx.Request.Url.AbsolutePath);
                    ctx.Response.StatusCode = ok ? 200 : 401;
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(ok ? answers[ctx.Request.Url.AbsolutePath] : "{\"errors\":[\"Invalid API key\"]}");
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void MerakiScanListsDevicesWithLanAddressAndTheirClients()
        {
            var listener = MerakiDashboard(out string baseUrl);
            // Points the scan at the local listener; finally clears the variable again.
            Environment.SetEnvironmentVariable("MERAKI_API_BASE_URL", baseUrl);
            try
            {
                var items = ScanNetworkHelper.DoScanMrkHelper("k1", Guid.Empty, "test", out Dictionary<string, List<DalbeVel.FoundNeighbor>> neighbors);

                // Only sw1 is listed, because the device without a LAN address is dropped. The
                // item is named by its LAN address, 10.0.0.5.
                var device = Assert.Single(items);
                Assert.Equal("10.0.0.5", device.name);
                Assert.Equal("sw1", device.displayName);
                Assert.Equal("MS120", device.model);
                // c1's recent device serial Q1 ties it to sw1, and its description becomes
                // sysname. c2 names Q9, so it is not among sw1's clients.
                var client = Assert.Single(neighbors["10.0.0.5"]);
                Assert.Equal("10.0.0.20", client.ip_address);
                Assert.Equal("printer", client.sysname);

                // With key wrong, every request gets 401, which the scan raises as a WebException.
                Assert.ThrowsAny<WebException>(() => ScanNetworkHelper.DoScanMrkHelper("wrong", Guid.Empty, "test", out neighbors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MERAKI_API_BASE_URL", null);
                listener.Close();
            }
        }
    }
}
