/*
 * Moves one family of rule rows between the database and the in-memory lists of this transfer
 * object. GetEntityList refreshes a cached list: rows whose modify time still matches the database
 * are kept from memory, the rest are read again by name, and the merged list is sorted by name.
 * SetEntityList writes a list back in restore, rename or other modes, deleting, renaming or
 * replacing existing rows, logging each decision through the callback and saving in batches. Both
 * match rows by upper-cased name and compare record_header.modify_time_utc to tell unchanged rows
 * from changed ones.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using WellaFen;
using log4net;

#endregion

namespace DrateVo
{
    public partial class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Logger keyed by the declaring type, found through reflection when the type is
        /// initialized; the methods below report through funcLogger instead.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().
                                                                    DeclaringType);

        /// <summary>
        /// Returns the rows of type T in the current folder scope, reusing cached entries from
        /// dataList whose modify time still matches the database and reading the rest afresh;
        /// dataList itself is trimmed in place. Example: the database holds Alpha, Beta and Gamma,
        /// and dataList holds Alpha with the same time, Beta with a different time, and Delta.
        /// Delta is dropped as absent, Beta is dropped as stale, Beta and Gamma are reloaded, and
        /// the result is Alpha (cached), Beta, Gamma.
        /// </summary>
        private List<T> GetEntityList<T>(WellaFenContext context, List<T> dataList)
            where T : OmegaSDKRuleTable
        {
            var result = new List<T>();
            // A non-empty cache takes the incremental path; a null or empty one falls through to a
            // full load of the folder scope.
            if (dataList != null && dataList.Count > 0)
            {
                // Maps each upper-cased stored name to its modify time; the keys still left after
                // the loop below are exactly the names to reload. Names differing only in case
                // collapse to one key, the later row winning.
                var dict = new Dictionary<string, DateTime>();
                // Folder scope: a null or empty folder takes every row of T, the empty-folder
                // marker takes rows with no folderPath, and any other value takes an exact
                // folderPath match. The full-load branch below uses the same three cases.
                if (string.IsNullOrEmpty(folder))
                {
                    // Only name and modify time are projected here, so this pass does not load
                    // whole rows.
                    context.omegasdkrules.OfType<T>().Select(m => new
                                                                      {
                                                                          m.name,
                                                                          m.record_header.modify_time_utc
                                                                      }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else if (folder.IsEmptyFolderPath())
                {
                    context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).Select(m => new
                                                                                                                     {
                                                                                                                         m.name,
                                                                                                                         m.record_header.modify_time_utc
                                                                                                                     }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else
                {
                    context.omegasdkrules.OfType<T>().Where(m => m.folderPath == folder).Select(m => new
                                                                                                         {
                                                                                                             m.name,
                                                                                                             m.record_header.modify_time_utc
                                                                                                         }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                // Cached entries with no stored row in scope are dropped, so rules deleted in the
                // database do not come back.
                dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                List<string> changeList = new List<string>();
                // Every name here is in dict because of the removal above. A matching time removes
                // the key, so that row is served from the cache; a different time leaves the key
                // for reloading and marks the cached copy as stale.
                foreach (T m in dataList)
                {
                    if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                        dict.Remove(m.name.ToUpper());
                    else
                        changeList.Add(m.name);
                }
                if (changeList.Count > 0)
                {
                    // changeList keeps the names as written in dataList, so this exact,
                    // case-sensitive removal hits the same entries that were recorded.
                    dataList.RemoveAll(m => changeList.Contains(m.name));
                }
                // Keys left in dict are rows new to the cache or changed since it was taken; their
                // full rows are read by upper-cased name and ordered by name.
                result = context.omegasdkrules.OfType<T>().
                    Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
            }
            else
            {
                if (string.IsNullOrEmpty(folder))
                {
                    // With no cache every row in scope is read in full.
                    result = context.omegasdkrules.OfType<T>().OrderBy(m => m.name).ToList();
                }
                else if (folder.IsEmptyFolderPath())
                {
                    result = context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).
                        OrderBy(m => m.name).ToList();
                }
                else
                {
                    result = context.omegasdkrules.OfType<T>().Where(m => m.folderPath == folder).OrderBy(m => m.name).
                        ToList();
                }
            }
            // Only rows read from the context get FillInfoAfterGet and detached children; cached
            // entries are added afterwards and skip this step.
            result.ForEach(m => { m.FillInfoAfterGet(); RuleNormalizer<T>.Instance.ClearParentLinks(m); });   // child lists loaded while the context is open
            if (dataList != null && dataList.Count > 0)
            {
                // Cached entries are merged in and the whole list is re-sorted with
                // string.CompareTo, which is culture-aware and not the case-insensitive rule used
                // for matching.
                result.AddRange(dataList);
                result.Sort((m, n) => m.name.CompareTo(n.name));
            }
#pragma warning disable 472
            // An empty result is returned as null, not as an empty list, so the caller's property
            // becomes null.
            if (result.Count <= 0)
            {
                return null;
            }
#pragma warning restore 472
            return result;
        }

        /// <summary>
        /// Writes dataList into the database for type T under the chosen restore option and reports
        /// whether any row was deleted or written, simulated ones included. Rows are matched
        /// case-insensitively by name and compared by modify time; removals and adds are saved in
        /// batches of batchSize, and with bSimulate set nothing is removed, added or saved.
        /// names_to_restore, when given, limits which incoming rows are written and which unmatched
        /// rows are deleted.
        /// </summary>
        private bool SetEntityList<T>(WellaFenContext context, List<T> dataList,
                                      OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid,
                                      bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : OmegaSDKRuleTable
        {
            bool bResult = false;
            int cx;
            // Every stored row of T, with no folder filter, read once and used both to choose
            // deletions and to find free rename suffixes.
            List<T> source = context.omegasdkrules.OfType<T>().ToList();
            // Row versions are cleared up front, including on incoming rows later filtered out, so
            // none carries a value from the transfer data into the context.
            dataList?.ForEach(m => { m.RowVersion = null; });
            if (dataList == null || dataList.Count <= 0)
            {
                cx = 0;
                foreach (T entity in source)
                {
                    // With no incoming rows, modes other than RESTORE delete only stored rows
                    // named in names_to_restore (case-insensitive) and log them as type changes;
                    // this path leaves bResult false.
                    if (option != OmegaRestoreOption.RESTORE)
                    {
                        if (names_to_restore?.Any(x => string.Compare(x, entity.name, true) == 0) == true)
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE,
                                entity.name + " *** TYPE CHANGED ***");
                            if (!bSimulate)
                            {
                                context.omegasdkrules.Remove(entity);
                                cx++;
                                // Deletions are saved every batchSize removals: with batchSize 100
                                // and 250 deletions, saves run at 100 and 200 and the last 50 are
                                // saved after the loop.
                                if (cx >= batchSize)
                                {
                                    context.SaveChanges();
                                    cx = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // RESTORE with no incoming rows deletes every stored row of T and returns
                        // true, even when only simulating.
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            cx++;
                            if (cx >= batchSize)
                            {
                                context.SaveChanges();
                                cx = 0;
                            }
                        }
                        bResult = true;
                    }
                }
                // Saves the partial last batch; in simulation cx stays 0, so nothing is saved.
                if (cx > 0)
                {
                    context.SaveChanges();
                }
            }
            else
            {
                if (names_to_restore != null)
                {
                    // This filter is an exact, case-sensitive Contains, unlike the
                    // case-insensitive name match used against stored rows below.
                    dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                }
                // Upper-cased stored names, used only to test whether a rename candidate is free.
                Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                source.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                cx = 0;
                // Keyed by upper-cased incoming name: the value is the old name for a renamed row,
                // an empty string for a row replacing a stored one, and a missing key means a
                // plain insert; it is read when the adds are logged.
                Dictionary<string, string> record_to_name = new Dictionary<string, string>();
                foreach (T entity in source)
                {
                    bool bFlag = false;
                    // Case-insensitive match; if several incoming rows share a name, the first one
                    // is used.
                    T data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                    if (data == null)
                    {
                        // A stored row with no incoming counterpart is deleted only under RESTORE,
                        // and only when there is no name filter or the filter lists it.
                        bFlag = option == OmegaRestoreOption.RESTORE && (names_to_restore == null || names_to_restore.Contains(entity.name));
                    }
                    else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                    {
                        // RENAME keeps the stored row and gives the incoming copy the first free
                        // numbered suffix, checked against the names loaded at the start. Example:
                        // with Beta and Beta_1 stored, a changed incoming Beta becomes Beta_2.
                        if (option == OmegaRestoreOption.RENAME)
                        {
                            int i = 1;
                            for (;; i++)
                            {
                                var new_name = string.Format("{0}_{1}", data.name, i);
                                if (!dict.ContainsKey(new_name.ToUpper()))
                                {
                                    record_to_name[new_name.ToUpper()] = data.name;
                                    data.name = new_name;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Any other option replaces the stored row: the empty marker makes the
                            // later add log UPDATE instead of INSERT.
                            record_to_name[data.name.ToUpper()] = string.Empty;
                            bFlag = true;
                        }
                    }
                    else
                    {
                        // An equal modify time means nothing to write, so the incoming row is
                        // taken out of the list to be added.
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                        dataList.Remove(data);
                    }
                    if (bFlag)
                    {
                        // A replaced row gets no separate DELETE entry because its add is logged
                        // as UPDATE.
                        if (!record_to_name.ContainsKey(entity.name.ToUpper()))
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                        }
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            cx++;
                            if (cx >= batchSize)
                            {
                                context.SaveChanges();
                                cx = 0;
                            }
                        }
                        bResult = true;
                    }
                }
                // Deletions are saved before any add, so removed rows leave the database before
                // rows with the same name are inserted.
                if (!bSimulate && cx > 0)
                {
                    context.SaveChanges();
                    cx = 0;
                }
                // What remains in dataList is new rows, changed rows replacing stored ones, and
                // renamed copies.
                foreach (var data in dataList)
                {
                    // Outside RESTORE each row gets a fresh uuid, and the children of service and
                    // PS rules get fresh uuids with mother_uuid pointed at the new parent; RESTORE
                    // keeps the uuids from the data.
                    if (option != OmegaRestoreOption.RESTORE)
                    {
                        data.uuid = Guid.NewGuid();
                        if (data is OmegaSDKRuleServiceTable)
                        {
                            (data as OmegaSDKRuleServiceTable).omegasdkruleoneservices?.ToList().ForEach(m =>
                                                                                                             {
                                                                                                                 m.uuid
                                                                                                                     =
                                                                                                                     Guid.
                                                                                                                         NewGuid
                                                                                                                         ();
                                                                                                                 m.mother_uuid
                                                                                                                     =
                                                                                                                     data.
                                                                                                                         uuid;
                                                                                                             });
                        }
                        else if (data is OmegaSDKRulePSTable)
                        {
                            (data as OmegaSDKRulePSTable).omegasdkrulepsparams?.ToList().ForEach(m =>
                                                                                                     {
                                                                                                         m.uuid = Guid.
                                                                                                                      NewGuid
                                                                                                                      ();
                                                                                                         m.mother_uuid =
                                                                                                             data.uuid;
                                                                                                     });
                        }
                    }
                    // The checksum is computed after any rename and uuid change, so it covers the
                    // values that will be stored.
                    data.record_header.md5_checksum = data.calculateCheckSum();
                    data.RowVersion = null;

                    // The lookup throws for names absent from record_to_name; the catch turns that
                    // into an INSERT entry, while an empty old name logs UPDATE and a real one
                    // logs RENAME.
                    if (funcLogger != null)
                    {
                        try
                        {
                            string old_name = record_to_name[data.name.ToUpper()];
                            if (string.IsNullOrEmpty(old_name))
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                            }
                            else
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name,
                                    old_name);
                            }
                        }
                        catch
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                        }
                    }
                    if (!bSimulate)
                    {
                        // Adds share the batch counter, which was reset to 0 after the deletions
                        // were saved.
                        context.omegasdkrules.Add(data);
                        cx++;
                        if (cx >= batchSize)
                        {
                            context.SaveChanges();
                            cx = 0;
                        }
                    }
                    // Set for every incoming row, so a simulation reports the same outcome a real
                    // run would.
                    bResult = true;
                }
                if (cx > 0)
                {
                    context.SaveChanges();
                }
            }
            // True when at least one row was deleted or written, or would have been in simulation.
            return bResult;
        }
    }
}
