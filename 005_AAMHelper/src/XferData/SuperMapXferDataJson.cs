/*
 * Moves SuperMapTable records, each with its mapdots (and their mapdotrules), maplinks and
 * mapstickers, between the database context and the public maps list. SyncFromDatabase fills maps
 * through GetEntityList, which reloads only rows whose modify_time_utc differs from what the list
 * already holds and cuts each child's parent reference. SyncToDatabase hands maps to
 * SetEntityList, which matches existing rows to incoming ones by case-insensitive name and
 * timestamp, then skips, deletes, renames or inserts by restore option, saving in batches.
 * GetDataRecords summarises the same list by name and record header fields. Both sync paths run
 * only when IsChanged reports true for this instance or bForced is set.
 */
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DAL;
using DrareVel;
using BrireVia;
using RalriTor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Management.Automation;
using System.Runtime.InteropServices;
using System.Reflection;
using log4net;
using System.Data.Entity;

namespace AAMHelper.XferData
{
    public class SuperMapXferDataJson : AAMXferDataJson
    {
        #region data fields

        /// <summary>
        /// Written to only by the two catch blocks, at fatal level.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion data fields

        /// <summary>
        /// Replaced by SyncFromDatabase and read by SyncToDatabase and GetDataRecords;
        /// SetEntityList also edits this same list in place, removing skipped entries and renaming
        /// or re-keying others.
        /// </summary>
        public List<SuperMapTable> maps { get; set; }

        public override string GetSqlTableName()
        {
            return "VALNEVO_AAM_MAP";
        }

        public override string GetJsonName()
        {
            return "VALNEVO_AAM_SUPERMAP";
        }

        public override string GetCategory()
        {
            return "Pelvatra SuperMap";
        }

        public override ImportSelection GetDataRecords()
        {
            // Every map needs a non-null record_header here; when maps is null the selection's
            // objects is null rather than an empty list.
            return new ImportSelection()
            {
                objects = maps?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList()
            };
        }

