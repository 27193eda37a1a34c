using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AAM_DAL;
using AAM_DATA.Models;
using AAMCommon;
using AAMMainDll;
using AAMWO;
using Xunit;

namespace Backend.Tests
{
    // Alert actions of 084 BrabeNor, fired by 175 AAMMain for the alerts of a posted event.
    [Collection("AAM_COPIA")]
    public class AlertActionTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "aamact-" + Guid.NewGuid().ToString("N"));

        public AlertActionTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        // Posts one event with the given alerts through AAMMain's work-order loop and returns the alerts' memos
        System.Collections.Generic.Dictionary<string, EventAlertMemoTable> FireEvent(string rule, params AlertTable[] alerts)
        {
            Assert.True(AAM_COPIA.Initialize(AAM_DBType.SQLite, AAM_COPIA.GetSqliteJson(Path.Combine(dir, "aam.db")), null));
            Assert.True(AAM_COPIA.CheckDatabase());
            foreach (dynamic a in alerts) AAM_COPIA.Add(a);
            ProgramDll.g_HomeDir = dir;
            ProgramDll.g_EngineAlias = "ENG1";
            Directory.CreateDirectory(ProgramDll.WODir);
            var wo = new AAMWorkOrder { Vendor = "Tests" };
            wo.Collection.Add(new FireEventReq
            {
                Uuid = Guid.NewGuid(), Machine = "SRV1", Relator = "Monitor", Rule = rule, Summary = rule + " broken", Message = rule + " detail",
                Alert_Collection = alerts.Select(a => new AAM_Alert_Request { Name = a.name }).ToList()
            });
            Assert.True(wo.WriteWO(Path.Combine(ProgramDll.WODir, "fire.WO"), true, out string err), err);
            Assert.Equal(1, ProgramDll.ProcessWorkOrders());
            using (var ctx = AAM_COPIA.GetDbContext())
                return ctx.eventconsoles.Include("eventinstances.eventalertmemos").Single(e => e.Rule == rule)
                    .eventinstances.Single().eventalertmemos.ToDictionary(m => m.AlertName);
        }

        [Fact]
        public void SnmpTrapAlertSendsV2cTrapWithEventVarbinds()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 10000;
                Environment.SetEnvironmentVariable("SNMP_TRAP_PORT", ((IPEndPoint)listener.Client.LocalEndPoint).Port.ToString());
                var memos = FireEvent("DISK", new AlertSnmpTable
                {
                    name = "Trap NOC", alert_type = "SNMP", SnmpVersion = 2, SnmpManagerIpAddress = "127.0.0.1",
                    Community = "noc", EnterpriseOid = "1.3.6.1.4.1.9999", EnterpriseSpecific = 7, TrapMessage = "disk full"
                });
                Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Trap NOC"].AlertFireStatus);
                Assert.Contains("SENT trap to 127.0.0.1", memos["Trap NOC"].Memo);

                IPEndPoint from = null;
                byte[] packet = listener.Receive(ref from);
                string text = Encoding.UTF8.GetString(packet);
                // SEQUENCE { version 1 (v2c), community "noc", SNMPv2-Trap-PDU (0xA7) ... }
                Assert.Equal(0x30, packet[0]);
                int body = (packet[1] & 0x80) != 0 ? 2 + (packet[1] & 0x7F) : 2;
                Assert.Equal(new byte[] { 0x02, 0x01, 0x01, 0x04, 0x03, (byte)'n', (byte)'o', (byte)'c', 0xA7 },
                    packet.Skip(body).Take(9).ToArray());
                Assert.Contains("disk full", text);
                Assert.Contains("SRV1", text);
                Assert.Contains("DISK", text);
                // enterprise OID 1.3.6.1.4.1.9999 (9999 = 0xCE 0x0F in base 128) as the value of snmpTrapEnterprise.0
                Assert.Contains(Encoding.GetEncoding(28591).GetString(new byte[] { 0x06, 0x07, 0x2B, 6, 1, 4, 1, 0xCE, 0x0F }),
                    Encoding.GetEncoding(28591).GetString(packet));
            }
        }

        [Fact]
        public void ServiceNowAlertPostsIncidentToConfiguredUrl()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            using (var http = new HttpListener())
            {
                http.Prefixes.Add($"http://127.0.0.1:{port}/");
                http.Start();
                string body = null, path = null, auth = null;
                var serve = http.GetContextAsync().ContinueWith(t =>
                {
                    var ctx = t.Result;
                    path = ctx.Request.Url.PathAndQuery;
                    auth = ctx.Request.Headers["Authorization"];
                    using (var r = new StreamReader(ctx.Request.InputStream)) body = r.ReadToEnd();
                    ctx.Response.StatusCode = 201;
                    byte[] b = Encoding.UTF8.GetBytes("{\"result\":{\"sys_id\":\"abc123\",\"number\":\"INC0001\"}}");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(b, 0, b.Length);
                    ctx.Response.Close();
                });
                File.WriteAllText(Path.Combine(dir, "SERVICENOW.xml"),
                    $"<SERVICENOW_CONFIGURATION><ENABLED>true</ENABLED><URL>http://127.0.0.1:{port}/</URL><ASSIGNMENT_GROUP_ID>grp9</ASSIGNMENT_GROUP_ID>" +
                    $"<LOGON_USER>svc</LOGON_USER><PASSWORD>{DrareVel.Utilities.EncryptOrDecryptPassword("svc", "s3cret", true)}</PASSWORD></SERVICENOW_CONFIGURATION>");

                var memos = FireEvent("MEM", new AlertServiceNowTable
                {
                    name = "Ticket", alert_type = "SERVICENOW", CallerId = "{default}", AssignmentGroupId = "{default}", Summary = "memory low", Message = "SRV1 memory low",
                    Parameters = "[{\"name\":\"urgency\",\"value\":\"2\"}]"
                });
                Assert.True(serve.Wait(10000));
                Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Ticket"].AlertFireStatus);
                Assert.Contains("Ticket#INC0001 (abc123)", memos["Ticket"].Memo);
                Assert.Equal("/api/now/table/incident?sysparm_fields=sys_id%2Cnumber", path);
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("svc:s3cret")), auth);
                var json = Newtonsoft.Json.Linq.JObject.Parse(body);
                Assert.Equal("memory low", (string)json["short_description"]);
                Assert.Equal("SRV1 memory low", (string)json["description"]);
                Assert.Equal("grp9", (string)json["assignment_group"]);
                Assert.Equal("2", (string)json["urgency"]);
            }
        }

        [Fact]
        public void OpsGenieAlertPostsAlertToConfiguredUrlAndTeamsFailsWithoutPowerShell()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            using (var http = new HttpListener())
            {
                http.Prefixes.Add($"http://127.0.0.1:{port}/");
                http.Start();
                string body = null, path = null, auth = null;
                var serve = http.GetContextAsync().ContinueWith(t =>
                {
                    var ctx = t.Result;
                    path = ctx.Request.Url.PathAndQuery;
                    auth = ctx.Request.Headers["Authorization"];
                    using (var r = new StreamReader(ctx.Request.InputStream)) body = r.ReadToEnd();
                    ctx.Response.StatusCode = 202;
                    byte[] b = Encoding.UTF8.GetBytes("{\"result\":\"Request will be processed\",\"took\":0.1,\"requestId\":\"req42\"}");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(b, 0, b.Length);
                    ctx.Response.Close();
                });
                File.WriteAllText(Path.Combine(dir, "OPSGENIE.xml"),
                    $"<OpsGenieClientConfig><ApiBaseUrl>http://127.0.0.1:{port}/</ApiBaseUrl><ApiKey>key1</ApiKey></OpsGenieClientConfig>");
                File.WriteAllText(Path.Combine(dir, "TEAMS.xml"), "<TEAMS_CONFIGURATION><ENABLED>true</ENABLED><TEAM_ID>t1</TEAM_ID><CHANNEL_ID>c1</CHANNEL_ID></TEAMS_CONFIGURATION>");

                var memos = FireEvent("SWAP",
                    new AlertOpsGenieTable { name = "Page", alert_type = "OPSGENIE", Priority = "P2", Teams = "ops, dba", Recipients = "ann@example.com", Tags = "swap", Parameters = "{\"site\":\"east\"}" },
                    new AlertTeamsTable { name = "Chat", alert_type = "TEAMS", MessageText = "swap full" });
                Assert.True(serve.Wait(10000));
                Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Page"].AlertFireStatus);
                Assert.Contains("(request req42)", memos["Page"].Memo);
                Assert.Equal("/v2/alerts", path);
                Assert.Equal("GenieKey key1", auth);
                var json = Newtonsoft.Json.Linq.JObject.Parse(body);
                Assert.Equal("SWAP broken", (string)json["message"]);
                Assert.Equal("SRV1", (string)json["entity"]);
                Assert.Equal("P2", (string)json["priority"]);
                Assert.Equal("east", (string)json["details"]["site"]);
                Assert.Equal(new[] { "ops/team", "dba/team", "ann@example.com/user" }, json["responders"].Select(m => m["name"] + "/" + m["type"]).ToArray());

                Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["Chat"].AlertFireStatus);   // no PowerShell runspace under Mono
            }
        }

        [Fact]
        public void CommandAlertReportsExitCodeAndWmiAlertFailsWithoutItsHost()
        {
            var memos = FireEvent("CPU",
                new AlertCommandTable { name = "Run ok", alert_type = "COMMAND", Command = "/bin/sh", Arguments = "-c \"echo hello\"", Timeout = 20 },
                new AlertCommandTable { name = "Run bad", alert_type = "COMMAND", Command = "/bin/sh", Arguments = "-c \"exit 3\"", Timeout = 20 },
                new AlertWMIActionTable { name = "VBS", alert_type = "WMI", Script = "WScript.Echo 1", Timeout = 20 });

            Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Run ok"].AlertFireStatus);
            Assert.Contains("returns with exit code: 0", memos["Run ok"].Memo);
            Assert.Contains("hello", memos["Run ok"].Memo);
            Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["Run bad"].AlertFireStatus);
            Assert.Contains("returns with exit code: 3", memos["Run bad"].Memo);
            Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["VBS"].AlertFireStatus);
            Assert.Contains("VBScript player", memos["VBS"].Memo);
        }
    }
}
