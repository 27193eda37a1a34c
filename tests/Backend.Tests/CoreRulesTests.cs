/*
 * Tests baseline rule handling on the Omega database. It covers saving, listing, renaming, copying
 * and deleting rules through Api; wrapping a rule for the engine; the delta and SSL password
 * helpers; JSON backup and restore of the rule table; and the mobar settings kept through Link.
 * Tests that use the database first call NewOmega to point the static facade at a fresh SQLite
 * file, while the UseDelta and SSL password tests need no database. The class shares the GSO_COPIA
 * collection name with CoreDatabaseTests, so xUnit runs the tests of both classes one at a time
 * against the shared statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlbeRia;
using DalvoTia;
using ObnoLia;
using RalriTor;
using TelbeTia;
using TellaVo;
using TorsaTor.Models;
using Xunit;

namespace Backend.Tests
{
    // The built-in (baseline) rules of the Omega core database: 066 DalvoTia.Api over 172 ObnoLia and the SQLite
    // back end, 079 AlbeRia's backup/restore of them, and 036 Link's settings (mobar) table.
    // The data layer keeps its settings in statics: one test at a time.
    [Collection("GSO_COPIA")]
    public class CoreRulesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One audit identity, passed to every Save, Rename, Copy and Delete call.
        /// </summary>
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };

        public CoreRulesTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            // Both deletes are best effort; a failure of either is swallowed so cleanup cannot
            // fail a test.
            try { File.Delete(dir + "\\VALNEVO_OMEGA_BASELINE_RULE.json"); Directory.Delete(dir, true); } catch { } // without MONO_IOMAP the JSON lies beside dir
        }

        void NewOmega(string name)
        {
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Path.Combine(dir, name)), null));
            Assert.True(PelvatraOmega_COPIA.CheckDatabase());
        }

        /// <summary>
        /// Builds a running service rule with one child entry for each service name; with no names,
        /// the child list is empty.
        /// </summary>
        static OmegaBaselineRuleService Service(string name, params string[] services) => new OmegaBaselineRuleService
        {
            name = name,
            running = true,
            omegaruleoneservices = services.Select(s => new OmegaRuleOneService { service_name = s }).ToList()
        };

        [Fact]
        public void ApiSavesListsRenamesCopiesAndDeletesRules()
        {
            NewOmega("rules.db");
            var api = new Api();
            // Save returns the rule's uuid. With true, a second rule of the same name is refused,
            // as the next test shows; with false, an existing rule is updated.
            Guid svc = api.Save(Service("Spooler check", "Spooler", "W32Time"), true, user);
            api.Save(new OmegaBaselineRulePerf { name = "CPU busy", perf_object = "Processor", perf_counter = "% Processor Time", compare = 1, value_1 = 90 }, true, user);
            // GetList("*") returns every rule, and sorting makes the check independent of the
            // order the list comes back in.
            Assert.Equal(new[] { "CPU busy", "Spooler check" }, api.GetList("*").Select(m => m.name).OrderBy(m => m));

            // Rename keeps the uuid, so anything that refers to the rule by id still works after
            // the rename.
            Assert.Equal(svc, api.Rename("Spooler check", "Spooler running", user));
            // Copy returns the new rule's uuid and gives the source's uuid through original. The
            // copy carries the source's child service rows.
            Guid copy = api.Copy("Spooler running", "Spooler copy", user, out Guid original);
            Assert.Equal(svc, original);
            Assert.NotEqual(svc, copy);
            var copied = Assert.IsType<OmegaBaselineRuleService>(api.GetRule("Spooler copy"));
            Assert.Equal(new[] { "Spooler", "W32Time" }, copied.omegaruleoneservices.Select(s => s.service_name).OrderBy(s => s));
            var perf = Assert.IsType<OmegaBaselineRulePerf>(api.GetRule("CPU busy"));
            Assert.Equal(90, perf.value_1);

            Assert.True(api.Delete("Spooler running", user));
            Assert.Equal(new[] { "CPU busy", "Spooler copy" }, api.GetList("*").Select(m => m.name).OrderBy(m => m));
            // The copy can still be read by its own uuid after its source is deleted.
            Assert.Equal(copy, api.GetRule(copy).uuid);
        }

        [Fact]
        public void SaveRefusesDuplicatesAndOtherTypesAndUpdatesInPlace()
        {
            NewOmega("save.db");
            var api = new Api();
            Guid sla = api.Save(new OmegaBaselineRuleSLA { name = "Web SLA", timeout = 10 }, true, user);
            // The second Save with true hits the existing name and throws; the test checks the
            // message text, not the exception type.
            var dup = Assert.ThrowsAny<Exception>(() => api.Save(new OmegaBaselineRuleSLA { name = "Web SLA", timeout = 20 }, true, user));
            Assert.Contains("Duplicated rule name", dup.Message);

            // saving over the rule updates it in place, on the context that found it
            Assert.Equal(sla, api.Save(new OmegaBaselineRuleSLA { name = "Web SLA", timeout = 30 }, false, user));
            // The same uuid came back and timeout is now 30, so no second row was added.
            Assert.Equal(30, Assert.IsType<OmegaBaselineRuleSLA>(api.GetRule("Web SLA")).timeout);
            // Saving a service rule under an SLA rule's name fails even in update mode, because
            // the stored type must match.
            var wrong = Assert.ThrowsAny<Exception>(() => api.Save(Service("Web SLA", "W3SVC"), false, user));
            Assert.Contains("Rule type does not match", wrong.Message);
            Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => api.GetRule("Missing")).Message);

            api.Save(new OmegaBaselineRuleWMI { name = "Disk WMI", script = "q", title = "Disks" }, true, user);
            // The first Save created the rule; this one, with false, changes only title.
            api.Save(new OmegaBaselineRuleWMI { name = "Disk WMI", script = "q", title = "Free space" }, false, user);
            Assert.Equal("Free space", Assert.IsType<OmegaBaselineRuleWMI>(api.GetRule("Disk WMI")).title);
        }

        [Fact]
        public void RuleSentToTheEngineKeepsItsSettings()
        {
            NewOmega("wrap.db");
            new Api().Save(new OmegaBaselineRuleAS400Status { name = "Batch queue", job_queue = "QBATCH", job_queue_condition = 2 }, true, user);
            var marshal = new Marshal();
            // GetWrap packs the named rule as it is sent to the engine, and Unwrap restores it.
            // The derived type and its fields must survive the round trip.
            var rule = Assert.IsType<OmegaBaselineRuleAS400Status>(marshal.Unwrap(marshal.GetWrap("Batch queue", true)));
            Assert.Equal("QBATCH", rule.job_queue);
            Assert.Equal(2, rule.job_queue_condition);
        }

        [Fact]
        public void PerfRulesNeedDeltasOnlyForCalculatedValues()
        {
            var api = new Api();
            var simple = new OmegaBaselineRulePerf { name = "p", rule_option = OmegaPerfRuleBase.PERFMON_RULE_OPTIONS.SIMPLE, calculation = 1 };
            // Worked case: a SIMPLE rule with calculation 1 needs a delta; with calculation 0 it
            // does not.
            Assert.True(api.UseDelta(simple));
            simple.calculation = 0;   // the last value needs no delta
            Assert.False(api.UseDelta(simple));

            var counters = new OmegaBaselineRulePerf
            {
                name = "m",
                rule_option = OmegaPerfRuleBase.PERFMON_RULE_OPTIONS.PERFMON_2000,
                calculation = 1,
                omegaruleonecounters = new List<OmegaRuleOneCounter> { new OmegaRuleOneCounter { calculation = 0 } }
            };
            // Worked case: the rule's own calculation is 1, but with a counter list only the
            // counters count. One counter at 0 gives false; adding a counter at 2 gives true.
            Assert.False(api.UseDelta(counters));   // several counters: their own calculations count
            counters.omegaruleonecounters.Add(new OmegaRuleOneCounter { calculation = 2 });
            Assert.True(api.UseDelta(counters));
        }

        [Fact]
        public void SslCertPasswordListIsSentOnlyWhenAVariableExpands()
        {
            var api = new Api();
            // The value is a password list: a heading line starting with #, then one machine, tab,
            // password entry per line.
            Environment.SetEnvironmentVariable("RULES_TEST_PFX", "# machine and password\nWEB1\tsecret1\nweb2\tsecret2");
            // pfx_pass names the variable between percent signs, so it expands to that list.
            var extra = api.GetRuleUsedExtra(new OmegaBaselineRuleSSLCert { name = "c", pfx_pass = "%RULES_TEST_PFX%" }, "WEB1");
            Assert.Equal("secret1", extra.pfx_passwords["WEB1"]);
            // The list has web2 in lower case, yet the lookup by WEB2 finds it, so machine names
            // match without regard to case.
            Assert.Equal("secret2", extra.pfx_passwords["WEB2"]);
            // a plain password, even with list or wildcard characters, is no list
            Assert.Null(api.GetRuleUsedExtra(new OmegaBaselineRuleSSLCert { name = "c", pfx_pass = "pa*ss,word" }, "WEB1"));
        }

        [Fact]
        public void BaselineRulesExportToJsonAndImportIntoEmptyDatabase()
        {
            NewOmega("source.db");
            var api = new Api();
            api.Save(Service("Spooler check", "Spooler"), true, user);
            api.Save(new OmegaBaselineRuleSLA { name = "Web SLA", timeout = 10 }, true, user);

            var metadata = new Dictionary<string, OmegaXferDataInfo>();
            // Export writes the table to a JSON file in dir and records its row count in metadata.
            // The same dictionary is passed to every import below.
            Assert.True(OmegaXferDataJson.ExportOneSqlTable<OmegaBaselineRuleXferDataJson>(dir, true, metadata));
            Assert.Equal(2, metadata["VALNEVO_OMEGA_BASELINE_RULE"].rowCount);
            // The backslash path is the same one Dispose deletes.
            Assert.Contains("\"Spooler check\"", File.ReadAllText(dir + "\\VALNEVO_OMEGA_BASELINE_RULE.json"));

            // Pointing the facade at a new file gives an empty database to restore into.
            NewOmega("target.db");
            Assert.Empty(api.GetList("*"));
            var log = new List<string>();
            // The callback receives an operation and a name for each restored row; only those two
            // are logged.
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<OmegaBaselineRuleXferDataJson>(dir, true, OmegaRestoreOption.RESTORE,
                (task, category, op, name, old) => log.Add(op + " " + name), Guid.NewGuid(), false, false, null, null, metadata));
            Assert.DoesNotContain(log, l => l.StartsWith("ERROR"));
            Assert.Equal(new[] { "INSERT Spooler check", "INSERT Web SLA" }, log.OrderBy(l => l));   // new rows, none replaced
            Assert.Equal(new[] { "Spooler check", "Web SLA" }, api.GetList("*").Select(m => m.name).OrderBy(m => m));
            Assert.Equal("Spooler", Assert.IsType<OmegaBaselineRuleService>(api.GetRule("Spooler check")).omegaruleoneservices.Single().service_name);

            // a rule changed since the backup: RENAME keeps it and restores the saved one under a new name
            api.Save(new OmegaBaselineRuleSLA { name = "Web SLA", timeout = 99 }, false, user);
            // Worked case: Web SLA now has timeout 99, against 10 in the backup. RENAME leaves the
            // 99 rule in place and inserts the backup row as Web SLA_1 with 10.
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<OmegaBaselineRuleXferDataJson>(dir, true, OmegaRestoreOption.RENAME,
                (task, category, op, name, old) => log.Add(op + " " + name), Guid.NewGuid(), false, false, null, null, metadata));
            Assert.Equal(99, Assert.IsType<OmegaBaselineRuleSLA>(api.GetRule("Web SLA")).timeout);
            Assert.Equal(10, Assert.IsType<OmegaBaselineRuleSLA>(api.GetRule("Web SLA_1")).timeout);
            Assert.Contains("RENAME Web SLA_1", log);

            // OVERWRITE of one selected rule replaces that rule only: the others, in the backup or not, stay
            api.Save(new OmegaBaselineRulePerf { name = "CPU busy", perf_object = "Processor", perf_counter = "% Processor Time", compare = 1, value_1 = 90 }, true, user);
            // The list selects the rules to restore. Web SLA goes from 99 back to the backup's 10,
            // while CPU busy, which is not in the backup, and Web SLA_1 remain.
            Assert.True(OmegaXferDataJson.ImportOneSqlTable<OmegaBaselineRuleXferDataJson>(dir, true, OmegaRestoreOption.OVERWRITE,
                (task, category, op, name, old) => log.Add(op + " " + name), Guid.NewGuid(), false, false, null, new List<string> { "Web SLA" }, metadata));
            Assert.Equal(10, Assert.IsType<OmegaBaselineRuleSLA>(api.GetRule("Web SLA")).timeout);
            Assert.Equal(new[] { "CPU busy", "Spooler check", "Web SLA", "Web SLA_1" }, api.GetList("*").Select(m => m.name).OrderBy(m => m));
        }

        [Fact]
        public void MobarSettingsAreAddedUpdatedAndRemoved()
        {
            NewOmega("mobar.db");
            ElsaLia.Link.SetMobarStringValue("SMTP_SERVER", "mail.example");
            // Setting the same key twice updates the value, and the read returns the second value.
            ElsaLia.Link.SetMobarStringValue("SMTP_SERVER", "relay.example");
            Assert.Equal("relay.example", ElsaLia.Link.GetMobarStringValue("SMTP_SERVER", "none"));
            // The row's checksum must match one recomputed from its fields, so the update also
            // refreshes record_header.
            var row = PelvatraOmega_COPIA.Get<OmegaConfigTable>(m => m.key_name == "SMTP_SERVER", false);
            Assert.Equal(row.calculateCheckSum(), row.record_header.md5_checksum);

            ElsaLia.Link.SetMobarIntValue("PURGE_DAYS", 30);
            Assert.Equal(30, ElsaLia.Link.GetMobarIntValue("PURGE_DAYS", 7));
            // With a third argument of 20, the call returns 20 rather than the stored 30.
            Assert.Equal(20, ElsaLia.Link.GetMobarIntValue("PURGE_DAYS", 7, 20));
            // Setting null removes the value, so the default 7 is returned again.
            ElsaLia.Link.SetMobarIntValue("PURGE_DAYS", null);
            Assert.Equal(7, ElsaLia.Link.GetMobarIntValue("PURGE_DAYS", 7));
        }
    }
}
