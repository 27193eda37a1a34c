/*
 * Moves alert macro records between a serializable list and the database table through the base
 * transfer class's sync hooks. SyncFromDatabase refreshes the macros list: it keeps entries whose
 * modify time still matches and reloads only new or differently timestamped rows. SyncToDatabase
 * restores the list into the database, matching rows by case-insensitive name and modify time,
 * then deletes, replaces, renames, skips or inserts them according to the restore option.
 * GetDataRecords exposes the list as names and audit fields for a selection view. The macros list
 * is the shared state, and SetEntityList filters, renames and removes its entries in place, even
 * when simulating.
 */
using AAM_DATA;
using DrareVel;
using BrireVia;
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Reflection;
using AAM_DAL;

using log4net;
using log4net.Config;
using AAM_DATA.Models;
using AAMWebApiData;


namespace AAMHelper.XferData
{
    /// <summary>
    /// The macros property is both what gets serialized and the input to both sync directions.
    /// </summary>
    public class MacroAlertXferDataJson : AAMXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public List<MacroAlertTable> macros { get; set; }

        public override string GetSqlTableName()
        {
            return "VALNEVO_AAM_MACRO_ALERT";
        }

        public override string GetCategory()
        {
            return "Alert Macro";
        }

        /// <summary>
        /// Yields a null objects list when macros is null, because of the null-conditional Select;
        /// each object copies only the name and the record_header audit fields.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            var result = new ImportSelection();

