/*
 * Moves topology map records between this JSON transfer object and the database through the
 * context returned by AAM_COPIA.GetDbContext. SyncFromDatabase fills the maps property through
 * GetEntityList, which either loads every map or refreshes the maps already held against the
 * database modify times. It also detaches children from their parent map and turns empty child
 * collections into null. SyncToDatabase hands maps to SetEntityList, which matches them with
 * existing rows by name, then deletes, skips, renames and adds maps in batches and reports each
 * decision to the supplied logger. Both sync methods act only when IsChanged returns true for this
 * object or bForced is set.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.Linq;
using DrareVel;
using AAM_DATA.Models;
using AAM_DAL;
using System.Data.SqlClient;

namespace AAMHelper.XferData
{
    public class TopologyMapXferDataJson : AAMXferDataJson
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared by both sync directions: GetEntityList replaces it, and SetEntityList both reads
        /// it and removes entries from it. It becomes null when the database holds no maps.
        /// </summary>
        public List<AAM_DATA.Models.TopologyMapTable> maps { get; set; }
        public override string GetSqlTableName()
        {
            return "VALNEVO_AAM_MAP";
        }
        public override string GetJsonName()
        {
            return "VALNEVO_AAM_TOPOLOGY_MAP";
        }
        public override string GetCategory()
        {
            return "Topology Map";
        }
        /// <summary>
        /// Gives one entry per map, holding its name and record header audit fields; objects is
        /// null when maps is null.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            return new ImportSelection
            {
                objects = maps?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
            };
        }

        /// <summary>
        /// With a null or empty list, every map is loaded ordered by name. Otherwise, held copies
        /// are kept when their modify time matches the database, stale ones are reloaded, and ones
        /// gone from the database are dropped. Example: database A(t1), B(t2), C(t3); list A(t1),
        /// B(t9), D. D is dropped, A is kept, B is reloaded, C is loaded, and the result is A, B,
        /// C.
        /// </summary>
        private List<AAM_DATA.Models.TopologyMapTable> GetEntityList(List<AAM_DATA.Models.TopologyMapTable> dataList)
        {
            try
            {
                using (var db = AAM_COPIA.GetDbContext())
                {
                    List<AAM_DATA.Models.TopologyMapTable> entities;
                    if (dataList != null && dataList.Count > 0)
                    {
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Keys are upper-cased so that names match without regard to case; if two
                        // names differ only in case, the later one overwrites the earlier.
                        db.maps.OfType<AAM_DATA.Models.TopologyMapTable>().Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m => { dict[m.name.ToUpper()] = m.modify_time_utc; });
                        // This changes the caller's list, which is the maps property itself.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();
                        foreach (var m in dataList)
                        {
                            // A matching time takes the name out of dict, so that map is not
                            // reloaded and the held copy is used instead.
                            if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                                dict.Remove(m.name.ToUpper());
                            else
                                changeList.Add(m.name);
                        }
                        // Removes the stale copies so that only their reloaded database versions
                        // remain; Contains compares the exact name here.
                        if (changeList.Count > 0)
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        entities = db.maps.OfType<AAM_DATA.Models.TopologyMapTable>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else{
                        entities = db.maps.OfType<AAM_DATA.Models.TopologyMapTable>().OrderBy(m => m.name).ToList();
                    }
                    // Each dot, dot rule, link and sticker loses its parent reference, so every
                    // map is a tree reached only from the map downward. Child collections are
                    // copied into lists, and empty ones become null.
                    entities.ForEach(x => {
                        if (x.mapdots != null && x.mapdots.Count > 0)
                        {
                            var mapdots = x.mapdots.ToList();
                            mapdots.ForEach(m =>
                            {
                                m.parent = null;
                                if (m.mapdotrules?.Count > 0)
                                {
                                    var mapdotrules = m.mapdotrules.ToList();
                                    foreach (var mm in mapdotrules)
                                    {
                                        mm.parent = null;
                                    }
                                    m.mapdotrules = mapdotrules;
                                }
                                else m.mapdotrules = null;
                            });
                            x.mapdots = mapdots;
                        }
                        else x.mapdots = null;
                        if (x.maplinks != null && x.maplinks.Count > 0)
                        {
                            var maplinks = x.maplinks.ToList();
                            maplinks.ForEach(m => m.parent = null);
                            x.maplinks = maplinks;
                        }
                        else x.maplinks = null;
                        if (x.mapstickers != null && x.mapstickers.Count > 0)
                        {
                            var mapstickers = x.mapstickers.ToList();
                            mapstickers.ForEach(m => m.parent = null);
                            x.mapstickers = mapstickers;
                        }
                        else x.mapstickers = null;
                    });
                    // Held copies are merged with the loaded rows and the whole list is sorted
                    // again without regard to case.
                    if (dataList != null && dataList.Count > 0)
                    {
                        entities.AddRange(dataList);
                        entities.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }
                    // An empty result becomes null instead of an empty list.
                    return entities.Count > 0 ? entities : null;
                }
                
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // The error is logged and then rethrown, so the caller's maps list is left as the
                // earlier steps changed it.
                throw;
            }
            return null;
        }
        /// <summary>
        /// Returns true once any delete or add has been made or simulated. When bSimulate is set,
        /// only the logger is called and nothing is written. batchSize is the number of pending
        /// removes and adds that triggers a SaveChanges.
        /// </summary>
        private bool SetEntityList(List<AAM_DATA.Models.TopologyMapTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bProcessed = false;
            try
            {
                // Clears the row version carried by the incoming data before any of it is added.
                dataList?.ForEach(m => { m.RowVersion = null; });
                using (var db = AAM_COPIA.GetDbContext())
                {
                    var entities = db.maps.OfType<AAM_DATA.Models.TopologyMapTable>().ToList();
                    // With no incoming maps, OVERWRITE deletes every existing map; any other
                    // option returns true without changes. If there are no existing rows,
                    // OVERWRITE returns false.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        if (option==OmegaRestoreOption.OVERWRITE)
                        {
                            int batched = 0;
                            foreach (var item in entities)
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, item.name);
                                if (!bSimulate)
                                {
                                    db.maps.Remove(item);
                                    batched++;
                                    if (batched >= batchSize)
                                    {
                                        db.SaveChanges();
                                        batched = 0;
                                    }
                                }
                                bProcessed = true;
                            }
                            if (batched > 0)
                            {
                                db.SaveChanges();
                            }
                            return bProcessed;
                        }
                        return true;
                    }
                    else
                    {
                        // Keeps only the selected names, compared by exact case.
                        if (names_to_restore != null)
                        {
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        // Holds the existing names in upper case for the RENAME collision check
                        // below.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        entities.ForEach(m => { dict[m.name.ToUpper()] = m.record_header.modify_time_utc; });
                        int batched = 0;
                        // Keyed by upper-cased incoming name. An empty value marks an incoming map
                        // that replaces an existing one; any other value is the old name of a
                        // renamed map. An incoming map with no key here is treated as a new
                        // insert.
                        Dictionary<string, string> duplicateList = new Dictionary<string, string>();
                        foreach (var entity in entities)
                        {
                            bool bRemove = false;
                            // The first incoming map whose name matches the existing one, ignoring
                            // case.
                            var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (data == null)
                            {
                                // An existing map with no incoming counterpart is deleted only
                                // under OVERWRITE, and only if it is selected or no selection was
                                // given.
                                bRemove = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            }
                            else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                // Example: incoming "Main" while "MAIN" and "MAIN_1" already
                                // exist. "Main_1" is taken, so the map becomes "Main_2" and
                                // duplicateList["MAIN_2"] = "Main". The existing map stays.
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    int num = 1;
                                    while (true)
                                    {
                                        var checkName = string.Format("{0}_{1}", data.name, num++);
                                        if (!dict.ContainsKey(checkName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, checkName, true) == 0))
                                        {
                                            duplicateList[checkName.ToUpper()] = data.name;
                                            data.name = checkName;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // With any option other than RENAME, the existing map is
                                    // deleted and the incoming one is added later in its place.
                                    duplicateList[data.name.ToUpper()] = string.Empty;
                                    bRemove = true;
                                }
                            }
                            else
                            {
                                // An equal modify time counts as unchanged; removing the map from
                                // dataList keeps it out of the add loop.
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                dataList.Remove(data);
                            }
                            if (bRemove)
                            {
                                // A map being replaced is logged later as UPDATE, so its DELETE is
                                // not logged here.
                                if (!duplicateList.ContainsKey(entity.name.ToUpper()))
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                if (!bSimulate)
                                {
                                    db.maps.Remove(entity);
                                    batched++;
                                    if (batched >= batchSize)
                                    {
                                        db.SaveChanges();
                                        batched = 0;
                                    }
                                }
                                bProcessed = true;
                            }
                        }
                        // Deletes are saved before any adds, so a removed map is gone from the
                        // database before its same-named replacement is added.
                        if (!bSimulate && batched > 0)
                        {
                            db.SaveChanges();
                            batched = 0;
                        }
                        foreach (var data in dataList)
                        {
                            // Apart from OVERWRITE, the added map and all its children get new
                            // uuids. Each child's mother_uuid is pointed at the new uuid of its
                            // parent. Under OVERWRITE the exported uuids are kept.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = Guid.NewGuid();
                                data.mapdots?.ToList().ForEach( m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                    if (m.mapdotrules?.Count > 0)
                                    {
                                        foreach (var p in m.mapdotrules.ToList())
                                        {
                                            p.uuid = Guid.NewGuid();
                                            p.mother_uuid = m.uuid;
                                        }
                                    }
                                });
                                data.maplinks?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                                data.mapstickers?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                            }
                            // The checksum is computed after any rename and any uuid change, so it
                            // covers the values that are actually stored.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The indexer throws when the name is absent, and the catch
                                    // then logs an INSERT. Example: a map whose name matched no
                                    // existing map has no key, so it is logged as INSERT.
                                    var entityName = duplicateList[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(entityName))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, entityName);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                                }
                            }
                            // Adds share the batch counter with the deletes above.
                            if (!bSimulate)
                            {
                                db.maps.Add(data);
                                batched++;
                                if (batched >= batchSize)
                                {
                                    db.SaveChanges();
                                    batched = 0;
                                }
                            }
                            bProcessed = true;
                        }
                        // Final flush; batched stays zero when simulating, so nothing is saved
                        // then.
                        if (batched > 0)
                        {
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Batches saved before the failure stay in the database. Changes still pending are
                // not saved. The method then returns bProcessed as it stood.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bProcessed;
        }
        /// <summary>
        /// A forced sync passes null, so every map is reloaded and the held list is ignored.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
                maps = GetEntityList(bForced ? null : maps);
        }
        /// <summary>
        /// The result of SetEntityList is discarded.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
                SetEntityList(maps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
        }

    }
}
