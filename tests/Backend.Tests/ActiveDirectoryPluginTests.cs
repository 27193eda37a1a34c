/*
 * Tests the Active Directory monitor plug-in through one OmegaDomain that xUnit shares across the
 * test class. The fixture creates the domain and its log once and unloads it when the class is
 * done. Each test first calls Open to point the domain's api at a SQLite file of its own, then
 * saves, lists, copies, exports and restores rules across the domain boundary and checks what
 * comes back. Because the domain is shared, any state a test sets on it, such as a restore
 * selection, has to be reset before the test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyleDex;
using CyraLix;
using DrareVel;
using RalriTor;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // The Active Directory monitor plug-in pair (039 WebApi, 038 Marshal) loaded by 102 CyleDex into its own AppDomain
    // over the 108 hub on a new SQLite file (037 SQLite tables and mapping, 159 rule entities, 040 rule objects).
    // One plug-in domain for the class, pointed at a new SQLite file by each test: under Mono a plug-in domain made after
    // another one was unloaded in the same process may crash the runtime (SIGSEGV), so the domain is unloaded once, at the end.
    public class ActiveDirectoryPluginDomain : IDisposable
    {
        public const string Prefix = "PelvatraOmegaforActiveDirectory";
        /// <summary>
        /// One temp folder per fixture; each test instance makes its own subfolder under it, and
        /// the whole tree is deleted in Dispose.
        /// </summary>
        public readonly string dir = Path.Combine(Path.GetTempPath(), "ad-" + Guid.NewGuid().ToString("N"));
        public readonly OmegaDomainPool pool = new OmegaDomainPool();
        public readonly OmegaDomain domain;

        public ActiveDirectoryPluginDomain()
        {
            Directory.CreateDirectory(dir);
            Utilities.ConfigureSDKLogger(Path.Combine(dir, "ad.log"), "TEST");   // the pool hands this log file to the plug-ins
            // The domain is created against first.db only so that it exists; every test points it
            // at another file through Open before using it.
            domain = pool.Get(Prefix, new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = Path.Combine(dir, "first.db") }, "TEST", false);
        }

        public void Dispose()
        {
            // Releases the fixture's hold on the prefix before RemoveUnused runs, so that this is
            // the single point where the plug-in domain goes away.
            pool.Release(Prefix);
            pool.RemoveUnused(0);
            // Folder deletion errors are swallowed so that cleanup can never fail the run.
            try { Directory.Delete(dir, true); } catch { }
        }
    }

    /// <summary>
    /// IClassFixture gives every test of this class the same ActiveDirectoryPluginDomain instance,
    /// while xUnit still builds a new ActiveDirectoryPluginTests for each test.
    /// </summary>
    public class ActiveDirectoryPluginTests : IClassFixture<ActiveDirectoryPluginDomain>
    {
        const string Prefix = ActiveDirectoryPluginDomain.Prefix;
        readonly ActiveDirectoryPluginDomain plugin;
        readonly string dir;
        /// <summary>
        /// The audit record passed to every Save, Delete, Copy and Rename below.
        /// </summary>
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };

        public ActiveDirectoryPluginTests(ActiveDirectoryPluginDomain plugin)
        {
            this.plugin = plugin;
            // A fresh subfolder per test instance, so two tests that both open "ad.db" never share
            // a database or an export folder.
            dir = Path.Combine(plugin.dir, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        // the plug-in domain, initialised on a new SQLite file as OmegaDomain.Get does
        OmegaDomain Open(string db)
        {
            OmegaDomain domain = plugin.domain;
            // Every test has to call this first. Without it, the shared domain would still point
            // at the file the previous test used, and that test's rules would show up in this
            // one's lists.
            domain.api.InitializeCOPIASqlite(Path.Combine(dir, db), false, false);
            domain.api.CheckDatabase();
            return domain;
        }

        [Fact]
        public void PluginDomainSavesListsReadsAndDeletesRulesOfEachKind()
        {
            OmegaDomain domain = Open("ad.db");
            // Compares the AppDomain names to show that the api calls cross into the plug-in's own
            // domain and do not run in the test's domain.
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);

            // Passing true to Save marks a new rule. The duplicate test below shows that false
            // saves over an existing one.
            Guid ldap = domain.api.Save(new OmegaSDKRuleLDAPQuery { name = "Locked users", container = "OU=Staff", query_type = 2, attr_name_1 = "lockoutTime", compare_1 = 2, attr_1_value_1 = 0, at_limit = 5 }, true, user);
            Assert.NotEqual(Guid.Empty, ldap);
            domain.api.Save(new OmegaSDKRuleDNS { name = "DC record", object_name = "dc1.corp.local", object_type = 1, test_response_time = true, exceed_limit = 500 }, true, user);

            var all = domain.api.GetList("*");
            // "*" lists every kind, ordered by name ("DC record" before "Locked users"), with the
            // kind shown in upper case.
            Assert.Equal(new[] { "DC record:DNS", "Locked users:LDAPQUERY" }, all.Select(m => m.name + ":" + m.type).ToArray());
            // The kind filter is given in lower case here ("dns") and still matches the DNS rule.
            Assert.Equal(new[] { "DC record" }, domain.api.GetList("dns").Select(m => m.name).ToArray());
            Assert.Equal(new[] { "Locked users" }, domain.api.Search("locked", true).Select(m => m.name).ToArray());

            var back = Assert.IsType<OmegaSDKRuleLDAPQuery>(domain.api.GetByName("Locked users"));
            Assert.Equal(ldap, back.uuid);
            // The values are compared as boxed objects, so each field must hold exactly the type
            // given here: an int 2 would not equal a long 2.
            Assert.Equal(new object[] { "OU=Staff", 2, "lockoutTime", 2, 5 }, new object[] { back.container, back.query_type, back.attr_name_1, back.compare_1, back.at_limit });

            // Delete by name returns true when the rule existed; the list afterwards proves the
            // row is gone.
            Assert.True(domain.api.Delete("DC record", user));
            Assert.Equal(new[] { "Locked users" }, domain.api.GetList("*").Select(m => m.name).ToArray());
        }

        [Fact]
        public void MarshalWrapsStoredRuleWithDecryptedPassword()
        {
            OmegaDomain domain = Open("ad.db");
            domain.api.Save(new OmegaSDKRuleActiveDirectory { name = "AD logon", logon_user = @"corp\svc", password = "S3cret!", test_response_time = true }, true, user);

            // GetWrap looks the rule up by name and tags the wrap with the plug-in's prefix and
            // the rule kind in upper case; Unwrap turns it back into the typed rule.
            OmegaRuleMarshal wrap = domain.marshal.GetWrap("AD logon", true);
            Assert.Equal(Prefix, wrap.assemblyPrefix);
            Assert.Equal("ACTIVEDIRECTORY", wrap.ruleType);
            var rule = Assert.IsType<OmegaSDKRuleActiveDirectory>(domain.marshal.Unwrap(wrap));
            Assert.Equal(Prefix, rule.assemblyPrefix);
            Assert.Equal("S3cret!", rule.password);   // stored encrypted, handed to the engine in clear
            Assert.True(rule.test_response_time);
            // An unknown name throws, and the message quotes the name that was asked for.
            Assert.Contains("Rule 'none' does not exist", Assert.ThrowsAny<Exception>(() => domain.marshal.GetWrap("none", true)).Message);

            // the rule table export shows the password as stored: encrypted
            string export = Path.Combine(dir, "export");
            domain.api.ExportRules(export);
            string stored = File.ReadAllText(export + @"\activedirectory.json");   // the plug-in joins its paths with '\'
            // In the JSON file the backslash of corp\svc is escaped, so the text holds corp\\svc.
            Assert.Contains(@"corp\\svc", stored);
            Assert.DoesNotContain("S3cret!", stored);
            Assert.Contains("{ENC}", stored);
        }

        [Fact]
        public void CopyMakesANewRuleAndRenameKeepsIt()
        {
            OmegaDomain domain = Open("ad.db");
            Guid dns = domain.api.Save(new OmegaSDKRuleDNS { name = "DNS A", object_name = "corp.local", object_type = 6, at_limit = 100 }, true, user);

            Guid oldUuid;
            // Copy returns the uuid of the new rule and gives back the source's uuid through the
            // out argument.
            Guid copy = domain.api.Copy("DNS A", "DNS B", user, out oldUuid);
            Assert.Equal(dns, oldUuid);
            Assert.NotEqual(dns, copy);
            var copied = Assert.IsType<OmegaSDKRuleDNS>(domain.api.GetByName("DNS B"));
            Assert.Equal(new object[] { "corp.local", 6, 100 }, new object[] { copied.object_name, copied.object_type, copied.at_limit });

            // Rename returns the uuid the copy already had, so renaming keeps the rule's identity.
            Assert.Equal(copy, domain.api.Rename("DNS B", "DNS C", user));
            Assert.Equal(new[] { "DNS A", "DNS C" }, domain.api.GetList("*").Select(m => m.name).ToArray());
        }

        [Fact]
        public void RulesExportToJsonAndImportIntoAnEmptyDatabase()
        {
            string backup = Path.Combine(dir, "backup");
            Directory.CreateDirectory(backup);
            OmegaDomain domain = Open("ad.db");
            domain.api.Save(new OmegaBaselineRuleService
            {
                name = "AD services",
                running = true,
                omegaruleoneservices = new List<OmegaRuleOneService>
                {
                    new OmegaRuleOneService { display_name = "Netlogon", service_name = "Netlogon" },
                    new OmegaRuleOneService { display_name = "Kerberos Key Distribution Center", service_name = "kdc" },
                },
            }, true, user);
            domain.api.Save(new OmegaSDKRuleDNS { name = "DC record", object_name = "dc1.corp.local", object_type = 1 }, true, user);
            // Writes the two saved rules into the backup folder; the import below reads them only
            // from there.
            Assert.True(domain.api.ExportControlInfo("ADRULES", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE", 0, null, backup, true, null, null));

            // Re-pointing the same domain at a new file leaves the rules in ad.db untouched and
            // starts from an empty table, which the next assert checks.
            domain = Open("empty.db");
            Assert.Empty(domain.api.GetList("*"));
            Assert.True(domain.api.ImportControlInfo("ADRULES", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE", 2, DateTime.UtcNow, backup, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));

            Assert.Equal(new[] { "AD services:SERVICE", "DC record:DNS" }, domain.api.GetList("*").Select(m => m.name + ":" + m.type).ToArray());
            // a restore of a selected name keeps the rules outside the selection
            domain.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "DC record" } });
            Assert.True(domain.api.ImportControlInfo("ADRULES", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE", 2, DateTime.UtcNow, backup, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "AD services", "DC record" }, domain.api.GetList("*").Select(m => m.name).ToArray());
            // Clears the selection again, because the domain is shared and a later test would
            // otherwise restore only "DC record".
            domain.api.Initialize(new DomainHost((LogWebApiMessage)null, null));
            var service = Assert.IsType<OmegaBaselineRuleService>(domain.api.GetByName("AD services"));
            Assert.True(service.running);
            // The child rows are sorted before the check. The expected order "kdc" before
            // "Netlogon" relies on the default culture-aware comparison: an ordinal sort would put
            // the upper-case 'N' first.
            Assert.Equal(new[] { "kdc", "Netlogon" }, service.omegaruleoneservices.Select(m => m.service_name).OrderBy(m => m).ToArray());
            Assert.Equal("dc1.corp.local", Assert.IsType<OmegaSDKRuleDNS>(domain.api.GetByName("DC record")).object_name);
        }

        [Fact]
        public void SaveRefusesDuplicatesTypeChangesAndBadFieldsAndUpdatesInPlace()
        {
            OmegaDomain domain = Open("ad.db");
            // Saved without an object_type; the later update is checked only on at_limit.
            Guid uuid = domain.api.Save(new OmegaSDKRuleDNS { name = "DNS A", object_name = "a.corp.local", at_limit = 100 }, true, user);

            // a new rule under a name already used is refused, whatever its kind
            Assert.Contains("Duplicated rule name", Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleLDAPQuery { name = "DNS A" }, true, user)).Message);
            // saving over a rule updates it in place; a rule of another kind under its name is refused
            Assert.Equal(uuid, domain.api.Save(new OmegaSDKRuleDNS { name = "DNS A", object_name = "b.corp.local", at_limit = 200 }, false, user));
            // at_limit is now 200, so the save with false changed the existing row and did not add
            // a second one.
            Assert.Equal(200, Assert.IsType<OmegaSDKRuleDNS>(domain.api.GetByName("DNS A")).at_limit);
            Assert.Contains("Rule type does not match", Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleActiveDirectory { name = "DNS A" }, false, user)).Message);
            // a DNS object name longer than its column (256) is refused by the mapping's check
            Assert.Contains("object_name must be a string or array type with a maximum length of '256'",
                Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleDNS { name = "DNS long", object_name = new string('x', 300) }, true, user)).Message);

            // Only "DNS A" is stored: the duplicate, the rule of the wrong kind and the one with
            // the overlong name left nothing behind.
            Assert.Equal(new[] { "DNS A" }, domain.api.GetList("*").Select(m => m.name).ToArray());
            Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => domain.api.GetByName("DNS B")).Message);
            // A kind this plug-in does not handle, such as EVENTLOG, is refused instead of giving
            // an empty list.
            Assert.Contains("not supported", Assert.ThrowsAny<Exception>(() => domain.api.GetList("EVENTLOG")).Message);
            // A search with "*" and false, or with an empty text and true, is refused with "not
            // specified".
            Assert.Contains("not specified", Assert.ThrowsAny<Exception>(() => domain.api.Search("*", false)).Message);
            Assert.Contains("not specified", Assert.ThrowsAny<Exception>(() => domain.api.Search("", true)).Message);
        }
    }
}
