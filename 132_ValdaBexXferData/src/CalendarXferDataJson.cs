/*
 * Keeps an in-memory list of calendar rows in step with the VALNEVO_CALENDAR table through an
 * Entity Framework context, in both directions. SyncFromDatabase refreshes the list through
 * GetEntityList, which keeps unchanged in-memory rows and reloads the rest. SyncToDatabase writes
 * the list back through SetEntityList, which deletes, renames, skips or inserts rows depending on
 * modify times and the restore option. Each pass is gated by IsChanged(this) unless forced. Name
 * matching is case-insensitive throughout, using upper-cased names as dictionary keys.
 */
using ValdaBex.DataSync;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using CAL_DATA;
using CAL_DATA.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace ValdaBex.XferData
{
    public class CalendarXferDataJson : PelvatraCalendarXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The transferred rows; null or empty means no data, which GetEntityList and SetEntityList
        /// each treat as a special case.
        /// </summary>
        public List<CalendarTable> calendars { get; set; }

        public override string GetSqlTableName()
        {
            return "VALNEVO_CALENDAR";
        }

        public override string GetCategory()
        {
            return "Calendar";
        }

        /// <summary>
        /// Projects each calendar to its name and record-header audit fields; if calendars is null,
        /// objects is null rather than an empty list.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            return new ImportSelection()
            {
                objects = calendars?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                })?.ToList()
            };
        }

        /// <summary>
        /// Returns the database view of the calendars, reusing incoming objects whose modify time
        /// still matches the stored row, or null when no rows result.
        /// </summary>
        private List<CalendarTable> GetEntityList(List<CalendarTable> dataList)
        {
            try
            {
                using (CAL_DataContext db = CAL_DAL.CAL_COPIA.GetDbContext())
                {
                    List<CalendarTable> entityList;

                    if (dataList != null && dataList.Count > 0)
                    {
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Maps each stored upper-cased name to its modify time; a later row with
                        // the same name in another case overwrites the earlier one.
                        db.calendars.Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        // Incoming rows with no stored counterpart are dropped, since they no
                        // longer exist in the database.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();
                        foreach (var m in dataList)
                        {
                            // A matching time removes the name from dict, so afterwards dict holds
                            // only names that must be reloaded: changed rows and rows absent from
                            // dataList.
                            if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                            {
                                dict.Remove(m.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(m.name);
                            }
                        }

                        // Changed rows are dropped from dataList so their fresh copies from the
                        // query below replace them.
                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // Example: stored A(t1), B(t2), C(t3) and incoming A(t1), B(t9), D(t4): D
                        // is dropped, A is kept, B is changed, and this loads B and C, giving A,
                        // B, C after the merge.
                        entityList = db.calendars.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        // With no incoming list, everything is loaded fresh.
                        entityList = db.calendars.OrderBy(m => m.name).ToList();
                    }

                    if (dataList != null && dataList.Count > 0)
                    {
                        entityList.AddRange(dataList);
                        // The merged list is re-sorted case-insensitively because the kept rows
                        // were appended after the ordered query results.
                        entityList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }

                    return entityList.Count > 0 ? entityList : null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown, so callers see the exception.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Applies the incoming rows to the table and returns whether anything was or would be
        /// changed; bSimulate runs the same decisions and logging without writing. Changes are
        /// saved every batchSize operations.
        /// </summary>
        private bool SetEntityList(List<CalendarTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bChanged = false;

            try
            {
                // RowVersion is cleared so the rows can be added as new entities.
                dataList?.ForEach(m => m.RowVersion = null);

                using (CAL_DataContext db = CAL_DAL.CAL_COPIA.GetDbContext())
                {
                    List<CalendarTable> entityList = db.calendars.ToList();

                    if (dataList == null || dataList.Count <= 0)
                    {
                        // An empty incoming list only clears the table under OVERWRITE; otherwise
                        // it returns true without touching anything.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }

                        if (!bSimulate)
                        {
                            // Raw SQL removes all rows at once; bChanged stays false on this path.
                            db.Database.ExecuteSqlCommand(String.Format("DELETE FROM {0}", GetSqlTableName()));
                        }

                        if (funcLogger != null)
                        {
                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
                        }
                    }
                    else
                    {
                        //if name_to_restore is defined, we will only restore those entities
                        if (names_to_restore != null)
                        {
                            // The names_to_restore filter is case-sensitive, unlike the matching
                            // below.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }

                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        entityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                        int iBatch = 0;
                        Dictionary<string, string> backupList = new Dictionary<string, string>();

                        foreach (var entity in entityList)
                        {
                            bool bAdded = false;
                            // Each stored row is matched against the incoming rows
                            // case-insensitively.
                            var newEntity = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();

                            if (newEntity == null)
                            {
                                // A stored row missing from the incoming list is deleted only
                                // under OVERWRITE and, when a restore list is given, only if it
                                // names that row.
                                bAdded = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            }
                            else if (newEntity.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    int index = 1;

                                    while (true)
                                    {
                                        string newName = String.Format("{0}_{1}", newEntity.name, index);

                                        // Example: stored "Work", "Work_1" and a newer incoming
                                        // "Work": _1 is taken, so the incoming row becomes
                                        // "Work_2" and the stored "Work" stays.
                                        if (!dict.ContainsKey(newName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, newName, true) == 0))
                                        {
                                            // The key is the new name and the value is the
                                            // original, so the insert loop can log a RENAME.
                                            backupList[newName.ToUpper()] = newEntity.name;
                                            newEntity.name = newName;
                                            break;
                                        }

                                        index++;
                                    }
                                }
                                else
                                {
                                    // An empty value marks the stored row as replaced, so its
                                    // deletion is logged later as an UPDATE rather than a DELETE.
                                    backupList[newEntity.name.ToUpper()] = String.Empty;
                                    bAdded = true;
                                }
                            }
                            else
                            {
                                if (funcLogger != null)
                                {
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, newEntity.name, null);
                                }

                                // Identical rows are skipped and left out of the insert loop.
                                dataList.Remove(newEntity);
                            }


                            // bAdded here means the stored row is removed.
                            if (bAdded)
                            {
                                // A DELETE is logged only for rows that no incoming row replaces.
                                if (!backupList.ContainsKey(entity.name.ToUpper()))
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                    }
                                }

                                if (!bSimulate)
                                {
                                    db.calendars.Remove(entity);
                                    iBatch++;

                                    if (iBatch >= batchSize)
                                    {
                                        db.SaveChanges();
                                        iBatch = 0;
                                    }
                                }

                                bChanged = true;
                            }
                        }

                        // Deletions are flushed before inserts so a replacement with the same name
                        // is added after its predecessor is gone.
                        if (!bSimulate && iBatch > 0)
                        {
                            db.SaveChanges();
                            iBatch = 0;
                        }

                        foreach (CalendarTable newEntity in dataList)
                        {
                            // Outside OVERWRITE, inserted rows get fresh uuids.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                newEntity.uuid = Guid.NewGuid();
                            }

                            // The checksum is recomputed, since the name may have changed by
                            // renaming.
                            newEntity.record_header.md5_checksum = newEntity.calculateCheckSum();
                            newEntity.RowVersion = null;

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The lookup result picks the log entry: a missing key throws
                                    // and is caught below as an INSERT, an empty value is an
                                    // UPDATE, and a stored original name is a RENAME.
                                    string backupName = backupList[newEntity.name.ToUpper()];

                                    if (string.IsNullOrEmpty(backupName))
                                    {
                                        if (funcLogger != null)
                                        {
                                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, newEntity.name, null);
                                        }
                                    }
                                    else
                                    {
                                        if (funcLogger != null)
                                        {
                                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, newEntity.name, backupName);
                                        }
                                    }
                                }
                                catch
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, newEntity.name, null);
                                    }
                                }
                            }


                            if (!bSimulate)
                            {
                                db.calendars.Add(newEntity);
                                iBatch++;

                                if (iBatch >= batchSize)
                                {
                                    db.SaveChanges();
                                    iBatch = 0;
                                }
                            }

                            bChanged = true;
                        }

                        // In simulation iBatch is never incremented, so nothing is saved here.
                        if (iBatch > 0)
                        {
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and logged but not rethrown; batches already saved stay in
                // the database, and bChanged reflects the work up to the failure.
                if (funcLogger != null)
                {
                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                }

                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bChanged;
        }

        /// <summary>
        /// A forced sync passes null, so GetEntityList reloads every row instead of reusing the
        /// current list.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            string sqlType;

            GetSqlType(out sqlType);

            if (IsChanged(this) || bForced)
            {
                calendars = GetEntityList(bForced ? null : calendars);
            }
        }

        /// <summary>
        /// Writes the current list to the table with the default batch size of 100 when the data
        /// has changed or bForced is set.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            string sqlType;

            GetSqlType(out sqlType);

            if (IsChanged(this) || bForced)
            {
                SetEntityList(calendars, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
