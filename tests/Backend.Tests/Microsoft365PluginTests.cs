/*
 * Runs a rule plug-in, obtained from an OmegaDomainPool, through its whole rule life cycle on
 * throwaway SQLite files in a temp folder that belongs to one test instance. Each test gets its
 * domain from NewDomain. NewDomain sets up the SDK log, points a SQLite config at a file in the
 * folder, gets the domain for Prefix from the pool and runs CheckDatabase before any rule call.
 * The tests then use domain.api to save, list, read, rename, copy, delete, search, export and
 * import rules, and domain.marshal to wrap them. Each test releases Prefix from its pool at the
 * end, and Dispose removes the folder with everything the tests wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyleDex;
using DrareVel;
using RalriTor;
using TellaVo;
using WelriNia;
using Xunit;

namespace Backend.Tests
{
    // The Microsoft 365 monitor plug-in pair (048 WebApi, 047 Marshal) loaded by 102 CyleDex into its own AppDomain
    // and initialised on a new SQLite file (045 hub, 109 SQLite tables, 117 model and mapping).
    public class Microsoft365PluginTests : IDisposable
    {
        /// <summary>
        /// Key the pool uses to find the plug-in. It comes back as a wrap's assemblyPrefix, and
        /// every Release here must pass the same value.
        /// </summary>
        const string Prefix = "PelvatraOmegaforMicrosoft365";
        /// <summary>
        /// Rule table name given to both ExportControlInfo and ImportControlInfo, so the two sides
        /// of a backup refer to the same table.
        /// </summary>
        const string Table = "VALNEVO_OMEGA_MICROSOFT365_RULE";
        /// <summary>
        /// xUnit makes one class instance per test, so each test gets a fresh GUID folder and never
        /// shares database or backup files with another test.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "m365-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Audit identity passed to every write call (Save, Rename, Copy, Delete). No test checks
        /// what is recorded for it.
        /// </summary>
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };

        public Microsoft365PluginTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            // Cleanup errors are swallowed, so a folder that cannot be deleted does not turn a
            // passing test into a failure.
            try { Directory.Delete(dir, true); } catch { }
        }

        OmegaDomain NewDomain(OmegaDomainPool pool, string db)
        {
            Utilities.ConfigureSDKLogger(Path.Combine(dir, "m365.log"), "TEST");   // the pool hands this log file to the plug-ins
            var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = Path.Combine(dir, db) };
            OmegaDomain domain = pool.Get(Prefix, cfg, "TEST", false);
            // Prepares the new database before the first rule call. Every test in this class
            // relies on it having run, because they all get their domain through this helper.
            domain.api.CheckDatabase();
            return domain;
        }

        [Fact]
        public void PluginDomainSavesListsReadsRenamesCopiesDeletesAndWrapsRules()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "rules.db");
            // The plug-in lives in an AppDomain other than the test host's, so the two friendly
            // names differ.
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);

            // Saving with true creates a new rule and returns its uuid. Saving with false later
            // must return this same uuid for the same name.
            Guid uuid = domain.api.Save(new OmegaSDKRuleMailboxSize { name = "MBX", acceptable_operation = 10, at_limit = 50, mailbox_include = true, mailbox = "a@b.c", fina = true }, true, user);
            Assert.NotEqual(Guid.Empty, uuid);
            domain.api.Save(new OmegaSDKRuleServiceHealth { name = "HEALTH", service_include = true, service = "Exchange", ignore_status = "serviceOperational" }, true, user);

            // a field longer than its column is refused by the model's mapping; a taken name and a rule of another type too
            var bad = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleMailRoundTrip { name = "RTT", send_to = new string('x', 300) }, true, user));
            // The error names the column that is too long. Here send_to is given 300 characters.
            Assert.Contains("send_to", bad.Message);
            // A create (true) under MBX's name fails as a duplicate, even though the rule is of
            // another type.
            Assert.Contains("Duplicated rule name", Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleServiceHealth { name = "MBX" }, true, user)).Message);
            // An update (false) under MBX's name with a ServiceHealth rule fails on the type check
            // instead. So the update path compares types before it writes anything.
            Assert.Contains("Rule type does not match", Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleServiceHealth { name = "MBX" }, false, user)).Message);

            // saving over an existing rule updates it in place
            Assert.Equal(uuid, domain.api.Save(new OmegaSDKRuleMailboxSize { name = "MBX", acceptable_operation = 10, at_limit = 60, mailbox_include = true, mailbox = "a@b.c", fina = true }, false, user));

            // GetList("*") returns every rule with its type in upper case. The expected array puts
            // HEALTH before MBX.
            Assert.Equal(new[] { "HEALTH:SERVICEHEALTH", "MBX:MAILBOXSIZE" }, domain.api.GetList("*").Select(m => m.name + ":" + m.type).ToArray());
            // The read-back is the concrete rule class. at_limit shows that the update's 60
            // replaced the 50 from the first save.
            var back = Assert.IsType<OmegaSDKRuleMailboxSize>(domain.api.GetByName("MBX"));
            Assert.Equal(new int?[] { 10, 60 }, new[] { back.acceptable_operation, back.at_limit });
            Assert.Equal("a@b.c", back.mailbox);
            Assert.True(back.mailbox_include && back.fina);

            // Rename keeps the rule and returns its uuid. Copy reports that same uuid as oldUuid
            // below.
            Guid renamed = domain.api.Rename("HEALTH", "HEALTH2", user);
            Guid oldUuid;
            // Copy gives the new rule a uuid of its own and passes the source's uuid back through
            // the out parameter.
            Guid copy = domain.api.Copy("HEALTH2", "HEALTH3", user, out oldUuid);
            Assert.Equal(renamed, oldUuid);
            Assert.NotEqual(renamed, copy);
            // The copy carries the source's field values, checked here through ignore_status.
            Assert.Equal("serviceOperational", Assert.IsType<OmegaSDKRuleServiceHealth>(domain.api.GetByName("HEALTH3")).ignore_status);
            // Copying a name that does not exist throws rather than returning an empty uuid.
            Assert.Contains("Could not find rule definition", Assert.ThrowsAny<Exception>(() => domain.api.Copy("NONE", "X", user, out oldUuid)).Message);
            // Delete returns true for an existing rule. After that, both a read and a second
            // delete of that name throw.
            Assert.True(domain.api.Delete("HEALTH2", user));
            Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => domain.api.GetByName("HEALTH2")).Message);
            Assert.Contains("does not exist", Assert.ThrowsAny<Exception>(() => domain.api.Delete("HEALTH2", user)).Message);
            // Only the copy HEALTH3 and MBX are left, after HEALTH was renamed and then deleted.
            Assert.Equal(new[] { "HEALTH3", "MBX" }, domain.api.GetList("*").Select(m => m.name).ToArray());

            // Wrap packs the rule with the plug-in's prefix and its upper-case type name. Unwrap
            // rebuilds the concrete class with its values, as the at_limit of 60 shows.
            OmegaRuleMarshal wrap = domain.marshal.Wrap(back);
            Assert.Equal(Prefix, wrap.assemblyPrefix);
            Assert.Equal("MAILBOXSIZE", wrap.ruleType);
            Assert.Equal(60, Assert.IsType<OmegaSDKRuleMailboxSize>(domain.marshal.Unwrap(wrap)).at_limit);
            // GetWrap looks the rule up by name and wraps it in one call.
            Assert.Equal("SERVICEHEALTH", domain.marshal.GetWrap("HEALTH3", true).ruleType);

            pool.Release(Prefix);
        }

        [Fact]
        public void RulesExportToJsonAndImportIntoAnEmptyDatabase()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "source.db");
            // site_url, test_change and change_in_past_minutes are compared again after the round
            // trip.
            domain.api.Save(new OmegaSDKRuleSPSiteChange { name = "CHANGE", site_url = "https://x/sites/a", recursive = true, test_change = true, change_in_past_minutes = 15 }, true, user);
            domain.api.Save(new OmegaSDKRuleExpiringLicense { name = "LIC", warning = true, sku_include = true, sku = "E5" }, true, user);
            string folder = Path.Combine(dir, "backup");
            Directory.CreateDirectory(folder);
            // Exports the M365_RULES rule set into folder. The bool result reports whether the
            // export succeeded.
            Assert.True(domain.api.ExportControlInfo("M365_RULES", Table, 0, null, folder, true, null, null));

            // another pool makes another domain, with its own data layer, on an empty file
            var pool2 = new OmegaDomainPool();
            OmegaDomain empty = NewDomain(pool2, "target.db");
            // The target starts empty, so every rule found after the import comes from the backup.
            Assert.Empty(empty.api.GetList("*"));
            // Imports with OVERWRITE from the folder the first domain exported to. A fresh Guid is
            // passed with each import.
            Assert.True(empty.api.ImportControlInfo("M365_RULES", Table, 2, DateTime.UtcNow, folder, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));

            // Both rules arrive, and their URL, flag, minutes and SKU values are intact.
            Assert.Equal(new[] { "CHANGE", "LIC" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            var change = Assert.IsType<OmegaSDKRuleSPSiteChange>(empty.api.GetByName("CHANGE"));
            Assert.Equal("https://x/sites/a", change.site_url);
            Assert.Equal(true, change.test_change);
            Assert.Equal(15, change.change_in_past_minutes);
            Assert.Equal("E5", Assert.IsType<OmegaSDKRuleExpiringLicense>(empty.api.GetByName("LIC")).sku);
            // a restore of a selected name keeps the rules outside the selection
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "LIC" } });
            // The names_to_restore list set through Initialize just above is what limits this
            // RESTORE. The import still reports success.
            Assert.True(empty.api.ImportControlInfo("M365_RULES", Table, 2, DateTime.UtcNow, folder, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "CHANGE", "LIC" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            // Each pool releases its own hold on the prefix.
            pool.Release(Prefix);
            pool2.Release(Prefix);
        }

        [Fact]
        public void ImportOverARuleChangedSinceTheExportRenamesOrOverwritesAsTheOptionSays()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "restore.db");
            // The exported copy of MC has ignore_older_than set to 7.
            domain.api.Save(new OmegaSDKRuleMessageCenter { name = "MC", classification = "planForChange", ignore_older_than = 7 }, true, user);
            string folder = Path.Combine(dir, "backup");
            Directory.CreateDirectory(folder);
            Assert.True(domain.api.ExportControlInfo("M365_RULES", Table, 0, null, folder, true, null, null));
            System.Threading.Thread.Sleep(1100);   // modify times are kept to the second
            // After the pause the live rule changes to 30, so its modify time is later than the
            // one in the backup.
            domain.api.Save(new OmegaSDKRuleMessageCenter { name = "MC", classification = "planForChange", ignore_older_than = 30 }, false, user);

            // RENAME keeps the changed live rule under MC and adds the backup's version as MC_1.
            Assert.True(domain.api.ImportControlInfo("M365_RULES", Table, 1, DateTime.UtcNow, folder, true, OmegaRestoreOption.RENAME, Guid.NewGuid(), false, false));
            // Passing a type name to GetList lists only rules of that type.
            Assert.Equal(new[] { "MC", "MC_1" }, domain.api.GetList("MESSAGECENTER").Select(m => m.name).ToArray());
            Assert.Equal(30, Assert.IsType<OmegaSDKRuleMessageCenter>(domain.api.GetByName("MC")).ignore_older_than);
            Assert.Equal(7, Assert.IsType<OmegaSDKRuleMessageCenter>(domain.api.GetByName("MC_1")).ignore_older_than);

            // OVERWRITE, using the same backup, replaces the live MC with the exported values,
            // taking ignore_older_than from 30 back to 7.
            Assert.True(domain.api.ImportControlInfo("M365_RULES", Table, 1, DateTime.UtcNow, folder, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));
            Assert.Equal(7, Assert.IsType<OmegaSDKRuleMessageCenter>(domain.api.GetByName("MC")).ignore_older_than);
            pool.Release(Prefix);
        }

        [Fact]
        public void SiteHealthRuleKeepsTenUrlsAndItsPasswordOnlyEncryptedAtRest()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "site.db");
            // web_password is handed to Save in plain text.
            var rule = new OmegaSDKRuleSPSiteHealth { name = "SITES", site_include = true, web_logon = "admin", web_password = "Secret-123" };
            // Only slots 0 and 9 are set. The read-back still has 10 entries, with the unset slots
            // in between.
            rule.SetSiteUrl(0, "https://x/sites/a");
            rule.SetSiteUrl(9, "https://x/sites/j");
            domain.api.Save(rule, true, user);

            var back = Assert.IsType<OmegaSDKRuleSPSiteHealth>(domain.api.GetByName("SITES"));
            Assert.Equal(10, back.site_urls.Count);
            Assert.Equal("https://x/sites/a", back.GetSiteUrl(0));
            Assert.Equal("https://x/sites/j", back.GetSiteUrl(9));
            // Read through the api, the password comes back as it was given.
            Assert.Equal("Secret-123", back.web_password);

            // the table (as the export writes it) holds the password encrypted
            string folder = Path.Combine(dir, "backup");
            Directory.CreateDirectory(folder);
            Assert.True(domain.api.ExportControlInfo("M365_RULES", Table, 0, null, folder, true, null, null));
            // The search covers the whole temp folder, because the file lands beside the backup
            // folder rather than inside it. Single requires exactly one .json file there.
            string json = File.ReadAllText(Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).Single());   // "backup\\<table>.json" where \\ is no separator
            // The logon is stored as written. The match expects the indented JSON spacing of the
            // export.
            Assert.Contains("\"web_logon\": \"admin\"", json);
            // The plain password appears nowhere in the exported row.
            Assert.DoesNotContain("Secret-123", json);
            pool.Release(Prefix);
        }

        [Fact]
        public void ListingByTypeAndSearchingByPattern()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool, "list.db");
            // Three rules of three different types. Two of their names contain "usage" and one
            // starts with "Mailbox".
            domain.api.Save(new OmegaSDKRuleMailboxItem { name = "Mailbox items", mailbox = "*" }, true, user);
            domain.api.Save(new OmegaSDKRuleOneDriveUsage { name = "Drive usage", user = "*" }, true, user);
            domain.api.Save(new OmegaSDKRuleTeamStorUsage { name = "Team usage", team = "*" }, true, user);

            // The type filter ignores case: the lower-case onedriveusage finds the OneDriveUsage
            // rule.
            Assert.Equal(new[] { "Drive usage" }, domain.api.GetList("onedriveusage").Select(m => m.name).ToArray());
            // A known type that has no rules gives an empty list, while an unknown type name
            // throws.
            Assert.Empty(domain.api.GetList("MAILBOXSIZE"));
            Assert.Contains("is not supported", Assert.ThrowsAny<Exception>(() => domain.api.GetList("EXCHANGE")).Message);

            // With the flag true, "usage" matches both names that contain it. With false, the same
            // text matches none.
            Assert.Equal(new[] { "Drive usage", "Team usage" }, domain.api.Search("usage", true).Select(m => m.name).ToArray());
            Assert.Empty(domain.api.Search("usage", false));
            // The regex: prefix switches to a regular expression. ^mail matches "Mailbox items"
            // despite the capital M, so this match ignores case.
            Assert.Equal(new[] { "MAILBOXITEM" }, domain.api.Search("regex:^mail", false).Select(m => m.type).ToArray());
            // A bare * or an empty pattern is refused as not specified, whichever flag is given.
            Assert.Contains("not specified", Assert.ThrowsAny<Exception>(() => domain.api.Search("*", false)).Message);
            Assert.Contains("not specified", Assert.ThrowsAny<Exception>(() => domain.api.Search("", true)).Message);
            pool.Release(Prefix);
        }
    }
}
