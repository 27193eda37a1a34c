/*
 * Moves program macro records in both directions between the database and a serialisable list.
 * SyncFromDatabase refreshes the macros list through GetEntityList, which keeps cached entries
 * whose modify time still matches the database and reloads only the rest. SyncToDatabase writes
 * that list back through SetEntityList, which reconciles it against every stored row according to
 * the restore option. Both sync methods act only when IsChanged reports a change or the call is
 * forced. GetDataRecords exposes only the names and modify metadata of the current list.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

using log4net;

using AAM_DATA;
using AAM_DATA.Models;
using AAM_DAL;

using DrareVel;
using RalriTor;
using RalriTor.Helper;

#pragma warning disable 1591

namespace AAMHelper.XferData
{
    public class MacroProcXferDataJson : AAMXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the serialised macro set; it is null until a sync loads it, and it becomes null
        /// again when the database returns no rows.
        /// </summary>
        public List<MacroProgramTable> macros { get; set; } = null;

        /// <summary>
        /// Also used verbatim in the raw DELETE that SetEntityList issues when an OVERWRITE restore
        /// has no incoming data.
        /// </summary>
        public override String GetSqlTableName() { return "VALNEVO_AAM_MACRO_PROGRAM"; }
        public override String GetCategory() { return "Program Macro"; }

        /// <summary>
        /// A null macros list yields a selection whose objects are null rather than empty.
        /// </summary>
        public override ImportSelection GetDataRecords() {
            return new ImportSelection() {
                objects = this.macros?.Select(m => new ImportObject() {
                    name	            = m.name,
                    modify_time_utc     = m.record_header.modify_time_utc,
                    modify_user         = m.record_header.modify_user,
                    modify_domain       = m.record_header.modify_domain,
                    modify_machine      = m.record_header.modify_machine
                }).ToList()
            };
        }

        /// <summary>
        /// Returns database records merged with still-current cached ones and sorted by name, or
        /// null when nothing remains. dataList is pruned in place, so the caller's list loses
        /// entries that were deleted or changed in the database.
        /// </summary>
        private List<MacroProgramTable> GetEntityList(List<MacroProgramTable> dataList)
        {
            try {
                using (var context = AAM_COPIA.GetDbContext()) {
                    List<MacroProgramTable> entityList;
                    if (dataList != null && dataList.Count > 0) {
                        // Keys are upper-cased so that matching against cached names ignores case.
                        var dict = new Dictionary<string, DateTime>();
                        (from m in context.macroprograms select new {name=m.name, modify_time_utc=m.record_header.modify_time_utc})
                            .ToList().ForEach(m => { dict[m.name.ToUpper()] = m.modify_time_utc; });

                        // Cached entries whose record no longer exists in the database are
                        // dropped.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                        var changeList = new List<String>();
                        // An unchanged entry is taken off dict so it is not reloaded, while a
                        // changed one stays in dict and leaves the cache. Example: cache A(t1),
                        // B(t1) against database A(t1), B(t2), C(t3) leaves dict {B, C}, keeps A
                        // from the cache and reloads B and C.
                        foreach (var data in dataList) {
                            if (dict[data.name.ToUpper()] == data.record_header.modify_time_utc) {
                                dict.Remove(data.name.ToUpper());
                            } else {
                                changeList.Add(data.name);
                            }
                        }
                        if (changeList.Count > 0) {
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }
                        // Loads only the names still in dict, which are the new or changed
                        // records.
                        entityList = (from m in context.macroprograms where dict.Keys.Contains(m.name.ToUpper()) orderby m.name select m).ToList();
                    } else {
                        entityList = (from m in context.macroprograms orderby m.name select m)
                                        .ToList();
                    }
                    // Child items lose their parent reference, and an empty child collection
                    // becomes null, so the returned graphs carry no link from child back to
                    // parent.
                    entityList.ForEach(x => {
                        if (x.macroprogramitems != null && x.macroprogramitems.Count > 0) {
                            var childList = x.macroprogramitems.ToList();
                            childList.ForEach(m => m.parent = null);
                            x.macroprogramitems = childList;
                        }
                        else
                            x.macroprogramitems = null;
                    });
                    // Merges the kept cache entries back and re-sorts the whole list
                    // case-insensitively.
                    if (dataList != null && dataList.Count > 0) {
                        entityList.AddRange(dataList);
                        entityList.Sort((m1, m2) => { return string.Compare(m1.name, m2.name, true); });
                    }
                    return entityList.Count > 0 ? entityList : null;
                }
            } catch (Exception ex) {
                // Failures are logged and rethrown, so SyncFromDatabase leaves macros unchanged.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Applies dataList to the table under the restore option and returns whether any delete or
        /// insert was decided. In simulate mode nothing is written, but logging and the return
        /// value are the same. Pending changes are saved every batchSize operations, and dataList
        /// entries are filtered, renamed and re-identified in place.
        /// </summary>
        private bool SetEntityList(List<MacroProgramTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore, int batchSize = 100)
        {
            bool changed = false;
            try
            {
                dataList?.ForEach(m => { m.RowVersion = null; });

                using (var context = AAM_COPIA.GetDbContext()) 
                {
                    int batchCount;
                    var entityList = context.macroprograms.ToList();
                    // With no incoming data, only OVERWRITE does anything: it wipes the whole
                    // table with raw SQL. Other options return true without touching the table.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                            return true;
                        if (!bSimulate) {
                            context.Database.ExecuteSqlCommand($"DELETE FROM {this.GetSqlTableName()}");
                        }
                        funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
                    }
                    else
                    {
                        // names_to_restore matches names case-sensitively; it also limits which
                        // unmatched stored rows OVERWRITE may delete.
                        if (names_to_restore != null) {
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        var dict = new Dictionary<String, DateTime>();
                        entityList.ForEach(m => { dict[m.name.ToUpper()] = m.record_header.modify_time_utc; });

                        // Maps each upper-cased final name to the original name of a renamed
                        // record, or to an empty string for a record that replaces a stored one.
                        // Names absent from it are plain inserts.
                        var renamed_dict = new Dictionary<string, string>();
                        batchCount = 0;
                        foreach (var entity in entityList)
                        {
                            bool delTotal = false;
                            // Stored and incoming names are paired case-insensitively.
                            var once = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (once == null) {
                                // A stored row with no incoming counterpart is deleted only by
                                // OVERWRITE.
                                delTotal = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            } else if (once.record_header.modify_time_utc != entity.record_header.modify_time_utc) {
                                if (option == OmegaRestoreOption.RENAME) {
                                    // Example: incoming Foo clashes with stored FOO while Foo_1
                                    // already exists. It becomes Foo_2, recorded as FOO_2 -> Foo,
                                    // and the stored FOO is kept.
                                    int newIndex = 1;
                                    while (true) {
                                        var newName = $"{once.name}_{newIndex}";
                                        if (!dict.ContainsKey(newName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, newName, true) == 0)) {
                                            renamed_dict[newName.ToUpper()] = once.name;
                                            once.name = newName;
                                            break;
                                        } else
                                            newIndex++;
                                    }
                                } else {
                                    // Any other option replaces the stored row: it is deleted here
                                    // and the incoming record is added below, logged as an update.
                                    renamed_dict[once.name.ToUpper()] = string.Empty;
                                    delTotal = true;
                                }
                            } else {
                                // An identical modify time leaves nothing to restore, so the
                                // incoming record is dropped.
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, once.name, null);
                                dataList.Remove(once);
                            }

                            if (delTotal) {
                                // Replaced rows are not logged as deletes, because their insert is
                                // logged as an update.
                                if (!renamed_dict.ContainsKey(entity.name.ToUpper())) {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                }
                                if (!bSimulate) {
                                    context.macroprograms.Remove(entity);
                                    batchCount++;
                                    if (batchCount >= batchSize) {
                                        context.SaveChanges();
                                        batchCount = 0;
                                    }
                                }
                                changed = true;
                            }
                        }
                        // Deletions are flushed before the inserts begin, so a replacing record
                        // with the same name is added after the old row is gone.
                        if (!bSimulate && batchCount > 0) {
                            context.SaveChanges();
                            batchCount = 0;
                        }
                        foreach (var data in dataList)
                        {
                            // Except under OVERWRITE, records and their child items get fresh
                            // uuids, with the children re-pointed to the new parent uuid.
                            // OVERWRITE keeps the incoming ids.
                            if (option != OmegaRestoreOption.OVERWRITE) {
                                data.uuid = Guid.NewGuid();
                                var childList = data.macroprogramitems;
                                if (childList != null) {
                                    (from m in childList select m).ToList()
                                    .ForEach(m => {
                                        m.uuid = Guid.NewGuid();
                                        m.mother_uuid = data.uuid;
                                    });
                                }
                            }
                            // The checksum is recomputed because the name or ids may have changed
                            // above.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;

                            if (funcLogger != null) {
                                try {
                                    // A missing key throws KeyNotFoundException, which the catch
                                    // turns into an INSERT log entry.
                                    String oldName = renamed_dict[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(oldName)) {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                                    } else {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, oldName);
                                    }
                                } catch {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                                }
                            }
                            if (!bSimulate) {
                                context.macroprograms.Add(data);
                                batchCount++;
                                if (batchCount >= batchSize) {
                                    context.SaveChanges();
                                    batchCount = 0;
                                }
                            }
                            changed = true;
                        }
                        // batchCount stays zero in simulate mode, so this saves nothing then.
                        if (batchCount > 0) {
                            context.SaveChanges();
                            batchCount = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged but not rethrown. The method returns whatever changed flag was
                // already set, and batches already saved stay in the database.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);

                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return changed;
        }

        /// <summary>
        /// A forced sync passes null, so the whole table is reloaded instead of being merged with
        /// the cached list.
        /// </summary>
        public override void SyncFromDatabase (bool bForced) {
            if (this.IsChanged(this) || bForced) {
                this.macros = this.GetEntityList(bForced ? null : this.macros);
            }
        }

        public override void SyncToDatabase (bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore) {
            if (this.IsChanged(this) || bForced) {
                // The changed flag returned by SetEntityList is discarded.
                this.SetEntityList(this.macros, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100);
            }
        }
    }
}
