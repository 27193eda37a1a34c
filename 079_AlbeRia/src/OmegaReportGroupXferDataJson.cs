/*
 * Moves report groups, each with its child items, between the database and an in-memory list held
 * in rgroups for JSON transfer. SyncFromDatabase fills that list, either reloading it whole or
 * refreshing only entries whose modify time differs from the stored row. GetDataRecords summarizes
 * the list as names and modification metadata. SyncToDatabase writes the list back under a restore
 * option: it skips rows with matching modify times and deletes, replaces, renames or inserts the
 * rest, saving in batches. Names are matched case-insensitively in both directions, either by
 * upper-casing them or by case-insensitive comparison.
 */
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using TorsaTor.Models;
using ObnoLia;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarroLia;

namespace AlbeRia
{
    public class OmegaReportGroupXferDataJson : CoreXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Working list shared by both sync directions. GetEntityList and SetEntityList receive
        /// this same list object and remove, rename or re-key its entries in place, so syncing
        /// changes its contents as a side effect.
        /// </summary>
        public List<OmegaReportGroupTable> rgroups { get; set; }

        /// <summary>
        /// Also the target of the raw DELETE that clears every row when an OVERWRITE restore
        /// receives an empty list.
        /// </summary>
        public override string GetSqlTableName() { return "VALNEVO_OMEGA_REPORT_GROUP"; }
        /// <summary>
        /// Passed as the category on every logger call made during a restore.
        /// </summary>
        public override string GetCategory() { return "Report Group"; }
        public override ImportSelection GetDataRecords()
        {
            // When rgroups is null, the null-conditional leaves objects null rather than an empty
            // list. Every group needs a non-null record_header, or the projection throws.
            ImportSelection sel = new ImportSelection
            {
                objects = rgroups?.Select(m => new ImportObject
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
            return sel;
        }
        /// <summary>
        /// Returns the groups to hold in memory and reads from the database only what is needed.
        /// With a non-empty list it reloads just the changed or unknown rows and keeps unchanged
        /// entries as they are; with a null or empty list it loads every group in scope. Scope
        /// comes from folder: null or empty means all groups, an empty-folder-path marker means
        /// groups with no folderPath, and anything else means an exact folderPath match. An empty
        /// result is returned as null.
        /// </summary>
        private List<OmegaReportGroupTable> GetEntityList(List<OmegaReportGroupTable> dataList)
        {
            try
            {
                using (var pelvatra_db = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Maps upper-cased stored names to their modify time for groups in scope.
                        // By the end it holds only the names that must be reloaded from the
                        // database.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();

                        if (String.IsNullOrEmpty(folder))
                        {
                            pelvatra_db.omegareportgroups.Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().
                                ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }
                        else if (folder.IsEmptyFolderPath())
                        {
                            pelvatra_db.omegareportgroups.Where(m => String.IsNullOrEmpty(m.folderPath)).
                                Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().
                                ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }
                        else
                        {
                            pelvatra_db.omegareportgroups.Where(m => m.folderPath == folder).
                                Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().
                                ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        }

                        // Entries whose name is no longer stored in the current scope are dropped,
                        // so deleted rows disappear from the in-memory list.
                        dataList.RemoveAll(m => (!dict.ContainsKey(m.name.ToUpper())));
                        List<string> changeList = new List<string>();

                        foreach (var og in dataList)
                        {
                            // An equal modify time means the in-memory copy is current, so its
                            // name leaves dict and is not reloaded. A differing time marks the
                            // entry stale. Example: memory has GroupA at 10:00 and the database
                            // has it at 10:05, so GroupA stays in dict and is collected here for
                            // removal.
                            if (dict[og.name.ToUpper()] == og.record_header.modify_time_utc)
                            {
                                dict.Remove(og.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(og.name);
                            }
                        }

                        if (changeList.Count > 0)
                        {
                            // Removes stale entries by exact name, which matches because the names
                            // were taken from these same objects.
                            dataList.RemoveAll(m => (changeList.Contains(m.name)));
                        }

                        // Loads the changed rows plus any stored rows the caller's list lacked,
                        // since only those keys remain in dict.
                        List<OmegaReportGroupTable> results = pelvatra_db.omegareportgroups.Include("omegareportgroupitems").
                            Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();

                        results.ForEach(report =>
                        {
                            // Clears each item's parent reference so the loaded graph runs only
                            // from group to items. Groups without items get null instead of an
                            // empty collection.
                            if (report.omegareportgroupitems != null && report.omegareportgroupitems.Count() > 0)
                            {
                                List<OmegaReportGroupItemTable> clone_items = report.omegareportgroupitems.ToList();
                                clone_items.ForEach(m => m.parent = null);
                                report.omegareportgroupitems = clone_items;
                            }
                            else
                            {
                                report.omegareportgroupitems = null;
                            }
                        });

                        // Unchanged in-memory entries are merged back, and the combined list is
                        // re-sorted case-insensitively, because the database ordering covered only
                        // the reloaded rows.
                        if (dataList != null && dataList.Count > 0)
                        {
                            results.AddRange(dataList);
                            results.Sort((m1, m2) => String.Compare(m1.name, m2.name, true));
                        }

                        return results.Count > 0 ? results : null;

                    }
                    else
                    {
                        // With no list to compare against, every group in scope is loaded, with
                        // the same item handling as above.
                        if (String.IsNullOrEmpty(folder)) 
                        {
                            List<OmegaReportGroupTable> results = pelvatra_db.omegareportgroups.Include("omegareportgroupitems")
                                .OrderBy(m => m.name).ToList();

                            results.ForEach(report =>
                            {
                                if (report.omegareportgroupitems != null && report.omegareportgroupitems.Count() > 0)
                                {
                                    List<OmegaReportGroupItemTable> clone_items = report.omegareportgroupitems.ToList();
                                    clone_items.ForEach(m => m.parent = null);
                                    report.omegareportgroupitems = clone_items;
                                }
                                else
                                {
                                    report.omegareportgroupitems = null;
                                }
                            });
                            return results.Count > 0 ? results : null;
                        }
                        else if (folder.IsEmptyFolderPath()) 
                        {
                            List<OmegaReportGroupTable> results = pelvatra_db.omegareportgroups.Include("omegareportgroupitems").
                                Where(m => String.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
                            results.ForEach(report =>
                            {
                                if (report.omegareportgroupitems != null && report.omegareportgroupitems.Count() > 0)
                                {
                                    List<OmegaReportGroupItemTable> clone_items = report.omegareportgroupitems.ToList();
                                    clone_items.ForEach(m => m.parent = null);
                                    report.omegareportgroupitems = clone_items;
                                }
                                else
                                {
                                    report.omegareportgroupitems = null;
                                }
                            });
                            return results.Count > 0 ? results : null;
                        }
                        else
                        {
                            // A non-empty folder that is not the empty-folder-path marker is
                            // matched exactly against folderPath.
                            List<OmegaReportGroupTable> results = pelvatra_db.omegareportgroups.Include("omegareportgroupitems").
                                Where(m => m.folderPath == folder).OrderBy(m => m.name).ToList();

                            results.ForEach(report =>
                            {
                                if (report.omegareportgroupitems != null && report.omegareportgroupitems.Count() > 0)
                                {
                                    List<OmegaReportGroupItemTable> clone_items = report.omegareportgroupitems.ToList();
                                    clone_items.ForEach(m => m.parent = null);
                                    report.omegareportgroupitems = clone_items;
                                }
                                else
                                {
                                    report.omegareportgroupitems = null;
                                }
                            });

                            return results.Count > 0 ? results : null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // Logged, then rethrown, so callers still see the failure.
                throw;
            }
            return null;
        }
        /// <summary>
        /// Applies dataList to the stored groups and returns whether any row was deleted, updated
        /// or added (or, when bSimulate is set, would have been). Simulation runs the same matching
        /// and logging but skips every database write. Deletes and adds share one counter and are
        /// saved every batchSize writes. Example: with 100 and 250 writes, saves happen after the
        /// 100th and 200th writes, and a final save covers the last 50.
        /// </summary>
        private bool SetEntityList(List<OmegaReportGroupTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, 
            Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bSomethingChanged = false;
            try
            {
                dataList?.ForEach(m => m.RowVersion = null);

                using (var pelvatra_db = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    // All stored groups are loaded regardless of folder, so the matching below
                    // runs against the whole table.
                    var result = pelvatra_db.omegareportgroups.ToList();
                    if (dataList == null || dataList.Count <= 0)
                    {
                        // An empty list changes nothing unless the option is OVERWRITE, which
                        // clears the whole table. This path leaves bSomethingChanged false.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }
                        if (!bSimulate)
                        {
                            pelvatra_db.Database.ExecuteSqlCommand(String.Format("DELETE FROM {0}",
                                GetSqlTableName()), new object[] { });
                        }
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE,
                            "*** ALL RECORDS ***", null);

                    }
                    else
                    {
                        if (names_to_restore != null)
                        {
                            // The restore filter uses exact, case-sensitive names, unlike the
                            // case-insensitive matching that follows.
                            dataList.RemoveAll(m => (!names_to_restore.Contains(m.name)));
                        }

                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        result.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                        int modify_count = 0;

                        // Records, by upper-cased incoming name, how each group got here: the
                        // original name for a renamed copy, or an empty string for a group
                        // replacing a stored row. Names absent from it are plain inserts.
                        Dictionary<string, string> rename_dict = new Dictionary<string, string>();
                        foreach (var entity in result)
                        {
                            bool bMustDelete = false;
                            var data = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (data == null)
                            {
                                // A stored group with no incoming counterpart is deleted only
                                // under OVERWRITE, and, when names_to_restore is given, only if
                                // its name is in that list.
                                bMustDelete = (option == OmegaRestoreOption.OVERWRITE) && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else
                            {
                                if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                                {
                                    if (option == OmegaRestoreOption.RENAME)
                                    {
                                        // Finds the first free numeric suffix, checked
                                        // case-insensitively against both stored and incoming
                                        // names. Example: incoming Sales conflicts, and stored
                                        // names include Sales and Sales_1, so Sales_1 is rejected
                                        // and the copy becomes Sales_2, with SALES_2 mapped back
                                        // to Sales.
                                        int next = 1;
                                        while (true)
                                        {
                                            String next_possible_name = String.Format("{0}_{1}", data.name, next);
                                            if (!dict.ContainsKey(next_possible_name.ToUpper()) && !dataList.Any(m => String.Compare(m.name, next_possible_name, true) == 0))
                                            {
                                                rename_dict[next_possible_name.ToUpper()] = data.name;
                                                data.name = next_possible_name;
                                                break;
                                            }
                                            next++;
                                        }
                                    }
                                    else
                                    {
                                        // Under any option other than RENAME, the stored row is
                                        // deleted so the incoming version is added in its place,
                                        // marked as a replacement.
                                        rename_dict[data.name.ToUpper()] = String.Empty;
                                        bMustDelete = true;
                                    }
                                }
                                else
                                {
                                    // An identical modify time means there is nothing to write, so
                                    // the entry is dropped from dataList and never re-added.
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name, null);
                                    dataList.Remove(data);
                                }
                            }

                            if (bMustDelete)
                            {
                                // Replaced rows skip the DELETE log entry; they are logged as
                                // UPDATE when re-added.
                                if (!rename_dict.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                }

                                if (!bSimulate)
                                {
                                    pelvatra_db.omegareportgroups.Remove(entity);
                                    if (++modify_count >= batchSize)
                                    {
                                        pelvatra_db.SaveChanges();
                                        modify_count = 0;
                                    }
                                }

                                bSomethingChanged = true;
                            }
                        }

                        foreach (var data in dataList)
                        {
                            // Outside OVERWRITE, the group and its items get fresh uuids, with
                            // each item's mother_uuid pointing at the new group uuid, so an added
                            // copy does not keep the incoming keys.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = Guid.NewGuid();
                                data.omegareportgroupitems?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                            }

                            // The checksum is recomputed after any rename or uuid change made
                            // above.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The lookup throws when the name is absent, and the catch
                                    // treats that as an INSERT. For a RENAME, the original name is
                                    // passed alongside the new one.
                                    String newName = rename_dict[data.name.ToUpper()];
                                    if (String.IsNullOrEmpty(newName))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, newName);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                                }
                            }

                            if (!bSimulate)
                            {
                                pelvatra_db.omegareportgroups.Add(data);
                                if (++modify_count >= batchSize)
                                {
                                    pelvatra_db.SaveChanges();
                                    modify_count = 0;
                                }
                            }

                            bSomethingChanged = true;
                        }
                        // Saves the rest of the last partial batch.
                        if (modify_count > 0) { pelvatra_db.SaveChanges(); }
                    }
                }
            }
            catch (Exception ex)
            { 
                // Errors are logged and swallowed. Batches already saved stay in the database, and
                // the method returns whatever bSomethingChanged had reached.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bSomethingChanged;
        }
       
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // A forced sync passes null, so every group in scope is reloaded; otherwise the
                // current list is passed so only stale or unknown entries are reloaded.
                rgroups = GetEntityList(bForced ? null : rgroups);
            }
        }
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid,
             bool bSimulate,  List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // Uses the default batch size of 100 and discards the returned changed flag.
                SetEntityList(rgroups, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
