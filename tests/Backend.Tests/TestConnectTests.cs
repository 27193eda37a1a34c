/*
 * Exercises TestConnect's single-machine test against records stored in a SQLite CMDB under a
 * per-test temporary folder. The targets are real local endpoints: an HTTP listener, a scripted
 * SMTP conversation, a scripted telnet logon, and ports where nothing listens. The constructor
 * initialises and checks the static PelvatraAtlas_COPIA database, and the named collection keeps
 * tests that share this static state from running in parallel. Run calls the helper on a worker
 * thread, collects the status callbacks, and returns the report text. ShellAgent lets the hardware
 * test run agent scripts in the local shell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AldeZo;
using DrareVel;
using JalroRio;
using PelvatraUnixCommon;
using QuaroVia.Models;
using Xunit;

namespace Backend.Tests
{
    // 018 test connect: a request for machine records of the SQLite CMDB (014/016), run by TestConnect.DoProcessOneTestConnectReq.
    [Collection("PelvatraAtlas_COPIA")]
    public class TestConnectTests : IDisposable
    {
        /// <summary>
        /// Each instance's folder holds its own cmdb.db, so every test starts from an empty
        /// database file.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "tc-" + Guid.NewGuid().ToString("N"));

        public TestConnectTests()
        {
            Directory.CreateDirectory(dir);
            // Initialize and CheckDatabase are asserted so that a database which fails to open or
            // check stops the test here, instead of surfacing later as a lookup failure.
            Assert.True(PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraAtlas_COPIA.GetSqliteJson(Path.Combine(dir, "cmdb.db")), null));
            Assert.True(PelvatraAtlas_COPIA.CheckDatabase());
        }

        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port. The listener is stopped
        /// before returning, so the port is free at that moment but not held for the caller. Tests
        /// use it both for a server to bind and as a port where nothing listens.
        /// </summary>
        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // runs one machine as the work-order thread does (DoProcessOneTestConnectReq), without the product header:
        // that header reads the entry assembly's version, which the test host lacks
        static string Run(string machine, List<string> statuses, out bool ok)
        {
            // The worker writes reason and result, and the caller reads them only after Join,
            // which orders those writes before the reads.
            string reason = null;
            bool result = false;
            // The callback runs on the worker thread, so it appends to statuses under a lock. It
            // returns false for every status report.
            var worker = new Thread(() => result = TestConnect.DoProcessOneTestConnectReqHelper(machine, false,
                (status, message, bClear) => { lock (statuses) statuses.Add(status + " " + message); return false; }, out reason));
            worker.Start();
            // The 60-second bound turns a hang into a test failure. On timeout the worker is left
            // running.
            Assert.True(worker.Join(TimeSpan.FromSeconds(60)));
            ok = result;
            return reason;
        }

        [Fact]
        public void UrlRecordAgainstLocalListenerIsValid()
        {
            int port = FreePort();
            var listener = new HttpListener();
            // The prefix uses the literal loopback address so it matches the URL stored in the
            // record exactly.
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var server = new Thread(() =>
            {
                // The server answers exactly one request with 200 and then ends. The catch absorbs
                // the exception GetContext throws if the listener is closed in finally while it is
                // still waiting.
                try { var ctx = listener.GetContext(); ctx.Response.StatusCode = 200; ctx.Response.Close(); } catch { }
            });
            server.Start();
            try
            {
                // A URL record is type 0 with the address in internal_name, and Run looks it up by
                // the name WEB1.
                PelvatraAtlas_COPIA.Add(new InternetObjectTable { uuid = Guid.NewGuid(), name = "WEB1", entity_type = "internet", type = 0, internal_name = $"http://127.0.0.1:{port}/" });
                var statuses = new List<string>();
                string report = Run("WEB1", statuses, out _);
                // A PROCESSING status naming the URL test must arrive through the callback, not
                // only in the final report.
                Assert.Contains(statuses, m => m.StartsWith("PROCESSING") && m.Contains("Access of URL"));
                Assert.Contains("Target Machine:\t\tWEB1", report);
                Assert.Contains($"Access of URL 'http://127.0.0.1:{port}/'", report);
                Assert.Contains("[VALID]", report);
            }
            finally { listener.Close(); }
        }

        // an e-mail record (type 1, SMTP) against a local server that greets, answers EHLO and takes QUIT
        [Fact]
        public void SmtpRecordAgainstLocalServerIsValid()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var heard = new List<string>();
            var server = new Thread(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    using (var reader = new StreamReader(stream))
                    using (var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        // The 220 greeting goes first. Every later line is recorded in heard and
                        // answered with 250, except QUIT, which gets 221 and ends the loop.
                        writer.WriteLine("220 localhost ESMTP");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            lock (heard) heard.Add(line);
                            if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                            writer.WriteLine("250 localhost");
                        }
                    }
                }
                catch { }
            });
            server.Start();
            try
            {
                // The port comes from the listener, and SSLMode None keeps the exchange in plain
                // text that the scripted server can read.
                PelvatraAtlas_COPIA.Add(new InternetObjectTable { uuid = Guid.NewGuid(), name = "MAIL1", entity_type = "internet", type = 1, Service = "SMTP",
                    internal_name = "127.0.0.1", Port = port, SSLMode = "None" });
                string report = Run("MAIL1", new List<string>(), out _);
                Assert.Contains("Access of SMTP Mail", report);
                Assert.Contains("[VALID]", report);
                // Joining the server first makes heard complete and orders its writes before this
                // read. heard[0] is the client's first command after the greeting.
                Assert.True(server.Join(5000));
                Assert.StartsWith("EHLO ", heard[0]);
            }
            finally { listener.Stop(); }
        }

        // a Unix record reached by telnet (CommOption 0): ping of its address, then logon at the TCP port of a local
        // listener that prompts for login, password and gives a shell prompt; the same record on a closed port fails
        [Fact]
        public void UnixRecordIsPingedAndLogsOnAtItsTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var heard = new List<string>();
            var server = new Thread(() =>
            {
                try
                {
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    using (var reader = new StreamReader(stream))
                    using (var writer = new StreamWriter(stream) { AutoFlush = true })
                    {
                        // Prompts are written without a newline, and each answer is read as one
                        // line. The last ReadLine waits for whatever the client sends after the
                        // shell prompt, then the connection closes.
                        writer.Write("host login: ");
                        lock (heard) heard.Add(reader.ReadLine());
                        writer.Write("Password: ");
                        lock (heard) heard.Add(reader.ReadLine());
                        writer.Write("root@host:~$ ");
                        reader.ReadLine();
                    }
                }
                catch { }
            });
            server.Start();
            try
            {
                PelvatraAtlas_COPIA.Add(new UnixServerTable { uuid = Guid.NewGuid(), name = "LNX1", entity_type = "unix", alternative_ipaddress = "127.0.0.1",
                    CommOption = 0, Port = port, Logon = "root", Password = Utilities.EncryptOrDecryptPassword("root", "s3cret", true), Timeout = 5, Retry = 1 });
                PelvatraAtlas_COPIA.Add(new UnixServerTable { uuid = Guid.NewGuid(), name = "LNX2", entity_type = "unix", alternative_ipaddress = "127.0.0.1",
                    CommOption = 0, Port = FreePort(), Logon = "root", Password = Utilities.EncryptOrDecryptPassword("root", "s3cret", true), Timeout = 5, Retry = 1 });

                string report = Run("LNX1", new List<string>(), out _);
                // These patterns pin the report layout: a test title line, CRLF, then an HH:MM:SS
                // time followed by the result.
                Assert.Matches(@"Test 1: PING\r\n\d\d:\d\d:\d\d - \[VALID\]", report);
                Assert.Matches(@"Test 2: Access Of Telnet Connection\r\n\d\d:\d\d:\d\d - \[VALID\]", report);
                Assert.True(server.Join(5000));
                // The client's lines may end with a carriage return, so it is trimmed before
                // comparing the logon and password the server heard.
                Assert.Equal(new[] { "root", "s3cret" }, heard.Select(l => l.TrimEnd('\r')));

                report = Run("LNX2", new List<string>(), out _);
                Assert.Contains("Access Of Telnet Connection", report);
                Assert.Contains("*** Failed to connect ***", report);
                Assert.Contains("Connection refused", report);
            }
            finally { listener.Stop(); }
        }

        // an agent that runs each script in the local shell, with /proc/cpuinfo read from a file of the test
        class ShellAgent : TestPelvatraUnix
        {
            /// <summary>
            /// The path of the test's cpuinfo file, which replaces /proc/cpuinfo in every script.
            /// </summary>
            readonly string cpuinfo;
            public ShellAgent(string cpuinfo) : base(null, "TEST") { this.cpuinfo = cpuinfo; }
            public override bool ExecuteScript(string script, ref string reason, out int iRC, out UnixErrorType e)
            {
                // The script goes to /bin/sh on standard input with every /proc/cpuinfo replaced
                // by the test file. Closing stdin lets sh reach end of input and exit.
                var sh = Process.Start(new ProcessStartInfo("/bin/sh") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
                sh.StandardInput.Write(script.Replace("/proc/cpuinfo", cpuinfo));
                sh.StandardInput.Close();
                // All output is read before WaitForExit so a full pipe cannot block the shell. The
                // output is left in OutputString, the exit code goes to iRC, and the call reports
                // success with no error type whatever that code is.
                OutputString = sh.StandardOutput.ReadToEnd();
                sh.WaitForExit();
                iRC = sh.ExitCode;
                e = UnixErrorType.None;
                return true;
            }
        }

        // Linux hardware through an agent: 2 CPUs of 2 cores with 2 threads each are 4 cores and 8 logical processors
        [Fact]
        public void AgentLinuxHardwareCountsCoresApartFromProcessors()
        {
            string cpuinfo = Path.Combine(dir, "cpuinfo");
            // Processor i gets physical id i/4 and core id (i/2)%2. So processors 0 to 3 sit on
            // package 0 with core ids 0,0,1,1, and processors 4 to 7 repeat this on package 1.
            // That makes 2 packages × 2 cores = 4 cores and 8 processor entries.
            File.WriteAllText(cpuinfo, string.Concat(Enumerable.Range(0, 8).Select(i =>
                $"processor\t: {i}\nmodel name\t: Test CPU\nphysical id\t: {i / 4}\ncore id\t\t: {i / 2 % 2}\ncpu cores\t: 2\n\n")));
            string reason = null;
            // The helper is called directly with the agent. Only the linux flag, the CPU name and
            // the core and processor counts are kept; the other outs are discarded.
            Assert.True(TestConnect.TestUnixPelvatraHelper(new ShellAgent(cpuinfo), true, out bool? linux, out _, out _, out _, out _,
                out string cpu, out int? core, out int? processor, out _, ref reason));
            Assert.Equal("Test CPU", cpu);
            Assert.Equal(4, core);
            Assert.Equal(8, processor);
        }

        // a closed port: the URL test reports the error its code writes; an unknown machine: the lookup message
        [Fact]
        public void ClosedPortAndUnknownMachineReportFailure()
        {
            int port = FreePort();
            // Nothing listens on the freed port, so the request is refused, and the report must
            // carry the error line with the code the URL test writes.
            PelvatraAtlas_COPIA.Add(new InternetObjectTable { uuid = Guid.NewGuid(), name = "WEB2", entity_type = "internet", type = 0, internal_name = $"http://127.0.0.1:{port}/" });
            string report = Run("WEB2", new List<string>(), out _);
            Assert.DoesNotContain("[VALID]", report);
            Assert.Contains("*** Error *** Connection refused (Code: 10061)", report);
            // For an unknown name, the returned reason is the whole lookup message and ok comes
            // back false.
            Assert.Equal("Could not find server or device definition (NOSUCH)", Run("NOSUCH", new List<string>(), out bool ok));
            Assert.False(ok);
        }
    }
}
