/*
 * Keeps the SIEM configuration rows as a list and syncs it with the configs table row by row,
 * matching rows on key_name without regard to case and comparing modify_time_utc. SyncFromDatabase
 * keeps loaded rows whose timestamps still match the database and reloads only the rest.
 * SyncToDatabase deletes database rows whose timestamp differs from the incoming row, then inserts
 * the incoming rows, saving in batches and reporting each step through funcLogger.
 * names_to_restore limits which rows are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;
using System.Data.Entity;
using RalriTor;
using NorveNex;
using NorveNex.Models;
using MivoVio;
using RalriTor.Helper;
using DrareVel;

namespace AlbeRia
{
    public class OmegaSIEMMobarXferDataJson : OmegaXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public List<ConfigTable> mobars { get; set; } = null;

        /// <summary>
        /// Besides returning the type, this sets the inherited schema field: empty for SQL Server
        /// Compact and SQLite, "dbo" for every other type.
        /// </summary>
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraSIEM_COPIA.GetConnectionString();
            SQLType type = PelvatraSIEM_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            if (type == SQLType.SQLServerCompact || (type == SQLType.SQLite))
            {
                schema = string.Empty;
            }
            else
            {
                schema = "dbo";
            }
            return type;
        }
        public override string GetSqlTableName()
        {
            return "VALNEVO_SIEM_CONFIGURATION";
        }

        public override string GetCategory()
        {
            return "Pelvatra SIEM-Complete Configuration";
        }

        /// <summary>
        /// The selection object is always returned, but its objects list is null while mobars is
        /// null.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            ImportSelection answers = new ImportSelection();
            answers.objects = mobars?.Select(m => new ImportObject
            {
                name = m.key_name,
                modify_time_utc = m.record_header.modify_time_utc
            }).ToList();
            return answers;
        }

        /// <summary>
        /// Merges cached rows with the database. Example: the database has A(t1), B(t2), C(t3) and
        /// dataList has A(t1), B(t9), D(t4). D is dropped, A matches and leaves dict, and B differs
        /// and is dropped from dataList. The database is then queried for B and C, and the cached A
        /// is added, giving A, B, C.
        /// </summary>
        private List<ConfigTable> GetEntityList(List<ConfigTable> dataList)
        {
            try
            {
                List<ConfigTable> entities = null;

                using (NorveNexContext db = PelvatraSIEM_COPIA.GetDbContext())
                {
                    if ((dataList != null) && (dataList.Count > 0))
                    {
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        db.configs.Select(m => new { name = m.key_name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m =>
                        {
                            // Upper-cased keys make the match case-insensitive; keys that differ
                            // only in case collapse to one entry, and the last one wins.
                            dict[m.name.ToUpper()] = m.modify_time_utc;
                        });

                        // Drops cached rows whose key no longer exists in the database.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.key_name.ToUpper()));

                        List<string> changeList = new List<string>();
                        foreach (var data in dataList)
                        {
                            if (dict[data.key_name.ToUpper()] == data.record_header.modify_time_utc)
                            {
                                dict.Remove(data.key_name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(data.key_name);
                            }
                        }

                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.key_name));
                        }

                        // dict now holds only the keys that must be reread: rows new in the
                        // database plus rows whose timestamp changed.
                        entities = db.configs.Where(m => dict.Keys.Contains(m.key_name.ToUpper())).OrderBy(m => m.key_name).ToList();
                    }
                    else
                    {
                        entities = db.configs.OrderBy(m => m.key_name).ToList();
                    }

                    // dataList now holds only the unchanged cached rows; they are merged in and
                    // the result is re-sorted without regard to case.
                    if ((dataList != null) && (dataList.Count > 0))
                    {
                        entities.AddRange(dataList);
                        entities.Sort((m1, m2) => { return string.Compare(m1.key_name, m2.key_name, true); });
                    }

                    return (entities?.Count > 0) ? entities : null;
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
        /// Returns true when any row was removed or queued for insert, or would be in simulate
        /// mode. Because no transaction is opened, batches saved before an exception stay saved.
        /// </summary>
        private bool SetEntityList(List<ConfigTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool answers = false;

            try
            {
                // RowVersion is cleared on every incoming row, even when the method then returns
                // early.
                for (int i = 0; i < (dataList?.Count ?? 0); i++)
                {
                    ConfigTable entity = dataList[i];
                    entity.RowVersion = null;
                }

                using (NorveNexContext db = PelvatraSIEM_COPIA.GetDbContext())
                {
                    var currentList = db.configs.ToList();

                    // With nothing to write, the method touches nothing and reports true.
                    if ((dataList == null) || (dataList.Count <= 0)) return true;

                    if (names_to_restore != null)
                    {
                        // This filter matches key_name exactly, with case, unlike the
                        // case-insensitive matching below.
                        dataList.RemoveAll(m => { return !names_to_restore.Contains(m.key_name); });
                    }
                    Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                    currentList.ForEach(m => { dict[m.key_name.ToUpper()] = m.record_header.modify_time_utc; });

                    int batchCount = 0;
                    Dictionary<string, string> deleteList = new Dictionary<string, string>();
                    foreach (var entity in currentList)
                    {
                        bool bSave = false;
                        // Case-insensitive lookup of the incoming row for this database row.
                        var data = dataList.Where(m => string.Compare(m.key_name, entity.key_name, true) == 0).FirstOrDefault();
                        if (data == null)
                        {
                            bSave = false;
                        }
                        else
                        {
                            // If the timestamp differs, the database row is removed and the
                            // incoming row replaces it, with its key recorded in deleteList. If it
                            // is equal, the incoming row leaves dataList, so it is not added
                            // again.
                            if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                deleteList[data.key_name.ToUpper()] = string.Empty;
                                bSave = true;
                            }
                            else
                            {
                                dataList.Remove(data);
                            }
                        }

                        if (bSave)
                        {
                            if (!deleteList.ContainsKey(entity.key_name.ToUpper()))
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.key_name);
                            }
                            if (!bSimulate)
                            {
                                db.configs.Remove(entity);
                                batchCount++;
                                // Removals are saved every batchSize (default 100) changes; the
                                // remainder is saved with the inserts at the end.
                                if (batchCount >= batchSize)
                                {
                                    db.SaveChanges();
                                    batchCount = 0;
                                }
                            }
                            answers = true;
                        }
                    }
                    // What remains is incoming rows that are new to the database plus those
                    // replacing rows removed above.
                    foreach (var entity in dataList)
                    {
                        // OVERWRITE keeps the incoming uuid; any other option assigns a new one.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            entity.uuid = Guid.NewGuid();
                        }
                        entity.record_header.md5_checksum = entity.calculateCheckSum();
                        entity.RowVersion = null;
                        if (funcLogger != null)
                        {
                            try
                            {
                                // A key replaced above maps to an empty string, which logs UPDATE.
                                // A key absent from deleteList makes the indexer throw
                                // KeyNotFoundException, which the catch turns into an INSERT
                                // entry.
                                string modificationTime = deleteList[entity.key_name.ToUpper()];
                                if (string.IsNullOrEmpty(modificationTime))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, entity.key_name);
                                }
                                else
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, entity.key_name, modificationTime);
                                }
                            }
                            catch
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, entity.key_name);
                            }
                        }
                        if (!bSimulate)
                        {
                            db.configs.Add(entity);
                            batchCount++;
                            if (batchCount >= batchSize)
                            {
                                db.SaveChanges();
                                batchCount = 0;
                            }
                        }
                        answers = true;
                    }
                    // Saves the leftover partial batch. For example, with 150 changes and
                    // batchSize 100, 100 are saved in the loops and the last 50 are saved here.
                    if (batchCount > 0)
                    {
                        db.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is reported to funcLogger and the log, and the method returns whatever
                // answers held before the failure.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return answers;
        }

        /// <summary>
        /// Passing null when forced makes GetEntityList reload every row instead of merging with
        /// the cached list.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                mobars = GetEntityList(bForced ? null : mobars);
            }
        }
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                SetEntityList(mobars, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
