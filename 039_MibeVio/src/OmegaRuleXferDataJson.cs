/*
 * Copies the Active Directory rules between the database and six JSON-serializable lists, one per
 * rule subtype. SyncFromDatabase fills each list that Wants selects through GetEntityList, which
 * keeps entries whose modify time still matches the database and reads the rest again, loading
 * their child rows. SyncToDatabase passes each selected list to SetEntityList, which matches
 * backup rules to stored rules by case-insensitive name and, depending on the restore option,
 * skips, deletes, renames or replaces them before inserting what remains. GetDataRecords lists the
 * names and modify details of one subtype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DrareVel;
using ObleNia;
using RalriTor;
using RenvaRix;
using RenvaRix.Models;

namespace MibeVio
{
    /// <summary>
    /// Backup and restore of the Active Directory rules (VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE and its child rows) as JSON,
    /// as ImportControlInfo, ExportControlInfo and ReadImportZIP hand it to OmegaXferDataJson.
    /// </summary>
    public class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each list holds rules of a single subtype. After a read it is sorted by name, ignoring
        /// case, and it is null when no rule matched, because GetEntityList returns null for an
        /// empty result.
        /// </summary>
        public List<OmegaSDKRuleServiceTable> service { get; set; }
        public List<OmegaSDKRulePerfTable> perf { get; set; }
        public List<OmegaSDKRulePSTable> ps { get; set; }
        public List<OmegaSDKRuleLDAPQueryTable> LDAPQuery { get; set; }
        public List<OmegaSDKRuleDNSTable> DNS { get; set; }
        public List<OmegaSDKRuleActiveDirectoryTable> ActiveDirectory { get; set; }

        // A rule type is in the transfer when no subtype is given, when the whole rule table is asked for ("omegasdkrule"),
        // or when its discriminator (or its short name) is listed; the Windows baseline types also come with "Pelvatra Omega Baseline".
        bool Wants(string discriminator, bool baseline = false)
        {
            // List.Contains compares case-sensitively, so only lowercase entries match the
            // literals below.
            List<string> subtypes = GetSubTypes();
            if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule"))
                return true;
            if (baseline && subtypes.Contains("pelvatra omega baseline"))
                return true;
            // This also accepts the short name: "omegasdkruleldapquery" minus its first 12
            // characters gives "ldapquery". Every discriminator passed in must be at least 12
            // characters long, or Substring throws.
            return subtypes.Contains(discriminator) || subtypes.Contains(discriminator.Substring("omegasdkrule".Length));
        }

        public override ImportSelection GetDataRecords()
        {
            IEnumerable<OmegaSDKRuleTable> rules = null;
            // Both the full discriminator and the short name are accepted. A null or unknown
            // subtype returns null instead of an empty selection.
            switch (subtype?.ToLower())
            {
                case "omegasdkruleservice": case "service": rules = service; break;
                case "omegasdkruleperf": case "perf": rules = perf; break;
                case "omegasdkruleps": case "ps": rules = ps; break;
                case "omegasdkruleldapquery": case "ldapquery": rules = LDAPQuery; break;
                case "omegasdkruledns": case "dns": rules = DNS; break;
                case "omegasdkruleactivedirectory": case "activedirectory": rules = ActiveDirectory; break;
                default: return null;
            }
            // When the chosen list is null, objects is null as well. Each entry copies only the
            // name and the modify details from record_header.
            return new ImportSelection()
            {
                objects = rules?.Select(m => new ImportObject
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine,
                }).ToList()
            };
        }

        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                using (var context = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(null))
                {
                    // plain objects, children loaded here: the lists are written out after the context is gone
                    context.Configuration.ProxyCreationEnabled = false;
                    context.Configuration.LazyLoadingEnabled = false;
                    // When forced, null is passed, so every matching rule is read again. Otherwise
                    // the current list lets rules whose modify time is unchanged be kept. The
                    // service, perf and PS types are also selected by the baseline subtype.
                    if (Wants("omegasdkruleservice", true)) service = GetEntityList(context, bForced ? null : service);
                    if (Wants("omegasdkruleperf", true)) perf = GetEntityList(context, bForced ? null : perf);
                    if (Wants("omegasdkruleps", true)) ps = GetEntityList(context, bForced ? null : ps);
                    if (Wants("omegasdkruleldapquery")) LDAPQuery = GetEntityList(context, bForced ? null : LDAPQuery);
                    if (Wants("omegasdkruledns")) DNS = GetEntityList(context, bForced ? null : DNS);
                    if (Wants("omegasdkruleactivedirectory")) ActiveDirectory = GetEntityList(context, bForced ? null : ActiveDirectory);
                }
            }
        }

        /// <summary>
        /// All six lists are written through one context, in the order below. Each SetEntityList
        /// call saves its own changes in batches.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                using (var context = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(null))
                {
                    if (Wants("omegasdkruleservice", true)) SetEntityList(context, service, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (Wants("omegasdkruleperf", true)) SetEntityList(context, perf, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (Wants("omegasdkruleps", true)) SetEntityList(context, ps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (Wants("omegasdkruleldapquery")) SetEntityList(context, LDAPQuery, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (Wants("omegasdkruledns")) SetEntityList(context, DNS, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (Wants("omegasdkruleactivedirectory")) SetEntityList(context, ActiveDirectory, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
            }
        }

        /// <summary>
        /// This also sets the inherited schema as a side effect: "dbo" for SQL Server and empty for
        /// any other type.
        /// </summary>
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraOmegaforActiveDirectory_COPIA.GetConnectionString();
            SQLType sqlType = PelvatraOmegaforActiveDirectory_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            schema = sqlType == SQLType.SQLServer ? "dbo" : string.Empty;
            return sqlType;
        }

        public override string GetCategory()
        {
            return "Pelvatra Omega for Active Directory Rule";
        }

        public override string GetSqlTableName()
        {
            return PelvatraOmegaforActiveDirectory_COPIA.RuleTable;
        }

        /// <summary>
        /// The query is limited to rules of type T. When a folder is set, it is also limited to
        /// that folder, and the empty-folder marker matches rows whose folderPath is null or "".
        /// </summary>
        private List<T> GetEntityList<T>(RenvaRixContext context, List<T> dataList) where T : OmegaSDKRuleTable
        {
            IQueryable<T> query = context.omegasdkrules.OfType<T>();
            if (!string.IsNullOrEmpty(folder))
            {
                if (folder.IsEmptyFolderPath())
                    query = query.Where(m => m.folderPath == null || m.folderPath == "");
                else
                    query = query.Where(m => m.folderPath == folder);
            }

            // rules unchanged since the last export stay as they are in the file; the others are read again
            var dict = query.Select(m => new { m.name, m.record_header.modify_time_utc }).ToList()
                .ToDictionary(m => m.name.ToUpper(), m => m.modify_time_utc);
            // A list entry is kept only if a stored rule with the same uppercased name has the
            // same modify time. For example, file "Svc A" at 10:00 against stored "SVC A" at 10:00
            // is kept, but against 11:00 it is read again. The dictionary above throws when two
            // stored names differ only by case.
            List<T> kept = (dataList ?? new List<T>())
                .Where(m => dict.ContainsKey(m.name.ToUpper()) && dict[m.name.ToUpper()] == m.record_header.modify_time_utc).ToList();
            var keptNames = kept.Select(m => m.name.ToUpper()).ToList();
            // Every matching row is loaded, and the kept names are then filtered out in memory.
            // Kept entries are not reloaded, so their child rows are whatever the list already
            // held.
            List<T> localList = query.ToList().Where(m => !keptNames.Contains(m.name.ToUpper())).ToList();

            // Child rows are loaded explicitly because lazy loading is off. Each child's parent is
            // set to null, so the written lists hold no link from a child back to its rule.
            foreach (var rule in localList)
            {
                if (rule is OmegaSDKRuleServiceTable)
                {
                    context.Entry(rule as OmegaSDKRuleServiceTable).Collection(m => m.omegasdkruleoneservices).Load();
                    (rule as OmegaSDKRuleServiceTable).omegasdkruleoneservices?.ToList().ForEach(m => m.parent = null);
                }
                if (rule is OmegaSDKRulePerfTable)
                {
                    context.Entry(rule as OmegaSDKRulePerfTable).Collection(m => m.omegasdkruleonecounters).Load();
                    (rule as OmegaSDKRulePerfTable).omegasdkruleonecounters?.ToList().ForEach(m => m.parent = null);
                }
                if (rule is OmegaSDKRulePSTable)
                {
                    context.Entry(rule as OmegaSDKRulePSTable).Collection(m => m.omegasdkrulepsparams).Load();
                    (rule as OmegaSDKRulePSTable).omegasdkrulepsparams?.ToList().ForEach(m => m.parent = null);
                }
            }

            // Kept and reread rules are merged and sorted by name, ignoring case, so the output
            // order does not depend on which rules were kept.
            localList.AddRange(kept);
            localList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
            return localList.Count <= 0 ? null : localList;
        }

        /// <summary>
        /// Returns true if any rule was deleted, replaced or inserted, including in simulation,
        /// where nothing is saved but every action is still logged. Changes are saved every
        /// batchSize operations.
        /// </summary>
        private bool SetEntityList<T>(RenvaRixContext context, List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
            where T : OmegaSDKRuleTable
        {
            bool bSet = false;
            int counter = 0;
            // All stored rules of type T are compared, regardless of folder.
            var localList = context.omegasdkrules.OfType<T>().ToList();
            dataList = dataList ?? new List<T>();
            // RemoveAll works on the list that was passed in, so when a selection is given the
            // caller's list also loses the unselected rules.
            if (names_to_restore != null)
                dataList.RemoveAll(m => !names_to_restore.Any(x => string.Compare(x, m.name, true) == 0));

            // This holds the uppercased names already in the database. The RENAME branch uses it
            // to find a free name.
            var dict = new Dictionary<string, DateTime>();
            localList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
            // The key is the uppercased final name. The value is the old name for a renamed rule,
            // or empty for a replaced one. Insert logging reads this below.
            var renameList = new Dictionary<string, string>();

            foreach (var localEntity in localList)
            {
                var remote_entity = dataList.FirstOrDefault(m => string.Compare(m.name, localEntity.name, true) == 0);
                if (remote_entity == null)
                {
                    // a selected rule missing from the backup is removed unless the restore keeps or renames
                    if (option == OmegaRestoreOption.RESTORE && (names_to_restore == null || names_to_restore.Any(x => string.Compare(x, localEntity.name, true) == 0)))
                    {
                        // The deletion is logged even in simulation.
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, localEntity.name, null);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(localEntity);
                            // After every 100 pending operations by default, the changes are saved
                            // and the counter restarts.
                            if (++counter >= batchSize) { context.SaveChanges(); counter = 0; }
                        }
                        bSet = true;
                    }
                }
                else if (remote_entity.record_header.modify_time_utc == localEntity.record_header.modify_time_utc)
                {
                    // Identical modify times mean nothing changed. Removing the entry from
                    // dataList keeps it out of the insert loop.
                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, remote_entity.name, null);
                    dataList.Remove(remote_entity);
                }
                else if (option == OmegaRestoreOption.RENAME)
                {
                    // This tries suffixes from 1 upward. If "Disk" and "Disk_1" exist, the backup
                    // rule becomes "Disk_2" and is later inserted beside the stored one.
                    for (var idx = 1; ; idx++)
                    {
                        var new_name = string.Format(@"{0}_{1}", remote_entity.name, idx);
                        if (!dict.ContainsKey(new_name.ToUpper()))
                        {
                            renameList[new_name.ToUpper()] = remote_entity.name;
                            remote_entity.name = new_name;
                            break;
                        }
                    }
                }
                else
                {
                    // Any other option replaces the rule: the stored one is removed here, and the
                    // backup copy is inserted below and logged as UPDATE.
                    renameList[remote_entity.name.ToUpper()] = string.Empty;
                    if (!bSimulate)
                    {
                        context.omegasdkrules.Remove(localEntity);
                        if (++counter >= batchSize) { context.SaveChanges(); counter = 0; }
                    }
                    bSet = true;
                }
            }
            // Pending removals are saved before any insert, so they reach the database first.
            if (!bSimulate && counter > 0)
            {
                context.SaveChanges();
                counter = 0;
            }

            foreach (var data in dataList)
            {
                // Only RESTORE keeps the backup uuids. Any other option gives the rule and its
                // child rows new uuids and points each child's mother_uuid at the new rule uuid.
                if (option != OmegaRestoreOption.RESTORE)
                {
                    data.uuid = Guid.NewGuid();
                    (data as OmegaSDKRuleServiceTable)?.omegasdkruleoneservices?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                    (data as OmegaSDKRulePerfTable)?.omegasdkruleonecounters?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                    (data as OmegaSDKRulePSTable)?.omegasdkrulepsparams?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                }
                // The checksum is recomputed from the restored values. RowVersion is cleared
                // before Add.
                data.record_header.md5_checksum = data.calculateCheckSum();
                data.RowVersion = null;
                if (funcLogger != null)
                {
                    string oldName;
                    // With no renameList entry the rule is new (INSERT). An empty old name means
                    // it replaced a stored rule (UPDATE). Otherwise the old name is logged with
                    // the RENAME.
                    if (!renameList.TryGetValue(data.name.ToUpper(), out oldName))
                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                    else if (string.IsNullOrEmpty(oldName))
                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                    else
                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, oldName);
                }
                if (!bSimulate)
                {
                    context.omegasdkrules.Add(data);
                    if (++counter >= batchSize) { context.SaveChanges(); counter = 0; }
                }
                bSet = true;
            }
            if (!bSimulate && counter > 0)
                context.SaveChanges();
            return bSet;
        }
    }
}
