/*
 * Moves easy automator records between this JSON transfer object and the database table named by
 * GetSqlTableName. SyncFromDatabase fills the automators list through GetEntityList, which keeps
 * in-memory records whose modify time still matches the database and reloads the rest, optionally
 * limited to a folder. SyncToDatabase writes the list back through SetEntityList, which pairs each
 * stored row with the incoming record of the same case-insensitive name. It then skips, deletes,
 * replaces, renames or inserts according to the restore option and reports each decision to the
 * supplied logger. Both directions run only when IsChanged reports a change or the call is forced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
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
    public class OmegaEasyAutomatorXferDataJson : CoreXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Transfer payload: the records read from or written to the table. It may be null, and
        /// GetEntityList sets it to null when nothing matches.
        /// </summary>
        public List<OmegaEasyAutomatorTable> automators { get; set; }

        /// <summary>
        /// Also used by SetEntityList to build the raw DELETE that clears every row in overwrite
        /// mode.
        /// </summary>
        public override string GetSqlTableName() { return "VALNEVO_OMEGA_EASY_AUTOMATOR"; }

        /// <summary>
        /// Label passed to every funcLogger call, so restore log entries are grouped under this
        /// category.
        /// </summary>
        public override string GetCategory() { return "Easy Automator"; }

        public override ImportSelection GetDataRecords()
        {
            // Summarises each record by name and record_header audit fields. If automators is
            // null, objects stays null and is not an empty list.
            return new ImportSelection
            {
                objects = automators?.Select(m => new ImportObject
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                })?.ToList()
            };
        }

        private List<OmegaEasyAutomatorTable> GetEntityList(List<OmegaEasyAutomatorTable> dataList)
        {
            try
            {
                // The context is disposed at the end of the block, so every query and list is
                // materialised with ToList inside it.
                using (TorsaTorContext dbContext = PelvatraOmega_COPIA.GetDbContext())
                {
                    List<OmegaEasyAutomatorTable> entities;
                    // With a non-empty list the method merges rather than reloads. Records whose
                    // database modify time is unchanged are kept as they are, and only new or
                    // changed rows are fetched.
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Maps upper-cased name to database modify time, so all matching is
                        // case-insensitive. The three branches below differ only in the folder
                        // filter: none, rows with no folderPath, or an exact folderPath match.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        if (string.IsNullOrEmpty(folder))
                        {
                            dbContext.omegaeasyautomators.Select(m => new
                            {
                                name = m.name,
                                modify_time_utc = m.record_header.modify_time_utc
                            })
                            .ToList()
                            .ForEach(m => { dict[m.name.ToUpper()] = m.modify_time_utc; });
                        }
                        else if (folder.IsEmptyFolderPath())
                        {
                            dbContext.omegaeasyautomators.Where(m => string.IsNullOrEmpty(m.folderPath))
                                .Select(m => new
                                {
                                    name = m.name,
                                    modify_time_utc = m.record_header.modify_time_utc
                                })
                                .ToList()
                                .ForEach(m => { dict[m.name.ToUpper()] = m.modify_time_utc; });
                        }
                        else
                        {
                            dbContext.omegaeasyautomators.Where(m => m.folderPath == folder)
                                .Select(m => new
                                {
                                    name = m.name,
                                    modify_time_utc = m.record_header.modify_time_utc
                                })
                                .ToList()
                                .ForEach(m => { dict[m.name.ToUpper()] = m.modify_time_utc; });
                        }
                        // Drops in-memory records whose name no longer exists in the database,
                        // within the current folder filter.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();
                        foreach (OmegaEasyAutomatorTable entity in dataList)
                        {
                            // Equal times mean the held copy is current, so its key leaves dict
                            // and the row is not reloaded. Different times mark the held copy as
                            // stale.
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
                            // Stale copies are discarded here so that their fresh database rows,
                            // still keyed in dict, replace them below.
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }
                        // Loads every row still keyed in dict. These are the changed rows plus
                        // database rows that were not in the held list. Example: database A(t1),
                        // B(t2), C(t3); held A(t1), B(t9), D(t4). D is dropped, A is kept, and B
                        // and C are loaded, giving A, B, C after the sort below.
                        entities = dbContext.omegaeasyautomators.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else if (string.IsNullOrEmpty(folder))
                    {
                        entities = dbContext.omegaeasyautomators.OrderBy(m => m.name).ToList();
                    }
                    else if (folder.IsEmptyFolderPath())
                    {
                        entities = dbContext.omegaeasyautomators.Where(m => string.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        entities = dbContext.omegaeasyautomators.Where(m => m.folderPath == folder).OrderBy(m => m.name).ToList();
                    }
                    if (dataList != null && dataList.Count > 0)
                    {
                        entities.AddRange(dataList);
                        // Re-sorts case-insensitively because the kept records are appended after
                        // the database-ordered rows.
                        entities.Sort((m1, m2) => { return string.Compare(m1.name, m2.name, true); });
                    }
                    // An empty result becomes null, not an empty list.
                    return entities.Count > 0 ? entities : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
        }

        private bool SetEntityList(List<OmegaEasyAutomatorTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bDataUpdated = false;

            try
            {
                (dataList)?.ForEach(m =>
                {
                    // RowVersion is cleared on every incoming record before any database work, so
                    // no concurrency token from the payload reaches the context.
                    m.RowVersion = null;
                });
                using (TorsaTorContext dbContext = PelvatraOmega_COPIA.GetDbContext())
                {
                    // Loads every row with no folder filter, so comparison and deletion cover the
                    // whole table.
                    List<OmegaEasyAutomatorTable> entities = dbContext.omegaeasyautomators.ToList();
                    if (dataList == null || dataList.Count <= 0)
                    {
                        // An empty payload changes nothing unless the option is OVERWRITE. In that
                        // case the whole table is cleared, and in simulation only the log entry is
                        // written.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }
                        if (!bSimulate)
                        {
                            dbContext.Database.ExecuteSqlCommand($"DELETE FROM {GetSqlTableName()}");
                        }
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }
                    else
                    {
                        if (names_to_restore != null)
                        {
                            // Restricts the payload to the requested names. This match is
                            // case-sensitive.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        entities.ForEach(m => { dict[m.name.ToUpper()] = m.record_header.modify_time_utc; });
                        int n = 0;
                        // Keyed by upper-cased final name. The value is the original name for a
                        // renamed record, or an empty string for a record that replaces a stored
                        // row. The insert loop reads it to choose the log operation. The counter n
                        // is shared by deletes and inserts, so a batch can mix both.
                        Dictionary<string, string> dictRename = new Dictionary<string, string>();
                        foreach (OmegaEasyAutomatorTable entity in entities)
                        {
                            bool bDelete = false;
                            OmegaEasyAutomatorTable dataEntity = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (dataEntity == null)
                            {
                                // A stored row with no incoming counterpart is deleted only under
                                // OVERWRITE, and only if it is within names_to_restore when that
                                // list is given.
                                bDelete = (option == OmegaRestoreOption.OVERWRITE) && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else if (dataEntity.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    // Finds the first free suffix, unused both in the table and in
                                    // the payload. Example: with Job and Job_1 stored, an incoming
                                    // Job with a different time becomes Job_2, and dictRename maps
                                    // JOB_2 to Job. The stored Job is kept.
                                    int i = 1;
                                    while (true)
                                    {
                                        string name = $"{dataEntity.name}_{(i)}";
                                        if (!dict.ContainsKey(name.ToUpper()) && !dataList.Any(m => string.Compare(m.name, name, true) == 0))
                                        {
                                            dictRename[name.ToUpper()] = dataEntity.name;
                                            dataEntity.name = name;
                                            break;
                                        }
                                        i++;
                                    }
                                }
                                else
                                {
                                    // For other options, the stored row is deleted and the
                                    // incoming record is inserted in its place. The empty value
                                    // makes that insert log as UPDATE.
                                    dictRename[dataEntity.name.ToUpper()] = string.Empty;
                                    bDelete = true;
                                }
                            }
                            else
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, dataEntity.name);
                                // An identical modify time means nothing to do, so the record
                                // leaves the payload and is not inserted.
                                dataList.Remove(dataEntity);
                            }
                            if (bDelete)
                            {
                                // A replaced row is logged once, as UPDATE during the insert
                                // phase, and not also as DELETE.
                                if (!dictRename.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                }
                                if (!bSimulate)
                                {
                                    dbContext.omegaeasyautomators.Remove(entity);
                                    n++;
                                    // Saves every batchSize pending changes to keep each
                                    // SaveChanges call bounded.
                                    if (n >= batchSize)
                                    {
                                        dbContext.SaveChanges();
                                        n = 0;
                                    }
                                }
                                bDataUpdated = true;
                            }
                        }
                        foreach (OmegaEasyAutomatorTable entity in dataList)
                        {
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // Outside OVERWRITE each inserted record gets a fresh uuid.
                                // OVERWRITE keeps the payload's uuid.
                                entity.uuid = Guid.NewGuid();
                            }
                            // The checksum is recomputed before insert, after any rename has
                            // changed the name.
                            entity.record_header.md5_checksum = entity.calculateCheckSum();
                            entity.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // A missing key throws, and the catch below logs the record as
                                    // an INSERT. An empty value logs UPDATE, and otherwise RENAME
                                    // is logged with the new and original names.
                                    string name = dictRename[entity.name.ToUpper()];
                                    if (string.IsNullOrEmpty(name))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, entity.name);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, entity.name, name);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, entity.name);
                                }
                            }
                            if (!bSimulate)
                            {
                                dbContext.omegaeasyautomators.Add(entity);
                                n++;
                                if (n >= batchSize)
                                {
                                    dbContext.SaveChanges();
                                    n = 0;
                                }
                            }
                            bDataUpdated = true;
                        }
                        // Flushes the last partial batch. Without it, up to batchSize minus one
                        // pending changes would never be written.
                        if (n > 0)
                        {
                            dbContext.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are reported to funcLogger and log4net and not rethrown. The method
                // then returns whatever bDataUpdated held when the failure occurred.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            // In simulation this can still be true, because it reflects planned changes and not
            // writes.
            return bDataUpdated;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // A forced sync passes null, so GetEntityList reloads everything instead of
                // merging with the current list.
                automators = GetEntityList(bForced ? null : automators);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // Uses the default batch size of 100. The returned update flag is not used here.
                SetEntityList(automators, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
