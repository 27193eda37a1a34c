/*
 * Moves CMDB-X entity records of fourteen types between the database and this transfer object,
 * keeping one list per type. SyncFromDatabase refills every list through GetEntityList. That
 * method keeps in-memory records whose modify time still matches the stored row, reloads the rest,
 * and strips parent references from what it loads. SyncToDatabase passes each list to
 * SetEntityList, which compares the list with stored rows by case-insensitive name and modify
 * time. It then skips, deletes, renames or inserts, reports each decision to the supplied logger,
 * and saves in batches. Each entity type gets its own context in both directions, and
 * GetDataRecords flattens whatever the lists currently hold into header entries.
 */
using QuaroVia;
using QuaroVia.Models;
using JalroRio;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace PelreVel.XferData
{
    /// <summary>
    /// The lowercase list properties are the state every method shares: GetDataRecords reads them,
    /// SyncFromDatabase replaces them, and SyncToDatabase reads them and also rewrites them in
    /// place.
    /// </summary>
    public class EntityXferDataJson : PelvatraAtlasXferDataJson
    {
        /// <summary>
        /// One logger for the class, named after the declaring type. Only the fatal level is used,
        /// and only from the two catch blocks.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Windows server records. Like every list below, this is null rather than empty after a
        /// database sync that found no rows, because GetEntityList returns null for an empty
        /// result. Every reader guards against null.
        /// </summary>
        public List<WindowServerTable> windows { get; set; }
        public List<UnixServerTable> unix { get; set; }
        /// <summary>
        /// IP device records; both sync directions also handle their ports, neighbors, backup and
        /// console children.
        /// </summary>
        public List<IpDeviceTable> ip { get; set; }
        public List<AS400ServerTable> iseries { get; set; }
        public List<XenServerTable> xenserver { get; set; }
        public List<WindowClusterTable> cluster { get; set; }
        public List<PrinterQueueTable> printer { get; set; }
        public List<VMwareObjectTable> vmware { get; set; }
        /// <summary>
        /// Internet object records; both sync directions also handle their internetobjecturlss
        /// children.
        /// </summary>
        public List<InternetObjectTable> internet { get; set; }
        public List<Office365Table> office365 { get; set; }
        public List<AzureSQLMITable> sqlmi { get; set; }
        public List<LinkTable> link { get; set; }
        /// <summary>
        /// EAP records; both sync directions also handle their eapobjects children.
        /// </summary>
        public List<EAPTable> eap { get; set; }
        public List<GenericObjectTable> generic { get; set; }

        /// <summary>
        /// Fixed table name reported to the base class; nothing in this class reads it.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_CMDBX_ENTITY";
        }

        /// <summary>
        /// Category string passed as the second argument of every funcLogger call in SetEntityList,
        /// so all entries logged from this class carry it.
        /// </summary>
        public override string GetCategory()
        {
            return "CMDB-X";
        }

        /// <summary>
        /// Builds one ImportObject per record across all lists, in the order windows, unix, ip,
        /// iseries, xenserver, cluster, printer, vmware, internet, office365, sqlmi, link, eap,
        /// generic. Within each list, records keep their list order. Null lists are skipped through
        /// ?., so with every list null the result still holds an empty, non-null objects list. Only
        /// the name and the modify fields of record_header are copied.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            var rsp = new ImportSelection
            {
                objects = new List<ImportObject>()
            };

            // The same five-field copy repeats for each list below. A new entity type needs a
            // property, its own block here, and a line in both SyncFromDatabase and
            // SyncToDatabase.
            windows?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            unix?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            ip?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            iseries?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            xenserver?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            cluster?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            printer?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            vmware?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            internet?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            office365?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            sqlmi?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            link?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            eap?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });
            generic?.ForEach(m => {
                rsp.objects.Add(new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                });
            });

            // A name that appears in two lists produces two entries; nothing is de-duplicated.
            return rsp;
        }

        /// <summary>
        /// Returns the stored records of type T merged with the in-memory list passed in. With a
        /// non-empty dataList, it reuses each record whose modify_time_utc equals the stored one
        /// and fetches only records that changed or exist only in the database. With null or empty
        /// input, it fetches everything. The merged result is ordered by name and is null when it
        /// holds nothing.
        /// </summary>
        private List<T> GetEntityList<T>(List<T> dataList) where T : EntityTable
        {
            try
            {
                // Each call opens and disposes its own context. All navigation access below
                // happens before disposal, inside this block.
                using (QuaroViaContext aargDC = PelvatraAtlas_COPIA.GetDbContext())
                {
                    List<T> rsp;
                    // Incremental path: only the name and modify time of each stored row are read
                    // first, so unchanged records are not fetched again with all their children.
                    if (dataList != null && dataList.Count > 0)
                    {
                        // Maps each stored name, upper-cased, to its modify time. Names that
                        // differ only by case share one key, and the last one read wins.
                        var dict = new Dictionary<string, DateTime>();
                        aargDC.entitys.OfType<T>().Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().
                            ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        // Records that no longer exist in the database are dropped from the
                        // caller's list itself, because RemoveAll mutates it.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        var changeList = new List<string>();
                        // A matching modify time means the in-memory copy is current, so its key
                        // leaves dict and the record is not fetched again. Example: with A(t1),
                        // B(t2), C(t3) stored and A(t1), B(t9), D(t4) passed in, D was already
                        // dropped, A leaves dict, and B goes to changeList, leaving dict as {B,
                        // C}.
                        foreach (var m in dataList)
                        {
                            if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                            {
                                dict.Remove(m.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(m.name);
                            }
                        }
                        if (changeList.Count > 0)
                        {
                            // Changed records are removed so the reloaded copies replace them
                            // instead of appearing twice. This match uses the exact name, not the
                            // upper-cased key.
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // Loads only the names still in dict, meaning changed records plus records
                        // that exist only in the database. In the example, B and C are fetched
                        // here, and A is merged back at the end, giving A, B, C.
                        rsp = aargDC.entitys.Include("entitylicensedproducts").Include("entitysnmp").Include("entityazure").Include("entitysql").
                            Include("entityexchange").Include("entityoracle").OfType<T>().
                            Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        // Full reload of every stored record of type T, with the same eager
                        // includes.
                        rsp = aargDC.entitys.Include("entitylicensedproducts").Include("entitysnmp").Include("entityazure").Include("entitysql").
                            Include("entityexchange").Include("entityoracle").OfType<T>().OrderBy(m => m.name).ToList();
                    }
                    // Clears the parent property on every child reached from each freshly loaded
                    // record. Each child collection is replaced with a plain List, or with null
                    // when it is empty. Records reused from dataList do not pass through this
                    // step. Several collections handled here are not in the Include list above,
                    // and they are read while the context is still open.
                    rsp.ForEach(server =>
                    {
                        if (server.entitysnmp != null)
                        {
                            server.entitysnmp.parent = null;
                        }
                        if (server.entityazure != null)
                        {
                            server.entityazure.parent = null;
                        }
                        if (server.entitysql != null)
                        {
                            server.entitysql.parent = null;
                            // ?.Count > 0 is false for a null collection as well as an empty one,
                            // so both cases end with the property set to null.
                            if (server.entitysql.entitysqlotherinstances?.Count > 0)
                            {
                                var list = server.entitysql.entitysqlotherinstances.ToList();
                                list.ForEach(m =>
                                {
                                    m.parent = null;
                                });
                                server.entitysql.entitysqlotherinstances = list;
                            }
                            else
                            {
                                server.entitysql.entitysqlotherinstances = null;
                            }
                        }
                        if (server.entityoracle != null)
                        {
                            server.entityoracle.parent = null;
                            if (server.entityoracle.entityoracleotherinstances?.Count > 0)
                            {
                                var list = server.entityoracle.entityoracleotherinstances.ToList();
                                list.ForEach(m =>
                                {
                                    m.parent = null;
                                });
                                server.entityoracle.entityoracleotherinstances = list;
                            }
                            else
                            {
                                server.entityoracle.entityoracleotherinstances = null;
                            }
                        }
                        if (server.entityexchange != null)
                        {
                            server.entityexchange.parent = null;
                        }
                        // These collections are tested with Count(), and an empty one becomes null
                        // the same way.
                        if (server.entitylicensedproducts != null && server.entitylicensedproducts.Count() > 0)
                        {
                            var list = server.entitylicensedproducts.ToList();
                            list.ForEach(m =>
                            {
                                m.parent = null;
                            });
                            server.entitylicensedproducts = list;
                        }
                        else
                        {
                            server.entitylicensedproducts = null;
                        }
                        if (server.entityextendedpropertys != null && server.entityextendedpropertys.Count() > 0)
                        {
                            var list = server.entityextendedpropertys?.ToList();
                            list.ForEach(m =>
                            {
                                m.parent = null;
                            });
                            server.entityextendedpropertys = list;
                        }
                        else
                        {
                            server.entityextendedpropertys = null;
                        }
                        if (server.entityroles != null && server.entityroles.Count() > 0)
                        {
                            var list = server.entityroles?.ToList();
                            list.ForEach(m =>
                            {
                                m.parent = null;
                            });
                            server.entityroles = list;
                        }
                        else
                        {
                            server.entityroles = null;
                        }
                        if (server.entityapplications != null && server.entityapplications.Count() > 0)
                        {
                            var list = server.entityapplications?.ToList();
                            list.ForEach(m =>
                            {
                                m.parent = null;
                            });
                            server.entityapplications = list;
                        }
                        else
                        {
                            server.entityapplications = null;
                        }
                        if (server.entitydependencys != null && server.entitydependencys.Count() > 0)
                        {
                            var list = server.entitydependencys?.ToList();
                            list.ForEach(m =>
                            {
                                m.parent = null;
                            });
                            server.entitydependencys = list;
                        }
                        else
                        {
                            server.entitydependencys = null;
                        }
                        if (server.entitypreferredengines != null && server.entitypreferredengines.Count() > 0)
                        {
                            var list = server.entitypreferredengines?.ToList();
                            list.ForEach(m =>
                            {
                                m.parent = null;
                            });
                            server.entitypreferredengines = list;
                        }
                        else
                        {
                            server.entitypreferredengines = null;
                        }

                        // Type-specific children follow: URLs for internet objects, then ports,
                        // neighbors, backup and console for IP devices, then objects and their
                        // rules for EAP records.
                        if (server is InternetObjectTable)
                        {
                            var io = server as InternetObjectTable;
                            if (io.internetobjecturlss?.Count > 0)
                            {
                                var list = io.internetobjecturlss.ToList();
                                list.ForEach(m =>
                                {
                                    m.parent = null;
                                });
                                io.internetobjecturlss = list;
                            }
                            else
                            {
                                io.internetobjecturlss = null;
                            }
                        }
                        if (server is IpDeviceTable)
                        {
                            var ipdevice = server as IpDeviceTable;
                            if (ipdevice.ipdeviceports?.Count > 0)
                            {
                                var list = ipdevice.ipdeviceports.ToList();
                                list.ForEach(m =>
                                {
                                    m.parent = null;
                                });
                                ipdevice.ipdeviceports = list;
                            }
                            else
                            {
                                ipdevice.ipdeviceports = null;
                            }
                            // Neighbors follow the same rule as ports: members lose parent, and an
                            // empty or null collection becomes null.
                            if (ipdevice.ipdeviceneighbors?.Count > 0)
                            {
                                var list = ipdevice.ipdeviceneighbors?.ToList();
                                list.ForEach(m =>
                                {
                                    m.parent = null;
                                });
                                ipdevice.ipdeviceneighbors = list;
                            }
                            else
                            {
                                ipdevice.ipdeviceneighbors = null;
                            }
                            if (ipdevice.ipdevicebackup != null)
                            {
                                ipdevice.ipdevicebackup.parent = null;
                            }
                            if (ipdevice.ipdeviceconsole != null)
                            {
                                ipdevice.ipdeviceconsole.parent = null;
                            }
                        }
                        // Each EAP object loses its parent and has its rules normalised. The
                        // eapobjects collection itself is reassigned only when it is empty, to
                        // null; otherwise it keeps the collection it was loaded with.
                        if (server is EAPTable)
                        {
                            var eap = server as EAPTable;
                            if (eap.eapobjects?.Count > 0)
                            {
                                foreach (var oo in eap.eapobjects.ToList())
                                {
                                    oo.parent = null;
                                    if (oo.eapobjectrules?.Count > 0)
                                    {
                                        var list = oo.eapobjectrules.ToList();
                                        list.ForEach(m =>
                                        {
                                            m.parent = null;
                                        });
                                        oo.eapobjectrules = list;
                                    }
                                    else
                                    {
                                        oo.eapobjectrules = null;
                                    }
                                }
                            }
                            else
                            {
                                eap.eapobjects = null;
                            }
                        }
                    });
                    // Reused records are appended and the whole list is re-sorted
                    // case-insensitively, because loaded and reused records arrive as two
                    // separately ordered groups.
                    if (dataList != null && dataList.Count > 0)
                    {
                        rsp.AddRange(dataList);
                        rsp.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }
                    // An empty result becomes null, so callers must treat a null list as holding
                    // no records.
                    return rsp.Count > 0 ? rsp : null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown. During SyncFromDatabase, this leaves the
                // failing list and all later lists with their previous values.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Writes the transferred records of type T back according to option. Returns true when it
        /// deleted, queued, or in simulation would have queued, anything. When bSimulate is true,
        /// nothing is removed, added or saved, and funcLogger still receives the same operations.
        /// Even then, dataList and its records are filtered, renamed, re-keyed and re-checksummed
        /// in place. Changes are saved every batchSize rows, so earlier batches stay committed if a
        /// later step fails.
        /// </summary>
        private bool SetEntityList<T>(List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : EntityTable
        {
            bool rsp = false;
            try
            {
                // RowVersion is cleared on every incoming record here, and again on each record
                // just before it is added.
                dataList?.ForEach(m =>
                {
                    m.RowVersion = null;
                });
                int count = 0;
                using (QuaroViaContext aargDC = PelvatraAtlas_COPIA.GetDbContext())
                {
                    // All stored records of this type are loaded once. The delete passes and the
                    // rename collision checks below work on this in-memory copy.
                    List<T> entitys = aargDC.entitys.OfType<T>().ToList();
                    // No incoming records for this type, so only deletions are possible.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        // Without OVERWRITE, only stored records named in names_to_restore are
                        // removed, matched case-insensitively and logged with a type-changed
                        // marker. If names_to_restore is null, nothing is deleted. The method
                        // returns true either way.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            if (names_to_restore != null)
                            {
                                var bad_ones = entitys.Where(m => names_to_restore.Any(x => string.Compare(x, m.name, true) == 0)).ToList();
                                count = 0;
                                foreach (var m in bad_ones)
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, m.name + " *** TYPE CHANGED ***");
                                    }
                                    if (!bSimulate)
                                    {
                                        aargDC.entitys.Remove(m);
                                        count++;
                                        // Batch flush example: with batchSize 100, the 100th
                                        // removal triggers SaveChanges and resets the counter. So
                                        // 250 removals are saved as 100, 100 and 50, the last by
                                        // the check after the loop.
                                        if (count >= batchSize)
                                        {
                                            aargDC.SaveChanges();
                                            count = 0;
                                        }
                                    }
                                }
                                if (!bSimulate && count > 0)
                                {
                                    aargDC.SaveChanges();
                                }
                            }
                            return true;
                        }
                        // OVERWRITE with no incoming records deletes every stored record of this
                        // type, or only those whose exact name is in names_to_restore.
                        count = 0;
                        foreach (var m in entitys.Where(x => names_to_restore == null || names_to_restore.Contains(x.name)))
                        {
                            if (funcLogger != null)
                            {
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, m.name);
                            }
                            if (!bSimulate)
                            {
                                aargDC.entitys.Remove(m);
                                count++;
                                if (count >= batchSize)
                                {
                                    aargDC.SaveChanges();
                                    count = 0;
                                }
                            }
                            // rsp becomes true for any matched record, in simulation as well.
                            rsp = true;
                        }
                        if (!bSimulate && count > 0)
                        {
                            aargDC.SaveChanges();
                        }
                    }
                    else
                    {
                        // Incoming records that were not requested are removed from the list
                        // itself, matched by exact name.
                        if (names_to_restore != null)
                        {
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        // dict holds the stored names upper-cased and serves as the collision set
                        // when choosing a new name during rename.
                        var dict = new Dictionary<string, DateTime>();
                        entitys.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                        count = 0;
                        // lookup maps each surviving incoming record's final name, upper-cased, to
                        // its old name after a rename, or to an empty string when it replaces a
                        // stored record of the same name. Records with no entry are new, and the
                        // logging step below relies on that.
                        var lookup = new Dictionary<string, string>();
                        foreach (var entity in entitys)
                        {
                            bool delete = false;
                            // Case-insensitive match. When several incoming records share a name,
                            // only the first is considered for this stored record.
                            var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (data == null)
                            {
                                // A stored record with no incoming counterpart is deleted only
                                // under OVERWRITE. When names_to_restore is given, its exact name
                                // must also be listed.
                                delete = option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                // Same name, different modify time: RENAME keeps the stored record
                                // and gives the incoming one the first free numeric suffix.
                                // Example: with Srv and Srv_1 stored and srv incoming, srv_1
                                // collides with SRV_1 in dict, so srv_2 is chosen and lookup maps
                                // SRV_2 to srv.
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    for (int i = 1; ; i++)
                                    {
                                        var try_name = string.Format("{0}_{1}", data.name, i);
                                        // A candidate must be free among stored names and among
                                        // incoming names. The loop has no upper bound and stops at
                                        // the first free suffix.
                                        if (!dict.ContainsKey(try_name.ToUpper()) && !dataList.Any(m => string.Compare(m.name, try_name, true) == 0))
                                        {
                                            lookup[try_name.ToUpper()] = data.name;
                                            data.name = try_name;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other option replaces the stored record: it is deleted
                                    // now and the incoming one is inserted later. The empty lookup
                                    // entry makes the insert log as UPDATE.
                                    lookup[data.name.ToUpper()] = string.Empty;
                                    delete = true;
                                }
                            }
                            else
                            {
                                // Identical modify time: the stored record stays, and the incoming
                                // copy is removed from the list so it is not inserted.
                                if (funcLogger != null)
                                {
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                }
                                dataList.Remove(data);
                            }
                            if (delete)
                            {
                                // A stored record being replaced is not logged as DELETE, because
                                // its replacement is logged as UPDATE later.
                                if (!lookup.ContainsKey(entity.name.ToUpper()))
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                    }
                                }
                                if (!bSimulate)
                                {
                                    aargDC.entitys.Remove(entity);
                                    count++;
                                    if (count >= batchSize)
                                    {
                                        aargDC.SaveChanges();
                                        count = 0;
                                    }
                                }
                                rsp = true;
                            }
                        }
                        // Pending deletions are saved before any insert is queued, so replaced
                        // rows are gone before records with the same name are added.
                        if (!bSimulate && count > 0)
                        {
                            aargDC.SaveChanges();
                            count = 0;
                        }
                        // Everything still in dataList is inserted: records new to the database,
                        // renamed copies and replacements.
                        foreach (var data in dataList)
                        {
                            // Outside OVERWRITE, every inserted record gets a fresh uuid. Single
                            // children take that uuid directly, while collection members get their
                            // own new uuid and point back through mother_uuid. Under OVERWRITE,
                            // the incoming uuids are kept as they are.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = Guid.NewGuid();
                                if (data.entitysnmp != null)
                                {
                                    data.entitysnmp.uuid = data.uuid;
                                }
                                if (data.entityazure != null)
                                {
                                    data.entityazure.uuid = data.uuid;
                                }
                                if (data.entitysql != null)
                                {
                                    data.entitysql.uuid = data.uuid;
                                    data.entitysql.entitysqlotherinstances?.ToList().ForEach(m =>
                                    {
                                        m.uuid = Guid.NewGuid();
                                        m.mother_uuid = data.uuid;
                                    });
                                }
                                if (data.entityoracle != null)
                                {
                                    data.entityoracle.uuid = data.uuid;
                                    data.entityoracle.entityoracleotherinstances?.ToList().ForEach(m =>
                                    {
                                        m.uuid = Guid.NewGuid();
                                        m.mother_uuid = data.uuid;
                                    });
                                }
                                if (data.entityexchange != null)
                                {
                                    data.entityexchange.uuid = data.uuid;
                                }
                                data.entitylicensedproducts?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                                data.entityextendedpropertys?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                                data.entityroles?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                                data.entityapplications?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                                data.entitydependencys?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                                data.entitypreferredengines?.ToList().ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                                // These type branches are exclusive through else-if. The rules
                                // under each EAP object keep their existing uuids.
                                if (data is IpDeviceTable)
                                {
                                    var ip = data as IpDeviceTable;
                                    ip.ipdeviceneighbors?.ToList().ForEach(m =>
                                    {
                                        m.uuid = Guid.NewGuid();
                                        m.mother_uuid = data.uuid;
                                    });
                                    ip.ipdeviceports?.ToList().ForEach(m =>
                                    {
                                        m.uuid = Guid.NewGuid();
                                        m.mother_uuid = data.uuid;
                                    });
                                    if (ip.ipdevicebackup != null)
                                    {
                                        ip.ipdevicebackup.uuid = data.uuid;
                                    }
                                    if (ip.ipdeviceconsole != null)
                                    {
                                        ip.ipdeviceconsole.uuid = data.uuid;
                                    }
                                }
                                else if (data is EAPTable)
                                {
                                    var eap = data as EAPTable;
                                    eap.eapobjects?.ToList().ForEach(m =>
                                    {
                                        m.uuid = Guid.NewGuid();
                                        m.mother_uuid = data.uuid;
                                    });
                                }
                                else if (data is InternetObjectTable)
                                {
                                    var io = data as InternetObjectTable;
                                    io.internetobjecturlss?.ToList().ForEach(m =>
                                    {
                                        m.uuid = Guid.NewGuid();
                                        m.mother_uuid = data.uuid;
                                    });
                                }
                            }
                            // The checksum is computed after renaming and re-keying, from the
                            // record as it will be added.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;
                            if (funcLogger != null)
                            {
                                // lookup[...] throws KeyNotFoundException for a name with no
                                // entry, and the catch turns that into an INSERT log entry. An
                                // empty entry logs UPDATE; a non-empty one logs RENAME with the
                                // new and old names.
                                try
                                {
                                    var old_name = lookup[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(old_name))
                                    {
                                        if (funcLogger != null)
                                        {
                                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                        }
                                    }
                                    else
                                    {
                                        if (funcLogger != null)
                                        {
                                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, old_name);
                                        }
                                    }
                                }
                                catch
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                                    }
                                }
                            }
                            // Adds share the batch counter, which was reset to zero after the
                            // delete flush.
                            if (!bSimulate)
                            {
                                aargDC.entitys.Add(data);
                                count++;
                                if (count >= batchSize)
                                {
                                    aargDC.SaveChanges();
                                    count = 0;
                                }
                            }
                            // rsp becomes true once any record reaches this point, in simulation
                            // too.
                            rsp = true;
                        }
                        if (!bSimulate && count > 0)
                        {
                            aargDC.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go to funcLogger and the log but are not rethrown, so rsp keeps its
                // current value. Changes not yet saved are discarded with the context, while
                // batches already saved remain.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return rsp;
        }

        /// <summary>
        /// Refreshes every list from the database when the base check reports a change or bForced
        /// is set. The single | evaluates IsChanged even when bForced is true. The out value of
        /// GetSqlType is discarded.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            GetSqlType(out _);
            if (IsChanged(this) | bForced)
            {
                // Without force, each current list is passed in so unchanged records are reused;
                // with force, null is passed and the type is reloaded in full. Each assignment may
                // set the list to null.
                windows = GetEntityList(bForced == false ? windows : null);
                unix = GetEntityList(bForced == false ? unix : null);
                ip = GetEntityList(bForced == false ? ip : null);
                iseries = GetEntityList(bForced == false ? iseries : null);
                xenserver = GetEntityList(bForced == false ? xenserver : null);
                cluster = GetEntityList(bForced == false ? cluster : null);
                printer = GetEntityList(bForced == false ? printer : null);
                vmware = GetEntityList(bForced == false ? vmware : null);
                internet = GetEntityList(bForced == false ? internet : null);
                office365 = GetEntityList(bForced == false ? office365 : null);
                sqlmi = GetEntityList(bForced == false ? sqlmi : null);
                // generic is refreshed here before link and eap, which differs from the order in
                // GetDataRecords.
                generic = GetEntityList(bForced == false ? generic : null);
                link = GetEntityList(bForced == false ? link : null);
                eap = GetEntityList(bForced == false ? eap : null);
            }
        }

        /// <summary>
        /// Writes every list back under the same change gate, making one SetEntityList call, and so
        /// one context, per type with the default batch size of 100. The boolean results are
        /// ignored. Failures are swallowed inside SetEntityList, so one type failing does not stop
        /// the types after it.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            GetSqlType(out _);
            if (IsChanged(this) | bForced)
            {
                // The lists are passed as the same objects, so the filtering, renaming and uuid
                // changes made by SetEntityList remain visible on this object afterwards.
                SetEntityList(windows, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(unix, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(ip, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(iseries, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(xenserver, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(cluster, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(printer, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(vmware, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(internet, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(office365, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(sqlmi, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(generic, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(link, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                SetEntityList(eap, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
