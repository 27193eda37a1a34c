/*
 * Moves workflow records, with their steps, alerts, schedules, escalations, notifications and
 * schedule excludes, between the database and the serialized workflows list. SyncFromDatabase
 * fills the list through GetEntityList, which limits rows by the inherited folder value. When
 * given a previous list, GetEntityList keeps entries whose modify time still matches the database
 * and reloads only the rest. SyncToDatabase hands the list to SetEntityList, which compares each
 * stored workflow with the incoming one by case-insensitive name and modify time. It then skips,
 * deletes, replaces, or renames and inserts according to the restore option, saving in batches and
 * reporting each action to the optional logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Data;
using System.Runtime.Serialization.Json;
using System.Data.Entity.Validation;
using System.Data.SqlClient;

using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using RalriTor;
using RalriTor.Helper;
using DrareVel;
using GarroLia;

using log4net;

namespace AlbeRia
{
    public class OmegaWorkflowXferDataJson : CoreXferDataJson
    {
        /// <summary>
        /// Static logger named after the declaring type, used for the fatal messages written in
        /// both catch blocks.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Workflow graphs held in memory: filled by SyncFromDatabase and written back by
        /// SyncToDatabase, and null when the last load found nothing in scope.
        /// </summary>
        public List<OmegaWorkflowTable> workflows { get; set; }

        /// <summary>
        /// Table named in the raw DELETE statement that SetEntityList runs for an OVERWRITE restore
        /// of an empty list.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_WORKFLOW";
        }

        /// <summary>
        /// Category passed as the second argument of every funcLogger call in SetEntityList.
        /// </summary>
        public override string GetCategory()
        {
            return "Workflow";
        }

        /// <summary>
        /// Summarizes each workflow as an ImportObject carrying its name and record header fields,
        /// so every workflow needs a non-null record_header; a null workflows list yields a
        /// selection whose objects are null.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            return new ImportSelection()
            {
                objects = (workflows != null) ? workflows.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() : null,
            };
        }

        /// <summary>
        /// Returns the workflows in folder scope sorted by name ignoring case, or null when none.
        /// Entries from dataList are reused when their modify_time_utc still equals the stored one.
        /// Example: dataList A(t1), B(t2), C(t3) against stored A(t1), B(t5), D(t4) yields cached A
        /// plus freshly loaded B and D, and C is dropped.
        /// </summary>
        private List<OmegaWorkflowTable> GetEntityList(List<OmegaWorkflowTable> dataList)
        {
            try
            {
                using (TorsaTorContext dbOmega = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    List<OmegaWorkflowTable> entityList;
                    // With a previous list only differing or unknown rows are queried; otherwise
                    // every row in scope is loaded with the same three includes and the same
                    // folder filter.
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Maps upper-cased names of stored workflows in scope to their modify
                        // time, so name matching ignores case.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // No folder takes every row, and an empty-folder path takes rows without
                        // folderPath. Any other folder takes rows in it or beneath it, filtered
                        // after ToList so StartsWith runs in memory; for folder "A" this keeps "A"
                        // and "A\B" but not "AB".
                        if (String.IsNullOrEmpty(folder))
                            dbOmega.omegaworkflows.Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().
                                ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        else if (folder.IsEmptyFolderPath())
                            dbOmega.omegaworkflows.Where(m => String.IsNullOrEmpty(m.folderPath)).
                                Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().
                                ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        else
                            dbOmega.omegaworkflows.Select(m => new { name = m.name, folderPath = m.folderPath, modify_time_utc = m.record_header.modify_time_utc })
                                .ToList().Where(m => m.folderPath == folder || (m.folderPath != null && m.folderPath.StartsWith(folder + "\\"))).
                                    ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        // Cached entries no longer stored in scope are dropped, so deleted
                        // workflows vanish from the result.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();
                        // Unchanged entries stay cached and leave dict, so only changed and
                        // previously unknown names remain to be queried; changed entries are noted
                        // for removal.
                        foreach (OmegaWorkflowTable data in dataList)
                        {
                            if (dict[data.name.ToUpper()] == data.record_header.modify_time_utc)
                            {
                                dict.Remove(data.name.ToUpper());
                                continue;
                            }
                            changeList.Add(data.name);
                        }
                        // Changed entries leave the cache because their fresh copies come back
                        // from the query below.
                        if (changeList.Count > 0)
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        // Loads, with steps, alerts and schedules, the workflows still keyed in
                        // dict: those whose modify time differs and those the cache lacked.
                        entityList = dbOmega.omegaworkflows.
                            Include("omegaworkflowsteps").Include("omegaworkflowalerts").Include("omegaworkflowschedules").
                                Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                        entityList = (String.IsNullOrEmpty(folder)) ? dbOmega.omegaworkflows.
                            Include("omegaworkflowsteps").Include("omegaworkflowalerts").Include("omegaworkflowschedules").OrderBy(m => m.name).ToList() :
                                (folder.IsEmptyFolderPath()) ? dbOmega.omegaworkflows.
                                    Include("omegaworkflowsteps").Include("omegaworkflowalerts").Include("omegaworkflowschedules").
                                        Where(m => String.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList() :
                                    dbOmega.omegaworkflows.
                                        Include("omegaworkflowsteps").Include("omegaworkflowalerts").Include("omegaworkflowschedules").OrderBy(m => m.name).ToList().
                                          Where(m => m.folderPath == folder || (m.folderPath != null && m.folderPath.StartsWith(folder + "\\"))).ToList();
                    // Every child collection of each loaded workflow is copied into a List with
                    // each child's parent cleared, so the graph holds no child-to-parent
                    // references; an empty or missing collection becomes null.
                    entityList.ForEach(workflow =>
                    {
                        if (workflow.omegaworkflowsteps != null && workflow.omegaworkflowsteps.Count() > 0)
                        {
                            List<OmegaWorkflowStepTable> children = workflow.omegaworkflowsteps.ToList();
                            children.ForEach(m => m.parent = null);
                            workflow.omegaworkflowsteps = children;
                        }
                        else
                            workflow.omegaworkflowsteps = null;
                        if (workflow.omegaworkflowalerts != null && workflow.omegaworkflowalerts.Count() > 0)
                        {
                            List<OmegaWorkflowAlertTable> children = workflow.omegaworkflowalerts.ToList();
                            children.ForEach(m => m.parent = null);
                            workflow.omegaworkflowalerts = children;
                        }
                        else
                            workflow.omegaworkflowalerts = null;
                        if (workflow.omegaworkflowschedules != null && workflow.omegaworkflowschedules.Count() > 0)
                        {
                            List<OmegaWorkflowScheduleTable> children = workflow.omegaworkflowschedules.ToList();
                            children.ForEach(m => m.parent = null);
                            workflow.omegaworkflowschedules = children;
                        }
                        else
                            workflow.omegaworkflowschedules = null;
                        if (workflow.omegaworkflowescalations != null && workflow.omegaworkflowescalations.Count() > 0)
                        {
                            List<OmegaWorkflowEscalationTable> children = workflow.omegaworkflowescalations.ToList();
                            children.ForEach(m => m.parent = null);
                            workflow.omegaworkflowescalations = children;
                        }
                        else
                            workflow.omegaworkflowescalations = null;
                        if (workflow.omegaworkflownotifications != null && workflow.omegaworkflownotifications.Count() > 0)
                        {
                            List<OmegaWorkflowNotificationTable> children = workflow.omegaworkflownotifications.ToList();
                            children.ForEach(m => m.parent = null);
                            workflow.omegaworkflownotifications = children;
                        }
                        else
                            workflow.omegaworkflownotifications = null;
                        if (workflow.omegaworkflowscheduleexcludes != null && workflow.omegaworkflowscheduleexcludes.Count() > 0)
                        {
                            List<OmegaWorkflowScheduleExcludeTable> children = workflow.omegaworkflowscheduleexcludes.ToList();
                            children.ForEach(m => m.parent = null);
                            workflow.omegaworkflowscheduleexcludes = children;
                        }
                        else
                            workflow.omegaworkflowscheduleexcludes = null;
                    });
                    // Cached entries are appended after the loaded ones, so the whole list is
                    // sorted again, ignoring case, to restore name order.
                    if (dataList != null && dataList.Count > 0)
                    {
                        entityList.AddRange(dataList);
                        entityList.Sort((m1, m2) => String.Compare(m1.name, m2.name, true));
                    }
                    // An empty result becomes null, which SyncFromDatabase stores in workflows.
                    return (entityList.Count > 0) ? entityList : null;
                 }
             }
             catch (Exception ex)
             {
                 // Failures are logged and rethrown, so SyncFromDatabase never assigns workflows
                 // in that case.
                 log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 throw;
             }
        }

        /// <summary>
        /// Applies dataList to the table, returning true once any row is deleted or any workflow
        /// queued for insert, simulation included. With bSimulate every logger call still happens
        /// but nothing is changed in the database. batchSize caps pending removals or adds between
        /// SaveChanges calls. Errors are logged, not thrown, and return the value reached so far.
        /// </summary>
        private bool SetEntityList(List<OmegaWorkflowTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate,
            List<string> names_to_restore, int batchSize = 100)
        {
            bool bRc = false;
            try
            {
                // RowVersion is cleared on every incoming workflow before comparison and insert.
                if (dataList != null)
                    dataList.ForEach(m => m.RowVersion = null);
                using (TorsaTorContext dbOmega = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    // Every stored workflow is read, without the folder scope GetEntityList
                    // applies.
                    List<OmegaWorkflowTable> entityList = dbOmega.omegaworkflows.ToList();
                    // An empty list changes nothing and returns true, except under OVERWRITE,
                    // where raw SQL deletes every row (skipped in simulation), one DELETE is
                    // logged for all records, and false is returned.
                    if (dataList == null || dataList.Count == 0)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                            return true;
                        if (!bSimulate)
                            dbOmega.Database.ExecuteSqlCommand(String.Format("DELETE FROM {0}", GetSqlTableName()));
                        if (funcLogger != null)
                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                        return bRc;
                    }
                    // names_to_restore narrows the incoming list by exact, case-sensitive name;
                    // null keeps all.
                    if (names_to_restore != null)
                        dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                    // dict holds every stored name upper-cased so rename candidates can be checked
                    // against it.
                    Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                    entityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                    int count = 0;
                    // Keys are upper-cased names to insert. An empty value marks a replacement of
                    // a stored row, and any other value is the original name of a renamed copy;
                    // names missing from it are plain inserts.
                    Dictionary<string, string> changeList = new Dictionary<string, string>();
                    // Each stored row is matched, ignoring case, with the first incoming workflow
                    // of the same name.
                    foreach (OmegaWorkflowTable entity in entityList)
                    {
                        bool bDelete = false;
                        OmegaWorkflowTable data = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                        // A stored row with no incoming match is deleted only under OVERWRITE and,
                        // when names_to_restore is given, only if its name is listed there.
                        if (data == null)
                            bDelete = (option == OmegaRestoreOption.OVERWRITE) && (names_to_restore == null || names_to_restore.Contains(entity.name));
                        else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                        {
                            // RENAME keeps the stored row and inserts the incoming one under the
                            // first suffix unused by stored or incoming names. For "Daily" with
                            // "Daily_1" stored, i=1 fails and the copy becomes "Daily_2", recorded
                            // as changeList["DAILY_2"] = "Daily".
                            if (option == OmegaRestoreOption.RENAME)
                            {
                                for (int i = 1; ; i++)
                                {
                                    String cs = String.Format("{0}_{1}", data.name, i);
                                    if (!dict.ContainsKey(cs.ToUpper()) && !dataList.Any(m => String.Compare(m.name, cs, true) == 0))
                                    {
                                        changeList[cs.ToUpper()] = data.name;
                                        data.name = cs;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Any option other than RENAME replaces the stored row: it is
                                // deleted here and the incoming one inserted below.
                                changeList[data.name.ToUpper()] = String.Empty;
                                bDelete = true;
                            }
                        }
                        else
                        {
                            // Equal modify time means nothing to apply, so the workflow is logged
                            // as skipped and removed from the insert list.
                            if (funcLogger != null)
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                            dataList.Remove(data);
                        }
                        if (bDelete)
                        {
                            // A replaced row is not logged as a delete, because its insert is
                            // logged as an update instead.
                            if (!changeList.ContainsKey(entity.name.ToUpper()) && funcLogger != null)
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                            if (!bSimulate)
                            {
                                // Removals are saved every batchSize rows, and the counter
                                // restarts at zero after each save.
                                dbOmega.omegaworkflows.Remove(entity);
                                if (++count >= batchSize)
                                {
                                    dbOmega.SaveChanges();
                                    count = 0;
                                }
                            }
                            bRc = true;
                        }
                    }
                    // Pending deletions are saved before the first insert is added.
                    if (!bSimulate && count > 0)
                    {
                        dbOmega.SaveChanges();
                        count = 0;
                    }
                    foreach (OmegaWorkflowTable data in dataList)
                    {
                        // Outside OVERWRITE, each inserted workflow and all its children get new
                        // Guids, with each child's mother_uuid pointed at the parent's new uuid;
                        // under OVERWRITE the incoming uuids are kept.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            data.uuid = Guid.NewGuid();
                            var x = data.omegaworkflowsteps;
                            if (x != null)
                                x.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            var y = data.omegaworkflowalerts;
                            if (y != null)
                                y.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            var ox = data.omegaworkflowescalations;
                            if (ox != null)
                                ox.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            var oy = data.omegaworkflownotifications;
                            if (oy != null)
                                oy.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            var z = data.omegaworkflowschedules;
                            if (z != null)
                                z.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            var oz = data.omegaworkflowscheduleexcludes;
                            if (oz != null)
                                oz.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                        }
                        // The checksum is recomputed from the data as it will be stored, after any
                        // rename and new uuids.
                        data.record_header.md5_checksum = data.calculateCheckSum();
                        data.RowVersion = null;
                        if (funcLogger != null)
                        {
                            try
                            {
                                // A name missing from changeList throws KeyNotFoundException,
                                // which the catch below turns into an INSERT log entry.
                                var changeData = changeList[data.name.ToUpper()];
                                if (String.IsNullOrEmpty(changeData))
                                {
                                    if (funcLogger != null)
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                }
                                else if (funcLogger != null)
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, changeData);
                            }
                            catch
                            {
                                if (funcLogger != null)
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                            }
                        }
                        // Adds are saved in batches using the same counter, which was reset before
                        // this loop.
                        if (!bSimulate)
                        {
                            dbOmega.omegaworkflows.Add(data);
                            if (++count >= batchSize)
                            {
                                dbOmega.SaveChanges();
                                count = 0;
                            }
                        }
                        bRc = true;
                    }
                    // The last partial batch is saved; in simulation count stays zero, so nothing
                    // is saved.
                    if (count > 0)
                        dbOmega.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                // The error goes to funcLogger and the log; the exception is swallowed and the
                // current bRc returned.
                if (funcLogger != null)
                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bRc;
        }

        /// <summary>
        /// Reloads only when IsChanged(this) reports a change or bForced is set. Forcing passes
        /// null so every row in scope is loaded anew; otherwise the current list is passed so
        /// unchanged entries stay cached.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
               workflows = GetEntityList((bForced) ? null : workflows);
        }

        /// <summary>
        /// Writes workflows back when IsChanged(this) reports a change or bForced is set; the
        /// result of SetEntityList is discarded.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
                SetEntityList(workflows, option, funcLogger, taskUuid, bSimulate, names_to_restore);
        }
    }
}
