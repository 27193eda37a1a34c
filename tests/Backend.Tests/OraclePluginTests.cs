/*
 * Uses the same pool-and-domain setup with a second rule plug-in, the PelvatraOmegaforOracle
 * prefix, and gives each test its own SQLite files in a temp folder that belongs to one test
 * instance. NewDomain only sets up the log and fetches the domain, so each test calls
 * CheckDatabase itself before saving. The tests cover saving and wrapping rules, tag and group
 * rewrites checked by raw SQL through RuleTableRows, backup and restore of a query rule with
 * parameters, and restores limited by name or by subtype. Each test ends with Release followed by
 * RemoveUnused(0). The first test shows that this pair unloads the domain.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using CyleDex;
using DrareVel;
using JalreTec;
using RalriTor;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // The Oracle monitor plug-in pair (053 WebApi, 105 Marshal) loaded by 102 CyleDex into its own AppDomain
    // and initialised on a new SQLite file (049 hub, 052 SQLite tables, 050 mapping).
    public class OraclePluginTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per test instance keeps database and backup files apart between tests.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "oracle-" + Guid.NewGuid().ToString("N"));

        public OraclePluginTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            // Cleanup errors are swallowed, so a folder that cannot be deleted does not fail the
            // run.
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>
        /// db defaults to oracle.db. Tests that need a source and a target file name them
        /// themselves.
        /// </summary>
        OmegaDomain NewDomain(OmegaDomainPool pool, string db = "oracle.db")
        {
            Utilities.ConfigureSDKLogger(Path.Combine(dir, "oracle.log"), "TEST");   // the pool hands this log file to the plug-ins
            var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = Path.Combine(dir, db) };
            // Unlike the helper for the other plug-in, this one does not call CheckDatabase, so
            // callers must run it before any rule call.
            return pool.Get("PelvatraOmegaforOracle", cfg, "TEST", false);
        }

        [Fact]
        public void PluginDomainSavesListsReadsAndWrapsOracleRules()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool);
            // The plug-in runs in an AppDomain other than the test host's.
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);
            var user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };

            domain.api.CheckDatabase();
            // BreakRuleWhenOracleNotAvailable is set here so the read-back can show that it
            // survives the save.
            Guid uuid = domain.api.Save(new OmegaSDKRuleDataFile { name = "DF1", low = 70, medium = 80, critical = 90, BreakRuleWhenOracleNotAvailable = true }, true, user);
            Assert.NotEqual(Guid.Empty, uuid);
            domain.api.Save(new OmegaSDKRuleSortToDiskRatio { name = "STDR1", low = 1, medium = 2, critical = 3 }, true, user);
            // a new rule under a name already used is refused
            var dup = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleSortToDiskRatio { name = "DF1", critical = 5 }, true, user));
            // DF1 belongs to a DataFile rule, and a new SortToDiskRatio rule under that name is
            // refused.
            Assert.Contains("Duplicated rule name", dup.Message);

            // saving over an existing rule updates it in place; a rule of another type under its name is refused
            Assert.NotEqual(Guid.Empty, domain.api.Save(new OmegaSDKRuleSortToDiskRatio { name = "STDR1", low = 1, medium = 2, critical = 30 }, false, user));
            // The update kept its new critical value of 30.
            Assert.Equal(30, Assert.IsType<OmegaSDKRuleSortToDiskRatio>(domain.api.GetByName("STDR1")).critical);
            // An update that puts a DataFile rule under the name of a SortToDiskRatio rule fails
            // the type check.
            var wrong = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleDataFile { name = "STDR1", critical = 9 }, false, user));
            Assert.Contains("Rule type does not match", wrong.Message);

            var list = domain.api.GetList("*");
            // The names are sorted before comparing, so the order GetList returns is not part of
            // this check.
            Assert.Equal(new[] { "DF1", "STDR1" }, list.Select(m => m.name).OrderBy(m => m).ToArray());

            var back = Assert.IsType<OmegaSDKRuleDataFile>(domain.api.GetByName("DF1"));
            // The rule read back carries the uuid that Save returned.
            Assert.Equal(uuid, back.uuid);
            Assert.Equal(new int?[] { 70, 80, 90 }, new[] { back.low, back.medium, back.critical });
            Assert.True(back.BreakRuleWhenOracleNotAvailable);

            // The wrap carries the plug-in's prefix. Unwrap gives back the concrete class with
            // critical still set to 90.
            OmegaRuleMarshal wrap = domain.marshal.Wrap(back);
            Assert.Equal("PelvatraOmegaforOracle", wrap.assemblyPrefix);
            var unwrapped = Assert.IsType<OmegaSDKRuleDataFile>(domain.marshal.Unwrap(wrap));
            Assert.Equal(90, unwrapped.critical);
            // GetWrap by name produces a wrap whose name is the rule's name.
            Assert.Equal("DF1", domain.marshal.GetWrap("DF1", true).name);

            pool.Release("PelvatraOmegaforOracle");
            pool.RemoveUnused(0);
            // After Release, RemoveUnused has unloaded the domain, so touching it now throws
            // AppDomainUnloadedException.
            Assert.Throws<AppDomainUnloadedException>(() => domain.domain.FriendlyName);
        }

        [Fact]
        public void UpdateTagAndRenameGroupRewriteTheRuleRows()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "tags.db");
            domain.api.CheckDatabase();
            // The helper saves four rules built by the lambda, sets their tags by SQL, then checks
            // UpdateTag and RenameGroup against the rows in tags.db.
            RuleTableRows.RenameTagsAndGroup(domain.api, Path.Combine(dir, "tags.db"), "VALNEVO_OMEGA_ORACLE_RULE", name => new OmegaSDKRuleDataFile { name = name, critical = 90 });
            pool.Release("PelvatraOmegaforOracle");
            pool.RemoveUnused(0);
        }

        [Fact]
        public void BackupOfAQueryRuleWritesItsFileAndARestoreGivesItBackWithItsParameters()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "source.db");
            domain.api.CheckDatabase();
            var user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };
            // A query rule with two bind parameters, u and s, saved together with the rule.
            domain.api.Save(new OmegaSDKRuleOracleQuery
            {
                name = "Q1",
                StatementToExecute = "select count(*) from v$session where username = :u and status = :s",
                omegasdkrulequeryparams = new List<OmegaSDKRuleQueryParam>
                {
                    new OmegaSDKRuleQueryParam { name = "u", type = 1, value = "SCOTT", direction = 1 },
                    new OmegaSDKRuleQueryParam { name = "s", type = 1, value = "ACTIVE", direction = 1 },
                },
            }, true, user);
            domain.api.Save(new OmegaSDKRuleDataFile { name = "DF1", critical = 90 }, true, user);
            string work = Path.Combine(dir, "backup");
            Directory.CreateDirectory(work);
            // the query's parameters load while the context is open: the backup writes its file
            Assert.True(domain.api.ExportControlInfo("ORACLE_RULES", null, 0, null, work, true, null, null));
            // Finding SCOTT in the file shows that the parameters were written with the rule.
            Assert.Contains("SCOTT", File.ReadAllText(work + "\\" + "VALNEVO_OMEGA_ORACLE_RULE.json"));   // the exporter joins with a backslash

            // Repoints the same api at a new, empty file. The restore below therefore fills a
            // different database through the same domain.
            domain.api.InitializeCOPIASqlite(Path.Combine(dir, "target.db"), false, false);
            domain.api.CheckDatabase();
            Assert.Empty(domain.api.GetList("*"));
            // The restore reads the file the export wrote in work.
            Assert.True(domain.api.ImportControlInfo("ORACLE_RULES", "VALNEVO_OMEGA_ORACLE_RULE", 2, DateTime.UtcNow, work, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "DF1", "Q1" }, domain.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            var query = Assert.IsType<OmegaSDKRuleOracleQuery>(domain.api.GetByName("Q1"));
            Assert.StartsWith("select count(*) from v$session", query.StatementToExecute);
            // Both parameters come back with their values. They are sorted, so their stored order
            // is not checked.
            Assert.Equal(new[] { "s=ACTIVE", "u=SCOTT" }, query.omegasdkrulequeryparams.Select(p => p.name + "=" + p.value).OrderBy(p => p).ToArray());
            // a restore of selected names replaces a changed rule, adds a missing one and keeps a rule outside the selection
            domain.api.Save(new OmegaSDKRuleDataFile { name = "DF1", critical = 95 }, false, user);
            // DF2 exists only in the live database and is not among the names to restore.
            domain.api.Save(new OmegaSDKRuleDataFile { name = "DF2", critical = 80 }, true, user);
            // Q1 is deleted so that the restore has to add it again.
            Assert.True(domain.api.Delete("Q1", user));
            var ops = new List<string>();
            // fnXferLogger records each operation and rule name that the restore carries out.
            domain.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "DF1", "Q1" }, fnXferLogger = (task, category, operation, name, old) => ops.Add(operation + " " + name) });
            Assert.True(domain.api.ImportControlInfo("ORACLE_RULES", "VALNEVO_OMEGA_ORACLE_RULE", 2, DateTime.UtcNow, work, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "DF1", "DF2", "Q1" }, domain.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            // Only the two selected names are touched: Q1 is inserted and DF1 updated. DF2 gets no
            // entry and stays.
            Assert.Equal(new[] { "INSERT Q1", "UPDATE DF1" }, ops.OrderBy(m => m).ToArray());
            pool.Release("PelvatraOmegaforOracle");
            pool.RemoveUnused(0);
        }

        [Fact]
        public void RestoreOfASubtypeListTakesTheListedRuleTablesOnly()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "source.db");
            domain.api.CheckDatabase();
            var user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };
            // A baseline service rule with one service entry in its list, a rule class apart from
            // the SDK rule types.
            domain.api.Save(new OmegaBaselineRuleService { name = "SVC", running = true, omegaruleoneservices = new List<OmegaRuleOneService> { new OmegaRuleOneService { display_name = "Listener", service_name = "OracleTNSListener" } } }, true, user);
            domain.api.Save(new OmegaSDKRuleDataFile { name = "DF1", critical = 90 }, true, user);
            domain.api.Save(new OmegaSDKRuleSortToDiskRatio { name = "STDR1", critical = 3 }, true, user);
            string work = Path.Combine(dir, "backup");
            Directory.CreateDirectory(work);
            Assert.True(domain.api.ExportControlInfo("ORACLE_RULES", null, 0, null, work, true, null, null));

            domain.api.InitializeCOPIASqlite(Path.Combine(dir, "target.db"), false, false);
            domain.api.CheckDatabase();
            // subtype lists the rule kinds to take, separated by a comma. STDR1's kind is not in
            // the list.
            domain.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { subtype = "Service, OmegaSDKRuleDataFile" });
            Assert.True(domain.api.ImportControlInfo("ORACLE_RULES", "VALNEVO_OMEGA_ORACLE_RULE", 3, DateTime.UtcNow, work, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            // Only SVC and DF1 come back. STDR1 is left out because its kind was not listed.
            Assert.Equal(new[] { "DF1", "SVC" }, domain.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            // The service rule's list comes back with its single entry.
            Assert.Equal("OracleTNSListener", Assert.IsType<OmegaBaselineRuleService>(domain.api.GetByName("SVC")).omegaruleoneservices.Single().service_name);
            pool.Release("PelvatraOmegaforOracle");
            pool.RemoveUnused(0);
        }
    }

    // UpdateTag and RenameGroup of a product's WebApi, checked on the rows of its rule table in the SQLite file
    // (TAG_1..TAG_3 map to no model field: the test sets them and reads them back by SQL).
    static class RuleTableRows
    {
        /// <summary>
        /// Builds four rules with newRule, gives each a folder path and saves them. It then sets
        /// tag columns directly in the SQLite file and checks that UpdateTag and RenameGroup on the
        /// api rewrite those rows.
        /// </summary>
        public static void RenameTagsAndGroup(OmegaWebApiInterface api, string db, string table, Func<string, OmegaRuleBase> newRule)
        {
            var user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };
            // A1 is the group and A2 one of its subfolders. A3 shares the text Prod\DB but is
            // another folder. A4 is unrelated.
            foreach (var rule in new[] { ("A1", @"Prod\DB"), ("A2", @"Prod\DB\Sub"), ("A3", @"Prod\DBX"), ("A4", "Other") })
            {
                OmegaRuleBase r = newRule(rule.Item1);
                r.folderPath = rule.Item2;
                api.Save(r, true, user);
            }
            // A second connection to the file the plug-in writes, so the tag columns can be set
            // and read without any model field.
            using (var conn = new SQLiteConnection("Data Source=" + db))
            {
                conn.Open();
                // A1 and A3 get Red in TAG_1. A2 gets Red in TAG_2 and Green in TAG_3.
                new SQLiteCommand($"UPDATE {table} SET TAG_1 = 'Red' WHERE NAME IN ('A1', 'A3'); UPDATE {table} SET TAG_2 = 'Red', TAG_3 = 'Green' WHERE NAME = 'A2'", conn).ExecuteNonQuery();

                api.UpdateTag("Red", "Blue");       // on two rules, in whichever tag column it stands
                api.UpdateTag("Green", null);       // no new name clears the tag
                api.RenameGroup(@"Prod\DB", "Live", "", user);   // the group and its subfolders, not Prod\DBX

                var rows = new List<string>();
                // Reads the rows ordered by name, with each NULL column shown as a dash.
                using (var reader = new SQLiteCommand($"SELECT NAME, FOLDER_PATH, TAG_1, TAG_2, TAG_3 FROM {table} ORDER BY NAME", conn).ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join(" ", Enumerable.Range(0, 5).Select(i => reader.IsDBNull(i) ? "-" : reader.GetString(i))));
                // A1 has Blue and the folder Live. A2 has TAG_2 Blue, TAG_3 cleared and the folder
                // Live\Sub. A3 has its tag renamed but keeps its folder. A4 is unchanged.
                Assert.Equal(new[] { "A1 Live Blue - -", @"A2 Live\Sub - Blue -", @"A3 Prod\DBX Blue - -", "A4 Other - - -" }, rows);
            }
        }
    }
}
