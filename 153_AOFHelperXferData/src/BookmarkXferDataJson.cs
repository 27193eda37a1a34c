/*
 * Moves bookmark rows of one subtype T between the database and the in-memory bookmarks list.
 * SyncFromDatabase fills bookmarks through GetEntityList, which keeps unchanged in-memory rows and
 * reloads only new or changed ones. SyncToDatabase writes bookmarks back through SetEntityList,
 * which deletes, skips, replaces or renames stored rows according to the restore option and
 * reports each step to the caller's logger. Subclasses fix T and supply the JSON name and
 * ResetParentReference, which GetEntityList applies to every entity it loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using AOF_DAL;
using AOF_DATA;
using AOF_DATA.Models;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using log4net;

namespace AOFHelper.XferData
{
    public abstract class BookmarkXferDataJson<T> : AOFXferDataJson where T : BookmarkTable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// SyncFromDatabase replaces this list; it becomes null when no rows of T exist, because
        /// GetEntityList returns null for an empty result.
        /// </summary>
        public List<T> bookmarks { get; set; }
        /// <summary>
        /// GetEntityList calls this on every entity it loads, always passing a T; the shown
        /// overrides cast it to their own subtype.
        /// </summary>
        public abstract void ResetParentReference(BookmarkTable bookmark);

        public override string GetSqlTableName()
        {
            return "PELVATRA_FORECASTER_CONSOLE_BOOKMARK";
        }

        public override string GetCategory()
        {
            return "Bookmark";
        }

        public override ImportSelection GetDataRecords()
        {
            // A null bookmarks short-circuits the whole chain, so objects is null rather than an
            // empty list; each record keeps only the name and the modify fields of the record
            // header.
            return new ImportSelection
            {
                objects = bookmarks?.Select(m => new ImportObject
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
        /// Returns the current rows of T and reuses items from dataList whose stored modify time
        /// still matches, so only new or changed rows are queried in full. It mutates dataList in
        /// place, and it returns null instead of an empty list.
        /// </summary>
        private List<T> GetEntityList(List<T> dataList)
        {
            try
            {
                using (var db = AOF_COPIA.GetDbContext())
                {
                    List<T> entities;
                    
                    if (dataList != null && dataList.Count > 0)
                    {
                        var dict = new Dictionary<string, DateTime>();
                        
                        // Maps each stored name, upper-cased for case-insensitive matching, to its
                        // modify time; names that differ only in case keep the last value read.
                        db.bookmarks.OfType<T>().Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        // Drops in-memory items whose bookmark no longer exists in the database.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        var changeList = new List<string>();
                        foreach (var m in dataList)
                        {
                            // Example: stored Ops at 10:00 and in-memory Ops at 10:00 removes OPS
                            // from dict, so the in-memory copy is kept; at 09:00 it goes to
                            // changeList and is reloaded.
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
                            // Stale copies leave dataList, but their names stay in dict, so the
                            // query below fetches their current rows.
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }
                        
                        // dict now holds only names that are new in the database or changed since
                        // the in-memory copy was taken.
                        entities = db.bookmarks.OfType<T>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        entities = db.bookmarks.OfType<T>().OrderBy(m => m.name).ToList();
                    }
                    // Only freshly loaded entities pass through ResetParentReference; kept items
                    // from dataList are appended afterwards unchanged.
                    entities.ForEach(bookmark => ResetParentReference(bookmark));
                    if (dataList != null && dataList.Count > 0)
                    {
                        entities.AddRange(dataList);
                        // The merged list is re-sorted case-insensitively by name, because the
                        // appended items break the database ordering.
                        entities.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }
                    return entities.Count > 0 ? entities : null;
                }
            }
            catch (Exception ex)
            {
                // After logging, the exception is rethrown unchanged.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Applies dataList to the stored rows of T according to option, and returns whether any
        /// row was deleted or added. In simulation the logger gets the same operations but no row
        /// changes. Exceptions are logged and swallowed. Batches saved earlier stay saved, since
        /// each SaveChanges commits separately.
        /// </summary>
        private bool SetEntityList(List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, 
            bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            var bChanged = false;
            try
            {
                // Clears any row version carried by the incoming data.
                dataList?.ForEach(m => m.RowVersion = null);
                
                var batchCount = 0;
                using (var db = AOF_COPIA.GetDbContext())
                {
                    // All stored rows of T are loaded once; they drive the delete, replace and
                    // rename pass below.
                    var entities = db.bookmarks.OfType<T>().ToList();
                    
                    if (dataList == null || dataList.Count == 0)
                    {
                        // With no incoming data, only OVERWRITE acts, by emptying the table. The
                        // other options return true without touching anything.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }
                        if (!bSimulate)
                        {
                            // The raw SQL delete skips loading entities. When subtype is set, the
                            // delete is limited to rows whose DISCRIMINATOR equals it, passed as
                            // parameter @p0.
                            var strSql = string.Format("DELETE FROM {0}", GetSqlTableName());
                            var parameters = new List<object>();
                            if (!string.IsNullOrEmpty(subtype))
                            {
                                strSql += " WHERE DISCRIMINATOR = @p0";
                                parameters.Add(subtype);
                            }
                            db.Database.ExecuteSqlCommand(strSql, parameters.ToArray());
                        }
                        // This is logged in simulation too, so the caller sees the planned delete.
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }
                    else
                    {
                        if (names_to_restore != null)
                        {
                            // This name filter is case-sensitive, unlike the case-insensitive
                            // matching against stored rows below.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        
                        var dict = new Dictionary<string, DateTime>();
                        entities.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                        
                        batchCount = 0;
                        var dictKeyToValue = new Dictionary<string, string>();
                        foreach (var entity in entities)
                        {
                            var bDeleted = false;
                            // Matches the incoming item to the stored row by name, ignoring case.
                            var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (data == null)
                            {
                                // A stored row missing from the incoming data is deleted only
                                // under OVERWRITE; with a name filter, the filter must also list
                                // it.
                                bDeleted = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            }
                            else
                            {
                                // Different modify times mean the incoming copy conflicts with the
                                // stored row.
                                if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                                {
                                    if (option == OmegaRestoreOption.RENAME)
                                    {
                                        // Example: stored Ops and Ops_1, with a changed incoming
                                        // Ops. i=1 finds Ops_1 in dict. i=2 gives Ops_2, which no
                                        // stored or incoming item uses. So the incoming item
                                        // becomes Ops_2 and the stored Ops stays.
                                        for (var i = 1; true; i++)
                                        {
                                            var name = string.Format("{0}_{1}", data.name, i);
                                            if (!dict.ContainsKey(name.ToUpper()) && !dataList.Any(m => string.Compare(m.name, name, true) == 0))
                                            {
                                                // Maps new name to original name, so the insert loop
                                                // logs a RENAME.
                                                dictKeyToValue[name.ToUpper()] = data.name;
                                                data.name = name;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An empty value marks a replacement: the stored row is
                                        // deleted and the insert loop logs UPDATE, not DELETE plus
                                        // INSERT.
                                        dictKeyToValue[data.name.ToUpper()] = string.Empty;
                                        bDeleted = true;
                                    }
                                }
                                else
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                    // With equal modify times the incoming item is dropped and the
                                    // stored row is left as is.
                                    dataList.Remove(data);
                                }
                            }
                            if (bDeleted)
                            {
                                // Rows being replaced are not logged as deletions; only plain
                                // deletions are.
                                if (!dictKeyToValue.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                }
                                if (!bSimulate)
                                {
                                    db.bookmarks.Remove(entity);
                                    // Saves after every batchSize removals, so one SaveChanges
                                    // never carries more than batchSize pending deletes.
                                    if (++batchCount >= batchSize)
                                    {
                                        db.SaveChanges();
                                        batchCount = 0;
                                    }
                                }
                                bChanged = true;
                            }
                        }
                        // Pending deletions are saved before any insert is added.
                        if (!bSimulate && batchCount > 0)
                        {
                            db.SaveChanges();
                            batchCount = 0;
                        }
                        foreach (var incoming in dataList)
                        {
                            // Outside OVERWRITE, each incoming bookmark gets a new uuid instead of
                            // the one it carries.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                incoming.uuid = Guid.NewGuid();
                            }
                            // The checksum is computed from the item's current content, after any
                            // rename.
                            incoming.record_header.md5_checksum = incoming.calculateCheckSum();
                            incoming.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // A missing key throws, and the catch logs INSERT because no
                                    // stored row matched. An empty value logs UPDATE. Any other
                                    // value logs RENAME with the new and the original name.
                                    var name = dictKeyToValue[incoming.name.ToUpper()];
                                    if (string.IsNullOrEmpty(name))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, incoming.name);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, incoming.name, name);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, incoming.name);
                                }
                            }
                            if (!bSimulate)
                            {
                                db.bookmarks.Add(incoming);
                                if (++batchCount >= batchSize)
                                {
                                    db.SaveChanges();
                                    batchCount = 0;
                                }
                            }
                            bChanged = true;
                        }
                        // In simulation batchCount stays 0, so this save never runs.
                        if (batchCount > 0)
                        {
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error reaches both the caller's logger and the log, but is not rethrown;
                // bChanged reflects only work done before the failure.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bChanged;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            string strSqlType;
            GetSqlType(out strSqlType);
            // The non-short-circuit | evaluates IsChanged(this) even when bForced is true.
            if (IsChanged(this) | bForced)
            {
                // A forced sync passes null, so every row is reloaded; otherwise the current list
                // is refreshed incrementally and reused.
                bookmarks = GetEntityList(bForced ? null : bookmarks);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid,
            bool bSimulate, List<string> names_to_restore)
        {
            string strSqlType;
            GetSqlType(out strSqlType);
            // The non-short-circuit | evaluates IsChanged(this) even when bForced is true.
            if (IsChanged(this) | bForced)
            {
                // Writes with the default batch size of 100 changes per SaveChanges.
                SetEntityList(bookmarks, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
