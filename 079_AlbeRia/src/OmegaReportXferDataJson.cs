/*
 * Keeps the in-memory list of report rows and the database table in step, in both directions.
 * GetEntityList reads rows, optionally limited by the inherited folder. It can refresh an existing
 * list by reloading only the names that are new or whose modify time differs, and it reuses the
 * unchanged entries. SetEntityList writes a list back: it matches names case-insensitively,
 * compares modify times, and then skips, replaces, renames or deletes rows according to the
 * restore option, saving in batches. SyncFromDatabase and SyncToDatabase are the entry points, and
 * each acts only when IsChanged returns true or the forced flag is set.
 */
using System;
using log4net;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

using DrareVel;
using RalriTor;
using GarroLia;

using TorsaTor;
using TorsaTor.Models;
using System.Data;

namespace AlbeRia
{
    /// <summary>
    /// Transfer unit for report rows; the overrides supply the table name, the category label and
    /// the summary records that the base type works with.
    /// </summary>
    public class OmegaReportXferDataJson : CoreXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Filled by SyncFromDatabase and read by SyncToDatabase; when it is null, GetDataRecords
        /// yields a null objects list.
        /// </summary>
        public List<OmegaReportTable> reports { get; set; }

        /// <summary>
        /// Names the table in the raw DELETE that SetEntityList runs when an OVERWRITE restore
        /// receives no records.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_REPORT";
        }

        public override string GetCategory()
        {
            return "Report";
        }

        /// <summary>
        /// Each summary carries the name and the modify header fields only; the child collections
        /// are left out.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            return new ImportSelection()
            {
                objects = reports?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine,
                }).ToList(),
            };
        }

        /// <summary>
        /// Returns the in-scope reports sorted by name, with child back-references cleared, or null
        /// when there are none. A non-empty dataList is refreshed in place: cached A(t1), B(t2),
        /// C(t3) against table rows A(t1), B(t9), D(t4) drops C, keeps the cached A, and loads B
        /// and D, giving A, B, D.
        /// </summary>
        private List<OmegaReportTable> GetEntityList(List<OmegaReportTable> dataList)
        {
            try
            {
                using (TorsaTorContext dbContext = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    List<OmegaReportTable> reports;
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Maps each upper-cased name to its modify time; upper-casing makes the
                        // later name matches case-insensitive.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();

                        // An empty folder takes every row. An empty-folder-path marker takes rows
                        // with no folderPath. Otherwise the folder or any subfolder is taken,
                        // filtered in memory. With folder "X", "X" and "X\Y" match but "XY" does
                        // not, because of the appended backslash.
                        if (string.IsNullOrEmpty(folder)) dbContext.omegareports.Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        else if (folder.IsEmptyFolderPath()) dbContext.omegareports.Where(m => string.IsNullOrEmpty(m.folderPath)).Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        else dbContext.omegareports.Select(m => new { m.name, m.folderPath, m.record_header.modify_time_utc }).ToList()
                                .Where(m => m.folderPath == this.folder || (m.folderPath != null && m.folderPath.StartsWith(this.folder + "\\"))).ToList()
                                .ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);

                        // Drops cached entries whose name is no longer in scope in the table.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                        List<string> changeList = new List<string>();
                        foreach (OmegaReportTable data in dataList)
                        {
                            // A matching modify time means the cached copy is current, so its name
                            // leaves dict and is not reloaded.
                            if (dict[data.name.ToUpper()] == data.record_header.modify_time_utc)
                            {
                                dict.Remove(data.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(data.name);
                            }
                        }

                        if (changeList.Count > 0)
                        {
                            // Stale cached copies are removed so the freshly loaded row replaces
                            // them instead of duplicating them.
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // dict now holds only names that are new or changed in the table, so only
                        // those rows are loaded with their four child collections.
                        reports = dbContext.omegareports
                                .Include("omegareportparams")
                                .Include("omegareportnodes")
                                .Include("omegareportperfs")
                                .Include("omegareportcolumns")
                            .Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else if (string.IsNullOrEmpty(folder))
                    {
                        // No cached list and no folder, so every report is loaded with its
                        // children.
                        reports = dbContext.omegareports.Include("omegareportparams")
                                .Include("omegareportnodes")
                                .Include("omegareportperfs")
                                .Include("omegareportcolumns").OrderBy(m => m.name).ToList();
                    }
                    else if (folder.IsEmptyFolderPath())
                    {
                        reports = dbContext.omegareports
                                .Include("omegareportparams")
                                .Include("omegareportnodes")
                                .Include("omegareportperfs")
                                .Include("omegareportcolumns")
                            .Where(m => string.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        // Loads every report, then applies the same folder-or-subfolder test in
                        // memory.
                        reports = dbContext.omegareports
                                .Include("omegareportparams")
                                .Include("omegareportnodes")
                                .Include("omegareportperfs")
                                .Include("omegareportcolumns").OrderBy(m => m.name).ToList();
                        reports = reports.Where(m => m.folderPath == this.folder || (m.folderPath != null && m.folderPath.StartsWith(this.folder + "\\"))).ToList();
                    }

                    // Clears each child's parent link so the graph holds no reference back to the
                    // report, and turns empty child collections into null.
                    reports.ForEach(report =>
                    {
                        if (report.omegareportparams != null && report.omegareportparams.Count() > 0)
                        {
                            var olist = report.omegareportparams.ToList();
                            olist.ForEach(m => m.parent = null);

                            report.omegareportparams = olist;
                        }
                        else { report.omegareportparams = null; }

                        if (report.omegareportnodes != null && report.omegareportnodes.Count() > 0)
                        {
                            var olist = report.omegareportnodes.ToList();
                            olist.ForEach(m => m.parent = null);

                            report.omegareportnodes = olist;
                        }
                        else { report.omegareportnodes = null; }

                        if (report.omegareportperfs != null && report.omegareportperfs.Count() > 0)
                        {
                            var olist = report.omegareportperfs.ToList();
                            olist.ForEach(m => m.parent = null);

                            report.omegareportperfs = olist;
                        }
                        else { report.omegareportperfs = null; }

                        if (report.omegareportcolumns != null && report.omegareportcolumns.Count() > 0)
                        {
                            var olist = report.omegareportcolumns.ToList();
                            olist.ForEach(m => m.parent = null);

                            report.omegareportcolumns = olist;
                        }
                        else { report.omegareportcolumns = null; }
                    });

                    // Unchanged cached entries rejoin the loaded rows, and the merged list is
                    // re-sorted case-insensitively.
                    if (dataList != null && dataList.Count > 0)
                    {
                        reports.AddRange(dataList);
                        reports.Sort((m1, m2) =>
                        {
                            return string.Compare(m1.name, m2.name, true);
                        });
                    }

                    return (reports.Count > 0) ? reports : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // Logs the failure and rethrows it, so the caller sees load failures.
                throw;
            }
        }

        /// <summary>
        /// Applies dataList to the table and modifies it along the way: entries are filtered,
        /// skipped entries are removed, and names or uuids may change. Existing rows are never
        /// updated in place; a replaced row is deleted and the incoming copy is added. bRtn becomes
        /// true once any row is marked for deletion or addition, even in simulation.
        /// </summary>
        private bool SetEntityList(List<OmegaReportTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bRtn = false;
            try
            {
                // Clears RowVersion on every incoming row before any comparison.
                dataList?.ForEach(m => { m.RowVersion = null; });

                using (TorsaTorContext dbContext = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    List<OmegaReportTable> dbs = dbContext.omegareports.ToList();
                    if (dataList == null || dataList.Count <= 0)
                    {
                        // With nothing to restore, only OVERWRITE acts, wiping the whole table
                        // with one raw statement; every other option returns true without touching
                        // the table.
                        if (option != OmegaRestoreOption.OVERWRITE) return true;
                        if (!bSimulate) dbContext.Database.ExecuteSqlCommand(string.Format("DELETE FROM {0}", GetSqlTableName()));
                        if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }
                    else
                    {
                        // This restore filter compares names case-sensitively, while the matching
                        // against the table below ignores case.
                        if (names_to_restore != null) dataList.RemoveAll(m => !names_to_restore.Contains(m.name));

                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Snapshot of the existing names, used only to find a free name when
                        // renaming.
                        dbs.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                        int count = 0;
                        Dictionary<string, string> renameAll = new Dictionary<string, string>();

                        foreach (OmegaReportTable entity in dbs)
                        {
                            bool remove = false;
                            // Pairs each table row with the incoming record of the same name,
                            // ignoring case; the pair decides whether to delete, replace, rename
                            // or skip.
                            OmegaReportTable data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (data == null)
                            {
                                // A table row with no incoming counterpart is deleted only under
                                // OVERWRITE, and only when there is no name filter or the filter
                                // lists that row.
                                remove = (option == OmegaRestoreOption.OVERWRITE) && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                // Under RENAME the existing row stays, and the incoming copy takes
                                // the first suffix not used in the table or in dataList. With
                                // Sales and Sales_1 already present, Sales becomes Sales_2, and
                                // renameAll maps SALES_2 to Sales.
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    int nSequence = 1;
                                    while (true)
                                    {
                                        string name = string.Format("{0}_{1}", data.name, nSequence);
                                        if (!dict.ContainsKey(name.ToUpper()) && !dataList.Any(m => string.Compare(m.name, name, true) == 0))
                                        {
                                            renameAll[name.ToUpper()] = data.name;
                                            data.name = name;
                                            break;
                                        }
                                        else nSequence++;
                                    }
                                }
                                else
                                {
                                    // Any other option replaces the row. The empty string marks
                                    // the name as an update and suppresses the DELETE log entry
                                    // for the old row.
                                    renameAll[data.name.ToUpper()] = string.Empty;
                                    remove = true;
                                }
                            }
                            else
                            {
                                // An equal modify time means the row is already current, so the
                                // incoming record is dropped.
                                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                dataList.Remove(data);
                            }

                            if (remove)
                            {
                                if (!renameAll.ContainsKey(entity.name.ToUpper()) && funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                if (!bSimulate)
                                {
                                    dbContext.omegareports.Remove(entity);
                                    // Deletes and adds share one counter, so a batch can mix both
                                    // kinds of change.
                                    if (++count >= batchSize)
                                    {
                                        dbContext.SaveChanges();
                                        count = 0;
                                    }
                                }
                                bRtn = true;
                            }
                        }

                        foreach (OmegaReportTable data in dataList)
                        {
                            // Except under OVERWRITE, the report and every child get new uuids,
                            // and each child's mother_uuid is pointed at the report's new uuid.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = Guid.NewGuid();
                                data.omegareportnodes?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                data.omegareportparams?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                data.omegareportperfs?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                data.omegareportcolumns?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            }

                            // Recomputes the checksum after any rename or new uuids have been
                            // applied.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // An empty value logs UPDATE and a stored name logs RENAME; a
                                    // name missing from renameAll throws, and the catch logs
                                    // INSERT.
                                    string oldname = renameAll[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(oldname)) { if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name); }
                                    else if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, oldname);
                                }
                                catch { if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name); }
                            }

                            if (!bSimulate)
                            {
                                dbContext.omegareports.Add(data);
                                if (++count >= batchSize)
                                {
                                    dbContext.SaveChanges();
                                    count = 0;
                                }
                            }

                            bRtn = true;
                        }

                        // Saves the last partial batch; in simulation count stays zero, so nothing
                        // is saved.
                        if (count > 0)
                        {
                            dbContext.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the error but does not rethrow it; the method returns bRtn as it stood, and
                // batches already saved remain saved.
                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRtn;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            // A forced sync passes null, so the whole scope is reloaded; otherwise the current
            // list is refreshed. The non-short-circuit | calls IsChanged even when the sync is
            // forced.
            if (this.IsChanged(this) | bForced) reports = GetEntityList(bForced ? null : reports);
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            // Writes when IsChanged returns true or when bForced is set; the boolean result of
            // SetEntityList is discarded.
            if (IsChanged(this)) SetEntityList(reports, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            else if (bForced) SetEntityList(reports, option, funcLogger, taskUuid, bSimulate, names_to_restore);
        }
    }
}
