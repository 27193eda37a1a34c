/*
 * Checks the prerequisite checker on XML definitions that are built inline or written to temp
 * files. The tests cover the command-line tool's exit code and report, reading a file another
 * stream holds open, conditions that skip a prerequisite, any-test versus all-test rules, the
 * iSeries connection test against a local listener, and the rejection of malformed XML. Xml wraps
 * the given elements in the Prerequisites root. In these calls TestPrerequisites gets a path with
 * true and XML text with false.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelvatraPrerequisiteXml;
using TorraBex;
using Xunit;

namespace Backend.Tests
{
    public class PrerequisitesTests
    {
        static string Xml(string body) => "<?xml version=\"1.0\"?><Prerequisites>" + body + "</Prerequisites>";

        [Fact]
        public void ExeReportsPrerequisiteResults()
        {
            string path = Path.Combine(Path.GetTempPath(), "prereq_" + System.Guid.NewGuid().ToString("N") + ".xml");
            // Cores asks for at least one CPU core and passes on any host. Huge disk asks for more
            // free space on / than the test machine offers, so it fails.
            File.WriteAllText(path, Xml(
                "<Prerequiste Name=\"Cores\"><Tests><CpuCore LowLimit=\"1\" /></Tests></Prerequiste>" +
                "<Prerequiste Name=\"Huge disk\"><Tests><FreeSpace Drive=\"/\" LowLimit=\"999999999999\" /></Tests></Prerequiste>"));
            try
            {
                var (code, output) = Run.Program("ARGENT_PREREQUISITES_TEST.exe", "/xml:" + path);
                // One failing prerequisite gives exit code 1.
                Assert.Equal(1, code);
                Assert.Contains("*** FAILED ***", output);
                Assert.Contains("Huge disk - Not enough free space", output);
                // Prerequisites that pass are still listed in the report.
                Assert.Contains("- Cores", output);
            }
            finally { File.Delete(path); }
        }

        // a definition file that may only be read (here: another reader lets no one write it) is still read
        [Fact]
        public void ReadOnlyDefinitionFileIsRead()
        {
            string path = Path.Combine(Path.GetTempPath(), "prereq_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, Xml("<Prerequiste Name=\"Cores\"><Tests><CpuCore LowLimit=\"1\" /></Tests></Prerequiste>"));
            try
            {
                // This stream allows other readers but no writers, so the checker must open the
                // file for reading only to get at it.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Assert.True(Test.TestPrerequisites(path, out Dictionary<Prerequiste, OneTestStatus> results, true));
                    // The single prerequisite in the file passes.
                    Assert.Equal(TestStatus.PASS, results.Single().Value.status);
                }
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void ConditionsSkipAndAnyTestRules()
        {
            // skip: its condition expects /bin/false to exit 0, which fails, so the prerequisite
            // is skipped. any: with bAnyTest, the passing /bin/true test is enough. all: the
            // /bin/true exit code 0 is not greater than 0, so that test fails and the prerequisite
            // fails.
            bool ok = Test.TestPrerequisites(Xml(
                "<Prerequiste Name=\"skip\"><Conditions><CLI Program=\"/bin/false\" LogicOper=\"EQ\" ExitCode=\"0\" /></Conditions>" +
                "<Tests><CLI Program=\"/bin/false\" LogicOper=\"EQ\" ExitCode=\"0\" /></Tests></Prerequiste>" +
                "<Prerequiste Name=\"any\" bAnyTest=\"true\"><Tests><CLI Program=\"/bin/false\" LogicOper=\"EQ\" ExitCode=\"0\" />" +
                "<CLI Program=\"/bin/true\" LogicOper=\"EQ\" ExitCode=\"0\" /></Tests></Prerequiste>" +
                "<Prerequiste Name=\"all\"><Tests><CLI Program=\"/bin/false\" LogicOper=\"NQ\" ExitCode=\"0\" />" +
                "<CLI Program=\"/bin/true\" LogicOper=\"GT\" ExitCode=\"0\" /></Tests></Prerequiste>"),
                out Dictionary<Prerequiste, OneTestStatus> results, false);

            // The overall result is false because the prerequisite named all failed.
            Assert.False(ok);
            var byName = results.ToDictionary(r => r.Key.Name, r => r.Value.status);
            Assert.Equal(TestStatus.SKIPPED, byName["skip"]);
            Assert.Equal(TestStatus.PASS, byName["any"]);
            Assert.Equal(TestStatus.FAILURE, byName["all"]);
        }

        // 013: the AS400 connection test reports a reachable host by name and an unreachable one with its error
        [Fact]
        public void AS400TestConnectReportsHostOrError()
        {
            // Port 0 lets the system pick a free loopback port.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            string host = string.Empty, err = string.Empty;
            // With the listener accepting, TestConnect returns true and fills host.
            Assert.True(new PrineTor.iSeries("127.0.0.1", port, 5, string.Empty).TestConnect(ref host, ref err));
            Assert.False(string.IsNullOrEmpty(host));
            listener.Stop();

            host = string.Empty;
            // The same port with nothing listening: TestConnect returns false, and err names the
            // host and the port.
            Assert.False(new PrineTor.iSeries("127.0.0.1", port, 5, string.Empty).TestConnect(ref host, ref err));
            Assert.Contains("Cannot connect to 127.0.0.1:" + port, err);
        }

        [Fact]
        public void InvalidXmlIsRejected()
        {
            // Truncated XML raises the library's user exception rather than returning false.
            Assert.Throws<DrareVel.MyUserException>(() => Test.TestPrerequisites("<Prerequisites><oops", out _, false));
        }
    }
}
