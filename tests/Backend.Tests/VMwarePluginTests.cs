/*
 * Tests a rule plug-in that OmegaDomainPool loads into a separate AppDomain, driving its WebApi
 * (save, list, get, rename, copy, delete, export, import) and its marshal (wrap, unwrap) against
 * SQLite files. The xUnit class fixture keeps one domain for every test in the class. Each test
 * first calls OnNewFile, which loads the domain on its first call and afterwards only points the
 * same WebApi at a new, empty database file. So OnNewFile must come before any other domain call,
 * and state a test leaves in the WebApi carries over into later tests. xUnit builds a new class
 * instance for each test, so each test gets its own temporary directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyleDex;
using DrareVel;
using EvdeNix;
using RalriTor;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // One VMware plug-in domain for the class (Mono 6.8 crashes when a plug-in's assemblies are loaded again into a new
    // AppDomain after their first one was unloaded); each test points the domain at its own new SQLite file.
    public class VMwareDomainFixture
    {
        /// <summary>
        /// Shared by all tests in the class through the class fixture; it is only used for the
        /// first load of the domain.
        /// </summary>
        public readonly OmegaDomainPool pool = new OmegaDomainPool();
        /// <summary>
        /// Null until the first OnNewFile call, then reused by every later test in the class.
        /// </summary>
        public OmegaDomain domain;
    }

    // The VMware monitor plug-in pair (064 WebApi, 156 Marshal) loaded by 102 CyleDex into its own AppDomain
    // on new SQLite files (126 hub, 149 SQLite tables, 160 model and mapping).
    public class VMwarePluginTests : IDisposable, IClassFixture<VMwareDomainFixture>
    {
        /// <summary>
        /// The pool picks the plug-in by this prefix, and the wrap test expects the same value back
        /// in assemblyPrefix.
        /// </summary>
        const string Prefix = "FenteZo";
        /// <summary>
        /// The Guid suffix gives each test instance its own folder, so file names such as "backup"
        /// or "refuse.db" can repeat across tests without clashing.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "vmware-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Audit identity passed to every Save, Rename, Copy and Delete call.
        /// </summary>
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };
        readonly VMwareDomainFixture fixture;

        public VMwarePluginTests(VMwareDomainFixture fixture)
        {
            this.fixture = fixture;
            // Created up front because every database file and backup folder of the test lives
            // inside it.
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Any failure while deleting is ignored, so cleanup cannot fail a test whose
            // assertions passed.
            try { Directory.Delete(dir, true); } catch { }
        }

        // The pool loads the domain on the first file; later files are handed to the same WebApi as the pool does.
        OmegaDomain OnNewFile(string db)
        {
            // Database files always sit in this instance's folder.
            string path = Path.Combine(dir, db);
            // Only the first test in the class takes this branch. Later ones reuse the loaded
            // domain.
            if (fixture.domain == null)
            {
                // The SDK logger is set up once, before the pool loads the plug-in.
                Utilities.ConfigureSDKLogger(Path.Combine(Path.GetTempPath(), "vmware-tests.log"), "TEST");
                var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = path };
                fixture.domain = fixture.pool.Get(Prefix, cfg, "TEST", false);
            }
            else
                fixture.domain.api.InitializeCOPIASqlite(path, false, false);
            // Runs on both branches, so a freshly created or newly pointed-to file gets its tables
            // before the test reads it. The import tests rely on the target file starting with no
            // rules.
            fixture.domain.api.CheckDatabase();
            return fixture.domain;
        }

        /// <summary>
        /// Counters get rank 1, 2, … in argument order, each comparing a "mem" counter against 80.
        /// For example, ("VMP1", "active", "consumed") gives ranks 1 and 2, and the read-back
        /// assertion sorts by that rank. With no counter names the list is empty.
        /// </summary>
        static OmegaSDKRuleVMPerformance VMPerformanceRule(string name, params string[] counters) => new OmegaSDKRuleVMPerformance
        {
            name = name,
            rule_type = EvdeNix.Constants.uuidVMPerformance,   // the console sets the kind of object the rule watches
            perf_object = "cpu",
            perf_counter = "usage",
            omegaruleonecounters = counters.Select((c, i) => new OmegaRuleOneCounter { rank = i + 1, perf_object = "mem", perf_counter = c, compare = 1, value_1 = 80 }).ToList(),
        };

        [Fact]
        public void PluginDomainSavesListsRenamesCopiesDeletesAndWrapsVMwareRules()
        {
            // Full life cycle on one file: two rules of different kinds are saved, read back,
            // renamed, copied and deleted, then one is wrapped and unwrapped through the marshal.
            OmegaDomain domain = OnNewFile("vmware.db");
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);

            // The second Save argument is true when adding a new rule and false when saving over
            // an existing one. The refusal test shows each flag's failure. The returned uuid must
            // not be empty.
            Guid host = domain.api.Save(new OmegaSDKRuleHostStatus { name = "HS1", connected = true, maintenance = true }, true, user);
            Assert.NotEqual(Guid.Empty, host);
            Guid perf = domain.api.Save(VMPerformanceRule("VMP1", "active", "consumed"), true, user);

            // "*" lists every kind, and the expected arrays across these tests are in name order,
            // each paired with its upper-case type name.
            Assert.Equal(new[] { "HS1:HOSTSTATUS", "VMP1:VMPERFORMANCE" }, domain.api.GetList("*").Select(m => m.name + ":" + m.type).ToArray());
            // performance rules share one table: the list of a kind is picked by the rule type
            Assert.Equal(new[] { "VMP1" }, domain.api.GetList("VMPERFORMANCE").Select(m => m.name).ToArray());
            // Even though host and VM performance rules share one table, the host list stays empty
            // here.
            Assert.Empty(domain.api.GetList("HOSTPERFORMANCE"));

            // GetByName returns the concrete rule class, and its uuid matches the one Save
            // returned.
            var hs = Assert.IsType<OmegaSDKRuleHostStatus>(domain.api.GetByName("HS1"));
            Assert.Equal(host, hs.uuid);
            Assert.True(hs.connected && hs.maintenance && !hs.disconnected);
            var vmp = Assert.IsType<OmegaSDKRuleVMPerformance>(domain.api.GetByName("VMP1"));
            // Sorted by rank because the test does not rely on the order in which counters come
            // back.
            Assert.Equal(new[] { "active", "consumed" }, vmp.omegaruleonecounters.OrderBy(m => m.rank).Select(m => m.perf_counter).ToArray());

            // Rename keeps the rule's uuid and returns it.
            Assert.Equal(perf, domain.api.Rename("VMP1", "VMP2", user));
            // Copy returns the new rule's uuid and reports the source uuid through the out
            // parameter.
            Guid copy = domain.api.Copy("VMP2", "VMP3", user, out Guid original);
            Assert.Equal(perf, original);
            Assert.NotEqual(perf, copy);
            // The copy carries both child counters of its source.
            Assert.Equal(2, Assert.IsType<OmegaSDKRuleVMPerformance>(domain.api.GetByName("VMP3")).omegaruleonecounters.Count);
            Assert.True(domain.api.Delete("HS1", user));
            // After deleting HS1, only the renamed rule and its copy remain.
            Assert.Equal(new[] { "VMP2", "VMP3" }, domain.api.GetList("*").Select(m => m.name).ToArray());

            // The wrap carries the plug-in prefix and the rule type name, and Unwrap rebuilds the
            // concrete rule from it, counters included.
            OmegaRuleMarshal wrap = domain.marshal.GetWrap("VMP3", true);
            Assert.Equal(Prefix, wrap.assemblyPrefix);
            Assert.Equal("VMPERFORMANCE", wrap.ruleType);
            var unwrapped = Assert.IsType<OmegaSDKRuleVMPerformance>(domain.marshal.Unwrap(wrap));
            Assert.Equal("VMP3", unwrapped.name);
            Assert.Equal(2, unwrapped.omegaruleonecounters.Count);
        }

        [Fact]
        public void SaveRefusesDuplicateNamesMismatchedTypesAndForeignRules()
        {
            // Each refusal below leaves the database as it was, which the final list assertion
            // checks.
            OmegaDomain domain = OnNewFile("refuse.db");
            domain.api.Save(new OmegaSDKRuleSnapshot { name = "SNAP1", vm_name = "web*", exceed_count = 3 }, true, user);

            // Saving a name that already exists as a new rule is refused by name, even with
            // different field values.
            var dup = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleSnapshot { name = "SNAP1" }, true, user));
            Assert.Contains("Duplicated rule name", dup.Message);
            // Saving over an existing name with a rule of a different kind is refused.
            var wrong = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleHostStatus { name = "SNAP1" }, false, user));
            Assert.Contains("Rule type does not match", wrong.Message);
            // a rule of another product has no table here
            Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaBaselineRuleService { name = "SVC1" }, true, user));
            // NAME is nvarchar(256): the model refuses a longer one before it reaches the table
            Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleSnapshot { name = new string('x', 300) }, true, user));

            // saving over an existing rule updates it in place, its counters replaced
            domain.api.Save(VMPerformanceRule("VMP1", "active", "consumed"), true, user);
            // The update replaces the counter list: two counters become one.
            domain.api.Save(VMPerformanceRule("VMP1", "swapped"), false, user);
            var vmp = Assert.IsType<OmegaSDKRuleVMPerformance>(domain.api.GetByName("VMP1"));
            Assert.Equal("swapped", Assert.Single(vmp.omegaruleonecounters).perf_counter);
            // The update added no row: only the two names saved successfully are listed.
            Assert.Equal(new[] { "SNAP1", "VMP1" }, domain.api.GetList("*").Select(m => m.name).ToArray());
        }

        [Fact]
        public void PerformanceRulesReadBackAsTheObjectKindTheirRuleTypeNames()
        {
            // The same model class reads back as different classes depending on rule_type.
            OmegaDomain domain = OnNewFile("kinds.db");
            var hostRule = VMPerformanceRule("HP1", "active");
            // Only rule_type changes. The stored row is then read back as a host performance rule.
            hostRule.rule_type = EvdeNix.Constants.uuidHostPerformance;
            domain.api.Save(hostRule, true, user);
            var host = Assert.IsType<OmegaSDKRuleHostPerformance>(domain.api.GetByName("HP1"));
            // The host performance rule class reports "esx" as its only node type.
            Assert.Equal(new[] { "esx" }, host.supported_node_types);
            Assert.Equal(new[] { "HP1" }, domain.api.GetList("HOSTPERFORMANCE").Select(m => m.name).ToArray());

            // a performance rule saved without a known object kind is stored, but cannot be read back as a rule
            var untyped = VMPerformanceRule("NOKIND");
            // An empty Guid matches no known object kind.
            untyped.rule_type = Guid.Empty;
            domain.api.Save(untyped, true, user);
            // Reading the stored row fails with an "Unknown Rule Type" message, while a name that
            // does not exist throws MyUserException specifically.
            var ex = Assert.ThrowsAny<Exception>(() => domain.api.GetByName("NOKIND"));
            Assert.Contains("Unknown Rule Type", ex.Message);
            Assert.Throws<MyUserException>(() => domain.api.GetByName("MISSING"));
        }

        [Fact]
        public void RulesExportToJsonAndImportIntoAnEmptyDatabase()
        {
            // Two rules of different kinds are exported to JSON on one file and imported into a
            // second, empty file held by the same domain.
            OmegaDomain domain = OnNewFile("source.db");
            domain.api.Save(new OmegaBaselineRulePS { name = "PS1", script = "Get-VM", parameters = new List<OmegaRulePSParam> { new OmegaRulePSParam { name = "vc", value = "vc1", type = 1 } } }, true, user);
            domain.api.Save(new OmegaSDKRuleSnapshot { name = "SNAP1", vm_name = "web*", exceed_count = 3 }, true, user);
            string work = Path.Combine(dir, "backup");
            Directory.CreateDirectory(work);
            // Exports the table named in the second argument into the work folder as a JSON file
            // named after that table.
            Assert.True(domain.api.ExportControlInfo("VMWARE_RULES", "VALNEVO_OMEGA_VMWARE_RULE", 0, null, work, true, null, null));
            Assert.Contains("\"SNAP1\"", File.ReadAllText(work + "\\" + "VALNEVO_OMEGA_VMWARE_RULE.json"));   // the exporter joins with a backslash

            // The domain now points at the new file, and source.db stays on disk but is no longer
            // used.
            OmegaDomain empty = OnNewFile("target.db");
            Assert.Empty(empty.api.GetList("*"));
            // Restores every exported rule into the empty file, including child rows such as
            // script parameters.
            Assert.True(empty.api.ImportControlInfo("VMWARE_RULES", "VALNEVO_OMEGA_VMWARE_RULE", 2, DateTime.UtcNow, work, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "PS1", "SNAP1" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            var ps = Assert.IsType<OmegaBaselineRulePS>(empty.api.GetByName("PS1"));
            // The child parameter row survives the round trip with its value.
            Assert.Equal("vc1", Assert.Single(ps.parameters).value);
            Assert.Equal(3, Assert.IsType<OmegaSDKRuleSnapshot>(empty.api.GetByName("SNAP1")).exceed_count);
            // a restore of a selected name keeps the rules outside the selection
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "SNAP1" } });
            Assert.True(empty.api.ImportControlInfo("VMWARE_RULES", "VALNEVO_OMEGA_VMWARE_RULE", 2, DateTime.UtcNow, work, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "PS1", "SNAP1" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            // Resets the host so later tests in the class, which share this domain, do not run
            // with a restore selection.
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null));
        }

        [Fact]
        public void ImportSelectionOfAStatusKindListsOnlyTheRulesOfThatKind()
        {
            // the status rules of VMs, clusters, data centers and resource pools share one table, told apart by rule type
            OmegaDomain domain = OnNewFile("status.db");
            domain.api.Save(new OmegaSDKRuleVMStatus { name = "VMS1", rule_type = EvdeNix.Constants.uuidVMStatus, red = true }, true, user);
            domain.api.Save(new OmegaSDKRuleClusterStatus { name = "CLS1", rule_type = EvdeNix.Constants.uuidClusterStatus, red = true }, true, user);
            string work = Path.Combine(dir, "backup");
            Directory.CreateDirectory(work);
            Assert.True(domain.api.ExportControlInfo("VMWARE_RULES", "VALNEVO_OMEGA_VMWARE_RULE", 0, null, work, true, null, null));

            // The last argument selects a kind by its lower-case class name, and only rules of
            // that kind are returned from the exported files.
            ImportSelection vms = domain.api.ReadImportZIP("VMWARE_RULES", "VALNEVO_OMEGA_VMWARE_RULE", 2, DateTime.UtcNow, work, "omegasdkrulevmstatus");
            Assert.Equal(new[] { "VMS1" }, vms.objects.Select(m => m.name).ToArray());
            ImportSelection clusters = domain.api.ReadImportZIP("VMWARE_RULES", "VALNEVO_OMEGA_VMWARE_RULE", 2, DateTime.UtcNow, work, "omegasdkruleclusterstatus");
            Assert.Equal(new[] { "CLS1" }, clusters.objects.Select(m => m.name).ToArray());
        }
    }
}
