/*
 * Keeps a list of Windows Update Manager records in step with the database table, so that the list
 * can be saved as JSON or restored from it. GetEntityList reloads only the rows whose modification
 * time differs from the list, and keeps the entries that still match. SetEntityList deletes each
 * database row whose stored copy has a different modification time, then inserts each stored entry
 * that is new or changed. Both sync overrides act only when IsChanged reports a change or the
 * caller forces it. GetDataRecords reports each record's title and modification time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DrareVel;
using RalriTor;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using log4net;

namespace AlbeRia
{
    /// <summary>
    ///     OmegaWUSXferDataJson transfer class (for Json file)
    /// </summary>
    public class OmegaWUSXferDataJson : CoreXferDataJson
    {
        /// <summary>
        /// Class-wide logger; both entity methods write Fatal entries here when they catch an
        /// exception.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The records carried in the JSON file; the sync overrides read and replace this list, and
        /// GetEntityList edits it in place.
        /// </summary>
        public List<WindowsUpdateManagerTable> wums { get; set; }

        #region override

        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_WUS";
        }

        public override string GetCategory()
        {
            return "Windows Update Manager";
        }

        public override ImportSelection GetDataRecords()
        {
            // A null wums gives objects null, not an empty list.
            var r = new ImportSelection
            {
                objects =
                    wums?.Select(m => new ImportObject {name = m.title, modify_time_utc = m.record_header.modify_time_utc})
                        .ToList()
            };
            return r;
        }

        /// <summary>
        /// Returns the database rows merged with the unchanged entries of dataList, sorted by
        /// title; returns null when nothing is left. Example: the database holds A(t1), B(t2),
        /// C(t3) and dataList holds A(t1), B(t0), D. D is dropped, and A is kept from the list. B
        /// and C are reloaded, so the result is A, B, C.
        /// </summary>
        public virtual List<WindowsUpdateManagerTable> GetEntityList(List<WindowsUpdateManagerTable> dataList)
        {
            try
            {
                using (TorsaTorContext dbContext = PelvatraOmega_COPIA.GetDbContext())
                {
                    List<WindowsUpdateManagerTable> r;
                    if (dataList != null && dataList.Count > 0)
                    {
                        //remove the records that are not changed
                        var dict = new Dictionary<string, DateTime>();
                        // Titles are keyed in upper case so that case-only differences still
                        // match; if two rows share a key, the last one wins.
                        dbContext.windowsupdatemanagers.Select(m => new {name = m.title, modify_time_utc = m.record_header.modify_time_utc}).ToList()
                            .ForEach(m =>
                            {
                                dict[m.name.ToUpper()] = m.modify_time_utc;
                            });
                        // Entries with no row in the database are dropped, so deletions made in
                        // the database carry into the result.
                        dataList.RemoveAll(m => { return (!dict.ContainsKey(m.title.ToUpper())); });
                        List<string> changeList = new List<string>();
                        foreach (WindowsUpdateManagerTable m in dataList)
                        {
                            // An equal time means the entry is current; removing its key keeps
                            // that row from being reloaded below, and the entry itself is kept.
                            if (dict[m.title.ToUpper()] == m.record_header.modify_time_utc)
                            {
                                dict.Remove(m.title.ToUpper());
                            }
                            else
                            {
                                changeList.Add(m.title);
                            }
                        }
                        if (changeList.Count > 0)
                        {
                            // Changed entries are dropped here because their keys are still in
                            // dict, so the query below reloads them fresh.
                            dataList.RemoveAll(m => changeList.Contains(m.title));
                        }
                        // Now dict holds the changed titles and the database titles the list never
                        // had.
                        r = dbContext.windowsupdatemanagers.Where(m => (dict.Keys.Contains(m.title.ToUpper()))).OrderBy(m => m.title).ToList();
                    }
                    else
                    {
                        r = dbContext.windowsupdatemanagers.OrderBy(m => m.title).ToList();
                    }

                    if (dataList != null && dataList.Count > 0)
                    {
                        r.AddRange(dataList);
                        r.Sort((m1, m2) => string.Compare(m1.title, m2.title, true));
                    }

                    // The exception is logged and rethrown, so callers still see the failure.
                    return r.Count > 0 ? r : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Writes dataList into the table and returns true if any row was deleted or queued for
        /// insert. With bSimulate set, the method only logs. The method clears RowVersion and drops
        /// entries from dataList, so the caller's list changes.
        /// </summary>
        public virtual bool SetEntityList(List<WindowsUpdateManagerTable> dataList, OmegaRestoreOption option,
            OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore,
            int batchSize = 100)
        {
            bool r = false;
            int saveChangesCount;

            try
            {
                dataList?.ForEach(m => { m.RowVersion = null; });

                using (TorsaTorContext omegaDataContext = PelvatraOmega_COPIA.GetDbContext())
                {
                    // 加载已经存在的数据
                    List<WindowsUpdateManagerTable> entityList = omegaDataContext.windowsupdatemanagers.ToList();

                    // An empty or null input returns true with no database change.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        return true;
                    }

                    #region remove restore items

                    if (names_to_restore != null)
                    {
                        // The filter is an exact, case-sensitive match on title, unlike the
                        // case-insensitive matching further down.
                        dataList.RemoveAll(m => (!names_to_restore.Contains(m.title)));
                    }

                    #endregion

                    #region remove the items with same modification time

                    // 将 时间拷下来, 只要保留需要修改的部分.
                    var dict = new Dictionary<string, DateTime>();
                    entityList.ForEach(m =>
                    {
                        dict[m.title.ToUpper()] = m.record_header.modify_time_utc;
                    });

                    #endregion
                    #region database sync

                    //remove (and recreate) items that were changed

                    saveChangesCount = 0;
                    // Holds the upper-case titles of rows that are being replaced; the insert loop
                    // reads it to log UPDATE instead of INSERT.
                    var pirce = new Dictionary<string, string>();
                    foreach (WindowsUpdateManagerTable entity in entityList)
                    {
                        bool bDeleted = false;

                        // 在 dataList 查找同名条目.
                        WindowsUpdateManagerTable backupm = dataList.Where(m => string.Compare(m.title, entity.title, true) == 0).FirstOrDefault();
                        // A database row with no stored counterpart is left as it is; this method
                        // never deletes a row just for being absent.
                        if (backupm == null)
                        {
                            bDeleted = false;
                        }
                        else if (backupm.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                        {
                            // 找到了, 并且修改过的
                            pirce[backupm.title.ToUpper()] = string.Empty;
                            // The row is removed below, and the stored version is inserted again
                            // in the next loop.
                            bDeleted = true;
                        }
                        else
                        {
                            // 找到了, 但 没有修改过的
                            dataList.Remove(backupm);
                        }

                        if (bDeleted)
                        {
                            // The title was just added to pirce, so the replacement is logged as
                            // UPDATE in the insert loop and not as DELETE here.
                            if (!pirce.ContainsKey(entity.title.ToUpper()) && (funcLogger != null))
                            {
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.title, null);
                            }

                            if (!bSimulate)
                            {
                                omegaDataContext.windowsupdatemanagers.Remove(entity);
                                ++saveChangesCount;
                                // saveChangesCount is shared by both loops, so a batch can mix
                                // deletes and inserts. With batchSize 100, 150 deletes and 30
                                // inserts flush once at 100, and the last 80 are saved after the
                                // loops.
                                if (saveChangesCount >= batchSize)
                                {
                                    omegaDataContext.SaveChanges();
                                    saveChangesCount = 0;
                                }
                            }
                            r = true;
                        }
                    }

                    //insert new items, or recreate deleted items

                    foreach (WindowsUpdateManagerTable m in dataList)
                    {
                        // Except under OVERWRITE, every inserted entry gets a new uuid, even one
                        // that replaces a deleted row.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            m.uuid = Guid.NewGuid();
                        }

                        // The checksum is recomputed before the insert, so it matches the record
                        // as it is now.
                        m.record_header.md5_checksum = m.calculateCheckSum();
                        m.RowVersion = null;

                        if (funcLogger != null)
                        {
                            try
                            {
                                string xx;
                                bool bReplaced = pirce.TryGetValue(m.title.ToUpper(), out xx);
                                // A replaced title maps to an empty string, so it is logged as
                                // UPDATE; a title not found gives null and is logged as INSERT.
                                if (string.IsNullOrEmpty(xx))
                                {
                                    if (funcLogger != null)
                                        funcLogger(taskUuid, GetCategory(), bReplaced ? OmegaRestoreOperation.UPDATE : OmegaRestoreOperation.INSERT, m.title, null);
                                }
                                else
                                {
                                    if (funcLogger != null)
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, m.title, xx);
                                }
                            }
                            catch
                            {
                                if (funcLogger != null)
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, m.title, null);
                            }
                        }

                        if (!bSimulate)
                        {
                            omegaDataContext.windowsupdatemanagers.Add(m);
                            ++saveChangesCount;
                            if (saveChangesCount >= batchSize)
                            {
                                omegaDataContext.SaveChanges();
                                saveChangesCount = 0;
                            }
                        }
                        r = true;
                    }

                    #endregion

                    // Saves the last, partial batch.
                    if (saveChangesCount > 0)
                    {
                        omegaDataContext.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, and the method returns r. Batches saved earlier stay
                // saved, and any pending changes are lost when the context is disposed.
                if (funcLogger != null)
                {
                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                }
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return r;
        }
        // 同步数据库, 保存 里面的 OmegaXferDataInfo 数据对象
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // A forced sync passes null, so the whole table is reloaded. Otherwise the current
                // list is merged, and only changed rows are fetched.
                wums = GetEntityList(bForced ? null : wums);
            }
        }

        // 将 本地数据 反馈到 数据库
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger,
            Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // Uses the default batch size of 100.
                SetEntityList(wums, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
        #endregion
    }
}
