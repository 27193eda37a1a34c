/*
 * Exercises the SNMP monitor plug-in through an OmegaDomain from an OmegaDomainPool. The tests
 * cover rule saving, listing, renaming, copying and deleting, marshal wrapping, JSON export and
 * import, tag rewriting and MIB loading. SnmpDomainFixture holds one domain for every test in the
 * class. OnNewFile creates that domain on its first call, and on later calls points the same
 * WebApi at another SQLite file; either way it then runs CheckDatabase. Each test instance gets
 * its own temporary folder, created in the constructor and deleted in Dispose, so every test works
 * on a file of its own. The MIB test does not use the domain; it writes its files into the upload
 * folder beside the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyleDex;
using DrareVel;
using PeltaZo;
using QuameVio;
using RalriTor;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // One SNMP plug-in domain for the class: Mono 6.8 crashes when a plug-in's assemblies are loaded again into a new
    // AppDomain after their first domain was unloaded and a rule is saved there; each test points the domain at its own file.
    public class SnmpDomainFixture
    {
        /// <summary>
        /// The tests in this class take the domain from this pool on first use and never call
        /// Release on it.
        /// </summary>
        public readonly OmegaDomainPool pool = new OmegaDomainPool();
        /// <summary>
        /// Null until the first OnNewFile call sets it; every later test in the class reuses it.
        /// </summary>
        public OmegaDomain domain;
    }

    // The SNMP monitor plug-in pair (057 WebApi, 141 Marshal) loaded by 102 CyleDex into its own AppDomain
    // on new SQLite files (055 hub, 089 SQLite tables, 171 mapping, 113 model).
    public class SnmpPluginTests : IDisposable, IClassFixture<SnmpDomainFixture>
    {
        /// <summary>
        /// The pool loads by this prefix, and the first test asserts that a wrap carries the same
        /// value as assemblyPrefix.
        /// </summary>
        const string Prefix = "PelvatraOmegaforSNMP";
        /// <summary>
        /// A new GUID per test instance means no two tests share database files or the backup
        /// folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "snmp-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Audit identity passed to every Save, Rename, Copy and Delete call in this class.
        /// </summary>
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };
        readonly SnmpDomainFixture fixture;

        public SnmpPluginTests(SnmpDomainFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for each test, so each test gets a fresh folder here.
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Any failure to delete, such as a file still in use, is ignored so that teardown
            // cannot fail a test that passed.
            try { Directory.Delete(dir, true); } catch { }
        }

        // The pool loads the domain on the first file; later files are handed to the same WebApi as the pool does.
        OmegaDomain OnNewFile(string db)
        {
            string path = Path.Combine(dir, db);
            // Only the first call in the class configures the SDK log and asks the pool for the
            // domain on this file.
            if (fixture.domain == null)
            {
                // The log goes to the temp folder itself rather than into dir, because Dispose
                // deletes dir after each test while the domain lives on.
                Utilities.ConfigureSDKLogger(Path.Combine(Path.GetTempPath(), "snmp-tests.log"), "TEST");
                var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = path };
                fixture.domain = fixture.pool.Get(Prefix, cfg, "TEST", false);
            }
            else
                fixture.domain.api.InitializeCOPIASqlite(path, false, false);
            // Runs on both branches, after the file is chosen, so the database the test is about
            // to use is checked first.
            fixture.domain.api.CheckDatabase();
            return fixture.domain;
        }

        /// <summary>
        /// Each call returns a new COMBINED IF-MIB rule, so tests can change it freely. Rank 1 is a
        /// numeric check on ifInOctets with calculation 1 and bounds 10 and 90. Rank 2 is a text
        /// compare of ifOperStatus against "down".
        /// </summary>
        static OmegaSDKRuleSNMP CombinedSnmpRule(string name) => new OmegaSDKRuleSNMP
        {
            name = name,
            mib = "IF-MIB",
            rule_option = 1,    // COMBINED: the objects below, joined by subrule_logic
            subrule_logic = 0,
            omegasdkruleoneobjects = new List<OmegaSDKRuleOneObject>
            {
                new OmegaSDKRuleOneObject { rank = 1, oid = "1.3.6.1.2.1.2.2.1.10", object_name = "ifInOctets", calculation = 1, compare = 1, value_1 = 10, value_2 = 90 },
                new OmegaSDKRuleOneObject { rank = 2, oid = "1.3.6.1.2.1.2.2.1.8", object_name = "ifOperStatus", text_compare = 1, text_value = "down" },
            },
        };

        [Fact]
        public void PluginDomainSavesListsRenamesCopiesDeletesAndWrapsSnmpRules()
        {
            OmegaDomain domain = OnNewFile("snmp.db");
            // The plug-in runs in an AppDomain other than the test runner's.
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);

            // The true flag marks a new rule. The returned UUID is what Rename must keep and Copy
            // must replace below.
            Guid snmp = domain.api.Save(CombinedSnmpRule("IF1"), true, user);
            Assert.NotEqual(Guid.Empty, snmp);
            domain.api.Save(new OmegaSDKRuleDeviceConfiguration { name = "CFG1", backup_only = true, timeout = 30 }, true, user);

            // "*" lists every rule type, ordered by name: CFG1 comes before IF1 although IF1 was
            // saved first. "SNMP" narrows the list to the SNMP rule.
            Assert.Equal(new[] { "CFG1", "IF1" }, domain.api.GetList("*").Select(m => m.name).ToArray());
            Assert.Equal(new[] { "IF1" }, domain.api.GetList("SNMP").Select(m => m.name).ToArray());

            // GetByName returns the base type; IsType checks that the concrete SNMP rule came back
            // with its UUID.
            var back = Assert.IsType<OmegaSDKRuleSNMP>(domain.api.GetByName("IF1"));
            Assert.Equal(snmp, back.uuid);
            // Child objects are ordered by rank before comparing, so their stored order does not
            // matter.
            Assert.Equal(new[] { "ifInOctets", "ifOperStatus" }, back.omegasdkruleoneobjects.OrderBy(m => m.rank).Select(m => m.object_name).ToArray());
            Assert.Equal(30, Assert.IsType<OmegaSDKRuleDeviceConfiguration>(domain.api.GetByName("CFG1")).timeout);

            // Rename keeps the UUID. Copy returns a new one and reports the source's UUID through
            // its out parameter.
            Guid renamed = domain.api.Rename("IF1", "IF2", user);
            Assert.Equal(snmp, renamed);
            Guid copy = domain.api.Copy("IF2", "IF3", user, out Guid original);
            Assert.Equal(snmp, original);
            Assert.NotEqual(snmp, copy);
            // The copy carries both child objects of IF2.
            Assert.Equal(2, Assert.IsType<OmegaSDKRuleSNMP>(domain.api.GetByName("IF3")).omegasdkruleoneobjects.Count);
            // Delete returns true when it removed a rule, leaving only the SNMP rules.
            Assert.True(domain.api.Delete("CFG1", user));
            Assert.Equal(new[] { "IF2", "IF3" }, domain.api.GetList("*").Select(m => m.name).ToArray());

            // GetWrap loads IF3 by name into an OmegaRuleMarshal, and Unwrap turns it back into
            // the typed rule.
            OmegaRuleMarshal wrap = domain.marshal.GetWrap("IF3", true);
            Assert.Equal(Prefix, wrap.assemblyPrefix);
            var unwrapped = Assert.IsType<OmegaSDKRuleSNMP>(domain.marshal.Unwrap(wrap));
            Assert.Equal("IF3", unwrapped.name);
        }

        [Fact]
        public void SaveRefusesDuplicateNamesMismatchedTypesAndOverlongNames()
        {
            OmegaDomain domain = OnNewFile("snmp.db");
            domain.api.Save(new OmegaSDKRuleLINKConnectivity { name = "LINK1", alert_on_new_link = true }, true, user);

            // With the new-rule flag, an existing name is refused. With the flag off, saving over
            // a rule of another type is refused.
            var dup = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleLINKConnectivity { name = "LINK1" }, true, user));
            Assert.Contains("Duplicated rule name", dup.Message);
            var wrong = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleDeviceConfiguration { name = "LINK1" }, false, user));
            Assert.Contains("Rule type does not match", wrong.Message);
            // NAME is nvarchar(256): the model refuses a longer one before it reaches the table
            Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleLINKConnectivity { name = new string('x', 300) }, true, user));

            // saving over an existing rule updates it in place, its child objects replaced
            domain.api.Save(CombinedSnmpRule("IF1"), true, user);
            // A fresh instance that keeps only the rank 1 object; saving it with the flag off
            // leaves IF1 with one child instead of two.
            var one = CombinedSnmpRule("IF1");
            one.omegasdkruleoneobjects.RemoveAt(1);
            domain.api.Save(one, false, user);
            Assert.Single(Assert.IsType<OmegaSDKRuleSNMP>(domain.api.GetByName("IF1")).omegasdkruleoneobjects);
            // None of the refused saves left a row behind: only IF1 and LINK1 exist.
            Assert.Equal(new[] { "IF1", "LINK1" }, domain.api.GetList("*").Select(m => m.name).ToArray());
        }

        [Fact]
        public void RulesExportToJsonAndImportIntoAnEmptyDatabase()
        {
            OmegaDomain domain = OnNewFile("source.db");
            domain.api.Save(CombinedSnmpRule("IF1"), true, user);
            domain.api.Save(new OmegaSDKRuleDeviceConfiguration { name = "CFG1", timeout = 5 }, true, user);
            string work = Path.Combine(dir, "backup");
            Directory.CreateDirectory(work);
            // The exporter writes VALNEVO_OMEGA_SNMP_RULE.json into work even though the second
            // argument is null here.
            Assert.True(domain.api.ExportControlInfo("SNMP_RULES", null, 0, null, work, true, null, null));
            Assert.Contains("\"IF1\"", File.ReadAllText(work + "\\" + "VALNEVO_OMEGA_SNMP_RULE.json"));   // the exporter joins with a backslash

            // This moves the shared domain's WebApi to target.db; GetList shows that the new file
            // starts with no rules.
            OmegaDomain empty = OnNewFile("target.db");
            Assert.Empty(empty.api.GetList("*"));
            var restored = new List<string>();
            // fnXferLogger records "operation name" for each rule the import touches; the list is
            // sorted before comparing, so import order is not tested.
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { fnXferLogger = (task, category, operation, name, old) => restored.Add(operation + " " + name) });
            Assert.True(empty.api.ImportControlInfo("SNMP_RULES", "VALNEVO_OMEGA_SNMP_RULE", 2, DateTime.UtcNow, work, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "INSERT CFG1", "INSERT IF1" }, restored.OrderBy(m => m).ToArray());
            Assert.Equal(new[] { "CFG1", "IF1" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            // IF1 is restored with both of its child objects.
            Assert.Equal(2, Assert.IsType<OmegaSDKRuleSNMP>(empty.api.GetByName("IF1")).omegasdkruleoneobjects.Count);
            // a restore of a selected name keeps the rules outside the selection
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "IF1" } });
            Assert.True(empty.api.ImportControlInfo("SNMP_RULES", "VALNEVO_OMEGA_SNMP_RULE", 2, DateTime.UtcNow, work, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "CFG1", "IF1" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            // Resets the host with no selection and no logger, so neither is carried into later
            // tests on the shared domain.
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null));
        }

        [Fact]
        public void UpdateTagAndRenameGroupRewriteTheRuleRows()
        {
            OmegaDomain domain = OnNewFile("tags.db");
            // RuleTableRows.RenameTagsAndGroup does the checks against the SNMP rule table in
            // tags.db, given the WebApi and a factory that yields a LINK connectivity rule for
            // each name it asks for.
            RuleTableRows.RenameTagsAndGroup(domain.api, Path.Combine(dir, "tags.db"), "VALNEVO_OMEGA_SNMP_RULE", name => new OmegaSDKRuleLINKConnectivity { name = name });
        }

        [Fact]
        public void MarshalTellsDeltaAndLocationRulesFromTheRuleFields()
        {
            OmegaDomain domain = OnNewFile("marshal.db");
            var combined = CombinedSnmpRule("C1");
            // With rule_option 1, UseDelta looks at the objects; rank 1 has calculation 1, so the
            // result is true.
            Assert.True(domain.marshal.UseDelta(domain.marshal.Wrap(combined)));
            combined.omegasdkruleoneobjects[0].calculation = 0;     // no object computes a delta
            Assert.False(domain.marshal.UseDelta(domain.marshal.Wrap(combined)));
            // a simple rule reads its own calculation, whatever its objects say
            var simple = CombinedSnmpRule("S1");
            // With rule_option 0 the rule's own calculation is read. It is unset, so the result is
            // false even though object rank 1 still has calculation 1.
            simple.rule_option = 0;
            Assert.False(domain.marshal.UseDelta(domain.marshal.Wrap(simple)));
            // Setting the rule's own calculation to 1 turns delta on.
            simple.calculation = 1;
            Assert.True(domain.marshal.UseDelta(domain.marshal.Wrap(simple)));

            // check_location is split on commas and each piece is trimmed: "Rome, Oslo" gives Rome
            // and Oslo.
            Assert.True(domain.marshal.UseLocation(domain.marshal.Wrap(new OmegaSDKRuleGenericVPN { name = "V1", check_location = "Rome, Oslo" }), out List<string> places));
            Assert.Equal(new[] { "Rome", "Oslo" }, places);
            // Without check_location, UseLocation returns false and sets the out list to null.
            Assert.False(domain.marshal.UseLocation(domain.marshal.Wrap(new OmegaSDKRuleGenericVPN { name = "V2" }), out places));
            Assert.Null(places);
        }

        /// <summary>
        /// Defines testRoot under enterprises as arc 99999, and a DisplayString convention over
        /// OCTET STRING. The trap MIB imports both, so loading that module tests import resolution
        /// across files.
        /// </summary>
        const string SmiModule = @"TEST-SMI DEFINITIONS ::= BEGIN
testRoot OBJECT IDENTIFIER ::= { iso org(3) dod(6) internet(1) private(4) enterprises(1) 99999 }
DisplayString ::= TEXTUAL-CONVENTION
    STATUS current
    DESCRIPTION ""Printable text.""
    SYNTAX OCTET STRING (SIZE (0..255))
END
";

        /// <summary>
        /// testName and testLoad sit under testObjects. testOverload is an SMIv2 notification under
        /// testTraps, which is arc 0 of testNotifications. testReboot is an SMIv1 TRAP-TYPE under
        /// testRoot with number 2.
        /// </summary>
        const string TrapModule = @"TEST-TRAP-MIB DEFINITIONS ::= BEGIN
IMPORTS
    MODULE-IDENTITY, OBJECT-TYPE, NOTIFICATION-TYPE, Integer32 FROM SNMPv2-SMI
    testRoot, DisplayString FROM TEST-SMI;

testMib MODULE-IDENTITY
    LAST-UPDATED ""202612180000Z""
    ORGANIZATION ""Test""
    CONTACT-INFO ""none""
    DESCRIPTION ""A MIB made for this test.""
    ::= { testRoot 1 }

testObjects OBJECT IDENTIFIER ::= { testMib 1 }
testNotifications OBJECT IDENTIFIER ::= { testMib 2 }
testTraps OBJECT IDENTIFIER ::= { testNotifications 0 }

testName OBJECT-TYPE
    SYNTAX DisplayString (SIZE (0..64))
    MAX-ACCESS read-only
    STATUS current
    DESCRIPTION ""The name of the device.""
    ::= { testObjects 1 }

testLoad OBJECT-TYPE
    SYNTAX Integer32 (0..100)   -- percent
    MAX-ACCESS read-write
    STATUS current
    DESCRIPTION ""The load in percent.""
    ::= { testObjects 2 }

testOverload NOTIFICATION-TYPE
    OBJECTS { testName, testLoad }
    STATUS current
    DESCRIPTION ""Sent when the load passes its limit.""
    ::= { testTraps 1 }

testReboot TRAP-TYPE
    ENTERPRISE testRoot
    VARIABLES { testName }
    DESCRIPTION ""Sent after a restart.""
    ::= 2
END
";

        [Fact]
        public void QuameVioLoadsAnUploadedMibAndListsItsNodesAndTraps()
        {
            // LoadMib reads "ADHOC::<file>" from <DrareVel's folder>\UPLOAD_MIBS, imports from the same folder
            string upload = Utilities.GetCurrentAssemblyDirectory() + @"\UPLOAD_MIBS\";
            // Records whether the folder existed, so that finally removes it only if this test
            // created it.
            bool madeFolder = !Directory.Exists(upload);
            Directory.CreateDirectory(upload);
            File.WriteAllText(upload + "TEST-SMI.my", SmiModule);
            File.WriteAllText(upload + "TEST-TRAP-MIB.my", TrapModule);
            try
            {
                // LoadMib returns a node list here, and a trap list when its third argument is
                // true.
                var nodes = Assert.IsType<List<MibNodeInfo>>(Helper.LoadMib("ADHOC::TEST-TRAP-MIB.my"));
                // only this file's nodes, with their OIDs through the imported root
                Assert.Equal(new[] { "testMib", "testObjects", "testName", "testLoad", "testNotifications", "testTraps", "testOverload" }, nodes.Select(n => n.NodeLabel).ToArray());
                MibNodeInfo load = nodes.Single(n => n.NodeLabel == "testLoad");
                // testRoot 1.3.6.1.4.1.99999, then testMib 1, testObjects 1 and testLoad 2.
                Assert.Equal("1.3.6.1.4.1.99999.1.1.2", load.NodeOid);
                Assert.Equal(2, load.NodeSyntax);       // INTEGER
                Assert.Equal(4, load.NodeAccess);       // read-write
                Assert.Equal(4, nodes.Single(n => n.NodeLabel == "testName").NodeSyntax);    // OCTET STRING through the convention

                // Both the SMIv2 and the SMIv1 trap are listed, in the order they are defined.
                var traps = Assert.IsType<List<TrapNodeInfo>>(Helper.LoadMib("ADHOC::TEST-TRAP-MIB.my", null, true));
                Assert.Equal(new[] { "testOverload", "testReboot" }, traps.Select(t => t.TrapName).ToArray());
                TrapNodeInfo overload = traps[0];
                // The specific trap is the last arc of the notification, testTraps 1.
                Assert.Equal(1, overload.SpecificTrap);
                Assert.Equal("1.3.6.1.4.1.99999.1.2", overload.TrapEnterpriseOid);     // testNotifications, above the 0 arc
                // TrapVariables follows the OBJECTS clause: testName, then testLoad.
                Assert.Equal(new[] { "1.3.6.1.4.1.99999.1.1.1", "1.3.6.1.4.1.99999.1.1.2" }, overload.TrapVariables.Select(v => v.NodeOid).ToArray());
                // The SMIv1 trap takes its ENTERPRISE OID and uses its ::= number as the specific
                // trap.
                Assert.Equal("1.3.6.1.4.1.99999", traps[1].TrapEnterpriseOid);
                Assert.Equal(2, traps[1].SpecificTrap);

                // The second argument narrows the result to the subtree at that OID; its first
                // node is testObjects itself.
                Assert.Equal("1.3.6.1.4.1.99999.1.1", Assert.IsType<List<MibNodeInfo>>(Helper.LoadMib("ADHOC::TEST-TRAP-MIB.my", "1.3.6.1.4.1.99999.1.1")).First().NodeOid);
                // A name without the ADHOC:: prefix is refused, and a missing file fails with its
                // own message.
                Assert.Contains("Invalid Name Format", Assert.ThrowsAny<Exception>(() => Helper.LoadMib("TEST-TRAP-MIB.my")).Message);
                Assert.Contains("Could not find MIB file", Assert.ThrowsAny<Exception>(() => Helper.LoadMib("ADHOC::NONE.my")).Message);
            }
            finally
            {
                // The files are removed even when an assertion fails, because the folder sits
                // beside the assembly and outlives the test's temp folder.
                File.Delete(upload + "TEST-SMI.my");
                File.Delete(upload + "TEST-TRAP-MIB.my");
                if (madeFolder)
                    try { Directory.Delete(upload); } catch { }
            }
        }
    }
}
