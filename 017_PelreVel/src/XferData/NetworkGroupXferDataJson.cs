/*
 * Moves network group records between a JSON transfer document and the database table named by
 * GetSqlTableName, using a context from PelvatraAtlas_COPIA.GetDbContext. SyncFromDatabase fills
 * groups through GetEntityList, which keeps in-memory records whose modify time still matches the
 * database and reloads the rest. SyncToDatabase hands groups to SetEntityList, which compares each
 * stored row with the incoming record of the same name, then deletes, skips or renames by the
 * restore option and inserts what remains. Names are matched without regard to case, and every
 * change is reported through the optional logger callback under the GetCategory label.
 */
using QuaroVia;
using QuaroVia.Models;
using JalroRio;
using DrareVel;
using RalriTor;
using LinqKit;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace PelreVel.XferData
{
    /// <summary>
    /// Transfer unit for network groups; the groups list is both what GetEntityList fills from the
    /// database and what SetEntityList writes back.
    /// </summary>
    public class NetworkGroupXferDataJson : PelvatraAtlasXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Records carried in the JSON document; may be null when nothing was loaded or the
        /// database table was empty.
        /// </summary>
        public List<NetworkGroupTable> groups { get; set; }

        /// <summary>
        /// Also used verbatim in the raw DELETE statement of SetEntityList, so it must be the real
        /// table name.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_NETWORK_GROUP";
        }

        /// <summary>
        /// Category string passed with every logger call in SetEntityList.
        /// </summary>
        public override string GetCategory()
        {
            return "Network Group";
        }

        /// <summary>
        /// Builds a name-and-modification summary per group for the import selection; objects stays
        /// null when groups is null.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            return new ImportSelection
            {
                objects = groups?.Select(m => new ImportObject
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList(),
            };
        }

        /// <summary>
        /// Returns the database rows merged with still-current entries of dataList, sorted by name,
        /// or null when there are none; dataList is changed in place. Example: database A(t1),
        /// B(t2), C(t3) and dataList A(t1), B(t9), D gives A from dataList plus B and C reloaded
        /// from the database.
        /// </summary>
        private List<NetworkGroupTable> GetEntityList(List<NetworkGroupTable> dataList)
        {
            try
            {
                using (var omegaDC = PelvatraAtlas_COPIA.GetDbContext())
                {
                    List<NetworkGroupTable> entList;
                    
                    // With no existing data every row is loaded; otherwise only rows the caller
                    // lacks or holds out of date are read again.
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Upper-cased name to modify time for every database row; entries left in
                        // it at the end are the rows to reload.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        omegaDC.networkgroups
                            .Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc })
                            .ToList()
                            .ForEach(m =>
                            {
                                dict[m.name.ToUpper()] = m.modify_time_utc;
                            });
                        // Drops cached records whose group no longer exists in the database.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        List<string> changeList = new List<string>();
                        dataList.ForEach(m =>
                        {
                            // An equal modify time means the cached copy is current, so the name
                            // leaves dict and the row is not read again.
                            if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                            {
                                dict.Remove(m.name.ToUpper());
                            }
                            else
                            {
                                // Out-of-date cached records are collected here and dropped below,
                                // so the fresh database row replaces them.
                                changeList.Add(m.name);
                            }
                        });
                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // Loads only the rows still keyed in dict: changed ones and ones the cache
                        // never had.
                        entList = omegaDC.networkgroups
                            .Where(m => dict.Keys.Contains(m.name.ToUpper()))
                            .OrderBy(m => m.name)
                            .ToList();
                    }
                    else
                    {
                        entList = omegaDC.networkgroups.OrderBy(m => m.name).ToList();
                    }

                    // Clears each child's parent reference and turns empty child collections into
                    // null before the entities leave the context.
                    entList.ForEach(group =>
                    {
                        if (group.networkgrouppreferredengines != null && group.networkgrouppreferredengines.Count() > 0)
                        {
                            var lst = group.networkgrouppreferredengines?.ToList();
                            lst.ForEach(m => m.parent = null);
                            group.networkgrouppreferredengines = lst;
                        }
                        else
                        {
                            group.networkgrouppreferredengines = null;
                        }
                        if (group.networkgroupextendedpropertys != null && group.networkgroupextendedpropertys.Count() > 0)
                        {
                            var lst = group.networkgroupextendedpropertys?.ToList();
                            lst.ForEach(m => m.parent = null);
                            group.networkgroupextendedpropertys = lst;
                        }
                        else
                        {
                            group.networkgroupextendedpropertys = null;
                        }
                    });

                    // Puts the kept cached records back and re-sorts ignoring case, since they
                    // were excluded from the ordered query.
                    if (dataList != null && dataList.Count > 0)
                    {
                        entList.AddRange(dataList);
                        entList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }

                    // An empty result becomes null rather than an empty list.
                    return entList.Count > 0 ? entList : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Applies dataList to the table and returns true if any row was deleted or inserted (or
        /// would be, when bSimulate is set); errors are logged and reported, not rethrown, and
        /// yield the result reached so far. Deletes and inserts are saved every batchSize changes
        /// and once more at each phase's end.
        /// </summary>
        private bool SetEntityList(List<NetworkGroupTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bResult = false;
            try
            {
                // Clears the concurrency stamp so the incoming records are not tied to stored row
                // versions.
                dataList?.ForEach(m => m.RowVersion = null);
                using (QuaroViaContext omegaDC = PelvatraAtlas_COPIA.GetDbContext())
                {
                    List<NetworkGroupTable> entList = omegaDC.networkgroups.ToList();
                    if (dataList != null && dataList.Count > 0) 
                    {
                        // Only the names in names_to_restore take part; this comparison is
                        // case-sensitive.
                        if (names_to_restore != null )
                        {
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        entList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                        int iCount = 0;
                        // Records names that replace a stored row: renamed name to original name,
                        // or name to empty string for a straight replacement; read later to pick
                        // the logged operation.
                        Dictionary<string, string> dictParentInfo = new Dictionary<string, string>();
                        foreach (var entity in entList)
                        {
                            bool bRemove = false;
                            // Matches an incoming record to the stored row by name ignoring case.
                            var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (data == null)
                            {
                                // A stored row absent from the input is deleted only under
                                // OVERWRITE and only if it was selected (or no selection was
                                // given).
                                bRemove = option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else
                            {
                                // A differing modify time means a conflict; an equal one means the
                                // row is already current and the record is skipped.
                                if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                                {
                                    if (option == OmegaRestoreOption.RENAME)
                                    {
                                        // Finds the first free suffix, e.g. Core taken in the
                                        // database tries Core_1, then Core_2, checking both stored
                                        // names and other incoming names.
                                        int idx = 1;
                                        while (true)
                                        {
                                            string strNewName = string.Format("{0}_{1}", data.name, idx);
                                            if (!dict.ContainsKey(strNewName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, strNewName, true) == 0))
                                            {
                                                dictParentInfo[strNewName.ToUpper()] = data.name;
                                                data.name = strNewName;
                                                break;
                                            }
                                            ++idx;
                                        }
                                    }
                                    else
                                    {
                                        // Any option other than RENAME deletes the stored row so
                                        // the incoming record replaces it.
                                        dictParentInfo[data.name.ToUpper()] = string.Empty;
                                        bRemove = true;
                                    }
                                }
                                else
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                    dataList.Remove(data);
                                }
                            }
                            if (bRemove)
                            {
                                // Replaced rows get no DELETE entry; their incoming record is
                                // logged as an UPDATE instead.
                                if (!dictParentInfo.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                }
                                if (!bSimulate)
                                {
                                    omegaDC.networkgroups.Remove(entity);
                                    ++iCount;
                                    if (iCount >= batchSize)
                                    {
                                        omegaDC.SaveChanges();
                                        iCount = 0;
                                    }
                                }
                                bResult = true;
                            }
                        }
                        // Deletions are flushed before inserts so a replacement with the same name
                        // does not meet the old row still present.
                        if (!bSimulate)
                        {
                            if (iCount > 0)
                            {
                                omegaDC.SaveChanges();
                                iCount = 0;
                            }
                        }
                        // What remains here is every record that was not skipped: new ones,
                        // replacements and renamed copies.
                        foreach (var data in dataList)
                        {
                            // Outside OVERWRITE the group and its children get new ids, with
                            // children re-pointed at the new group id, so they cannot collide with
                            // stored rows.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = System.Guid.NewGuid();
                                data.networkgrouppreferredengines?.ToList().ForEach(m => { m.uuid = System.Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                data.networkgroupextendedpropertys?.ToList().ForEach(m => { m.uuid = System.Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            }
                            // The checksum is recalculated after any rename and id change so it
                            // reflects the record as stored.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // No entry in dictParentInfo throws, which is how a record
                                    // with no stored counterpart is told apart and logged as
                                    // INSERT below.
                                    string parentInfo = dictParentInfo[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(parentInfo))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, parentInfo);
                                    }
                                }
                                catch 
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                                }
                            }
                            if (!bSimulate)
                            {
                                omegaDC.networkgroups.Add(data);
                                ++iCount;
                                if (iCount >= batchSize)
                                {
                                    omegaDC.SaveChanges();
                                    iCount = 0;
                                }
                            }
                            bResult = true;
                        }
                        // iCount only grows when bSimulate is false, so this flush never runs in
                        // simulation.
                        if (iCount > 0)
                        {
                            omegaDC.SaveChanges();
                        }
                    }
                    else
                    {
                        // An empty or null input changes nothing unless OVERWRITE is requested, in
                        // which case the whole table is cleared.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }
                        if (!bSimulate)
                        {
                            // Runs immediately as raw SQL, bypassing the change tracker and the
                            // names_to_restore filter.
                            omegaDC.Database.ExecuteSqlCommand(string.Format("DELETE FROM {0}", GetSqlTableName()));
                        }
                        // Logged in simulation too; this path leaves bResult false.
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }
                }
            }
            catch(Exception ex)
            {
                // The error goes to the transfer log as well as to log4net; the method then falls
                // through and returns.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bResult;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            string sql_table_name;
            GetSqlType(out sql_table_name);
            // A forced sync runs even when IsChanged reports no change.
            if (IsChanged(this) || bForced)
            {
                // Forcing passes null so the list is rebuilt wholly from the database instead of
                // merged with cached records.
                groups = GetEntityList(bForced ? null : this.groups);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            string sql_table_name;
            GetSqlType(out sql_table_name);
            if (IsChanged(this) || bForced)
            {
                // The boolean result of SetEntityList is not used here.
                SetEntityList(groups, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
