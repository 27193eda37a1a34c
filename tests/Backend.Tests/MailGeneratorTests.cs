/*
 * Runs the alert manager's mail generator against a mail server on the loopback address.
 * GeneratorHome builds a throwaway home folder from the output's programs, writes the mail
 * configuration, and replaces the appSettings in the .exe.config. It starts the generator in
 * console or service mode and collects standard output and error together with every file under
 * LOGS. LocalMailServer serves a minimal SMTP or POP3 on a port the system picks, with one thread
 * per connection; tests read the Delivered queue and the Pop3Commands list. WaitFor polls
 * conditions and gives up early once the generator has exited.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    // A generator (AAMMailGenerator.exe / AAMSMSGenerator.exe) started in a home folder of its own: copies of the programs and
    // libraries of out/ (they find their files beside DrareVel.dll), its own .exe.config and configuration file, and the
    // work-order folders for engine TEST.
    sealed class GeneratorHome : IDisposable
    {
        /// <summary>
        /// A Guid in "N" form keeps each instance's home apart from the others.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "aamgen_" + Guid.NewGuid().ToString("N"));
        readonly string exe;
        Process process;
        readonly StringBuilder output = new StringBuilder();

        public GeneratorHome(string exe, string woFolder, string configXml, string configXmlName, Dictionary<string, string> appSettings)
        {
            this.exe = exe;
            // The TEST subfolder matches the engine alias that Start passes on the command line
            // and that the service test puts in appSettings.
            Directory.CreateDirectory(Path.Combine(Dir, woFolder, "TEST"));
            // Only .dll and .exe files are copied; the .exe.config is rebuilt below.
            foreach (string file in Directory.GetFiles(Run.Out).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(Dir, configXmlName), configXml);
            string original = Path.Combine(Run.Out, exe + ".config");
            // If the output has no .exe.config, the rebuilt one starts from an empty configuration
            // element.
            XDocument config = File.Exists(original) ? XDocument.Load(original) : new XDocument(new XElement("configuration"));
            // Any existing appSettings is removed before the test's own is added, so the keys
            // given here are the only ones present.
            config.Root.Element("appSettings")?.Remove();
            config.Root.AddFirst(new XElement("appSettings", appSettings.Select(kv => new XElement("add", new XAttribute("key", kv.Key), new XAttribute("value", kv.Value)))));
            config.Save(Path.Combine(Dir, exe + ".config"));
        }

        public string Path2(params string[] parts) => Path.Combine(new[] { Dir }.Concat(parts).ToArray());

        // As a console (/ACL), or as a Topshelf service run from a terminal (engine alias from the .exe.config), stopped by
        // Ctrl-C after serviceSeconds
        public void Start(int serviceSeconds = 0)
        {
            var psi = serviceSeconds == 0
                ? new ProcessStartInfo("mono", $"\"{Path.Combine(Dir, exe)}\" /ACL /ENGINE_ALIAS:TEST") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Dir }
                : Run.UnderTerminal($"mono '{Path.Combine(Dir, exe)}'", serviceSeconds, Dir);
            // Standard error is redirected in both branches because BeginErrorReadLine requires
            // it.
            psi.RedirectStandardError = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            process = Process.Start(psi);
            // The handlers are attached after Start, yet no line is lost, since reading only
            // begins with BeginOutputReadLine and BeginErrorReadLine.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public string Output
        {
            get
            {
                // Each read rejoins every log file under LOGS, so the text returned grows while
                // the generator runs.
                string log = Directory.Exists(Path2("LOGS")) ? string.Join("\n", Directory.GetFiles(Path2("LOGS"), "*", SearchOption.AllDirectories).Select(File.ReadAllText)) : string.Empty;
                lock (output) return output + log;
            }
        }

        public bool WaitForExit(int seconds) => process.WaitForExit(seconds * 1000);

        /// <summary>
        /// Checks the condition every 250 ms until the deadline, up to 240 times for the default 60
        /// seconds. Once the process has exited, it checks one last time, so anything written just
        /// before exit still counts, and then returns instead of waiting out the time.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int seconds = 60)
        {
            for (DateTime until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(250))
            {
                if (condition()) return true;
                if (process.HasExited) return condition();
            }
            return false;
        }

        public void Dispose()
        {
            // Kills a generator that is still running, then deletes the home; a delete that fails
            // is ignored.
            if (process != null && !process.HasExited) { process.Kill(); process.WaitForExit(); }
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    // A mail server on 127.0.0.1 for one test: SMTP that refuses recipients whose mailbox starts with "bad", and POP3 that
    // serves the given messages and records the commands it gets.
    sealed class LocalMailServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which Port reads from the listener once it
        /// has started.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// A BlockingCollection lets a test wait for a delivery with TryTake and a timeout.
        /// </summary>
        public readonly BlockingCollection<(List<string> Recipients, string Data)> Delivered = new BlockingCollection<(List<string>, string)>();
        public readonly List<string> Pop3Commands = new List<string>();
        readonly List<string> mailbox;
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public LocalMailServer(bool pop3, params string[] messages)
        {
            mailbox = messages.ToList();
            listener.Start();
            // The accept loop runs on a background thread. Stop in Dispose makes AcceptTcpClient
            // throw a SocketException, which ends the loop; an IOException on a client connection
            // only ends that connection.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => { using (client) { try { if (pop3) Pop3(client.GetStream()); else Smtp(client.GetStream()); } catch (IOException) { } } }) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Reads one byte at a time up to LF and drops a trailing CR. At the end of the stream it
        /// returns whatever was read, possibly an empty string.
        /// </summary>
        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            for (int b = s.ReadByte(); b >= 0 && b != '\n'; b = s.ReadByte()) sb.Append((char)b);
            return sb.ToString().TrimEnd('\r');
        }

        /// <summary>
        /// Every reply is ASCII and ends in CRLF.
        /// </summary>
        static void Write(Stream s, string text) { byte[] b = Encoding.ASCII.GetBytes(text + "\r\n"); s.Write(b, 0, b.Length); }

        /// <summary>
        /// Each MAIL FROM starts a fresh recipient list, so a list already handed to Delivered is
        /// never changed afterwards.
        /// </summary>
        void Smtp(Stream s)
        {
            var rcpt = new List<string>();
            Write(s, "220 localhost ESMTP test");
            for (string line = ReadLine(s); ; line = ReadLine(s))
            {
                string cmd = line.ToUpper();
                if (cmd.StartsWith("EHLO") || cmd.StartsWith("HELO")) Write(s, "250 localhost");
                else if (cmd.StartsWith("MAIL FROM:")) { rcpt = new List<string>(); Write(s, "250 OK"); }
                else if (cmd.StartsWith("RCPT TO:"))
                {
                    string address = line.Substring(8).Trim().Trim('<', '>');
                    // Recipients whose address starts with "bad", in any case, get 550 and are not
                    // added to the list.
                    if (address.StartsWith("bad", StringComparison.OrdinalIgnoreCase)) Write(s, "550 5.1.1 <" + address + ">: mailbox unavailable");
                    else { rcpt.Add(address); Write(s, "250 OK"); }
                }
                else if (cmd == "DATA")
                {
                    Write(s, "354 End data with <CR><LF>.<CR><LF>");
                    var data = new StringBuilder();
                    // Data is read up to a line holding a single dot, and a leading doubled dot is
                    // undone, so "..x" is stored as ".x".
                    for (string l = ReadLine(s); l != "."; l = ReadLine(s)) data.AppendLine(l.StartsWith("..") ? l.Substring(1) : l);
                    Delivered.Add((rcpt, data.ToString()));
                    Write(s, "250 OK queued");
                }
                else if (cmd == "QUIT") { Write(s, "221 Bye"); return; }
                else if (cmd == "RSET" || cmd == "NOOP") Write(s, "250 OK");
                else Write(s, "502 Command not implemented");
            }
        }

        /// <summary>
        /// Any USER or PASS is accepted. DELE only replies +OK, so messages are never removed and
        /// the test learns which ones were deleted from Pop3Commands alone.
        /// </summary>
        void Pop3(Stream s)
        {
            Write(s, "+OK POP3 test ready");
            for (string line = ReadLine(s); ; line = ReadLine(s))
            {
                // Every line is recorded under the same lock the test uses when it reads the list.
                lock (Pop3Commands) Pop3Commands.Add(line);
                string[] args = line.Split(' ');
                switch (args[0].ToUpper())
                {
                    case "USER": case "PASS": case "NOOP": Write(s, "+OK"); break;
                    case "STAT": Write(s, $"+OK {mailbox.Count} {mailbox.Sum(m => m.Length)}"); break;
                    // Message numbers are 1-based. With two messages, a bare LIST answers +OK,
                    // then "1 n" and "2 n" with each message's character count, then a lone dot.
                    case "LIST": Write(s, args.Length > 1 ? $"+OK {args[1]} {mailbox[int.Parse(args[1]) - 1].Length}" : "+OK\r\n" + string.Concat(mailbox.Select((m, i) => $"{i + 1} {m.Length}\r\n")) + "."); break;
                    case "UIDL": Write(s, args.Length > 1 ? $"+OK {args[1]} msg{args[1]}" : "+OK\r\n" + string.Concat(mailbox.Select((m, i) => $"{i + 1} msg{i + 1}\r\n")) + "."); break;
                    // Replacing "\n." with "\n.." dot-stuffs lines that start with a dot, and the
                    // final "\r\n." ends the message.
                    case "RETR": Write(s, "+OK\r\n" + mailbox[int.Parse(args[1]) - 1].Replace("\n.", "\n..") + "\r\n."); break;
                    case "DELE": Write(s, "+OK deleted"); break;
                    case "QUIT": Write(s, "+OK Bye"); return;
                    default: Write(s, "-ERR unknown command"); break;
                }
            }
        }

        public void Dispose() => listener.Stop();
    }

    public class MailGeneratorTests
    {
        /// <summary>
        /// The POP3 receive section and POLL_INTERVAL are added only when a POP3 port is given.
        /// </summary>
        static string MailXml(int smtpPort, int? pop3Port = null) =>
            "<?xml version=\"1.0\"?>\n<MAIL_CONFIGURATION>\n" +
            $"  <INTERNET_SEND><HOST>127.0.0.1</HOST><PORT>{smtpPort}</PORT><PROFILE>alerts@example.com</PROFILE><SSL_MODE>none</SSL_MODE><SEND_NAME>Alert Manager</SEND_NAME></INTERNET_SEND>\n" +
            (pop3Port == null ? "" : $"  <INTERNET_RECEIVE><TYPE>POP3</TYPE><HOST>127.0.0.1</HOST><PORT>{pop3Port}</PORT><USER>alerts@example.com</USER><PASSWORD>x</PASSWORD><SSL_MODE>none</SSL_MODE></INTERNET_RECEIVE>\n  <POLL_INTERVAL>0</POLL_INTERVAL>\n") +
            "</MAIL_CONFIGURATION>\n";

        /// <summary>
        /// Builds one MailWOReq work order with a fresh uuid. The recipients, subject and message
        /// are inserted unescaped, so callers pass text without XML special characters.
        /// </summary>
        static string MailWO(string recipients, string subject, string message) =>
            "<?xml version=\"1.0\"?>\n<AAM_WORKORDERS xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n  <WORKORDERS>\n" +
            $"    <WO xsi:type=\"MailWOReq\"><UUID>{Guid.NewGuid()}</UUID><ALERT>DISK_ALERT</ALERT><TYPE>SMTP</TYPE><IMPORTANCE>2</IMPORTANCE>" +
            $"<RECIPIENTS>{recipients}</RECIPIENTS><SUBJECT>{subject}</SUBJECT><MESSAGE>{message}</MESSAGE></WO>\n" +
            "  </WORKORDERS>\n  <VENDOR>Tests</VENDOR>\n</AAM_WORKORDERS>\n";

        /// <summary>
        /// Tests that add keys copy this dictionary first, so the shared static stays unchanged.
        /// </summary>
        static readonly Dictionary<string, string> Fast = new Dictionary<string, string> { { "loop_interval", "1" }, { "send_retry", "0" }, { "retry_delay", "3" } };

        [Fact]
        public void MailWorkOrderIsSentBySmtpWithSubjectBodyAndRecipientsByTheService()
        {
            using (var server = new LocalMailServer(false))
            using (var home = new GeneratorHome("AAMMailGenerator.exe", "MAIL_WO", MailXml(server.Port), "MAIL.xml",
                new Dictionary<string, string>(Fast) { { "alias", "TEST" } }))
            {
                string wo = home.Path2("MAIL_WO", "TEST", "alert1.WO");
                // The work order is written before Start, so the generator's first pass already
                // finds it.
                File.WriteAllText(wo, MailWO("ops@example.com, boss@example.com", "Disk full on SRV1", "Drive C: is 99% full"));
                home.Start(serviceSeconds: 10);

                // Waits up to 60 seconds for one delivery; the home's output is attached to the
                // message on failure.
                Assert.True(server.Delivered.TryTake(out var mail, 60000), "no mail delivered\n" + home.Output);
                // Both recipients arrive, in the order listed, without the spaces around the
                // comma.
                Assert.Equal(new[] { "ops@example.com", "boss@example.com" }, mail.Recipients);
                Assert.Contains("Subject: Disk full on SRV1", mail.Data);
                Assert.Contains("Drive C: is 99% full", mail.Data);
                Assert.Contains("From: \"Alert Manager\" <alerts@example.com>", mail.Data);
                // ChangeExtension turns alert1.WO into alert1.WR beside it. The work order must be
                // gone and its response present.
                Assert.True(home.WaitFor(() => !File.Exists(wo) && File.Exists(Path.ChangeExtension(wo, ".WR"))), home.Output);
                Assert.Contains("<STATUS>true</STATUS>", File.ReadAllText(Path.ChangeExtension(wo, ".WR")));

                // The service was given 10 seconds before Ctrl-C; up to 30 are allowed for it to
                // stop.
                Assert.True(home.WaitForExit(30), home.Output);
                Assert.Contains("The AAMMail$TEST service has stopped", home.Output);
                Assert.Contains("Service is stopped", home.Output);
                Assert.DoesNotContain("abandoned", home.Output);
            }
        }

        [Fact]
        public void RefusedRecipientMovesWorkOrderToFailedToSend()
        {
            using (var server = new LocalMailServer(false))
            using (var home = new GeneratorHome("AAMMailGenerator.exe", "MAIL_WO", MailXml(server.Port), "MAIL.xml", Fast))
            {
                string wo = home.Path2("MAIL_WO", "TEST", "alert2.WO");
                File.WriteAllText(wo, MailWO("bad@example.com", "Service down", "W3SVC stopped"));
                // Console mode, so the engine alias comes from /ENGINE_ALIAS:TEST rather than
                // appSettings.
                home.Start();

                string failed = home.Path2("MAIL_WO", "FAILED_TO_SEND", "alert2.WO");
                // the work order is moved first, its response written after it
                Assert.True(home.WaitFor(() => File.Exists(failed) && File.Exists(Path.ChangeExtension(wo, ".WR"))), home.Output);
                Assert.False(File.Exists(wo));
                Assert.Contains("<STATUS>false</STATUS>", File.ReadAllText(Path.ChangeExtension(wo, ".WR")));
                // The recipient was refused with 550 before any DATA, so nothing reaches
                // Delivered.
                Assert.Empty(server.Delivered);
            }
        }

        [Fact]
        public void ReplyCommandInInboxBecomesEmailMessagesWorkOrderInSharedMode()
        {
            // Only this message carries the ANSW:UID token; the second one carries none and serves
            // as the control.
            string reply = "From: boss@example.com\r\nTo: alerts@example.com\r\nSubject: RE: Disk full on SRV1\r\n\r\nDone (ANSW:UID=6f1c2a4e-1111-2222-3333-444455556666)\r\n";
            string other = "From: news@example.com\r\nTo: alerts@example.com\r\nSubject: Newsletter\r\n\r\nNothing to do with alerts\r\n";
            using (var smtp = new LocalMailServer(false))
            using (var pop3 = new LocalMailServer(true, reply, other))
            using (var home = new GeneratorHome("AAMMailGenerator.exe", "MAIL_WO", MailXml(smtp.Port, pop3.Port), "MAIL.xml",
                new Dictionary<string, string>(Fast) { { "inbox_shared_mode", "1" } }))
            {
                home.Start();

                // The lambda lists the folder anew on every call, so WaitFor sees files as they
                // appear.
                Func<string[]> wm = () => Directory.GetFiles(home.Path2("MAIL_WO", "TEST"), "EMAIL_MESSAGES_*.WM");
                Assert.True(home.WaitFor(() => wm().Length > 0), home.Output);
                string text = File.ReadAllText(wm()[0]);
                Assert.Contains("<SENDER>boss@example.com</SENDER>", text);
                Assert.Contains("ANSW:UID=6f1c2a4e-1111-2222-3333-444455556666", text);
                Assert.DoesNotContain("Newsletter", text);
                lock (pop3.Pop3Commands)
                {
                    // Only the reply, message 1, is deleted from the mailbox; the newsletter,
                    // message 2, is left.
                    Assert.Contains("DELE 1", pop3.Pop3Commands);
                    Assert.DoesNotContain("DELE 2", pop3.Pop3Commands);
                }
            }
        }
    }
}
