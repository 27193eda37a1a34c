using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace Backend.Tests
{
    public class SmsGeneratorTests
    {
        // Answers the Twilio Messages resource: 201 for an E.164 number, 400 with code 21211 for any other
        sealed class TwilioListener : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            public readonly BlockingCollection<(string Path, string Auth, string To, string From, string Body)> Requests = new BlockingCollection<(string, string, string, string, string)>();
            public readonly string Url;

            public TwilioListener()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = $"http://127.0.0.1:{port}/";
                listener.Prefixes.Add(Url);
                listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var ctx = listener.GetContext();
                            var form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                            Requests.Add((ctx.Request.Url.AbsolutePath, ctx.Request.Headers["Authorization"], form["To"], form["From"], form["Body"]));
                            bool ok = Regex.IsMatch(form["To"] ?? "", @"^(whatsapp:)?\+[1-9]\d{6,14}$");
                            byte[] body = Encoding.UTF8.GetBytes(ok ? "{\"sid\": \"SM1\", \"status\": \"queued\"}" : "{\"code\": 21211, \"message\": \"The 'To' number is not a valid phone number.\", \"status\": 400}");
                            ctx.Response.StatusCode = ok ? 201 : 400;
                            ctx.Response.OutputStream.Write(body, 0, body.Length);
                            ctx.Response.Close();
                        }
                    }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() => listener.Close();
        }

        [Fact]
        public void SmsWorkOrderIsSentThroughTwilioAndRefusedNumberIsReportedByTheService()
        {
            using (var twilio = new TwilioListener())
            {
                string smsXml = "<?xml version=\"1.0\"?>\n<GSM_CONFIGURATION><TWILIO_SID>AC123</TWILIO_SID><TWILIO_TOKEN>secret</TWILIO_TOKEN>" +
                    $"<TWILIO_PHONE_NUMBER>+15005550006</TWILIO_PHONE_NUMBER><TWILIO_URL>{twilio.Url}</TWILIO_URL></GSM_CONFIGURATION>\n";
                using (var home = new GeneratorHome("AAMSMSGenerator.exe", "SMS_WO", smsXml, "SMS.xml", new Dictionary<string, string> { { "loop_interval", "1" }, { "alias", "TEST" } }))
                {
                    string wo = home.Path2("SMS_WO", "TEST", "sms1.WO");
                    File.WriteAllText(wo, "<?xml version=\"1.0\"?>\n<AAM_WORKORDERS xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><WORKORDERS>" +
                        $"<WO xsi:type=\"SMSWOReq\"><UUID>{Guid.NewGuid()}</UUID><ALERT>DISK_ALERT</ALERT><MESSAGE>Disk full on SRV1</MESSAGE>" +
                        "<PHONE_NUMBERS><string>+14155550123</string><string>12345</string></PHONE_NUMBERS></WO></WORKORDERS></AAM_WORKORDERS>");
                    home.Start(serviceSeconds: 10);

                    Assert.True(twilio.Requests.TryTake(out var sms, 60000), "Twilio not called\n" + home.Output);
                    Assert.Equal("/2010-04-01/Accounts/AC123/Messages.json", sms.Path);
                    Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("AC123:secret")), sms.Auth);
                    Assert.Equal(("+14155550123", "+15005550006", "Disk full on SRV1"), (sms.To, sms.From, sms.Body));

                    string wr = Path.ChangeExtension(wo, ".WR");
                    Assert.True(home.WaitFor(() => !File.Exists(wo) && File.Exists(wr)), home.Output);
                    string response = File.ReadAllText(wr);
                    Assert.Contains("<STATUS>false</STATUS>", response);
                    Assert.Matches(@"<SUCCESS_PHONE_NUMBERS>\s*<string>\+14155550123</string>\s*</SUCCESS_PHONE_NUMBERS>", response);
                    Assert.Matches(@"<FAILED_PHONE_NUMBERS>\s*<string>12345</string>\s*</FAILED_PHONE_NUMBERS>", response);

                    Assert.True(home.WaitForExit(30), home.Output);
                    Assert.Contains("The AAMSMS$TEST service has stopped", home.Output);
                    Assert.Contains("Service is stopped", home.Output);
                    Assert.DoesNotContain("abandoned", home.Output);
                }
            }
        }

        // Stopped while it waits to retry a send, the service keeps the work order queued for its next start
        [Fact]
        public void StopDuringSendRetryKeepsTheWorkOrderQueued()
        {
            string smsXml = "<?xml version=\"1.0\"?>\n<GSM_CONFIGURATION><PORT>/dev/no-such-modem</PORT></GSM_CONFIGURATION>\n";
            using (var home = new GeneratorHome("AAMSMSGenerator.exe", "SMS_WO", smsXml, "SMS.xml", new Dictionary<string, string> { { "loop_interval", "1" }, { "alias", "TEST" }, { "retry_delay", "60" } }))
            {
                string wo = home.Path2("SMS_WO", "TEST", "sms3.WO");
                File.WriteAllText(wo, "<?xml version=\"1.0\"?>\n<AAM_WORKORDERS xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><WORKORDERS>" +
                    $"<WO xsi:type=\"SMSWOReq\"><UUID>{Guid.NewGuid()}</UUID><ALERT>DISK_ALERT</ALERT><MESSAGE>Disk full on SRV1</MESSAGE>" +
                    "<PHONE_NUMBERS><string>+14155550123</string></PHONE_NUMBERS></WO></WORKORDERS></AAM_WORKORDERS>");
                home.Start(serviceSeconds: 10);

                Assert.True(home.WaitForExit(60), home.Output);
                Assert.Contains("No retry because service is shutting down", home.Output);
                Assert.True(File.Exists(wo), home.Output);
                Assert.False(File.Exists(Path.ChangeExtension(wo, ".WR")), home.Output);
            }
        }

        // A GSM modem on the master side of a pty pair: answers the text-mode AT commands, keeps the SMS sent through it, and
        // holds one received SMS until it is deleted
        sealed class PtyModem : IDisposable
        {
            [DllImport("libc")] static extern int posix_openpt(int flags);
            [DllImport("libc")] static extern int grantpt(int fd);
            [DllImport("libc")] static extern int unlockpt(int fd);
            [DllImport("libc")] static extern IntPtr ptsname(int fd);
            [DllImport("libc")] static extern IntPtr read(int fd, byte[] buf, IntPtr count);
            [DllImport("libc")] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
            [DllImport("libc")] static extern int close(int fd);
            [DllImport("libc")] static extern int open(string path, int flags);

            readonly int master, slave;
            public readonly string Device;
            public readonly BlockingCollection<(string To, string Text)> Sent = new BlockingCollection<(string, string)>();
            public readonly List<string> Commands = new List<string>();
            (string Sender, string Text)? inbox;

            public PtyModem(string sender, string text)
            {
                inbox = (sender, text);
                master = posix_openpt(0x102);   // O_RDWR | O_NOCTTY
                grantpt(master);
                unlockpt(master);
                Device = Marshal.PtrToStringAnsi(ptsname(master));
                slave = open(Device, 0x102);    // held open: without a slave the master reads EIO
                Process.Start(new ProcessStartInfo("stty", $"-F {Device} raw -echo") { UseShellExecute = false }).WaitForExit();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Reply(string text) { byte[] b = Encoding.ASCII.GetBytes("\r\n" + text + "\r\n"); write(master, b, (IntPtr)b.Length); }

            void Serve()
            {
                var line = new StringBuilder();
                string smsTo = null;
                byte[] buf = new byte[256];
                for (int n; (n = (int)read(master, buf, (IntPtr)buf.Length)) > 0;)
                {
                    foreach (char c in Encoding.ASCII.GetString(buf, 0, n))
                    {
                        if (smsTo != null)
                        {
                            if (c != (char)26) { line.Append(c); continue; }
                            Sent.Add((smsTo, line.ToString()));
                            smsTo = null;
                            line.Clear();
                            Reply("+CMGS: 7\r\n\r\nOK");
                            continue;
                        }
                        if (c != '\r') { line.Append(c); continue; }
                        string cmd = line.ToString().Trim();
                        line.Clear();
                        lock (Commands) Commands.Add(cmd);
                        Match m = Regex.Match(cmd, @"^AT\+CMGS=""([^""]+)""$");
                        if (m.Success) { smsTo = m.Groups[1].Value; byte[] p = Encoding.ASCII.GetBytes("\r\n> "); write(master, p, (IntPtr)p.Length); }
                        else if (cmd.StartsWith("AT+CMGL=")) Reply((inbox == null ? "" : $"+CMGL: 1,\"REC UNREAD\",\"{inbox.Value.Sender}\",,\"26/01/01,10:00:00+00\"\r\n{inbox.Value.Text}\r\n") + "\r\nOK");
                        else if (cmd == "AT+CMGD=1") { inbox = null; Reply("OK"); }
                        else Reply(cmd == "AT" || cmd == "ATE0" || cmd == "AT+CMGF=1" ? "OK" : "ERROR");
                    }
                }
            }

            public void Dispose() { close(slave); close(master); }
        }

        [Fact]
        public void SmsWorkOrderGoesOutThroughModemAndReceivedSmsBecomesWorkOrder()
        {
            using (var modem = new PtyModem("+15559876543", "ANSW:UID=6f1c2a4e-1111-2222-3333-444455556666"))
            {
                string smsXml = $"<?xml version=\"1.0\"?>\n<GSM_CONFIGURATION><PORT>{modem.Device}</PORT><POLL_INTERVAL>0</POLL_INTERVAL></GSM_CONFIGURATION>\n";
                using (var home = new GeneratorHome("AAMSMSGenerator.exe", "SMS_WO", smsXml, "SMS.xml", new Dictionary<string, string> { { "loop_interval", "1" } }))
                {
                    string wo = home.Path2("SMS_WO", "TEST", "sms2.WO");
                    File.WriteAllText(wo, "<?xml version=\"1.0\"?>\n<AAM_WORKORDERS xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><WORKORDERS>" +
                        $"<WO xsi:type=\"SMSWOReq\"><UUID>{Guid.NewGuid()}</UUID><ALERT>DISK_ALERT</ALERT><MESSAGE>Disk full on SRV1</MESSAGE>" +
                        "<PHONE_NUMBERS><string>+14155550123</string></PHONE_NUMBERS></WO></WORKORDERS></AAM_WORKORDERS>");
                    home.Start();

                    Assert.True(modem.Sent.TryTake(out var sms, 60000), "no SMS through the modem\n" + home.Output);
                    Assert.Equal(("+14155550123", "Disk full on SRV1"), sms);
                    string wr = Path.ChangeExtension(wo, ".WR");
                    Assert.True(home.WaitFor(() => File.Exists(wr)), home.Output);
                    Assert.Contains("<STATUS>true</STATUS>", File.ReadAllText(wr));

                    Func<string[]> wm = () => Directory.GetFiles(home.Path2("SMS_WO", "TEST"), "SMS_MESSAGES_*.WM");
                    Assert.True(home.WaitFor(() => wm().Length > 0), home.Output);
                    string text = File.ReadAllText(wm()[0]);
                    Assert.Contains("<SENDER>+15559876543</SENDER>", text);
                    Assert.Contains("<MESSAGE>ANSW:UID=6f1c2a4e-1111-2222-3333-444455556666</MESSAGE>", text);
                    lock (modem.Commands) Assert.Contains("AT+CMGD=1", modem.Commands);
                }
            }
        }
    }
}
