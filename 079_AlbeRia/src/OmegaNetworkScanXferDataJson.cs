/*
 * Moves network-scan records of seven kinds between one database entity set and in-memory lists.
 * SyncFromDatabase fills the lists from stored rows, and SyncToDatabase writes them back. Both
 * directions pick lists by subtype: an empty subtype handles all seven, otherwise only the one
 * whose lowercase name matches. GetEntityList merges a caller's list with stored rows by
 * case-insensitive name and modify_time_utc. SetEntityList applies a restore option inside one
 * transaction, saving in batches and reporting each delete, skip, insert, update or rename through
 * the optional logger. GetDataRecords returns a name-and-header summary of one list, chosen by the
 * same subtype strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Data;
using System.Linq.Expressions;
using System.Xml.Serialization;
using log4net;
using log4net.Config;
using log4net.Repository;
using System.Reflection;
using System.Diagnostics;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using GarroLia;
using TorsaTor.Models;
using NorveNex.Models;
using ObnoLia;
using System.Security;
using System.Security.Cryptography;

namespace AlbeRia
{
    /// <summary>
    /// Each list holds one derived type of OmegaNetworkScanTable, and all seven share
    /// db.omeganetworkscans, separated with OfType&lt;T&gt;. The sync methods treat a null list the
    /// same as an empty one.
    /// </summary>
    public class OmegaNetworkScanXferDataJson : CoreXferDataJson
    {
		// Data Members
        public List<OmegaNetworkScanADTable> active_directory { get; set; }
        public List<OmegaNetworkScanClusterTable> cluster { get; set; }
        public List<OmegaNetworkScanPrinterTable> printer { get; set; }
        public List<OmegaNetworkScanIPTable> ip { get; set; }
        public List<OmegaNetworkScanSnmpTable> snmp { get; set; }
        public List<OmegaNetworkScanVimTable> vim { get; set; }
        public List<OmegaNetworkScanAzureTable> azure { get; set; }

        /// <summary>
        /// Shared by every instance. Both entity-list methods write their fatal exception entries
        /// here.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        // End

		// Methods
        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_NETWORK_SCAN";
        }
		
        public override string GetCategory()
        {
            // Passed as the category argument to every funcLogger call in SetEntityList.
            return "Network Scan";
        }

        /// <summary>
        /// Only the first matching subtype is used, and the comparison runs after ToLower, so case
        /// doesn't matter. A null or unmatched subtype returns null, and a null list for a matching
        /// subtype gives a selection whose objects is null.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            if (subtype?.ToLower() == "omeganetworkscanad")
            {
                // Each record_header is read without a null check, so every row in the list must
                // carry one.
                return new ImportSelection { objects = active_directory?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };
            }

            if (subtype?.ToLower() == "omeganetworkscancluster")
            {
                return new ImportSelection { objects = cluster?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };
            }

            if (subtype?.ToLower() == "omeganetworkscanprinter")
            {
                return new ImportSelection { objects = printer?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };
            }

            if (subtype?.ToLower() == "omeganetworkscanip")
            {
                return new ImportSelection { objects = ip?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };
            }

            if (subtype?.ToLower() == "omeganetworkscansnmp")
            {
                return new ImportSelection { objects = snmp?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };
            }

            if (subtype?.ToLower() == "omeganetworkscanvim")
            {
                return new ImportSelection { objects = vim?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };
            }

            if (subtype?.ToLower() == "omeganetworkscanazure")
            {
                return new ImportSelection { objects = azure?.Select(m => new ImportObject { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList() };
            }

            return null;
        }

        /// <summary>
        /// Builds the list for one type by keeping caller entries whose modify_time_utc still
        /// matches the stored row and loading every other stored row fresh. dataList is changed in
        /// place: entries with no stored row, or with a different time, are removed from it. A null
        /// or empty dataList reloads the whole type, ordered by name. Every name must be non-null,
        /// since each one is upper-cased.
        /// </summary>
        private List<T> GetEntityList<T>(List<T> dataList) where T : OmegaNetworkScanTable
        {
            try
            {
                using (var db = PelvatraOmega_COPIA.GetDbContext())
				{
                    List<T> entityList;

                    if (dataList != null && dataList.Count > 0)
                    {
                        var dict = new Dictionary<string, DateTime>();
                        // Stored names are keyed upper-cased, so lookups ignore case. If two
                        // stored rows differ only in case, the one read last wins the slot.
                        db.omeganetworkscans.OfType<T>().Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);

                        // Caller entries with no stored row of the same name are dropped, not
                        // returned.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                        var changeList = new List<string>();
                        foreach (var item in dataList)
                        {
                            // Example: stored A(t1), B(t2), C(t3) and caller A(t1), B(t9), D. D
                            // was dropped above. A matches and leaves dict. B differs, goes to
                            // changeList and is removed below, so dict ends as {B, C} and dataList
                            // as [A].
                            if (dict[item.name.ToUpper()] == item.record_header.modify_time_utc)
                                dict.Remove(item.name.ToUpper());
                            else
                                changeList.Add(item.name);
                        }
                        if (changeList.Count > 0)
                            dataList.RemoveAll(m => changeList.Contains(m.name));

                        // Left in dict are the changed names and the stored names the caller never
                        // had. Only those rows are queried, so unchanged rows aren't loaded twice.
                        entityList = db.omeganetworkscans.OfType<T>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }

                    else
                        entityList = db.omeganetworkscans.OfType<T>().OrderBy(m => m.name).ToList();

                    // Copies each child collection into a new list and nulls every child's parent
                    // reference, so the returned graph has no child-to-parent links. An empty
                    // collection becomes null.
                    entityList.ForEach(r =>
                    {
                        if (r is OmegaNetworkScanSnmpTable)
                        {
                            var snmpData = r as OmegaNetworkScanSnmpTable;
                            if (snmpData.scancredentials != null && snmpData.scancredentials.Count > 0)
                            {
                                var testData = snmpData.scancredentials.ToList();
                                testData.ForEach(m => m.parent = null);
                                snmpData.scancredentials = testData;
                            }
                            else
                                snmpData.scancredentials = null;

                            if (snmpData.scannetworksegments != null && snmpData.scannetworksegments.Count > 0)
                            {
                                var testData = snmpData.scannetworksegments.ToList();
                                testData.ForEach(m => m.parent = null);
                                snmpData.scannetworksegments = testData;
                            }
                            else
                                snmpData.scannetworksegments = null;
                        }

                        if (r is OmegaNetworkScanIPTable)
                        {
                            var ipData = r as OmegaNetworkScanIPTable;
                            if (ipData.omeganetworkscanipranges != null && ipData.omeganetworkscanipranges.Count > 0)
                            {
                                var testData = ipData.omeganetworkscanipranges.ToList();
                                testData.ForEach(m => m.parent = null);
                                ipData.omeganetworkscanipranges = testData;
                            }
                            else
                                ipData.omeganetworkscanipranges = null;
                        }
                    });

                    // The kept caller entries join the fresh rows, and the merged list is sorted
                    // by name ignoring case. Continuing the example, the result is [A, B, C] with
                    // A from the caller and B and C from the database.
                    if (dataList != null && dataList.Count > 0)
                    {
                        entityList.AddRange(dataList);
                        entityList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }

                    // An empty result is returned as null, not as an empty list.
                    return entityList.Count > 0 ? entityList : null;
				}
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // The bare throw rethrows with the original stack after logging.
                throw;
            }
        }

        /// <summary>
        /// Writes one type's rows in a single transaction and returns whether any delete or add was
        /// made or, in simulate mode, would have been made. Deletes and adds share one counter, so
        /// SaveChanges runs after every batchSize operations. With bSimulate nothing is removed or
        /// added, but every log entry is still written.
        /// </summary>
        private bool SetEntityList<T>(List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : OmegaNetworkScanTable
        {
            var changesMade = false;

            try
            {
                // Incoming RowVersion values are cleared before any comparison or insert.
                dataList?.ForEach(m => m.RowVersion = null);

                using (var db = PelvatraOmega_COPIA.GetDbContext())
                using (var transaction = db.Database.BeginTransaction())
                 {
                    // Loads every stored row of this type. All matching below is done against this
                    // in-memory copy.
                    var entityList = db.omeganetworkscans.OfType<T>().ToList();

                    if (dataList == null || dataList.Count <= 0)
                    {
                        // With no incoming data and a non-OVERWRITE option, the only change is
                        // removing rows named in names_to_restore, logged as a type change. This
                        // branch returns true even when nothing matched or when simulating.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            if (names_to_restore != null)
                            {
                                // Names here match ignoring case, unlike the exact-case Contains
                                // used in the OVERWRITE branch below.
                                List<T> changeList = entityList.Where(m => names_to_restore.Any(x => string.Compare(x, m.name, true) == 0)).ToList();

                                var i = 0;
                                foreach (var entity in changeList)
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name + " *** TYPE CHANGED ***");
                                    if (!bSimulate)
                                    {
                                        db.omeganetworkscans.Remove(entity);
                                        i++;
                                        if (i >= batchSize)
                                        {
                                            db.SaveChanges();
                                            i = 0;
                                        }
                                    }
                                }

                                if (!bSimulate && i > 0)
                                    db.SaveChanges();
                            }
                            // The early return skips the shared commit below, so this path commits
                            // on its own.
                            transaction.Commit();
                            return true;
                        }

                        {
                            // Under OVERWRITE with no incoming data, the stored rows named in
                            // names_to_restore are deleted, or every stored row when the list is
                            // null.
                            var i = 0;
                            foreach (var entity in entityList.Where(m => names_to_restore == null || names_to_restore.Contains(m.name)))
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                if (!bSimulate)
                                {
                                    db.omeganetworkscans.Remove(entity);
                                    i++;
                                    if (i >= batchSize)
                                    {
                                        db.SaveChanges();
                                        i = 0;
                                    }
                                }
                                // Set even when simulating, so the return value reports what would
                                // change.
                                changesMade = true;
                            }

                            if (i > 0)
                                db.SaveChanges();
                        }
                    }

                    else
                    {
                        // Only incoming entries named in names_to_restore (exact case) are
                        // restored.
                        if (names_to_restore != null)
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));

                        var dict = new Dictionary<string, DateTime>();
                        // Upper-cased stored names, used to find rename candidates that don't
                        // collide with an existing row.
                        entityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                        var i = 0;
                        // Keyed by upper-cased incoming name. The value is the name before a
                        // rename, or empty when the entry replaces a deleted stored row. Entries
                        // with no key here are logged as inserts further down.
                        var dict2 = new Dictionary<string, string>();
                        foreach (var entity in entityList)
                        {
                            var bRemoveOrg = false;
                            // Pairs each stored row with the incoming entry of the same name,
                            // ignoring case.
                            var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            // A stored row with no incoming counterpart is deleted only under
                            // OVERWRITE, and only if names_to_restore is null or names it.
                            if (data == null)
                                bRemoveOrg = option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            else
                            {
                                if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                                {
                                    if (option == OmegaRestoreOption.RENAME)
                                    {
                                        // Example: incoming Scan differs from the stored Scan, and
                                        // Scan_1 is already stored. j=1 fails on dict, and j=2
                                        // gives Scan_2 with dict2["SCAN_2"]="Scan". The stored
                                        // Scan row is kept.
                                        var j = 1;
                                        string name;
                                        while (true)
                                        {
                                            name = string.Format("{0}_{1}", data.name, j);
                                            // The candidate must be free both in the table and
                                            // among the other incoming names, both ignoring case.
                                            if (!dict.ContainsKey(name.ToUpper()) && !dataList.Any(m => string.Compare(m.name, name, true) == 0))
                                            {
                                                dict2[name.ToUpper()] = data.name;
                                                data.name = name;
                                                break;
                                            }
                                            j++;
                                        }
                                    }
                                    else
                                    {
                                        // Any option other than RENAME replaces the stored row: it
                                        // is deleted here and the incoming entry is added below.
                                        dict2[data.name.ToUpper()] = string.Empty;
                                        bRemoveOrg = true;
                                    }
                                }

                                else
                                {
                                    // Identical timestamps mean nothing to write. The entry is
                                    // logged as skipped and left out of the add loop.
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                    if (dataList.Contains(data))
                                        dataList.Remove(data);
                                }
                            }

                            if (bRemoveOrg)
                            {
                                // A row being replaced isn't logged as a delete, because its add
                                // is logged as an update instead.
                                if (!dict2.ContainsKey(entity.name.ToUpper()))
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                if (!bSimulate)
                                {
                                    db.omeganetworkscans.Remove(entity);
                                    i++;
                                    if (i >= batchSize)
                                    {
                                        db.SaveChanges();
                                        i = 0;
                                    }
                                }
                                changesMade = true;
                            }
                        }

                        // Every entry still in dataList is added as a new row, whether it is
                        // renamed, a replacement or new.
                        foreach (var data in dataList)
                        {
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // Outside OVERWRITE, the row and its children get new uuids, and
                                // each child's mother_uuid is pointed at the parent's new uuid.
                                data.uuid = Guid.NewGuid();
                                if (data is OmegaNetworkScanSnmpTable)
                                {
                                    (data as OmegaNetworkScanSnmpTable).scancredentials?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                    (data as OmegaNetworkScanSnmpTable).scannetworksegments?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                }
                                if (data is OmegaNetworkScanIPTable)
                                    (data as OmegaNetworkScanIPTable).omeganetworkscanipranges?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            }
                            // The checksum is recomputed after any rename, so it covers the name
                            // actually stored.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    // A name missing from dict2 throws KeyNotFoundException, and
                                    // the catch logs it as an insert. An empty value logs an
                                    // update, and any other value logs a rename from that old
                                    // name.
                                    var oldName = dict2[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(oldName))
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                    else
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, oldName);
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                                }
                            }
                            if (!bSimulate)
                            {
                                db.omeganetworkscans.Add(data);
                                i++;
                                if (i >= batchSize)
                                {
                                    db.SaveChanges();
                                    i = 0;
                                }
                            }
                            changesMade = true;
                        }

                        // Flushes the last partial batch.
                        if (i > 0)
                            db.SaveChanges();
                    }
                    // Every SaveChanges above runs inside this transaction, so nothing is kept
                    // until this commit.
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown. The transaction is left uncommitted, and the
                // method returns changesMade as it stood when the failure happened.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return changesMade;
        }

        /// <summary>
        /// When forced, the list is passed as null, so GetEntityList reloads the whole type instead
        /// of keeping unchanged entries.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            // The single | evaluates IsChanged(this) even when bForced is true.
            if (IsChanged(this) | bForced)
            {
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanad")
                    active_directory = GetEntityList(bForced ? null : active_directory);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscancluster")
                    cluster = GetEntityList(bForced ? null : cluster);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanprinter")
                    printer = GetEntityList(bForced ? null : printer);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanip")
                    ip = GetEntityList(bForced ? null : ip);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscansnmp")
                    snmp = GetEntityList(bForced ? null : snmp);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanvim")
                    vim = GetEntityList(bForced ? null : vim);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanazure")
                    azure = GetEntityList(bForced ? null : azure);
            }
        }

        /// <summary>
        /// Writes each selected list back with the same subtype rule as SyncFromDatabase. Each
        /// SetEntityList runs its own transaction, and its result is ignored, so a failure in one
        /// type doesn't stop the types after it.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) | bForced)
            {
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanad")
                    SetEntityList(active_directory, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscancluster")
                    SetEntityList(cluster, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanprinter")
                    SetEntityList(printer, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanip")
                    SetEntityList(ip, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscansnmp")
                    SetEntityList(snmp, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanvim")
                    SetEntityList(vim, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype.ToLower() == "omeganetworkscanazure")
                    SetEntityList(azure, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
        // End
    }
}
