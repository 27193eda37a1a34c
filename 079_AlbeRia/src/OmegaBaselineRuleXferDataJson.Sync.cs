/*
 * Moves baseline rules between the per-category lists of this class and the database through
 * Entity Framework contexts. SyncFromDatabase picks the categories that the lowered subtype
 * selects and refreshes each list with GetEntityList, which reads rules with their child rows
 * untracked and reuses unchanged cached entries. SyncToDatabase selects the same categories and
 * hands each list to SetEntityList. That method deletes, skips, renames or adds rules according to
 * the restore option, reports each step to the optional logger, saves in batches, and in simulate
 * mode only reports. Both sync methods act only when IsChanged reports a change or bForced is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Data.Entity;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using ExceptionExtensions = DrareVel.ExceptionExtensions;
using RalriTor;

namespace AlbeRia
{
    public partial class OmegaBaselineRuleXferDataJson : CoreXferDataJson
    {
        /// <summary>
        /// A single logger, shared by all instances and named after the declaring class;
        /// SetEntityList uses it for fatal entries.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true once any rule has been deleted or added (or would be, in simulate mode),
        /// and also on the early non-overwrite path with an empty list. Exceptions are reported and
        /// logged, never thrown to the caller. The result reflects the work reached before a
        /// failure, and batches already saved stay in the database.
        /// </summary>
        private bool SetEntityList<T>(List<T> dataList, OmegaRestoreOption option,
            OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : OmegaBaselineRuleTable
        {
            bool r = false;
            try
            {
                using (var context = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    // All stored rules of type T are loaded tracked in this context, so the Remove
                    // and Add calls below act on them and SaveChanges writes them.
                    List<T> entities = context.omegabaselinerules.OfType<T>().ToList();

                    if (dataList == null || dataList.Count <= 0)
                    {
                        // With no incoming rules and an option other than OVERWRITE, only the
                        // rules named in names_to_restore, compared without case, are deleted and
                        // reported as type changed. With no name list, nothing is touched. This
                        // branch returns true even when no rule matched.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            // we need to delete out our own entities but only if they are the same type
                            if (names_to_restore != null)
                            {
                                // get list of baseline rules of this type that match the names to restore
                                var bl_list = entities.Where(m => names_to_restore.Any(q => q.ToLower() == m.name.ToLower())).ToList();

                                int count = 0;
                                foreach (var entity in bl_list)
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name + " *** TYPE CHANGED ***", null);
                                    if (!bSimulate)
                                    {
                                        context.omegabaselinerules.Remove(entity);
                                        count++;
                                        // A save runs after every batchSize removals. With the
                                        // default of 100 and 250 matches, saves happen after 100
                                        // and 200, and the last 50 are saved below.
                                        if (count >= batchSize)
                                        {
                                            context.SaveChanges();
                                            count = 0;
                                        }
                                    }
                                }
                                if (!bSimulate) if (count > 0) context.SaveChanges();
                            }
                            return true;
                        }

                        // OVERWRITE with no incoming rules deletes every stored rule of this type,
                        // or only those in names_to_restore. This Contains is case-sensitive,
                        // unlike the match above.
                        int count3 = 0;
                        foreach (var entity in entities.Where(m => names_to_restore == null || names_to_restore.Contains(m.name)))
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                            if (!bSimulate)
                            {
                                context.omegabaselinerules.Remove(entity);
                                count3++;
                                if (count3 >= batchSize)
                                {
                                    context.SaveChanges();
                                    count3 = 0;
                                }
                            }
                            r = true;
                        }
                        if (count3 > 0) context.SaveChanges();
                    }
                    else
                    {
                        // remove rules we don't need!!
                        if (names_to_restore != null)
                        {
                            // The caller's list is trimmed in place to the requested names,
                            // matched with exact case.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }

                        // build dictionary of all rules in database currently
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Upper-cased stored names map to their header times; the RENAME path uses
                        // the keys to avoid names already taken.
                        entities.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                        int count2 = 0;
                        // renameList maps an upper-cased incoming name either to the old name it
                        // was renamed from, or to an empty string when it replaces a deleted
                        // stored rule. Names absent from it are reported as inserts later.
                        Dictionary<string, string> renameList = new Dictionary<string, string>();

                        foreach (var entity in entities)
                        {
                            bool bDelete = false;
                            // Each stored rule is matched with an incoming one by name, without
                            // case. With no match, it is deleted under OVERWRITE. With a different
                            // header time, it is renamed or replaced. With the same time, it is
                            // skipped and dropped from dataList so it is not added again.
                            T dataExists = dataList.Where((m) => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (dataExists == null)
                            {
                                // delete the entity if we are restoring
                                bDelete = (option == OmegaRestoreOption.OVERWRITE) && (names_to_restore == null || names_to_restore.Contains(entity.name));
                            }
                            else if (dataExists.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                // existing entity is different, check restore option
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    // get the index number that doesn't already exist
                                    int nInc = 1;
                                    // Tries the suffixes _1, _2 and so on until the name is free
                                    // in both the database and the incoming list. For example,
                                    // incoming Disk, with Disk and Disk_1 stored, becomes Disk_2.
                                    // The stored rule is kept, and the renamed incoming one is
                                    // added below.
                                    do
                                    {
                                        string nameBump = string.Format("{0}_{1}", dataExists.name, nInc);
                                        if (!dict.ContainsKey(nameBump.ToUpper()) && !dataList.Any(m => string.Compare(m.name, nameBump, true) == 0))
                                        {
                                            renameList[nameBump.ToUpper()] = dataExists.name;
                                            dataExists.name = nameBump;
                                            break;
                                        }
                                        nInc++;
                                    } while (true);
                                }
                                else
                                {
                                    // Any option other than RENAME deletes the stored rule so the
                                    // incoming one replaces it. The empty entry makes the later
                                    // report say UPDATE instead of a DELETE followed by an INSERT.
                                    renameList[dataExists.name.ToUpper()] = string.Empty;
                                    bDelete = true;
                                }
                            }
                            else
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, dataExists.name, null);
                                dataList.Remove(dataExists);
                            }
                            if (bDelete)
                            {
                                // Replaced rules, found in renameList, are not reported as deleted
                                // here, because their re-add is reported as an update.
                                if (!renameList.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                }
                                if (!bSimulate)
                                {
                                    context.omegabaselinerules.Remove(entity);
                                    count2++;
                                    // count2 is shared by deletions and additions, so one batch
                                    // can mix both.
                                    if (count2 >= batchSize)
                                    {
                                        // do saves in batch sizes instead of all at once
                                        context.SaveChanges();
                                        count2 = 0;
                                    }
                                }
                                r = true;
                            }
                        }

                        // handle stuff that doesn't already exist in the database as well!
                        foreach (var data in dataList)
                        {
                            // create a new uuid if renaming or re-adding
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                // Outside OVERWRITE, the rule and all its child rows get new
                                // uuids, and each child's mother_uuid is set to the new rule uuid.
                                // A renamed copy therefore does not carry the uuid of the stored
                                // rule it sits beside.
                                data.uuid = Guid.NewGuid();
                                if (data is OmegaRulePSTable)
                                {
                                    (data as OmegaRulePSTable).omegarulepsparams?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                }
                                else if (data is OmegaRuleWMITable)
                                {
                                    (data as OmegaRuleWMITable).omegarulewmiparams?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                }
                                else if (data is OmegaRuleUnixTable)
                                {
                                    (data as OmegaRuleUnixTable).omegaruleunixparams?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                }
                                else if (data is OmegaRuleDownTable)
                                {
                                    (data as OmegaRuleDownTable).omegaruledownscripts?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                    (data as OmegaRuleDownTable).omegaruledowncascadelogics?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                }
                                else if (data is OmegaRuleServiceTable)
                                {
                                    (data as OmegaRuleServiceTable).omegaruleoneservices?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                }
                                else if (data is OmegaRuleProcTable)
                                {
                                    (data as OmegaRuleProcTable).omegaruleoneprocs?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                }
                                else if (data is OmegaRulePerfTable)
                                {
                                    (data as OmegaRulePerfTable).omegaruleonecounters?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                                }
                            }

                            // The checksum is computed from the rule as it now stands, after any
                            // rename and new uuids.
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null; // we don't want the row version to get restored

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The indexer throws KeyNotFoundException for a name not in
                                    // renameList, and the catch turns that into an INSERT report.
                                    // An empty old name means a replacement, reported as UPDATE;
                                    // any other value means a RENAME from that name.
                                    string oldName = renameList[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(oldName))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, oldName);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                                }
                            }

                            if (!bSimulate)
                            {
                                context.omegabaselinerules.Add(data);
                                count2++;
                                if (count2 >= batchSize)
                                {
                                    // do saves in batch sizes instead of all at once
                                    context.SaveChanges();
                                    count2 = 0;
                                }
                            }
                            // r is set even in simulate mode, where nothing is added.
                            r = true;
                        }
                        // Writes the last partial batch. In simulate mode count2 stays zero, so
                        // nothing is saved.
                        if (count2 > 0) context.SaveChanges();
                    }
                }
            }
            catch (Exception e)
            {
                // The failure is reported to the logger as an ERROR step and logged at fatal level
                // with its trace. The method then returns r as it stood.
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ExceptionExtensions.ExceptionSimpleToString(e), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(e));
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return r;
        }

        // The rules of one type as the database holds them, with their child rows; with a list already read,
        // only the rules changed since (by modify time) are read again, the others kept
        private List<T> GetEntityList<T>(List<T> dataList) where T : OmegaBaselineRuleTable
        {
            using (var context = PelvatraOmega_COPIA.GetDbContext(null))
            {
                // AsNoTracking keeps the returned rules detached from the context, which is
                // disposed on return. Every ICollection<> property of T is loaded eagerly with
                // Include by its property name.
                IQueryable<T> query = context.omegabaselinerules.OfType<T>().AsNoTracking();
                foreach (var child in typeof(T).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(ICollection<>)))
                    query = query.Include(child.Name);
                List<T> entities;
                if (dataList == null || dataList.Count == 0)
                    entities = query.ToList();
                else
                {
                    // For an incremental read, a map from name to time is built for all stored
                    // rules. Cached entries whose name is gone or whose time differs are dropped
                    // from the caller's list, the names of the survivors are taken out of the map,
                    // and only the names left are read in full. For example, with A(t1) and B(t2)
                    // cached and A(t1), B(t3), C(t4) stored, A is kept while B and C are read
                    // again.
                    var dict = context.omegabaselinerules.OfType<T>().Select(m => new { m.name, m.record_header.modify_time_utc }).ToList()
                                 .ToDictionary(m => m.name.ToUpper(), m => m.modify_time_utc);
                    dataList.RemoveAll(m => !dict.TryGetValue(m.name.ToUpper(), out DateTime t) || t != m.record_header.modify_time_utc);
                    foreach (var m in dataList)
                        dict.Remove(m.name.ToUpper());
                    var names = dict.Keys.ToList();
                    // Stored names are upper-cased before being compared with the upper-cased map
                    // keys.
                    entities = query.Where(m => names.Contains(m.name.ToUpper())).ToList();
                }
                // the child rows point back to their rule: cut that link so that the rule can be written as JSON
                foreach (var entity in entities)
                {
                    (entity as OmegaRulePSTable)?.omegarulepsparams?.ToList().ForEach(m => m.parent = null);
                    (entity as OmegaRuleWMITable)?.omegarulewmiparams?.ToList().ForEach(m => m.parent = null);
                    (entity as OmegaRuleUnixTable)?.omegaruleunixparams?.ToList().ForEach(m => m.parent = null);
                    (entity as OmegaRuleDownTable)?.omegaruledownscripts?.ToList().ForEach(m => m.parent = null);
                    (entity as OmegaRuleDownTable)?.omegaruledowncascadelogics?.ToList().ForEach(m => m.parent = null);
                    (entity as OmegaRuleServiceTable)?.omegaruleoneservices?.ToList().ForEach(m => m.parent = null);
                    (entity as OmegaRuleProcTable)?.omegaruleoneprocs?.ToList().ForEach(m => m.parent = null);
                    (entity as OmegaRulePerfTable)?.omegaruleonecounters?.ToList().ForEach(m => m.parent = null);
                }
                if (dataList != null && dataList.Count > 0)
                {
                    // Kept cached entries are merged with the fresh ones and sorted by name
                    // without case, so an incremental result is sorted, while a full read keeps
                    // the query's order.
                    entities.AddRange(dataList);
                    entities.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                }
                // An empty result is returned as null, so the field it is assigned to becomes null
                // when the type has no rules.
                return entities.Count > 0 ? entities : null;
            }
        }

        // This is the main source of knowledge for what needs to be changed every time a new category is added. //
        public override void SyncFromDatabase(bool bForced)
        {
            // convert sub_type to lower case one time
            this.subtype = this.subtype?.ToLower();

            // bForced skips the IsChanged check and also passes null to GetEntityList, which turns
            // each refresh into a full read instead of reusing the cached list.
            if (IsChanged(this) || bForced)
            {
                // A category is refreshed when subtype is empty, names that category, or is the
                // umbrella baseline name; for example, subtype omegaruleps refreshes only ps.
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulesla".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) sla = GetEntityList<OmegaRuleSLATable>(bForced ? null : sla);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulecommand".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) command = GetEntityList<OmegaRuleCommandTable>(bForced ? null : command);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulewus".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) wus = GetEntityList<OmegaRuleWUSTable>(bForced ? null : wus);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleprinter".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) printer = GetEntityList<OmegaRulePrinterTable>(bForced ? null : printer);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulereg".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) reg = GetEntityList<OmegaRuleRegTable>(bForced ? null : reg);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulefile".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) file = GetEntityList<OmegaRuleFileTable>(bForced ? null : file);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleconnect".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) connect = GetEntityList<OmegaRuleConnectTable>(bForced ? null : connect);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulesslcert".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) sslcert = GetEntityList<OmegaRuleSSLCertTable>(bForced ? null : sslcert);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleps".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) ps = GetEntityList<OmegaRulePSTable>(bForced ? null : ps);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulewmi".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) wmi = GetEntityList<OmegaRuleWMITable>(bForced ? null : wmi);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruledown".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) down = GetEntityList<OmegaRuleDownTable>(bForced ? null : down);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleservice".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) service = GetEntityList<OmegaRuleServiceTable>(bForced ? null : service);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleproc".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) proc = GetEntityList<OmegaRuleProcTable>(bForced ? null : proc);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleperf".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) perf = GetEntityList<OmegaRulePerfTable>(bForced ? null : perf);
                // All five unix flavours and the plain unix name refresh the one unix list, since
                // they share it and differ only by category.
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleunix".ToLower() ||
                    subtype == "omegarulelinux".ToLower() ||
                    subtype == "omegaruleaix".ToLower() ||
                    subtype == "omegarulehpux".ToLower() ||
                    subtype == "omegarulesolaris".ToLower() ||
                    subtype == "omegarulesco".ToLower() ||
                    subtype == "Pelvatra Omega Baseline".ToLower()) unix = GetEntityList<OmegaRuleUnixTable>(bForced ? null : unix);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleas400status".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) as400status = GetEntityList<OmegaRuleAS400StatusTable>(bForced ? null : as400status);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleas400perf".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) as400perf = GetEntityList<OmegaRuleAS400PerfTable>(bForced ? null : as400perf);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleas400text".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) as400text = GetEntityList<OmegaRuleAS400TextTable>(bForced ? null : as400text);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleas400msgq".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) as400msgq = GetEntityList<OmegaRuleAS400MsgQTable>(bForced ? null : as400msgq);
            }
        }

        // This is the main source of knowledge for what needs to be changed every time a new category is added. //
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            // convert sub_type to lower case one time
            this.subtype = this.subtype?.ToLower();

            // Uses the same subtype selection as SyncFromDatabase. Each selected list is passed to
            // SetEntityList with the same option, logger, task uuid, simulate flag and name list.
            if (IsChanged(this) || bForced)
            {
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulesla".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(sla, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleprinter".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(printer, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulewus".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(wus, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulereg".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(reg, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleconnect".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(connect, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulefile".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(file, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulecommand".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(command, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulesslcert".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(sslcert, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleps".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(ps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegarulewmi".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(wmi, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruledown".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(down, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleservice".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(service, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleproc".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(proc, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleperf".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(perf, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                // For any unix flavour, the whole unix list is written, with rows of every
                // category in it, not only the rows of the named flavour.
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleunix".ToLower() ||
                    subtype == "omegarulelinux".ToLower() ||
                    subtype == "omegaruleaix".ToLower() ||
                    subtype == "omegarulehpux".ToLower() ||
                    subtype == "omegarulesolaris".ToLower() ||
                    subtype == "omegarulesco".ToLower() ||
                    subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(unix, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                // Categories are written one after another, each in its own context. Because
                // SetEntityList catches its own exceptions, a failure in one category does not
                // stop the later ones or undo those already saved.
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleas400status".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(as400status, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleas400perf".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(as400perf, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleas400text".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(as400text, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                if (string.IsNullOrEmpty(subtype) || subtype == "omegaruleas400msgq".ToLower() || subtype == "Pelvatra Omega Baseline".ToLower()) SetEntityList(as400msgq, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
    }
}
