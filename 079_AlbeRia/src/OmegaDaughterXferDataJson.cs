/*
 * Moves omega daughter records between the in-memory daughters list and the database for import
 * and restore. GetDataRecords lists each held record's name and modify time, SyncFromDatabase
 * refreshes the list through GetEntityList, and SyncToDatabase writes it back through
 * SetEntityList. Both directions match records by upper-cased name and treat a differing
 * modify_time_utc as a change. Each database method opens its own context and disposes it before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.Entity;
using System.Linq.Expressions;
using log4net;
using RalriTor;
using RalriTor.Helper;
using DrareVel;
using TorsaTor;
using TorsaTor.Models;
using ObnoLia;

namespace AlbeRia
{
    public class OmegaDaughterXferDataJson : CoreXferDataJson
    {
        /// <summary>
        /// Shared state: filled by SyncFromDatabase and read by SyncToDatabase and GetDataRecords.
        /// </summary>
        public List<OmegaDaughterTable> daughters { get; set; }
        override public string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_DAUGHTER";
        }

        override public string GetCategory()
        {
            return "Secondary Generator";
        }

        override public ImportSelection GetDataRecords()
        {
            // When daughters is null, objects is null rather than an empty list.
            ImportSelection results = new ImportSelection
            {
                objects = daughters?.Select(m =>
                    new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc
                    }).ToList()
            };
            return results;
        }

        /// <summary>
        /// Merges the held list with the database: held records whose modify time matches the
        /// database are kept as they are, and all other database rows are loaded fresh. The
        /// caller's list is changed in place.
        /// </summary>
        virtual public List<OmegaDaughterTable> GetEntityList(List<OmegaDaughterTable> dataList)
        {
            try
            {
                using (TorsaTorContext dbContext = PelvatraOmega_COPIA.GetDbContext())
                {
                    List<OmegaDaughterTable> results;
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Keys are upper-cased names; if two rows differ only in case, the later
                        // row's time wins.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        dbContext.omegadaughters
                            .Select(m => new
                            {
                                name = m.name,
                                modify_time_utc = m.record_header.modify_time_utc
                            })
                            .ToList()
                            .ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        // Held records whose name no longer exists in the database are dropped.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();
                        foreach (OmegaDaughterTable daughter in dataList)
                        {
                            // An unchanged record is removed from dict so that its database copy
                            // is not reloaded and the held copy is kept instead.
                            if (dict[daughter.name.ToUpper()] == daughter.record_header.modify_time_utc)
                            {
                                dict.Remove(daughter.name.ToUpper());
                            }
                            else changeList.Add(daughter.name);
                        }
                        if (changeList.Count > 0)
                        {
                            // Changed records are removed by exact name so that the database
                            // version replaces them.
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }
                        // Example: the database has A(t1), B(t2), C(t3) and the held list has
                        // A(t1), B(t9), D. D is dropped, A is kept and B is marked changed, so
                        // this query loads B and C, and A is added back below. The result is A, B,
                        // C.
                        results = dbContext.omegadaughters.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        results = dbContext.omegadaughters.OrderBy(m => m.name).ToList();
                    }
                    if (dataList != null && dataList.Count > 0)
                    {
                        results.AddRange(dataList);
                        // The sort ignores case, so the loaded and kept records end up interleaved
                        // by name.
                        results.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }
                    // An empty result is returned as null, not as an empty list.
                    return results.Count > 0 ? results : null;
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                // Rethrows after logging, whereas SetEntityList logs the error and returns.
                throw;
            }
        }
        /// <summary>
        /// Restores records by deleting each database row whose held copy has a different modify
        /// time and then adding that copy and every new record. Matching unchanged records are
        /// skipped.
        /// </summary>
        virtual public bool SetEntityList(List<OmegaDaughterTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool result = false;
            try
            {
                if (dataList != null)
                {
                    // RowVersion is cleared so that the added records do not carry the source's
                    // concurrency token.
                    dataList.ForEach(m => m.RowVersion = null);
                }
                using (TorsaTorContext dbContext = PelvatraOmega_COPIA.GetDbContext())
                {
                    List<OmegaDaughterTable> entities = dbContext.omegadaughters.ToList();

                    if (dataList == null || dataList.Count <= 0)
                    {
                        // An empty or null input counts as success without any writes.
                        return true;
                    }

                    if (names_to_restore != null)
                    {
                        // This filter is exact and case-sensitive, unlike the name matching below.
                        dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                    }
                    Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                    entities.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                    int count = 0;
                    //delete from database
                    Dictionary<string, string> dict2 = new Dictionary<string, string>();
                    foreach (OmegaDaughterTable entity in entities)
                    {
                        bool bRemoved = false;
                        // Matches the database row to a held record by name, ignoring case.
                        OmegaDaughterTable dt = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                        if (dt == null)
                        {
                            continue;
                        }
                        else if (dt.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                        {
                            // dict2 holds the names of replaced rows; the update loop uses it to
                            // tell an update from an insert.
                            dict2[dt.name.ToUpper()] = string.Empty;
                            bRemoved = true;
                        }
                        else
                        {
                            // An unchanged record leaves dataList so it is not added again.
                            dataList.Remove(dt);
                        }
                        if (!bRemoved)
                        {
                            continue;
                        }
                        if (!dict2.ContainsKey(entity.name.ToUpper()))
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                        }
                        // In simulate mode nothing is written, but logging still happens and
                        // result is still set to true.
                        if (!bSimulate)
                        {
                            dbContext.omegadaughters.Remove(entity);
                            count++;
                            // count is shared by the delete and add loops, so one batch can mix
                            // deletes and adds. A batch that has been saved stays committed even
                            // if a later step fails.
                            if (count >= batchSize)
                            {
                                dbContext.SaveChanges();
                                count = 0;
                            }
                        }
                        result = true;
                    }

                    //update to database
                    foreach (OmegaDaughterTable daughter in dataList)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            // Unless the option is OVERWRITE, each added record gets a fresh uuid
                            // instead of the imported one.
                            daughter.uuid = Guid.NewGuid();
                        }
                        // The checksum is recomputed before the record is stored.
                        daughter.record_header.md5_checksum = daughter.calculateCheckSum();
                        daughter.RowVersion = null;
                        if (funcLogger != null)
                        {
                            try
                            {
                                // Looking up a name that was not replaced throws
                                // KeyNotFoundException; the catch turns that into an INSERT log
                                // entry.
                                string old_name = dict2[daughter.name.ToUpper()];
                                if (string.IsNullOrEmpty(old_name))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, daughter.name);
                                }
                                else
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, daughter.name, old_name);
                                }
                            }
                            catch
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, daughter.name);
                            }

                        }
                        if (!bSimulate)
                        {
                            dbContext.omegadaughters.Add(daughter);
                            count++;
                            if (count >= batchSize)
                            {
                                dbContext.SaveChanges();
                                count = 0;
                            }
                        }
                        result = true;
                    }
                    // Saves the last partial batch.
                    if (count > 0)
                    {
                        dbContext.SaveChanges();
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so result can still be true if some work
                // finished before the failure.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, e.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            return result;
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        override public void SyncFromDatabase(bool bForced)
        {
            // A forced sync passes null, so GetEntityList reloads every row instead of merging.
            if (this.IsChanged(this) || bForced)
            {
                this.daughters = this.GetEntityList(bForced ? null : this.daughters);
            }
        }
        override public void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (this.IsChanged(this) || bForced)
            {
                // Uses the default batch size of 100 and ignores the success flag that
                // SetEntityList returns.
                this.SetEntityList(this.daughters, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