        /// <summary>
        /// Returns the database maps merged with entries of dataList that are still current, or
        /// null when nothing results; dataList itself is trimmed in place.
        /// </summary>
        private List<SuperMapTable> GetEntityList(List<SuperMapTable> dataList)
        {
            try
            {
                using (AAM_DataContext ctx = AAM_COPIA.GetDbContext(null))
                {
                    List<SuperMapTable> q;
                    // A null or empty list means a full reload of every map.
                    if (dataList != null && dataList.Count > 0)
                    {
                        var dict = new Dictionary<string, DateTime>();
                        // Keys are upper-cased so names match case-insensitively; a later
                        // duplicate overwrites an earlier one.
                        ctx.maps.OfType<SuperMapTable>().Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m =>
                        {
                            dict[m.name.ToUpper()] = m.modify_time_utc;
                        });
                        // Entries no longer in the database are dropped from the result.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        var changeList = new List<string>();
                        foreach (var data in dataList)
                        {
                            // An equal timestamp means the held copy is current, so its key leaves
                            // dict and it is not read again; a differing one is queued to be
                            // replaced by the database row.
                            if (dict[data.name.ToUpper()] == data.record_header.modify_time_utc)
                            {
                                dict.Remove(data.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(data.name);
                            }
                        }
                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }
                        // Example: database A(t1), B(t2), C(t3); dataList a(t1), B(t9), D. D is
                        // dropped, a matches so A leaves dict, B differs and is removed, so this
                        // reads B and C, and the result is a, B, C.
                        q = ctx.maps.OfType<SuperMapTable>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        q = ctx.maps.OfType<SuperMapTable>().OrderBy(m => m.name).ToList();
                    }
                    // Each child's parent reference is cleared so children no longer point back at
                    // their map, and every collection is replaced by a List copy.
                    q.ForEach(x =>
                    {
                        if (x.mapdots != null && x.mapdots.Count > 0)
                        {
                            var collection = x.mapdots.ToList();
                            collection.ForEach(m =>
                            {
                                m.parent = null;
                                // A dot with no rules gets null instead of an empty collection, as
                                // do empty dot, link and sticker collections below.
                                if (m.mapdotrules?.Count > 0)
                                {
                                    var ruleList = m.mapdotrules.ToList();
                                    foreach (var rule in ruleList)
                                    {
                                        rule.parent = null;
                                    }
                                    m.mapdotrules = ruleList;
                                }
                                else
                                {
                                    m.mapdotrules = null;
                                }
                            });
                            x.mapdots = collection;
                        }
                        else
                        {
                            x.mapdots = null;
                        }
                        if (x.maplinks != null && x.maplinks.Count > 0)
                        {
                            var collection = x.maplinks.ToList();
                            collection.ForEach(m =>
                            {
                                m.parent = null;
                            });
                            x.maplinks = collection;
                        }
                        else
                        {
                            x.maplinks = null;
                        }
                        if (x.mapstickers != null && x.mapstickers.Count > 0)
                        {
                            var collection = x.mapstickers.ToList();
                            collection.ForEach(m =>
                            {
                                m.parent = null;
                            });
                            x.mapstickers = collection;
                        }
                        else
                        {
                            x.mapstickers = null;
                        }
                    });
                    // Kept entries are appended only after the cleanup above, so they are not
                    // altered by it; the case-insensitive sort then interleaves them with the
                    // reloaded rows.
                    if (dataList != null && dataList.Count > 0)
                    {
                        q.AddRange(dataList);
                        q.Sort((m1, m2) =>
                        {
                            return String.Compare(m1.name, m2.name, true);
                        });
                    }
                    return q.Count > 0 ? q : null;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so callers see the failure rather than a
                // null result.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Applies dataList to the database under the restore option and returns true if any delete
        /// or insert was performed or, with bSimulate, would have been; funcLogger receives one
        /// entry per decision. Errors are logged and swallowed, returning the value reached so far.
        /// </summary>
        private bool SetEntityList(List<SuperMapTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bRet = false;
            try
            {
                // Incoming RowVersion values are discarded before any comparison or add.
                dataList?.ForEach(m => { m.RowVersion = null; });
                using (AAM_DataContext ctx = AAM_COPIA.GetDbContext(null))
                {
                    // Every existing map is loaded once and drives the delete pass below.
                    var callback = ctx.maps.OfType<SuperMapTable>().ToList();
                    int count = 0;
                    // With nothing to restore, only OVERWRITE acts, deleting every existing map;
                    // other options leave the database untouched and report success.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }
                        count = 0;
                        foreach (var entity in callback)
                        {
                            if (funcLogger != null)
                            {
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                            }
                            // In simulation deletes are only logged and count stays zero, so no
                            // save happens.
                            if (!bSimulate)
                            {
                                ctx.maps.Remove(entity);
                                ++count;
                                if (count >= batchSize)
                                {
                                    ctx.SaveChanges();
                                    count = 0;
                                }
                            }
                            bRet = true;
                        }
                        if (count > 0)
                        {
                            ctx.SaveChanges();
                        }
                        return bRet;
                    }
                    // Filtering is case-sensitive here, unlike the name matching that follows.
                    if (names_to_restore != null)
                    {
                        dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                    }
                    var dict = new Dictionary<string, DateTime>();
                    callback.ForEach(m => {
                        dict[m.name.ToUpper()] = m.record_header.modify_time_utc;
                    });
                    count = 0;
                    var renameDict = new Dictionary<string, string>();
                    // Each existing map is matched to an incoming one by case-insensitive name to
                    // choose between keep, delete and rename.
                    foreach (var entity in callback)
                    {
                        var otherData = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                        bool bDelete = false;
                        if (otherData == null)
                        {
                            // An existing map with no incoming counterpart is removed only under
                            // OVERWRITE, and, when names_to_restore is given, only if its exact
                            // name is listed.
                            bDelete = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                        }
                        else if (otherData.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                        {
                            if (option == OmegaRestoreOption.RENAME)
                            {
                                // Example: if "Route" and "Route_1" already exist, the incoming
                                // "Route" becomes "Route_2"; the suffix must be free both in the
                                // database and in the incoming list, case-insensitively.
                                for (int i = 1; true; ++i)
                                {
                                    var name = String.Format("{0}_{1}", otherData.name, i);
                                    if (!dict.ContainsKey(name.ToUpper()) && !dataList.Any(m => String.Compare(m.name, name, true) == 0))
                                    {
                                        // The key is the new name, mapped to the original so the
                                        // insert step can log a RENAME; the existing row is kept.
                                        renameDict[name.ToUpper()] = otherData.name;
                                        otherData.name = name;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // An empty value marks the incoming map as replacing the existing
                                // row, so the insert step logs UPDATE instead of INSERT.
                                renameDict[otherData.name.ToUpper()] = String.Empty;
                                bDelete = true;
                            }
                        }
                        else
                        {
                            // Identical name and timestamp: the incoming copy is dropped and
                            // nothing is written for it.
                            if (funcLogger != null)
                            {
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, otherData.name, null);
                            }
                            dataList.Remove(otherData);
                        }
                        if (bDelete)
                        {
                            // Rows being replaced are not logged as DELETE, since their
                            // replacement is logged as UPDATE later.
                            if (!renameDict.ContainsKey(entity.name.ToUpper()))
                            {
                                if (funcLogger != null)
                                {
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                }
                            }
                            if (!bSimulate)
                            {
                                ctx.maps.Remove(entity);
                                ++count;
                                if (count >= batchSize)
                                {
                                    ctx.SaveChanges();
                                    count = 0;
                                }
                            }
                            bRet = true;
                        }
                    }
                    // Pending deletes are saved before any add, so a replacement keeping the same
                    // uuid is added only after its old row is gone.
                    if (!bSimulate && count > 0)
                    {
                        ctx.SaveChanges();
                        count = 0;
                    }
                    foreach (var data in dataList)
                    {
                        // Outside OVERWRITE, the map and all its children get fresh uuids and
                        // mother_uuid links are rewired to them, so inserted copies have
                        // identities distinct from the ones they were exported with.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            data.uuid = Guid.NewGuid();
                            data.mapdots?.ToList().ForEach(m =>
                            {
                                m.uuid = Guid.NewGuid();
                                m.mother_uuid = data.uuid;
                                if (m.mapdotrules?.Count > 0)
                                {
                                    foreach (var rule in m.mapdotrules)
                                    {
                                        rule.uuid = Guid.NewGuid();
                                        rule.mother_uuid = m.uuid;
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
                        // The checksum is computed after renaming and re-keying, so it reflects
                        // the values actually stored.
                        data.record_header.md5_checksum = data.calculateCheckSum();
                        data.RowVersion = null;
                        if (funcLogger != null)
                        {
                            try
                            {
                                // A name absent from renameDict throws here, and the catch logs it
                                // as a plain INSERT.
                                var otherName = renameDict[data.name.ToUpper()];
                                if (String.IsNullOrEmpty(otherName))
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                                    }
                                }
                                else
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, otherName);
                                    }
                                }
                            }
                            catch
                            {
                                if (funcLogger != null)
                                {
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                                }
                            }
                        }
                        // Adds share count with the earlier saves and flush every batchSize
                        // entries.
                        if (!bSimulate)
                        {
                            ctx.maps.Add(data);
                            ++count;
                            if (count >= batchSize)
                            {
                                ctx.SaveChanges();
                                count = 0;
                            }
                        }
                        bRet = true;
                    }
                    // In simulation count is still zero here, so nothing is saved.
                    if (count > 0)
                    {
                        ctx.SaveChanges();
                        count = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported to funcLogger and the log but not rethrown; changes saved
                // in earlier batches stay in the database.
                if (funcLogger != null)
                {
                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                }
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bRet;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // A forced sync passes null so every map is reloaded; otherwise the current list
                // is passed so unchanged entries are kept and only changed or new rows are read.
                maps = GetEntityList(bForced ? null : maps);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // Uses the default batch size of 100 and ignores the success flag.
                SetEntityList(maps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
