/*
 * Moves knowledge-base records between an in-memory list and the database table behind
 * dbContext.kbs. Records are matched by KeyName(), compared case-insensitively, and by
 * record_header.modify_time_utc. SyncFromDatabase refreshes kbs through GetEntityList, which keeps
 * in-memory copies whose timestamp equals the database's and takes every other record from the
 * database. SyncToDatabase hands kbs to SetEntityList, which deletes database rows whose timestamp
 * differs from the incoming copy and then inserts the incoming copies, saving in batches. Both
 * helpers change the list they are given in place, so kbs itself shrinks during a sync.
 */
using DrareVel;
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AAM_DATA;
using AAM_DAL;
using AAM_DATA.Models;
using GarroLia;
using log4net;
using System.Data.Entity;

namespace AAMHelper.XferData
{
    public class AAMKBXferDataJson : AAMXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Working set of records; it stays null until a sync fills it, and it becomes null again
        /// when GetEntityList finds no rows.
        /// </summary>
        public List<KBTable> kbs { get; set; } = null;
        public override string GetSqlTableName()
        {
            return "VALNEVO_AAM_KB";
        }
        public override string GetCategory()
        {
            return "Knowledge Base";
        }
        public override ImportSelection GetDataRecords()
        {
            // objects stays null when kbs is null because of the null-conditional chain.
            ImportSelection ret = new ImportSelection()
            {
                objects = kbs?.Select(m => new ImportObject()
                {
                    name = m.KeyName(),
                    modify_time_utc = m.record_header.modify_time_utc
                })?.ToList()
            };
            return ret;
        }
        private List<KBTable> GetEntityList(List<KBTable> dataList)
        {
            try
            {
                using (AAM_DataContext dbContext = AAM_COPIA.GetDbContext())
                {
                    List<KBTable> dbList;
                    if (dataList != null && dataList.Count > 0)
                    {
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Maps each upper-cased key to its database timestamp; a later row with
                        // the same upper-cased key overwrites an earlier one.
                        dbContext.kbs.ToList().Select(m => new { name = m.KeyName(), modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        //去除源文件中不存在于数据库的对象
                        dataList.RemoveAll(m => !dict.ContainsKey(m.KeyName().ToUpper()));
                        //去除modify_time_utc相同的文件
                        List<string> changeList = new List<string>();
                        foreach (KBTable kb in dataList)
                        {
                            // Unchanged records leave dict, so their database copy is excluded
                            // below and the in-memory copy is kept; changed records stay in dict,
                            // so the database copy replaces them.
                            if (dict[kb.KeyName().ToUpper()] != kb.record_header.modify_time_utc)
                            {
                                changeList.Add(kb.KeyName());
                                continue;
                            }
                            dict.Remove(kb.KeyName().ToUpper());
                        }
                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.KeyName()));
                        }

                        dbList = dbContext.kbs.ToList();
                        // Keeps the database rows that changed or are absent from dataList.
                        // Example: memory {A t1, B t2, C t3} and database {A t1, B t5, D t4}: C is
                        // dropped, A matches, B differs, so dict ends as {B, D} and the result is
                        // A t1 from memory plus B t5 and D t4 from the database.
                        dbList.RemoveAll(m => !(dict.Keys.Contains(m.KeyName().ToUpper())));
                    }
                    else
                    {
                        dbList = dbContext.kbs.ToList();
                    }
                    dbList = dbList.OrderBy(m => m.KeyName())?.ToList();
                    if (dataList != null && dataList.Count > 0)
                    {
                        dbList.AddRange(dataList);
                        // The case-insensitive sort interleaves the merged memory and database
                        // records by name, unlike the default-comparer OrderBy above.
                        dbList.Sort(delegate (KBTable m1, KBTable m2)
                        {
                            return String.Compare(m1.KeyName(), m2.KeyName(), true);
                        });
                    }
                    // An empty result becomes null, which SyncFromDatabase stores in kbs.
                    return dbList.Count > 0 ? dbList : null;
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
                // Rethrows after logging, so the caller sees the failure.
                throw;
            }
            return null;
        }

