using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Backend.Tests
{
    // The SMTP relay (139 GaldeZa, net10) started as a user would, `dotnet out/GaldeZa/GaldeZa.dll --SmtpRelay:...`,
    // talked to over 127.0.0.1, relaying to a small SMTP receiver inside the test.
    public class SmtpRelayTests
    {
        [Fact]
        public void Relay_PassesAcceptedMailOnToUpstreamHost()
        {
            using (var upstream = new Receiver())
            using (var relay = new Relay(upstream.Port))
            using (var smtp = new SmtpTalk(relay.Port))
            {
                Assert.Equal(250, smtp.Send("EHLO test"));
                Assert.Equal(250, smtp.Send("MAIL FROM:<printer@site.test>"));
                Assert.Equal(250, smtp.Send("RCPT TO:<ops@site.test>"));
                Assert.Equal(250, smtp.Send("RCPT TO:<admin@site.test>"));
                Assert.Equal(250, smtp.Data("Subject: Toner low", "", "Tray 2 at 5%"));

                var got = upstream.Message();
                Assert.Contains("MAIL FROM:<printer@site.test>", got);
                Assert.Contains("RCPT TO:<ops@site.test>", got);
                Assert.Contains("RCPT TO:<admin@site.test>", got);
                Assert.Contains("Subject: Toner low", got);
                Assert.Contains("Tray 2 at 5%", got);
            }
        }

        [Fact]
        public void Relay_WithUsers_RelaysOnlyAfterSignInOverTls()
        {
            using (var upstream = new Receiver())
            using (var relay = new Relay(upstream.Port, "--SmtpRelay:Users:0:Username=Printer", "--SmtpRelay:Users:0:Password=Secret"))
            using (var smtp = new SmtpTalk(relay.Port))
            {
                Assert.DoesNotContain("AUTH", smtp.Ehlo());
                Assert.Equal(530, smtp.Send("MAIL FROM:<printer@site.test>"));

                smtp.StartTls();
                Assert.Contains("AUTH", smtp.Ehlo());
                Assert.Equal(535, smtp.Send("AUTH PLAIN " + Plain("Printer", "secret")));
                Assert.Equal(235, smtp.Send("AUTH PLAIN " + Plain("printer", "Secret")));
                Assert.Equal(250, smtp.Send("MAIL FROM:<printer@site.test>"));
                Assert.Equal(250, smtp.Send("RCPT TO:<ops@site.test>"));
                Assert.Equal(250, smtp.Data("Subject: signed in", "", "hello"));
                Assert.Contains("Subject: signed in", upstream.Message());
            }
        }

        [Fact]
        public void Relay_UpstreamDown_AnswersTransientFailure()
        {
            int deadPort = FreePort();
            using (var relay = new Relay(deadPort))
            using (var smtp = new SmtpTalk(relay.Port))
            {
                Assert.Equal(250, smtp.Send("EHLO test"));
                Assert.Equal(250, smtp.Send("MAIL FROM:<printer@site.test>"));
                Assert.Equal(250, smtp.Send("RCPT TO:<ops@site.test>"));
                Assert.Equal(451, smtp.Data("Subject: lost", "", "x"));
            }
        }

        [Fact]
        public void Relay_StopsOnCtrlCWithItsListenerClosed()
        {
            using (var relay = new Relay(FreePort(), 5))
            {
                Assert.True(relay.Exited(30000), "the relay did not stop on Ctrl-C");
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", relay.Port).Dispose());
                string log = relay.Log;
                Assert.True(log.IndexOf("Application started") >= 0 && log.IndexOf("Application started") < log.IndexOf("Application is shutting down"), log);
                Assert.Contains("SMTP server stopped", log);
            }
        }

        static string Plain(string user, string password) => Convert.ToBase64String(Encoding.ASCII.GetBytes("\0" + user + "\0" + password));

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // The built relay as a process. Its TLS certificate lies in a private HOME's .NET CurrentUser\My store
        // (a self-signed test certificate, CN=localhost), named to the relay by its thumbprint.
        sealed class Relay : IDisposable
        {
            const string Thumbprint = "AE62B49DBE33FB6582F7EBD4C97BE74895C30AE2";
            readonly Process _process;
            readonly StringBuilder _log = new StringBuilder();
            readonly string _home = Path.Combine(Path.GetTempPath(), "relaytest-" + Guid.NewGuid().ToString("N"));
            public readonly int Port = FreePort();

            public Relay(int upstreamPort, params string[] settings) : this(upstreamPort, 0, settings) { }

            // interruptAfter > 0: under a terminal, with Ctrl-C (SIGINT) after that many seconds
            public Relay(int upstreamPort, int interruptAfter, params string[] settings)
            {
                var store = Path.Combine(_home, ".dotnet", "corefx", "cryptography", "x509stores", "my");
                Directory.CreateDirectory(store);
                File.WriteAllBytes(Path.Combine(store, Thumbprint + ".pfx"), Convert.FromBase64String(Pfx));
                string args = "\"" + Path.Combine(Run.Out, "GaldeZa", "GaldeZa.dll") + "\"" +
                    " --SmtpRelay:LocalPort=" + Port + " --SmtpRelay:CertificateThumbprint=" + Thumbprint +
                    " --SmtpRelay:RemoteHost=127.0.0.1 --SmtpRelay:RemotePort=" + upstreamPort + " " + string.Join(" ", settings);
                var psi = interruptAfter > 0 ? Run.UnderTerminal("dotnet " + args.Replace("\"", "\\\""), interruptAfter, Path.Combine(Run.Out, "GaldeZa"))
                    : new ProcessStartInfo("dotnet", args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.Combine(Run.Out, "GaldeZa") };
                psi.RedirectStandardError = true;
                psi.EnvironmentVariables["HOME"] = _home;
                _process = Process.Start(psi);
                _process.OutputDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
                _process.ErrorDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
                _process.BeginOutputReadLine();
                _process.BeginErrorReadLine();
                for (var until = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(200))
                {
                    try { using (new TcpClient("127.0.0.1", Port)) return; }
                    catch (SocketException) when (DateTime.UtcNow < until && !_process.HasExited) { }
                    catch (SocketException) { lock (_log) throw new Exception("The relay did not listen:\n" + _log); }
                }
            }

            public bool Exited(int ms) { bool exited = _process.WaitForExit(ms); if (exited) _process.WaitForExit(); return exited; }

            public string Log { get { lock (_log) return _log.ToString(); } }

            public void Dispose()
            {
                if (!_process.HasExited) _process.Kill();
                _process.WaitForExit();
                Directory.Delete(_home, true);
            }

            const string Pfx =
            "MIIJfwIBAzCCCSMGCSqGSIb3DQEHAaCCCRQEggkQMIIJDDCCA4kGCSqGSIb3DQEHBqCCA3owggN2AgEAMIIDbwYJKoZIhvcNAQcBMF4GCSqGSIb3DQEF" +
            "DTBRMDAGCSqGSIb3DQEFDDAjBBBO7SIWD/XT/EV4MZqkmB23AgEBMAwGCCqGSIb3DQIJBQAwHQYJYIZIAWUDBAEqBBDbRUr7XPaow6N6H9S8bWofgIID" +
            "AM5mzoiJ780HVZqbzYbKW2ulE6uwEQXVfUCTRNPkiW8JTKEfvaASCE4XvtElLZA0Jdz/fok+A+lMewH6f2b66N6pwPpPQf9vNN+oSk15TFYSiSi9ymQ/" +
            "NQkV4dS3H4C4fuqRn3sa/Lo35lk7CsOfhtRgbfY29co+gcbEGxpY3V2xvw7Q5Ww84uj+0crShuuOnQZSmUfZSYbEQCN3n2erekzKyHaNaGiXxSc0vaeD" +
            "I3Fmf6gxlO1iFR7D4WdMaNd6GJDH/QTfdC2Jsm0gnXFd2tavy+5gwm34SyW0subwmlKLVRWNRB5vThdAWdfHZFO392ttrKEXqnFUUjO6R7HOXaS7rqWD" +
            "pVDOIwRJoXS1hht5heXiq4DZfygD/5aQ9ckCxGBD+65JnOFMOM5oERk2A0VSIndmolCF3QS8NWExtb6AARy4jKfo9o9bXZR9tURDeYLGlrJMchNoPSKf" +
            "o/7Bwla3APmXPjIF+7sG03B2VITluuwmkN+N4c8yZboFrsZBLM2z17x5kWNpUeO5MCxwrv8x1W0oo7pz3nHGLkJnBISfVyT5yAU+IjQTcvDgg2kL0B4g" +
            "BeQwni4+PcnWicovGL6KRCiwnrsDRplo4DX64dPiu6SyQ4vXKz31dvXA92iqKvQOKHFETx8RcZIhJtsZRm1izE0lCMGuHaZ1OUQLPg2SYP/dNFbI8Zi9" +
            "1hUl93mXr+cHFsip0wqdIiHZLjkBQTg8yQTOvBXVCJUodNpJFZ9sopkdWz5rurjONvDptl7oE23xDi9ANZV2Q0piliG0BGZ8Yqk+U8nEmLCHOD1uomNc" +
            "HwrFOdJCcS4VUaZk2LILXp5NV55qVmKsz3ivd4wSn7zYb2V2TfZQW7JrdpkEGoUFIm92g7kDRHZ3Rngfzfh6D7VyqX/v5bPJBO9LVg84sTa4Qhb54cEG" +
            "NurSF49y0/RJLIWPd6YcUrRpnPqQNTgCfor0R6l6/99lF/RljENWvw3lT6C1c410lubLz69pOQC8qQLfItGFZq7d6cJ2NN4RuTCCBXsGCSqGSIb3DQEH" +
            "AaCCBWwEggVoMIIFZDCCBWAGCyqGSIb3DQEMCgECoIIFODCCBTQwXgYJKoZIhvcNAQUNMFEwMAYJKoZIhvcNAQUMMCMEEMJb1xO6XoO6vGtocc4h1iUC" +
            "AQEwDAYIKoZIhvcNAgkFADAdBglghkgBZQMEASoEECN3fIaO0oikBUiv9vZDM/kEggTQoc4EfodncGF7eATXLw5Ta2OJENZJtZv+dQ3f96fHxuVEK8+E" +
            "+l5vCgPPlpGrUdmT1JqlY1SYpj7PITTCP2IaoUTCbYCuOTJdccBCjwgeEyZRUvDx3LrcYvCs+Sr8Fzb6V2hSYdbDga5LUCZjqnSanGcnBt1gfsXHQ/zJ" +
            "mvPZxgZZ7andp3CK9o4ynSrR50VmCuUyctIxmdiZorl6wMz50dLJsiUDv6FqZQfj+qp1ri6xWjKNw7c72CZrb7NcOX7k7eA5Akwl9VZX6xKMM1tw5FNm" +
            "YYuabeXFcDzpNfKHd/ICr6Sff0UOfVVg8qr5b/cpwcsJz10jkg0hUhepbkWtgKt5bg4r9rUvixPR3VgJgrGrBfI2qPi/d5Z7cjH55zUDZsX6SwQNbglm" +
            "Ki7UZkdeqWfe12MaFBNGe1GEbF8kqkAYa9+vFXl+FmSbfrVW4lcXSDEbGi+2BsCmfVIhPDY2uLV6IXdZU09IVgRsINHENLmNlGMgGcaaeJ4gCOBk91S4" +
            "vgfRVKeSyP70sO1sP/sGjrfJSwF0ayt0RETKdhkRYXJQaPJn/BuCea4FeOVcMEZJ2SzNCoa9/UOlCVEjCD+QWmUCePYruWdoi157oW/9J8323cY96mcF" +
            "2uiTigUs6hmBgLksW1eiOy8o0bgQZwPFRi3Kq5pp+Abw3oOep4grUvuHzTEz572AKHcuT8o4+GIzGDL4Q5IbY/BcZq71XcxAQ9hzpEDrJIClXzkRkuN5" +
            "Bt24EWXWwYgfdKslLIcPDjOd+Z3B0xm6rCD5KGg6qpdy6wFEeTTF50h3kgvWz7EnioDxHwFqzpHISHldia56bnqPVKdAik2kWJVNMYjs2okv8dop+vDt" +
            "WSeUmsVorh8eKB9YygG3JffcZVomJJSLR4oCmJxS0AIVPfFJ29tUqACv92okkUBXSVvGbdYAxBYbuShPQCwyL9ozEbeJETGrBfvDSzAYASl3y6by8jed" +
            "wEmpGzdsMbMJixLVqj1wxRf+a2f34Sp2PHgIgEWZSBzMrzZ9PMqVQlfljvBdnuGyKthn0l8eAQfkjYgVjhDVwNKkeU7/Qn5gSoTMaHoYczT9ee7Z1wEZ" +
            "PK7PijCFRb1Kmxul1ZQkVS5Xtrgfh0Nnv7j6hTO6FVJcgsJ7lb8uqxs/SivHZIGvZeKUeu9C3pvmKAZygeLvSbDwE6CrV2Btole46Xl2Z9VwHRdDA85G" +
            "CdUk6l81AjmwxJrDz7TpFY3tvX9UgM2suejDrhzHbC960Rf/SDRik94wHljRDIVvnIFSLGDOZcojiQrjuetbmp+UxbCyrdfo6ClWnCqG0Xih/qtrOQ+g" +
            "9VpErRBvr1Q5pHZXVynurt+DKpYbq01277dgekF56PhQleozCxObdCbaoOBWBa0Uvc18PzNVn8Dv0L0c8S3W5jB9IYlMWjWxIitHpnbZcHPiQCCGGEbK" +
            "+b/jkZIKdbvZl10RVIRvwrihJ2uiIqxBNrrUAhtEM171m4c1qoqkeKKng6Q+HfKVAKmvDz9T6N7y+OKcZd6fWwirvgeExX3Tuu8U/lkbYx+ojRYST39K" +
            "/50MmwllMTgi635su5TCyd0i2yyani/xh9yt92KYST64fgdXLTYO9hHKKJrqNvFJyU0X4t8wTc6o0tY76v1Sru0xFTATBgkqhkiG9w0BCRUxBgQEAQAA" +
            "ADBTMC8wCwYJYIZIAWUDBAIBBCClnH3LU8gOyGSjFNVY6ZNFyClt8OoT7/XPYOPb3Pf67gQg/XmInDJ8mLx/GVuluI2AMbRU7Tu5h+Fo6mCCR2doU3A=";
        }

        // A plain SMTP receiver on 127.0.0.1 standing for the upstream host: it takes one session and keeps
        // the envelope commands and the message text.
        sealed class Receiver : IDisposable
        {
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            readonly Task<string> _session;
            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            public Receiver()
            {
                _listener.Start();
                _session = Task.Run(() =>
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        var got = new StringBuilder();
                        writer.WriteLine("220 receiver");
                        for (string line; (line = reader.ReadLine()) != null;)
                        {
                            var command = line.ToUpperInvariant();
                            if (command == "QUIT") { writer.WriteLine("221 bye"); break; }
                            if (command != "DATA") { got.AppendLine(line); writer.WriteLine("250 OK"); continue; }
                            writer.WriteLine("354 go on");
                            while ((line = reader.ReadLine()) != null && line != ".") got.AppendLine(line);
                            writer.WriteLine("250 queued");
                        }
                        return got.ToString();
                    }
                });
            }

            public string Message() => _session.Wait(30000) ? _session.Result : throw new TimeoutException("nothing was relayed");

            public void Dispose() => _listener.Stop();
        }

        // The sending client's side of an SMTP session, with STARTTLS (the test certificate is taken as it is).
        sealed class SmtpTalk : IDisposable
        {
            readonly TcpClient _tcp;
            Stream _stream;
            StreamReader _reader;

            public SmtpTalk(int port)
            {
                _tcp = new TcpClient("127.0.0.1", port);
                Use(_tcp.GetStream());
                Assert.StartsWith("220", Reply());
            }

            void Use(Stream stream) { _stream = stream; _reader = new StreamReader(stream, Encoding.ASCII); }

            string Reply()
            {
                var all = new StringBuilder();
                string line;
                do { line = _reader.ReadLine() ?? ""; all.AppendLine(line); } while (line.Length > 3 && line[3] == '-');
                return all.ToString();
            }

            string Say(string line)
            {
                var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
                _stream.Write(bytes, 0, bytes.Length);
                _stream.Flush();
                return Reply();
            }

            public int Send(string line) => int.Parse(Say(line).Substring(0, 3));

            public string Ehlo() => Say("EHLO test");

            public int Data(params string[] lines)
            {
                Assert.Equal(354, Send("DATA"));
                return Send(string.Join("\r\n", lines) + "\r\n.");
            }

            public void StartTls()
            {
                Assert.Equal(220, Send("STARTTLS"));
                var ssl = new SslStream(_stream, false, (sender, certificate, chain, errors) => true);
                ssl.AuthenticateAsClient("localhost");
                Use(ssl);
            }

            public void Dispose() => _tcp.Dispose();
        }
    }
}
