/*
 * Converts console layout records between the PELVATRA_FORECASTER_PERFVIEW_LAYOUT table and the
 * in-memory perfviewlayouts list, for export and restore. SyncFromDatabase fills the list through
 * GetEntityList, which reuses cached rows whose modify time still matches the database and reloads
 * the rest. SyncToDatabase passes the list to SetEntityList, which compares it with the stored
 * rows by case-insensitive key name and modify time, deleting and re-adding the rows that differ.
 * When subtype is set, both directions are limited to the single layout with that key name. Each
 * delete, skip, insert or update is reported through the supplied OmegaXferLogger callback.
 */
using DrareVel;
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;

using AOF_DAL;
using AOF_DATA;
using AOF_DATA.Models;

using log4net;

namespace AOFHelper.XferData
{
    public class PerfViewLayoutXferDataJson : AOFXferDataJson
    {
        /// <summary>
        /// Logger named after the declaring type; the fatal messages in GetEntityList and
        /// SetEntityList are written here.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Layout rows being moved; null or empty means "no records" to both sync directions.
        /// </summary>
        public List<PerfViewLayoutTable> perfviewlayouts { get; set; }

        public override string GetSqlTableName()
        {
            return "PELVATRA_FORECASTER_PERFVIEW_LAYOUT";
        }

        /// <summary>
        /// Builds a SQL condition string, not a full statement. With subtype "O'Neil" and a
        /// non-empty folder "X" the result is KEY_NAME = 'O''Neil' AND &lt;folder column&gt; = 'X'.
        /// Returns an empty string when neither subtype nor folder is set.
        /// </summary>
        protected override string GetChangeFilter()
        {
            string filter = string.Empty;

            if (!string.IsNullOrEmpty(subtype))
            {
                // Single quotes are doubled so the value stays one SQL string literal.
                filter = string.Format("KEY_NAME = '{0}'", subtype.Replace("'", "''"));
            }

            if (!String.IsNullOrEmpty(folder))
            {
                // " AND " is only inserted when the key-name clause already exists, so a
                // folder-only filter has no leading conjunction.
                if (!String.IsNullOrEmpty(filter))
                {
                    filter += " AND ";
                }

                // An empty folder path matches rows whose folder column is NULL instead of
                // comparing with an empty string.
                if (folder.IsEmptyFolderPath())
                {
                    filter += string.Format("{0} IS NULL", GetFolderColumnName());
                }
                else
                {
                    filter += string.Format("{1} = '{0}'", folder.Replace("'", "''"), GetFolderColumnName());
                }
            }

            return filter;
        }

        public override string GetCategory()
        {
            return "Console Layout";
        }

        /// <summary>
        /// Summarises each layout as an ImportObject of name plus modify metadata; if
        /// perfviewlayouts is null, objects is null rather than an empty list.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {   
            return new ImportSelection() 
            {
                objects = perfviewlayouts?.Select(m => (new ImportObject() 
                {
                    name = m.key_name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                })).ToList(),
            };
        }

