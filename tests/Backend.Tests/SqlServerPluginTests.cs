/*
 * Exercises the SQL Server monitor plug-in through domains from OmegaDomainPool. Each test builds
 * its own pool and gets a domain on a new SQLite file in its own folder. NewDomain configures the
 * SDK log, gets the domain for Prefix and runs CheckDatabase. The tests then save, read, search,
 * rename, copy and delete rules, wrap them through the marshal, export and re-import them as JSON,
 * and convert legacy AT rules from XML. Each test releases its pool at the end, apart from the
 * rule test, which also unloads its domain and shows it is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyleDex;
using DrareVel;
using QuaveDex;
using RalriTor;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // The SQL Server monitor plug-in pair (061 WebApi, 144 Marshal) loaded by 102 CyleDex into its own AppDomain
    // and initialised on a new SQLite file (059 hub, 129 SQLite tables, 218 model).
    public class SqlServerPluginTests : IDisposable
    {
        /// <summary>
        /// The pool loads and releases by this prefix, and a wrap carries it as assemblyPrefix.
        /// </summary>
        const string Prefix = "PelvatraOmegaforSQLServer";
        /// <summary>
        /// A new GUID per test instance keeps database files, logs and backups apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "sqlserver-" + Guid.NewGuid().ToString("N"));
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };

        public SqlServerPluginTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            // Any failure to delete, such as a file still in use, is ignored so that teardown
            // cannot fail a test.
            try { Directory.Delete(dir, true); } catch { }
        }

        OmegaDomain NewDomain(OmegaDomainPool pool, string db)
        {
            Utilities.ConfigureSDKLogger(Path.Combine(dir, "sqlserver.log"), "TEST");   // the pool hands this log file to the plug-ins
            var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = Path.Combine(dir, db) };
            // Every call goes through the pool passed in, so a test can hold two domains on two
            // files by using two pools.
            OmegaDomain domain = pool.Get(Prefix, cfg, "TEST", false);
            // Runs before any rule call, so the new file is checked first.
            domain.api.CheckDatabase();
            return domain;
        }

        [Fact]
        public void PluginDomainSavesListsReadsRenamesCopiesDeletesAndWrapsRules()
        {
            // A pool per test keeps this test's release and unload apart from the other tests.
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "rules.db");
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);

            // Saved as new; the in-place update below must return this same UUID.
            Guid uuid = domain.api.Save(new OmegaSDKRuleDatabaseSize { name = "DBSIZE", low = 70, medium = 80, critical = 90, SQLServerInstanceName = "SQL1", ExcludeLog = true }, true, user);
            Assert.NotEqual(Guid.Empty, uuid);
            domain.api.Save(new OmegaSDKRuleSQLLogon { name = "LOGON", SQLServerInstanceName = "*", SQLTimeout = 30 }, true, user);

            // a new rule under a name already in use is refused; saving over a rule of another type too
            var dup = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleSQLLogon { name = "DBSIZE" }, true, user));
            Assert.Contains("Duplicated rule name", dup.Message);
            var wrong = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleSQLLogon { name = "DBSIZE" }, false, user));
            Assert.Contains("Rule type does not match", wrong.Message);

            // saving over an existing rule updates it in place
            Assert.Equal(uuid, domain.api.Save(new OmegaSDKRuleDatabaseSize { name = "DBSIZE", low = 70, medium = 80, critical = 95, SQLServerInstanceName = "SQL1", ExcludeLog = true }, false, user));

            // The names are sorted in the test, so GetList's own order is not tested here.
            Assert.Equal(new[] { "DBSIZE", "LOGON" }, domain.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            // Search matches part of a name: "SIZ" finds only DBSIZE. An empty pattern throws.
            Assert.Equal(new[] { "DBSIZE" }, domain.api.Search("SIZ", true).Select(m => m.name).ToArray());
            Assert.Contains("Search pattern is not specified", Assert.ThrowsAny<Exception>(() => domain.api.Search("", true)).Message);
            var back = Assert.IsType<OmegaSDKRuleDatabaseSize>(domain.api.GetByName("DBSIZE"));
            // critical reads 95, so the second save replaced the stored values rather than keeping
            // 90.
            Assert.Equal(new int?[] { 70, 80, 95 }, new[] { back.low, back.medium, back.critical });
            Assert.Equal("SQL1", back.SQLServerInstanceName);
            Assert.True(back.ExcludeLog);

            // Rename returns the rule's UUID, and Copy then reports that UUID as oldUuid for its
            // source.
            Guid renamed = domain.api.Rename("LOGON", "LOGON2", user);
            Assert.Equal(30, Assert.IsType<OmegaSDKRuleSQLLogon>(domain.api.GetByName("LOGON2")).SQLTimeout);
            Guid oldUuid;
            Guid copy = domain.api.Copy("LOGON2", "LOGON3", user, out oldUuid);
            Assert.Equal(renamed, oldUuid);
            Assert.NotEqual(renamed, copy);
            Assert.Equal("*", Assert.IsType<OmegaSDKRuleSQLLogon>(domain.api.GetByName("LOGON3")).SQLServerInstanceName);
            // A second Delete of the same name returns false instead of throwing, while Rename of
            // that name throws.
            Assert.True(domain.api.Delete("LOGON2", user));
            Assert.False(domain.api.Delete("LOGON2", user));
            Assert.Contains("Could not find rule definition", Assert.ThrowsAny<Exception>(() => domain.api.Rename("LOGON2", "X", user)).Message);
            Assert.Equal(new[] { "DBSIZE", "LOGON3" }, domain.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());

            // Wraps the object read back earlier, so the unwrapped rule must show critical 95.
            OmegaRuleMarshal wrap = domain.marshal.Wrap(back);
            Assert.Equal(Prefix, wrap.assemblyPrefix);
            Assert.Equal(95, Assert.IsType<OmegaSDKRuleDatabaseSize>(domain.marshal.Unwrap(wrap)).critical);
            Assert.Equal("DBSIZE", domain.marshal.GetWrap("DBSIZE", true).name);

            // Release followed by RemoveUnused(0) unloads the domain; any later access to it
            // throws AppDomainUnloadedException.
            pool.Release(Prefix);
            pool.RemoveUnused(0);
            Assert.Throws<AppDomainUnloadedException>(() => domain.domain.FriendlyName);
        }

        [Fact]
        public void PowerShellRuleKeepsItsParametersAndSavingAgainReplacesThem()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "ps.db");
            // The parameters are given as b, then a.
            var ps = new OmegaBaselineRulePS { name = "PS1", script = "Get-Date", timeout = 5,
                parameters = new List<OmegaRulePSParam> { new OmegaRulePSParam { name = "b", value = "2" }, new OmegaRulePSParam { name = "a", value = "1" } } };
            domain.api.Save(ps, true, user);
            var back = Assert.IsType<OmegaBaselineRulePS>(domain.api.GetByName("PS1"));
            // They come back ordered by name: a=1, then b=2.
            Assert.Equal(new[] { "a=1", "b=2" }, back.parameters.Select(p => p.name + "=" + p.value).ToArray());

            // Reuses the same object with the new-rule flag off; the timeout and the whole
            // parameter list are replaced, leaving only c=3.
            ps.timeout = 6;
            ps.parameters = new List<OmegaRulePSParam> { new OmegaRulePSParam { name = "c", value = "3" } };
            domain.api.Save(ps, false, user);
            back = Assert.IsType<OmegaBaselineRulePS>(domain.api.GetByName("PS1"));
            Assert.Equal(6, back.timeout);
            Assert.Equal(new[] { "c=3" }, back.parameters.Select(p => p.name + "=" + p.value).ToArray());
            pool.Release(Prefix);
        }

        [Fact]
        public void RulesExportToJsonAndImportIntoAnEmptyDatabase()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "source.db");
            // Fractional thresholds check that the double values survive the JSON round trip
            // unchanged.
            domain.api.Save(new OmegaSDKRuleAverageFragmentationInPercent { name = "FRAG", low = 10.5, medium = 20.25, critical = 30.75, PageCount = 1000 }, true, user);
            domain.api.Save(new OmegaSDKRuleSQLJob { name = "JOB", SQLJobName = "nightly", CheckFailedJobs = true }, true, user);
            string folder = Path.Combine(dir, "backup");
            Directory.CreateDirectory(folder);
            Assert.True(domain.api.ExportControlInfo("SQLSERVER_RULES", "VALNEVO_OMEGA_SQLSERVER_RULE", 0, null, folder, true, null, null));

            // another pool makes another domain, with its own data layer, on an empty file
            var pool2 = new OmegaDomainPool();
            OmegaDomain empty = NewDomain(pool2, "target.db");
            Assert.Empty(empty.api.GetList("*"));
            // OVERWRITE into the empty file inserts both rules with their fields.
            Assert.True(empty.api.ImportControlInfo("SQLSERVER_RULES", "VALNEVO_OMEGA_SQLSERVER_RULE", 2, DateTime.UtcNow, folder, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));

            Assert.Equal(new[] { "FRAG", "JOB" }, empty.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            var frag = Assert.IsType<OmegaSDKRuleAverageFragmentationInPercent>(empty.api.GetByName("FRAG"));
            Assert.Equal(new double?[] { 10.5, 20.25, 30.75 }, new[] { frag.low, frag.medium, frag.critical });
            Assert.Equal("nightly", Assert.IsType<OmegaSDKRuleSQLJob>(empty.api.GetByName("JOB")).SQLJobName);
            // a restore of a selected name keeps the rules outside the selection
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "JOB" } });
            // The selection names only JOB; FRAG is still listed afterwards.
            Assert.True(empty.api.ImportControlInfo("SQLSERVER_RULES", "VALNEVO_OMEGA_SQLSERVER_RULE", 2, DateTime.UtcNow, folder, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "FRAG", "JOB" }, empty.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            // Each pool releases its own domain.
            pool.Release(Prefix);
            pool2.Release(Prefix);
        }

        [Fact]
        public void ImportATRulesConvertsALegacyRuleAndSkipsItWhenItExists()
        {
            // one AT record of a blocked process rule: RULE_DEF_1 holds tab-separated settings
            string xml = Path.Combine(dir, "at.xml");
            // The asserts show how RULE_DEF_1 maps: the second field is the database, the third
            // the instance, the fourth the timeout and the last the wait time.
            File.WriteAllText(xml, "<RULES><RULE><UUID>" + Guid.NewGuid() + "</UUID><NAME>BLOCKED1</NAME><DESCRIPTION>legacy</DESCRIPTION>"
                + "<RULE_TYPE>2c0dc6fc-4403-4357-8858-be85b700699c</RULE_TYPE><RULE_DEF_1>x\tpubs\tSQL1\t45\t1\t0\t0\t12</RULE_DEF_1></RULE>"
                + "<RULE><NAME>PERF1</NAME><RULE_TYPE>88204f8c-b33c-460b-aff4-4e82e40341b9</RULE_TYPE><RULE_DEF_1>no counter</RULE_DEF_1></RULE>"   // a performance rule it cannot read
                + "<RULE><NAME>OTHER</NAME><RULE_TYPE>" + Guid.NewGuid() + "</RULE_TYPE></RULE></RULES>");   // a type this product does not know
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "at.db");
            // Keeps the host so its bku counters can be read after each import.
            var host = new DomainHost((LogWebApiMessage)null, null);
            domain.api.Initialize(host);

            // Three records give one added and one failed, and only BLOCKED1 is stored.
            Assert.True(domain.api.ImportATRules(xml, false, false, null, null, null, null, null));
            Assert.Equal(1, host.bku.added);
            Assert.Equal(1, host.bku.failed);
            Assert.Equal(new[] { "BLOCKED1" }, domain.api.GetList("*").Select(m => m.name).ToArray());
            var rule = Assert.IsType<OmegaSDKRuleQueryBlockedProcess>(domain.api.GetByName("BLOCKED1"));
            // DESCRIPTION becomes the rule's description.
            Assert.Equal("legacy", rule.description);
            Assert.Equal("pubs", rule.SQLDatabaseName);
            Assert.Equal("SQL1", rule.SQLServerInstanceName);
            Assert.Equal(45, rule.SQLTimeout);
            Assert.Equal(12, rule.WaitTime);
            Assert.True(rule.BreakRuleWhenSQLServerNotAvailable);

            // without overwrite an existing rule is left as it is
            Assert.True(domain.api.ImportATRules(xml, false, false, null, null, null, null, null));
            // The counters cover this run only: nothing is added, and BLOCKED1 is counted as
            // skipped.
            Assert.Equal(0, host.bku.added);
            Assert.Equal(1, host.bku.skipped);
            // Releases this test's domain from its pool.
            pool.Release(Prefix);
        }
    }
}
