using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AOF_DAL;
using AOF_DATA.Models;
using Xunit;

namespace Backend.Tests
{
    // The Forecaster (AOF) stack: 193 AOF_COPIA over 142 (SQLite), the 092 models and their table mapping.
    // AOF_COPIA keeps its settings in statics: one test at a time.
    [Collection("AOF_COPIA")]
    public class ForecasterTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "aof-" + Guid.NewGuid().ToString("N"));

        public ForecasterTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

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
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Contains("PELVATRA_FORECASTER_PRD_MOTHER", tables);
                Assert.Contains("PELVATRA_FORECASTER_PRD_DAUGHTER_RAW", tables);
                Assert.Contains("PELVATRA_FORECASTER_CONSOLE_BOOKMARK", tables);
                Assert.DoesNotContain(tables, t => t.StartsWith("ARGENT_"));
            }

            var t0 = new DateTime(2026, 1, 2, 3, 4, 0, DateTimeKind.Utc);
            var mother = new PerfDataMotherTable
            {
                machine = "SRV1", perf_object = "Processor", perf_counter = "% Processor Time", perf_instance = "_Total",
                perfdatadaughterraws = new List<PerfDataDaughterRawTable> { new PerfDataDaughterRawTable { metric = 42.5, snap_time_utc = t0 } }
            };
            Assert.Equal(2, AOF_COPIA.Add(mother));

            var read = AOF_COPIA.Get<PerfDataMotherTable>(m => m.machine == "SRV1" && m.perf_counter == "% Processor Time");
            var point = Assert.Single(read.perfdatadaughterraws);
            Assert.Equal(42.5, point.metric);
            Assert.Equal(t0, point.snap_time_utc);
        }
    }
}
