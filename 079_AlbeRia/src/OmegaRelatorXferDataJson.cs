/*
 * Moves relator records, with their child rule, group, alert, schedule, escalation, notification
 * and schedule-exclude rows, between the database and the in-memory relators list.
 * SyncFromDatabase fills or refreshes that list through GetEntityList, which reuses unchanged
 * cached entries and reloads only rows whose modify_time_utc differs or that are new.
 * SyncToDatabase writes the list back through SetEntityList, matching by case-insensitive name and
 * comparing timestamps to decide whether each row is skipped, deleted, replaced, renamed or
 * inserted. Both directions mutate the relators list in place and report each decision through the
 * optional logger callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

using log4net;
using System.Reflection;

using RalriTor.Helper;
using RalriTor;

using GarroLia;

using DrareVel;

using TorsaTor;
using TorsaTor.Models;
using ObnoLia;

namespace AlbeRia
{
    /// <summary>
    /// Serializable container for the relator category; the relators list is the state shared
    /// between the load and restore paths.
    /// </summary>
    public class OmegaRelatorXferDataJson : CoreXferDataJson
    {
        /*
         * Relator
         * */
        #region Relator
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until a sync has run; GetEntityList returns null rather than an empty list when
        /// nothing matches.
        /// </summary>
        public List<OmegaRelatorTable> relators { get; set; }

        /// <summary>
        /// Also used by SetEntityList in a raw DELETE statement when a full overwrite receives no
        /// records.
        /// </summary>
        public override string GetSqlTableName()
        { return "VALNEVO_OMEGA_RELATOR"; }

        public override string GetCategory()
        { return "Relator"; }

        /// <summary>
        /// Builds a lightweight listing with only the name and record-header audit fields of each
        /// relator.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            ImportSelection data = new ImportSelection();
            // When relators is null, objects is left null rather than an empty list.
            data.objects = relators?.Select(m => new ImportObject
            {
                name = m.name,
                modify_time_utc = m.record_header.modify_time_utc,
                modify_user = m.record_header.modify_user,
                modify_domain = m.record_header.modify_domain,
                modify_machine = m.record_header.modify_machine
            }).ToList();

            return data;
        }

        /// <summary>
        /// With a non-empty dataList this does an incremental refresh and returns cached entries
        /// plus reloaded ones; with a null or empty list it does a full load. The passed list is
        /// modified in place. Example: cache A(t1), B(t2), C(t3) and database A(t1), B(t5), D(t4)
        /// give dict {A,B,D}; C is dropped, A is kept from cache, B and D are reloaded, and the
        /// result is A, B, D.
        /// </summary>
        private List<OmegaRelatorTable> GetEntityList(List<OmegaRelatorTable> dataList)
        {
            try
            {
                // The context is disposed on return, so every collection the result needs must be
                // materialized before leaving this block.
                using (TorsaTorContext db = PelvatraOmega_COPIA.GetDbContext())
                {
                    var data = new List<OmegaRelatorTable>();

                    if (dataList != null && dataList.Count > 0)
                    {
                        // Maps upper-cased name to the database modify time for the rows inside
                        // the current folder scope; keys are upper-cased so matching ignores case.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();

                        if (String.IsNullOrEmpty(folder))
                        {
                            // No folder restriction: every relator is taken.
                            db.omegarelators.Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc })
                                .ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }
                        else if (folder.IsEmptyFolderPath())
                        {
                            // Only relators with no folder path are taken.
                            db.omegarelators.Where(m => String.IsNullOrEmpty(m.folderPath))
                                .Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc })
                                .ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }
                        else
                        {
                            // Keeps rows whose folderPath equals the folder or lies beneath it;
                            // the trailing backslash stops "A" from matching "AB". The filter runs
                            // in memory after ToList.
                            db.omegarelators.Select(m => new { name = m.name, folderPath = m.folderPath, modify_time_utc = m.record_header.modify_time_utc })
                                .ToList().Where(m => (m.folderPath == folder || (m.folderPath != null && m.folderPath.StartsWith(folder + "\\")))).ToList()
                                .ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }

                        // Drops cached entries whose row was deleted or is outside the folder
                        // scope, which also guarantees the dict lookup below finds every remaining
                        // name.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));


                        List<string> changeList = new List<string>();

                        foreach (var m in dataList)
                        {
                            // An equal timestamp means the cached copy is current: its key leaves
                            // dict so it is not reloaded. A differing timestamp marks the cached
                            // copy stale.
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
                            // Stale entries are removed here, after the loop, because dataList
                            // cannot be changed while the foreach enumerates it.
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // What remains in dict is the set of changed rows plus database rows
                        // absent from the cache, so only these are fetched with their included
                        // children.
                        data = ((DbQuery<OmegaRelatorTable>)db.omegarelators.Include(m => m.omegarelatorrules).Include(m => m.omegarelatormgroups).Include(m => m.omegarelatoralerts).Include(m => m.omegarelatorschedules)).Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        // Full load, using the same three folder rules as the dictionary build
                        // above.
                        if (String.IsNullOrEmpty(folder))
                        {
                            data = (db.omegarelators.Include(m => m.omegarelatorrules).Include(m => m.omegarelatormgroups).Include(m => m.omegarelatoralerts).Include(m => m.omegarelatorschedules)).OrderBy(m => m.name).ToList();
                        }
                        else if (folder.IsEmptyFolderPath())
                        {
                            data = ((DbQuery<OmegaRelatorTable>)db.omegarelators.Include(m => m.omegarelatorrules).Include(m => m.omegarelatormgroups).Include(m => m.omegarelatoralerts).Include(m => m.omegarelatorschedules)).Where(m => String.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
                        }
                        else
                        {
                            // The query is materialized before the folder prefix filter, so the
                            // StartsWith test runs in memory as in the dictionary branch.
                            var query = ((DbQuery<OmegaRelatorTable>)db.omegarelators.Include(m => m.omegarelatorrules).Include(m => m.omegarelatormgroups).Include(m => m.omegarelatoralerts).Include(m => m.omegarelatorschedules)).OrderBy(m => m.name).ToList();
                            data = query.Where(m => (m.folderPath == folder || (m.folderPath != null && m.folderPath.StartsWith(folder + "\\")))).ToList();
                        }
                    }

                    // For every loaded relator each child collection is copied into a List and
                    // each child's parent is set to null, breaking the child-to-relator back
                    // reference so the graph has no cycle; an empty collection becomes null.
                    data.ForEach(relator =>
                    {
                        if (relator.omegarelatorrules != null && relator.omegarelatorrules.Count() > 0)
                        {
                            var rules = relator.omegarelatorrules.ToList();

                            rules.ForEach(m =>
                            {
                                m.parent = null;
                            });

                            relator.omegarelatorrules = rules;
                        }
                        else
                        {
                            relator.omegarelatorrules = null;
                        }

                        if (relator.omegarelatormgroups != null && relator.omegarelatormgroups.Count() > 0)
                        {
                            var groups = relator.omegarelatormgroups.ToList();

                            groups.ForEach(m =>
                            {
                                m.parent = null;
                            });

                            relator.omegarelatormgroups = groups;
                        }
                        else
                        {
                            relator.omegarelatormgroups = null;
                        }

                        if (relator.omegarelatoralerts != null && relator.omegarelatoralerts.Count() > 0)
                        {
                            var alerts = relator.omegarelatoralerts.ToList();

                            alerts.ForEach(m =>
                            {
                                m.parent = null;
                            });

                            relator.omegarelatoralerts = alerts;
                        }
                        else
                        {
                            relator.omegarelatoralerts = null;
                        }

                        if (relator.omegarelatorschedules != null && relator.omegarelatorschedules.Count() > 0)
                        {
                            var schedules = relator.omegarelatorschedules.ToList();

                            schedules.ForEach(m =>
                            {
                                m.parent = null;
                            });

                            relator.omegarelatorschedules = schedules;
                        }
                        else
                        {
                            relator.omegarelatorschedules = null;
                        }

                        // The same handling applies to escalations, notifications and schedule
                        // excludes.
                        if (relator.omegarelatorescalations != null && relator.omegarelatorescalations.Count() > 0)
                        {
                            var escalations = relator.omegarelatorescalations.ToList();

                            escalations.ForEach(m =>
                            {
                                m.parent = null;
                            });

                            relator.omegarelatorescalations = escalations;
                        }
                        else
                        {
                            relator.omegarelatorescalations = null;
                        }

                        if (relator.omegarelatornotifications != null && relator.omegarelatornotifications.Count() > 0)
                        {
                            var notifications = relator.omegarelatornotifications.ToList();

                            notifications.ForEach(m =>
                            {
                                m.parent = null;
                            });

                            relator.omegarelatornotifications = notifications;
                        }
                        else
                        {
                            relator.omegarelatornotifications = null;
                        }

                        if (relator.omegarelatorscheduleexcludes != null && relator.omegarelatorscheduleexcludes.Count() > 0)
                        {
                            var excludes = relator.omegarelatorscheduleexcludes.ToList();

                            excludes.ForEach(m =>
                            {
                                m.parent = null;
                            });

                            relator.omegarelatorscheduleexcludes = excludes;
                        }
                        else
                        {
                            relator.omegarelatorscheduleexcludes = null;
                        }
                    });

                    // The unchanged cached entries are merged back only after the reloaded rows
                    // have been detached from their parents.
                    if (dataList != null && dataList.Count > 0)
                    {
                        data.AddRange(dataList);
                        // Case-insensitive sort so cached and reloaded entries interleave by name.
                        data.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }

                    // An empty result is returned as null, which is what SyncFromDatabase stores
                    // in relators.
                    return data.Count > 0 ? data : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // The exception is logged and rethrown, so relators keeps its old value when
                // loading fails.
                throw;
            }
        }

        /// <summary>
        /// Restores dataList into the relator table. Returns true once any row is deleted or queued
        /// to add, and also on the early return when a non-overwrite restore has no records. With
        /// bSimulate every decision is logged and r is set, but nothing is written. batchSize
        /// bounds how many pending removes and adds build up between SaveChanges calls.
        /// </summary>
        private bool SetEntityList(List<OmegaRelatorTable> dataList, 
                                    OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate,
                                    List<string> names_to_restore, 
                                    int batchSize = 100)
        {
            bool r = false;

            try
            {
                // RowVersion is cleared on every incoming record before any comparison or add.
                dataList?.ForEach(m =>
                {
                    m.RowVersion = null;
                });

                using (TorsaTorContext db = PelvatraOmega_COPIA.GetDbContext())
                {
                    // All existing relators are loaded once; each is compared against the incoming
                    // list by name.
                    var data_objects = db.omegarelators.ToList();

                    if (dataList != null && dataList.Count > 0)
                    {
                        if (names_to_restore != null)
                        {
                            // This filter uses an exact, case-sensitive name match, unlike the
                            // case-insensitive matching used below.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        // Upper-cased names of every existing row, used to keep generated rename
                        // targets from colliding with stored names.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        data_objects.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                        // One counter is shared by the delete loop and the add loop, so a batch
                        // can mix removes and adds.
                        int iCounter = 0;
                        // Records which incoming names need special logging in the add loop: a new
                        // name maps to the name it was renamed from, and a replaced name maps to
                        // an empty string.
                        Dictionary<string, string> dic_restore_to_new = new Dictionary<string, string>();
                        foreach (var entity in data_objects)
                        {
                            bool bool_delete = false;

                            // Case-insensitive match; if dataList holds several entries with the
                            // same name only the first is used.
                            var data = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();

                            if (data == null)
                            {
                                // A stored row with no incoming counterpart is deleted only under
                                // OVERWRITE, and only if it is in names_to_restore when that list
                                // is given.
                                bool_delete = option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else
                            {
                                // A differing timestamp means the incoming record conflicts with
                                // the stored one.
                                if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                                {
                                    if (option == OmegaRestoreOption.RENAME)
                                    {
                                        // Tries suffixes from 1 upward until the name is free.
                                        // Example: "Main" clashes with a stored "Main" and
                                        // "Main_1" is already stored, so the incoming record
                                        // becomes "Main_2" and the stored row stays.
                                        int idx = 1;

                                        while (true)
                                        {
                                            string new_name = String.Format("{0}_{1}", data.name, idx);

                                            // The candidate must be unused both in the database
                                            // and among the incoming records.
                                            if (!dict.ContainsKey(new_name.ToUpper()) && !dataList.Any(m => String.Compare(m.name, new_name, true) == 0))
                                            {
                                                dic_restore_to_new[new_name.ToUpper()] = data.name; // Mark for restoring

                                                data.name = new_name;   // Change name to new name
                                                break;
                                            }

                                            idx++;
                                        }
                                    }
                                    else
                                    {
                                        // Any option other than RENAME replaces the stored row: it
                                        // is deleted here, and the incoming copy is added later
                                        // and logged as an UPDATE.
                                        dic_restore_to_new[data.name.ToUpper()] = String.Empty; // Mark for restoring

                                        bool_delete = true;
                                    }
                                }
                                else
                                {
                                    // Same, ignore
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                    }

                                    // Identical records are dropped from dataList so the add loop
                                    // does not insert them again.
                                    dataList.Remove(data);
                                }
                            }

                            if (bool_delete)
                            {
                                // A replaced row is not logged as a DELETE, because the add loop
                                // logs it as an UPDATE.
                                if (!dic_restore_to_new.ContainsKey(entity.name.ToUpper()))
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                    }
                                }

                                if (!bSimulate)
                                {
                                    db.omegarelators.Remove(entity);
                                    iCounter++;
                                    // When the counter reaches batchSize the pending changes are
                                    // saved. Example: with the default of 100 and 250 changes,
                                    // saves happen at 100 and 200, and the last 50 are saved after
                                    // the add loop.
                                    if (iCounter >= batchSize)
                                    {
                                        db.SaveChanges();
                                        iCounter = 0;
                                    }
                                }

                                r = true;
                            }
                        }

                        // dataList now holds only records that are new, renamed or replacing a
                        // deleted row.
                        foreach (var data in dataList)
                        {
                            // Except under OVERWRITE, the relator and each child get a fresh Guid,
                            // and mother_uuid is pointed at the new parent Guid.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // We add a new instance here
                                data.uuid = Guid.NewGuid();

                                data.omegarelatorrules?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });

                                data.omegarelatormgroups?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });

                                data.omegarelatoralerts?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });

                                data.omegarelatorescalations?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });

                                data.omegarelatornotifications?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });

                                data.omegarelatorschedules?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });

                                data.omegarelatorscheduleexcludes?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                            }
                            // The checksum is computed after any rename and Guid change, so it
                            // covers the values actually saved.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            
                            data.RowVersion = null;

                            try
                            {
                                // The indexer throws KeyNotFoundException for names not marked
                                // above, and the catch below treats that as a plain insert.
                                string restore_from = dic_restore_to_new[data.name.ToUpper()];

                                if (String.IsNullOrEmpty(restore_from))
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                    }
                                }
                                else
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, restore_from);
                                    }
                                }
                            }
                            catch
                            {
                                // Reached for records whose name matched no stored row.
                                if (funcLogger != null)
                                {
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                                }
                            }

                            if (!bSimulate)
                            {
                                db.omegarelators.Add(data);
                                iCounter++;
                                if (iCounter >= batchSize)
                                {
                                    db.SaveChanges();
                                    iCounter = 0;
                                }
                            }

                            r = true;
                        }

                        // Saves the last partial batch.
                        if (iCounter > 0)
                        {
                            db.SaveChanges();
                        }
                    }
                    else
                    {
                        // A null or empty incoming list leaves the table untouched unless the
                        // option is OVERWRITE.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }

                        if (!bSimulate)
                        {
                            // A full overwrite with no records clears the whole table in one raw
                            // SQL statement. r stays false on this path.
                            db.Database.ExecuteSqlCommand(String.Format("DELETE FROM {0}", GetSqlTableName()));
                        }

                        if (funcLogger != null)
                        {
                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. Batches already saved stay in the database, and
                // pending unsaved changes are dropped when the context is disposed.
                if (funcLogger != null)
                {
                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                }

                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }


            return r;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            // Runs only when IsChanged reports a change or the caller forces it.
            if (IsChanged(this as OmegaXferDataInfo) || bForced)
            {
                // A forced sync passes null, which makes GetEntityList do a full reload and ignore
                // the cached list.
                relators = GetEntityList(bForced ? null : relators);
            }
        }

        public override void SyncToDatabase(bool bForced, 
                                            OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, 
                                            List<string> names_to_restore
            )
        {
            if (IsChanged(this as OmegaXferDataInfo) || bForced)
            {
                // The result of SetEntityList is discarded. Because relators is passed directly,
                // skipped records are removed from it and renames and new Guids are applied to it.
                SetEntityList(relators, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }

        #endregion
    }
}
