/*
 * Moves archive repository rows between the database and an in-memory list, as one category of a
 * JSON transfer. SyncFromDatabase fills repositories through GetEntityList, and GetDataRecords
 * summarises that list as name and modify-stamp records. SyncToDatabase passes the same list to
 * SetEntityList, which deletes, skips, renames or inserts rows by the chosen restore option. Both
 * sync methods edit repositories in place: they remove entries and may rename them, so the list's
 * content after a sync differs from what was loaded. GetSqlType also sets the inherited schema
 * field as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using log4net;

namespace AlbeRia
{
    public class OmegaArchiveRepositoryXferDataJson : OmegaXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the transfer payload. GetEntityList and SetEntityList both remove items from it,
        /// and the rename path changes item names, so it is not a stable snapshot across sync
        /// calls.
        /// </summary>
        public List<NorveNex.Models.ArchiveRepositoryTable> repositories { get; set; }

        /***************************************
         * Helper Methods
         ***************************************/

        public override SQLType GetSqlType(out string connectionString)
        {
            // Both the connection string and the database type come from the same source, so
            // schema and connection always describe one database.
            connectionString = MivoVio.PelvatraSIEM_COPIA.GetConnectionString();
            // The stored type number is converted with SQLServer as the extra argument. The switch
            // below then chooses the schema: SQLite and SQL Server Compact get none, and any other
            // type gets dbo.
            SQLType sqlType = MivoVio.PelvatraSIEM_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            switch (sqlType)
            {
                case SQLType.SQLite:
                case SQLType.SQLServerCompact:
                    this.schema = string.Empty;
                    break;
                default:
                    this.schema = "dbo";
                    break;
            }
            return (sqlType);
        }

        public override string GetSqlTableName()
        {
            return ("VALNEVO_SIEM_ARCHIVE_REPOSITORY");
        }

        public override string GetCategory()
        {
            return ("Repository");
        }

        public override ImportSelection GetDataRecords()
        {
            // If repositories is null, the null-conditional leaves objects null rather than an
            // empty list.
            ImportSelection records = new ImportSelection();

            // Only the name and the four record_header modify fields are projected, so callers can
            // compare versions without the full rows.
            records.objects = this.repositories?.Select(
                m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }
                ).ToList();

            return (records);
        }

        /// <summary>
        /// Returns database rows merged with the still-valid part of dataList, sorted by name, or
        /// null if nothing results. Example: the database has A at t1 and B at t2, and dataList has
        /// A at t1, B at t3 and C. C is dropped because it is not in the database. A matches and
        /// keeps the in-memory copy. B differs, so its database row is reloaded. The result is A
        /// (from the list) and B (from the database).
        /// </summary>
        private List<NorveNex.Models.ArchiveRepositoryTable> GetEntityList(List<NorveNex.Models.ArchiveRepositoryTable> dataList)
        {
            /***************************************
             * Create list of repositories in the database
             *   that are equal to or newer than the modify_date
             *   in dataList
             ***************************************/
            try
            {
                using (var ctx = MivoVio.PelvatraSIEM_COPIA.GetDbContext())
                {
                    List<NorveNex.Models.ArchiveRepositoryTable> retList;
                    if ((dataList != null) && (dataList.Count > 0))
                    {
                        // Keys are upper-cased names, so every lookup against dict is
                        // case-insensitive.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();   // repository name to modified time

                        // There are three folder scopes: an empty folder means the whole table,
                        // IsEmptyFolderPath means rows whose folderPath is null, and anything else
                        // means an exact folderPath match.
                        if (string.IsNullOrEmpty(this.folder))
                        {
                            ctx.archiverepositorys.Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m =>
                            {
                                dict[m.name.ToUpper()] = m.modify_time_utc;
                            });
                        }
                        else if (this.folder.IsEmptyFolderPath())
                        {
                            ctx.archiverepositorys.Where(m => m.folderPath == null).Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m =>
                            {
                                dict[m.name.ToUpper()] = m.modify_time_utc;
                            });
                        }
                        else
                        {
                            ctx.archiverepositorys.Where(m => m.folderPath == this.folder).Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m =>
                            {
                                dict[m.name.ToUpper()] = m.modify_time_utc;
                            });
                        }

                        // This edits the caller's list in place: any entry with no database row in
                        // the current folder scope is discarded.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                        List<string> changeList = new List<string>();
                        foreach (var m in dataList)
                        {
                            // Only exact equality of modify_time_utc counts as unchanged. Any
                            // other difference, newer or older, marks the name for reload.
                            if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                            {
                                // Unchanged, remove it from the dictionary
                                dict.Remove(m.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(m.name);
                            }
                        }
                        
                        // After this step dataList keeps only unchanged entries, and dict keeps
                        // only the names whose database copy must be returned.
                        if (changeList.Count > 0)
                        {
                            // datalist includes all that we're going to restore -- we don't want to include newer ones
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // Names are compared upper-cased against dict's keys. The query is not
                        // filtered by folder here, because dict was already built from the
                        // folder-scoped rows.
                        retList = ctx.archiverepositorys.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else if (string.IsNullOrEmpty(this.folder))
                    {
                        // A null or empty dataList, including the forced path from
                        // SyncFromDatabase, loads every row in scope with nothing merged.
                        retList = ctx.archiverepositorys.OrderBy(m => m.name).ToList();
                    }
                    else if (this.folder.IsEmptyFolderPath())
                    {
                        retList = ctx.archiverepositorys.Where(m => m.folderPath == null).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        retList = ctx.archiverepositorys.Where(m => m.folderPath == this.folder).OrderBy(m => m.name).ToList();
                    }
                    /***************************************
                     * DO NOT REMOVE THIS -- it loads all LongStream's
                     ***************************************/
                    retList.ForEach(report => {/**/});

                    if ((dataList != null) && (dataList.Count > 0))
                    {
                        // The unchanged in-memory entries are appended and the list is re-sorted
                        // case-insensitively. The database query's OrderBy alone would not place
                        // the appended items correctly.
                        retList.AddRange(dataList);
                        retList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }

                    // An empty result becomes null, so callers see null rather than an empty list.
                    return (retList.Count > 0) ? retList : null;
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                // The error is logged twice, with message and stack trace, and then rethrown, so
                // SyncFromDatabase does not replace repositories when the load fails.
                throw;
            }
        }

        /// <summary>
        /// Applies dataList to the whole table, not limited by folder. It returns true if any
        /// delete or insert was performed or simulated. Deletes and adds share one batchNum
        /// counter: SaveChanges runs each time batchSize operations are pending, and once more at
        /// the end for any remainder.
        /// </summary>
        private bool SetEntityList(List<NorveNex.Models.ArchiveRepositoryTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bRet = false;
            try
            {
                // Clearing RowVersion on incoming entities keeps their concurrency tokens from
                // being applied to the rows that get added.
                dataList?.ForEach(m => m.RowVersion = null);
                using (var ctx = MivoVio.PelvatraSIEM_COPIA.GetDbContext())
                {
                    int batchNum = 0;
                    List<NorveNex.Models.ArchiveRepositoryTable> entityList = ctx.archiverepositorys.ToList();

                    // With no incoming data, only OVERWRITE acts. It empties the table with raw
                    // SQL, or only logs the delete when simulating. Every other option returns
                    // true without touching anything.
                    if ((dataList == null) || (dataList.Count <= 0))
                    {
                        /**
                         * No data provided, delete the entire contents
                         * 
                         **/
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return (true);
                        }
                        if (!bSimulate)
                        {
                            ctx.Database.ExecuteSqlCommand(string.Format("DELETE FROM {0}", GetSqlTableName()));
                        }
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }
                    else
                    {
                        if (names_to_restore != null)
                        {
                            // The filter is an exact, case-sensitive name match, unlike the
                            // case-insensitive matching used for collisions below.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }

                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();   // repository name to modified time
                        // This lookup of existing names is used by the rename search to avoid
                        // every name already in the table.
                        entityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc); // create a lookup

                        batchNum = 0;
                        Dictionary<string, string> renames = new Dictionary<string, string>();
                        foreach (var m in entityList)
                        {
                            bool bDelete = false;
                            // Incoming and existing rows are paired by a case-insensitive name
                            // comparison.
                            var entity = dataList.Where(c => string.Compare(c.name, m.name, true) == 0).FirstOrDefault();
                            if (entity == null)
                            {
                                // An existing row with no incoming counterpart is deleted only
                                // under OVERWRITE. When a filter list is given, its name must also
                                // be in that list.
                                bDelete = (option == OmegaRestoreOption.OVERWRITE) && (names_to_restore == null || names_to_restore.Contains(m.name));
                            }
                            else if (entity.record_header.modify_time_utc != m.record_header.modify_time_utc)
                            {
                                /// deal with collisions and create new name
                                ///   This loop will terminate assuming infinite positive integer space
                                ///   and that there are not a infinite number of existing entries or duplicates
                                /// 

                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    /***************************************
                                     * Rename the incoming one to avoid a collision with the existing
                                     ***************************************/
                                    for (int i = 1; ; i++)
                                    {
                                        // Example: incoming "Alpha" collides with an existing
                                        // "Alpha" that has a different time, so "Alpha_1" is
                                        // tried. If the table or the incoming list already has
                                        // "ALPHA_1" in any case, "Alpha_2" is tried next, and so
                                        // on.
                                        string temp_name = string.Format("{0}_{1}", entity.name, i);
                                        if (!dict.ContainsKey(temp_name.ToUpper()) && !dataList.Any(c => string.Compare(c.name, temp_name, true) == 0))
                                        {
                                            // The entry is keyed by the new upper-cased name and
                                            // holds the original name. The insert loop uses it to
                                            // log a RENAME of the new name from the old one.
                                            renames[temp_name.ToUpper()] = entity.name;
                                            entity.name = temp_name;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    /***************************************
                                     * Overwrite the existing
                                     ***************************************/
                                    /***************************************
                                     * Add a bogus name to force the name change
                                     ***************************************/
                                    renames[m.name.ToUpper()] = string.Empty;
                                    // For any option other than RENAME, the existing row is
                                    // deleted and the incoming one is inserted later under the
                                    // same name. The empty renames entry suppresses the DELETE log
                                    // line here and makes the insert log as UPDATE.
                                    bDelete = true;
                                }
                            }
                            else
                            {
                                /***************************************
                                 * Same record ... do nothing
                                 **/
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, entity.name);
                                // Removing the matched entity from dataList keeps an identical
                                // record from being added again in the insert loop.
                                dataList.Remove(entity);
                            }
                            if (bDelete)
                            {
                                if (!renames.ContainsKey(m.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, m.name);
                                }
                                if (!bSimulate)
                                {
                                    // The row is marked for removal only if bSimulate is false.
                                    // Under simulation bRet is still set, so a dry run reports the
                                    // same result as a real one.
                                    ctx.archiverepositorys.Remove(m);
                                    batchNum++;
                                    if (batchNum >= batchSize)
                                    {
                                        ctx.SaveChanges();
                                        batchNum = 0;
                                    }
                                }
                                bRet = true;
                            }
                        }

                        foreach (var m in dataList)
                        {
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // Outside OVERWRITE, each inserted row gets a fresh uuid.
                                // Overwrite keeps the incoming uuid, since its existing
                                // counterpart has been deleted.
                                m.uuid = Guid.NewGuid();
                            }
                            // The checksum is recomputed after any rename, so it reflects the name
                            // actually stored.
                            m.record_header.md5_checksum = m.calculateCheckSum();
                            m.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // Indexing throws for a name with no renames entry. The catch
                                    // below uses that to log the record as a plain INSERT.
                                    string rename = renames[m.name.ToUpper()];
                                    if (string.IsNullOrEmpty(rename))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, m.name);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, m.name, rename);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, m.name);
                                }
                            }
                            if (!bSimulate)
                            {
                                ctx.archiverepositorys.Add(m);
                                batchNum++;
                                if (batchNum >= batchSize)
                                {
                                    ctx.SaveChanges();
                                    batchNum = 0;
                                }
                            }
                            bRet = true;
                        }
                        // Flushes the final partial batch. When simulating, batchNum stays zero,
                        // so nothing is saved.
                        if (batchNum > 0)
                        {
                            ctx.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown: they are logged and the method returns bRet as it
                // stood. Batches already saved by SaveChanges stay in the database.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, e.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            return (bRet);
        }


        public override void SyncFromDatabase(bool bForced)
        {
            if (this.IsChanged(this) || bForced)
            {
                // A forced sync passes null, so GetEntityList reloads the whole folder scope and
                // discards the current list. Otherwise the current list is merged with the
                // database and edited in place.
                this.repositories = this.GetEntityList(bForced ? null : this.repositories);
            }
        }

        /// <summary>
        /// Updates databasewith this current data, following the XFER rules specified by option
        /// </summary>
        /// <param name="bForced">set to True if database operation should be performed for each item.  False, will check
        /// agaist the current data records - only new, updated, or missing records will be acted upon</param>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid,
                                                bool bSimulate, List<string> names_to_restore)
        {
            if (this.IsChanged(this) || bForced)
            {
                // The return value is ignored. Because this.repositories is passed directly,
                // skipped entries are removed from it, and with RENAME its items may have been
                // renamed.
                SetEntityList(this.repositories, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
