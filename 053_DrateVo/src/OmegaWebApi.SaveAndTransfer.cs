/*
 * Exposes the rule-storage operations of the web API. A type dispatcher routes each rule object to
 * its kind-specific save method. Other methods move one rule or rename a whole folder group, seed
 * sample rules from JSON, and wrap OmegaXferDataJson for import, export and reading an import
 * archive. Save, move and rename each open a database context for the converted audit user and
 * dispose it before returning. The transfer wrappers build a one-entry details dictionary keyed by
 * the upper-cased meta key; import and export report that entry back to the host afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Data.Entity;

using DrareVel;
using TellaVo;
using JalreTec;
using RalriTor;
using WellaFen;
using SolraNix;
using PelvatraOmegaforOracleMarshal;

using Newtonsoft.Json;


namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Routes a rule to its save method by runtime type. The checks run top to bottom and the
        /// first match wins, so if one rule class derives from another, the derived check has to
        /// stay above the base one. The insert flag and audit user pass through unchanged, and the
        /// result is whatever the chosen method returns.
        /// </summary>
        public Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Baseline rule kinds are tested first, then the SDK rule kinds.
            if (rule is OmegaBaselineRuleService)
                return SaveServiceRule(rule as OmegaBaselineRuleService, insert, auditUser);
            if (rule is OmegaBaselineRulePS)
                return SavePSRule(rule as OmegaBaselineRulePS, insert, auditUser);

            if (rule is OmegaSDKRuleDataFile)
                return SaveDataFileRule(rule as OmegaSDKRuleDataFile, insert, auditUser);
            if (rule is OmegaSDKRuleDataFileSizeByFileName)
                return SaveDataFileSizeByFileNameRule(rule as OmegaSDKRuleDataFileSizeByFileName, insert, auditUser);
            if (rule is OmegaSDKRuleDataFileSizeByTablespace)
                return SaveDataFileSizeByTablespaceRule(rule as OmegaSDKRuleDataFileSizeByTablespace, insert, auditUser);
            if (rule is OmegaSDKRuleTemporaryTablespaceSizeByTablespace)
                return SaveTemporaryTablespaceSizeByTablespaceRule(rule as OmegaSDKRuleTemporaryTablespaceSizeByTablespace, insert, auditUser);
            if (rule is OmegaSDKRuleDataFileFreeSpace)
                return SaveDataFileFreeSpaceRule(rule as OmegaSDKRuleDataFileFreeSpace, insert, auditUser);
            if (rule is OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace)
                return SaveTemporaryTablespaceFreePCTByTableSpaceRule(rule as OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace, insert, auditUser);
            if (rule is OmegaSDKRuleTablespaceExtentsPercentage)
                return SaveTablespaceExtentsPercentageRule(rule as OmegaSDKRuleTablespaceExtentsPercentage, insert, auditUser);
            if (rule is OmegaSDKRuleTemporaryTablespace)
                return SaveTemporaryTablespaceRule(rule as OmegaSDKRuleTemporaryTablespace, insert, auditUser);
            if (rule is OmegaSDKRuleTemporaryTablespaceFreeSpacePCT)
                return SaveTemporaryTablespaceFreeSpacePCTRule(rule as OmegaSDKRuleTemporaryTablespaceFreeSpacePCT, insert, auditUser);
            if (rule is OmegaSDKRuleUndoTablespace)
                return SaveUndoTablespaceRule(rule as OmegaSDKRuleUndoTablespace, insert, auditUser);
            if (rule is OmegaSDKRuleUndoTablespaceSizeByTablespace)
                return SaveUndoTablespaceSizeByTablespaceRule(rule as OmegaSDKRuleUndoTablespaceSizeByTablespace, insert, auditUser);
            if (rule is OmegaSDKRuleUndoTablespaceFreePCT)
                return SaveUndoTablespaceFreePCTRule(rule as OmegaSDKRuleUndoTablespaceFreePCT, insert, auditUser);
            if (rule is OmegaSDKRuleUndoTablespaceFreePCTByTablespace)
                return SaveUndoTablespaceFreePCTByTablespaceRule(rule as OmegaSDKRuleUndoTablespaceFreePCTByTablespace, insert, auditUser);
            if (rule is OmegaSDKRuleTablespaceOffline)
                return SaveTablespaceOfflineRule(rule as OmegaSDKRuleTablespaceOffline, insert, auditUser);
            if (rule is OmegaSDKRuleTableLogFileSize)
                return SaveTableLogFileSizeRule(rule as OmegaSDKRuleTableLogFileSize, insert, auditUser);
            if (rule is OmegaSDKRulePartitionTableFreeSpace)
                return SavePartitionTableFreeSpaceRule(rule as OmegaSDKRulePartitionTableFreeSpace, insert, auditUser);
            if (rule is OmegaSDKRuleOracleQuery)
                return SaveOracleQueryRule(rule as OmegaSDKRuleOracleQuery, insert, auditUser);
            if (rule is OmegaSDKRuleParseCPUUsage)
                return SaveParseCPUUsageRule(rule as OmegaSDKRuleParseCPUUsage, insert, auditUser);
            if (rule is OmegaSDKRuleExcessiveCPUUsage)
                return SaveExcessiveCPUUsageRule(rule as OmegaSDKRuleExcessiveCPUUsage, insert, auditUser);
            if (rule is OmegaSDKRuleRecursiveCPUUsage)
                return SaveRecursiveCPUUsageRule(rule as OmegaSDKRuleRecursiveCPUUsage, insert, auditUser);
            if (rule is OmegaSDKRuleMemoryUsage)
                return SaveMemoryUsageRule(rule as OmegaSDKRuleMemoryUsage, insert, auditUser);
            if (rule is OmegaSDKRuleBufferNowaitRatio)
                return SaveBufferNowaitRatioRule(rule as OmegaSDKRuleBufferNowaitRatio, insert, auditUser);
            if (rule is OmegaSDKRuleRedoNowaitRatio)
                return SaveRedoNowaitRatioRule(rule as OmegaSDKRuleRedoNowaitRatio, insert, auditUser);
            if (rule is OmegaSDKRuleSoftParseRatio)
                return SaveSoftParseRatioRule(rule as OmegaSDKRuleSoftParseRatio, insert, auditUser);
            if (rule is OmegaSDKRulePhysicalReads)
                return SavePhysicalReadsRule(rule as OmegaSDKRulePhysicalReads, insert, auditUser);
            if (rule is OmegaSDKRuleBusyServer)
                return SaveBusyServerRule(rule as OmegaSDKRuleBusyServer, insert, auditUser);
            if (rule is OmegaSDKRuleAvailableProcessPercentage)
                return SaveAvailableProcessPercentageRule(rule as OmegaSDKRuleAvailableProcessPercentage, insert, auditUser);
            if (rule is OmegaSDKRuleExcessiveExecutionTime)
                return SaveExcessiveExecutionTimeRule(rule as OmegaSDKRuleExcessiveExecutionTime, insert, auditUser);
            if (rule is OmegaSDKRuleExcessiveQueryParseTime)
                return SaveExcessiveQueryParseTimeRule(rule as OmegaSDKRuleExcessiveQueryParseTime, insert, auditUser);
            if (rule is OmegaSDKRuleBufferCacheUsage)
                return SaveBufferCacheUsageRule(rule as OmegaSDKRuleBufferCacheUsage, insert, auditUser);
            if (rule is OmegaSDKRuleLibraryCacheUsage)
                return SaveLibraryCacheUsageRule(rule as OmegaSDKRuleLibraryCacheUsage, insert, auditUser);
            if (rule is OmegaSDKRuleDictionaryCacheUsage)
                return SaveDictionaryCacheUsageRule(rule as OmegaSDKRuleDictionaryCacheUsage, insert, auditUser);
            if (rule is OmegaSDKRuleLongSessionUsage)
                return SaveLongSessionUsageRule(rule as OmegaSDKRuleLongSessionUsage, insert, auditUser);
            if (rule is OmegaSDKRuleSessionCount)
                return SaveSessionCountRule(rule as OmegaSDKRuleSessionCount, insert, auditUser);
            if (rule is OmegaSDKRuleSystemGlobalAreaDBBuffer)
                return SaveSystemGlobalAreaDBBufferRule(rule as OmegaSDKRuleSystemGlobalAreaDBBuffer, insert, auditUser);
            if (rule is OmegaSDKRuleSystemGlobalAreaRedoBuffer)
                return SaveSystemGlobalAreaRedoBufferRule(rule as OmegaSDKRuleSystemGlobalAreaRedoBuffer, insert, auditUser);
            if (rule is OmegaSDKRuleSystemGlobalAreaVariable)
                return SaveSystemGlobalAreaVariableRule(rule as OmegaSDKRuleSystemGlobalAreaVariable, insert, auditUser);
            if (rule is OmegaSDKRuleParallelProcessing)
                return SaveParallelProcessingRule(rule as OmegaSDKRuleParallelProcessing, insert, auditUser);
            if (rule is OmegaSDKRuleBadFileCount)
                return SaveBadFileCountRule(rule as OmegaSDKRuleBadFileCount, insert, auditUser);
            if (rule is OmegaSDKRuleDatabaseMode)
                return SaveDatabaseModeRule(rule as OmegaSDKRuleDatabaseMode, insert, auditUser);
            if (rule is OmegaSDKRuleLogonTriggerStatus)
                return SaveLogonTriggerStatusRule(rule as OmegaSDKRuleLogonTriggerStatus, insert, auditUser);
            if (rule is OmegaSDKRuleObjectName)
                return SaveObjectNameRule(rule as OmegaSDKRuleObjectName, insert, auditUser);
            if (rule is OmegaSDKRuleBackupCrashed)
                return SaveBackupCrashedRule(rule as OmegaSDKRuleBackupCrashed, insert, auditUser);
            if (rule is OmegaSDKRuleOwnerCount)
                return SaveOwnerCountRule(rule as OmegaSDKRuleOwnerCount, insert, auditUser);
            if (rule is OmegaSDKRuleBackupPending)
                return SaveBackupPendingRule(rule as OmegaSDKRuleBackupPending, insert, auditUser);
            if (rule is OmegaSDKRuleTableCount)
                return SaveTableCountRule(rule as OmegaSDKRuleTableCount, insert, auditUser);
            if (rule is OmegaSDKRuleProcessCount)
                return SaveProcessCountRule(rule as OmegaSDKRuleProcessCount, insert, auditUser);
            if (rule is OmegaSDKRuleDatafileOffline)
                return SaveDatafileOfflineRule(rule as OmegaSDKRuleDatafileOffline, insert, auditUser);
            // The kinds from here down to the Oracle logon rule are handled by the session-rule
            // save methods of this class.
            if (rule is OmegaSDKRuleSortToDiskRatio)
                return SaveSortToDiskRatioRule(rule as OmegaSDKRuleSortToDiskRatio, insert, auditUser);
            if (rule is OmegaSDKRuleControlFileCount)
                return SaveControlFileCountRule(rule as OmegaSDKRuleControlFileCount, insert, auditUser);
            if (rule is OmegaSDKRuleActivity)
                return SaveActivityRule(rule as OmegaSDKRuleActivity, insert, auditUser);
            if (rule is OmegaSDKRuleBlockedSession)
                return SaveBlockedSessionRule(rule as OmegaSDKRuleBlockedSession, insert, auditUser);
            if (rule is OmegaSDKRuleLongestBlockedSession)
                return SaveLongestBlockedSessionRule(rule as OmegaSDKRuleLongestBlockedSession, insert, auditUser);
            if (rule is OmegaSDKRuleSequence)
                return SaveSequenceRule(rule as OmegaSDKRuleSequence, insert, auditUser);
            if (rule is OmegaSDKRuleOracleLogon)
                return SaveOracleLogonRule(rule as OmegaSDKRuleOracleLogon, insert, auditUser);
            // Reached for a null rule, since null matches no is-check, and for any type without a
            // branch above. A new rule kind needs both a branch here and its own save method.
            throw new MyUserException("Not implemented");
        }

        /// <summary>
        /// Moves one rule into another folder group and returns its uuid. A missing name throws
        /// before anything changes. A group that is null, or that IsEmptyFolderPath treats as
        /// empty, is stored as null, so both mean no folder.
        /// </summary>
        public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
        {
            using (WellaFenContext context = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable p = context.GetRuleByName(name);
                if (p == null)
                {
                    throw new MyUserException("Rule '{0}' does not exist", name);
                }
                
                // The null check keeps IsEmptyFolderPath from being called on null; a null group
                // still ends up null through the else branch.
                if (group != null && group.IsEmptyFolderPath())
                    p.folderPath = null;
                else
                    p.folderPath = group;
                // The record header is reset through Initialize(false) and its md5 checksum is
                // recomputed after the folder change, so the checksum is computed from the new
                // folder path.
                p.record_header.Initialize(false);
                p.record_header.md5_checksum = p.calculateCheckSum();
                // The record came from this context, so SaveChanges writes the folder, header and
                // checksum changes together.
                context.SaveChanges();

                return p.uuid;
            }
        }

        /// <summary>
        /// Renames a folder group for every rule whose name starts with prefix, in one SQL UPDATE.
        /// Sub-folders move with the group. With old 'A' and new 'B', folder 'A\X' becomes 'B\X'
        /// and 'A' becomes 'B'. Folder 'AB' is untouched, because it neither equals 'A' nor starts
        /// with 'A\'. An empty prefix gives the pattern '%', which matches every non-null name.
        /// </summary>
        public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
        {
            using (WellaFenContext context = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                string sql;

                // A null or empty old group stands for rules without a folder, stored as NULL, ''
                // or '_Default'; all of them receive new_group.
                if (old_group == null || old_group.IsEmptyFolderPath())
                    sql = string.Format("UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '{1}') AND NAME LIKE @p3",
                        "VALNEVO_OMEGA_ORACLE_RULE", "_Default");

                else if (string.IsNullOrEmpty(new_group))
                    sql = string.Format("UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_ORACLE_RULE");

                else
                    sql = string.Format("UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3",
                        "VALNEVO_OMEGA_ORACLE_RULE");

                // Parameters are bound by position to @p0..@p3: the new group, the old group, the
                // old group followed by '\%', and the prefix followed by '%'. All four are passed
                // even when the chosen statement does not use them. If new_group is null or empty,
                // matching folders are set to NULL; otherwise STUFF replaces the leading old-group
                // characters with the new group.
                context.Database.ExecuteSqlCommand(sql, new_group, old_group, old_group + "\\%", prefix + "%");
            }
        }

        /// <summary>
        /// Opens a JSON file, preferring a file in a section-named folder beside the executing
        /// assembly over the embedded resource. Example: section 'PelvatraOmegaforOracle' with
        /// 'x.json' looks first for '&lt;assembly folder&gt;\PelvatraOmegaforOracle\x.json', then
        /// for the resource 'PelvatraOmegaforOracleWebAPI.JSON.x.json'. The caller owns the reader
        /// and disposes it.
        /// </summary>
        private static StreamReader GetJsonStreamReader(string section, string json)
        {
            var myAssembly = Assembly.GetExecutingAssembly();
            string path = Path.GetDirectoryName(myAssembly.Location) + string.Format("\\{0}\\{1}", section, json);
            if (File.Exists(path))
                return new StreamReader(path);

            // If the resource is not found, GetManifestResourceStream returns null and the
            // StreamReader constructor throws, so the caller must handle that.
            return new StreamReader(myAssembly.GetManifestResourceStream(string.Format("{0}WebAPI.JSON.{1}", section, json)));
        }

        /// <summary>
        /// Loads sample rules of kind T from '&lt;name lower-cased&gt;.json' and stores them. With
        /// bRefresh, every stored rule of kind T is replaced by the file's list. Without it, a
        /// sample is added only when no rule of kind T has the same uuid or name; an existing match
        /// is just flagged as bundled. Errors are logged as warnings, not thrown.
        /// </summary>
        private void SeedOneTable<T>(string name, bool bRefresh) where T: OmegaSDKRuleTable
        {
            try
            {
                List<T> list;
                using (var reader = GetJsonStreamReader("PelvatraOmegaforOracle", name.ToLower() + ".json"))
                    list = JsonConvert.DeserializeObject<List<T>>(reader.ReadToEnd());
                // Defaults are applied to each sample before either storage path uses it.
                list.ForEach(m => m.InitializeWithDefaults(true));
                if( bRefresh )
                {
                    using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext())
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        // Deletion and insertion run in one transaction. The first SaveChanges
                        // flushes the deletes before the new rows are added. If anything throws
                        // before Commit, disposing the transaction rolls it back.
                        var old_list = context.omegasdkrules.OfType<T>().ToList();
                        context.omegasdkrules.RemoveRange(old_list);
                        context.SaveChanges();
                        context.omegasdkrules.AddRange(list);
                        context.SaveChanges();
                        transaction.Commit();

                        _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample {0} Rules (record count: {1})", name, list.Count()));
                    }

                }
                else
                {
                    // Each sample uses its own context, so a sample whose save failed is not still
                    // pending in the context used for the next one.
                    foreach (var entry in list)
                    {
                        using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext())
                        {
                            // A match on either uuid or name counts as already present, so a
                            // sample with a known uuid under a new name is not added again.
                            var match = context.omegasdkrules.OfType<T>().FirstOrDefault(m => (m.uuid == entry.uuid) || (m.name == entry.name));
                            if (match == null)
                            {
                                context.omegasdkrules.Add(entry as OmegaSDKRuleTable);
                                int status = 0;
                                // A failed save is swallowed here; status stays 0 and the warning
                                // below reports it.
                                try
                                {
                                    status = context.SaveChanges();
                                }
                                catch
                                {

                                }

                                if (status > 0)
                                    _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Added sample Rule: {0}", entry.name));
                                else
                                    _host?.DoLogWebApiMessage(OmegaErrLevel.WARNING, string.Format("Failed to add sample Rule: {0}", entry.name));
                            }
                            else
                            {
                                // An existing rule keeps its stored values except the bundled
                                // flag, which is set once; later runs log that rule as skipped.
                                if (match.bundled == false)
                                {
                                    match.bundled = true;
                                    context.SaveChanges();
                                    _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Flagged sample Rule: {0}", entry.name));
                                }
                                else
                                {
                                    _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED sample Rule: {0}", entry.name));
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Reached for unreadable or missing JSON and for database errors on the refresh
                // path; the sample kind is logged and nothing is rethrown.
                _host?.DoLogWebApiMessage(OmegaErrLevel.WARNING, string.Format("Failed to read sample Rules: {0}", name));
            }
        }

        /// <summary>
        /// Imports one SQL table through OmegaXferDataJson and returns its result. The details
        /// entry is seeded only when rowCount is positive, keyed by the upper-cased meta key. The
        /// same dictionary is read back after the import to report table name, row count and modify
        /// time to the host.
        /// </summary>
        public bool ImportControlInfo(
            string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC,
                string folder, bool bForced, OmegaRestoreOption option, Guid taskUuid, bool bNoClear, bool bSimulate)
        {
            var table_details = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
                table_details[meta_key.ToUpper()] = new OmegaXferDataInfo
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };

            // Without a host there is no logger, and the host-specific subtype and restore names
            // are passed as null.
            OmegaXferLogger logger = _host == null ? null : new OmegaXferLogger(_host.DoXferLogger);

            bool b = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>(
                    folder, bForced, option, logger, taskUuid, bNoClear, bSimulate, _host?.subtype,
                    _host?.names_to_restore, table_details, meta_key );
            // If no entry exists under the key, for example because rowCount was 0 and the import
            // added none, the lookup throws and the empty catch skips the host update. The import
            // result is returned either way.
            try
            {
                var info = table_details[meta_key.ToUpper()];
                _host?.DoSetXferDataInfo(info.SqlTableName, info.rowCount, info.lastModifyUTC);
            }
            catch
            {
            }

            return b;
        }

        /// <summary>
        /// Exports one SQL table the same way: the details are seeded when rowCount is positive,
        /// then read back after the export and passed to the host.
        /// </summary>
        public bool ExportControlInfo(
            string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC,
            string workFolder, bool bForced, string subtype, string folderPath)
        {
            var table_details = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
                table_details[meta_key.ToUpper()] = new OmegaXferDataInfo
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };

            bool b = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>(
                            workFolder, bForced, table_details, meta_key, subtype, folderPath);
            // Same read-back as in ImportControlInfo; a missing entry leaves the host values
            // unchanged.
            try
            {
                var info = table_details[meta_key.ToUpper()];
                _host?.DoSetXferDataInfo(info.SqlTableName, info.rowCount, info.lastModifyUTC);
            }
            catch
            {

            }

            return b;
        }

        /// <summary>
        /// Returns the ImportSelection that OmegaXferDataJson.ReadImportZIP builds from workFolder
        /// and subtype, using the same one-entry details dictionary; nothing is reported to the
        /// host here.
        /// </summary>
        public ImportSelection ReadImportZIP(
            string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC,
                string workFolder, string subtype)
        {
            var table_details = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
                table_details[meta_key.ToUpper()] = new OmegaXferDataInfo
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };

            // Unlike the import and export calls, this call receives the meta key already
            // upper-cased.
            return OmegaXferDataJson.ReadImportZIP
                        <OmegaRuleXferDataJson>(workFolder, subtype, table_details, meta_key.ToUpper());
        }
    }
}
