/*
 * Moves forecaster configuration rows between a JSON-serialized list and the configs table of the
 * AOF data context. Reading merges the in-memory list with the database: cached rows whose modify
 * time still matches are kept, and the rest are reloaded. Writing replaces each database row whose
 * modify time differs from the list copy by deleting it and adding the list copy, and it skips
 * identical rows. Each direction opens its own context from AOF_COPIA, and keys are matched
 * case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using DrareVel;
using log4net;
using RalriTor;
using AOF_DATA;
using AOF_DATA.Models;
using AOF_DAL;
using System.Data.Entity;

namespace AOFHelper.XferData
{
    public class AOFMobarXferDataJson : AOFXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Serialized payload, where null means nothing is loaded; both sync paths filter and
        /// remove entries from this list in place before using it.
        /// </summary>
        public List<ConfigTable> mobars { get; set; }

        public override String GetSqlTableName()
        {
            return "PELVATRA_FORECASTER_CONFIGURATION";
        }

        public override String GetCategory()
        {
            return "Argent Forecaster Configuration";
        }

        /// <summary>
        /// Lists each row by key and modify time; if mobars is null, the result's objects list is
        /// null rather than empty.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            return new ImportSelection()
            {
                objects = mobars?.Select(m => new ImportObject()
                    {
                        name = m.key_name,
                        modify_time_utc = m.record_header.modify_time_utc
                    }).ToList(),
            };
        }

        /// <summary>
        /// Returns the merged list sorted case-insensitively, or null when no row remains. Example:
        /// database A(t1), B(t2), C(t3) and list A(t1), B(t0), D give D dropped as gone from the
        /// database, A kept from the list, B and C read fresh, so the result is A, B, C.
        /// </summary>
        private List<ConfigTable> GetEntityList(List<ConfigTable> dataList)
        {
            try
            {
                using (AOF_DataContext ctx = AOF_COPIA.GetDbContext())
                {
                    List<ConfigTable> entityList;
                    // A null or empty list means a full reload from the database.
                    if (dataList != null && dataList.Count > 0)
                    {
                        Dictionary<String, DateTime> dict = new Dictionary<string, DateTime>();
                        // Maps each upper-cased database key to its modify time; after the loop it
                        // holds only the keys whose rows must be read from the database.
                        ctx.configs.Select(m => new
                        {
                            name = m.key_name,
                            modify_time_utc = m.record_header.modify_time_utc,
                        }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        // List entries whose key no longer exists in the database are dropped,
                        // which also keeps the dictionary indexer below from throwing.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.key_name.ToUpper()));
                        List<String> changeList = new List<string>();
                        foreach (ConfigTable entity in dataList)
                        {
                            // When the times match, the cached copy stays and the key leaves the
                            // dictionary so it is not fetched again; otherwise the stale copy is
                            // removed after the loop, because the list cannot change while it is
                            // being enumerated.
                            if (dict[entity.key_name.ToUpper()] == entity.record_header.modify_time_utc)
                            {
                                dict.Remove(entity.key_name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(entity.key_name);
                            }
                        }
                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.key_name));
                        }
                        // Fetches the changed rows plus any database rows that are absent from the
                        // list.
                        entityList = ctx.configs.Where(m => dict.Keys.Contains(m.key_name.ToUpper())).OrderBy(m => m.key_name).ToList();
                    }
                    else
                    {
                        entityList = ctx.configs.OrderBy(m => m.key_name).ToList();
                    }
                    if (dataList != null && dataList.Count > 0)
                    {
                        entityList.AddRange(dataList);
                        // The re-sort is needed because the cached rows are appended after the
                        // database-ordered rows.
                        entityList.Sort((m1, m2) => String.Compare(m1.key_name, m2.key_name, true));
                    }
                    return entityList.Count > 0 ? entityList : null;
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the caller still sees the failure.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Returns true when at least one row was deleted or added, or would be in simulation, and
        /// also for a null or empty list. Exceptions are swallowed after logging, so rows saved in
        /// earlier batches stay committed. batchSize bounds how many pending changes build up
        /// before SaveChanges.
        /// </summary>
        private bool SetEntityList(List<ConfigTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore, int batchSize = 100)
        {
            bool bUpdated = false;
            try
            {
                // Cleared so the list copies carry no row version from their source when they are
                // added below.
                dataList?.ForEach(m => m.RowVersion = null);
                using (AOF_DataContext ctx = AOF_COPIA.GetDbContext())
                {
                    List<ConfigTable> currentEntities = ctx.configs.ToList();
                    if (dataList != null && dataList.Count > 0)
                    {
                        if (names_to_restore != null)
                        {
                            // When names_to_restore is given, it limits the restore to those keys;
                            // this match is case-sensitive, unlike the key matching below.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.key_name));
                        }
                        Dictionary<String, DateTime> dict = new Dictionary<string, DateTime>();
                        currentEntities.ForEach(m => dict[m.key_name.ToUpper()] = m.record_header.modify_time_utc);
                    }
                    else
                    {
                        // Nothing to restore, so it returns true without touching the database.
                        return true;
                    }

                    int batchCount = 0;
                    Dictionary<String, String> dictToLog = new Dictionary<string, string>();
                    foreach (ConfigTable entity in currentEntities)
                    {
                        bool bStatus = false;
                        // Linear search for each database row, so the loop costs database rows
                        // times list rows.
                        ConfigTable dataEntity = dataList.Where(m => String.Compare(m.key_name, entity.key_name, true) == 0).FirstOrDefault();
                        if (dataEntity == null)
                        {
                            bStatus = false;
                        }
                        else if (dataEntity.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                        {
                            // An empty entry marks the key as replaced, so the later re-add is
                            // logged as UPDATE instead of INSERT.
                            dictToLog[dataEntity.key_name.ToUpper()] = String.Empty;
                            bStatus = true;
                        }
                        else
                        {
                            if (funcLogger != null)
                            {
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, dataEntity.key_name);
                            }
                            // Identical row: removed from the list so it is not added again below.
                            dataList.Remove(dataEntity);
                        }
                        if (bStatus)
                        {
                            if (!dictToLog.ContainsKey(entity.key_name.ToUpper()) && funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.key_name);
                            if (!bSimulate)
                            {
                                // The database row is deleted and the list copy is re-added below,
                                // so a differing row is replaced rather than edited.
                                ctx.configs.Remove(entity);
                                batchCount++;
                                if (batchCount >= batchSize)
                                {
                                    ctx.SaveChanges();
                                    batchCount = 0;
                                }
                            }
                            bUpdated = true;
                        }
                    }
                    // Pending deletions are saved before the add loop, so the adds start a fresh
                    // batch count.
                    if (!bSimulate && batchCount > 0)
                    {
                        ctx.SaveChanges();
                        batchCount = 0;
                    }
                    foreach (ConfigTable entity in dataList)
                    {
                        // Except under OVERWRITE, each added row gets a new uuid, and its checksum
                        // is recomputed from its current contents.
                        if (option != OmegaRestoreOption.OVERWRITE) entity.uuid = Guid.NewGuid();
                        entity.record_header.md5_checksum = entity.calculateCheckSum();
                        entity.RowVersion = null;
                        if (funcLogger != null)
                        {
                            try
                            {
                                // A key absent from dictToLog makes the indexer throw
                                // KeyNotFoundException, and the catch logs that row as an INSERT
                                // because it is new to the database.
                                String oldValue = dictToLog[entity.key_name.ToUpper()];
                                if (String.IsNullOrEmpty(oldValue))
                                {
                                    if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, entity.key_name);
                                }
                                else
                                {
                                    if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, entity.key_name, oldValue);
                                }
                            }
                            catch
                            {
                                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, entity.key_name);
                            }
                        }
                        if (!bSimulate)
                        {
                            ctx.configs.Add(entity);
                            batchCount++;
                            if (batchCount >= batchSize)
                            {
                                ctx.SaveChanges();
                                batchCount = 0;
                            }
                        }
                        bUpdated = true;
                    }
                    // Final flush; in simulation batchCount is never incremented, so nothing is
                    // saved.
                    if (batchCount > 0)
                    {
                        ctx.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go to the task log as well as log4net, then are swallowed.
                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bUpdated;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            // The non-short-circuit | means IsChanged(this) is evaluated even when forced.
            if (IsChanged(this) | bForced)
            {
                // A forced sync passes null, so the whole table is reloaded and the cached list is
                // discarded.
                mobars = GetEntityList(bForced ? null : mobars);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore)
        {
            if (IsChanged(this) | bForced)
            {
                // The result of SetEntityList is discarded.
                SetEntityList(mobars, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
