/*
 * Keeps a list of event ID macro records in step with the macroeventids table of a database
 * context from AAM_COPIA.GetDbContext. SyncFromDatabase refreshes the list through GetEntityList,
 * which keeps local rows whose modify time still matches the database and reloads every other row
 * from the database. SyncToDatabase pushes the list back through SetEntityList, which compares
 * each database row with the local row of the same name, ignoring case, and then deletes, skips,
 * renames or re-adds rows according to the restore option. GetDataRecords exposes only name and
 * modify fields of the list for selection.
 */
using DrareVel;
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;
using AAM_DAL;
using System.Reflection;
using log4net;
using AAM_DATA.Models;

namespace AAMHelper.XferData
{
    public class MacroEventIDXferDataJson : AAMXferDataJson
    {
        /// <summary>
        /// Logger for the whole class; fatal entries from both entity list methods go here.
        /// </summary>
        static private readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stays null until a sync fills it; GetEntityList sets it back to null when no rows
        /// result.
        /// </summary>
        public List<MacroEventIDTable> macros { get; set; } = null;

        /// <summary>
        /// Table named in the raw DELETE that SetEntityList runs when OVERWRITE meets an empty
        /// list.
        /// </summary>
        public override String GetSqlTableName() => "VALNEVO_AAM_MACRO_EVENT_ID";
        /// <summary>
        /// Category label passed with every funcLogger call.
        /// </summary>
        public override String GetCategory() => "Event ID Macro";


