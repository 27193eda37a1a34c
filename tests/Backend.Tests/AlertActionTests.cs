/*
 * Drives alert actions end to end: each test writes configuration files into a private temporary
 * folder, posts one event through a work order, and reads back the memo each alert left in the
 * SQLite database. Network alerts are checked against local receivers: a UDP socket for traps,
 * HttpListener instances for the REST and OAuth posts, and a private sshd for remote scripts.
 * Environment variables redirect outgoing traffic and event log storage to these receivers. Shared
 * static engine state and process-wide variables are why the class belongs to a named xUnit
 * collection, which keeps it from running in parallel with the collection's other classes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AAM_DAL;
using AAM_DATA.Models;
using AAMCommon;
using AAMMainDll;
using AAMWO;
using JalroRio;
using QuaroVia.Models;
using Xunit;

namespace Backend.Tests
{
    // Alert actions of 084 BrabeNor, fired by 175 AAMMain for the alerts of a posted event.
    [Collection("AAM_COPIA")]
    public class AlertActionTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own empty folder and
        /// so its own database file.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "aamact-" + Guid.NewGuid().ToString("N"));

        public AlertActionTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// Every listener that ReceiveOne opens is recorded here so Dispose can close it, including
        /// one whose request never arrived.
        /// </summary>
        readonly System.Collections.Generic.List<HttpListener> listeners = new System.Collections.Generic.List<HttpListener>();

        public void Dispose()
        {
            listeners.ForEach(l => l.Close());
            // Cleanup errors are swallowed so a file still held open cannot fail an otherwise
            // passing test.
            try { Directory.Delete(dir, true); } catch { }
        }

        // Posts one event with the given alerts through AAMMain's work-order loop and returns the alerts' memos
        System.Collections.Generic.Dictionary<string, EventAlertMemoTable> FireEvent(string rule, params AlertTable[] alerts)
        {
            // The SQL configuration is rewritten on every call and points at aam.db inside the
            // test folder, which OpenDatabase then reads from the same folder.
            File.WriteAllText(Path.Combine(dir, "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" + Path.Combine(dir, "aam.db") + "</SQL_DATABASE></SQL_SERVER_CONFIGURATION>");
            Assert.True(ProgramDll.OpenDatabase(dir));
            // The dynamic loop variable makes the Add overload be chosen by each alert's runtime
            // table type rather than by AlertTable.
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
            // The write must succeed before processing; on failure, err becomes the assertion
            // message.
            Assert.True(wo.WriteWO(Path.Combine(ProgramDll.WODir, "fire.WO"), true, out string err), err);
            // Exactly one work order must be picked up, which confirms the fire.WO file was found
            // and consumed.
            Assert.Equal(1, ProgramDll.ProcessWorkOrders());
            // Single throws if the rule matched more than one console row or the console has more
            // than one instance. ToDictionary throws on duplicate alert names, so the alerts in
            // one call need distinct names.
            using (var ctx = AAM_COPIA.GetDbContext())
                return ctx.eventconsoles.Include("eventinstances.eventalertmemos").Single(e => e.Rule == rule)
                    .eventinstances.Single().eventalertmemos.ToDictionary(m => m.AlertName);
        }

        [Fact]
        public void SnmpTrapAlertSendsV2cTrapWithEventVarbinds()
        {
            // Binding to port 0 lets the system pick a free loopback port, which is then passed on
            // through SNMP_TRAP_PORT.
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // With this timeout, Receive throws after 10 seconds instead of blocking the test
                // run when no trap arrives.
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
                // The outer length is in BER form. If the high bit is set, the low bits count the
                // extra length bytes. For example, 0x81 puts the body at index 3, while a short
                // form such as 0x45 puts it at index 2.
                int body = (packet[1] & 0x80) != 0 ? 2 + (packet[1] & 0x7F) : 2;
                Assert.Equal(new byte[] { 0x02, 0x01, 0x01, 0x04, 0x03, (byte)'n', (byte)'o', (byte)'c', 0xA7 },
                    packet.Skip(body).Take(9).ToArray());
                Assert.Contains("disk full", text);
                Assert.Contains("SRV1", text);
                Assert.Contains("DISK", text);
                Assert.Contains("Tests", text);     // the event's vendor as the trap's product
                // enterprise OID 1.3.6.1.4.1.9999 (9999 = 0xCE 0x0F in base 128) as the value of snmpTrapEnterprise.0
                Assert.Contains(Encoding.GetEncoding(28591).GetString(new byte[] { 0x06, 0x07, 0x2B, 6, 1, 4, 1, 0xCE, 0x0F }),
                    Encoding.GetEncoding(28591).GetString(packet));

                // an engine started 30 days ago sends 30 days of uptime in hundredths as the trap's sysUpTime.0
                Assert.True(new BrabeNor.SnmpTrap { Version = DrareVel.SnmpVersion.SNMPv2c, ManagerIPAddress = "127.0.0.1", EngineStartTime = DateTime.Now.AddDays(-30) }
                    .FireAlert(null, null, null, null));
                packet = listener.Receive(ref from);
                // Latin-1 maps each byte to exactly one character, so a byte pattern can be
                // located with IndexOf. The pattern ends with the value's tag, so the byte at `at`
                // is the value's length and the value follows.
                string sysUpTime = Encoding.GetEncoding(28591).GetString(new byte[] { 0x06, 0x08, 0x2B, 6, 1, 2, 1, 1, 3, 0, 0x43 });
                int at = Encoding.GetEncoding(28591).GetString(packet).IndexOf(sysUpTime) + sysUpTime.Length;
                // The value bytes are folded big-endian. Thirty days is 30 × 86400 × 100 =
                // 259,200,000 hundredths, and the upper bound allows 10,000 hundredths (100
                // seconds) of slack.
                Assert.InRange(packet.Skip(at + 1).Take(packet[at]).Aggregate(0L, (v, b) => v << 8 | b), 259200000L, 259210000L);
            }
        }

        [Fact]
        public void ServiceNowAlertPostsIncidentToConfiguredUrl()
        {
            int port = TestConnectTests.FreePort();
            // The receiver is started before the event fires so it is listening when the alert
            // posts.
            var received = ReceiveOne(port, "{\"result\":{\"sys_id\":\"abc123\",\"number\":\"INC0001\"}}", 201);
            File.WriteAllText(Path.Combine(dir, "SERVICENOW.xml"),
                $"<SERVICENOW_CONFIGURATION><ENABLED>true</ENABLED><URL>http://127.0.0.1:{port}/</URL><ASSIGNMENT_GROUP_ID>grp9</ASSIGNMENT_GROUP_ID>" +
                $"<LOGON_USER>svc</LOGON_USER><PASSWORD>{DrareVel.Utilities.EncryptOrDecryptPassword("svc", "s3cret", true)}</PASSWORD></SERVICENOW_CONFIGURATION>");

            var memos = FireEvent("MEM", new AlertServiceNowTable
            {
                name = "Ticket", alert_type = "SERVICENOW", CallerId = "{default}", AssignmentGroupId = "{default}", Summary = "memory low", Message = "SRV1 memory low",
                Parameters = "[{\"name\":\"urgency\",\"value\":\"2\"}]"
            });
            Assert.True(received.Wait(10000));
            Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Ticket"].AlertFireStatus);
            Assert.Contains("Ticket#INC0001 (abc123)", memos["Ticket"].Memo);
            // %2C is the URL-encoded comma between the two requested fields.
            Assert.Equal("/api/now/table/incident?sysparm_fields=sys_id%2Cnumber", received.Result[0]);
            // Basic authorization is the Base64 of "user:password".
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("svc:s3cret")), received.Result[1]);
            var json = Newtonsoft.Json.Linq.JObject.Parse(received.Result[2]);
            Assert.Equal("memory low", (string)json["short_description"]);
            Assert.Equal("SRV1 memory low", (string)json["description"]);
            Assert.Equal("grp9", (string)json["assignment_group"]);
            // Each name/value pair in Parameters becomes a top-level field of the posted JSON.
            Assert.Equal("2", (string)json["urgency"]);
        }

        [Fact]
        public void OpsGenieAlertPostsAlertToConfiguredUrlAndTeamsFailsWithoutPowerShell()
        {
            int port = TestConnectTests.FreePort();
            var received = ReceiveOne(port, "{\"result\":\"Request will be processed\",\"took\":0.1,\"requestId\":\"req42\"}", 202);
            File.WriteAllText(Path.Combine(dir, "OPSGENIE.xml"),
                $"<OpsGenieClientConfig><ApiBaseUrl>http://127.0.0.1:{port}/</ApiBaseUrl><ApiKey>key1</ApiKey></OpsGenieClientConfig>");
            File.WriteAllText(Path.Combine(dir, "TEAMS.xml"), "<TEAMS_CONFIGURATION><ENABLED>true</ENABLED><TEAM_ID>t1</TEAM_ID><CHANNEL_ID>c1</CHANNEL_ID></TEAMS_CONFIGURATION>");

            // Two alerts in one event are fired independently, so one succeeding and the other
            // failing can both be recorded.
            var memos = FireEvent("SWAP",
                new AlertOpsGenieTable { name = "Page", alert_type = "OPSGENIE", Priority = "P2", Teams = "ops, dba", Recipients = "ann@example.com", Tags = "swap", Parameters = "{\"site\":\"east\"}" },
                new AlertTeamsTable { name = "Chat", alert_type = "TEAMS", MessageText = "swap full" });
            Assert.True(received.Wait(10000));
            Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Page"].AlertFireStatus);
            Assert.Contains("(request req42)", memos["Page"].Memo);
            Assert.Equal("/v2/alerts", received.Result[0]);
            Assert.Equal("GenieKey key1", received.Result[1]);
            var json = Newtonsoft.Json.Linq.JObject.Parse(received.Result[2]);
            Assert.Equal("SWAP broken", (string)json["message"]);
            Assert.Equal("SRV1", (string)json["entity"]);
            Assert.Equal("P2", (string)json["priority"]);
            Assert.Equal("east", (string)json["details"]["site"]);
            // The comma list "ops, dba" is split and trimmed into team responders, followed by the
            // recipients as user responders, in that order.
            Assert.Equal(new[] { "ops/team", "dba/team", "ann@example.com/user" }, json["responders"].Select(m => m["name"] + "/" + m["type"]).ToArray());

            Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["Chat"].AlertFireStatus);   // no PowerShell runspace under Mono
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
            // A nonzero exit code makes the command alert fail even though the process ran.
            Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["Run bad"].AlertFireStatus);
            Assert.Contains("returns with exit code: 3", memos["Run bad"].Memo);
            Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["VBS"].AlertFireStatus);
            Assert.Contains("VBScript player", memos["VBS"].Memo);
        }

        [Fact]
        public void NoLogCommandPastItsTimeoutIsTerminated()
        {
            string file = Path.Combine(dir, "late.txt");
            // The one-second timeout is shorter than the three-second sleep, so the alert must
            // give up before the echo runs.
            var memos = FireEvent("DISK", new AlertCommandTable { name = "Slow", alert_type = "COMMAND", Command = "/bin/sh", Arguments = $"-c \"sleep 3; echo late > {file}\"", Timeout = 1, bNoLog = true });

            Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["Slow"].AlertFireStatus);
            Assert.Contains("is terminated because of timeout", memos["Slow"].Memo);
            // Waiting past the sleep would give a surviving process time to write the file, so its
            // absence shows the process was terminated, not just abandoned.
            System.Threading.Thread.Sleep(4000);
            Assert.False(File.Exists(file));
        }

        // A local HTTP receiver (closed with the test): answers one request with the status and JSON reply and hands back its path, Authorization header and body
        Task<string[]> ReceiveOne(int port, string reply, int status = 200)
        {
            var http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            listeners.Add(http);
            // If the listener is closed before a request arrives, t.Result rethrows, and the
            // returned task faults instead of producing a result.
            return http.GetContextAsync().ContinueWith(t =>
            {
                var ctx = t.Result;
                string body;
                // The request body is read completely before the response is written.
                using (var r = new StreamReader(ctx.Request.InputStream)) body = r.ReadToEnd();
                byte[] b = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(b, 0, b.Length);
                ctx.Response.Close();
                // The result's indices are relied on by callers: 0 is the path and query, 1 the
                // Authorization header, 2 the raw body.
                return new[] { ctx.Request.Url.PathAndQuery, ctx.Request.Headers["Authorization"], body };
            });
        }

        [Fact]
        public void ServiceManagerAlertPostsIncidentWithItsParameters()
        {
            int port = TestConnectTests.FreePort();
            // No status is passed, so the receiver answers 200.
            var received = ReceiveOne(port, "{\"Incident\":{\"IncidentID\":\"IM10042\"}}");
            File.WriteAllText(Path.Combine(dir, "SERVICEMANAGER.xml"), $"<SERVICEMANAGER_CONFIGURATION><URL>http://127.0.0.1:{port}/</URL><LOGON_USER>sm</LOGON_USER>" +
                $"<PASSWORD>{DrareVel.Utilities.EncryptOrDecryptPassword("sm", "pw", true)}</PASSWORD></SERVICEMANAGER_CONFIGURATION>");

            var memos = FireEvent("NET", new AlertServiceManagerTable { name = "Incident", alert_type = "SERVICEMANAGER", Parameters = "{\"Title\":\"link down\",\"Urgency\":\"2\"}" });
            Assert.True(received.Wait(10000));
            Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Incident"].AlertFireStatus);
            Assert.Contains("Incident IM10042", memos["Incident"].Memo);
            // The request path is appended to the configured base URL.
            Assert.Equal("/SM/9/rest/incidents", received.Result[0]);
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("sm:pw")), received.Result[1]);
            // The JSON object in Parameters is posted wrapped in an Incident object.
            var incident = Newtonsoft.Json.Linq.JObject.Parse(received.Result[2])["Incident"];
            Assert.Equal("link down", (string)incident["Title"]);
            Assert.Equal("2", (string)incident["Urgency"]);
        }

        [Fact]
        public void TweetAlertPostsTheEventSummarySignedWithItsCredentials()
        {
            int port = TestConnectTests.FreePort();
            var received = ReceiveOne(port, "{\"id_str\":\"77\",\"text\":\"WEB broken\"}");
            // The API base URL is taken from this variable, so the post reaches the local
            // receiver.
            Environment.SetEnvironmentVariable("TWITTER_API_BASE_URL", $"http://127.0.0.1:{port}");

            var memos = FireEvent("WEB", new AlertTweetTable { name = "Tweet", alert_type = "TWEET", ConsumerKey = "ck1", ConsumerSecret = "cs1", UserAccessToken = "tok1", UserAccessSecret = "ts1" });
            Assert.True(received.Wait(10000));
            Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Tweet"].AlertFireStatus);
            Assert.Equal("/1.1/statuses/update.json", received.Result[0]);
            Assert.Equal("status=WEB%20broken", received.Result[2]);    // no text of its own: the event's summary
            Assert.StartsWith("OAuth ", received.Result[1]);
            Assert.Contains("oauth_consumer_key=\"ck1\"", received.Result[1]);
            Assert.Contains("oauth_token=\"tok1\"", received.Result[1]);
            Assert.Contains("oauth_signature_method=\"HMAC-SHA1\"", received.Result[1]);
        }

        // sshd on 127.0.0.1 in a mount namespace of its own, where a shadow file of its own gives root the password "s3cret" and
        // /run is private: the machine is left as it was. Needs root and openssh-server.
        Process StartSshd(int port)
        {
            string home = Path.Combine(dir, "sshd");
            Directory.CreateDirectory(home);
            // -q suppresses output and -N sets the key passphrase. WaitForExit makes sure the host
            // key exists before sshd reads it.
            Process.Start("ssh-keygen", $"-q -t ed25519 -N \"\" -f {home}/hostkey").WaitForExit();
            const string hash = "$6$aamtests$L5.gMBdqp447aif.vADGn35FlHFiVbwhWh4gwQe7Mme9h4XW5JmOUr7KJ82D2Ju9chc94mu5SgjXv/E16WIqm/";   // crypt("s3cret")
            // Only root's entry is written, in the usual colon-separated shadow format.
            File.WriteAllText(home + "/shadow", "root:" + hash + ":19000:0:99999:7:::\n");
            // Password logins for root are enabled and PAM is turned off, so the bind-mounted
            // shadow file is what the password is checked against.
            File.WriteAllText(home + "/sshd_config", $"ListenAddress 127.0.0.1\nPort {port}\nHostKey {home}/hostkey\nPidFile {home}/sshd.pid\nUsePAM no\nPasswordAuthentication yes\nPermitRootLogin yes\n");
            // unshare -m gives a mount namespace of its own, so the bind mount over /etc/shadow
            // and the tmpfs on /run are invisible outside it. /run/sshd is created because sshd
            // needs it, and exec turns the shell into sshd so killing the process stops the
            // daemon.
            var sshd = Process.Start(new ProcessStartInfo("unshare", $"-m sh -c 'mount --bind {home}/shadow /etc/shadow && mount -t tmpfs tmpfs /run && mkdir /run/sshd && " +
                $"exec /usr/sbin/sshd -D -e -f {home}/sshd_config'") { UseShellExecute = false });
            // Polls for up to 50 × 200 ms = 10 seconds until a TCP connect succeeds.
            for (int i = 0; i < 50; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return sshd; }
                catch (SocketException) { System.Threading.Thread.Sleep(200); }
            }
            // The daemon is killed before throwing so a half-started sshd does not outlive the
            // test.
            sshd.Kill();
            throw new Exception("sshd did not start");
        }

        [Fact]
        public void UnixScriptAlertRunsOverSshOnTheEventsNode()
        {
            int port = TestConnectTests.FreePort();
            using (var sshd = StartSshd(port))
            {
                try
                {
                    // the node's address and logon come from its CMDB-X record, which shares the alert manager's database
                    Assert.True(PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraAtlas_COPIA.GetSqliteJson(Path.Combine(dir, "aam.db")), null));
                    Assert.True(PelvatraAtlas_COPIA.CheckDatabase());
                    // The record's name SRV1 matches the Machine of the event that FireEvent
                    // posts; its port and logon point at the private sshd.
                    PelvatraAtlas_COPIA.Add(new UnixServerTable { uuid = Guid.NewGuid(), name = "SRV1", entity_type = "unix", alternative_ipaddress = "127.0.0.1", CommOption = 1,
                        Port = port, Logon = "root", Password = DrareVel.Utilities.EncryptOrDecryptPassword("root", "s3cret", true) });
                    string file = Path.Combine(dir, "ran.txt");

                    var memos = FireEvent("LOAD", new AlertUnixActionTable { name = "Script", alert_type = "UNIX", Script = $"echo ran > {file}; echo out", Timeout = 20 },
                        new AlertUnixActionTable { name = "Fails", alert_type = "UNIX", Script = "echo err >&2; exit 3", Timeout = 20 });
                    Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Script"].AlertFireStatus);
                    Assert.Contains("exit code: 0", memos["Script"].Memo);
                    Assert.Contains("out", memos["Script"].Memo);
                    // The script ran on this machine over loopback, so its side effect is visible
                    // as a local file.
                    Assert.Equal("ran\n", File.ReadAllText(file));
                    Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["Fails"].AlertFireStatus);
                    Assert.Contains("exit code: 3", memos["Fails"].Memo);
                    Assert.Contains("err", memos["Fails"].Memo);
                    // each alert logs off its SSH session
                    Assert.DoesNotContain(System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(),
                        c => c.RemoteEndPoint.Port == port && c.State == System.Net.NetworkInformation.TcpState.Established);
                }
                finally { sshd.Kill(); }
            }
        }

        // Mono keeps event log entries in files with MONO_EVENTLOG_TYPE=local:<dir>; shutdown.exe and service control are Windows only
        [Fact]
        public void EventLogAlertWritesEntryAndRebootAndServiceAlertsEndInTheirHostsErrors()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(dir, "evlog"));
            try
            {
                var memos = FireEvent("SVC",
                    new AlertEventLogTable { name = "Log", alert_type = "EVENTLOG", Source = "AAMTests", LogType = "Application", EventId = 501, Severity = (int)AAM_Alert_Severity.WARNING, Detail = "queue stuck" },
                    new AlertRebootTable { name = "Reboot", alert_type = "REBOOT", Message = "bye", bRebootAfterShutdown = true, Timeout = 60 },
                    new AlertServiceTable { name = "Service", alert_type = "SERVICE", ServiceName = "Spooler", Operation = (int)AAM_Alert_Service_Operation.Restart });
                Assert.Equal((int)AAM_Console_Alert_Status.SUCCESS, memos["Log"].AlertFireStatus);
                // Exactly one entry file must exist under the Application log folder.
                string entry = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(dir, "evlog", "Application"))));
                Assert.Contains("InstanceID: 501", entry);
                // The alert's WARNING severity must map to the Warning entry type.
                Assert.Contains("EntryType: " + (int)EventLogEntryType.Warning, entry);
                Assert.Contains("queue stuck", entry);
                // The memo records the command line built from the alert: /r from
                // bRebootAfterShutdown, /t from Timeout, /m from the event's machine, /c from
                // Message.
                Assert.Contains("Shutdown: /r /t 60 /m \"\\\\SRV1\" /c \"bye\"", memos["Reboot"].Memo);
                Assert.Contains("Failed to start SHUTDOWN.exe", memos["Reboot"].Memo);
                Assert.Equal((int)AAM_Console_Alert_Status.FAILURE, memos["Service"].AlertFireStatus);
                Assert.Contains("not implemented", memos["Service"].Memo);
            }
            finally { Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null); }
        }
    }
}
