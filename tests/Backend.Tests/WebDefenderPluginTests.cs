/*
 * Tests the Web Defender rule plug-in, which OmegaDomainPool loads into a separate AppDomain:
 * WebApi save, list, search, rename, copy and delete, JSON export and import, and the marshal's
 * wrap and unwrap. As in the class fixture, one domain serves the whole class, and OnNewFile
 * either loads it or points it at a new SQLite file, so it must be each test's first domain call.
 * One test covers how the marshal expands tagged web-session parameters from CSV and list files
 * into expanded_parameters, and only for the engine's wrap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyleDex;
using DrareVel;
using FenvoTor;
using RalriTor;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // One Web Defender plug-in domain for the class: Mono 6.8 crashes when a plug-in's assemblies are loaded again into a
    // new AppDomain after their first domain was unloaded and a rule is saved there; each test points the domain at its own file.
    public class WebDefenderDomainFixture
    {
        /// <summary>
        /// Used only for the first load of the domain. Every later test reuses the domain stored
        /// next to it.
        /// </summary>
        public readonly OmegaDomainPool pool = new OmegaDomainPool();
        /// <summary>
        /// Null until the first OnNewFile call in the class, then shared by every later test.
        /// </summary>
        public OmegaDomain domain;
    }

    // The Web Defender plug-in pair (076 WebApi, 075 Marshal) loaded by 102 CyleDex into its own AppDomain
    // on new SQLite files (148 hub, 074 SQLite tables, 174 mapping, 073 model, 136 rule classes).
    public class WebDefenderPluginTests : IDisposable, IClassFixture<WebDefenderDomainFixture>
    {
        /// <summary>
        /// The prefix the pool loads the plug-in by, and the value the wrap test expects back.
        /// </summary>
        const string Prefix = "PelvatraOmegaWebDefender";
        /// <summary>
        /// A Guid suffix gives each test instance its own folder for database, backup and parameter
        /// source files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "webdef-" + Guid.NewGuid().ToString("N"));
        readonly OmegaDbAuditUser user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };
        readonly WebDefenderDomainFixture fixture;

        public WebDefenderPluginTests(WebDefenderDomainFixture fixture)
        {
            this.fixture = fixture;
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Cleanup errors are ignored, so they cannot fail a test.
        /// </summary>
        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        // The pool loads the domain on the first file; later files are handed to the same WebApi as the pool does.
        OmegaDomain OnNewFile(string db)
        {
            // Database files live in the instance folder and vanish with it.
            string path = Path.Combine(dir, db);
            if (fixture.domain == null)
            {
                Utilities.ConfigureSDKLogger(Path.Combine(Path.GetTempPath(), "webdef-tests.log"), "TEST");
                var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = path };
                // Only the first test in the class loads the domain through the pool.
                fixture.domain = fixture.pool.Get(Prefix, cfg, "TEST", false);
            }
            else
                fixture.domain.api.InitializeCOPIASqlite(path, false, false);
            // Ensures tables exist on the file now in use, whichever branch ran.
            fixture.domain.api.CheckDatabase();
            return fixture.domain;
        }

        /// <summary>
        /// Thresholds 100, 500 and 2000, plus two extra URLs separated by "\n". The copy assertion
        /// checks that this newline survives.
        /// </summary>
        static OmegaSDKRuleWebsiteResponseTime ResponseRule(string name) => new OmegaSDKRuleWebsiteResponseTime
        {
            name = name, low = 100, medium = 500, critical = 2000, IgnoreBaseURL = true, AdditionalURLs = "http://localhost/a\nhttp://localhost/b"
        };

        /// <summary>
        /// Parameters pass through unchanged. The "1024x768" viewport fits the 16-character column
        /// that the refusal test overflows.
        /// </summary>
        static OmegaSDKRuleWebSession SessionRule(string name, string parameters) => new OmegaSDKRuleWebSession
        {
            name = name, home_url = "http://localhost/", rtp = "goto home", parameters = parameters, timeout = 30, viewport = "1024x768"
        };

        [Fact]
        public void PluginDomainSavesListsRenamesCopiesDeletesAndWrapsWebRules()
        {
            // Full life cycle on one file for two web rule kinds, ending with a console wrap and
            // unwrap.
            OmegaDomain domain = OnNewFile("web.db");
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);

            Guid rt = domain.api.Save(ResponseRule("RT1"), true, user);
            Assert.NotEqual(Guid.Empty, rt);
            domain.api.Save(new OmegaSDKRuleIISWebsiteErrorCodeCheck { name = "IIS1", WebsiteName = "Default Web Site", ErrorCode = 503 }, true, user);

            Assert.Equal(new[] { "IIS1", "RT1" }, domain.api.GetList("*").Select(m => m.name).ToArray());
            Assert.Equal(new[] { "RT1" }, domain.api.GetList("WEBSITERESPONSETIME").Select(m => m.name).ToArray());
            // The lower-case "iis" finds only IIS1, and its type name comes back in upper case.
            Assert.Equal("IISWEBSITEERRORCODECHECK", domain.api.Search("iis", true).Single().type);

            var back = Assert.IsType<OmegaSDKRuleWebsiteResponseTime>(domain.api.GetByName("RT1"));
            Assert.Equal(rt, back.uuid);
            // The thresholds come back as nullable ints with the saved values.
            Assert.Equal(new int?[] { 100, 500, 2000 }, new[] { back.low, back.medium, back.critical });
            Assert.Equal(503, Assert.IsType<OmegaSDKRuleIISWebsiteErrorCodeCheck>(domain.api.GetByName("IIS1")).ErrorCode);

            Assert.Equal(rt, domain.api.Rename("RT1", "RT2", user));
            Guid copy = domain.api.Copy("RT2", "RT3", user, out Guid original);
            Assert.Equal(rt, original);
            Assert.NotEqual(rt, copy);
            Assert.Equal("http://localhost/a\nhttp://localhost/b", Assert.IsType<OmegaSDKRuleWebsiteResponseTime>(domain.api.GetByName("RT3")).AdditionalURLs);
            Assert.True(domain.api.Delete("IIS1", user));
            // The first delete returns true, and deleting the same name again throws
            // MyUserException.
            Assert.Throws<MyUserException>(() => domain.api.Delete("IIS1", user));
            Assert.Equal(new[] { "RT2", "RT3" }, domain.api.GetList("*").Select(m => m.name).ToArray());

            // The false argument asks for the console's wrap, which still carries the prefix, the
            // type name and the rule fields.
            OmegaRuleMarshal wrap = domain.marshal.GetWrap("RT3", false);
            Assert.Equal(Prefix, wrap.assemblyPrefix);
            Assert.Equal("WEBSITERESPONSETIME", wrap.ruleType);
            var unwrapped = Assert.IsType<OmegaSDKRuleWebsiteResponseTime>(domain.marshal.Unwrap(wrap));
            Assert.Equal("RT3", unwrapped.name);
            Assert.Equal(2000, unwrapped.critical);
        }

        [Fact]
        public void SaveRefusesDuplicateNamesMismatchedTypesAndOverlongFields()
        {
            OmegaDomain domain = OnNewFile("refuse.db");
            // A session rule with null parameters saves without error.
            domain.api.Save(SessionRule("WS1", null), true, user);

            var dup = Assert.ThrowsAny<Exception>(() => domain.api.Save(SessionRule("WS1", null), true, user));
            Assert.Contains("Duplicated rule name", dup.Message);
            // Saving over an existing session name with a response-time rule is refused.
            var wrong = Assert.ThrowsAny<Exception>(() => domain.api.Save(ResponseRule("WS1"), false, user));
            Assert.Contains("Rule type does not match", wrong.Message);
            // RTP_VIEWPORT is nvarchar(16): the model refuses a longer one before it reaches the table
            var wide = SessionRule("WS2", null);
            // This viewport is 22 characters, which exceeds the 16 the column allows.
            wide.viewport = "1920x1080x32-landscape";
            Assert.ThrowsAny<Exception>(() => domain.api.Save(wide, true, user));

            // saving over an existing rule updates it in place
            var changed = SessionRule("WS1", null);
            changed.timeout = 90;
            // Saving with false updates WS1 in place, so timeout 30 becomes 90 and no second row
            // appears.
            domain.api.Save(changed, false, user);
            Assert.Equal(90, Assert.IsType<OmegaSDKRuleWebSession>(domain.api.GetByName("WS1")).timeout);
            Assert.Equal(new[] { "WS1" }, domain.api.GetList("*").Select(m => m.name).ToArray());
        }

        /// <summary>
        /// Each service name becomes the lower-case form of its display name. For example, "W3SVC"
        /// gives "w3svc".
        /// </summary>
        static OmegaBaselineRuleService ServiceRule(string name, params string[] services) => new OmegaBaselineRuleService
        {
            name = name, running = true, stopped = true,
            omegaruleoneservices = services.Select(m => new OmegaRuleOneService { display_name = m, service_name = m.ToLower() }).ToList()
        };

        [Fact]
        public void ServiceRuleChildRowsAreReplacedOnUpdateAndCopiedWithTheRule()
        {
            OmegaDomain domain = OnNewFile("service.db");
            domain.api.Save(ServiceRule("SVC1", "W3SVC", "WAS"), true, user);
            // The update replaces the service rows, so two services become the single "FTPSVC".
            domain.api.Save(ServiceRule("SVC1", "FTPSVC"), false, user);
            var saved = Assert.IsType<OmegaBaselineRuleService>(domain.api.GetByName("SVC1"));
            Assert.Equal(new[] { "FTPSVC" }, saved.omegaruleoneservices.Select(m => m.display_name).ToArray());

            // Copy duplicates the flags and the child service rows under the new name.
            domain.api.Copy("SVC1", "SVC2", user, out Guid _);
            var copy = Assert.IsType<OmegaBaselineRuleService>(domain.api.GetByName("SVC2"));
            // paused was never set, so it stays false on the copy.
            Assert.True(copy.running && copy.stopped && !copy.paused);
            Assert.Equal(new[] { "ftpsvc" }, copy.omegaruleoneservices.Select(m => m.service_name).ToArray());
            Assert.Equal(new[] { "SVC1", "SVC2" }, domain.api.GetList("SERVICE").Select(m => m.name).ToArray());
            // Copying a name that does not exist throws MyUserException.
            Assert.Throws<MyUserException>(() => domain.api.Copy("NONE", "SVC3", user, out Guid _));
        }

        [Fact]
        public void RulesExportToJsonAndImportIntoAnEmptyDatabase()
        {
            OmegaDomain domain = OnNewFile("source.db");
            domain.api.Save(ResponseRule("RT1"), true, user);
            domain.api.Save(SessionRule("WS1", "user=admin"), true, user);
            string work = Path.Combine(dir, "backup");
            Directory.CreateDirectory(work);
            // The table argument is null here, but the file written is still named after the Web
            // Defender rule table.
            Assert.True(domain.api.ExportControlInfo("WEBDEFENDER_RULES", null, 0, null, work, true, null, null));
            Assert.Contains("\"RT1\"", File.ReadAllText(work + "\\" + "VALNEVO_OMEGA_WEBDEFENDER_RULE.json"));   // the exporter joins with a backslash

            OmegaDomain empty = OnNewFile("target.db");
            Assert.Empty(empty.api.GetList("*"));
            // Restores both rule kinds into the empty file, including the session's parameters
            // string.
            Assert.True(empty.api.ImportControlInfo("WEBDEFENDER_RULES", "VALNEVO_OMEGA_WEBDEFENDER_RULE", 2, DateTime.UtcNow, work, true, OmegaRestoreOption.RESTORE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "RT1", "WS1" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            Assert.Equal("user=admin", Assert.IsType<OmegaSDKRuleWebSession>(empty.api.GetByName("WS1")).parameters);
            // a restore of a selected name keeps the rules outside the selection
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null) { names_to_restore = new List<string> { "RT1" } });
            // With only RT1 selected, an OVERWRITE import still leaves WS1 in place.
            Assert.True(empty.api.ImportControlInfo("WEBDEFENDER_RULES", "VALNEVO_OMEGA_WEBDEFENDER_RULE", 2, DateTime.UtcNow, work, true, OmegaRestoreOption.OVERWRITE, Guid.NewGuid(), false, false));
            Assert.Equal(new[] { "RT1", "WS1" }, empty.api.GetList("*").Select(m => m.name).ToArray());
            // Resets the host so later tests sharing this domain import without a selection.
            empty.api.Initialize(new DomainHost((LogWebApiMessage)null, null));
        }

        [Fact]
        public void MarshalExpandsCsvAndFileParametersOfAWebSessionForTheEngine()
        {
            // The marshal expands "<csv>" and "<FILE>" tagged parameters by reading the named
            // files.
            OmegaDomain domain = OnNewFile("session.db");
            string csv = Path.Combine(dir, "users.csv");
            // Three data rows and one blank line. The second row quotes a comma and a doubled
            // quote, so its fields are "bob, jr" and pw"2, and the expected output joins them back
            // with a comma.
            File.WriteAllText(csv, "alice,secret\r\n\"bob, jr\",\"pw\"\"2\"\r\n\r\ncarol,pw3\r\n");
            string list = Path.Combine(dir, "pages.txt");
            // The blank line is dropped and "  about  " is trimmed to "about".
            File.WriteAllText(list, "home\n\n  about  \n");
            // Lines are split on both "\r\n" and "\n", and the tags match whatever their case.
            domain.api.Save(SessionRule("WS1", "site=local\r\nlogin=<csv>" + csv + "\npage=<FILE>" + list), true, user);

            // the engine's wrap carries the expansion; the console's wrap does not
            var forEngine = Assert.IsType<OmegaSDKRuleWebSession>(domain.marshal.Unwrap(domain.marshal.GetWrap("WS1", true)));
            // Untagged lines stay as they are. Each tagged line becomes one line per CSV row or
            // list entry under the same key, and all lines are joined with Environment.NewLine.
            Assert.Equal(new[] { "site=local", "login=alice,secret", "login=bob, jr,pw\"2", "login=carol,pw3", "page=home", "page=about" },
                forEngine.expanded_parameters.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            Assert.Null(Assert.IsType<OmegaSDKRuleWebSession>(domain.marshal.Unwrap(domain.marshal.GetWrap("WS1", false))).expanded_parameters);

            // parameters without a source tag are left unexpanded; a missing source file fails the expansion
            var plain = domain.marshal.Wrap(SessionRule("P1", "a=1\nb=2"));
            domain.marshal.UpdateParameters(ref plain);
            // With no tag present, expanded_parameters stays null instead of copying the plain
            // lines.
            Assert.Null(Assert.IsType<OmegaSDKRuleWebSession>(domain.marshal.Unwrap(plain)).expanded_parameters);
            var missing = domain.marshal.Wrap(SessionRule("M1", "x=<CSV>" + Path.Combine(dir, "none.csv")));
            // A tag that names a file that does not exist makes UpdateParameters throw.
            Assert.ThrowsAny<Exception>(() => domain.marshal.UpdateParameters(ref missing));
        }
    }
}
