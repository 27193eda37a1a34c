/*
 * Refreshes each selected rule-type list of this transfer object from the database through one
 * shared context. Each list is handed to GetEntityList as the cached copy: rows whose modify time
 * is unchanged are kept, the rest are reloaded, and the merged, name-sorted result, or null when
 * the scope has no rows, replaces the property. The folder field read inside GetEntityList sets
 * which rows are in scope for every list. Lists whose subtype is not selected keep their current
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using DrareVel;
using TellaVo;
using GarroLia;
using RalriTor;
using WellaFen;
using WellaFen.Models;
using SolraNix;

namespace DrateVo
{
    public partial class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Syncs Data with PelvatraOmega database by loading the rule tables of the requested subtypes.
        /// </summary>
        /// <param name="bForced">Loads the rule tables even if the data is not marked as changed.</param>
        public override void SyncFromDatabase(bool bForced)
        {
            // Runs when IsChanged reports a change for this object or the caller forces it;
            // otherwise the database is not touched.
            if (IsChanged(this) || bForced)
            {
                // A null or empty subtype list selects every rule type; keys are compared
                // case-sensitively with List.Contains, so they must match the lower-case spellings
                // used below.
                List<string> subtypes = GetSubTypes();

                // One context serves all the loads and is disposed at the end of the block, after
                // GetEntityList has run FillInfoAfterGet and detached children while it was open.
                using (WellaFenContext Db = PelvatraOmegaforOracle_COPIA.GetDbContext(null))
                {
                    // Service rules are selected by the umbrella key, their own key, or the
                    // umbrella key followed by the lower-cased baseline name,
                    // "omegasdkrulepelvatra omega baseline"; their child service rows are detached
                    // from the parent after loading.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleservice") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower())) { service = GetEntityList<OmegaSDKRuleServiceTable>(Db, service); }
                    // PS rules accept the same baseline key as service rules; their parameter rows
                    // are detached from the parent after loading.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleps") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower())) { ps = GetEntityList<OmegaSDKRulePSTable>(Db, ps); }
                    // From here on only the umbrella key or the type's own key selects a list; the
                    // baseline key refreshes service and PS rules only.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafile")) { DataFile = GetEntityList<OmegaSDKRuleDataFileTable>(Db, DataFile); }
                    // Passing the current property lets GetEntityList trim it in place: entries
                    // missing from the database or with a changed modify time are removed before
                    // the merged result is assigned back.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafilesizebyfilename")) { DataFileSizeByFileName = GetEntityList<OmegaSDKRuleDataFileSizeByFileNameTable>(Db, DataFileSizeByFileName); }
                    // The property is reassigned even when nothing changed, so it holds a new list
                    // object after each selected refresh.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafilesizebytablespace")) { DataFileSizeByTablespace = GetEntityList<OmegaSDKRuleDataFileSizeByTablespaceTable>(Db, DataFileSizeByTablespace); }
                    // An unselected subtype keeps its list untouched, including entries that no
                    // longer exist in the database.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletemporarytablespacesizebytablespace")) { TemporaryTablespaceSizeByTablespace = GetEntityList<OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable>(Db, TemporaryTablespaceSizeByTablespace); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafilefreespace")) { DataFileFreeSpace = GetEntityList<OmegaSDKRuleDataFileFreeSpaceTable>(Db, DataFileFreeSpace); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletemporarytablespacefreepctbytablespace")) { TemporaryTablespaceFreePCTByTableSpace = GetEntityList<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable>(Db, TemporaryTablespaceFreePCTByTableSpace); }
                    // If the folder scope has no rows of this type, GetEntityList returns null and
                    // the property becomes null rather than an empty list.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletablespaceextentspercentage")) { TablespaceExtentsPercentage = GetEntityList<OmegaSDKRuleTablespaceExtentsPercentageTable>(Db, TablespaceExtentsPercentage); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletemporarytablespace")) { TemporaryTablespace = GetEntityList<OmegaSDKRuleTemporaryTablespaceTable>(Db, TemporaryTablespace); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletemporarytablespacefreespacepct")) { TemporaryTablespaceFreeSpacePCT = GetEntityList<OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable>(Db, TemporaryTablespaceFreeSpacePCT); }
                    // Each line repeats the null and empty test, so with no filter every load
                    // below runs in order against the same context.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleundotablespace")) { UndoTablespace = GetEntityList<OmegaSDKRuleUndoTablespaceTable>(Db, UndoTablespace); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleundotablespacesizebytablespace")) { UndoTablespaceSizeByTablespace = GetEntityList<OmegaSDKRuleUndoTablespaceSizeByTablespaceTable>(Db, UndoTablespaceSizeByTablespace); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleundotablespacefreepct")) { UndoTablespaceFreePCT = GetEntityList<OmegaSDKRuleUndoTablespaceFreePCTTable>(Db, UndoTablespaceFreePCT); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleundotablespacefreepctbytablespace")) { UndoTablespaceFreePCTByTablespace = GetEntityList<OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable>(Db, UndoTablespaceFreePCTByTablespace); }
                    // Rows read here are attached to the shared context; cached entries merged
                    // from the old list are not read again.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletablespaceoffline")) { TablespaceOffline = GetEntityList<OmegaSDKRuleTablespaceOfflineTable>(Db, TablespaceOffline); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletablelogfilesize")) { TableLogFileSize = GetEntityList<OmegaSDKRuleTableLogFileSizeTable>(Db, TableLogFileSize); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulepartitiontablefreespace")) { PartitionTableFreeSpace = GetEntityList<OmegaSDKRulePartitionTableFreeSpaceTable>(Db, PartitionTableFreeSpace); }
                    // Oracle query rules are the third type whose children, the query parameters,
                    // are detached from the parent after loading.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleoraclequery")) { OracleQuery = GetEntityList<OmegaSDKRuleOracleQueryTable>(Db, OracleQuery); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleparsecpuusage")) { ParseCPUUsage = GetEntityList<OmegaSDKRuleParseCPUUsageTable>(Db, ParseCPUUsage); }
                    // Load errors are not caught here; an exception propagates out of the method
                    // and the using block still disposes the context.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexcessivecpuusage")) { ExcessiveCPUUsage = GetEntityList<OmegaSDKRuleExcessiveCPUUsageTable>(Db, ExcessiveCPUUsage); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulerecursivecpuusage")) { RecursiveCPUUsage = GetEntityList<OmegaSDKRuleRecursiveCPUUsageTable>(Db, RecursiveCPUUsage); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulememoryusage")) { MemoryUsage = GetEntityList<OmegaSDKRuleMemoryUsageTable>(Db, MemoryUsage); }
                    // Cached and stored rows are matched by upper-cased name, so a cached entry
                    // whose name differs only in case counts as the same row.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebuffernowaitratio")) { BufferNowaitRatio = GetEntityList<OmegaSDKRuleBufferNowaitRatioTable>(Db, BufferNowaitRatio); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleredonowaitratio")) { RedoNowaitRatio = GetEntityList<OmegaSDKRuleRedoNowaitRatioTable>(Db, RedoNowaitRatio); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesoftparseratio")) { SoftParseRatio = GetEntityList<OmegaSDKRuleSoftParseRatioTable>(Db, SoftParseRatio); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulephysicalreads")) { PhysicalReads = GetEntityList<OmegaSDKRulePhysicalReadsTable>(Db, PhysicalReads); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebusyserver")) { BusyServer = GetEntityList<OmegaSDKRuleBusyServerTable>(Db, BusyServer); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleavailableprocesspercentage")) { AvailableProcessPercentage = GetEntityList<OmegaSDKRuleAvailableProcessPercentageTable>(Db, AvailableProcessPercentage); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexcessiveexecutiontime")) { ExcessiveExecutionTime = GetEntityList<OmegaSDKRuleExcessiveExecutionTimeTable>(Db, ExcessiveExecutionTime); }
                    // Changes are detected only through record_header.modify_time_utc; a cached
                    // entry with an equal time is kept even if its other fields differ in memory.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleexcessivequeryparsetime")) { ExcessiveQueryParseTime = GetEntityList<OmegaSDKRuleExcessiveQueryParseTimeTable>(Db, ExcessiveQueryParseTime); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebuffercacheusage")) { BufferCacheUsage = GetEntityList<OmegaSDKRuleBufferCacheUsageTable>(Db, BufferCacheUsage); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelibrarycacheusage")) { LibraryCacheUsage = GetEntityList<OmegaSDKRuleLibraryCacheUsageTable>(Db, LibraryCacheUsage); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledictionarycacheusage")) { DictionaryCacheUsage = GetEntityList<OmegaSDKRuleDictionaryCacheUsageTable>(Db, DictionaryCacheUsage); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelongsessionusage")) { LongSessionUsage = GetEntityList<OmegaSDKRuleLongSessionUsageTable>(Db, LongSessionUsage); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesessioncount")) { SessionCount = GetEntityList<OmegaSDKRuleSessionCountTable>(Db, SessionCount); }
                    // The merged list is sorted with string.CompareTo on name, so its order
                    // follows culture-aware comparison rather than the case-insensitive matching.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesystemglobalareadbbuffer")) { SystemGlobalAreaDBBuffer = GetEntityList<OmegaSDKRuleSystemGlobalAreaDBBufferTable>(Db, SystemGlobalAreaDBBuffer); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesystemglobalarearedobuffer")) { SystemGlobalAreaRedoBuffer = GetEntityList<OmegaSDKRuleSystemGlobalAreaRedoBufferTable>(Db, SystemGlobalAreaRedoBuffer); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesystemglobalareavariable")) { SystemGlobalAreaVariable = GetEntityList<OmegaSDKRuleSystemGlobalAreaVariableTable>(Db, SystemGlobalAreaVariable); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleparallelprocessing")) { ParallelProcessing = GetEntityList<OmegaSDKRuleParallelProcessingTable>(Db, ParallelProcessing); }
                    // Each property is assigned as soon as its load returns, so an exception
                    // partway through leaves earlier lists refreshed and later ones unchanged.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebadfilecount")) { BadFileCount = GetEntityList<OmegaSDKRuleBadFileCountTable>(Db, BadFileCount); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatabasemode")) { DatabaseMode = GetEntityList<OmegaSDKRuleDatabaseModeTable>(Db, DatabaseMode); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelogontriggerstatus")) { LogonTriggerStatus = GetEntityList<OmegaSDKRuleLogonTriggerStatusTable>(Db, LogonTriggerStatus); }
                    // None of these loads call SaveChanges; the method only reads rows and
                    // rewrites the in-memory lists.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleobjectname")) { ObjectName = GetEntityList<OmegaSDKRuleObjectNameTable>(Db, ObjectName); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebackupcrashed")) { BackupCrashed = GetEntityList<OmegaSDKRuleBackupCrashedTable>(Db, BackupCrashed); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleownercount")) { OwnerCount = GetEntityList<OmegaSDKRuleOwnerCountTable>(Db, OwnerCount); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulebackuppending")) { BackupPending = GetEntityList<OmegaSDKRuleBackupPendingTable>(Db, BackupPending); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruletablecount")) { TableCount = GetEntityList<OmegaSDKRuleTableCountTable>(Db, TableCount); }
                    // Cached entries whose names are missing from the database are dropped, so
                    // rules deleted there also vanish from the refreshed list.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleprocesscount")) { ProcessCount = GetEntityList<OmegaSDKRuleProcessCountTable>(Db, ProcessCount); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatafileoffline")) { DatafileOffline = GetEntityList<OmegaSDKRuleDatafileOfflineTable>(Db, DatafileOffline); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesorttodiskratio")) { SortToDiskRatio = GetEntityList<OmegaSDKRuleSortToDiskRatioTable>(Db, SortToDiskRatio); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulecontrolfilecount")) { ControlFileCount = GetEntityList<OmegaSDKRuleControlFileCountTable>(Db, ControlFileCount); }
                    // With a cached list, a load runs a projection of names and times, then a
                    // query for the rows to reload; without one it runs a single full query.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleactivity")) { Activity = GetEntityList<OmegaSDKRuleActivityTable>(Db, Activity); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleblockedsession")) { BlockedSession = GetEntityList<OmegaSDKRuleBlockedSessionTable>(Db, BlockedSession); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelongestblockedsession")) { LongestBlockedSession = GetEntityList<OmegaSDKRuleLongestBlockedSessionTable>(Db, LongestBlockedSession); }
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesequence")) { Sequence = GetEntityList<OmegaSDKRuleSequenceTable>(Db, Sequence); }
                    // Last rule type; once the block ends the context is disposed and the
                    // refreshed lists stay on this object.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleoraclelogon")) { OracleLogon = GetEntityList<OmegaSDKRuleOracleLogonTable>(Db, OracleLogon); }
                }
            }
        }
    }
}
