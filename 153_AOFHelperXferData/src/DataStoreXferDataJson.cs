/*
 * Copies data-store records between the in-memory datastores list and the database table.
 * SyncFromDatabase fills the list through GetEntityList, which keeps list entries whose modify
 * time still matches the stored row and reloads the rest from the table. SyncToDatabase passes the
 * list to SetEntityList, which deletes, renames, skips or inserts rows according to the restore
 * option. Both sync methods act only when IsChanged reports a change or the call is forced.
 * Records are matched by name without regard to case and compared by their record header's
 * modify_time_utc.
 */
using AOF_DAL;
using AOF_DATA;
using AOF_DATA.Models;
using DrareVel;
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AOFHelper.XferData
{
    public class DataStoreXferDataJson : AOFXferDataJson
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Serialized record list; after SyncFromDatabase it is null when the table yields nothing.
        /// </summary>
        public List<DataStoreTable> datastores { get; set; }

        /// <summary>
        /// Also used by SetEntityList to build the raw DELETE that empties the whole table.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "PELVATRA_FORECASTER_DATASTORE";
        }

        /// <summary>
        /// Category label sent with every funcLogger entry.
        /// </summary>
        public override string GetCategory()
        {
            return "Data Store";
        }

        public override ImportSelection GetDataRecords()
        {
            // Summarizes each record by name and modify metadata; objects stays null, not empty,
            // when datastores is null.
            return new ImportSelection
            {
                objects = this.datastores == null ? null : this.datastores.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
            };
        }

        private List<DataStoreTable> GetEntityList(List<DataStoreTable> dataList)
        {
            try
            {
                using (AOF_DataContext entities = AOF_COPIA.GetDbContext())
                {
                    List<DataStoreTable> results;
                    // With an existing list, only rows that are new or changed are read back; with
                    // no list, the whole table is read.
                    if (dataList != null && dataList.Count > 0)
                    {
                        var dict = new Dictionary<string, DateTime>();
                        // Maps each stored name, upper-cased, to its modify time so list entries
                        // can be matched without regard to case.
                        entities.datastores.Select(m => new { name= m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => {
                            dict[m.name.ToUpper()] = m.modify_time_utc;
                        });

                        // List entries whose row no longer exists in the table are dropped.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();

                        // An unchanged entry removes its own key from dict, so dict ends up
                        // holding only rows that are new or have a different modify time; changed
                        // entries are marked for replacement by the stored row.
                        foreach (var m in dataList)
                        {
                            if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                            {
                                dict.Remove(m.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(m.name);
                            }
                        }

                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // Example: list A(t1), B(t2), C(t3) against stored A(t1), B(t5), D(t6)
                        // leaves dict with B and D, so stored B and D are read here, list C was
                        // dropped and list A is kept.
                        results = entities.datastores.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        results = entities.datastores.OrderBy(m => m.name).ToList();
                    }

                    // Child intervals are moved into a new list with each parent reference
                    // cleared; an empty child collection becomes null.
                    results.ForEach(datastore => {
                        if (datastore.datastorecustomintervals != null && datastore.datastorecustomintervals.Count() > 0)
                        {
                            var list = datastore.datastorecustomintervals.ToList();
                            list.ForEach(m => {
                                m.parent = null;
                            });
                            datastore.datastorecustomintervals = list;
                        }
                        else
                            datastore.datastorecustomintervals = null;
                    });

                    // Kept list entries join the reloaded rows and the set is sorted by name
                    // ignoring case, giving A, B, D in the example above.
                    if (dataList != null && dataList.Count > 0)
                    {
                        results.AddRange(dataList);
                        results.Sort((m1, m2) => { return string.Compare(m1.name, m2.name, true); });
                    }

                    // An empty result is returned as null.
                    return results.Count > 0 ? results : null;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and rethrown, so SyncFromDatabase does not assign
                // datastores.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Applies the list to the table and returns true when at least one row was deleted or
        /// queued for insert, whether simulated or not. With bSimulate nothing is written, but the
        /// same operations are still reported to funcLogger. Deletes and inserts are saved in
        /// batches of batchSize changes.
        /// </summary>
        private bool SetEntityList(List<DataStoreTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, System.Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bRetValue = false;
            try
            {
                // RowVersion is cleared on every incoming record before anything is compared or
                // added.
                if (dataList != null)
                    dataList.ForEach(m => { m.RowVersion = null; });
                int batchCount;
                using (AOF_DataContext entities = AOF_COPIA.GetDbContext())
                {
                    var originalList = entities.datastores.ToList();
                    // An empty list only matters under OVERWRITE, where the whole table is emptied
                    // with a raw DELETE; that path returns false because no per-row work was
                    // counted.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }
                        if (!bSimulate)
                        {
                            entities.Database.ExecuteSqlCommand(string.Format("DELETE FROM {0}", GetSqlTableName()));
                        }
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }
                    else
                    {
                        // names_to_restore filters by exact name, unlike the case-insensitive
                        // matching below.
                        if (names_to_restore != null)
                        {
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }

                        var dict = new Dictionary<string, DateTime>();
                        originalList.ForEach(m => {
                            dict[m.name.ToUpper()] = m.record_header.modify_time_utc;
                        });

                        batchCount = 0;
                        var xRefDict = new Dictionary<string, string>();
                        foreach (var entity in originalList)
                        {
                            var bDelete = false;
                            var update = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();

                            if (update == null)
                            {
                                // A stored row absent from the list is deleted only under
                                // OVERWRITE, and only if names_to_restore is null or contains its
                                // name.
                                bDelete = option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else
                            {
                                if (update.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                                {
                                    // Under RENAME the stored row stays and the incoming record
                                    // takes the first free name_N; for example Foo, with Foo_1
                                    // already stored, becomes Foo_2. xRefDict maps the new name to
                                    // the original name.
                                    if (option == OmegaRestoreOption.RENAME)
                                    {
                                        int index = 1;
                                        string nextName;
                                        while (true)
                                        {
                                            nextName = string.Format("{0}_{1}", update.name, index);
                                            if (!dict.ContainsKey(nextName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, nextName, true) == 0))
                                            {
                                                xRefDict[nextName.ToUpper()] = update.name;
                                                update.name = nextName;
                                                break;
                                            }
                                            index++;
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise the stored row is deleted and replaced; the
                                        // empty xRefDict entry makes the later insert log as an
                                        // update.
                                        xRefDict[update.name.ToUpper()] = string.Empty;
                                        bDelete = true;
                                    }
                                }
                                else
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, update.name);

                                    // Identical modify times mean the record is already present,
                                    // so it is skipped and not reinserted.
                                    dataList.Remove(update);
                                }
                            }

                            if (bDelete)
                            {
                                // Rows being replaced have an xRefDict entry and are not logged as
                                // deletes.
                                if (!xRefDict.ContainsKey(entity.name.ToUpper()))
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                if (!bSimulate)
                                {
                                    entities.datastores.Remove(entity);
                                    batchCount++;
                                    if (batchCount >= batchSize)
                                    {
                                        entities.SaveChanges();
                                        batchCount = 0;
                                    }
                                }

                                bRetValue = true;
                            }
                        }

                        // Pending deletes are saved before inserts start, so a replaced name is
                        // gone before its new row is added.
                        if (!bSimulate && batchCount > 0)
                        {
                            entities.SaveChanges();
                            batchCount = 0;
                        }

                        foreach (var update in dataList)
                        {
                            // Outside OVERWRITE each inserted record gets a new uuid; the checksum
                            // is recomputed after any rename.
                            if (option != OmegaRestoreOption.OVERWRITE)
                                update.uuid = System.Guid.NewGuid();
                            update.record_header.md5_checksum = update.calculateCheckSum();
                            update.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // A name missing from xRefDict throws here, and the catch logs
                                    // the record as a plain INSERT; an empty value logs UPDATE and
                                    // a non-empty one logs RENAME with the original name.
                                    string origName = xRefDict[update.name.ToUpper()];

                                    if (string.IsNullOrEmpty(origName))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, update.name);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, update.name, origName);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, update.name);
                                }
                            }
                            if (!bSimulate)
                            {
                                entities.datastores.Add(update);
                                batchCount++;
                                if (batchCount >= batchSize)
                                {
                                    entities.SaveChanges();
                                    batchCount = 0;
                                }
                            }

                            bRetValue = true;
                        }
                        // batchCount stays zero in simulate mode, so no save happens then.
                        if (batchCount > 0)
                            entities.SaveChanges();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported and logged but not rethrown; batches saved before the
                // failure stay in the table.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, e.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return bRetValue;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            string strNum;
            this.GetSqlType(out strNum);

            if (IsChanged(this) || bForced)
            {
                // Forcing passes null so the whole table is reloaded instead of merged with the
                // current list.
                this.datastores = GetEntityList(bForced ? null : this.datastores);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, System.Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            string strNum;
            this.GetSqlType(out strNum);

            if (IsChanged(this) || bForced)
            {
                // The list is passed as is; SetEntityList removes skipped and unselected entries
                // from it and may rename entries or give them new uuids, so datastores changes
                // after this call.
                SetEntityList(this.datastores, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