        /// <summary>
        /// Refreshes a cached list against the database. Example: database A(t1), B(t2), C(t3);
        /// cached A(t1), B(t9), D. D is dropped because it is not stored, A matches and is kept
        /// from the cache, B differs and is reloaded, C is loaded. The result is A, B, C. Returns
        /// null when nothing is found. The passed list is modified in place.
        /// </summary>
        private List<PerfViewLayoutTable> GetEntityList(List<PerfViewLayoutTable> dataList)
        {
            try
            {
                using (var db = AOF_COPIA.GetDbContext())
                {
                    List<PerfViewLayoutTable> entityList;

                    if (dataList != null && dataList.Count > 0)
                    {
                        // Maps upper-cased key name to stored modify time; after the loop it holds
                        // only names that must be read from the database.
                        var dict = new Dictionary<string, DateTime>();
                        var names = db.perfviewlayouts.Select(m => new { name = m.key_name, modify_time_utc = m.record_header.modify_time_utc }).ToList();
                        // The subtype match here is case-insensitive and done in memory after
                        // loading all names.
                        if (!string.IsNullOrEmpty(subtype))
                        {
                            names = names.Where(m => string.Compare(m.name, subtype, true) == 0).ToList();
                        }

                        names.ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);

                        // Cached rows that no longer exist in the database are discarded.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.key_name.ToUpper()));

                        var changeList = new List<string>();
                        foreach (var data in dataList)
                        {
                            // Equal modify times mean the cached copy is current, so its name
                            // leaves dict and it is not reloaded.
                            if (dict[data.key_name.ToUpper()] == data.record_header.modify_time_utc)
                            {
                                dict.Remove(data.key_name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(data.key_name);
                            }
                        }

                        if (changeList.Count > 0)
                        {
                            // Changed rows are dropped from the cache because fresh copies come
                            // from the database query below.
                            dataList.RemoveAll(m => changeList.Contains(m.key_name));
                        }

                        entityList = db.perfviewlayouts.Where(m => dict.Keys.Contains(m.key_name.ToUpper())).OrderBy(m => m.key_name).ToList();
                    }
                    else if (!String.IsNullOrEmpty(subtype))
                    {
                        // Without a cache, only the row whose key name equals subtype is loaded.
                        entityList = db.perfviewlayouts.Where(m => m.key_name == subtype).ToList();
                    }
                    else
                    {
                        entityList = db.perfviewlayouts.OrderBy(m => m.key_name).ToList();
                    }

                    entityList.ForEach((PerfViewLayoutTable datastore) =>
                    {
                    });

                    // Cached unchanged rows are merged back and the combined list is re-sorted
                    // case-insensitively by key name.
                    if (dataList != null && dataList.Count > 0)
                    {
                        entityList.AddRange(dataList);
                        entityList.Sort((m1, m2) => String.Compare(m1.key_name, m2.key_name, true));
                    }

                    return entityList.Count > 0 ? entityList : null;
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // The exception is rethrown after logging, unlike SetEntityList which swallows it.
                throw;
            }
        }

        /// <summary>
        /// Applies dataList to the database. Stored rows missing from dataList are deleted only
        /// with OVERWRITE; rows whose modify time differs are deleted and re-added; identical rows
        /// are skipped. Writes are saved every batchSize operations, counting deletes and inserts
        /// together. With bSimulate, nothing is written but logging and the returned flag behave as
        /// if it were. Returns true when any row would change.
        /// </summary>
        private bool SetEntityList(List<PerfViewLayoutTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool modified = false;
            
            try
            {
                dataList?.ForEach((PerfViewLayoutTable m) =>
                {
                    // RowVersion is cleared before the rows are attached to the context.
                    m.RowVersion = null;
                });

                int cmdCount;

                using (var db = AOF_COPIA.GetDbContext())
                {
                    var entityList = db.perfviewlayouts.ToList();
                    if (!string.IsNullOrEmpty(subtype))
                    {
                        entityList = entityList.Where(m => String.Compare(m.key_name, subtype, true) == 0).ToList();
                    }

                    // An empty incoming list means every stored row (or the subtype row) goes, but
                    // only under OVERWRITE. Other options return true at once. This branch leaves
                    // modified false.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        // special case - wiping out all
                        //
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }

                        if (!bSimulate)
                        {
                            string sqlCommand = string.Format("DELETE FROM {0}", this.GetSqlTableName());
                            var parameters = new List<object>();
                            if (!String.IsNullOrEmpty(subtype))
                            {
                                // {0} is passed as a parameter by ExecuteSqlCommand, not formatted
                                // into the text.
                                sqlCommand += " WHERE KEY_NAME = {0}";
                                parameters.Add(subtype);
                            }

                            db.Database.ExecuteSqlCommand(sqlCommand, parameters.ToArray());
                        }
                        if (funcLogger != null)
                        {
                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
                        }
                    }
                    else
                    {
                        if (names_to_restore != null)
                        {
                            // The restore list is matched case-sensitively against key names.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.key_name));
                        }

                        var dict = new Dictionary<string, DateTime>();
                        entityList.ForEach(m => dict[m.key_name.ToUpper()] = m.record_header.modify_time_utc);

                            cmdCount = 0;

                            var outputDict = new Dictionary<string, string>();
                            foreach (var entity in entityList)
                            {
                                bool remove = false;
                                var data = dataList.Where(m => string.Compare(m.key_name, entity.key_name, true) == 0).FirstOrDefault();

                                if (data == null)
                                {
                                    // A stored row with no incoming match is only removed under
                                    // OVERWRITE and, if a restore list is given, only when the row
                                    // is named in it.
                                    remove = option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.key_name));
                                }
                                else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                                {
                                    // The reason is recorded so the later insert of this row is
                                    // logged as UPDATE, not INSERT.
                                    outputDict[data.key_name.ToUpper()] = string.Format("Modify time changed from {0} to {1}", entity.record_header.modify_time_utc, data.record_header.modify_time_utc);
                                    remove = true;
                                }
                                else
                                {
                                    if (funcLogger != null)
                                    {
                                        string displayName = data.key_name;
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, displayName, null);
                                    }

                                    // Identical rows are taken out of dataList so the insert loop
                                    // below does not add them again.
                                    dataList.Remove(data);
                                }
            
                                if (remove)
                                {
                                    // Changed rows get no DELETE entry, since their UPDATE entry
                                    // is logged when they are re-added.
                                    if (!outputDict.ContainsKey(entity.key_name.ToUpper()))
                                    {
                                        if (funcLogger != null)
                                        {
                                            string displayName = entity.key_name;
                                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, displayName, null);
                                        }
                                    }

                                    if (!bSimulate)
                                    {
                                        db.perfviewlayouts.Remove(entity);

                                        cmdCount++;
                                        // Saving in batches limits how many pending changes the
                                        // context holds.
                                        if (cmdCount >= batchSize)
                                        {
                                            db.SaveChanges();
                                            cmdCount = 0;
                                        }
                                    }

                                    modified = true;
                                }
                            }

                            // At this point dataList holds only new rows and changed rows that
                            // were just deleted.
                            foreach (var data in dataList)
                            {
                                if (option != OmegaRestoreOption.OVERWRITE)
                                {
                                    // Outside OVERWRITE, inserted rows get a fresh uuid.
                                    data.uuid = Guid.NewGuid();
                                }

                                // The checksum is recomputed from the row before saving.
                                data.record_header.md5_checksum = data.calculateCheckSum();
                                data.RowVersion = null;

                                if (funcLogger != null)
                                {
                                    try
                                    {
                                        // New rows have no entry in outputDict, so the indexer
                                        // throws and the catch below logs them as INSERT; changed
                                        // rows are logged as UPDATE with their reason.
                                        string reason = outputDict[data.key_name.ToUpper()];
                                        if (string.IsNullOrEmpty(reason))
                                        {
                                            if (funcLogger != null)
                                            {
                                                string displayName = data.key_name;
                                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, displayName, null);
                                            }
                                        }
                                        else
                                        {
                                            if (funcLogger != null)
                                            {
                                                string displayName = data.key_name;
                                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, displayName, reason);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        if (funcLogger != null)
                                        {
                                            string displayName = data.key_name;
                                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, displayName, null);
                                        }
                                    }
                                }

                                if (!bSimulate)
                                {
                                    db.perfviewlayouts.Add(data);

                                    cmdCount++;
                                    if (cmdCount >= batchSize)
                                    {
                                        db.SaveChanges();
                                        cmdCount = 0;
                                    }
                                }

                                modified = true;
                            }

                            // Saves the last partial batch.
                            if (cmdCount > 0)
                            {
                                db.SaveChanges();
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and logged but not rethrown. Batches already saved stay
                // committed, while unsaved changes are lost when the context is disposed.
                if (funcLogger != null)
                {
                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                }

                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return modified;
        }

        /// <summary>
        /// A forced sync passes null, so the list is fully reloaded instead of refreshed against
        /// the cache.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            string filter;
            GetSqlType(out filter);

            if (IsChanged(this) || bForced)
            {
                perfviewlayouts = GetEntityList(bForced ? null : perfviewlayouts);
            }
        }

        /// <summary>
        /// Pushes the current list with the default batch size of 100; the modified flag from
        /// SetEntityList is not used.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            string filter;
            GetSqlType(out filter);

            if (IsChanged(this) || bForced)
            {
                SetEntityList(perfviewlayouts, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
