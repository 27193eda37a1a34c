/*
 * Drives a rule plug-in through OmegaDomainPool. Each fact makes a fresh pool and asks it for the
 * "RenvaVel" domain over a new SQLite file. It then calls domain.api and domain.marshal to save,
 * list, search, copy, rename, delete, export, import and convert rules, and reads them back to
 * check names, types and fields. xUnit builds a new instance for every fact, so each fact gets its
 * own temporary directory, which Dispose removes. A fact needing two databases uses two pools on
 * different file names in the same directory. The import facts first pass a DomainHost to
 * api.Initialize, which carries the restore selection and the added and skipped counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyleDex;
using DrareVel;
using RalriTor;
using SolteRen;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // The Exchange monitor plug-in pair (043 WebApi "RenvaVelWebApi", 226 Marshal "RenvaVelMarshal") loaded by 102 CyleDex
    // into its own AppDomain over the 125 hub on a new SQLite file (042 SQLite tables and mapping, 041 rule entities, 044 rule objects).
    public class ExchangePluginTests : IDisposable
    {
        /// <summary>
        /// The prefix the pool loads the plug-ins by; stored rules and marshal wraps carry it back.
        /// </summary>
        const string Prefix = "RenvaVel";
        /// <summary>
        /// The table named to ExportControlInfo and ImportControlInfo.
        /// </summary>
        const string Table = "VALNEVO_OMEGA_EXCHANGE_RULE";
        /// <summary>
        /// A new Guid per instance keeps concurrent runs and facts from sharing files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "exchange-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The audit user passed to every save, copy, rename and delete.
        /// </summary>
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };

        /// <summary>
        /// The directory must exist before NewDomain puts the log and database files in it.
        /// </summary>
        public ExchangePluginTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            // Cleanup errors are ignored so a file still held open does not fail an otherwise
            // passing fact.
            try { Directory.Delete(dir, true); } catch { }
        }

        OmegaDomain NewDomain(OmegaDomainPool pool, string db)
        {
            Utilities.ConfigureSDKLogger(Path.Combine(dir, "exchange.log"), "TEST");   // the pool hands this log file to the plug-ins
            // The database is a full file path, so a different name gives a separate empty
            // database in the same directory.
            var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = Path.Combine(dir, db) };
            OmegaDomain domain = pool.Get(Prefix, cfg, "TEST", false);
            // The plug-in's database check runs on the new file before any rule call.
            domain.api.CheckDatabase();
            return domain;
        }

        // Released only: unloading a plug-in domain (RemoveUnused) makes Mono abort the next test that starts one.
        static void Unload(OmegaDomainPool pool)
        {
            pool.Release(Prefix);
        }

        [Fact]
        public void PluginDomainSavesListsReadsCopiesRenamesAndDeletesRules()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "exchange.db");
            // The api lives in a separate AppDomain, not the test's own.
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);

            // The true argument saves a new rule; the returned uuid is not empty.
            Guid quota = domain.api.Save(new OmegaSDKRuleMailboxQuota { name = "Quota", Database = "DB01", Mailbox = "*", IssueWarningQuota = true, critical = 3 }, true, user);
            Assert.NotEqual(Guid.Empty, quota);
            domain.api.Save(new OmegaSDKRuleExchangeTransportQueue { name = "Queue", Queue = "Submission", low = 10, medium = 50, critical = 100, FailRetry = true }, true, user);

            // The list is ordered by name, and each type is reported in capitals without the
            // rule-class prefix.
            Assert.Equal(new[] { "Queue:EXCHANGETRANSPORTQUEUE", "Quota:MAILBOXQUOTA" }, domain.api.GetList("*").Select(m => m.name + ":" + m.type).ToArray());
            // The type filter ignores case.
            Assert.Equal(new[] { "Quota" }, domain.api.GetList("mailboxquota").Select(m => m.name).ToArray());
            // Search with true matches part of the name.
            Assert.Equal(new[] { "Queue" }, domain.api.Search("que", true).Select(m => m.name).ToArray());

            // GetByName returns the concrete rule class with its stored uuid and fields.
            var back = Assert.IsType<OmegaSDKRuleMailboxQuota>(domain.api.GetByName("Quota"));
            Assert.Equal(quota, back.uuid);
            Assert.Equal(new object[] { "DB01", "*", true, 3 }, new object[] { back.Database, back.Mailbox, back.IssueWarningQuota, back.critical });

            Guid oldUuid;
            // Copy reports the source's uuid through oldUuid and gives the copy a new one while
            // keeping its fields.
            Guid copy = domain.api.Copy("Queue", "Queue 2", user, out oldUuid);
            Assert.NotEqual(oldUuid, copy);
            Assert.Equal("Submission", Assert.IsType<OmegaSDKRuleExchangeTransportQueue>(domain.api.GetByName("Queue 2")).Queue);
            // Rename keeps the copy's uuid.
            Assert.Equal(copy, domain.api.Rename("Queue 2", "Queue 3", user));

            Assert.True(domain.api.Delete("Queue", user));
            Assert.Equal(new[] { "Queue 3", "Quota" }, domain.api.GetList("*").Select(m => m.name).ToArray());
            Unload(pool);
        }

        [Fact]
        public void SaveRefusesDuplicatesTypeChangesAndBadFieldsAndUpdatesInPlace()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "exchange.db");
            Guid uuid = domain.api.Save(new OmegaSDKRuleMailFlowTest { name = "Flow", Target = "probe@corp.local", critical = 30 }, true, user);

            // A new rule of another type under an existing name is refused.
            Assert.Contains("Duplicated rule name", Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleExchangeWebService { name = "Flow" }, true, user)).Message);
            // With false the save updates the existing rule and returns its uuid.
            Assert.Equal(uuid, domain.api.Save(new OmegaSDKRuleMailFlowTest { name = "Flow", Target = "probe2@corp.local", critical = 60 }, false, user));
            Assert.Equal(60, Assert.IsType<OmegaSDKRuleMailFlowTest>(domain.api.GetByName("Flow")).critical);
            // An update may not change the rule's type.
            Assert.Contains("Rule type does not match", Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleExchangeWebService { name = "Flow" }, false, user)).Message);
            // a target longer than its column (256) is refused by the mapping's check
            Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleMailFlowTest { name = "Flow long", Target = new string('x', 300) }, true, user));

            // Only "Flow" is listed, so none of the refused saves stored a row.
            Assert.Equal(new[] { "Flow" }, domain.api.GetList("*").Select(m => m.name).ToArray());
            Unload(pool);
        }

        [Fact]
        public void MarshalWrapsStoredRuleWithDecryptedPassword()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "exchange.db");
            domain.api.Save(new OmegaSDKRuleSMTPProtocol { name = "SMTP", Logon = @"corp\probe", Password = "S3cret!", Port = 587, SSLMode = "TLS" }, true, user);

            // The wrap is fetched by name, and it carries the plug-in prefix.
            OmegaRuleMarshal wrap = domain.marshal.GetWrap("SMTP", true);
            Assert.Equal(Prefix, wrap.assemblyPrefix);
            // Unwrap rebuilds the typed rule from the wrap, prefix included.
            var rule = Assert.IsType<OmegaSDKRuleSMTPProtocol>(domain.marshal.Unwrap(wrap));
            Assert.Equal(Prefix, rule.assemblyPrefix);
            Assert.Equal(new object[] { "S3cret!", 587, "TLS" }, new object[] { rule.Password, rule.Port, rule.SSLMode });   // stored encrypted, handed on in clear
            // An unknown name throws with the name in the message.
            Assert.Contains("Rule 'none' does not exist", Assert.ThrowsAny<Exception>(() => domain.marshal.GetWrap("none", true)).Message);

            string export = Path.Combine(dir, "export");
            // ExportRules writes one JSON file per rule type, named by the type in lower case.
            domain.api.ExportRules(export);
            string stored = File.ReadAllText(export + @"\smtpprotocol.json");   // the plug-in joins its paths with '\'
            // The backslash in the logon is escaped in JSON.
            Assert.Contains(@"corp\\probe", stored);
            // The password is not written in clear.
            Assert.DoesNotContain("S3cret!", stored);
            Unload(pool);
        }

        [Fact]
        public void RulesExportToJsonAndImportIntoAnEmptyDatabase()
        {
            string backup = Path.Combine(dir, "backup");
            // The backup directory is created before the export writes to it.
            Directory.CreateDirectory(backup);
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "exchange.db");
            // A baseline service rule with one child service row, so the restore must carry child
            // rows too.
            domain.api.Save(new OmegaBaselineRuleService
            {
                name = "Exchange services",
                running = true,
                omegaruleoneservices = new List<OmegaRuleOneService> { new OmegaRuleOneService { display_name = "Transport", service_name = "MSExchangeTransport" } },
            }, true, user);
            domain.api.Save(new OmegaSDKRuleIMAPProtocol { name = "IMAP", Mailbox = "probe", Port = 993 }, true, user);
            // This export writes both rules into the backup directory for the second database to
            // read.
            Assert.True(domain.api.ExportControlInfo("EXCHANGE_RULES", Table, 0, null, backup, true, null, null));

            var pool2 = new OmegaDomainPool();   // a second plug-in domain, on an empty database
            OmegaDomain empty = NewDomain(pool2, "empty.db");
            // The second database starts with no rules.
            Assert.Empty(empty.api.GetList("*"));
            Assert.True(empty.api.ImportControlInfo("EXCHANGE_RULES", Table, 2, DateTime.UtcNow, backup, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));

            // Both types come back with their names.
            Assert.Equal(new[] { "Exchange services:SERVICE", "IMAP:IMAPPROTOCOL" }, empty.api.GetList("*").Select(m => m.name + ":" + m.type).ToArray());
            var service = Assert.IsType<OmegaBaselineRuleService>(empty.api.GetByName("Exchange services"));
            // The child service row is restored with the rule.
            Assert.Equal(new[] { "MSExchangeTransport" }, service.omegaruleoneservices.Select(m => m.service_name).ToArray());
            Assert.Equal(993, Assert.IsType<OmegaSDKRuleIMAPProtocol>(empty.api.GetByName("IMAP")).Port);
            // a restore of a selected name keeps the rules outside the selection
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "IMAP" } });
            // Restoring only "IMAP" leaves "Exchange services" in place.
            Assert.True(empty.api.ImportControlInfo("EXCHANGE_RULES", Table, 2, DateTime.UtcNow, backup, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "Exchange services", "IMAP" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            Unload(pool2);
            Unload(pool);
        }

        [Fact]
        public void ImportATRulesConvertsALegacyRuleAndSkipsItWhenItExists()
        {
            // one AT record of an Exchange web service rule: RULE_DEF_1 holds tab-separated settings
            // (3 failover, 4 trust any SSL, 5 critical, 6 validation status 4 = approved, 10 predictor only)
            string xml = Path.Combine(dir, "at.xml");
            // The second record has no UUID and a fresh, unknown type, so only EWS1 can be
            // converted.
            File.WriteAllText(xml, "<RULES><RULE><UUID>" + Guid.NewGuid() + "</UUID><NAME>EWS1</NAME><DESCRIPTION>legacy</DESCRIPTION>"
                + "<RULE_TYPE>d6a602e9-227f-46d9-84dc-7f931d0dc7ee</RULE_TYPE><RULE_DEF_1>a\tb\tc\t1\t1\t77\t4\tx\tx\tx\t0</RULE_DEF_1></RULE>"
                + "<RULE><NAME>OTHER</NAME><RULE_TYPE>" + Guid.NewGuid() + "</RULE_TYPE></RULE></RULES>");   // a type this product does not know
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "at.db");
            // The host keeps the added and skipped counts each import reports.
            var host = new DomainHost((LogWebApiMessage)null, null);
            domain.api.Initialize(host);

            Assert.True(domain.api.ImportATRules(xml, false, false, null, null, null, null, null));
            // Only the known type is added; the unknown record is not counted as added.
            Assert.Equal(1, host.bku.added);
            Assert.Equal(new[] { "EWS1" }, domain.api.GetList("*").Select(m => m.name).ToArray());
            var rule = Assert.IsType<OmegaSDKRuleExchangeWebService>(domain.api.GetByName("EWS1"));
            Assert.Equal("legacy", rule.description);
            // Field 5 (77) becomes critical, and the 1 flags in fields 3 and 4 become Fina and
            // TrustAnySSL.
            Assert.Equal(77, rule.critical);
            Assert.True(rule.Fina);
            Assert.True(rule.TrustAnySSL);

            // Importing the same file again adds nothing and counts EWS1 as skipped; the counters
            // start over for each import.
            Assert.True(domain.api.ImportATRules(xml, false, false, null, null, null, null, null));
            Assert.Equal(0, host.bku.added);
            Assert.Equal(1, host.bku.skipped);

            // overwriting: EWS1 now has an unapproved condition (6 = 0) and is skipped; saving EWS2 must not save its new description
            File.WriteAllText(xml, "<RULES><RULE><NAME>EWS1</NAME><DESCRIPTION>changed</DESCRIPTION>"
                + "<RULE_TYPE>d6a602e9-227f-46d9-84dc-7f931d0dc7ee</RULE_TYPE><RULE_DEF_1>a\tb\tc\t1\t1\t77\t0\tx\tx\tx\t0</RULE_DEF_1></RULE>"
                + "<RULE><NAME>EWS2</NAME><RULE_TYPE>d6a602e9-227f-46d9-84dc-7f931d0dc7ee</RULE_TYPE><RULE_DEF_1>a\tb\tc\t1\t1\t77\t4\tx\tx\tx\t0</RULE_DEF_1></RULE></RULES>");
            // With overwrite true, EWS2 is the only rule added.
            Assert.True(domain.api.ImportATRules(xml, true, false, null, null, null, null, null));
            Assert.Equal(1, host.bku.added);
            // EWS1 was skipped, so its description stays "legacy".
            Assert.Equal("legacy", domain.api.GetByName("EWS1").description);
            Unload(pool);
        }

        [Fact]
        public void ImportATRulesKeepsPredictorOnlyRulesWithAnUnapprovedCondition()
        {
            // IMAP (10 exchange access 0, 14 predictor only 1), SMTP (11 synthesis mode 0, 15 predictor only 1), EWS (6 status 0, 10 predictor only 1)
            string xml = Path.Combine(dir, "at.xml");
            File.WriteAllText(xml, "<RULES><RULE><NAME>IMAP1</NAME><RULE_TYPE>a7efadef-f4af-43a6-ad3b-d71217eea627</RULE_TYPE><RULE_DEF_1>a\tb\tc\t0\t0\t\t\t143\tprobe\t0\t0\tx\tx\tx\t1</RULE_DEF_1></RULE>"
                + "<RULE><NAME>SMTP1</NAME><RULE_TYPE>a2bec928-86e4-4bf6-9df9-e3481b7b0215</RULE_TYPE><RULE_DEF_1>a\tb\tc\t0\t0\t\t\thelo\t25\t0\t0\t0\tx\tx\tx\t1</RULE_DEF_1></RULE>"
                + "<RULE><NAME>EWS1</NAME><RULE_TYPE>d6a602e9-227f-46d9-84dc-7f931d0dc7ee</RULE_TYPE><RULE_DEF_1>a\tb\tc\t0\t0\t0\t0\tx\tx\tx\t1</RULE_DEF_1></RULE></RULES>");
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "at.db");
            domain.api.Initialize(new DomainHost((LogWebApiMessage)null, null));

            // All three records have an unapproved condition but are predictor-only, so each is
            // imported.
            Assert.True(domain.api.ImportATRules(xml, false, false, null, null, null, null, null));
            // The names are sorted here before comparing, so the list's own order does not matter.
            Assert.Equal(new[] { "EWS1", "IMAP1", "SMTP1" }, domain.api.GetList("*").Select(m => m.name).OrderBy(m => m).ToArray());
            // The predictor-only field maps to SavePredictorOnly.
            Assert.True(Assert.IsType<OmegaSDKRuleIMAPProtocol>(domain.api.GetByName("IMAP1")).SavePredictorOnly);
            Unload(pool);
        }
    }
}
