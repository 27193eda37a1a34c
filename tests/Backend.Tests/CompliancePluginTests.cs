/*
 * Tests the Compliance Automator plug-in through an OmegaDomainPool. NewDomain sets up the SDK
 * log, gets a domain for the plug-in prefix on a new SQLite file, and checks that database. The
 * tests then call the domain's api and marshal objects across the AppDomain boundary. They cover
 * saving rules and their validation messages, list, read, rename, copy and delete, wrap and
 * unwrap, export to a folder and import into a domain from a second pool, conversion of a legacy
 * XML rule, and the evaluation of event and log filter formulas. The domain tests end by releasing
 * the prefix on each pool they used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelraVio;
using CyleDex;
using DrareVel;
using QuaveDex;
using RalriTor;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // The Compliance Automator plug-in pair (023 WebApi, 170 Marshal) loaded by 102 CyleDex into its own AppDomain
    // and initialised on a new SQLite file (021 hub, 022 SQLite tables, 166 model).
    public class CompliancePluginTests : IDisposable
    {
        /// <summary>
        /// The pool key for the plug-in; Get and Release use it, and a wrapped rule carries it as
        /// assemblyPrefix.
        /// </summary>
        const string Prefix = "PelvatraComplianceAutomator";
        readonly string dir = Path.Combine(Path.GetTempPath(), "compliance-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The audit identity passed to each save, rename, copy and delete.
        /// </summary>
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };

        public CompliancePluginTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>
        /// Writes the log into the test folder and opens the domain on its own SQLite file, then
        /// prepares that file with CheckDatabase before the test uses the api.
        /// </summary>
        OmegaDomain NewDomain(OmegaDomainPool pool, string db)
        {
            Utilities.ConfigureSDKLogger(Path.Combine(dir, "compliance.log"), "TEST");
            var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = Path.Combine(dir, db) };
            OmegaDomain domain = pool.Get(Prefix, cfg, "TEST", false);
            domain.api.CheckDatabase();
            return domain;
        }

        [Fact]
        public void PluginDomainSavesListsReadsRenamesCopiesDeletesAndWrapsRules()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "rules.db");
            // The pool must give a separate AppDomain, not the one running the test.
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);

            // Save returns the new rule's uuid, which must not be empty.
            Guid uuid = domain.api.Save(new OmegaSDKRuleSYSLOG { name = "SYSLOG1", message_priority = "err", message_facility = "auth", alert_contain_value = "failed" }, true, user);
            Assert.NotEqual(Guid.Empty, uuid);
            domain.api.Save(new OmegaSDKRuleWindowsEventLog { name = "EVT1", log_name = "Security", event_id = "4625,4771" }, true, user);

            // an event ID filter that does not parse is refused
            var bad = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleWindowsEventLog { name = "EVT2", log_name = "Security", event_id = "46x25" }, true, user));
            Assert.Contains("Invalid Event ID Filter", bad.Message);

            // The list order is not asserted, so the names are sorted before comparing.
            Assert.Equal(new[] { "EVT1", "SYSLOG1" }, domain.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            var back = Assert.IsType<OmegaSDKRuleSYSLOG>(domain.api.GetByName("SYSLOG1"));
            Assert.Equal("auth", back.message_facility);
            Assert.Equal("failed", back.alert_contain_value);
            Assert.Equal("4625,4771", Assert.IsType<OmegaSDKRuleWindowsEventLog>(domain.api.GetByName("EVT1")).event_id);

            Guid renamed = domain.api.Rename("EVT1", "EVT1B", user);
            Guid oldUuid;
            Guid copy = domain.api.Copy("EVT1B", "EVT1C", user, out oldUuid);
            // The copy reports the uuid of its source, which is the uuid Rename returned, while
            // the copy itself gets a new uuid.
            Assert.Equal(renamed, oldUuid);
            Assert.NotEqual(renamed, copy);
            Assert.Equal("Security", Assert.IsType<OmegaSDKRuleWindowsEventLog>(domain.api.GetByName("EVT1C")).log_name);
            Assert.True(domain.api.Delete("EVT1B", user));
            // A second delete of the same name throws instead of returning false.
            Assert.ThrowsAny<Exception>(() => domain.api.Delete("EVT1B", user));   // the rule is gone
            Assert.Equal(new[] { "EVT1C", "SYSLOG1" }, domain.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());

            // Wrap tags the rule with the plug-in prefix; Unwrap must give back the typed rule
            // with its fields, and GetWrap finds a wrapped rule by name.
            OmegaRuleMarshal wrap = domain.marshal.Wrap(back);
            Assert.Equal(Prefix, wrap.assemblyPrefix);
            Assert.Equal("auth", Assert.IsType<OmegaSDKRuleSYSLOG>(domain.marshal.Unwrap(wrap)).message_facility);
            Assert.Equal("SYSLOG1", domain.marshal.GetWrap("SYSLOG1", true).name);

            pool.Release(Prefix);
            // After Release, RemoveUnused(0) unloads the domain, so any later access to it throws
            // AppDomainUnloadedException.
            pool.RemoveUnused(0);
            Assert.Throws<AppDomainUnloadedException>(() => domain.domain.FriendlyName);
        }

        [Fact]
        public void RulesExportToJsonAndImportIntoAnEmptyDatabase()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "source.db");
            domain.api.Save(new OmegaSDKRuleSYSLOG { name = "SYSLOG1", message_facility = "auth", alert_contain_value = "failed" }, true, user);
            domain.api.Save(new OmegaSDKRuleWindowsEventLog { name = "EVT1", log_name = "System", event_id = "7036",
                comments = new List<OmegaSDKRuleWindowsEventLogComment> { new OmegaSDKRuleWindowsEventLogComment { event_id = "7036", comment = "service state" } } }, true, user);
            string folder = Path.Combine(dir, "backup");
            Directory.CreateDirectory(folder);
            // Writes this domain's rules into folder, which the import below reads.
            Assert.True(domain.api.ExportControlInfo("COMPLIANCE_RULES", "VALNEVO_OMEGA_COMPLIANCE_RULE", 0, null, folder, true, null, null));

            // another pool makes another domain, with its own data layer, on an empty file
            var pool2 = new OmegaDomainPool();
            OmegaDomain empty = NewDomain(pool2, "target.db");
            // The target file starts with no rules, so everything found after the import came from
            // the export.
            Assert.Empty(empty.api.GetList("*"));
            Assert.True(empty.api.ImportControlInfo("COMPLIANCE_RULES", "VALNEVO_OMEGA_COMPLIANCE_RULE", 2, DateTime.UtcNow, folder, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));

            Assert.Equal(new[] { "EVT1", "SYSLOG1" }, empty.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            Assert.Equal("auth", Assert.IsType<OmegaSDKRuleSYSLOG>(empty.api.GetByName("SYSLOG1")).message_facility);
            var evt = Assert.IsType<OmegaSDKRuleWindowsEventLog>(empty.api.GetByName("EVT1"));
            Assert.Equal("7036", evt.event_id);
            // The rule's list of event comments is restored with it, not only the rule fields.
            Assert.Equal("7036=service state", evt.comments.Select(c => c.event_id + "=" + c.comment).Single());
            // a restore of a selected name keeps the rules outside the selection
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "EVT1" } });
            Assert.True(empty.api.ImportControlInfo("COMPLIANCE_RULES", "VALNEVO_OMEGA_COMPLIANCE_RULE", 2, DateTime.UtcNow, folder, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "EVT1", "SYSLOG1" }, empty.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            pool.Release(Prefix);
            // Both pools hold a domain under the same prefix, so each pool releases its own.
            pool2.Release(Prefix);
        }

        [Fact]
        public void ExportOfTheGenericRuleSubtypeKeepsPowerShellRules()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "ps-source.db");
            domain.api.Save(new OmegaBaselineRulePS { name = "PS1", script = "Get-Date", timeout = 5 }, true, user);
            string folder = Path.Combine(dir, "ps-backup");
            Directory.CreateDirectory(folder);
            // The omegasdkrule argument is the generic rule subtype; the test requires that the
            // PowerShell rule is still in the export.
            Assert.True(domain.api.ExportControlInfo("COMPLIANCE_RULES", "VALNEVO_OMEGA_COMPLIANCE_RULE", 0, null, folder, true, "omegasdkrule", null));

            var pool2 = new OmegaDomainPool();
            OmegaDomain empty = NewDomain(pool2, "ps-target.db");
            Assert.True(empty.api.ImportControlInfo("COMPLIANCE_RULES", "VALNEVO_OMEGA_COMPLIANCE_RULE", 1, DateTime.UtcNow, folder, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));
            // The script survives, and the rule is read back as a PowerShell rule.
            Assert.Equal("Get-Date", Assert.IsType<OmegaBaselineRulePS>(empty.api.GetByName("PS1")).script);
            pool.Release(Prefix);
            pool2.Release(Prefix);
        }

        [Fact]
        public void ImportATRulesConvertsALegacySyslogRuleAndSkipsItWhenItExists()
        {
            // one AT record of a syslog rule: RULE_DEF_1 holds the facility and priority bit masks, then the archive flags
            string xml = Path.Combine(dir, "at.xml");
            File.WriteAllText(xml, "<RULES><RULE><UUID>" + Guid.NewGuid() + "</UUID><NAME>SYSLOG_AT</NAME><DESCRIPTION>legacy</DESCRIPTION>"
                + "<RULE_TYPE>3bef50ed-36bb-46a1-8523-e347af73d084</RULE_TYPE><RULE_DEF_1>3\t24\t0\t1\t0\t0\t1</RULE_DEF_1></RULE></RULES>");
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "at.db");
            var host = new DomainHost((LogWebApiMessage)null, null);
            // The host is kept so the test can read the import counters in bku after each import.
            domain.api.Initialize(host);

            // The converted rule is counted once as added.
            Assert.True(domain.api.ImportATRules(xml, false, false, null, null, null, null, null));
            Assert.Equal(1, host.bku.added);
            var rule = Assert.IsType<OmegaSDKRuleSYSLOG>(domain.api.GetByName("SYSLOG_AT"));
            Assert.Equal("legacy", rule.description);
            // The facility and priority names are built from the bit masks in RULE_DEF_1, and the
            // archive-only flag from the same record.
            Assert.Equal("Security/Authorization,Cron", rule.message_facility);
            Assert.Equal("Error,Warning", rule.message_priority);
            Assert.True(rule.save_archive_only);

            // without overwrite an existing rule is left as it is
            Assert.True(domain.api.ImportATRules(xml, false, false, null, null, null, null, null));
            // The counters restart for each import: added drops from 1 to 0 and the existing rule
            // counts as skipped.
            Assert.Equal(0, host.bku.added);
            Assert.Equal(1, host.bku.skipped);
            pool.Release(Prefix);
        }

        [Fact]
        public void ComplianceRuleNeedsAnInclusiveArchiveFilterAndPowerShellRuleKeepsItsParameters()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "filters.db");

            // only excluding event IDs would archive every other security event: refused
            var ex = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleWindowsCompliance { name = "WCP_X", archive_event_id = "-4624" }, true, user));
            Assert.Contains("No inclusive filter", ex.Message);
            // One inclusive ID, 4624, makes the exclusion -4634 acceptable, and the string is
            // stored exactly as given.
            domain.api.Save(new OmegaSDKRuleWindowsCompliance { name = "WCP_1", archive_event_id = "4624,-4634" }, true, user);
            Assert.Equal("4624,-4634", Assert.IsType<OmegaSDKRuleWindowsCompliance>(domain.api.GetByName("WCP_1")).archive_event_id);

            var ps = new OmegaBaselineRulePS { name = "PS1", script = "Get-Date", timeout = 5,
                parameters = new List<OmegaRulePSParam> { new OmegaRulePSParam { name = "b", value = "2" }, new OmegaRulePSParam { name = "a", value = "1" } } };
            domain.api.Save(ps, true, user);
            var back = Assert.IsType<OmegaBaselineRulePS>(domain.api.GetByName("PS1"));
            // Both parameters come back with their values; their order is not asserted, so they
            // are sorted first.
            Assert.Equal(new[] { "a=1", "b=2" }, back.parameters.Select(p => p.name + "=" + p.value).OrderBy(p => p).ToArray());
            pool.Release(Prefix);
        }

        [Fact]
        public void AdvancedEventFilterIsParsedBeforeTheRuleIsSaved()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "advanced.db");
            // With filter_option 1 the advanced filter text is parsed when the rule is saved.
            domain.api.Save(new OmegaSDKRuleWindowsEventLog { name = "ADV1", log_name = "Security", filter_option = 1,
                advanced_filter = "Event With ID Greater Than 4600 And Less Than 4700" }, true, user);
            Assert.Equal(1, Assert.IsType<OmegaSDKRuleWindowsEventLog>(domain.api.GetByName("ADV1")).filter_option);

            Assert.Contains("Empty Advanced Event Filter", Assert.ThrowsAny<Exception>(() => domain.api.Save(
                new OmegaSDKRuleWindowsEventLog { name = "ADV2", filter_option = 1 }, true, user)).Message);
            // A clause that ends in a dangling Or fails to parse, and the save is refused.
            Assert.Contains("Bad Syntax", Assert.ThrowsAny<Exception>(() => domain.api.Save(
                new OmegaSDKRuleWindowsEventLog { name = "ADV3", filter_option = 1, advanced_filter = "Event With ID Equal 4625 Or" }, true, user)).Message);
            pool.Release(Prefix);
        }

        [Fact]
        public void EventAndLogContentFiltersKeepTheSenseOfTheirComparison()
        {
            var evt = new ObleDor.RawWinEvent { EventBody = "logon failed for bob" };
            // The regex fail.d matches failed in the body, so Contains is true.
            Assert.True(new EventLogLogicFormula().Parse("Event Contains String \"fail.d\" From Event Fields: Text (Regular Expression)").IsTrue(null, evt));
            // logon.*bob does match the body, so Does Not Match is false.
            Assert.False(new EventLogLogicFormula().Parse("Event Does Not Match String \"logon.*bob\" From Event Fields: Text (Regular Expression)").IsTrue(null, evt));

            LogicFormula le = new FileLogLogicFormula().Parse("Log Contains String \"\\d+ ms\" (Numeric Less Than Or Equal 100) (Regular Expression)");
            // The regex matches 100 ms, and 100 is less than or equal to 100, so the check is
            // true; 250 ms fails the same test.
            Assert.True(le.IsTrue(null, "request took 100 ms"));
            Assert.False(le.IsTrue(null, "request took 250 ms"));
            // 50 is not equal to 100, so the negated comparison is true.
            Assert.True(new FileLogLogicFormula().Parse("Log Contains String \"\\d+ ms\" (Numeric Not Equal 100) (Regular Expression)").IsTrue(null, "request took 50 ms"));
            // Without the Regular Expression suffix the plain string equals the line, so Does Not
            // Match is false.
            Assert.False(new FileLogLogicFormula().Parse("Log Does Not Match String \"request done\"").IsTrue(null, "request done"));
            // a group clause that closes with its group number
            Assert.True(new FileLogLogicFormula().Parse("Log Contains String \"took\" (Numeric Of Group 0)").IsTrue(null, "request took 50 ms"));
        }
    }
}
