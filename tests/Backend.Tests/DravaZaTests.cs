using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Backend.Tests
{
    // DravaZa.exe: runs the command its App.config names as a service; /ACL or RUN keeps it in the console, else Topshelf.
    public class DravaZaTests
    {
        // A copy of DravaZa.exe with its own DravaZa.exe.config and a child script that notes its start and stop.
        static string Setup(string program, string settings = "")
        {
            string dir = Path.Combine(Path.GetTempPath(), "dravaza-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string f in new[] { "DravaZa.exe", "DrareVel.dll", "CallaBex.dll", "PelvatraRTCore.dll", "Topshelf.dll", "log4net.dll", "Newtonsoft.Json.dll", "nsoftware.IPWorksZip.dll" })
                File.Copy(Path.Combine(Run.Out, f), Path.Combine(dir, f));
            string child = Path.Combine(dir, "child.sh");
            File.WriteAllText(child, "#!/bin/sh\necho \"started $*\" >> child.log\ntrap 'echo stopped >> child.log; exit 0' TERM INT\nwhile true; do sleep 1; done\n");
            Process.Start("chmod", "+x \"" + child + "\"").WaitForExit();
            File.WriteAllText(Path.Combine(dir, "DravaZa.exe.config"), "<?xml version=\"1.0\"?><configuration><appSettings>" +
                "<add key=\"program\" value=\"" + (program ?? child) + "\" /><add key=\"arguments\" value=\"one two\" />" + settings +
                "</appSettings></configuration>");
            return dir;
        }

        // Runs it under a terminal (script) so that the timed SIGINT reaches its Ctrl-C handler.
        static string RunAndInterrupt(string dir, string args)
        {
            var psi = Run.UnderTerminal("mono DravaZa.exe " + args, 8, dir);
            psi.RedirectStandardInput = true;
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit(60000);
                return output;
            }
        }

        [Fact]
        public void ConsoleModeRunsTheCommandUnderTheAliasAndStopsItOnCtrlC()
        {
            string dir = Setup(null);
            string output = RunAndInterrupt(dir, "/engine_alias:bravo run");

            Assert.Contains("PelvatraSvcWrapper$BRAVO", output);
            Assert.Contains("Ctrl-C detected", output);
            Assert.DoesNotContain("Configuration Result", output); // Topshelf not used
            Assert.Equal("started one two\nstopped\n", File.ReadAllText(Path.Combine(dir, "child.log")));
        }

        [Fact]
        public void WithoutRunTopshelfHostsTheServiceAndStopsItCleanly()
        {
            string dir = Setup(null, "<add key=\"service_name\" value=\"CertRenewer\" /><add key=\"service_display_name\" value=\"Cert Renewer\" />");
            string output = RunAndInterrupt(dir, "");

            Assert.Contains("[Success] ServiceName CertRenewer", output);
            Assert.Contains("Service is stopping...", output);
            Assert.Contains("service has stopped", output);
            Assert.Equal("started one two\nstopped\n", File.ReadAllText(Path.Combine(dir, "child.log")));
            // its log is named after the configured service, and the start and stop reach the event log without error
            string log = File.ReadAllText(Path.Combine(dir, "LOGS", "CertRenewer_Log.txt"));
            Assert.Contains("Cert Renewer Service starts", log);
            Assert.Contains("Cert Renewer Service is stopped", log);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void AMissingProgramStopsItBeforeStarting()
        {
            string dir = Setup("absent.exe");
            var (code, output) = Run.Program(Path.Combine(dir, "DravaZa.exe"), "/ACL", dir);

            Assert.Contains("No CLI Found", output);
            Assert.False(File.Exists(Path.Combine(dir, "child.log")));
        }
    }
}
