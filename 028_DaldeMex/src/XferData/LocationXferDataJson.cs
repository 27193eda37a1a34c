/*
 * Moves Location records between an in-memory list, which the base class serializes, and the
 * omegalocations set of the database context. SyncFromDatabase fills the list through
 * GetEntityList: incoming entries whose modify time matches the database are kept, and every other
 * row is reloaded from the database. SyncToDatabase passes the list to SetEntityList, which
 * compares names case-insensitively and compares modify times to decide whether to delete, rename
 * or skip each row, then inserts whatever incoming records remain. Both paths run only when the
 * base class reports a change or the caller forces them, and both edit the locations list in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Data.Entity;

using log4net;

using DrareVel;
using RalriTor;
using RalriTor.Helper;

using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;
using ZalriLix;

namespace DaldeMex.XferData
{
    // ----------------------------------------------------------------------------------------
    public class LocationXferDataJson : CommonXferDataJson
    {
        // ----------------------------------------------------------------------------------------
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // ----------------------------------------------------------------------------------------
        public List<OmegaLocationTable> locations { get; set; }

        // ----------------------------------------------------------------------------------------
        public override string GetSqlTableName()
        {
            // Also used verbatim in the raw DELETE statement that SetEntityList runs when an
            // OVERWRITE restore arrives with no records.
            return "VALNEVO_OMEGA_LOCATION";
        }

        // ----------------------------------------------------------------------------------------
        public override string GetCategory()
        {
            // Passed as the category to every funcLogger call, so audit entries from this class
            // are grouped under it.
            return "Location";
        }

        // ----------------------------------------------------------------------------------------
        public override ImportSelection GetDataRecords()
        {
            // The null-conditional leaves objects null, not empty, when locations is null; each
            // summary reads record_header, so every entry needs one.
            return new ImportSelection()
            {
                objects = locations?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
            };
        }

        // ----------------------------------------------------------------------------------------
        private List<OmegaLocationTable> GetEntityList(List<OmegaLocationTable> dataList)
        {
            try
            {
                // The context lives only for this call and is disposed before the list is
                // returned.
                using (ArgentGSO_DataContext Context = PelvatraGSO_COPIA.GetDbContext())
                {
                    List<OmegaLocationTable> odslist;

                    // Example: the database has A(t1), B(t2) and C(t3); incoming is a(t1), B(t9)
                    // and D(t4). D is dropped as unknown. a has the same time, so A leaves the
                    // dictionary. B differs, so it is dropped from the incoming list. The query
                    // then loads B and C from the database, a is appended, and the sorted result
                    // is a, B, C.
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Need to remove:
                        //  1. The ones that does not exist in database
                        //  2. The ones in the database which are the same as incoming 

                        // First create a dictionary of existing entries in database indexed by name
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Keys are upper-cased so that matching ignores case; if two database
                        // names differ only in case, the later one overwrites the earlier time.
                        Context.omegalocations.Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);

                        // Then eliminate the ones that does not exist
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                        // Eliminate the ones which does not change
                        List<string> changeList = new List<string>();

                        // After the RemoveAll above, every incoming name has a key in dict when
                        // this loop starts.
                        foreach (OmegaLocationTable m in dataList)
                        {
                            // Equal times mean the incoming copy is kept and the database row is
                            // not reloaded; a different time means the incoming copy is replaced
                            // by the database row.
                            if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                            {
                                dict.Remove(m.name.ToUpper());
                            }
                            else
                            {
                                // changeList keeps the original-case names, and the RemoveAll that
                                // uses it compares them exactly.
                                changeList.Add(m.name);
                            }
                        }

                        // Remove the same time ones from both entity list and datalist
                        if (changeList.Count > 0)
                        {
                            // Remove from entity list
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // Remaining ones are entity list
                        odslist = Context.omegalocations.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        // Nothing to reference, all in database
                        odslist = Context.omegalocations.OrderBy(m => m.name).ToList();
                    }

                    // Runs only on rows loaded from the database, before the kept incoming entries
                    // are appended. Each preference engine's parent link is cleared, and an empty
                    // collection becomes null.
                    odslist.ForEach(location =>
                    {
                        // simplfly preference engine
                        if (location.omegalocationpreferengines != null && location.omegalocationpreferengines.Count() > 0)
                        {
                            // Copying to a list before clearing parent replaces the loaded
                            // collection with a plain list.
                            var preferengines = location.omegalocationpreferengines.ToList();
                            preferengines.ForEach(m => m.parent = null);
                            location.omegalocationpreferengines = preferengines;
                        }
                        else
                        {
                            location.omegalocationpreferengines = null;
                        }
                    });

                    // Need to incorporate the customized ones added in dataList
                    if (dataList != null && dataList.Count > 0)
                    {
                        // The appended entries are the incoming ones whose time matched, so they
                        // keep their own content instead of the database copy.
                        odslist.AddRange(dataList);
                        // The combined list is sorted again, ignoring case, because the appended
                        // entries were not part of the ordered query.
                        odslist.Sort((m1, m2) => { return string.Compare(m1.name, m2.name, true); });
                    }

                    // An empty result becomes null, so callers see null rather than an empty list.
                    return odslist.Count > 0 ? odslist : null;
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                // Rethrows after logging; in SyncFromDatabase the assignment then never happens,
                // so locations keeps its previous value.
                throw;
            }
        }

        // ----------------------------------------------------------------------------------------
        private bool SetEntityList(List<OmegaLocationTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            // Set whenever a row is deleted or an incoming record is processed for insert, in
            // simulate mode too, so it reports what would change.
            bool bChanged = false;

            try
            {
                // Avoid duplicate modify files
                dataList?.ForEach(m => m.RowVersion = null);

                using (ArgentGSO_DataContext Context = PelvatraGSO_COPIA.GetDbContext())
                {
                    // The whole table is loaded once; it provides the rows compared below and the
                    // source of the name dictionary.
                    List<OmegaLocationTable> allOdsList = Context.omegalocations.ToList();

                    if (dataList == null || dataList.Count <= 0)
                    {
                        // With no incoming records only OVERWRITE does anything; every other
                        // option returns at once without touching the database.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }

                        if (!bSimulate)
                        {
                            // Raw SQL clears the table directly, outside the context's change
                            // tracking.
                            Context.Database.ExecuteSqlCommand($"DELETE FROM {GetSqlTableName()}");
                        }

                        // Notify deletion of all
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }

                    else
                    {
                        if (names_to_restore != null)
                        {
                            // This filter compares names exactly, while the matching against the
                            // database below ignores case.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }

                        // First create a dictionary for source entries
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        allOdsList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                        int batchCounter = 0;

                        // An empty value marks an incoming record that replaces a database row
                        // under the same name. A non-empty value is the name a renamed record had
                        // before. Names with no entry are later logged as inserts.
                        Dictionary<string, string> renameMapper = new Dictionary<string, string>(); // (ToUpper(source_name), target_name)

                        // First delete those which are replaced by different time source
                        foreach (OmegaLocationTable template in allOdsList)
                        {
                            bool bRemoveAll = false;

                            // Takes the first incoming record whose name equals the database name,
                            // ignoring case.
                            OmegaLocationTable entity = dataList.Where(m => string.Compare(m.name, template.name, true) == 0).FirstOrDefault();
                            if (entity == null)
                            {
                                // Not found: Scenario #1

                                bRemoveAll = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(template.name)));
                            }

                            // Different source time
                            else if (entity.record_header.modify_time_utc != template.record_header.modify_time_utc)
                            {
                                // Found, Different: Scenario #2

                                // In case of merge rename, rename incoming names in dataList 
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    // Find a replacement name
                                    int idx = 1;

                                    string strReplacementName;
                                    while (true)
                                    {
                                        // Example: incoming Main has a different time from
                                        // database Main, and Main_1 already exists. idx 1 gives
                                        // Main_1, which is in dict, so idx 2 gives Main_2, which
                                        // is recorded as mapping back to Main.
                                        strReplacementName = string.Format("{0}_{1}", entity.name, idx);
                                        // The candidate must be free both in the database and
                                        // among the incoming names, so the renamed record collides
                                        // with neither.
                                        if (!dict.ContainsKey(strReplacementName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, strReplacementName, true) == 0))
                                        {
                                            // Record the change of name
                                            renameMapper[strReplacementName.ToUpper()] = entity.name;

                                            entity.name = strReplacementName;
                                            break;
                                        }

                                        // Keep searching...
                                        idx++;
                                    }
                                }

                                // in case of merge overwrite, delete the one in the database
                                else
                                {
                                    // No replacement name
                                    renameMapper[entity.name.ToUpper()] = string.Empty;

                                    // Every option other than RENAME takes this branch, so the
                                    // database row is deleted and the incoming record is inserted
                                    // in its place.
                                    bRemoveAll = true;
                                }
                            }

                            // Same time
                            else
                            {
                                // Delete the same ones in original dataList: Scenario #3

                                // No change, Notify audit log
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, entity.name);

                                // Don't need to overwrite
                                dataList.Remove(entity);
                            }

                            if (bRemoveAll)
                            {
                                // Notify audit log
                                if (!renameMapper.ContainsKey(template.name.ToUpper()))
                                {
                                    // Rows being replaced have an entry in renameMapper and are
                                    // logged later as UPDATE instead of DELETE.
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, template.name);
                                }

                                if (!bSimulate)
                                {
                                    // Remove old
                                    Context.omegalocations.Remove(template);

                                    // Batch save
                                    batchCounter++;
                                    // Saves after every batchSize deletions; each SaveChanges
                                    // commits on its own, so earlier batches stay saved if a later
                                    // step throws.
                                    if (batchCounter >= batchSize)
                                    {
                                        Context.SaveChanges();
                                        batchCounter = 0;
                                    }
                                }

                                bChanged = true;
                            }
                        }
                        // Flushes the remaining deletions before inserts start, so a replaced row
                        // is gone before its successor with the same name is added.
                        if (!bSimulate && batchCounter > 0)
                        {
                            Context.SaveChanges();
                            batchCounter = 0;
                        }

                        // Then add ones in source but not in the original data sheet as well as the modified one: Scenario #2
                        foreach (OmegaLocationTable data in dataList)
                        {
                            // Need to assign new database entity
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // Assign new uuid to avoid overwrite --- will override the existing entity in duplication mode
                                data.uuid = Guid.NewGuid();

                                // For options other than OVERWRITE, the record and its engines get
                                // new uuids, and each engine's mother_uuid points to the record's
                                // new uuid so they stay attached to it.
                                var preferengines = data.omegalocationpreferengines;
                                if (preferengines != null)
                                {
                                    preferengines.ToList().ForEach(m => {
                                        m.uuid = Guid.NewGuid();

                                        // Dangling from old tag
                                        m.mother_uuid = data.uuid;
                                    });
                                }
                            }

                            // Re-calculate check-sum
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;

                            // Notify log
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The indexer throws KeyNotFoundException for names not in
                                    // renameMapper, and the catch below turns that into an INSERT
                                    // entry. A renamed record is found under its new name.
                                    string oldName = renameMapper[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(oldName))
                                    {
                                        // Replaced one
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                    }
                                    else
                                    {
                                        // Rename
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, oldName);
                                    }
                                }
                                catch
                                {
                                    // Forced New
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                                }
                            }

                            // In simulate mode nothing is added, but the audit entries above are
                            // still written.
                            if (!bSimulate)
                            {
                                Context.omegalocations.Add(data);

                                // Batch save
                                batchCounter++;
                                if (batchCounter >= batchSize)
                                {
                                    Context.SaveChanges();
                                    batchCounter = 0;
                                }
                            }

                            bChanged = true;
                        }

                        // batchCounter only grows when not simulating, so this final save needs no
                        // separate simulate check.
                        if (batchCounter > 0)
                        {
                            Context.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors go to the audit logger and the log but are not rethrown. The method
                // returns bChanged as it stood at the failure, and batches already saved remain in
                // the database.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, e.ExceptionSimpleToString());

                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return bChanged;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            GetSqlType(out string strSqlType);

            if (base.IsChanged(this) || bForced)
            {
                // A forced sync passes null, so GetEntityList reloads the whole table; otherwise
                // the current list is trimmed in place and merged with database rows.
                locations = GetEntityList(bForced ? null : locations);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            GetSqlType(out string strSqlType);

            if (base.IsChanged(this) || bForced)
            {
                // SetEntityList edits locations in place: skipped entries are removed, renamed
                // ones carry their new names, and non-OVERWRITE restores assign new uuids. Saves
                // use the default batch size of 100.
                SetEntityList(locations, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
