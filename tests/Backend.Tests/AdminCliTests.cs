/*
 * Runs the TorlaTix admin executable as a separate process from a temporary installation folder
 * and checks both its output and what it wrote. Install copies the binaries and writes the
 * configuration files, then opens the GSO, Atlas and Omega data layers in this process against the
 * same SQLite file. The tests use those layers to seed rows before a command and to read the
 * results afterwards. Home adds the folder and registry entry of another product whose database a
 * command reaches. The data layers are static and shared, so the class belongs to the GSO_COPIA
 * collection, and xUnit never runs it in parallel with other tests of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AAM_DAL;
using AOF_DAL;
using AOF_DATA.Models;
using JalroRio;
using ObnoLia;
using PelreVel;
using QuaroVia.Models;
using Xunit;
using ZalriLix;

namespace Backend.Tests
{
    // The admin CLI 033 TorlaTix, started as a user would from an installation folder: a copy of out/ with
    // SQLConfig.xml (one SQLite file for every database) and the generator's PelmeRo.exe.config (its type).
    [Collection("GSO_COPIA")]
    public class AdminCliTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance. It holds the copied binaries, omega.db, the LOGS
        /// output and the test's own registry, and Dispose deletes it.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "torlatix-" + Guid.NewGuid().ToString("N"));
        readonly string db;
        /// <summary>
        /// The quotes keep "/Pelvatra_Password:Pelvatra Omega" as one command-line argument despite
        /// its space.
        /// </summary>
        const string Password = "\"/Pelvatra_Password:Pelvatra Omega\"";

        public AdminCliTests()
        {
            Directory.CreateDirectory(dir);
            db = Path.Combine(dir, "omega.db");
        }

        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>
        /// Overwrites the generator's config with a type key alone; tests call it again to switch
        /// between MOTHER and SECONDARY.
        /// </summary>
        void GeneratorType(string type) =>
            File.WriteAllText(Path.Combine(dir, "PelmeRo.exe.config"), "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"type\" value=\"" + type + "\" /></appSettings></configuration>");

        /// <summary>
        /// Copies every DLL plus every file whose name starts with the executable's name, so
        /// TorlaTix.exe comes with any file named after it, such as its .config.
        /// </summary>
        void Copy(string folder, string exe)
        {
            foreach (string f in Directory.GetFiles(Run.Out).Where(f => f.EndsWith(".dll") || Path.GetFileName(f).StartsWith(exe)))
                File.Copy(f, Path.Combine(folder, Path.GetFileName(f)), true);
        }

        /// <summary>
        /// One SQLConfig.xml that points every database of the folder's product at one SQLite file.
        /// </summary>
        static void SqlConfig(string folder, string database) =>
            File.WriteAllText(Path.Combine(folder, "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" + database + "</SQL_DATABASE></SQL_SERVER_CONFIGURATION>");

        // the home of another product of the installation (HOME_PATH under Software\Pelvatra\<key>, written in the on-disk
        // form of the test's own Mono registry) with its SQLConfig.xml on its own database, which it returns
        string Home(string key, string name)
        {
            // The registry keys are lower-cased to match the on-disk layout the registry folder is
            // read with; the value file holds HOME_PATH only.
            string home = Path.Combine(dir, name), reg = Path.Combine(dir, "registry", "LocalMachine", "software", "pelvatra", key.ToLower());
            Directory.CreateDirectory(home);
            Directory.CreateDirectory(reg);
            File.WriteAllText(Path.Combine(reg, "values.xml"), "<values><value name=\"HOME_PATH\" type=\"string\">" + home + "</value></values>");
            SqlConfig(home, Path.Combine(home, name + ".db"));
            // Returns the database path, so a caller can open that product's data layer on the
            // same file the executable will use.
            return Path.Combine(home, name + ".db");
        }

        void Install()
        {
            Copy(dir, "TorlaTix.exe");
            SqlConfig(dir, db);
            GeneratorType("MOTHER");

            // All three data layers share omega.db, and CheckDatabase must succeed for each before
            // a command runs against the file.
            Assert.True(PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, PelvatraGSO_COPIA.GetSqliteJson(db), null));
            Assert.True(PelvatraGSO_COPIA.CheckDatabase());
            Assert.True(PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraAtlas_COPIA.GetSqliteJson(db), null));
            Assert.True(PelvatraAtlas_COPIA.CheckDatabase());
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(db), null));
            Assert.True(PelvatraOmega_COPIA.CheckDatabase());
        }

        // a registry of its own: no product key of another test's installation points it at other databases
        (int Code, string Output) TorlaTix(string args) => Run.Program(Path.Combine(dir, "TorlaTix.exe"), args, dir, 60000, Path.Combine(dir, "registry"));

        /// <summary>
        /// Reads a key from DRAREVEL_CONFIGURATION. SingleOrDefault gives null when the key was
        /// never written, which is how a refused command is shown to have changed nothing.
        /// </summary>
        string Setting(string key)
        {
            using (var context = PelvatraGSO_COPIA.GetDbContext())
                return context.Database.SqlQuery<string>("SELECT KEY_VALUE FROM DRAREVEL_CONFIGURATION WHERE KEY_NAME = @p0", key).SingleOrDefault();
        }

        [Fact]
        public void UsageWithoutArgumentsAndUnknownCommandsAreRefused()
        {
            Install();
            // An empty argument string prints the usage and exits with 0.
            var usage = TorlaTix("");
            Assert.Equal(0, usage.Code);
            Assert.Contains("/change_generator_mode [/normal|/suspend|/trial]", usage.Output);

            // listed in the usage but without a handler, and not listed at all
            foreach (string args in new[] { "/certificate /thumbprint:AB " + Password, "/frobnicate " + Password })
            {
                var r = TorlaTix(args);
                Assert.Equal(1, r.Code);
                Assert.Contains("Unknown or unsupported command", r.Output);
            }

            // Without its leading slash, "name:C1" is taken as an unknown argument and echoed in
            // the error.
            var bad = TorlaTix("/cluster name:C1 " + Password);
            Assert.Equal(1, bad.Code);
            Assert.Contains("Invalid argument: name:C1", bad.Output);
        }

        [Fact]
        public void ChangeGeneratorModeNeedsThePelvatraPassword()
        {
            Install();
            var none = TorlaTix("/change_generator_mode /suspend");
            Assert.Equal(1, none.Code);
            Assert.Contains("Missing argument: /Pelvatra_Password", none.Output);
            var wrong = TorlaTix("/change_generator_mode /suspend /Pelvatra_Password:guess");
            Assert.Contains("Invalid Pelvatra Password", wrong.Output);
            // Neither refused call wrote the working mode.
            Assert.Null(Setting("SYSTEM_WORKING_MODE"));

            var ok = TorlaTix("/change_generator_mode /suspend " + Password);
            Assert.Equal(0, ok.Code);
            Assert.Contains("Successfully set System to *** SUSPENDED MODE ***", ok.Output);
            // The mode is stored as the enum's integer written as text.
            Assert.Equal(((int)DrareVel.SystemWorkingMode.SUSPEND).ToString(), Setting("SYSTEM_WORKING_MODE"));

            var trial = TorlaTix("/change_generator_mode /trial /email:ops@example.com " + Password);
            Assert.Contains("Redirect Email Alert to ops@example.com", trial.Output);
            Assert.Equal(((int)DrareVel.SystemWorkingMode.TRIAL).ToString(), Setting("SYSTEM_WORKING_MODE"));
            // The redirect address is stored under TRAIL_MODE_EMAIL_REDIRECT.
            Assert.Equal("ops@example.com", Setting("TRAIL_MODE_EMAIL_REDIRECT"));
        }

        [Fact]
        public void AConfiguredTestPasswordReplacesTheDefaultAndIgnoresCaseAndSpaces()
        {
            Install();
            PelvatraGSO_COPIA.Add(new ArgentGSO_DATA.Models.CommonConfigTable { key_name = "TEST_PASSWORD", key_value = "Blue Moon", key_type = (int)ArgentGSO_DATA.Models.CommonConfigTable.CommonConfigType.STRING });
            // Once TEST_PASSWORD is set, the default password is refused.
            Assert.Contains("Invalid Pelvatra Password", TorlaTix("/change_generator_mode /suspend " + Password).Output);
            // "BLUEMOON" matches the stored "Blue Moon", so case and spaces are ignored when the
            // passwords are compared.
            var ok = TorlaTix("/change_generator_mode /suspend /Pelvatra_Password:BLUEMOON");
            Assert.Equal(0, ok.Code);
            // "1" is the stored SUSPEND mode; the earlier test writes the same value through
            // ((int)SUSPEND).ToString().
            Assert.Equal("1", Setting("SYSTEM_WORKING_MODE"));
        }

        [Fact]
        public void OnlyAPrimaryGeneratorChangesTheModeOrWipesAndOnlyWhenSuspended()
        {
            Install();
            // A SECONDARY generator is refused before the password or the mode is looked at.
            GeneratorType("SECONDARY");
            var secondary = TorlaTix("/change_generator_mode /suspend " + Password);
            Assert.Equal(1, secondary.Code);
            Assert.Contains("is not a primary Generator", secondary.Output);

            GeneratorType("MOTHER");
            var wipe = TorlaTix("/cmdbx /sync /bku:control.bku /wipe " + Password);
            // The type is back to MOTHER, but the mode was never set to suspended, so the wipe is
            // refused.
            Assert.Contains("System Must Be In Suspended Mode First", wipe.Output);
        }

        [Fact]
        public void CmdbxSyncCsvImportsNewMachinesIntoTheGroup()
        {
            Install();
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "OLD1", entity_type = "windows" });
            string csv = Path.Combine(dir, "machines.csv");
            // Rows of the CSV, in order: SRV1 is added, LNX1 becomes a Unix machine through its
            // Linux subtype, the second SRV1 repeats a name, OLD1 is already stored, and BOX1 has
            // a type that is not known.
            File.WriteAllText(csv, "NAME,TYPE,SUBTYPE,OS,DESCRIPTION\nSRV1,Windows,,Windows Server 2019,file server\nLNX1,unix,Linux,Ubuntu Linux,web\nSRV1,Windows,,,again\nOLD1,Windows,,,\nBOX1,toaster,,,\n");

            var r = TorlaTix("/cmdbx /sync /csv:machines.csv /group:LAB " + Password);
            Assert.Contains("ADDED. Windows Machine: SRV1", r.Output);
            Assert.Contains("IGNORED. OLD1 already exists", r.Output);
            using (var context = PelvatraAtlas_COPIA.GetDbContext())
            {
                var srv = Assert.IsAssignableFrom<WindowServerTable>(PelvatraAtlas_COPIA.Get<EntityTable>(context, e => e.name == "SRV1"));
                Assert.Equal("LAB", srv.network_group);
                Assert.Equal("file server", srv.description);
                // The checksum is stored as 32 characters, the length of an MD5 digest written in
                // hex.
                Assert.Equal(32, srv.record_header.md5_checksum.Length);
            }
            Assert.IsAssignableFrom<UnixServerTable>(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "LNX1"));
            // The unknown type "toaster" leaves no row behind.
            Assert.Null(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "BOX1"));
            // the imported nodes have their entity types, on which a dynamic monitoring group selects
            Assert.Equal("unix", PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "LNX1").entity_type);
            PelvatraAtlas_COPIA.Add(new MonitoringGroupTable { uuid = Guid.NewGuid(), name = "&MG_BY_TYPE", dynamic = true, node_type = "Windows Machine,Linux" });
            // The dynamic group selects on node type: "Windows Machine" takes SRV1 and OLD1, and
            // "Linux" takes LNX1, all returned sorted by name.
            Assert.Equal(new[] { "LNX1", "OLD1", "SRV1" }, "&MG_BY_TYPE".GetNodesOfMonitoringGroup());

            // A header without the expected columns makes the whole file invalid.
            File.WriteAllText(csv, "NAME,OS\nSRV2,Windows\n");
            Assert.Contains("File content is invalid", TorlaTix("/cmdbx /sync /csv:machines.csv " + Password).Output);
        }

        [Fact]
        public void CmdbxRedundantListsMachinesOfOneNetbiosNameAndMergesThem()
        {
            Install();
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "WEB1", NETBIOS = "WEB1", entity_type = "windows" });
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "WEB1.corp.local", NETBIOS = "WEB1", entity_type = "windows", domain = "CORP", alternative_ipaddress = "10.0.0.11" });
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "WEB2", NETBIOS = "WEB2", entity_type = "windows" });

            TorlaTix("/cmdbx /redundant /list /csv:redundant.csv " + Password);
            // Only WEB1 has two machines with the same NETBIOS name, so WEB2 gets no row. The list
            // of names is quoted because it contains a comma, and the header text is compared
            // exactly as the tool writes it.
            Assert.Equal(new[] { "Name,Redudant", "WEB1,\"WEB1,WEB1.corp.local\"" }, File.ReadAllLines(Path.Combine(dir, "redundant.csv")));
            Assert.NotNull(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "WEB1.corp.local"));

            // /simulate only reports the merge: the second machine still exists and WEB1 has no
            // domain yet.
            Assert.Contains("Would merge WEB1.corp.local into WEB1", TorlaTix("/cmdbx /redundant /simulate " + Password).Output);
            Assert.NotNull(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "WEB1.corp.local"));
            Assert.Null(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "WEB1").domain);

            // /merge copies domain and alternative_ipaddress from WEB1.corp.local into WEB1, then
            // deletes WEB1.corp.local; WEB2 is not touched.
            Assert.Contains("Merged WEB1.corp.local into WEB1", TorlaTix("/cmdbx /redundant /merge " + Password).Output);
            Assert.Null(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "WEB1.corp.local"));
            var web1 = PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "WEB1");
            Assert.Equal("CORP", web1.domain);
            Assert.Equal("10.0.0.11", web1.alternative_ipaddress);
            Assert.NotNull(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "WEB2"));
        }

        [Fact]
        public void RelatorRestoreMatchingNoRelatorStartsNoBackupTool()
        {
            Install();
            // NOPE* matches no relator, so the restore stops before the backup step that the next
            // assert checks for.
            var r = TorlaTix("/relator /restore_engine /name:NOPE* /bku:control.bku " + Password);
            Assert.Contains("No matching Relator is found (NOPE*)", r.Output);
            Assert.DoesNotContain("Restore Relator Generator Settings", r.Output);
        }

        [Fact]
        public void PurgePerformanceHandsOnToAOFPurge()
        {
            Install();
            // AOFPurge is the Forecaster's: it lies in the Forecaster's home and purges its database, not the Omega one
            string aof = Home("PELVATRA_OMEGA_FORECASTER", "aof");
            Copy(Path.GetDirectoryName(aof), "AOFPurge.exe");
            Assert.True(AOF_COPIA.Initialize(AOF_DBType.SQLite, AOF_COPIA.GetSqliteJson(aof), null) && AOF_COPIA.CheckDatabase());
            // The datastore has keep_raw_sharding 2. The raw rows are 5, 3, 1 and 0 days old, each
            // one minute more, and the metric holds the age in days.
            AOF_COPIA.Add(new DataStoreTable { name = "DS1", keep_raw_sharding = 2, datastorecustomintervals = new List<DataStoreCustomIntervalTable>() });
            var now = DateTime.UtcNow;
            AOF_COPIA.Add(new PerfDataMotherTable
            {
                machine = "SRV1", perf_object = "Memory", perf_counter = "Page Faults/sec", datastore = "DS1",
                perfdatadaughterraws = new[] { 5, 3, 1, 0 }.Select(d => new PerfDataDaughterRawTable { metric = d, snap_time_utc = now.AddDays(-d).AddMinutes(-1) }).ToList()
            });

            var r = TorlaTix("/purge /performance /datastore:DS1 " + Password);
            Assert.Equal(0, r.Code);
            // Two rows are purged: the asserts show that the rows 5 and 3 days old go, and the
            // ones 1 and 0 days old stay.
            Assert.Contains("PURGED 2 rows (PELVATRA_FORECASTER_PRD_DAUGHTER_RAW)", r.Output);
            Assert.Equal(new double[] { 0, 1 }, AOF_COPIA.Get<PerfDataMotherTable>(m => m.machine == "SRV1").perfdatadaughterraws.Select(d => d.metric).OrderBy(d => d));
        }

        [Fact]
        public void CpuLimitAndFreeMonitoringSetWhatTheExecutorAndTheSetupUse()
        {
            Install();
            // Without a password the command is refused.
            Assert.Equal(1, TorlaTix("/cpu_limit /total:70 /process:20").Code);
            // A total of 170 is refused, even with the right password.
            Assert.Equal(1, TorlaTix("/cpu_limit /total:170 " + Password).Code);
            Assert.Equal(1, TorlaTix("/pelvatra_free_monitoring /disable /Pelvatra_Password:guess").Code);
            // None of the three refused calls changed the generator config or the free-monitoring
            // setting.
            Assert.DoesNotContain("CPU_USAGE", File.ReadAllText(Path.Combine(dir, "PelmeRo.exe.config")));
            Assert.Null(Setting(DrareVel.Constants.PelvatraFreeMonitoring));

            Assert.Equal(0, TorlaTix("/cpu_limit /total:70 /process:20 " + Password).Code);
            // SelvaNix reads its limits from the generator's PelmeRo.exe.config, which keeps its type
            var settings = DrareVel.Utilities.GetExternalConfiguration(Path.Combine(dir, "PelmeRo.exe.config")).AppSettings.Settings;
            // The null-conditional gives null for a missing key, so the assert also proves that
            // "type" was kept when the two limits were written.
            Assert.Equal(new[] { "MOTHER", "70", "20" }, new[] { "type", "SYSTEM_CPU_USAGE_LIMIT", "PROCESS_CPU_USAGE_THROTTLE" }.Select(k => settings[k]?.Value));

            Assert.Contains("Pelvatra Free Auto-Monitoring: Disabled", TorlaTix("/pelvatra_free_monitoring /disable " + Password).Output);
            Assert.Equal("0", Setting(DrareVel.Constants.PelvatraFreeMonitoring));
        }

        [Fact]
        public void IntegrityWritesItsFindingsIntoAZip()
        {
            Install();
            // the shared tables and the event console lie in the alert manager's database
            string aam = Home("PELVATRA_ALERT_MECHANISM", "aam");
            // These layers are re-pointed from omega.db to aam.db, so the rows added below land
            // where the integrity check reads shared tables and events; the Omega layer stays on
            // omega.db.
            Assert.True(PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraAtlas_COPIA.GetSqliteJson(aam), null) && PelvatraAtlas_COPIA.CheckDatabase());
            Assert.True(AAM_COPIA.Initialize(AAM_DBType.SQLite, AAM_COPIA.GetSqliteJson(aam), null) && AAM_COPIA.CheckDatabase());
            Assert.True(PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, PelvatraGSO_COPIA.GetSqliteJson(aam), null) && PelvatraGSO_COPIA.CheckDatabase());
            PelvatraAtlas_COPIA.Add(new NetworkGroupTable { uuid = Guid.NewGuid(), name = "LAN", azure = "AZ1" });
            AAM_COPIA.Add(new AAM_DATA.Models.EventConsoleTable { uuid = Guid.NewGuid(), Relator = "Monitor", Machine = "SRV1", Rule = "CPU", Status = 0 });
            // a relator of fewer than five nodes on a fixed schedule, with a rule of a tool set that is not installed
            Guid rel = Guid.NewGuid();
            PelvatraOmega_COPIA.Add(new TorsaTor.Models.OmegaRelatorTable
            {
                uuid = rel, name = "FIXED",
                omegarelatorrules = new List<TorsaTor.Models.OmegaRelatorRuleTable> { new TorsaTor.Models.OmegaRelatorRuleTable { uuid = Guid.NewGuid(), mother_uuid = rel, rule = "XYZ_CPU", assembly_prefix = "XYZ" } },
                omegarelatorschedules = new List<TorsaTor.Models.OmegaRelatorScheduleTable> { new TorsaTor.Models.OmegaRelatorScheduleTable { uuid = Guid.NewGuid(), mother_uuid = rel, start_time = "08:00:00", repeat_every = 1, repeat_until = "23:59:59" } }
            });

            var r = TorlaTix("/integrity /exclude_runtime_data");
            Assert.Equal(0, r.Code);
            Assert.Contains("Pending Event# = 1 (<100)", r.Output);
            Assert.Contains("LAN - Network Group uses UNDEFINED Azure Credential: AZ1", r.Output);
            Assert.Contains("All Relators use Dynamic Scheduling", r.Output);
            // No null reference reached the output while the uninstalled rule was checked.
            Assert.DoesNotContain("Object reference not set", r.Output);
            // Single proves that exactly one integrity zip was written into LOGS.
            string zip = Directory.GetFiles(Path.Combine(dir, "LOGS"), "*.Integrity.*.zip").Single();
            using (var archive = ZipFile.OpenRead(zip))
            using (var reader = new StreamReader(Assert.Single(archive.Entries).Open()))
            {
                string report = reader.ReadToEnd();
                Assert.StartsWith("TestCase,TestGroup,Severity,Location,ObjectName,Keywords,Description", report);
                // Network Group findings are reported as errors, and the keyword field is quoted
                // because it contains commas.
                Assert.Contains("Error,Network Group,LAN,\"CMDB-X,Network Group,Azure Credential\",Network Group use UNDEFINED Azure Credential: AZ1", report);
            }
        }
    }
}
