using System;
using System.IO;
using System.Linq;
using CyleDex;
using DrareVel;
using JalreTec;
using TellaVo;
using Xunit;

namespace Backend.Tests
{
    // The Oracle monitor plug-in pair (053 WebApi, 105 Marshal) loaded by 102 CyleDex into its own AppDomain
    // and initialised on a new SQLite file (049 hub, 052 SQLite tables, 050 mapping).
    public class OraclePluginTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "oracle-" + Guid.NewGuid().ToString("N"));

        public OraclePluginTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        OmegaDomain NewDomain(OmegaDomainPool pool)
        {
            Utilities.ConfigureSDKLogger(Path.Combine(dir, "oracle.log"), "TEST");   // the pool hands this log file to the plug-ins
            var cfg = new SQLDbCfgInfo { SqlType = SQLType.SQLite, SqlDatabase = Path.Combine(dir, "oracle.db") };
            return pool.Get("PelvatraOmegaforOracle", cfg, "TEST", false);
        }

        [Fact]
        public void PluginDomainSavesListsReadsAndWrapsOracleRules()
        {
            var pool = new OmegaDomainPool();
            OmegaDomain domain = NewDomain(pool);
            Assert.NotSame(AppDomain.CurrentDomain.FriendlyName, domain.domain.FriendlyName);
            var user = new OmegaDbAuditUser { user = "tester", workstation = "ws1" };

            domain.api.CheckDatabase();
            Guid uuid = domain.api.Save(new OmegaSDKRuleDataFile { name = "DF1", low = 70, medium = 80, critical = 90, BreakRuleWhenOracleNotAvailable = true }, true, user);
            Assert.NotEqual(Guid.Empty, uuid);
            domain.api.Save(new OmegaSDKRuleSortToDiskRatio { name = "STDR1", low = 1, medium = 2, critical = 3 }, true, user);
            // a new rule under a name already used is refused
            var dup = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleSortToDiskRatio { name = "DF1", critical = 5 }, true, user));
            Assert.Contains("Duplicated rule name", dup.Message);

            // saving over an existing rule updates it in place; a rule of another type under its name is refused
            Assert.NotEqual(Guid.Empty, domain.api.Save(new OmegaSDKRuleSortToDiskRatio { name = "STDR1", low = 1, medium = 2, critical = 30 }, false, user));
            Assert.Equal(30, Assert.IsType<OmegaSDKRuleSortToDiskRatio>(domain.api.GetByName("STDR1")).critical);
            var wrong = Assert.ThrowsAny<Exception>(() => domain.api.Save(new OmegaSDKRuleDataFile { name = "STDR1", critical = 9 }, false, user));
            Assert.Contains("Rule type does not match", wrong.Message);

            var list = domain.api.GetList("*");
            Assert.Equal(new[] { "DF1", "STDR1" }, list.Select(m => m.name).OrderBy(m => m).ToArray());

            var back = Assert.IsType<OmegaSDKRuleDataFile>(domain.api.GetByName("DF1"));
            Assert.Equal(uuid, back.uuid);
            Assert.Equal(new int?[] { 70, 80, 90 }, new[] { back.low, back.medium, back.critical });
            Assert.True(back.BreakRuleWhenOracleNotAvailable);

            OmegaRuleMarshal wrap = domain.marshal.Wrap(back);
            Assert.Equal("PelvatraOmegaforOracle", wrap.assemblyPrefix);
            var unwrapped = Assert.IsType<OmegaSDKRuleDataFile>(domain.marshal.Unwrap(wrap));
            Assert.Equal(90, unwrapped.critical);
            Assert.Equal("DF1", domain.marshal.GetWrap("DF1", true).name);

            pool.Release("PelvatraOmegaforOracle");
            pool.RemoveUnused(0);
            Assert.Throws<AppDomainUnloadedException>(() => domain.domain.FriendlyName);
        }
    }
}
