using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalneNia;
using DrareVel;
using Microsoft.Win32;
using ObnoLia;
using PelvatraOmegaRTInfo;
using Xunit;
using GlobalVariables = CalneNia.GlobalVariables;

namespace Backend.Tests
{
    // The installer: the setup engine (069 CalneNia) driven by the console setup (068 SETUP.exe) on SQLite, from an
    // install medium laid out as the setup reads it (OMEGA, AAM, AOF, OTHERS, COMMON). The products' registry values
    // land in Mono's registry: the values a test adds are removed again.
    public class InstallerTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "installer_" + Guid.NewGuid().ToString("N"));
        static readonly string[] Hives = { OmegaSetupCore.OmegaHive, OmegaSetupCore.AAMHive, OmegaSetupCore.AOFHive };
        readonly Dictionary<string, string[]> valuesBefore = new Dictionary<string, string[]>();

        public InstallerTests()
        {
            Directory.CreateDirectory(dir);
            foreach (string hive in Hives)
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(hive))
                    valuesBefore[hive] = key?.GetValueNames();
        }

        public void Dispose()
        {
            foreach (string hive in Hives)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(hive, true))
                    foreach (string name in key?.GetValueNames().Except(valuesBefore[hive] ?? new string[0]) ?? new string[0])
                        key.DeleteValue(name, false);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(hive))
                    if (key == null || valuesBefore[hive] != null || key.ValueCount > 0 || key.SubKeyCount > 0) continue;
                Registry.LocalMachine.DeleteSubKey(hive, false);   // a key this test made
            }
            try { Directory.Delete(dir, true); } catch { }
        }

        string Medium()
        {
            string medium = Path.Combine(dir, "medium");
            foreach (string sub in new[] { "OMEGA", "AAM", "AOF", "OTHERS", "COMMON" })
                Directory.CreateDirectory(Path.Combine(medium, sub));
            foreach (string f in Directory.GetFiles(Run.Out).Where(f => new[] { ".dll", ".exe", ".config", ".edmx" }.Contains(Path.GetExtension(f))))
            {
                string name = Path.GetFileName(f);
                string sub = name.StartsWith("AAMSvc.") || name.StartsWith("AAMMain.") || name.StartsWith("AAMMailGenerator.") || name.StartsWith("AAMSMSGenerator.") ? "AAM"
                    : name.StartsWith("AOFSvc.") || name.StartsWith("AOFMain.") || name.StartsWith("AOFPurge.") ? "AOF" : name.StartsWith("DravaZa.exe") ? "OTHERS" : "OMEGA";
                File.Copy(f, Path.Combine(medium, sub, name));
                if (name.EndsWith(".dll"))   // the alert manager's and Forecaster's programs keep their libraries beside them
                    foreach (string product in new[] { "AAM", "AOF" })
                        File.Copy(f, Path.Combine(medium, product, name));
            }
            foreach (string zip in new[] { "nginx-1.17.10.zip", "SelreNia_bin.zip" })
                using (var archive = System.IO.Compression.ZipFile.Open(Path.Combine(medium, "OTHERS", zip), System.IO.Compression.ZipArchiveMode.Create))
                    archive.CreateEntry("readme.txt");
            File.WriteAllText(Path.Combine(medium, "COMMON", "SLA_Lite.txt"), "Licence agreement");
            File.WriteAllText(Path.Combine(medium, "COMMON", "msvcr100.dll"), string.Empty);
            return medium;
        }

        static string HomePath(string hive)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(hive))
                return key?.GetValue("HOME_PATH") as string;
        }

        [Fact]
        public void ConsoleSetupInstallsOnSQLiteWithTheLiteLicence()
        {
            Assert.Null(HomePath(OmegaSetupCore.AAMHive) ?? HomePath(OmegaSetupCore.AOFHive));   // a product installed here already would turn the install into an upgrade
            string install = Path.Combine(dir, "install");
            var run = Run.Program("SETUP.exe", "/install /sqlite /lite /local_service /company:Acme \"/contact:Jo Doe\" /email:jo@example.com"
                + " \"/install_path:" + install + "\" \"/input_path:" + Medium() + "\"", null, 600000);

            // it runs to its last step, the Windows service, which needs advapi32 and fails here
            Assert.Contains("Installing Windows service 'Pelvatra Omega'", run.Output);
            foreach (string db in new[] { @"PelvatraOmega/PelvatraOmega.db", @"PelvatraAlertMechanism/AAM.db", @"PelvatraForecaster/AOF.db" })
                Assert.True(File.Exists(Path.Combine(install, db)), db + Environment.NewLine + run.Output);
            Assert.True(File.Exists(Path.Combine(install, "PelvatraAlertMechanism", "AAMSvc.exe")));
            Assert.Equal(Path.Combine(install, "PelvatraForecaster"), HomePath(OmegaSetupCore.AOFHive));
            Assert.Equal(Path.Combine(install, "PelvatraAlertMechanism"), HomePath(OmegaSetupCore.AAMHive));

            // the 14-day Lite licence the setup wrote reads back through the engine
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(install, "PelvatraOmega", "PelvatraOmega.db")), null));
            Assert.True(OmegaSetupCore.ReadOmegaLicense(out string err), err);
            Assert.Equal("Pelvatra Omega Lite", GlobalVariables.g_rt.license.licensePackage);
            Assert.Equal(DateTime.UtcNow.AddDays(14).Date, GlobalVariables.g_rt.license.expiration_utc.ToUniversalTime().Date);
            Assert.Equal("Acme", GlobalVariables.g_rt.account.company);
            Assert.True(GlobalVariables.g_rt.TestLicenseBasic(out string basic), basic);

            // every seed the setup reads ships (a missing one printed a stack trace), the baseline rules with the ones
            // PririTra's demo relators run
            Assert.DoesNotMatch(@"(?m)^\s+at \S+", run.Output);
            foreach (string rule in new[] { "NDE_CONNECTIVITY", "PRF_CPU_OVERLOAD", "PRF_RAM_SHORTAGE" })
                Assert.NotNull(PelvatraOmega_COPIA.Get<TorsaTor.Models.OmegaBaselineRuleTable>(r => r.name == rule));

            // the Omega service the setup installs, started at the console in the install and stopped with Ctrl-C, keeps
            // the engine (reading the registry the setup wrote) and the alert manager's, Forecaster's and SIEM mains running
            string omega = Path.Combine(install, "PelvatraOmega");
            File.Delete(Path.Combine(omega, "SQLConfig.xml"));
            using (var p = System.Diagnostics.Process.Start(Run.UnderTerminal("mono PelmeRo.exe", 60, omega)))
            {
                p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(180000));
            }
            string service = MainProgramsTests.ReadShared(Path.Combine(omega, "LOGS", "PelmeRo_Log.txt"));
            foreach (string main in new[] { "PelvatraOmega/ArgentOmegaMain.exe", "PelvatraOmega/ZenteVel.exe", "PelvatraAlertMechanism/AAMMain.exe", "PelvatraForecaster/AOFMain.exe" })
                Assert.Contains("Started " + Path.Combine(install, main), service);
            Assert.Contains("Pelvatra Omega service is stopped", service);
            Assert.DoesNotContain("terminated", service);
            string engine = MainProgramsTests.ReadShared(Path.Combine(omega, "ArgentOmegaMain.log"));
            Assert.Contains(Path.Combine(install, "PelvatraAlertMechanism"), engine);   // the shared tables in the alert manager's database
            Assert.Contains("(PelvatraOmegaforSNMP) ready", engine);
            Assert.Contains("(PelvatraOmegaforActiveDirectory) ready", engine);
            Assert.Contains("Omega engine " + Environment.MachineName + " stopped", engine);

            var uninstall = Run.Program("SETUP.exe", "/uninstall /local_service", null, 300000);
            // the Omega service, removed first, goes through advapi32, which Mono lacks: the uninstall stops there
            Assert.Contains("Failed to uninstall Pelvatra Omega service", uninstall.Output);
            Assert.NotEqual(0, uninstall.Code);
        }

        [Fact]
        public void ConsoleSetupRefusesAnUnknownProduct()
        {
            var run = Run.Program("SETUP.exe", "/install /sqlite /product:bogus");
            Assert.Equal(9999 & 0xFF, run.Code);   // the exit code 9999 as the system keeps it
            Assert.Contains("Invalid argument: /product:bogus", run.Output);
        }

        [Fact]
        public void EngineReadsItsArgumentsAndRefusesOneWithoutItsValue()
        {
            try
            {
                OmegaSetupCore.ParseArguments(new[] { "/install", "/engine_alias:east", "/cluster:Pool A", "/relax", "/keep_data", "/company:Acme" });
                Assert.Equal("EAST", GlobalVariables.g_EngineAlias);
                Assert.Equal("EAST", GlobalVariables.EngineName);
                Assert.Equal("Pool A", GlobalVariables.g_ClusterName);
                Assert.True(GlobalVariables.g_relaxRequirement);
                Assert.False(GlobalVariables.g_bCleanDatabase);
                Assert.Equal("Acme", GlobalVariables.g_LiteRequest.company);
                Assert.Contains("EAST", GlobalVariables.OmegaServiceName);

                var ex = Assert.Throws<MyUserException>(() => OmegaSetupCore.ParseArguments(new[] { "/input_path:" }));
                Assert.Contains("/input_path:", ex.Message);
            }
            finally
            {
                GlobalVariables.g_EngineAlias = GlobalVariables.g_ClusterName = string.Empty;
                GlobalVariables.g_relaxRequirement = false;
                GlobalVariables.g_bCleanDatabase = true;
                GlobalVariables.g_LicenseCompany = null;
            }
        }

        [Fact]
        public void LicenceThatIsMissingUnreadableAlteredOrExpiredIsRefused()
        {
            var status = new List<LicensedProductStatus>();
            string missing = Path.Combine(dir, "none.lic");
            Assert.Throws<MyUserException>(() => OmegaSetupCore.TestSelectedLicense(missing, ref status, out RTInfo rt, out string value, out string warning));

            string garbage = Path.Combine(dir, "garbage.lic");
            File.WriteAllText(garbage, "not a licence");
            Assert.ThrowsAny<Exception>(() => OmegaSetupCore.TestSelectedLicense(garbage, ref status, out RTInfo rt, out string value, out string warning));

            var lite = new RTInfo { account = new RTAccount { company = "Acme" }, license = new RTLicense { expiration_utc = DateTime.UtcNow.AddDays(14) } };
            lite.license.products.Add(new RTProduct { name = "Pelvatra Omega Baseline" });
            lite.checksum = lite.CalcCheckSum();
            Assert.True(lite.TestLicenseBasic(out string error), error);
            bool warn = false;
            Assert.True(lite.TestLicenseExpiration(ref error, ref warn));
            Assert.True(warn);   // within the warning period

            lite.account.company = "Other";
            Assert.False(lite.TestLicenseBasic(out error));   // altered after its checksum was made

            lite.license.expiration_utc = DateTime.UtcNow.AddDays(-1);
            Assert.False(lite.TestLicenseExpiration(ref error, ref warn));
        }
    }
}
