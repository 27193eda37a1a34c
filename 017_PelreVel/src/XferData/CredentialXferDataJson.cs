/*
 * Moves credential records between this JSON holder and the database credential set, keeping one
 * list for each credential subtype. SyncFromDatabase refreshes each list through GetEntityList,
 * which keeps in-memory records whose modification time still matches the stored row and loads the
 * stored version of everything else. SyncToDatabase passes each list to SetEntityList, which
 * matches incoming records to stored rows by case-insensitive name and modification time.
 * Depending on the restore option, it then deletes, renames, skips or inserts records and reports
 * each decision through the supplied logger. GetDataRecords flattens all six lists into a summary
 * of names and modification details.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using QuaroVia;
using QuaroVia.Models;
using JalroRio;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using GarroLia;
using log4net;

namespace PelreVel.XferData
{
    public class CredentialXferDataJson : PelvatraAtlasXferDataJson
    {
        /// <summary>
        /// Class-wide log4net logger for the fatal exception reports written by both entity-list
        /// helpers.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// There is one list per credential subtype, and all six share the omegacredentials set,
        /// where OfType tells them apart. A null list means the subtype has no records, and both
        /// sync helpers change these lists in place.
        /// </summary>
        public List<OmegaCredentialPasswordTable> pass { get; set; }
        public List<OmegaCredentialVMwareTable> vmware { get; set; }
        public List<OmegaCredentialXenTable> xen { get; set; }
        public List<OmegaCredentialHyperVTable> hyperv { get; set; }
        public List<OmegaCredentialAzureTable> azure { get; set; }
        public List<OmegaCredentialSnmpTable> snmp { get; set; }

        public override string GetSqlTableName()
        {
            return "VALNEVO_CREDENTIAL";
        }

        /// <summary>
        /// This category string tags every funcLogger entry written by SetEntityList.
        /// </summary>
        public override string GetCategory()
        {
            return "Credential";
        }        

        public override ImportSelection GetDataRecords()
        {
            // Entries are appended in the order pass, vmware, xen, hyperv, azure, snmp. A null
            // list adds nothing, so an empty holder yields an empty selection that is not null.
            ImportSelection rsp = new ImportSelection { objects = new List<ImportObject>() };
            pass?.ForEach(m => rsp.objects.Add(new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }));
            vmware?.ForEach(m => rsp.objects.Add(new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }));
            xen?.ForEach(m => rsp.objects.Add(new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }));
            hyperv?.ForEach(m => rsp.objects.Add(new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }));
            azure?.ForEach(m => rsp.objects.Add(new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }));
            snmp?.ForEach(m => rsp.objects.Add(new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }));
            return rsp;
        }

        /// <summary>
        /// Refreshes one subtype's list from the database. Example: stored A(t1), B(t2), C(t3) and
        /// local A(t1), B(t9), D. D is dropped, local A is kept, B is reloaded from the database
        /// and C is loaded as new, giving A, B, C.
        /// </summary>
        private List<T> GetEntityList<T>(List<T> dataList) where T : OmegaCredentialTable
        {
            try
            {
                using (var context = PelvatraAtlas_COPIA.GetDbContext(null))
                {
                    List<T> rsp;
                    // A null or empty list means a full reload of every stored row of T, ordered
                    // by name.
                    if (dataList != null && dataList.Count > 0)
                    {
                        var dict = new Dictionary<string, DateTime>();
                        // Keys are upper-cased so matching ignores case. If two stored names
                        // differ only in case, the later one's time overwrites the earlier one.
                        context.omegacredentials.OfType<T>().Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        // Local records no longer stored are removed from the caller's list
                        // itself, not from a copy.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        var changeList = new List<string>();
                        foreach (var t in dataList)
                        {
                            // A matching time removes the name from dict, so the local copy is
                            // kept and that row is not reloaded. A differing time leaves the name
                            // in dict, so the stored version replaces the local one.
                            if (dict[t.name.ToUpper()] == t.record_header.modify_time_utc)
                            {
                                dict.Remove(t.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(t.name);
                            }
                        }
                        if (changeList.Count > 0)
                            dataList.RemoveAll(m => changeList.Contains(m.name));

                        // dict now holds only stored names with no unchanged local copy, either
                        // changed or never held locally.
                        rsp = context.omegacredentials.OfType<T>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                        rsp = context.omegacredentials.OfType<T>().OrderBy(m => m.name).ToList();

                    if (dataList != null && dataList.Count > 0)
                    {
                        rsp.AddRange(dataList);
                        // The kept local records are appended after the loaded rows, so the merged
                        // list is re-sorted by name, ignoring case.
                        rsp.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }
                    // Returns null rather than an empty list when the subtype has no rows at all.
                    return rsp.Count > 0 ? rsp : null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown, so SyncFromDatabase stops at the first subtype
                // that fails.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Writes one subtype's incoming records into the database. Removals and additions are
        /// saved every batchSize changes, so batches already saved stay committed if a later step
        /// fails. With bSimulate, only the logger calls and the return value happen. Returns true
        /// once any record is deleted or added, real or simulated.
        /// </summary>
        private bool SetEntityList<T>(List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : OmegaCredentialTable
        {
            bool bResult = false;
            try
            {
                dataList?.ForEach(m =>
                {
                    // Incoming RowVersion values are cleared up front and cleared again before
                    // each Add below.
                    m.RowVersion = null;
                });
                using (var context = PelvatraAtlas_COPIA.GetDbContext(null))
                {
                    var laList = context.omegacredentials.OfType<T>().ToList();
                    if (dataList != null && dataList.Count > 0)
                    {
                        // This restore filter is case-sensitive, while the matching against stored
                        // rows below ignores case.
                        if (names_to_restore != null)
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        var dict = new Dictionary<string, DateTime>();
                        laList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                        // cntr counts pending removals or additions since the last SaveChanges.
                        int cntr = 0;
                        // Maps an upper-cased incoming name either to the original name it was
                        // renamed from, or to an empty string when it replaces a stored row.
                        // Incoming names absent from this map are plain inserts.
                        var rename_by_uuid_dict = new Dictionary<string, string>();
                        foreach (var entity in laList)
                        {
                            bool bNotFoundOrChanged = false;
                            var m = dataList.Where(x => string.Compare(x.name, entity.name, true) == 0).FirstOrDefault();
                            // A stored row with no incoming counterpart is deleted only under
                            // OVERWRITE, and only if it is selected for restore or no selection
                            // was given.
                            if (m == null)
                                bNotFoundOrChanged = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            else if (m.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    // Tries suffixes _1, _2 and so on until a name is unused by
                                    // both stored and incoming records, ignoring case. Example:
                                    // incoming Admin differs from stored Admin, and Admin_1 is
                                    // already stored. ix=1 is taken, so ix=2 gives Admin_2; the
                                    // stored Admin is kept, and the incoming record is added as
                                    // Admin_2 and logged as RENAME from Admin.
                                    for (int ix = 1; true; ix++)
                                    {
                                        string nwName = $"{m.name}_{ix}";
                                        if (!dict.ContainsKey(nwName.ToUpper()) && !dataList.Any(x => string.Compare(x.name, nwName, true) == 0))
                                        {
                                            rename_by_uuid_dict[nwName.ToUpper()] = m.name;
                                            m.name = nwName;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any option other than RENAME replaces the stored row. It is
                                    // deleted here and the incoming record is added below, logged
                                    // as UPDATE.
                                    rename_by_uuid_dict[m.name.ToUpper()] = string.Empty;
                                    bNotFoundOrChanged = true;
                                }
                            }
                            else
                            {
                                // An equal modification time counts as unchanged, so the record is
                                // logged as skipped and dropped from the add pass.
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, m.name, null);
                                dataList.Remove(m);
                            }
                            if (bNotFoundOrChanged)
                            {
                                // A replaced row appears in the map under its own name, so it is
                                // reported once as UPDATE later, not also as DELETE.
                                if (!rename_by_uuid_dict.ContainsKey(entity.name.ToUpper()))
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                if (!bSimulate)
                                {
                                    context.omegacredentials.Remove(entity);
                                    cntr++;
                                    if (cntr >= batchSize)
                                    {
                                        context.SaveChanges();
                                        cntr = 0;
                                    }
                                }
                                bResult = true;
                            }
                        }
                        // Pending deletions are saved before the add pass starts, so the replaced
                        // rows are gone before their same-named replacements are added.
                        if (!bSimulate && cntr > 0)
                        {
                            context.SaveChanges();
                            cntr = 0;
                        }

                        foreach (var m in dataList)
                        {
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // Outside OVERWRITE every added record gets a fresh uuid; under
                                // OVERWRITE the incoming uuid is kept.
                                m.uuid = Guid.NewGuid();
                            }
                            // The checksum is recomputed after any rename and uuid change above.
                            m.record_header.md5_checksum = m.calculateCheckSum();
                            m.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The indexer throws for names never placed in the map, and
                                    // the catch turns that into an INSERT entry. An empty value
                                    // means UPDATE, and a non-empty value is the original name
                                    // reported with RENAME.
                                    var until = rename_by_uuid_dict[m.name.ToUpper()];
                                    if (string.IsNullOrEmpty(until))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, m.name, null);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, m.name, until);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, m.name, null);
                                }
                            }

                            if (!bSimulate)
                            {
                                context.omegacredentials.Add(m);
                                cntr++;
                                if (cntr >= batchSize)
                                {
                                    context.SaveChanges();
                                    cntr = 0;
                                }
                            }
                            bResult = true;
                        }
                        // cntr only grows when not simulating, so this final save never runs in a
                        // simulation.
                        if (cntr > 0)
                        {
                            context.SaveChanges();
                        }
                    }
                    else
                    {
                        int cntr = 0;
                        // This branch handles the case where no incoming records of this subtype
                        // remain.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            if (names_to_restore != null)
                            {
                                // Outside OVERWRITE, stored rows named for restore (ignoring case)
                                // are deleted and labelled as a type change, because no record of
                                // this subtype arrived under that name.
                                laList.Where(m => names_to_restore.Any(x => string.Compare(x, m.name, true) == 0)).ToList().ForEach(m =>
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, m.name + " *** TYPE CHANGED ***", null);
                                    if (!bSimulate)
                                    {
                                        context.omegacredentials.Remove(m);
                                        cntr++;
                                        if (cntr >= batchSize)
                                        {
                                            context.SaveChanges();
                                            cntr = 0;
                                        }
                                    }
                                });
                                if (!bSimulate && cntr > 0)
                                {
                                    context.SaveChanges();
                                    cntr = 0;
                                }
                            }
                            // Returns true here even when nothing was deleted or names_to_restore
                            // is null.
                            return true;
                        }
                        else
                        {
                            // Under OVERWRITE, every stored row of this subtype in the restore set
                            // is deleted, or every row when the set is null; the name check is
                            // case-sensitive.
                            foreach (var entity in laList.Where(m => names_to_restore == null || names_to_restore.Contains(m.name)))
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                if (!bSimulate)
                                {
                                    context.omegacredentials.Remove(entity);
                                    cntr++;
                                    if (cntr >= batchSize)
                                    {
                                        context.SaveChanges();
                                        cntr = 0;
                                    }
                                }
                                bResult = true;
                            }
                            if (cntr > 0)
                            {
                                context.SaveChanges();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go to the task logger and to log4net and are then swallowed. The return
                // value reflects work done before the failure, and batches already saved remain.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);

                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bResult;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            GetSqlType(out var sSqlType);
            // The single | evaluates IsChanged even when bForced is true.
            if (IsChanged(this) | bForced)
            {
                // Passing null when forced makes GetEntityList reload every stored row instead of
                // keeping unchanged local copies.
                pass = GetEntityList(bForced ? null : pass);
                vmware = GetEntityList(bForced ? null : vmware);
                xen = GetEntityList(bForced ? null : xen);
                azure = GetEntityList(bForced ? null : azure);
                hyperv = GetEntityList(bForced ? null : hyperv);
                snmp = GetEntityList(bForced ? null : snmp);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            GetSqlType(out var sSqlType);
            if (IsChanged(this) | bForced)
            {
                // Each subtype is written on its own and the return values are ignored. A failure
                // in one is logged inside SetEntityList, and the remaining subtypes still run.
                SetEntityList(pass, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(vmware, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(xen, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(azure, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(hyperv, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(snmp, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
