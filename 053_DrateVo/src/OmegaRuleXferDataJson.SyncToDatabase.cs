/*
 * Writes this transfer object's rule configuration into the rule database one rule kind at a time.
 * It also supplies, through overrides, the category label, table name, database dialect and a SQL
 * filter for the stored records. SyncToDatabase calls GetSubTypes to decide which kinds to write,
 * and GetChangeFilter uses the same parsed list to build a DISCRIMINATOR condition with an
 * optional FOLDER_PATH condition. The comma-separated subtype text and the folder text are the
 * shared state that steers both paths. GetSqlType also writes the schema member each time it
 * reports the dialect.
 */
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using WellaFen;

namespace DrateVo
{
    public partial class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Writes every selected rule kind through SetEntityList, in the fixed order below, inside
        /// one database context. option, funcLogger, taskUuid, bSimulate and names_to_restore pass
        /// unchanged to each call, so a simulated run or a name filter applies alike to all kinds.
        /// Each call pairs a table type argument with a member holding that kind's data, so adding
        /// a rule kind means adding such a member and a block of the same shape here.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, System.Guid taskUuid, Boolean bSimulate, List<String> names_to_restore)
        {
            // bForced bypasses the change check; when it is false and IsChanged reports no change,
            // the method returns without opening a context or touching any kind.
            if (IsChanged(this) || bForced)
            {
                // Parsed once and reused by every block below. A null or empty list means no kind
                // was named, and each block treats that as a request to write its kind. For
                // example, a subtype of only "@x" becomes an empty list once the "@" entries are
                // removed, so every kind is written.
                List<String> subtypes = GetSubTypes();
                // One context, obtained with a null argument, serves every SetEntityList call and
                // is disposed when the block ends, including when a call throws; an exception in
                // one kind stops all the kinds after it.
                using (WellaFenContext ctx = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(null))
                {
                    // OmegaSDKRuleService
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleservice") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // Each test is exact list membership, which is case-sensitive and works
                        // because GetSubTypes lowercases every entry. Besides its own name and the
                        // umbrella "omegasdkrule", this block and the PS block also accept the
                        // baseline name. A subtype of "Pelvatra Omega Baseline" becomes
                        // "omegasdkrulepelvatra omega baseline", keeping its inner spaces, and
                        // selects only these two kinds.
                        SetEntityList<RalriTor.OmegaSDKRuleServiceTable>(ctx, service, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100);
                    }

                    // OmegaSDKRulePS
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleps") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // Selected by "ps" or "omegasdkruleps" in the subtype text, because
                        // GetSubTypes adds the prefix when it is missing; the ps member supplies
                        // the data written here.
                        SetEntityList<RalriTor.OmegaSDKRulePSTable>(ctx, ps, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100);
                    }

                    // OmegaSDKRuleDataFile
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafile")) 
                    { 
                        // From this block on, the baseline name is not accepted, so a
                        // baseline-only subtype skips this kind and every later one. Matching is
                        // per element, not by substring: "datafile" selects this block but none of
                        // the data-file size or free-space kinds that follow.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleDataFileTable>(ctx, DataFile, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleDataFileSizeByFileName
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafilesizebyfilename")) 
                    { 
                        // A subtype already written with the prefix in mixed case, such as
                        // "OmegaSDKRuleDataFileSizeByFileName", is only lowercased, not prefixed a
                        // second time, and lands here.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleDataFileSizeByFileNameTable>(ctx, DataFileSizeByFileName, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleDataFileSizeByTablespace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafilesizebytablespace")) 
                    { 
                        // Several kinds can be named at once: "datafilesizebyfilename,
                        // datafilesizebytablespace" yields two entries and runs this block and the
                        // previous one, in source order rather than in the order the names were
                        // given.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleDataFileSizeByTablespaceTable>(ctx, DataFileSizeByTablespace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleTemporaryTablespaceSizeByTablespace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletemporarytablespacesizebytablespace")) 
                    { 
                        // Spaces around a list item are trimmed before matching, so "
                        // temporarytablespacesizebytablespace " in the middle of the subtype text
                        // still matches here.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable>(ctx, TemporaryTablespaceSizeByTablespace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleDataFileFreeSpace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafilefreespace")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleDataFileFreeSpaceTable>(ctx, DataFileFreeSpace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletemporarytablespacefreepctbytablespace")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable>(ctx, TemporaryTablespaceFreePCTByTableSpace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleTablespaceExtentsPercentage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletablespaceextentspercentage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleTablespaceExtentsPercentageTable>(ctx, TablespaceExtentsPercentage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleTemporaryTablespace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletemporarytablespace")) 
                    { 
                        // "temporarytablespace" selects only this block; each of the other
                        // temporary-tablespace kinds needs its own full name.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceTable>(ctx, TemporaryTablespace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleTemporaryTablespaceFreeSpacePCT
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletemporarytablespacefreespacepct")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable>(ctx, TemporaryTablespaceFreeSpacePCT, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleUndoTablespace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleundotablespace")) 
                    { 
                        // Likewise, "undotablespace" writes only this kind and none of the
                        // undo-tablespace variants that follow it.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleUndoTablespaceTable>(ctx, UndoTablespace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleUndoTablespaceSizeByTablespace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleundotablespacesizebytablespace")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleUndoTablespaceSizeByTablespaceTable>(ctx, UndoTablespaceSizeByTablespace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleUndoTablespaceFreePCT
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleundotablespacefreepct")) 
                    { 
                        // "undotablespacefreepct" and "undotablespacefreepctbytablespace" are
                        // separate entries; naming one does not select the other, even though one
                        // is a prefix of the other.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTTable>(ctx, UndoTablespaceFreePCT, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleUndoTablespaceFreePCTByTablespace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleundotablespacefreepctbytablespace")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable>(ctx, UndoTablespaceFreePCTByTablespace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleTablespaceOffline
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletablespaceoffline")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleTablespaceOfflineTable>(ctx, TablespaceOffline, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleTableLogFileSize
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletablelogfilesize")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleTableLogFileSizeTable>(ctx, TableLogFileSize, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRulePartitionTableFreeSpace
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulepartitiontablefreespace")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRulePartitionTableFreeSpaceTable>(ctx, PartitionTableFreeSpace, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleOracleQuery
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleoraclequery")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleOracleQueryTable>(ctx, OracleQuery, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleParseCPUUsage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleparsecpuusage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleParseCPUUsageTable>(ctx, ParseCPUUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleExcessiveCPUUsage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexcessivecpuusage")) 
                    { 
                        // An empty item, such as the one a trailing comma leaves in "cpu,", trims
                        // to "" and is then prefixed to the bare "omegasdkrule". That is the
                        // umbrella name, so it selects this kind and every other one.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleExcessiveCPUUsageTable>(ctx, ExcessiveCPUUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleRecursiveCPUUsage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulerecursivecpuusage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleRecursiveCPUUsageTable>(ctx, RecursiveCPUUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleMemoryUsage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulememoryusage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleMemoryUsageTable>(ctx, MemoryUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleBufferNowaitRatio
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebuffernowaitratio")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleBufferNowaitRatioTable>(ctx, BufferNowaitRatio, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleRedoNowaitRatio
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleredonowaitratio")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleRedoNowaitRatioTable>(ctx, RedoNowaitRatio, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleSoftParseRatio
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesoftparseratio")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleSoftParseRatioTable>(ctx, SoftParseRatio, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRulePhysicalReads
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulephysicalreads")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRulePhysicalReadsTable>(ctx, PhysicalReads, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleBusyServer
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebusyserver")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleBusyServerTable>(ctx, BusyServer, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleAvailableProcessPercentage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleavailableprocesspercentage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleAvailableProcessPercentageTable>(ctx, AvailableProcessPercentage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleExcessiveExecutionTime
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexcessiveexecutiontime")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleExcessiveExecutionTimeTable>(ctx, ExcessiveExecutionTime, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleExcessiveQueryParseTime
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexcessivequeryparsetime")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleExcessiveQueryParseTimeTable>(ctx, ExcessiveQueryParseTime, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleBufferCacheUsage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebuffercacheusage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleBufferCacheUsageTable>(ctx, BufferCacheUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleLibraryCacheUsage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelibrarycacheusage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleLibraryCacheUsageTable>(ctx, LibraryCacheUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleDictionaryCacheUsage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledictionarycacheusage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleDictionaryCacheUsageTable>(ctx, DictionaryCacheUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleLongSessionUsage
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelongsessionusage")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleLongSessionUsageTable>(ctx, LongSessionUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleSessionCount
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesessioncount")) 
                    { 
                        // When the list is non-empty, lacks the umbrella name and does not contain
                        // this kind's name, the block is skipped and this method writes nothing to
                        // the logger for it.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleSessionCountTable>(ctx, SessionCount, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleSystemGlobalAreaDBBuffer
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesystemglobalareadbbuffer")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable>(ctx, SystemGlobalAreaDBBuffer, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleSystemGlobalAreaRedoBuffer
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesystemglobalarearedobuffer")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable>(ctx, SystemGlobalAreaRedoBuffer, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleSystemGlobalAreaVariable
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesystemglobalareavariable")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable>(ctx, SystemGlobalAreaVariable, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleParallelProcessing
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleparallelprocessing")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleParallelProcessingTable>(ctx, ParallelProcessing, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleBadFileCount
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebadfilecount")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleBadFileCountTable>(ctx, BadFileCount, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleDatabaseMode
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatabasemode")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleDatabaseModeTable>(ctx, DatabaseMode, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleLogonTriggerStatus
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelogontriggerstatus")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable>(ctx, LogonTriggerStatus, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleObjectName
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleobjectname")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleObjectNameTable>(ctx, ObjectName, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleBackupCrashed
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebackupcrashed")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleBackupCrashedTable>(ctx, BackupCrashed, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleOwnerCount
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleownercount")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleOwnerCountTable>(ctx, OwnerCount, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleBackupPending
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebackuppending")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleBackupPendingTable>(ctx, BackupPending, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleTableCount
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletablecount")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleTableCountTable>(ctx, TableCount, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleProcessCount
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleprocesscount")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleProcessCountTable>(ctx, ProcessCount, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleDatafileOffline
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafileoffline")) 
                    { 
                        // The subtype for this kind is "datafileoffline". The different
                        // capitalisation of Datafile here and DataFile in other type names plays
                        // no part, because matching compares lowercased text.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleDatafileOfflineTable>(ctx, DatafileOffline, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleSortToDiskRatio
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesorttodiskratio")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleSortToDiskRatioTable>(ctx, SortToDiskRatio, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleControlFileCount
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulecontrolfilecount")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleControlFileCountTable>(ctx, ControlFileCount, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleActivity
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleactivity")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleActivityTable>(ctx, Activity, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleBlockedSession
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleblockedsession")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleBlockedSessionTable>(ctx, BlockedSession, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleLongestBlockedSession
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelongestblockedsession")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleLongestBlockedSessionTable>(ctx, LongestBlockedSession, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleSequence
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesequence")) 
                    { 
                        SetEntityList<WellaFen.Models.OmegaSDKRuleSequenceTable>(ctx, Sequence, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }

                    // OmegaSDKRuleOracleLogon
                    if(subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleoraclelogon")) 
                    { 
                        // Last kind in the sequence; the shared context is disposed right after
                        // this block.
                        SetEntityList<WellaFen.Models.OmegaSDKRuleOracleLogonTable>(ctx, OracleLogon, option, funcLogger, taskUuid, bSimulate, names_to_restore, 100); 
                    }
                }
            }
        }

        /// <summary>
        /// Returns the rule store's dialect and fills connectionString from the same source. The
        /// numeric type from GetDBType is passed to Int2Enum together with default(SQLType) as its
        /// second argument.
        /// </summary>
        public override SQLType GetSqlType(out String connectionString)
        {
            connectionString = SolraNix.PelvatraOmegaforOracle_COPIA.GetConnectionString();
            SQLType sqlType = DrareVel.Int2EnumExtension.Int2Enum<SQLType>(SolraNix.PelvatraOmegaforOracle_COPIA.GetDBType(), default(SQLType));
            // SQL Server Compact and SQLite get an empty schema; every other dialect gets "dbo",
            // so schema always matches the dialect of the most recent call.
            if (sqlType == SQLType.SQLServerCompact || sqlType == SQLType.SQLite)
                this.schema = string.Empty;
            else
                this.schema = "dbo";
            return sqlType;
        }

        public override String GetCategory()
        {
            return "Pelvatra Omega for Oracle Rule";
        }

        public override String GetSqlTableName()
        {
            return "VALNEVO_OMEGA_ORACLE_RULE";
        }

        public override List<String> GetSubTypes()
        {
            if (String.IsNullOrEmpty(subtype))
            {
                return null;
            }

            List<string> ret = Array.ConvertAll(this.subtype.Split(new[] { ',' }), p => 
            {
                var lp = p.Trim().ToLower(); 
                // Entries starting with "@" are left without the prefix so that RemoveAll below
                // can still recognise and drop them; adding the prefix would hide the leading "@".
                if (!lp.StartsWith("@") && !lp.StartsWith("omegasdkrule"))
                {
                    lp = "omegasdkrule" + lp;
                }
                return lp;
            }).ToList<string>();

            // The list can be empty after this. SyncToDatabase then selects every kind, and
            // GetChangeFilter adds no DISCRIMINATOR condition.
            ret.RemoveAll(m => m.StartsWith("@")); // remove item for command parameters

            return ret;
        }

        /// <summary>
        /// Builds SQL condition text that limits records to the selected kinds and the folder, or
        /// returns an empty string when neither is set. Example: subtype "datafile,sequence" with
        /// folder "a'b" gives DISCRIMINATOR in ('omegasdkruledatafile','omegasdkrulesequence') AND
        /// FOLDER_PATH = 'a''b'.
        /// </summary>
        protected override String GetChangeFilter()
        {
            String filter = string.Empty;
            // The literal "{PRODUCT_NAME}", compared without regard to case, adds no
            // discriminator. GetSubTypes is only reached when subtype is non-empty, so it cannot
            // return null here.
            if (!String.IsNullOrEmpty(subtype) && string.Compare(subtype, "{PRODUCT_NAME}", true) != 0)
            {
                List<String> subtypes = GetSubTypes();
                // Each name has its single quotes doubled before it is wrapped in quotes, so a
                // quote inside a name cannot end the SQL string literal.
                if (subtypes.Count > 1)
                {
                    // use 'in' clause
                    filter = String.Format("DISCRIMINATOR in ({0})", "'" + string.Join("','", subtypes.Select(s => s.Replace("'", "''"))) + "'");
                }
                else if (subtypes.Count == 1)
                {
                    // use '=' clause
                    filter = String.Format("DISCRIMINATOR = '{0}'", subtypes[0].Replace("'", "''"));
                } 
                
            }

            if (!String.IsNullOrEmpty(folder))
            {
                // AND is inserted only when a discriminator condition already exists, so the
                // result never begins with AND.
                if (!String.IsNullOrEmpty(filter))
                {
                    filter += " AND ";
                }
                // Quotes in the folder are doubled the same way, so a'b becomes FOLDER_PATH =
                // 'a''b'.
                filter += String.Format("FOLDER_PATH = '{0}'", this.folder.Replace("'", "''"));
            }
            return filter;
        }
    }
}