            // transform each record into a UI friendly record
            result.objects = macros
                ?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                })
                .ToList();

            return result;
        }


        /// <summary>
        /// With a non-empty dataList it reuses entries whose modify_time_utc equals the database's
        /// and queries only the rest; with null or empty it loads every row. Example: file A(t1),
        /// B(t2), C(t3) against database A(t1), B(t5), D(t6) drops C, keeps A, reloads B and D, and
        /// returns A, B, D. The passed list is modified in place, and null is returned instead of
        /// an empty list.
        /// </summary>
        private List<MacroAlertTable> GetEntityList(List<MacroAlertTable> dataList)
        {
            try
            {
                using (var db = AAM_COPIA.GetDbContext(null))
                {
                    List<MacroAlertTable> entities;

                    // changed to name,modify_time_utc to save space
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Keys are upper-cased so names match regardless of case; a later row with
                        // the same name overwrites the earlier time.
                        var dict = new Dictionary<string, DateTime>();
                        db.macroalerts.Select(m => new { m.name, m.record_header.modify_time_utc })
                            .ToList()
                            .ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);

                        // remove records that don't exist, probably deleted
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                        // revisit main data file if DateTime is different
                        var changeList = new List<string>();
                        foreach (var entity in dataList)
                        {
                            // Indexing is safe because entries missing from dict were removed
                            // above; the names left in dict afterwards are exactly the database
                            // rows to reload, new ones plus changed ones.
                            if (dict[entity.name.ToUpper()] == entity.record_header.modify_time_utc) dict.Remove(entity.name.ToUpper()); // remove from dictionary so macro isn't added
                            else changeList.Add(entity.name);
                        }

                        // Changed entries are dropped so the freshly loaded database copy takes
                        // their place instead of duplicating them.
                        if (changeList.Count > 0) dataList.RemoveAll(m => changeList.Contains(m.name));

                        // update main data file
                        entities = db.macroalerts.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        entities = db.macroalerts.OrderBy(m => m.name).ToList();
                    }
                    // remove parent
                    entities.ForEach(x =>
                    {
                        // Clears each item's parent link so items no longer point back at the
                        // macro; an empty item collection becomes null.
                        if (x.macroalertitems != null && x.macroalertitems.Count > 0)
                        {
                            var list = x.macroalertitems.ToList();
                            list.ForEach(m => m.parent = null);
                            x.macroalertitems = list;
                        }
                        else x.macroalertitems = null;
                    });

                    // if there is dataList, remainder added
                    if (dataList != null && dataList.Count > 0)
                    {
                        // The unchanged file entries join the reloaded rows, and a
                        // case-insensitive name sort puts the combined list in one order.
                        entities.AddRange(dataList);
                        entities.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }

                    return (entities.Count > 0 ? entities : null);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown, so the caller still sees the exception.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
            return null;
        }


        /// <summary>
        /// Returns true if any row was deleted or inserted, or would be when bSimulate is set. With
        /// bSimulate nothing is written, but logging and the in-place changes to dataList still
        /// happen. Exceptions are reported to funcLogger and the log, then swallowed, and the
        /// result so far is returned.
        /// </summary>
        private bool SetEntityList(List<MacroAlertTable> dataList,
            OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            var bReturn = false;
            try
            {
                // set RowVersion's to null
                dataList?.ForEach(m => m.RowVersion = null);

                using (var db = AAM_COPIA.GetDbContext(null))
                {
                    var entities = db.macroalerts.ToList();

                    // clear db, and exit
                    if (dataList is null || dataList.Count is 0)
                    {
                        // An empty or null list restores nothing; only OVERWRITE wipes the whole
                        // table with one raw DELETE, and this path returns false.
                        if (option != OmegaRestoreOption.OVERWRITE) return true;

                        // this is faster than db.SaveChanges()
                        if (!bSimulate) db.Database.ExecuteSqlCommand(string.Format("DELETE FROM {0}", GetSqlTableName()));
                        if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);

                        return bReturn;
                    }

                    // This filter is an exact, case-sensitive name match, unlike the
                    // case-insensitive matching below.
                    if (names_to_restore != null) dataList.RemoveAll(m => !names_to_restore.Contains(m.name));

                    // make data modified date_time table
                    var dict = new Dictionary<string, DateTime>();
                    // Upper-cased names of existing rows, used by the rename search to avoid
                    // clashing with the database.
                    entities.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                    var batchCounter = 0;

                    // Maps an upper-cased restored name to its original name for renames, or to an
                    // empty string for replaced rows, so logging can tell rename, replacement and
                    // plain delete apart.
                    var newNameDict = new Dictionary<string, string>();

                    foreach (var entity in entities)
                    {
                        var bDelete = false;

                        // find record in restoration file
                        var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                        // Rows absent from the file are deleted only under OVERWRITE and, when a
                        // name filter is given, only if the row's name is in it.
                        if (data is null) bDelete = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                        // found with a different date_time, rename or replace
                        else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                        {
                            if (option == OmegaRestoreOption.RENAME)
                            {
                                var n = 1;
                                while (true)
                                {
                                    // Example: a file entry Foo with a different time becomes
                                    // Foo_1, or Foo_2 if Foo_1 already exists in the database or
                                    // the file, compared case-insensitively.
                                    var newName = string.Format("{0}_{1}", data.name, n);
                                    if (!dict.ContainsKey(newName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, newName, true) == 0))
                                    {
                                        newNameDict[newName.ToUpper()] = data.name;
                                        data.name = newName;
                                        break;
                                    }
                                    n++;
                                }
                            }
                            else
                            {
                                // Any other option replaces the row: the database row is deleted
                                // and the file entry stays in dataList to be inserted; the empty
                                // marker suppresses its DELETE log line and makes it log as
                                // INSERT.
                                newNameDict[data.name.ToUpper()] = string.Empty;
                                bDelete = true;
                            }
                        }
                        // exact match, don't delete
                        else
                        {
                            if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name, null);
                            // Identical timestamps keep the database row, so the entry leaves
                            // dataList and is not inserted.
                            dataList.Remove(data);
                        }
                        if (bDelete)
                        {
                            if (!newNameDict.ContainsKey(entity.name.ToUpper()))
                                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);

                            if (!bSimulate)
                            {
                                db.macroalerts.Remove(entity);
                                // batchCounter is shared by deletes and inserts; every batchSize
                                // pending changes are saved, so with 100 the 100th removal
                                // triggers SaveChanges.
                                if (++batchCounter >= batchSize)
                                {
                                    db.SaveChanges();
                                    batchCounter = 0;
                                }
                            }
                            bReturn = true;
                        }
                    }

                    // save any changes
                    if (!bSimulate && batchCounter > 0)
                    {
                        // Flushes the remaining deletions before any insert is queued.
                        db.SaveChanges();
                        batchCounter = 0;
                    }

                    // remainder add to environment
                    foreach (var data in dataList)
                    {
                        // Under any option other than OVERWRITE, the record and its items get
                        // fresh uuids, with each item's mother_uuid set to the new record uuid;
                        // OVERWRITE keeps the uuids from the file.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            // new guid to prevent conflicts with zero guid or useless guid
                            data.uuid = Guid.NewGuid();
                            if (data.macroalertitems?.ToList() is List<MacroAlertItemTable> dtos)
                            {
                                // EF passthrough, cannot use UUID to lookup Parent/Child
                                dtos.ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                            }
                        }

                        // recalculate checksum
                        data.record_header.md5_checksum = data.calculateCheckSum();
                        data.RowVersion = null;

                        if (funcLogger != null)
                        {
                            try
                            {
                                // A renamed entry finds its original name here and logs RENAME;
                                // missing or empty values, meaning new rows and replacements, log
                                // INSERT.
                                newNameDict.TryGetValue(data.name.ToUpper(), out var oldName);
                                if (string.IsNullOrEmpty(oldName))
                                {
                                    if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                                }
                                else if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, oldName);
                            }
                            catch
                            {
                                // A failure while logging only records an ERROR line and does not
                                // stop the insert.
                                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, data.name, null);
                            }
                        }

                        if (!bSimulate)
                        {
                            db.macroalerts.Add(data);
                            if (++batchCounter >= batchSize)
                            {
                                db.SaveChanges();
                                batchCounter = 0;
                            }
                        }
                        bReturn = true;
                    }

                    // save any changes
                    if (batchCounter > 0) db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                if (funcLogger != null) funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bReturn;
        }


        /// <summary>
        /// A forced sync discards the current list and reloads every row; otherwise the existing
        /// list is passed in for incremental reuse.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            // check CHANGE_FILE to see if modifications needed
            if (IsChanged(this) || bForced)
            {
                // destination <= source
                macros = GetEntityList(bForced ? null : macros);
            }
        }


        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            // check CHANGE_FILE to see if modifications needed
            if (IsChanged(this) || bForced)
            {
                // The result of SetEntityList is ignored and the default batch size of 100
                // applies; macros itself is filtered and modified by this call.
                SetEntityList(macros, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