        public override ImportSelection GetDataRecords()
        {
            // When macros is null, objects is null rather than an empty list.
            return new ImportSelection()
            {
                objects = macros?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }

        /// <summary>
        /// Reconciles the given local list with the database, which wins for changed rows. For
        /// example, local {A at t1, B at t2} against database {A t1, B t3, C t4}: A matches and
        /// stays local, B is dropped locally, and B and C are read from the database, giving {A, B,
        /// C}. A null or empty input reloads the whole table.
        /// </summary>
        private List<MacroEventIDTable> GetEntityList(List<MacroEventIDTable> dataList)
        {
            try
            {
                using (var db = AAM_COPIA.GetDbContext(null))
                {
                    List<MacroEventIDTable> DBList;
                    if (dataList != null && dataList.Count > 0)
                    {
                        Dictionary<String, DateTime> dict = new Dictionary<String, DateTime>();
                        // Names are keyed in upper case, so later matching ignores case; rows
                        // differing only in case collapse to one key.
                        db.macroeventids.Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m =>
                        {
                            dict[m.name.ToUpper()] = m.modify_time_utc;
                        });

                        // Has this entity ever been deployed to the remote DB?
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                        List<String> changeList = new List<String>();

                        foreach (MacroEventIDTable entityData in dataList)
                        {
                            // Matching rows are removed from dict so the database copy is not read
                            // again; rows still in dict are the ones to load.
                            if (dict[entityData.name.ToUpper()] == entityData.record_header.modify_time_utc)
                            {
                                // Not changed since last upload.  Remove it.
                                dict.Remove(entityData.name.ToUpper());
                            }
                            else
                            {
                                // Changed.  Mark it for update
                                changeList.Add(entityData.name);
                            }
                        }

                        if (changeList.Count > 0)
                        {
                            // Changed rows are dropped here, after the loop, because the foreach
                            // cannot modify dataList while enumerating it.
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // The remaining keys are changed rows plus rows that exist only in the
                        // database.
                        DBList = db.macroeventids
                                    .Where(m => dict.Keys.Contains(m.name.ToUpper()))
                                    .OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        DBList = db.macroeventids.OrderBy(m => m.name).ToList();
                    }

                    // Merge
                    if (dataList != null && dataList.Count > 0)
                    {
                        DBList.AddRange(dataList);
                        // Sorted ignoring case, whereas the database query above ordered by name
                        // as the database compares it.
                        DBList.Sort((m1, m2) => string.Compare(m1.name, m2.name, ignoreCase: true));
                    }

                    // An empty result becomes null, which also leaves macros null.
                    return (DBList.Count > 0) ? DBList : null;
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
                throw;
            }

            return null;
        }

        /// <summary>
        /// Writes dataList to the database and returns whether any row was deleted or added (or
        /// would be, under simulation). Under OVERWRITE, unmatched remote rows are deleted; under
        /// RENAME, clashing local rows get a numeric suffix and are added beside the remote row;
        /// under any other option a clash replaces the remote row. Any exception is logged and
        /// swallowed, and the flag reached so far is returned.
        /// </summary>
        private bool SetEntityList(List<MacroEventIDTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore, int batchSize = 100)
        {
            Boolean taskChanged = false;

            try
            {
                // Clear the Rowversion object to prevent a not-null violation when inserting new entities
                dataList?.ForEach(m => m.RowVersion = null);

                using (var db = AAM_COPIA.GetDbContext(null))
                {
                    var remoteList = db.macroeventids.ToList();

                    // An empty list is only acted on under OVERWRITE; any other option returns
                    // true without touching the database.
                    if (dataList == null || dataList.Count == 0)
                    {
                        // No data: Delete everything on the remote
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            // Do nothing
                            return true;
                        }

                        if (!bSimulate)
                        {
                            db.Database.ExecuteSqlCommand($"DELETE FROM {GetSqlTableName()}");
                        }
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
                    }
                    else
                    {
                        // This filter compares names case-sensitively, while remote matching below
                        // ignores case.
                        if (names_to_restore != null) dataList.RemoveAll(m => !names_to_restore.Contains(m.name));


                        // Upper-case remote names, so RENAME can test for candidate suffix names
                        // without querying again.
                        Dictionary<String, DateTime> remoteDict = new Dictionary<String, DateTime>();
                        remoteList.ForEach(m => {
                            remoteDict[m.name.ToUpper()] = m.record_header.modify_time_utc;
                        });

                        Int32 nTotalcount = 0;

                        // Upper-case name maps to the previous name for a RENAME, or to an empty
                        // string for a row that replaces its remote copy; names not present are
                        // plain inserts.
                        Dictionary<String, String> renameDict = new Dictionary<String, String>();

                        foreach (MacroEventIDTable remote in remoteList)
                        {
                            bool deleteRemote = false;

                            MacroEventIDTable local = dataList.Where(m => String.Compare(m.name, remote.name, true) == 0).FirstOrDefault();

                            if (local == null)
                            {
                                // Does not exist locally, remove it.  However, can only do this when in remote override mode
                                deleteRemote = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(remote.name)));
                            }
                            else
                            {
                                if (local.record_header.modify_time_utc != remote.record_header.modify_time_utc)
                                {
                                    if (option == OmegaRestoreOption.RENAME)
                                    {
                                        // Clash. Need to rename local because of "Keep Both" option
                                        Int32 nAttach = 1;
                                        // Tries name_1, name_2 and so on until one is free both
                                        // remotely and locally; a local row named A clashing while
                                        // A_1 exists becomes A_2.
                                        while (true)
                                        {
                                            String attachedName = $"{local.name}_{nAttach}";
                                            if (!remoteDict.ContainsKey(attachedName.ToUpper()) && !dataList.Any(m => String.Compare(m.name, attachedName, true) == 0))
                                            {
                                                renameDict[attachedName.ToUpper()] = local.name;
                                                local.name = attachedName;
                                                break;
                                            }
                                            nAttach++;
                                        }
                                    }
                                    else
                                    {
                                        // Keyed by the local name, which equals the remote name
                                        // ignoring case, so the DELETE log below is suppressed and
                                        // the row is reported as UPDATE later.
                                        renameDict[local.name.ToUpper()] = string.Empty;
                                        deleteRemote = true;
                                    }
                                }
                                else
                                {
                                    // no change detected between the two entities
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, local.name, null);
                                    // An unchanged row is removed from dataList so the insert pass
                                    // never adds it again.
                                    dataList.Remove(local);
                                }
                            }

                            if (deleteRemote)
                            {
                                if (!renameDict.ContainsKey(remote.name.ToUpper())) funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, remote.name, null);
                                if (!bSimulate)
                                {
                                    db.macroeventids.Remove(remote);
                                    // Deletions are committed every batchSize rows (100 by
                                    // default) to bound the size of each save.
                                    if (++nTotalcount >= batchSize)
                                    {
                                        db.SaveChanges();
                                        nTotalcount = 0;
                                    }
                                }
                                taskChanged = true;
                            }
                        }

                        // Pending deletes are committed before any add, so a replaced row is gone
                        // before its local copy is added under the same name.
                        if (!bSimulate && nTotalcount > 0)
                        {
                            db.SaveChanges();
                            nTotalcount = 0;
                        }

                        foreach (MacroEventIDTable local in dataList)
                        {
                            // Under OVERWRITE, local rows keep their uuid; otherwise each added
                            // row gets a new one.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // A new GUID for imported the entities
                                local.uuid = Guid.NewGuid();
                            }
                            // The checksum is recalculated after any rename, so it covers the
                            // final name.
                            local.record_header.md5_checksum = local.calculateCheckSum();
                            local.RowVersion = null;

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The indexer throws when the name has no entry, and the catch
                                    // below treats that as an insert.
                                    String oldName = renameDict[local.name.ToUpper()];
                                    if (String.IsNullOrEmpty(oldName))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, local.name, null);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, local.name, oldName);
                                    }
                                }
                                catch
                                {
                                    // Name is not found in renameDict which means it is a pure add operation
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, local.name, null);
                                }
                            }

                            if (!bSimulate)
                            {
                                db.macroeventids.Add(local);
                                if (++nTotalcount >= batchSize)
                                {
                                    db.SaveChanges();
                                    nTotalcount = 0;
                                }
                            }
                            taskChanged = true;
                        }

                        // Under simulation nTotalcount never increases, so this final save only
                        // runs for real writes.
                        if (nTotalcount > 0)
                        {
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The error goes to the task log as well as the file log; the exception is not
                // rethrown, so callers only see the returned flag.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, exc.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }

            return taskChanged;
        }

        public override void SyncFromDatabase(Boolean bForced)
        {
            // A forced sync runs even when IsChanged reports no change.
            if (IsChanged(this) || bForced)
            {
                // Passing null when forced makes GetEntityList discard local rows and reload the
                // whole table.
                macros = GetEntityList(bForced ? null : macros);
            }
        }

        public override void SyncToDatabase(Boolean bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, Boolean bSimulate, List<String> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // The changed flag returned by SetEntityList is not used here.
                SetEntityList(macros, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
   }
}
