/*
 * Runs the CMDB-X data layer against new SQLite files. Each database test first calls NewSqlite,
 * which points the static PelvatraAtlas_COPIA settings at a new file in a per-test temp folder.
 * Later Add, Get, Query, Update and Delete calls in that test go to that file. The tests check
 * schema creation, that entity subtypes survive a round trip, monitoring-group membership, JSON
 * export and import of entities, and incremental credential sync. The last test needs no database
 * and only compares two in-memory entities for audit text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalroRio;
using PelreVel;
using PelreVel.XferData;
using QuaroVia.Models;
using Xunit;

namespace Backend.Tests
{
    // The CMDB-X data layer: 014 PelvatraAtlas_COPIA over the 015 model and the 016 SQLite back end.
    // PelvatraAtlas_COPIA keeps its settings in statics: one test at a time.
    [Collection("PelvatraAtlas_COPIA")]
    public class CmdbTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and the
        /// database files of different tests never collide.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "cmdb-" + Guid.NewGuid().ToString("N"));

        public CmdbTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// Deletes the folder and every database file in it; any exception is swallowed, so a
        /// failed cleanup never fails a test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>
        /// Every later data call in the test goes to this file until NewSqlite runs again, as the
        /// export test does when it moves from from.db to to.db.
        /// </summary>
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
                // sqlite_master lists the file's schema objects; keeping only rows of type table
                // shows that the setup created the entity and network-group tables.
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Contains("VALNEVO_CMDBX_ENTITY", tables);
                Assert.Contains("VALNEVO_NETWORK_GROUP", tables);
            }

            var engines = new List<NetworkGroupPreferredEngineTable> { new NetworkGroupPreferredEngineTable { uuid = Guid.NewGuid(), engine = "ENGINE1", rank = 1 } };
            // The expected 2 matches the group plus its one preferred engine, so the child list is
            // saved together with its parent.
            Assert.Equal(2, PelvatraAtlas_COPIA.Add(new NetworkGroupTable { uuid = Guid.NewGuid(), name = "LAN", location = "HQ", networkgrouppreferredengines = engines }));
            Assert.True(PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "SRV1", entity_type = "windows", domain = "CORP", NETBIOS = "SRV1" }) >= 1);

            // The group comes back with its engine list filled, which the Single assertion depends
            // on.
            var group = PelvatraAtlas_COPIA.Get<NetworkGroupTable>(g => g.name == "LAN");
            Assert.Equal("HQ", group.location);
            Assert.Equal("ENGINE1", Assert.Single(group.networkgrouppreferredengines).engine);
            using (var context = PelvatraAtlas_COPIA.GetDbContext())
            {
                // The server is read through the base type EntityTable, yet it must come back as a
                // WindowServerTable with NETBIOS set.
                var server = PelvatraAtlas_COPIA.Get<EntityTable>(context, e => e.name == "SRV1");
                Assert.Equal("SRV1", Assert.IsAssignableFrom<WindowServerTable>(server).NETBIOS);
            }

            // Update takes a setter and a filter; the expected 1 is the single group named LAN.
            Assert.Equal(1, PelvatraAtlas_COPIA.Update<NetworkGroupTable>((ctx, g) => g.location = "DC2", g => g.name == "LAN"));
            Assert.Equal("DC2", PelvatraAtlas_COPIA.Get<NetworkGroupTable>(g => g.name == "LAN").location);
            // An update made through the base type still changes the stored server, as the next
            // read shows.
            Assert.Equal(1, PelvatraAtlas_COPIA.Update<EntityTable>((ctx, e) => e.domain = "LAB", e => e.name == "SRV1"));
            Assert.Equal("LAB", PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "SRV1").domain);

            Assert.True(PelvatraAtlas_COPIA.Delete<EntityTable>(e => e.name == "SRV1") >= 1);
            Assert.True(PelvatraAtlas_COPIA.Delete<NetworkGroupTable>(g => g.name == "LAN") >= 1);
            // After the deletes, Get returns null for the missing entity and Query returns no
            // groups.
            Assert.Null(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "SRV1"));
            Assert.Empty(PelvatraAtlas_COPIA.Query<NetworkGroupTable>());
        }

        // 017: a dynamic group filters the entities by node type, location and a name filter; a static group that
        // includes the dynamic one (&MG_) takes its members, less the excluded node
        [Fact]
        public void DynamicMonitoringGroupReturnsMatchingMachines()
        {
            NewSqlite("mg.db");
            // Only SRV1 and SRV2 pass the dynamic group: SRV3 fails on its alias, WS4 is a
            // workstation (bWS), and SRV5 is not at HQ.
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "SRV1", alias = "web-a", entity_type = "windows", location = "HQ" });
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "SRV2", alias = "web-b", entity_type = "windows", location = "HQ" });
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "SRV3", alias = "db", entity_type = "windows", location = "HQ" });
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "WS4", alias = "web-c", entity_type = "windows", location = "HQ", bWS = true });
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "SRV5", alias = "web-d", entity_type = "windows", location = "DC2" });
            PelvatraAtlas_COPIA.Add(new MonitoringGroupTable { uuid = Guid.NewGuid(), name = "&MG_WEB", dynamic = true, node_type = "Windows Server", location = "HQ",
                node_name_type = (int)FilterNode4.Alias, node_name = "web", node_name_if_condition = (int)DrareVel.TextCondition.CONTAINS });
            // Worked result: &MG_WEB gives SRV1 and SRV2, SRV5 is added, and SRV2 is removed,
            // which leaves SRV1 and SRV5.
            PelvatraAtlas_COPIA.Add(new MonitoringGroupTable { uuid = Guid.NewGuid(), name = "&MG_ALL", include_nodes_string = "&MG_WEB,SRV5", exclude_nodes_string = "SRV2" });

            Assert.Equal(new[] { "SRV1", "SRV2" }, "&MG_WEB".GetNodesOfMonitoringGroup());
            // This result is sorted before comparing; the dynamic group's result above is compared
            // in the order returned.
            Assert.Equal(new[] { "SRV1", "SRV5" }, "&MG_ALL".GetNodesOfMonitoringGroup().OrderBy(n => n));

            // an include list stored with a space after its commas and a trailing comma
            PelvatraAtlas_COPIA.Add(new MonitoringGroupTable { uuid = Guid.NewGuid(), name = "&MG_LIST", include_nodes_string = "SRV1, SRV3," });
            // The space is trimmed and the empty entry after the trailing comma is dropped, so
            // exactly two names remain.
            Assert.Equal(new[] { "SRV1", "SRV3" }, "&MG_LIST".GetNodesOfMonitoringGroup());

            // a tag given as "regex:<pattern>" is matched as a regular expression
            PelvatraAtlas_COPIA.Update<EntityTable>((ctx, e) => e.tag_1 = "web-tier", e => e.name == "SRV3");
            // SRV1 and SRV2 also have aliases starting with web-, yet only SRV3 matches, so the
            // pattern is applied to the tag and not to the alias.
            Assert.Equal(new[] { "SRV3" }, "*".GetMatchingMachineNames("regex:^web-.*"));
        }

        // 017 XferData: entities saved to JSON from one database and restored into an empty one
        [Fact]
        public void EntitiesExportToJsonAndImportIntoEmptyDatabase()
        {
            NewSqlite("from.db");
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "SRV1", entity_type = "windows", domain = "CORP", NETBIOS = "SRV1" });
            PelvatraAtlas_COPIA.Add(new UnixServerTable { uuid = Guid.NewGuid(), name = "LNX1", entity_type = "unix", OS = "Linux" });
            var export = new EntityXferDataJson();
            // A forced sync loads every entity of the current database into the export object, and
            // Write saves it as JSON in the test folder.
            export.SyncFromDatabase(true);
            string json = Path.Combine(dir, "entities.json");
            export.Write(json);

            NewSqlite("to.db");
            // The settings now point at the empty to.db, which this Null confirms before the
            // import.
            Assert.Null(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "SRV1"));
            var import = RalriTor.OmegaXferDataJson.Read<EntityXferDataJson>(json);
            var restored = new List<string>();
            import.SyncToDatabase(true, RalriTor.OmegaRestoreOption.OVERWRITE, (task, category, op, name, old) => restored.Add(name), Guid.NewGuid(), false, null);

            Assert.Equal("CORP", PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "SRV1").domain);
            // The Unix subtype and its OS come back, not just the base fields.
            Assert.Equal("Linux", Assert.IsAssignableFrom<UnixServerTable>(PelvatraAtlas_COPIA.Get<EntityTable>(e => e.name == "LNX1")).OS);
            Assert.Equal(new[] { "LNX1", "SRV1" }, restored.OrderBy(n => n));

            // an overwrite of the names chosen keeps every other entity, of the same type or of one not in the backup
            PelvatraAtlas_COPIA.Add(new WindowServerTable { uuid = Guid.NewGuid(), name = "SRV2", entity_type = "windows" });
            PelvatraAtlas_COPIA.Add(new PrinterQueueTable { uuid = Guid.NewGuid(), name = "PRN1", entity_type = "printer" });
            RalriTor.OmegaXferDataJson.Read<EntityXferDataJson>(json).SyncToDatabase(true, RalriTor.OmegaRestoreOption.OVERWRITE, null, Guid.NewGuid(), false, new List<string> { "SRV1" });
            // Four names remain: LNX1 from the first restore, SRV1 overwritten, and SRV2 and PRN1,
            // which were added afterwards and left untouched.
            Assert.Equal(new[] { "LNX1", "PRN1", "SRV1", "SRV2" }, PelvatraAtlas_COPIA.Query<EntityTable>().Select(e => e.name).OrderBy(n => n));
        }

        // 017 XferData: an unforced sync keeps the cached credentials and adds the one saved since
        [Fact]
        public void CredentialsSyncAgainFromDatabaseKeepsCachedAndAddsNew()
        {
            NewSqlite("cred.db");
            PelvatraAtlas_COPIA.Add(new OmegaCredentialPasswordTable { uuid = Guid.NewGuid(), name = "&CRED_A", logon = "a" });
            var creds = new CredentialXferDataJson();
            creds.SyncFromDatabase(true);
            PelvatraAtlas_COPIA.Add(new OmegaCredentialPasswordTable { uuid = Guid.NewGuid(), name = "&CRED_B", logon = "b" });
            creds.SyncFromDatabase(false);
            // The comparison is not sorted, so the cached &CRED_A must stay first and &CRED_B must
            // be appended after it.
            Assert.Equal(new[] { "&CRED_A", "&CRED_B" }, creds.pass.Select(m => m.name));
        }

        // 019 NorviRa: the audit of an internet object notes a changed proxy password
        [Fact]
        public void AuditNotesAChangedProxyPassword()
        {
            var old = new NorviRa.OmegaCMDBXEntity { name = "WEB1", internet_object = new NorviRa.OmegaCMDBXEntityPropInternetObject { UrlProxyUser = "proxy", UrlProxyPassword = "old" } };
            var now = new NorviRa.OmegaCMDBXEntity { name = "WEB1", internet_object = new NorviRa.OmegaCMDBXEntityPropInternetObject { UrlProxyUser = "proxy", UrlProxyPassword = "new" } };
            // Only the proxy password differs, and the expected entry names the property with the
            // marker (changed).
            Assert.Contains("'Proxy Password': (changed)", NorviRa.OmegaCMDBXEntity.GetAuditPropertyChanges(old, now));
        }
    }
}
