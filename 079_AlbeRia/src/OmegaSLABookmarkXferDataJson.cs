/*
 * Carries the bookmark table as a transfer object and moves it between memory and the database,
 * opening a new TorsaTorContext for each read or write. SyncFromDatabase refreshes the bookmarks
 * list through GetEntityList, which keeps in-memory rows whose modify time still matches the
 * database and re-reads the others. SyncToDatabase writes the list back through SetEntityList,
 * which reconciles it against every existing row according to the restore option. Both sync
 * methods act only when IsChanged reports a change or the call is forced. Rows are matched by name
 * without regard to case, and modify_time_utc decides whether two rows are the same version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using RalriTor;
using RalriTor.Helper;
using TorsaTor.Models;
using ObnoLia;
using GarroLia;
using DrareVel;
using TorsaTor;
using System.Data.Entity;

namespace AlbeRia
{
    public class OmegaSLABookmarkXferDataJson : CoreXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until loaded; GetEntityList returns null instead of an empty list when nothing
        /// matches.
        /// </summary>
        public List<BookmarkTable> bookmarks { get; set; }

        /// <summary>
        /// Used by SetEntityList's raw DELETE when an empty list is restored with OVERWRITE.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_REALTIME_BOOKMARK";
        }

        /// <summary>
        /// Category tag passed with every funcLogger entry this class writes.
        /// </summary>
        public override string GetCategory()
        {
            return "SLABookmark";
        }

        public override ImportSelection GetDataRecords()
        {
            // If bookmarks is null the null-conditional skips the whole chain, so objects is null
            // rather than an empty list.
            ImportSelection selection = new ImportSelection {
                objects = this.bookmarks?.Select(m => new ImportObject {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine,
                }).ToList()
            };
            return selection;
        }

        /// <summary>
        /// Merges a cached list with the database. Example: the database has A(t1), B(t2), C(t3)
        /// and the cache has A(t1), B(t9), D(t4). D is dropped as gone, A is kept from the cache,
        /// and B and C are read fresh, giving A, B, C. An empty or null cache means a plain reload.
        /// The cache list is changed in place and its objects are reused in the result.
        /// </summary>
        private List<BookmarkTable> GetEntityList(List<BookmarkTable> dataList)
        {
            try
            {
                using (TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    List<BookmarkTable> result;
                    if (dataList != null && dataList.Count > 0)
                    {
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Scope: no folder means all rows, an empty folder path means rows without
                        // a group, otherwise rows whose group equals folder exactly.
                        if (string.IsNullOrEmpty(this.folder))
                        {
                            db.bookmarks.Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m =>
                            {
                                // Keys are upper-cased for case-insensitive matching; a later
                                // duplicate overwrites an earlier one.
                                dict[m.name.ToUpper()] = m.modify_time_utc;
                            });
                        }
                        else if (this.folder.IsEmptyFolderPath())
                        {
                            db.bookmarks
                                .Where(m => string.IsNullOrEmpty(m.group))
                                .Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc })
                                .ToList().ForEach(m =>
                                {
                                    dict[m.name.ToUpper()] = m.modify_time_utc;
                                });
                        }
                        else
                        {
                            db.bookmarks
                                .Where(m => m.group == folder)
                                .Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc })
                                .ToList().ForEach(m =>
                                {
                                    dict[m.name.ToUpper()] = m.modify_time_utc;
                                });
                        }
                        // Cached rows no longer in the database within this scope are discarded.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();
                        foreach (BookmarkTable entity in dataList)
                        {
                            // A matching time means the cached copy is current, so its key leaves
                            // dict and the row is not fetched again.
                            if (dict[entity.name.ToUpper()] == entity.record_header.modify_time_utc)
                            {
                                dict.Remove(entity.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(entity.name);
                            }
                        }
                        if (changeList.Count > 0)
                        {
                            // Stale cached copies are removed so that only the fresh database
                            // copy, still keyed in dict, ends up in the result.
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }
                        // dict now holds only new or changed names; Contains and ToUpper run in
                        // the database query.
                        result = db.bookmarks
                            .Where(m => dict.Keys.Contains(m.name.ToUpper()))
                            .OrderBy(m => m.name)
                            .ToList();
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(this.folder))
                        {
                            result = db.bookmarks.OrderBy(m => m.name).ToList();
                        }
                        else if (this.folder.IsEmptyFolderPath())
                        {
                            result = db.bookmarks.Where(m => string.IsNullOrEmpty(m.group)).OrderBy(m => m.name).ToList();
                        }
                        else
                        {
                            result = db.bookmarks.Where(m => m.group == folder).OrderBy(m => m.name).ToList();
                        }
                    }
                    // Appends the cached rows that are still current, then re-sorts the combined
                    // list case-insensitively because the database order and the appended rows
                    // differ.
                    if (dataList != null && dataList.Count > 0)
                    {
                        result.AddRange(dataList);
                        result.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }
                    return result.Count > 0 ? result : null;
                }
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
                // Rethrows after logging, so SyncFromDatabase callers see the exception.
                throw;
            }
        }

        /// <summary>
        /// Reconciles dataList with all bookmark rows, not just one folder. It deletes database
        /// rows that OVERWRITE or a replacement call for, then adds the remaining incoming rows,
        /// saving every batchSize changes. In simulate mode it only logs. It returns true if any
        /// row was deleted or added, and false on error, with earlier batches already saved.
        /// </summary>
        private bool SetEntityList(List<BookmarkTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bResult = false;
            try
            {
                dataList?.ForEach(m =>
                {
                    // Cleared so added rows are not matched against a stored concurrency version.
                    m.RowVersion = null;
                });
                using (TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    List<BookmarkTable> originalRecords = db.bookmarks.ToList();
                    if (dataList == null || dataList.Count <= 0)
                    {
                        // Restoring nothing is a no-op unless OVERWRITE is chosen, which empties
                        // the table.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }
                        if (!bSimulate)
                        {
                            db.Database.ExecuteSqlCommand(string.Format("DELETE FROM {0}", GetSqlTableName()));
                        }
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
                    }
                    else
                    {
                        if (names_to_restore != null)
                        {
                            // Exact-case filter, whereas the matching below ignores case.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        originalRecords.ForEach(m =>
                        {
                            dict[m.name.ToUpper()] = m.record_header.modify_time_utc;
                        });
                        int nCount = 0;
                        Dictionary<string, string> renamedNameDict = new Dictionary<string, string>();
                        foreach (BookmarkTable entity in originalRecords)
                        {
                            bool bRemove = false;
                            BookmarkTable m2 = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (m2 == null)
                            {
                                // A row missing from the incoming data is deleted only under
                                // OVERWRITE and only if it is in scope of names_to_restore.
                                bRemove = (option == OmegaRestoreOption.OVERWRITE) && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else if (m2.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    // Picks the first free suffix. With "Home" and "Home_1"
                                    // stored, an incoming "Home" with a different time becomes
                                    // "Home_2", and the stored "Home" is kept.
                                    for (int i = 1; ; i++)
                                    {
                                        string strNewName = string.Format("{0}_{1}", m2.name, i);
                                        if (!dict.ContainsKey(strNewName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, strNewName, true) == 0))
                                        {
                                            renamedNameDict[strNewName.ToUpper()] = m2.name;
                                            m2.name = strNewName;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // An empty value marks a replacement, so the deletion below is
                                    // not logged as DELETE and the add is logged as UPDATE.
                                    renamedNameDict[m2.name.ToUpper()] = string.Empty;
                                    bRemove = true;
                                }
                            }
                            else
                            {
                                // Same name and time: the stored row is left and the incoming copy
                                // is not added.
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, m2.name, null);
                                dataList.Remove(m2);
                            }
                            if (bRemove)
                            {
                                if (!renamedNameDict.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                }
                                if (!bSimulate)
                                {
                                    db.bookmarks.Remove(entity);
                                    nCount++;
                                    // Flushes in batches to bound the number of tracked changes;
                                    // nCount carries over into the add loop.
                                    if (nCount >= batchSize)
                                    {
                                        db.SaveChanges();
                                        nCount = 0;
                                    }
                                }
                                bResult = true;
                                continue;
                            }
                        }
                        foreach (BookmarkTable entity in dataList)
                        {
                            // Outside OVERWRITE each added row gets a new uuid, so it cannot
                            // collide with a kept row's identity.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                entity.uuid = Guid.NewGuid();
                            }
                            // Recomputed because the name may have changed by renaming.
                            entity.record_header.md5_checksum = entity.calculateCheckSum();
                            entity.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    string strRenamedName;
                                    // New names and replacements are absent or map to empty, and
                                    // both are logged as UPDATE; renamed rows are logged with
                                    // their former name.
                                    renamedNameDict.TryGetValue(entity.name.ToUpper(), out strRenamedName);
                                    if (string.IsNullOrEmpty(strRenamedName))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, entity.name, null);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, entity.name, strRenamedName);
                                    }
                                }
                                catch
                                {
                                    // If building the log entry throws, the row is logged as
                                    // INSERT instead.
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, entity.name, null);
                                }
                            }
                            if (!bSimulate)
                            {
                                db.bookmarks.Add(entity);
                                nCount++;
                                if (nCount >= batchSize)
                                {
                                    db.SaveChanges();
                                    nCount = 0;
                                }
                            }
                            bResult = true;
                        }
                        // Saves the last partial batch; in simulate mode nCount stays zero, so
                        // nothing is saved.
                        if (nCount > 0)
                        {
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Exceptions are reported and swallowed, and the method returns whatever bResult
                // reached.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, x.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
            return bResult;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // A forced sync passes null, so the merge is skipped and the folder scope is
                // reloaded in full.
                this.bookmarks = GetEntityList(bForced ? null : this.bookmarks);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // Uses the default batch size of 100; the success flag is discarded.
                SetEntityList(this.bookmarks, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
