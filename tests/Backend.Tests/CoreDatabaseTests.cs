/*
 * Tests the global settings database on SQLite through the static PelvatraGSO_COPIA facade, and
 * the cluster lock built on ClusterLockBase. Each test first points the facade at a fresh SQLite
 * file in a per-instance temp directory, so Initialize and CheckDatabase come before any Get, Add
 * or Update. EngineLock lets a test act as a named engine: the test sets the static Engine before
 * it constructs a lock, which is how two engines compete for one lock row. Further tests cover the
 * Omega database on SQLite, Link's setup of both databases in one file, and saving and rereading
 * the SQL configuration XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArgentGSO_DATA.Models;
using ObnoLia;
using TorsaTor.Models;
using VelvaLor;
using Xunit;
using ZalriLix;

namespace Backend.Tests
{
    // The global settings (GSO) database on SQLite: 165 PelvatraGSO_COPIA over 026 (SQLite tables and context, 178's mapping)
    // and 027's cluster lock. The data layer keeps its settings in statics: one test at a time.
    [Collection("GSO_COPIA")]
    public class CoreDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own directory and
        /// database files. The N format limits the GUID to hex digits.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));

        public CoreDatabaseTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            // Deletion is best effort: a failure, such as a file that is still open, is swallowed
            // so it cannot fail the test.
            try { Directory.Delete(dir, true); } catch { }
        }

        void NewGso(string name)
        {
            // Initialize must succeed before CheckDatabase, which creates the tables in the new
            // file; the first test reads them back from the SQLite catalog.
            Assert.True(PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, PelvatraGSO_COPIA.GetSqliteJson(Path.Combine(dir, name)), null));
            Assert.True(PelvatraGSO_COPIA.CheckDatabase());
        }

        // A cluster lock as an engine takes it: the engine name and the database clock come from the caller.
        class EngineLock : ClusterLockBase
        {
            /// <summary>
            /// Static, so every EngineLock shares it. The value in force when a lock is constructed
            /// is the owner written to the row, as the tests check.
            /// </summary>
            public static string Engine;
            /// <summary>
            /// staleMinutes is the age after which another engine may take the lock over: with 5, a
            /// row backdated by 10 minutes is taken. The other arguments pass through unchanged.
            /// </summary>
            public EngineLock(string name, int staleMinutes) : base(name, true, staleMinutes, 1, 10) { }
            protected override string GetEngineName() => Engine;
            protected override string GetProductName() => "OMEGA";
            protected override DateTime GetSqlServerUtcNow()
            {
                // The assertion makes a failed clock read fail the test instead of returning an
                // unset DateTime.
                Assert.True(PelvatraGSO_COPIA.GetSqlServerUtcHelper(out DateTime utc));
                return utc;
            }
        }

        [Fact]
        public void GsoUserAndEngineAreAddedUnderClusterLock()
        {
            NewGso("gso.db");
            using (var context = PelvatraGSO_COPIA.GetDbContext())
            {
                // This reads SQLite's own catalog, so it checks the physical tables and not only
                // the model.
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Contains("VALNEVO_OMEGA_USER", tables);
                Assert.Contains("VALNEVO_OMEGA_ENGINE", tables);
                Assert.Contains("VALNEVO_OMEGA_CLUSTER", tables);
            }

            EngineLock.Engine = "ENGINE1";
            // The using block releases the lock on Dispose, and the Null check after the block
            // shows the row is gone.
            using (var clusterLock = new EngineLock("SETUP", 5))
            {
                Assert.True(clusterLock.bLocked);
                Assert.Equal("ENGINE1", PelvatraGSO_COPIA.Get<ClusterLockTable>(l => l.lock_name == "SETUP").lock_owner);

                // Add returns the number of rows written, 1 for one record.
                Assert.Equal(1, PelvatraGSO_COPIA.Add(new OmegaUserTable { name = "alice", roles = Constants.roleOperator, user_type = 1 }));
                Assert.Equal(1, PelvatraGSO_COPIA.Add(new OmegaMotorTable { name = "ENGINE1", active = true, fqdn = "engine1.example", port = 6100 }));
            }
            Assert.Null(PelvatraGSO_COPIA.Get<ClusterLockTable>(l => l.lock_name == "SETUP"));

            var user = PelvatraGSO_COPIA.Get<OmegaUserTable>(u => u.name == "alice");
            Assert.Equal(Constants.roleOperator, user.roles);
            // The stored checksum must equal one recomputed from the record that was read, so Add
            // fills record_header before it saves.
            Assert.Equal(user.calculateCheckSum(), user.record_header.md5_checksum);
            var engine = PelvatraGSO_COPIA.Get<OmegaMotorTable>(m => m.name == "ENGINE1");
            Assert.Equal(6100, engine.port);
            Assert.True(engine.active);
        }

        [Fact]
        public void ClusterLockOfAnotherEngineHoldsUntilStale()
        {
            NewGso("lock.db");
            EngineLock.Engine = "ENGINE1";
            // first is never released, so its row stays live until the test backdates it.
            var first = new EngineLock("PURGE", 5);
            Assert.True(first.bLocked);

            EngineLock.Engine = "ENGINE2";
            var second = new EngineLock("PURGE", 5);
            // A live lock of another engine is refused, and lockOwner reports the holder.
            Assert.False(second.bLocked);
            Assert.Equal("ENGINE1", second.lockOwner);

            // The lock of ENGINE1 is older than the stale minutes: ENGINE2 takes it over.
            Assert.Equal(1, PelvatraGSO_COPIA.Update<ClusterLockTable>((ctx, l) => l.lock_utc = DateTime.UtcNow.AddMinutes(-10), l => l.lock_name == "PURGE"));
            // Worked case: the row is 10 minutes old and the limit is 5 minutes; 10 > 5, so this
            // attempt takes the lock over and rewrites lock_owner as ENGINE2.
            var third = new EngineLock("PURGE", 5);
            Assert.True(third.bLocked);
            Assert.Equal("ENGINE2", PelvatraGSO_COPIA.Get<ClusterLockTable>(l => l.lock_name == "PURGE").lock_owner);
            // Unlock by the current owner deletes the row.
            Assert.True(third.Unlock());
            Assert.Null(PelvatraGSO_COPIA.Get<ClusterLockTable>(l => l.lock_name == "PURGE"));
        }

        [Fact]
        public void StaleLockTakenOverByAnotherEngineStaysWithItWhenTheFormerOwnerUnlocks()
        {
            NewGso("takeover.db");
            EngineLock.Engine = "ENGINE1";
            var first = new EngineLock("PURGE", 5);
            Assert.True(first.bLocked);

            Assert.Equal(1, PelvatraGSO_COPIA.Update<ClusterLockTable>((ctx, l) => l.lock_utc = DateTime.UtcNow.AddMinutes(-10), l => l.lock_name == "PURGE"));
            EngineLock.Engine = "ENGINE2";
            Assert.True(new EngineLock("PURGE", 5).bLocked);

            // Engine is still ENGINE2 here, yet the former owner's Unlock returns true and clears
            // only its own bLocked; the row stays with ENGINE2.
            Assert.True(first.Unlock());
            Assert.False(first.bLocked);
            Assert.Equal("ENGINE2", PelvatraGSO_COPIA.Get<ClusterLockTable>(l => l.lock_name == "PURGE").lock_owner);
        }

        [Fact]
        public void OmegaDatabaseIsSetUpOnSqlite()
        {
            // The Omega facade is separate from the GSO one, with its own Initialize,
            // CheckDatabase and file.
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(dir, "omega.db")), null));
            Assert.True(PelvatraOmega_COPIA.CheckDatabase());
            // Every table of the model is created by the SQLite back end and passes the structure check against the model.
            var sqlite = new ElreRen.PelvatraOmega_SQLITE_COPIA(null);
            // The table name also serves as the assertion message, so a failure names the table.
            foreach (string table in TorsaTor.TorsaTorContext.TableNames.Values)
                Assert.True(sqlite.TestSqlTable(PelvatraOmega_COPIA.GetConnectionString(), table), table);
            using (var context = PelvatraOmega_COPIA.GetDbContext())
            {
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Contains("VALNEVO_OMEGA_RELATOR", tables);
                Assert.Contains("VALNEVO_OMEGA_BASELINE_RULE", tables);
                Assert.Contains("VALNEVO_OMEGA_WORKFLOW_STEP", tables);
            }

            // A baseline service rule with one service: stored in the rule hierarchy's table, its service in the child table.
            var rule = new OmegaRuleServiceTable { name = "Spooler", rule_type = Guid.NewGuid(), running = true };
            // The child list is set before Add, so one Add stores both the rule row and its
            // service row.
            rule.omegaruleoneservices = new List<OmegaRuleOneServiceTable> { new OmegaRuleOneServiceTable { uuid = Guid.NewGuid(), service_name = "Spooler" } };
            Assert.True(PelvatraOmega_COPIA.Add(rule) > 0);
            using (var context = PelvatraOmega_COPIA.GetDbContext())
            {
                // A query on the base type OmegaBaselineRuleTable still returns the derived
                // OmegaRuleServiceTable, with its running column read back.
                var read = Assert.IsAssignableFrom<OmegaRuleServiceTable>(Assert.Single(PelvatraOmega_COPIA.Query<OmegaBaselineRuleTable>(context, r => r.name == "Spooler")));
                Assert.True(read.running);
                Assert.Equal(1, context.Database.SqlQuery<int>("SELECT COUNT(*) FROM VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE WHERE SERVICE_NAME = 'Spooler'").Single());
            }
            // Delete takes the derived type to remove and the base type to query. The empty child
            // table afterwards shows the service row goes with its rule.
            Assert.True(PelvatraOmega_COPIA.Delete<OmegaRuleServiceTable, OmegaBaselineRuleTable>(r => r.name == "Spooler") > 0);
            using (var context = PelvatraOmega_COPIA.GetDbContext())
                Assert.Equal(0, context.Database.SqlQuery<int>("SELECT COUNT(*) FROM VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE").Single());
        }

        [Fact]
        public void LinkSetsUpOmegaAndGsoOnOneNewSqliteFile()
        {
            var cfg = new DrareVel.SQLDbCfgInfo();
            // One call configures both the Omega and GSO facades, which is why both CheckDatabase
            // calls pass without any Initialize.
            ElsaLia.Link.GetOmegaTempDBSqlSettings(ref cfg, false, true);
            Assert.Equal(DrareVel.SQLType.SQLite, cfg.SqlType);
            Assert.True(PelvatraOmega_COPIA.CheckDatabase());
            Assert.True(PelvatraGSO_COPIA.CheckDatabase());

            // The GSO tables live in the same file.
            Assert.Equal(1, PelvatraGSO_COPIA.Add(new OmegaUserTable { name = "bob", roles = Constants.roleOperator, user_type = 1 }));
            // Reading the GSO user through the Omega context proves both facades use one file.
            using (var context = PelvatraOmega_COPIA.GetDbContext())
                Assert.Equal(1, context.Database.SqlQuery<int>("SELECT COUNT(*) FROM VALNEVO_OMEGA_USER WHERE NAME = 'bob'").Single());

            // A second setup with slate wipe starts from a new, empty file.
            ElsaLia.Link.GetOmegaTempDBSqlSettings(ref cfg, false, true);
            // After the second setup, the GSO facade works on the new file, where bob does not
            // exist.
            Assert.True(PelvatraGSO_COPIA.CheckDatabase());
            Assert.Null(PelvatraGSO_COPIA.Get<OmegaUserTable>(u => u.name == "bob"));
        }

        [Fact]
        public void SavedSqlSettingsKeepTheConfiguredExtraConnectionString()
        {
            // The existing XML holds a CONNECTION_STRING_EXTRA that the save must keep; only the
            // database name changes, from old.db to new.db.
            File.WriteAllText(Path.Combine(dir, "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>old.db</SQL_DATABASE>"
                + "<CONNECTION_STRING_EXTRA>Pooling=False</CONNECTION_STRING_EXTRA></SQL_SERVER_CONFIGURATION>");
            Assert.True(RalriTor.SQLConfigInfo.SaveConfigXml(RalriTor.SQLConfigInfo.GetConfigXml(dir), DrareVel.SQLType.SQLite, null, "new.db", null, null, null, false, false));

            // Only database and extra are kept from the out parameters; reading from dir shows
            // that the saved file has both the new name and the old extra.
            Assert.True(RalriTor.SQLConfigInfo.GetSqlSettings(out _, out _, out string database, out _, out _, out _, out _, out _, out string extra, null, dir));
            Assert.Equal("new.db", database);
            Assert.Equal("Pooling=False", extra);
        }
    }
}