        private bool SetEntityList(List<KBTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool ret = false;
            int batchCount;
            try
            {
                //将“记录date版本信息”的RowVersion字段清空
                dataList?.ForEach(m => m.RowVersion = null);
                using (AAM_DataContext dbContext = AAM_COPIA.GetDbContext())
                {
                    // Loads every existing row up front to compare against the incoming list.
                    List<KBTable> entityList = dbContext.kbs.ToList();
                    if (dataList != null && dataList.Count > 0)
                    {
                        //指定要恢复的对象
                        if (names_to_restore != null)
                        {
                            // names_to_restore is matched case-sensitively; null restores all
                            // records.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.KeyName()));
                        }
                    }
                    else
                    {
                        // An empty or null incoming list counts as success and leaves the database
                        // untouched.
                        return true;
                    }
                    batchCount = 0;
                    Dictionary<string, string> dictResult = new Dictionary<string, string>();
                    foreach (var entity in entityList)
                    {
                        bool bDel = false;
                        // The match is case-insensitive; if several incoming records match, only
                        // the first one is used.
                        var kb = dataList.Where(m => String.Compare(m.KeyName(), entity.KeyName(), true) == 0).FirstOrDefault();
                        if (kb == null)
                        {
                            bDel = false;
                        }
                        else
                        {
                            if (kb.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                //要恢复的版本与系统版本不同
                                dictResult[kb.KeyName().ToUpper()] = string.Empty;
                                // The key recorded in dictResult makes the insert loop log this
                                // record as UPDATE instead of INSERT.
                                bDel = true;
                            }
                            else
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, kb.KeyName(), null);
                                // Dropping the equal record keeps it out of the insert loop, so an
                                // unchanged row is neither deleted nor re-added.
                                dataList.Remove(kb);
                            }
                        }
                        if (bDel)
                        {
                            if (!dictResult.ContainsKey(entity.KeyName().ToUpper()))
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.KeyName(), null);
                            }
                            // In simulation only logging happens, but ret still becomes true.
                            if (!bSimulate)
                            {
                                dbContext.kbs.Remove(entity);
                                batchCount++;
                                // Pending changes are saved every batchSize operations (default
                                // 100). Deletions and inserts share one counter, so a single batch
                                // can mix both.
                                if (batchCount >= batchSize)
                                {
                                    dbContext.SaveChanges();
                                    batchCount = 0;
                                }
                            }
                            ret = true;
                        }

                    }
                    foreach (var kb in dataList)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            // Except with OVERWRITE, each inserted record gets a fresh uuid
                            // instead of the one it carries.
                            kb.uuid = Guid.NewGuid();
                        }
                        kb.record_header.md5_checksum = kb.calculateCheckSum();
                        kb.RowVersion = null;
                        if (funcLogger != null)
                        {
                            try
                            {
                                string before;
                                // If the delete pass recorded this key, an existing row was
                                // replaced and the record is logged as UPDATE; otherwise it is
                                // logged as INSERT.
                                if (!dictResult.TryGetValue(kb.KeyName().ToUpper(), out before))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, kb.KeyName(), null);
                                }
                                else
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, kb.KeyName(), before);
                                }
                            }
                            catch
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, kb.KeyName(), null);
                            }
                        }
                        if (!bSimulate)
                        {
                            dbContext.kbs.Add(kb);
                            batchCount++;
                            if (batchCount >= batchSize)
                            {
                                dbContext.SaveChanges();
                                batchCount = 0;
                            }
                        }
                        ret = true;
                    }
                    // Saves the remainder that is smaller than a full batch.
                    if (batchCount > 0)
                    {
                        dbContext.SaveChanges();
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and swallowed. Batches already saved stay in the
                // database, and ret reflects the work done before the failure.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, exc.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
            return ret;
        }
        public override void SyncFromDatabase(bool bForced)
        {
            // A forced sync passes null, so GetEntityList returns the full database contents
            // instead of merging.
            if (IsChanged(this) || bForced)
            {
                kbs = GetEntityList(bForced ? null : kbs);
            }
        }
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // The success flag returned by SetEntityList is discarded.
                SetEntityList(kbs, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
