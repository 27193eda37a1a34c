/*
 * Tests command-line tools in three ways. NorsaRio runs under mono from a copy of the build
 * output, with a SQLConfig.xml the test writes. NortaRel's private static steps are invoked by
 * reflection on SQLite databases. PririTra and TalvaNo run against a site the test builds in its
 * temporary folder, whose homes are registered as HOME_PATH@alias registry values. Each instance
 * owns a GUID-named folder that is removed on dispose, and the registry values are removed in
 * finally blocks so a failing test leaves no alias behind. Assertions read process output and exit
 * codes, then open the SQLite files through the *_COPIA classes to check the rows written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using AAM_DAL;
using AAM_DATA.Models;
using JalroRio;
using ObnoLia;
using ZalriLix;
using AOF_DAL;
using QuaroVia.Models;
using TorsaTor.Models;
using Xunit;

namespace Backend.Tests
{
    // Command-line tools: 094 NorsaRio (XML DataSet -> SQL Server table), 190 NortaRel (test load generator)
    // and 071 PririTra (demo site generator).
    public class ToolsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "tools-" + Guid.NewGuid().ToString("N"));

        public ToolsTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>
        /// A DataSet schema template whose {0} receives the xs:element definitions of the tables
        /// through string.Format in WriteDataSet. string.Format treats every brace as a
        /// placeholder, so the template must contain no other braces.
        /// </summary>
        const string Schema = "<xs:schema id=\"NewDataSet\" xmlns=\"\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\">"
            + "<xs:element name=\"NewDataSet\" msdata:IsDataSet=\"true\"><xs:complexType><xs:choice minOccurs=\"0\" maxOccurs=\"unbounded\">{0}</xs:choice></xs:complexType></xs:element></xs:schema>";

        // NorsaRio reads SQLConfig.xml beside itself: it runs from a copy of out/ in the test folder.
        (int Code, string Output) NorsaRio(string sqlConfig, string args)
        {
            // Every .dll and every file whose name starts with NorsaRio.exe are copied over
            // existing copies, so each call refreshes the folder the tool runs from.
            foreach (string f in Directory.GetFiles(Run.Out).Where(f => f.EndsWith(".dll") || Path.GetFileName(f).StartsWith("NorsaRio.exe")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)), true);
            File.WriteAllText(Path.Combine(dir, "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION>" + sqlConfig + "</SQL_SERVER_CONFIGURATION>");
            var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(dir, "NorsaRio.exe") + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir };
            // MONO_IOMAP=all makes Mono map Windows-style separators and case differences in the
            // paths the tool opens.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                // Standard error is read asynchronously while standard output is drained, so
                // neither pipe can fill up and block the child. The two are returned joined,
                // output first.
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output + err.Result);
            }
        }

        /// <summary>
        /// Returns the path so a test can pass it straight on as the tool's file argument.
        /// </summary>
        string WriteDataSet(string name, string tables, string rows)
        {
            string path = Path.Combine(dir, name);
            // The file is the NewDataSet root holding the inline schema, followed by the row
            // elements.
            File.WriteAllText(path, "<NewDataSet>" + string.Format(Schema, tables) + rows + "</NewDataSet>");
            return path;
        }

        /// <summary>
        /// ID is an auto-increment int, NAME a string of at most 40 characters, and WHEN an
        /// optional dateTime. The second row in the first test leaves WHEN out.
        /// </summary>
        const string T1 = "<xs:element name=\"T1\"><xs:complexType><xs:sequence>"
            + "<xs:element name=\"ID\" msdata:AutoIncrement=\"true\" msdata:AutoIncrementSeed=\"1\" type=\"xs:int\" />"
            + "<xs:element name=\"NAME\" minOccurs=\"0\"><xs:simpleType><xs:restriction base=\"xs:string\"><xs:maxLength value=\"40\"/></xs:restriction></xs:simpleType></xs:element>"
            + "<xs:element name=\"WHEN\" type=\"xs:dateTime\" minOccurs=\"0\" /></xs:sequence></xs:complexType></xs:element>";

        [Fact]
        public void NorsaRioReadsTheDataSetAndStopsAtTheSqlServerConnection()
        {
            string xml = WriteDataSet("T1.xml", T1, "<T1><ID>1</ID><NAME>alpha</NAME><WHEN>2026-01-01T00:00:00</WHEN></T1><T1><ID>2</ID><NAME>beta</NAME></T1>");
            // no SQL Server here: a closed local port, a short timeout
            var r = NorsaRio("<SQL_TYPE>SQLServer</SQL_TYPE><SQL_SERVER>localhost,1</SQL_SERVER><SQL_DATABASE>OMEGA</SQL_DATABASE><CONNECTION_STRING_EXTRA>;Connect Timeout=2</CONNECTION_STRING_EXTRA>", "/table:dbo.T1 " + xml);
            // The tool prints the connection string it builds from SQL_SERVER and SQL_DATABASE.
            // Port 1 on localhost has no server, and Connect Timeout=2 makes the open fail
            // quickly.
            Assert.Contains("Data Source=localhost,1;Initial Catalog=OMEGA", r.Output);
            Assert.Contains("The underlying provider failed on Open", r.Output);
            Assert.DoesNotContain("Successfully created SQL table", r.Output);
            // A Unix exit status keeps only the low byte: 9999 is 0x270F, and 0x270F & 0xFF =
            // 0x0F, so the test expects 15.
            Assert.Equal(9999 & 0xFF, r.Code);
        }

        [Fact]
        public void NorsaRioRefusesOtherDatabasesAndBadDataSets()
        {
            string sqlite = "<SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" + Path.Combine(dir, "omega.db") + "</SQL_DATABASE>";
            // The same SQLite configuration yields three different messages, so the file-existence
            // and table-count checks run before the database-type check. Only a readable
            // single-table file reaches the SQL Server refusal, and all three refusals exit with
            // 1.
            var r = NorsaRio(sqlite, WriteDataSet("T1.xml", T1, "<T1><ID>1</ID></T1>"));
            Assert.Contains("Only SQL Server is supported", r.Output);
            Assert.Equal(1, r.Code);

            // Renaming the quoted name gives a second table T2 with the same columns, and the rows
            // put one record in each table.
            string two = WriteDataSet("TWO.xml", T1 + T1.Replace("\"T1\"", "\"T2\""), "<T1><ID>1</ID></T1><T2><ID>1</ID></T2>");
            r = NorsaRio(sqlite, two);
            Assert.Contains("Multiple data tables are not supported", r.Output);
            Assert.Equal(1, r.Code);

            // A path in the test folder that is never written.
            r = NorsaRio(sqlite, Path.Combine(dir, "none.xml"));
            Assert.Contains("File not exist", r.Output);
            Assert.Equal(1, r.Code);
        }

        [Fact]
        public void NorsaRioCreateStatementFollowsTheDataSetColumns()
        {
            // The tool is loaded into the test process, so its private GetTableCreateString can
            // run on static globals set directly, with no database or input file.
            var asm = Assembly.LoadFrom(Path.Combine(Run.Out, "NorsaRio.exe"));
            Type globals = asm.GetType("NorsaRio.GlobalVariables");
            var table = new DataTable("T");
            var id = table.Columns.Add("ID", typeof(long));
            // Seed 10 and step 5 are expected as IDENTITY(10,5), and AllowDBNull false as NOT
            // NULL. The other columns keep the DataColumn default of allowing null, so they get no
            // NOT NULL.
            id.AutoIncrement = true; id.AutoIncrementSeed = 10; id.AutoIncrementStep = 5; id.AllowDBNull = false;
            table.Columns.Add("NAME", typeof(string)).MaxLength = 40;
            // A ] inside a bracketed SQL Server name is doubled, so this column must come out as
            // [NOTE]]X].
            table.Columns.Add("NOTE]X", typeof(string));
            table.Columns.Add("AT", typeof(DateTime));
            table.Columns.Add("VALUE", typeof(double));
            globals.GetField("g_dataTable").SetValue(null, table);
            // The name is split at the dot and each part is bracketed with its space kept: DBO.MY
            // TABLE becomes [DBO].[MY TABLE].
            globals.GetField("g_TableName").SetValue(null, "DBO.MY TABLE");

            string sql = (string)asm.GetType("NorsaRio.Program").GetMethod("GetTableCreateString", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            // Runs of spaces are collapsed and the lines trimmed, so only the tokens and their
            // order are compared, not the tool's padding.
            string[] lines = sql.Split('\n').Select(l => System.Text.RegularExpressions.Regex.Replace(l, " +", " ").Trim()).ToArray();
            // long maps to bigint, a string with MaxLength 40 to nvarchar(40), an unlimited string
            // to nvarchar(max), DateTime to datetime2 and double to float. Every column line
            // except the last ends with a comma.
            Assert.Equal(new[] { "CREATE TABLE [DBO].[MY TABLE](", "[ID] bigint IDENTITY(10,5) NOT NULL ,", "[NAME] nvarchar(40) ,",
                "[NOTE]]X] nvarchar(max) ,", "[AT] datetime2 ,", "[VALUE] float", ")" }, lines);
        }

        // NortaRel's steps after its service check (the Windows service manager is absent under Mono), on SQLite.
        static readonly Type NortaRel = Assembly.LoadFrom(Path.Combine(Run.Out, "NortaRel.exe")).GetType("NortaRel.Program");

        /// <summary>
        /// Step and Set find private static members by name. GetMethod and GetField return null for
        /// a wrong name, so a typo shows up as a NullReferenceException.
        /// </summary>
        static void Step(string name) => NortaRel.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        static void Set(string name, object value) => NortaRel.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

        [Fact]
        public void NortaRelLoadsTestNodesRelatorsAndEventsAndClearsThemAgain()
        {
            // Three separate SQLite files in the test folder are initialised and checked before
            // any step writes to them.
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(dir, "omega.db")), null));
            Assert.True(PelvatraOmega_COPIA.CheckDatabase());
            Assert.True(PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraAtlas_COPIA.GetSqliteJson(Path.Combine(dir, "atlas.db")), null));
            Assert.True(PelvatraAtlas_COPIA.CheckDatabase());
            Assert.True(AAM_COPIA.Initialize(AAM_DBType.SQLite, AAM_COPIA.GetSqliteJson(Path.Combine(dir, "aam.db")), null));
            Assert.True(AAM_COPIA.CheckDatabase());
            // The steps read these static fields: 5 nodes, 2 relators, 20 events, and localhost as
            // the one real machine. Each value is cast to match its field's type.
            Set("g_iNodeCount", 5);
            Set("g_iRelatorCount", 2);
            Set("g_iEventsOnly", (int?)20);
            Set("g_RealMachines", new[] { "localhost" });

            // ClearRelator runs before AddRelators, so the relators checked below are exactly the
            // two that this run adds.
            foreach (string step in new[] { "PrepareSLARule", "PrepareDownRule", "PrepareSLARule", "ClearRelator", "AddCMDBXNodes", "AddMonitoringGroup", "AddRelators", "AddEvents" })
                Step(step);

            using (var db = PelvatraOmega_COPIA.GetDbContext())
            {
                // the shipped test rules; a second run replaces the rule of the same name
                Assert.Equal(new[] { "NDE_API_CONNECT", "SLA_DOUBLE_CHECK" }, db.omegabaselinerules.Select(m => m.name).OrderBy(m => m).ToArray());
                // NDE_API_CONNECT is stored as the down-rule type, which PrepareDownRule adds.
                Assert.IsAssignableFrom<OmegaRuleDownTable>(db.omegabaselinerules.Single(m => m.name == "NDE_API_CONNECT"));
                var relators = db.omegarelators.Include("omegarelatorschedules").Include("omegarelatorrules").OrderBy(m => m.name).ToList();
                Assert.Equal(new[] { "REL_TEST_000001", "REL_TEST_000002" }, relators.Select(m => m.name).ToArray());
                Assert.All(relators, m => Assert.True(m.testmode));
                var schedule = relators[0].omegarelatorschedules.Single();
                // The first relator repeats every 3 hours and runs the NDE_API_CONNECT rule.
                Assert.Equal((int)TellaVo.RelatorSchedule.Interval_Unit.HOUR, schedule.repeat_every_unit);
                Assert.Equal(3, schedule.repeat_every);
                Assert.Equal("NDE_API_CONNECT", relators[0].omegarelatorrules.Single().rule);
            }
            using (var db = PelvatraAtlas_COPIA.GetDbContext())
            {
                // Only WindowServerTable entities are loaded, with their licensed products. Each
                // must name localhost and carry exactly one product entry.
                var nodes = db.entitys.OfType<WindowServerTable>().Include("entitylicensedproducts").ToList();
                Assert.Equal(5, nodes.Count);
                Assert.All(nodes, m => Assert.Equal("localhost", m.NETBIOS));
                Assert.All(nodes, m => Assert.Equal("Pelvatra Omega Baseline", m.entitylicensedproducts.Single().Vendor));
                Assert.Equal(1, db.monitoringgroups.Count(m => m.name == "&MG_TEST_ALL_WINDOWS"));
            }
            using (var db = AAM_COPIA.GetDbContext())
            {
                // 20 events over 5 nodes x 2 relators: 2 per pair, spread over the last 60 days
                var events = db.eventconsoles.Include("eventinstances").ToList();
                // The 20 events come out as 10 console rows, one per node and relator pair. Each
                // row holds its instances, and the range accepts 2 or 3 per row.
                Assert.Equal(10, events.Count);
                Assert.All(events, m => Assert.InRange(m.eventinstances.Count, 2, 3));
                Assert.All(events, m => Assert.Equal((int)AAMCommon.AAM_Console_Event_Status.RESOLVED, m.Status));
                var first = events.SelectMany(m => m.eventinstances).Min(m => m.AlertTimeUtc);
                // The earliest alert must lie about 60 days back, with a day of margin on either
                // side.
                Assert.InRange(first, DateTime.UtcNow.AddDays(-61), DateTime.UtcNow.AddDays(-59));
            }

            // The clear steps run after loading, showing they remove what the load added and leave
            // the relator and event tables empty.
            Step("ClearRelator");
            Step("ClearEvents");
            using (var db = PelvatraOmega_COPIA.GetDbContext())
                Assert.Empty(db.omegarelators.ToList());
            using (var db = AAM_COPIA.GetDbContext())
                Assert.Empty(db.eventconsoles.ToList());
        }

        [Fact]
        public void NortaRelShowsUsageOnABadArgument()
        {
            // The third argument is the working folder. A non-numeric node count must produce the
            // usage text, not an unhandled exception.
            var r = Run.Program("NortaRel.exe", "/nodes=many", dir);
            Assert.Contains("Usage: NortaRel.exe [/nodes=nnn]", r.Output);
            Assert.DoesNotContain("Unhandled Exception", r.Output);
        }

        [Fact]
        public void TalvaNoShowsUsageOnHelpAndLeavesTheExportFolder()
        {
            // on a site it can export, the export path and alias come before the help switch: the help stops the tool
            // before the export clears that path's JSON folders
            string alias = "TLV" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            try
            {
                // The site and its registry homes are built first, so the tool meets a valid alias
                // before it reaches /help.
                PririTraSite(alias);
                // TalvaNo runs from the site folder, and its path and alias arguments point back
                // at that same site.
                File.Copy(Path.Combine(Run.Out, "TalvaNo.exe"), Path.Combine(dir, "TalvaNo.exe"), true);
                // A JSON file is placed where the export would clear it, and it must still exist
                // after the run.
                string kept = Path.Combine(dir, "JSON", "Omega", "gso.json");
                Directory.CreateDirectory(Path.GetDirectoryName(kept));
                File.WriteAllText(kept, "[]");
                var r = Run.Program(Path.Combine(dir, "TalvaNo.exe"), "/path=" + dir + " /engine_alias=" + alias + " /help", dir);
                Assert.Contains("Usage: TalvaNo.exe [/help | /?]", r.Output);
                // The output is the assertion message, so a failure shows what the tool printed.
                Assert.True(File.Exists(kept), r.Output);
            }
            finally
            {
                // RemoveHomes in finally deletes the alias values even when an assertion fails.
                RemoveHomes(alias);
            }
        }

        // PririTra fills an installed site: the Omega database beside it, the Alert Mechanism and Forecaster homes
        // (HOME_PATH@<engine alias> in the registry) with their databases and WO folders. The site is set up here
        // the way the setup program leaves it: empty tables and the baseline rules its relators run.
        void PririTraSite(string alias)
        {
            // PririTra.exe and every library are copied into the site folder so the tool runs
            // beside the files it reads.
            foreach (string f in Directory.GetFiles(Run.Out).Where(f => f.EndsWith(".dll") || Path.GetFileName(f).StartsWith("PririTra.exe")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)), true);
            foreach (string home in new[] { "aam", "aof" })
            {
                Directory.CreateDirectory(Path.Combine(dir, home, "WO"));
                // The aam home is registered under the alert-mechanism key and the aof home under
                // the forecaster key, each with its own WO folder.
                string key = home == "aam" ? "PELVATRA_ALERT_MECHANISM" : "PELVATRA_OMEGA_FORECASTER";
                using (var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Pelvatra\" + key))
                    k.SetValue("HOME_PATH@" + alias, Path.Combine(dir, home));
            }
            // Each entry is folder|database: the root gets omega.db, while aam and aof get their
            // own databases. Every SQLConfig.xml points SQLite at the database in its own folder.
            foreach (var db in new[] { ".|omega.db", "aam|aam.db", "aof|aof.db" }.Select(m => m.Split('|')))
                File.WriteAllText(Path.Combine(dir, db[0], "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" + Path.Combine(dir, db[0], db[1]) + "</SQL_DATABASE></SQL_SERVER_CONFIGURATION>");
            // Atlas, AAM and GSO all use aam.db, so their tables share one file, while Omega and
            // AOF each have a file of their own.
            string aam = Path.Combine(dir, "aam", "aam.db");
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(dir, "omega.db")), null) && PelvatraOmega_COPIA.CheckDatabase());
            Assert.True(PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraAtlas_COPIA.GetSqliteJson(aam), null) && PelvatraAtlas_COPIA.CheckDatabase());
            Assert.True(AAM_COPIA.Initialize(AAM_DBType.SQLite, AAM_COPIA.GetSqliteJson(aam), null) && AAM_COPIA.CheckDatabase());
            Assert.True(PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, PelvatraGSO_COPIA.GetSqliteJson(aam), null) && PelvatraGSO_COPIA.CheckDatabase());
            Assert.True(AOF_COPIA.Initialize(AOF_DBType.SQLite, AOF_COPIA.GetSqliteJson(Path.Combine(dir, "aof", "aof.db")), null) && AOF_COPIA.CheckDatabase());
            // One SLA rule and two performance rules, each with fresh GUIDs, form the baseline.
            // The custom-rules test expects a no-generator message for the SLA rule.
            PelvatraOmega_COPIA.Add(new OmegaRuleSLATable { uuid = Guid.NewGuid(), name = "NDE_CONNECTIVITY", rule_type = Guid.NewGuid(), application = "Network" });
            foreach (string rule in new[] { "PRF_CPU_OVERLOAD", "PRF_RAM_SHORTAGE" })
                PelvatraOmega_COPIA.Add(new OmegaRulePerfTable { uuid = Guid.NewGuid(), name = rule, rule_type = Guid.NewGuid(), application = "Windows" });
        }

        void RemoveHomes(string alias)
        {
            // OpenSubKey returns null for a missing key, hence the ?. operator. DeleteValue with
            // false does not throw for a missing value, so cleanup works even if setup stopped
            // part way.
            foreach (string key in new[] { "PELVATRA_ALERT_MECHANISM", "PELVATRA_OMEGA_FORECASTER" })
                using (var k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Pelvatra\" + key, true))
                    k?.DeleteValue("HOME_PATH@" + alias, false);
        }

        (int Code, string Output) PririTra(string args)
        {
            // The same launch as NorsaRio, but from the site folder that PririTraSite filled.
            var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(dir, "PririTra.exe") + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output + err.Result);
            }
        }

        [Fact]
        public void PririTraFillsTheDemoSiteAndWritesItsHistory()
        {
            // The random six-character suffix gives each run its own registry value names.
            string alias = "TDG" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            try
            {
                PririTraSite(alias);
                // Counts the hours from yesterday 00:00 until now, rounded up; at 10:30 that is
                // ceil(34.5) = 35. Taken before and after the run, it bounds the work-order count
                // even if the clock passes an hour mid-run.
                Func<int> hoursSinceYesterday = () => (int)Math.Ceiling((DateTime.Now - DateTime.Today.AddDays(-1)).TotalHours);
                int before = hoursSinceYesterday();
                // lookback 1 and interval 60 ask for one day back at 60-minute steps.
                var r = PririTra("/engine_alias:" + alias + " /lookback:1 /interval:60");
                Assert.Contains("IMPORTED SQL table: VALNEVO_OMEGA_RELATOR", r.Output);
                Assert.DoesNotContain("Unhandled Exception", r.Output);
                Assert.DoesNotContain("No data generator defined", r.Output);

                using (var db = PelvatraAtlas_COPIA.GetDbContext())
                {
                    // The demo machines and groups are read back from aam.db, which the Atlas
                    // database shares.
                    Assert.Equal(49, db.entitys.Count(m => m.entity_type == "windows"));
                    Assert.Equal(new[] { "&MG_DEMO_NETWORK", "&MG_DEMO_WASH_SERVERS" }, db.monitoringgroups.Select(m => m.name).OrderBy(m => m).ToArray());
                }
                using (var db = PelvatraOmega_COPIA.GetDbContext())
                    Assert.Equal(2, db.omegarelators.Count());
                // the built-in test rules are saved as a template beside the program
                Assert.Contains("PRF_CPU_OVERLOAD", File.ReadAllText(Path.Combine(dir, "TDG.json.tmpl")));

                // one Forecaster work order an hour since yesterday 00:00, each with the counters of every relator's machines
                var aof = Directory.GetFiles(Path.Combine(dir, "aof", "WO"));
                Assert.InRange(aof.Length, before, hoursSinceYesterday());
                // aof[0] is any one of the files. Each work order is expected to name a demo
                // server and the processor counter.
                string wo = File.ReadAllText(aof[0]);
                Assert.Contains("570_WASH_1ST_FLR_SERVER_0_", wo);
                Assert.Contains("<COUNTER>%Processor Time</COUNTER>", wo);
                // the network device is down 08:00-09:30 and 15:00-15:10 every day: events for the Alert Mechanism at 08:00, 09:00, 15:00
                var aam = Directory.GetFiles(Path.Combine(dir, "aam", "WO"), alias + "_*.WO").Select(File.ReadAllText).ToList();
                // Only files named with the alias prefix and the .WO suffix are read. One must be
                // for the network device's address under REL_DEMO_NETWORK.
                Assert.Contains(aam, m => m.Contains("<MACHINE>192.168.2.1</MACHINE>") && m.Contains("<RELATOR>REL_DEMO_NETWORK</RELATOR>"));
                // Yesterday's three event hours give at least 3 files, and today's hours that have
                // already passed can add up to three more.
                Assert.InRange(aam.Count, 3, 6);
            }
            finally { RemoveHomes(alias); }
        }

        [Fact]
        public void PririTraTakesItsTestRulesFromTDGJsonWithSlotsOverMidnight()
        {
            string alias = "TDG" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            try
            {
                // A site without TDG.json uses the built-in rules. Writing the file here replaces
                // them with this single rule.
                PririTraSite(alias);
                // only the CPU rule has a generator; it breaks from 22:00 over midnight to 02:00 on one server
                File.WriteAllText(Path.Combine(dir, "TDG.json"), "[{ \"vendor\": \"Pelvatra Omega Baseline\", \"rule\": \"PRF_CPU_OVERLOAD\", "
                    + "\"summary_broken\": \"CPU of $MACHINE$ at $VALUE$\", \"message_broken\": \"CPU = $VALUE$\", "
                    + "\"events\": [{ \"machines\": [\"570_WASH_3RD_FLR_SERVER_0_3\"], \"event_times\": [{ \"start_event_time\": \"22:00\", \"end_event_time\": \"02:00\" }], \"value\": 97 }], "
                    + "\"perfdata\": [{ \"perf_object\": \"Processor\", \"perf_counter\": \"% Processor Time\", \"perf_instance\": \"_Total\", \"averval\": 10, \"minval\": 5, \"maxval\": 5 }] }]");
                var r = PririTra("/engine_alias:" + alias + " /lookback:1 /interval:60");
                Assert.Contains("*** No data generator defined for Rule 'NDE_CONNECTIVITY'", r.Output);

                var events = Directory.GetFiles(Path.Combine(dir, "aam", "WO"), alias + "_*.WO").Select(File.ReadAllText).ToList();
                // Every event file carries the summary template with $MACHINE$ and $VALUE$ filled
                // in, the value written with two decimals.
                Assert.All(events, m => Assert.Contains("<SUMMARY>CPU of 570_WASH_3RD_FLR_SERVER_0_3 at 97.00</SUMMARY>", m));
                // EVENT_TIME is parsed and converted to local time before the hour is taken,
                // because the slot times are local: 22:00 to 02:00 gives hours 22, 23, 0 and 1.
                var hours = events.Select(m => DateTime.Parse(System.Text.RegularExpressions.Regex.Match(m, "<EVENT_TIME>([^<]+)</EVENT_TIME>").Groups[1].Value).ToLocalTime().Hour).Distinct().OrderBy(h => h).ToArray();
                Assert.Equal(new[] { 0, 1, 22, 23 }, hours);
                // while broken the server reports the event's value, otherwise the counter's fixed value
                var aof = Directory.GetFiles(Path.Combine(dir, "aof", "WO")).Select(File.ReadAllText).ToList();
                // Work orders containing 97 match the event files one for one. Every work order
                // also contains a 5 from the machines that stay at the counter's fixed value.
                Assert.Equal(events.Count, aof.Count(m => m.Contains("<METRIC>97</METRIC>")));
                Assert.All(aof, m => Assert.Contains("<METRIC>5</METRIC>", m));
            }
            finally { RemoveHomes(alias); }
        }
    }
}
