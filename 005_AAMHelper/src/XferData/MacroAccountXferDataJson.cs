/*
 * Moves account macro records between the macros list and the database, in both directions.
 * SyncFromDatabase fills the list through GetEntityList, which either reloads every row or rereads
 * only the rows whose modify time differs from the list. SyncToDatabase hands the list to
 * SetEntityList. SetEntityList deletes, skips, renames or re-adds rows according to the restore
 * option, and it reports each decision through the transfer logger. Both directions match records
 * by name without regard to case and treat an equal modify_time_utc as unchanged. GetDataRecords
 * turns the list into name-and-audit summaries, while GetSqlTableName and GetCategory supply the
 * table for the bulk delete and the label for log entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using HtmlAgilityPack;
using System.Data.Entity;
using DrareVel;
using RalriTor;
using GarroLia;

using AAM_DAL;
using AAM_DATA.Models;
using AAM_DATA;

namespace AAMHelper.XferData
{
    /// <summary>
    /// Holds the account macros carried by one transfer and supplies the table name, category,
    /// record summary and sync overrides for them.
    /// </summary>
    public class MacroAccountXferDataJson : AAMXferDataJson
    {
        /// <summary>
        /// Logger named after the declaring type; GetEntityList and SetEntityList write fatal
        /// entries here with the exception and its stack trace.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The transfer payload, where null or empty means no macros; both helpers remove or rename
        /// its entries in place, and SyncFromDatabase replaces it.
        /// </summary>
        public List<MacroAccountTable> macros { get; set; }

        //***************************************************************************************************************************
        public override string GetSqlTableName()
        {
            // Also spliced into the raw DELETE that runs when an OVERWRITE restore has no records.
            return "VALNEVO_AAM_MACRO_ACCOUNT";
        }

        //***************************************************************************************************************************
        public override string GetCategory()
        {
            // Label passed as the category of every transfer log entry.
            return "Account Macro";
        }

        //***************************************************************************************************************************
        public override ImportSelection GetDataRecords()
        {
            // One summary per macro with its name and modification audit fields; when macros is
            // null, objects is null rather than an empty list.
            return new ImportSelection
            {
                objects = macros?.Select(m => new ImportObject
                {
                    name = m.name, 
                    modify_time_utc = m.record_header.modify_time_utc, 
                    modify_user = m.record_header.modify_user, 
                    modify_domain = m.record_header.modify_domain, 
                    modify_machine = m.record_header.modify_machine,
                }).ToList(),
            };
        }

        //***********************************************************
        private List<MacroAccountTable> GetEntityList(List<MacroAccountTable> dataList)
        {
            try
            {
                using (AAM_DATA.AAM_DataContext dbContext = AAM_COPIA.GetDbContext())
                {
                    List<MacroAccountTable> results;

                    // With a current list, only rows that differ from it are read back; otherwise
                    // every row is loaded.
                    if (dataList != null && dataList.Count > 0)
                    {
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                            
                        // Maps each stored name, uppercased, to its modify time so later lookups
                        // ignore case; if two names differ only in case, the later one wins.
                        dbContext.macroaccounts.Select(m => new
                        {
                            m.name,
                            m.record_header.modify_time_utc,
                        }).ToList().ForEach(m => { dict[m.name.ToUpper()] = m.modify_time_utc; });
                            
                        // 刪除檔案庫中，所有不存在的名字
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        // 最後修改時間一樣的刪除
                        List<string> changeList = new List<string>();
                        // After names the database lacks are dropped, an entry whose modify time
                        // equals the stored one is kept from memory and its key is removed from
                        // dict, while a differing one is queued for replacement. Example: stored
                        // A(t1), B(t2), C(t3) and memory A(t1), B(t9), D leave memory A and dict
                        // keys B, C.
                        foreach (MacroAccountTable table in dataList)
                        {
                            if (dict[table.name.ToUpper()] == table.record_header.modify_time_utc)
                            {
                                dict.Remove(table.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(table.name);
                            }
                        }
                        // 刪除修改時間不一樣
                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }
                            
                        // Loads the rows still keyed in dict, meaning database-only and changed
                        // ones; the example reads B and C, and the merge below yields A, B, C.
                        results = dbContext.macroaccounts
                            .Where(m => dict.Keys.Contains(m.name.ToUpper()))
                            .OrderBy(m => m.name)
                            .ToList();
                    }
                    else
                    {
                        results = dbContext.macroaccounts.OrderBy(m => m.name).ToList();
                    }

                    // Clears each item's parent so items don't point back at their macro, and
                    // stores an empty item collection as null.
                    results.ForEach(x =>
                    {
                        if (x.macroaccountitems != null && x.macroaccountitems.Count> 0)
                        {
                            List<MacroAccountItemTable> items = x.macroaccountitems.ToList();
                            items.ForEach(m => { m.parent = null; });
                            x.macroaccountitems = items;
                        }
                        else
                        {
                            x.macroaccountitems = null;
                        }
                    });

                    // Merges the unchanged in-memory entries back and re-sorts ignoring case,
                    // since the OrderBy above covered only database rows.
                    if (dataList != null && dataList.Count > 0)
                    {
                        results.AddRange(dataList);
                        results.Sort((m1, m2) => { return string.Compare(m1.name, m2.name, true); });
                    }

                    // No records is reported as null, not as an empty list.
                    return results.Count > 0 ? results : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // Rethrows after logging, so SyncFromDatabase does not assign a new list.
                throw;
            }

            return null;
        }

        //***********************************************************
        private bool SetEntityList(List<MacroAccountTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            // Set true once any row is removed or any record is queued for adding; an empty list
            // under OVERWRITE leaves it false even after the bulk delete, and caught exceptions
            // return the value reached so far.
            bool bResults = false;

            try
            {
                // 把所有記錄的 RowVersion 欄位內容清除
                dataList?.ForEach(m => { m.RowVersion = null; });

                using (AAM_DATA.AAM_DataContext dbContext = AAM_COPIA.GetDbContext())
                {
                    // All current rows are read once up front for comparison with the incoming
                    // list.
                    List<MacroAccountTable> results = dbContext.macroaccounts.ToList();

                    // With nothing to restore, only OVERWRITE acts: it empties the table by raw
                    // SQL (skipped when simulating) and logs one DELETE for all records.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }

                        if (!bSimulate)
                        {
                            dbContext.Database.ExecuteSqlCommand($"DELETE FROM {GetSqlTableName()}");
                        }

                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
                    }
                    else
                    {
                        // 若有指定要回復的 Records，則先刪除其它的
                        if (names_to_restore != null)
                        {
                            // The names_to_restore filter compares names with case.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }

                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();

                        // Uppercased names of stored rows, used to keep rename suffixes from
                        // colliding with existing names.
                        results.ForEach(m => { dict[m.name.ToUpper()] = m.record_header.modify_time_utc; });

                        int iCommitCount = 0;
                        // Maps an uppercased incoming name to its old name for a renamed record,
                        // or to empty for one replacing a deleted row; names absent here are
                        // logged as inserts later.
                        Dictionary<string, string> dictRenamed = new Dictionary<string, string>();

                        foreach (MacroAccountTable entity in results)
                        {
                            bool bRemoveThisRecord = false;
                            // Each stored row is matched to an incoming record by name ignoring
                            // case; with no match the row is removed only under OVERWRITE, and
                            // only if no restore list is given or the list names it.
                            MacroAccountTable table = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();

                            if (table == null)
                            {
                                bRemoveThisRecord = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            }
                            else if (table.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                // 若同名，但最後修改時間不一樣
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    // Under RENAME both versions are kept, and the incoming one
                                    // takes the first free name_N used by no stored or incoming
                                    // record. Example: stored Foo and Foo_1 with a different Foo
                                    // incoming gives Foo_2, logged later as a rename from Foo.
                                    int index = 1;
                                    while (true)
                                    {
                                        string newName = $"{table.name}_{index}";
                                        if (!dict.ContainsKey(newName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, newName, true) == 0))
                                        {
                                            dictRenamed[newName.ToUpper()] = table.name;
                                            table.name = newName;
                                            break;
                                        }
                                        index++;
                                    }
                                }
                                else
                                {
                                    // Other options replace the stored row; the empty marker makes
                                    // the add log an UPDATE and suppresses the DELETE entry.
                                    dictRenamed[table.name.ToUpper()] = string.Empty;
                                    bRemoveThisRecord = true;
                                }
                            }
                            else
                            {
                                // Equal modify times are treated as unchanged, so the record is
                                // logged as skipped and never re-added.
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, table.name, null);
                                dataList.Remove(table);
                            }

                            if (bRemoveThisRecord)
                            {
                                if (!dictRenamed.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                }

                                if (!bSimulate)
                                {
                                    dbContext.macroaccounts.Remove(entity);
                                    // Deletions are saved every batchSize removals.
                                    if (++iCommitCount >= batchSize)
                                    {
                                        dbContext.SaveChanges();
                                        iCommitCount = 0;
                                    }
                                }
                                bResults = true;
                            }
                        }

                        // Remaining deletions are saved before any add, so under OVERWRITE a
                        // replacement keeping the removed row's uuid is added after the old row is
                        // gone.
                        if (!bSimulate && iCommitCount > 0)
                        {
                            dbContext.SaveChanges();
                            iCommitCount = 0;
                        }

                        foreach (MacroAccountTable data in dataList)
                        {
                            // Outside OVERWRITE, each added macro and its items get new uuids,
                            // with the items pointed at the new parent uuid, so they don't reuse
                            // identifiers carried in the data.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = Guid.NewGuid();
                                data.macroaccountitems?.ToList().ForEach(m => {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                            }
                            // The checksum is recomputed from the record as it stands after any
                            // rename or new uuids.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            // 把所有記錄的 RowVersion 欄位內容清除
                            data.RowVersion = null;

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // A missing key throws and lands in the catch below, which
                                    // logs the record as an INSERT.
                                    string content = dictRenamed[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(content))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, content);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                                }
                            }

                            // In simulation nothing is added or saved, so iCommitCount stays zero
                            // and the final save below doesn't run.
                            if (!bSimulate)
                            {
                                dbContext.macroaccounts.Add(data);
                                if (++iCommitCount >= batchSize)
                                {
                                    dbContext.SaveChanges();
                                    iCommitCount = 0;
                                }
                            }

                            bResults = true;
                        }

                        // 最後如果是中途掉出來，要把剩餘的 commit
                        if (iCommitCount > 0)
                        {
                            dbContext.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to the transfer logger and to log4net, and are not rethrown.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bResults;
        }

        //***************************************************************************************************************************
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // A forced sync reloads every row; otherwise only rows differing from the current
                // list are reread.
                macros = GetEntityList(bForced ? null : macros);
            }
        }

        //***************************************************************************************************************************
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // The success flag is discarded, and batchSize keeps its default of 100.
                SetEntityList(macros, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
