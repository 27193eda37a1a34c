using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalroRio;
using QuaroVia.Models;
using Xunit;

namespace Backend.Tests
{
    // The CMDB-X data layer: 014 PelvatraAtlas_COPIA over the 015 model and the 016 SQLite back end.
    // PelvatraAtlas_COPIA keeps its settings in statics: one test at a time.
    [Collection("PelvatraAtlas_COPIA")]
    public class CmdbTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cmdb-" + Guid.NewGuid().ToString("N"));

        public CmdbTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        void NewSqlite(string name)
        {
            Assert.True(PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, PelvatraAtlas_COPIA.GetSqliteJson(Path.Combine(dir, name)), null));
            Assert.True(PelvatraAtlas_COPIA.CheckDatabase());
        }

        [Fact]
        public void SqliteEntityAndNetworkGroupAddReadUpdateDelete()
        {
            NewSqlite("cmdb.db");
            using (var context = PelvatraAtlas_COPIA.GetDbContext())
            {
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Contains("VALNEVO_CMDBX_ENTITY", tables);
                Assert.Contains("VALNEVO_NETWORK_GROUP", tables);
            }

            var engines = new List<NetworkGroupPreferredEngineTable> { new NetworkGroupPreferredEngineTable { uuid = Guid.NewGuid(), engine = "ENGINE1", rank = 1 } };
            Assert.Equal(2, PelvatraAtlas_COPIA.Add(new NetworkGroupTable { uuid = Guid.NewGuid(), name = "LAN", location = "HQ", networkgrouppreferredengines = engines }));
            Assert.True(PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "SRV1", entity_type = "windows", domain = "CORP", NETBIOS = "SRV1" }) >= 1);

            var group = PelvatraAtlas_COPIA.Get<NetworkGroupTable>(g => g.name == "LAN");
            Assert.Equal("HQ", group.location);
            Assert.Equal("ENGINE1", Assert.Single(group.networkgrouppreferredengines).engine);
            using (var context = PelvatraAtlas_COPIA.GetDbContext())
            {
                var server = PelvatraAtlas_COPIA.Get<EntityTable>(context, e => e.name == "SRV1");
                Assert.Equal("SRV1", Assert.IsAssignableFrom<WindowServerTable>(server).NETBIOS);
            }

            Assert.Equal(1, PelvatraAtlas_COPIA.Update<NetworkGroupTable>((ctx, g) => g.location = "DC2", g => g.name == "LAN"));
            Assert.Equal("DC2", PelvatraAtlas_COPIA.Get<NetworkGroupTable>(g => g.name == "LAN").location);
            Assert.Equal(1, PelvatraAtlas_COPIA.Update<EntityTable>((ctx, e) => e.domain = "LAB", e => e.name == "SRV1"));
            Assert.Equal("LAB", PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "SRV1").domain);

            Assert.True(PelvatraAtlas_COPIA.Delete<EntityTable>(e => e.name == "SRV1") >= 1);
            Assert.True(PelvatraAtlas_COPIA.Delete<NetworkGroupTable>(g => g.name == "LAN") >= 1);
            Assert.Null(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "SRV1"));
            Assert.Empty(PelvatraAtlas_COPIA.Query<NetworkGroupTable>());
        }
    }
}
