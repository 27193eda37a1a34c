/*
 * Exercises the Forecaster stack on SQLite. Each test points AOF_COPIA's static settings at a
 * fresh database file in its own temporary folder. It then checks one of the following: table
 * creation and a mother/daughter round trip, AOFMain storing work orders that AOFTestData
 * generated, AOFTestData's machine batching, AOFPurge retention, JSON export and import of data
 * stores and bookmarks, or AOFSvc restarting AOFMain. External programs run under mono with
 * MONO_IOMAP=all, and results are read back through AOF_COPIA or from the programs' output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AOF_DAL;
using AOF_DATA.Models;
using AOFHelper.XferData;
using RalriTor;
using Xunit;

namespace Backend.Tests
{
    // The Forecaster (AOF) stack: 193 AOF_COPIA over 142 (SQLite), the 092 models and their table mapping.
    // AOF_COPIA keeps its settings in statics: one test at a time.
    [Collection("AOF_COPIA")]
    public class ForecasterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, created by
        /// the constructor and removed in Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "aof-" + Guid.NewGuid().ToString("N"));

        public ForecasterTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// A folder that cannot be deleted, for example because a killed process still holds a
        /// file, is left behind rather than failing the test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>
        /// Initialize must precede CheckDatabase. Each call repoints the static settings at a new
        /// file, so the most recent call decides which database later Add, Get and Query use; the
        /// export/import test relies on this to switch from source to target.
        /// </summary>
        string NewSqlite(string name)
        {
            string path = Path.Combine(dir, name);
            Assert.True(AOF_COPIA.Initialize(AOF_DBType.SQLite, AOF_COPIA.GetSqliteJson(path), null));
            Assert.True(AOF_COPIA.CheckDatabase());
            return path;
        }

        [Fact]
        public void SqliteTablesAreCreatedAndADataPointIsReadBack()
        {
            NewSqlite("aof.db");
            using (var context = AOF_COPIA.GetDbContext())
            {
                // sqlite_master lists the tables that CheckDatabase created in the new file.
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Contains("PELVATRA_FORECASTER_PRD_MOTHER", tables);
                Assert.Contains("PELVATRA_FORECASTER_PRD_DAUGHTER_RAW", tables);
                Assert.Contains("PELVATRA_FORECASTER_CONSOLE_BOOKMARK", tables);
                Assert.DoesNotContain(tables, t => t.StartsWith("ARGENT_"));
            }

            // A fixed UTC time lets the read-back compare the timestamp exactly, kind included.
            var t0 = new DateTime(2026, 1, 2, 3, 4, 0, DateTimeKind.Utc);
            var mother = new PerfDataMotherTable
            {
                machine = "SRV1", perf_object = "Processor", perf_counter = "% Processor Time", perf_instance = "_Total",
                perfdatadaughterraws = new List<PerfDataDaughterRawTable> { new PerfDataDaughterRawTable { metric = 42.5, snap_time_utc = t0 } }
            };
            // Two rows are expected: the mother and its one daughter.
            Assert.Equal(2, AOF_COPIA.Add(mother));

            // The daughter comes back through the mother's navigation list, so the check covers
            // the relation mapping as well as both tables.
            var read = AOF_COPIA.Get<PerfDataMotherTable>(m => m.machine == "SRV1" && m.perf_counter == "% Processor Time");
            var point = Assert.Single(read.perfdatadaughterraws);
            Assert.Equal(42.5, point.metric);
            Assert.Equal(t0, point.snap_time_utc);
        }

        /// <summary>
        /// Writes the minimal SQLConfig.xml naming SQLite and the database path. AOFMain is given
        /// the folder through /HOME, and AOFPurge reads the file from its own folder.
        /// </summary>
        void WriteSqlConfig(string home, string db) =>
            File.WriteAllText(Path.Combine(home, "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" + db + "</SQL_DATABASE></SQL_SERVER_CONFIGURATION>");

        [Fact]
        public void TestDataWorkOrdersAreStoredByAOFMainAndABrokenOneIsSetAside()
        {
            string wo = Path.Combine(dir, "WO");
            Directory.CreateDirectory(wo);
            string start = DateTime.UtcNow.AddMinutes(-15).ToString("yyyy-MM-dd HH:mm:ss");
            // Two machines yield two "Successfully saved Work Order file" lines in the generator's
            // output.
            var gen = Run.Program("AOFTestData.exe", "/machines:SRV1,SRV2 /datastore:DS1 \"/start:" + start + "\" /step:10 /sleep:0 /path:" + wo, dir);
            Assert.Equal(2, gen.Output.Split('\n').Count(l => l.StartsWith("Successfully saved Work Order file")));
            // The broken file is written after generation, so it is the only work order expected
            // to be set aside.
            File.WriteAllText(Path.Combine(wo, "broken.xml"), "<WorkOrder><SET>");

            // data stores from the settings: DS1 gets the work orders' points, DS2 none
            string db = NewSqlite("aof.db");
            AOF_COPIA.Add(new DataStoreTable { name = "DS1", datastorecustomintervals = new List<DataStoreCustomIntervalTable>() });
            AOF_COPIA.Add(new DataStoreTable { name = "DS2", datastorecustomintervals = new List<DataStoreCustomIntervalTable>() });
            // The config is written after the data stores exist, so AOFMain opens a database that
            // already holds DS1 and DS2.
            WriteSqlConfig(dir, db);
            var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(Run.Out, "AOFMain.exe") + "\" /HOME:" + dir) { UseShellExecute = false, WorkingDirectory = dir };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                try
                {
                    // Polls once a second, for at most 90 seconds, until no .xml work order
                    // remains. The finally block kills AOFMain whether or not the loop finished.
                    for (int i = 0; i < 90 && Directory.GetFiles(wo, "*.xml").Length > 0; i++)
                        System.Threading.Thread.Sleep(1000);
                }
                finally { p.Kill(); p.WaitForExit(10000); }
            }
            // Only the renamed broken file may remain: every generated work order was consumed and
            // removed.
            Assert.Equal(new[] { "broken.xml.BAD" }, Directory.GetFiles(wo).Select(Path.GetFileName));

            // AOF_COPIA is pointed at the file again before reading back what the AOFMain process
            // wrote into it.
            Assert.True(AOF_COPIA.Initialize(AOF_DBType.SQLite, AOF_COPIA.GetSqliteJson(db), null));
            var mothers = AOF_COPIA.Query<PerfDataMotherTable>(m => m.perf_object == "Processor");
            Assert.Equal(new[] { "SRV1", "SRV2" }, mothers.Select(m => m.machine).OrderBy(m => m));
            foreach (var m in mothers)
            {
                Assert.Equal("DS1", m.datastore);
                // Each mother's stored totals must agree with its daughter rows: the count, the
                // maximum, and the average to 6 decimal places.
                Assert.Equal(m.total, m.perfdatadaughterraws.Count);
                Assert.Equal(m.perfdatadaughterraws.Max(d => d.metric), m.maxval);
                Assert.Equal(m.perfdatadaughterraws.Average(d => d.metric), m.averval.Value, 6);
            }
            // marked used, so that AOFPurge /datastore:* applies its retention
            Assert.True(DateTime.UtcNow - AOF_COPIA.Get<DataStoreTable>(d => d.name == "DS1").last_used_utc < TimeSpan.FromMinutes(5));
            // DS2 received no points, so its last-use time stays null.
            Assert.Null(AOF_COPIA.Get<DataStoreTable>(d => d.name == "DS2").last_used_utc);
        }

        [Fact]
        public void TestDataMachineCountThatIsNoMultipleOfTheBatchCountGeneratesEveryMachine()
        {
            string wo = Path.Combine(dir, "WO");
            Directory.CreateDirectory(wo);
            string start = DateTime.UtcNow.AddMinutes(-5).ToString("yyyy-MM-dd HH:mm:ss");
            Run.Program("AOFTestData.exe", "/machine_count:15 /machine_prefix:M /datastore:DS1 \"/start:" + start + "\" /step:10 /sleep:0 /path:" + wo, dir);
            // MACHINE values are gathered across every generated file, so a machine written twice
            // or left out would break the sorted comparison below.
            var machines = Directory.GetFiles(wo, "*.xml").SelectMany(f => System.Xml.Linq.XDocument.Load(f).Descendants("MACHINE").Select(m => m.Value));
            // D6 pads to six digits, so the expected names run from M_000001 to M_000015.
            Assert.Equal(Enumerable.Range(1, 15).Select(i => "M_" + i.ToString("D6")), machines.OrderBy(m => m));
        }

        [Fact]
        public void AOFPurgeRemovesPointsOlderThanTheDataStoreKeepsAndKeepsTheRest()
        {
            // AOFPurge reads SQLConfig.xml beside itself: it runs from a copy of out/ in the test folder
            foreach (string f in Directory.GetFiles(Run.Out).Where(f => f.EndsWith(".dll") || Path.GetFileName(f).StartsWith("AOFPurge.exe")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            string db = NewSqlite("aof.db");
            WriteSqlConfig(dir, db);
            AOF_COPIA.Add(new DataStoreTable { name = "DS1", keep_raw_sharding = 2, datastorecustomintervals = new List<DataStoreCustomIntervalTable>() });
            var now = DateTime.UtcNow;
            // Each point's metric equals its age in days, and the extra minute puts it just past
            // that many days. With keep_raw_sharding 2, the points 5 and 3 days old are purged and
            // those 1 and 0 days old remain.
            AOF_COPIA.Add(new PerfDataMotherTable
            {
                machine = "SRV1", perf_object = "Memory", perf_counter = "Page Faults/sec", datastore = "DS1",
                perfdatadaughterraws = new[] { 5, 3, 1, 0 }.Select(d => new PerfDataDaughterRawTable { metric = d, snap_time_utc = now.AddDays(-d).AddMinutes(-1) }).ToList()
            });

            var run = Run.Program(Path.Combine(dir, "AOFPurge.exe"), "/datastore:DS1", dir);
            Assert.Contains("PURGED 2 rows (PELVATRA_FORECASTER_PRD_DAUGHTER_RAW)", run.Output);
            var kept = AOF_COPIA.Get<PerfDataMotherTable>(m => m.machine == "SRV1").perfdatadaughterraws.Select(d => d.metric).OrderBy(d => d);
            Assert.Equal(new double[] { 0, 1 }, kept);
        }

        [Fact]
        public void DataStoresAndBookmarksExportToJsonAndImportIntoAnEmptyDatabase()
        {
            NewSqlite("source.db");
            AOF_COPIA.Add(new DataStoreTable { name = "DS1", keep_raw_sharding = 30,
                datastorecustomintervals = new List<DataStoreCustomIntervalTable> { new DataStoreCustomIntervalTable { uuid = Guid.NewGuid(), interval = 15, interval_unit = 1, keep_sharding = 90 } } });
            AOF_COPIA.Add(new BookmarkPerfGraphTable { name = "CPU", machine = "SRV1", perf_object = "Processor", perf_counter = "% Processor Time", resolution = 5 });
            AOF_COPIA.Add(new BookmarkSLATable { name = "Uptime", machine = "SRV2", sla_method = "AVG" });

            // The same metadata dictionary is passed to the exports and then to the imports.
            var metadata = new Dictionary<string, OmegaXferDataInfo>();
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<DataStoreXferDataJson>(dir, true, metadata));
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<BookmarkPerfGraphXferDataJson>(dir, true, metadata));

            // From here on, AOF_COPIA works on the empty target database.
            NewSqlite("target.db");
            Assert.Empty(AOF_COPIA.Query<DataStoreTable>());
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<DataStoreXferDataJson>(dir, true, OmegaRestoreOption.RESTORE, null, Guid.NewGuid(), false, false, null, null, metadata));
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<BookmarkPerfGraphXferDataJson>(dir, true, OmegaRestoreOption.RESTORE, null, Guid.NewGuid(), false, false, null, null, metadata));

            var ds = AOF_COPIA.Get<DataStoreTable>(d => d.name == "DS1");
            Assert.Equal(90, Assert.Single(ds.datastorecustomintervals).keep_sharding);
            // Only the perf-graph bookmark type was exported, so the SLA bookmark from the source
            // is absent.
            var bookmark = Assert.Single(AOF_COPIA.Query<BookmarkTable>(b => true));   // the perf-graph kind only
            Assert.Equal("SRV1", Assert.IsType<BookmarkPerfGraphTable>(bookmark).machine);

            // an overwrite of the names chosen keeps the other data stores
            AOF_COPIA.Add(new DataStoreTable { name = "DS2", datastorecustomintervals = new List<DataStoreCustomIntervalTable>() });
            // OVERWRITE with the name list DS1 imports DS1 again while the locally added DS2
            // stays.
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<DataStoreXferDataJson>(dir, true, OmegaRestoreOption.OVERWRITE, null, Guid.NewGuid(), false, false, null, new List<string> { "DS1" }, metadata));
            Assert.Equal(new[] { "DS1", "DS2" }, AOF_COPIA.Query<DataStoreTable>().Select(d => d.name).OrderBy(n => n));
        }
    
        [Fact]
        public void AOFSvcRestartsAOFMainWhenItEnds()
        {
            // Without an AOF database configured in out/, AOFMain ends at once: AOFSvc's minute check starts it again
            var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(Run.Out, "AOFSvc.exe") + "\" /ACL")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, WorkingDirectory = dir };
            // Standard input is redirected as well as both outputs, and both streams are read
            // asynchronously into one buffer under a lock, because the handlers run on other
            // threads.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var output = new System.Text.StringBuilder();
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                p.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                try
                {
                    string text = "";
                    // Waits up to 100 seconds for the restart message, then 2 seconds more so that
                    // the second "Started Daughter Process" line has time to appear.
                    for (int i = 0; i < 100 && !text.Contains("Attempt to restart"); i++)
                    {
                        System.Threading.Thread.Sleep(1000);
                        lock (output) text = output.ToString();
                    }
                    System.Threading.Thread.Sleep(2000);
                    lock (output) text = output.ToString();
                    Assert.Contains("Daughter Process terminated unexpectedly. Attempt to restart", text);
                    // Exactly two starts are expected: the first one and the restart.
                    Assert.Equal(2, text.Split('\n').Count(l => l.Contains("Started Daughter Process: " + Path.Combine(Run.Out, "AOFMain.exe"))));
                    // the check runs once a minute, not at each ten-second wake-up after the first minute
                    System.Threading.Thread.Sleep(12000);
                    lock (output) text = output.ToString();
                    // Twelve seconds later the count is still two.
                    Assert.Equal(2, text.Split('\n').Count(l => l.Contains("Started Daughter Process: " + Path.Combine(Run.Out, "AOFMain.exe"))));
                }
                finally
                {
                    // The finally block kills AOFSvc even when an assertion fails.
                    p.Kill();
                    p.WaitForExit(10000);
                }
            }
        }
    }
}
