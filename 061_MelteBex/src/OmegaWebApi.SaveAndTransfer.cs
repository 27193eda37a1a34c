/*
 * Saves, relocates and retags monitoring rules, seeds sample rules, and passes rule data in and
 * out through the transfer layer. Save picks a save method by the rule's runtime type. MoveGroup,
 * RenameGroup and UpdateTag change folder paths or tags in the rule table, either through a loaded
 * entity or with parameterized SQL. SeedOneTable reads sample rules from a JSON file or embedded
 * resource and either replaces every rule of one type or adds the missing ones. The import, export
 * and ZIP methods wrap one table's row count and modify time in a dictionary keyed by the
 * upper-cased meta key before calling OmegaXferDataJson, and FillDBSizeUsageRuleInfo turns a
 * tab-separated definition into a database-size rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using RalriTor;
using GarroLia;
using TellaVo;
using TaltaDex;
using PelsaLio;
using QuaveDex;
using log4net;
using Newtonsoft.Json;
using System.IO;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using System.Reflection;
using PelvatraOmegaforSQLServer_DATA.Models;

namespace MelteBex
{
    public partial class OmegaWebApi: MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// The checks run in order and return at the first match. Because an is test also matches
        /// subclasses, the first listed type that the rule is or derives from picks the save
        /// method.
        /// </summary>
        public System.Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser)
        {
            if (rule is OmegaBaselineRuleService) return SaveServiceRule(rule as OmegaBaselineRuleService, insert, auditUser);
            if (rule is OmegaBaselineRulePerf) return SavePerfRule(rule as OmegaBaselineRulePerf, insert, auditUser);
            if (rule is OmegaBaselineRulePS) return SavePSRule(rule as OmegaBaselineRulePS, insert, auditUser);
            if (rule is OmegaSDKRuleSQLQuery) return SaveSQLQueryRule(rule as OmegaSDKRuleSQLQuery, insert, auditUser);
            if (rule is OmegaSDKRuleSQLLogon) return SaveSQLLogonRule(rule as OmegaSDKRuleSQLLogon, insert, auditUser);
            if (rule is OmegaSDKRuleSQLJob) return SaveSQLJobRule(rule as OmegaSDKRuleSQLJob, insert, auditUser);
            if (rule is OmegaSDKRuleConcurrentUser) return SaveConcurrentUserRule(rule as OmegaSDKRuleConcurrentUser, insert, auditUser);
            if (rule is OmegaSDKRuleSQLLock) return SaveSQLLockRule(rule as OmegaSDKRuleSQLLock, insert, auditUser);
            if (rule is OmegaSDKRuleSQLDeadlock) return SaveSQLDeadlockRule(rule as OmegaSDKRuleSQLDeadlock, insert, auditUser);
            if (rule is OmegaSDKRuleDatabaseBackup) return SaveDatabaseBackupRule(rule as OmegaSDKRuleDatabaseBackup, insert, auditUser);
            if (rule is OmegaSDKRuleDatabaseIntegrityCheck) return SaveDatabaseIntegrityCheckRule(rule as OmegaSDKRuleDatabaseIntegrityCheck, insert, auditUser);
            if (rule is OmegaSDKRuleSQLProcessorUsage) return SaveSQLProcessorUsageRule(rule as OmegaSDKRuleSQLProcessorUsage, insert, auditUser);
            if (rule is OmegaSDKRuleSQLIOUsage) return SaveSQLIOUsageRule(rule as OmegaSDKRuleSQLIOUsage, insert, auditUser);
            if (rule is OmegaSDKRuleDatabaseSize) return SaveDatabaseSizeRule(rule as OmegaSDKRuleDatabaseSize, insert, auditUser);
            if (rule is OmegaSDKRuleTransactionLogSize) return SaveTransactionLogSizeRule(rule as OmegaSDKRuleTransactionLogSize, insert, auditUser);
            if (rule is OmegaSDKRuleQueryBlockedProcess) return SaveQueryBlockedProcessRule(rule as OmegaSDKRuleQueryBlockedProcess, insert, auditUser);
            if (rule is OmegaSDKRuleQueryRunawayProcess) return SaveQueryRunawayProcessRule(rule as OmegaSDKRuleQueryRunawayProcess, insert, auditUser);
            if (rule is OmegaSDKRuleRunawayQuery) return SaveRunawayQueryRule(rule as OmegaSDKRuleRunawayQuery, insert, auditUser);
            if (rule is OmegaSDKRuleInProcessRunawayQuery) return SaveInProcessRunawayQueryRule(rule as OmegaSDKRuleInProcessRunawayQuery, insert, auditUser);
            if (rule is OmegaSDKRuleBlockedQuery) return SaveBlockedQueryRule(rule as OmegaSDKRuleBlockedQuery, insert, auditUser);
            if (rule is OmegaSDKRuleSlowRunningTrigger) return SaveSlowRunningTriggerRule(rule as OmegaSDKRuleSlowRunningTrigger, insert, auditUser);
            if (rule is OmegaSDKRuleSlowRunningProcedure) return SaveSlowRunningProcedureRule(rule as OmegaSDKRuleSlowRunningProcedure, insert, auditUser);
            if (rule is OmegaSDKRuleAverageFragmentationInPercent) return SaveAverageFragmentationInPercentRule(rule as OmegaSDKRuleAverageFragmentationInPercent, insert, auditUser);
            if (rule is OmegaSDKRuleOfflineDatabase) return SaveOfflineDatabaseRule(rule as OmegaSDKRuleOfflineDatabase, insert, auditUser);
            if (rule is OmegaSDKRuleSecurity) return SaveSecurityRule(rule as OmegaSDKRuleSecurity, insert, auditUser);
            if (rule is OmegaSDKRuleLongRunningOpenTransactions) return SaveLongRunningOpenTransactionsRule(rule as OmegaSDKRuleLongRunningOpenTransactions, insert, auditUser);
            
            // A null rule fails every is test, so it ends here too, as does any type not listed
            // above.
            throw new MyUserException("Not implemented");
        }

        /// <summary>
        /// The rule is found by name and only its folder path changes. The uuid of the moved rule
        /// is returned.
        /// </summary>
        public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
        {
            using (var c = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var model = c.GetRuleByName(name);
                if (model == null) throw new MyUserException("Could not find Rule definition ({0})", name);

                // An empty-looking folder path is stored as null so that it counts as the default
                // folder. A null group also ends up as null, through the else branch.
                if (group != null && FolderExtensions.IsEmptyFolderPath(group)) model.folderPath = null;
                else model.folderPath = group;
                model.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
                // The checksum is computed after the folder and header updates, so any of those
                // fields it reads already hold their new values.
                model.record_header.md5_checksum = model.calculateCheckSum();

                c.SaveChanges();

                return model.uuid;
            }
        }

        public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
        {
            using (var c = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                string q;
                // With no old group, every rule in the default folder moves to new_group. A
                // default-folder rule is one whose path is null, empty or '_Default'.
                if (old_group == null || FolderExtensions.IsEmptyFolderPath(old_group)) q = string.Format("UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') AND NAME LIKE @p3", "VALNEVO_OMEGA_SQLSERVER_RULE");
                else if (string.IsNullOrEmpty(new_group)) q = string.Format("UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_SQLSERVER_RULE");
                else q = string.Format("UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_SQLSERVER_RULE");
                
                // Example for the third branch: old_group "A\B", new_group "C". This matches "A\B"
                // and "A\B\x". STUFF replaces the first LEN("A\B") = 3 characters, giving "C" and
                // "C\x". The LIKE on old_group plus backslash keeps a sibling such as "A\BB" from
                // matching.
                c.Database.ExecuteSqlCommand(q, new_group, old_group, old_group + "\\%", prefix + "%");
            }
        }

        /// <summary>
        /// A file at &lt;assembly folder&gt;\&lt;section&gt;\&lt;json&gt; wins over the embedded
        /// resource "&lt;section&gt;WebAPI.JSON.&lt;json&gt;", so an on-disk copy can replace the
        /// built-in data. If neither exists, the resource stream is null and the StreamReader
        /// constructor throws. SeedOneTable catches that.
        /// </summary>
        static StreamReader GetJsonStreamReader(string section, string json)
        {
            var myAssembly = Assembly.GetExecutingAssembly();
            var path = Path.GetDirectoryName(myAssembly.Location) + string.Format(@"\{0}\{1}", section, json);
            // try to read from file
            if (File.Exists(path)) return new StreamReader(path);
            
            // try to read from resource (dll)
            return new StreamReader(myAssembly.GetManifestResourceStream(string.Format("{0}WebAPI.JSON.{1}", section, json)));
        }
        /// <summary>
        /// The file name is the lower-cased name plus ".json". Any failure to read or parse the
        /// file, or any error in refresh mode, ends in the single warning at the bottom.
        /// </summary>
        private void SeedOneTable<T>(string name, bool bRefresh) where T : OmegaSDKRuleTable
        {
            try
            {
                string json;
                using (var reader = GetJsonStreamReader("PelvatraOmegaforSQLServer", name.ToLower() + ".json")) json = reader.ReadToEnd();
                var output = JsonConvert.DeserializeObject<List<T>>(json);
                // Every loaded record gets a fresh header with no audit user and a checksum.
                // Header values that came from the JSON are not kept.
                output.ForEach(m =>
                {
                    // reset all modified data
                    m.record_header.Initialize(true, null, true);
                    m.record_header.md5_checksum = m.calculateCheckSum();
                });
            
                // Refresh mode replaces all existing rules of type T with the file contents. Rules
                // of other types stay as they are.
                if (bRefresh)
                {
                    using (var c = PelvatraOmegaforSQLServer_COPIA.GetDbContext(null))
                    using (var transaction = c.Database.BeginTransaction())
                    {
                        var all = c.omegasdkrules.OfType<T>().ToList();
                        c.omegasdkrules.RemoveRange(all);
                        // The deletes are saved before the new rows are added, so they reach the
                        // database first. Both saves are inside the one transaction. If anything
                        // throws before Commit, disposing the transaction rolls it back and the
                        // old rows remain.
                        c.SaveChanges();
                        c.omegasdkrules.AddRange(output);
                        c.SaveChanges();
                        transaction.Commit();
                        _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, String.Format("Successfully inserted sample {0} Rules (record count: {1})", name, output.Count()));
                    }   
                }
                else
                {
                    // Merge mode never removes or overwrites a rule. Each entry is added, flagged
                    // as bundled or skipped.
                    foreach (var entry in output)
                    {
                        // Each entry gets its own context, so an entry whose insert failed is not
                        // still tracked and retried when the next entry is saved.
                        using (var c = PelvatraOmegaforSQLServer_COPIA.GetDbContext(null))
                        {
                            // An existing rule matches on either the same uuid or the same name.
                            // If several match, only the first is considered.
                            var rule = c.omegasdkrules.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();
                            if (rule == null)
                            {
                                c.omegasdkrules.Add(entry);
                                var j = 0;
                                
                                try
                                {
                                    // Save errors are swallowed on purpose. j then stays 0, and
                                    // the entry is reported as a warning instead of stopping the
                                    // remaining entries.
                                    j = c.SaveChanges();
                                }
                                catch
                                { }

                                if (j > 0)
                                    _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, String.Format("Added sample Rule: {0}", entry.name));
                                else
                                    _host?.DoLogWebApiMessage(OmegaErrLevel.WARNING, String.Format("Failed to add sample Rule: {0}", entry.name));
                            }
                            else if (rule.bundled == false)
                            {
                                rule.bundled = true;
                                c.SaveChanges();
                                _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, String.Format("Flagged sample Rule: {0}", entry.name));
                            }
                            else
                            {
                                _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, String.Format("SKIPPED sample Rule: {0}", entry.name));
                            }
                        }
                    }
                }
            }
            catch
            {
                _host?.DoLogWebApiMessage(OmegaErrLevel.WARNING, String.Format("Failed to read sample Rules: {0}", name));
            }
        }


        /// <summary>
        /// The dictionary gets an entry only when rowCount is greater than 0. Otherwise the import
        /// receives an empty dictionary.
        /// </summary>
        public bool ImportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, 
            string folder, bool bForced, OmegaRestoreOption option, Guid taskUuid, bool bNoClear, bool bSimulate)
        {
            var infos = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0) infos[meta_key.ToUpper()] = new OmegaXferDataInfo()
            {
                SqlTableName = SqlTableName,
                rowCount = rowCount,
                lastModifyUTC = lastModifyUTC
            };
            
            // A logger is passed only when a host is present. The subtype and names_to_restore
            // filters also come from the host, and are null without one.
            var result = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>(
                folder, bForced, option, _host == null ? null : new OmegaXferLogger(_host.DoXferLogger), taskUuid, bNoClear, bSimulate,
                _host?.subtype, _host?.names_to_restore,
                infos,
                meta_key
            );

            // return back rowCount and lastModifyUTC
            try
            {
                // The entry is read back after the import, so any values the import stored there
                // are passed to the host. If there is no entry, as when rowCount was 0, the lookup
                // throws. The catch then skips reporting.
                var info = infos[meta_key.ToUpper()];
                _host?.DoSetXferDataInfo(info.SqlTableName, info.rowCount, info.lastModifyUTC);
            }
            catch
            { }

            return result;
        }

        /// <summary>
        /// This mirrors ImportControlInfo. An entry exists only when rowCount is greater than 0,
        /// and what is in it after the export is passed to the host.
        /// </summary>
        public bool ExportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, bool bForced, string subtype, string folderPath)
        {
            var infos = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0) infos[meta_key.ToUpper()] = new OmegaXferDataInfo()
            {
                SqlTableName = SqlTableName,
                rowCount = rowCount,
                lastModifyUTC = lastModifyUTC
            };
            
            var result = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>(workFolder, bForced, 
                infos, meta_key, subtype, folderPath);            

            // return back rowCount and lastModifyUTC
            try
            {
                var info = infos[meta_key.ToUpper()];
                _host?.DoSetXferDataInfo(info.SqlTableName, info.rowCount, info.lastModifyUTC);
            }
            catch
            { }

            return result;
        }

        public ImportSelection ReadImportZIP(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, string subtype)
        {
            var infos = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0) infos[meta_key.ToUpper()] = new OmegaXferDataInfo()
            {
                SqlTableName = SqlTableName,
                rowCount = rowCount,
                lastModifyUTC = lastModifyUTC
            };
            
            // Unlike the import and export calls, the meta key is passed here already upper-cased,
            // matching the dictionary key. Nothing is reported back to the host.
            return OmegaXferDataJson.ReadImportZIP<OmegaRuleXferDataJson>(workFolder, subtype, infos, meta_key.ToUpper());
        }

        /// <summary>
        /// The same rename is applied to each of the three tag columns, one command per column. An
        /// empty or null new_name clears matching tags instead. Example: old_name "Prod" with
        /// new_name "" sets every tag_1, tag_2 and tag_3 equal to "Prod" to null.
        /// </summary>
        public void UpdateTag(string old_name, string new_name)
        {
            using (var c = PelvatraOmegaforSQLServer_COPIA.GetDbContext(null))
            {
                string q;

                if (string.IsNullOrEmpty(new_name))
                {
                    q = string.Format("update {0} set tag_1 = null where tag_1 = @p0", "VALNEVO_OMEGA_SQLSERVER_RULE");
                    c.Database.ExecuteSqlCommand(q, old_name);
                }
                else
                {
                    q = string.Format("update {0} set tag_1 = @p0 where tag_1 = @p1", "VALNEVO_OMEGA_SQLSERVER_RULE");
                    c.Database.ExecuteSqlCommand(q, new_name, old_name);
                }

                if (string.IsNullOrEmpty(new_name))
                {
                    q = string.Format("update {0} set tag_2 = null where tag_2 = @p0", "VALNEVO_OMEGA_SQLSERVER_RULE");
                    c.Database.ExecuteSqlCommand(q, old_name);
                }
                else
                {
                    q = string.Format("update {0} set tag_2 = @p0 where tag_2 = @p1", "VALNEVO_OMEGA_SQLSERVER_RULE");
                    c.Database.ExecuteSqlCommand(q, new_name, old_name);
                }

                if (string.IsNullOrEmpty(new_name))
                {
                    q = string.Format("update {0} set tag_3 = null where tag_3 = @p0", "VALNEVO_OMEGA_SQLSERVER_RULE");
                    c.Database.ExecuteSqlCommand(q, old_name);
                }
                else
                {
                    q = string.Format("update {0} set tag_3 = @p0 where tag_3 = @p1", "VALNEVO_OMEGA_SQLSERVER_RULE");
                    c.Database.ExecuteSqlCommand(q, new_name, old_name);
                }
            }
        }

        /// <summary>
        /// The fields of RULE_DEF_1 are read by position after splitting on tabs. The method
        /// returns true only after all fields are applied. Fields assigned before an early return
        /// stay set on the rule passed by ref.
        /// </summary>
        public static bool FillDBSizeUsageRuleInfo(TellaVo.RSCache IN_RS, ref OmegaSDKRuleDatabaseSizeTable OUT_objRule)
        {
            var bSuccess = false;

            try
            {
                var sMSGRepo = IN_RS.GetStringValue("RULE_DEF_1");

                if (!string.IsNullOrEmpty(sMSGRepo))
                {
                    var listMSGRepo = sMSGRepo.Split('\t').ToList();
                    if (listMSGRepo.Count > 0)
                    {
                        int ii;
                        try
                        {
                            // A missing or non-numeric field 1 returns false before anything on
                            // the rule is changed.
                            ii = int.Parse(listMSGRepo[1]);
                        }
                        catch
                        {
                            return bSuccess;
                        }

                        // Field 1 values 0 to 3 map to Unit 1 to 4, so a field of "2" gives Unit
                        // 3. Any other number leaves Unit as it was.
                        switch (ii)
                        {
                            case 1:
                                OUT_objRule.Unit = 2;
                                break;
                            case 2:
                                OUT_objRule.Unit = 3;
                                break;
                            case 3:
                                OUT_objRule.Unit = 4;
                                break;
                            case 0:
                                OUT_objRule.Unit = 1;
                                break;
                        }

                        try
                        {
                            OUT_objRule.SavePredictorOnly = int.Parse(listMSGRepo[20]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.SavePredictorOnly = false;
                        }

                        try
                        {
                            // A missing or unreadable field 16 counts as 4, which is the only
                            // value accepted below.
                            ii = int.Parse(listMSGRepo[16]);
                        }
                        catch
                        {
                            ii = 4;
                        }

                        // The definition is rejected unless field 16 is 4 or SavePredictorOnly is
                        // set. For example, field 16 = "2" with field 20 = "0" returns false, with
                        // only Unit and SavePredictorOnly assigned.
                        if (ii != 4 && !OUT_objRule.SavePredictorOnly) return bSuccess;

                        try
                        {
                            OUT_objRule.critical = int.Parse(listMSGRepo[15]);
                        }
                        catch
                        {
                            OUT_objRule.critical = 0;
                        }

                        try
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = int.Parse(listMSGRepo[6]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                        }
                        try
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(listMSGRepo[13]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                        }
                        try
                        {
                            OUT_objRule.SQLTimeout = int.Parse(listMSGRepo[5]);
                        }
                        catch
                        {
                            OUT_objRule.SQLTimeout = 30;
                        }
                        try
                        {
                            // The default applies only when field 3 is missing. An empty field
                            // gives an empty name, not "master".
                            OUT_objRule.SQLDatabaseName = listMSGRepo[3];
                        }
                        catch
                        {
                            OUT_objRule.SQLDatabaseName = "master";
                        }

                        try
                        {
                            // Field 8 is stored plus one, so "0" becomes option 1. An unreadable
                            // value also gives 1.
                            OUT_objRule.DatabaseOption = int.Parse(listMSGRepo[8]) + 1;
                        }
                        catch
                        {
                            OUT_objRule.DatabaseOption = 1;
                        }
                        try
                        {
                            OUT_objRule.CheckIndividualDB = int.Parse(listMSGRepo[9]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.CheckIndividualDB = false;
                        }
                        try
                        {
                            // As with the database name, "*" is used only when field 4 does not
                            // exist.
                            OUT_objRule.SQLServerInstanceName = listMSGRepo[4];
                        }
                        catch
                        {
                            OUT_objRule.SQLServerInstanceName = "*";
                        }
                        try
                        {
                            OUT_objRule.ExcludeSumOfDB = int.Parse(listMSGRepo[10]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.ExcludeSumOfDB = false;
                        }
                        try
                        {
                            OUT_objRule.SaveIndividualPerfData = int.Parse(listMSGRepo[12]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.SaveIndividualPerfData = false;
                        }
                        try
                        {
                            OUT_objRule.SkipRecalculation = int.Parse(listMSGRepo[11]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.SkipRecalculation = false;
                        }
                        try
                        {
                            OUT_objRule.ExcludeLog = int.Parse(listMSGRepo[14]) == 1;
                        }
                        catch
                        {
                            // Unlike the other flags, ExcludeLog defaults to true when field 14 is
                            // missing or not a number.
                            OUT_objRule.ExcludeLog = true;
                        }
                        try
                        {
                            OUT_objRule.ExcludeSpecifiedDB = int.Parse(listMSGRepo[21]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.ExcludeSpecifiedDB = false;
                        }
                        
                        try
                        {
                            OUT_objRule.FireAlertForEachDB = int.Parse(listMSGRepo[22]) == 1;
                        }
                        catch
                        {
                            OUT_objRule.FireAlertForEachDB = false;
                        }

                        // The definition carries no value for this flag, so it is always false.
                        OUT_objRule.ExcludeSpecificInstances = false;

                        bSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as one from reading RULE_DEF_1, is logged as fatal
                // along with its stack trace. The method then returns false instead of throwing.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bSuccess;
        }
    }
}
