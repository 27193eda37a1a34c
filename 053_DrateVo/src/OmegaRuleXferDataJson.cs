/*
 * Holds a batch of rule tables as a flat property bag: one settable list per table type, added to
 * whatever the base OmegaXferDataJson class already carries. Nothing here fills, checks or reads
 * the lists. Every property has no initializer, so each starts as null until assigned, and code
 * that reads an instance must handle both null and empty lists. Being partial, the class may gain
 * more members from other declarations of the same class in this assembly.
 */
using System.Collections.Generic;

using WellaFen.Models;
using RalriTor;

namespace DrateVo
{
    public partial class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Lower-case, unlike most of its siblings. If the instance goes through a serializer that
        /// keeps property names as written, the key is exactly service, so renaming this property
        /// changes the data shape for both writer and reader.
        /// </summary>
        public List<OmegaSDKRuleServiceTable> service { get; set; }
        /// <summary>
        /// Also lower-case, and the same caution about renaming applies as for service.
        /// </summary>
        public List<OmegaSDKRulePSTable> ps { get; set; }
        /// <summary>
        /// From here on, property names are PascalCase and equal their element type with the
        /// OmegaSDKRule prefix and Table suffix removed. A new table type fits in as one more
        /// property following that pattern.
        /// </summary>
        public List<OmegaSDKRuleDataFileTable> DataFile { get; set; }
        public List<OmegaSDKRuleDataFileSizeByFileNameTable> DataFileSizeByFileName { get; set; }
        public List<OmegaSDKRuleDataFileSizeByTablespaceTable> DataFileSizeByTablespace { get; set; }
        public List<OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable> TemporaryTablespaceSizeByTablespace { get; set; }
        public List<OmegaSDKRuleDataFileFreeSpaceTable> DataFileFreeSpace { get; set; }
        /// <summary>
        /// Spelled TableSpace with a capital S, unlike the Tablespace used in neighbouring names.
        /// Any lookup or mapping by property name must use this exact spelling.
        /// </summary>
        public List<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable> TemporaryTablespaceFreePCTByTableSpace { get; set; }
        public List<OmegaSDKRuleTablespaceExtentsPercentageTable> TablespaceExtentsPercentage { get; set; }
        public List<OmegaSDKRuleTemporaryTablespaceTable> TemporaryTablespace { get; set; }
        public List<OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable> TemporaryTablespaceFreeSpacePCT { get; set; }
        public List<OmegaSDKRuleUndoTablespaceTable> UndoTablespace { get; set; }
        public List<OmegaSDKRuleUndoTablespaceSizeByTablespaceTable> UndoTablespaceSizeByTablespace { get; set; }
        public List<OmegaSDKRuleUndoTablespaceFreePCTTable> UndoTablespaceFreePCT { get; set; }
        public List<OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable> UndoTablespaceFreePCTByTablespace { get; set; }
        public List<OmegaSDKRuleTablespaceOfflineTable> TablespaceOffline { get; set; }
        public List<OmegaSDKRuleTableLogFileSizeTable> TableLogFileSize { get; set; }
        public List<OmegaSDKRulePartitionTableFreeSpaceTable> PartitionTableFreeSpace { get; set; }
        /// <summary>
        /// Each list stands alone: nothing here ties the count or order of one list to another.
        /// Callers that correlate tables must match rows by the rows' own fields rather than by
        /// position.
        /// </summary>
        public List<OmegaSDKRuleOracleQueryTable> OracleQuery { get; set; }
        public List<OmegaSDKRuleParseCPUUsageTable> ParseCPUUsage { get; set; }
        public List<OmegaSDKRuleExcessiveCPUUsageTable> ExcessiveCPUUsage { get; set; }
        public List<OmegaSDKRuleRecursiveCPUUsageTable> RecursiveCPUUsage { get; set; }
        public List<OmegaSDKRuleMemoryUsageTable> MemoryUsage { get; set; }
        public List<OmegaSDKRuleBufferNowaitRatioTable> BufferNowaitRatio { get; set; }
        public List<OmegaSDKRuleRedoNowaitRatioTable> RedoNowaitRatio { get; set; }
        public List<OmegaSDKRuleSoftParseRatioTable> SoftParseRatio { get; set; }
        public List<OmegaSDKRulePhysicalReadsTable> PhysicalReads { get; set; }
        public List<OmegaSDKRuleBusyServerTable> BusyServer { get; set; }
        public List<OmegaSDKRuleAvailableProcessPercentageTable> AvailableProcessPercentage { get; set; }
        public List<OmegaSDKRuleExcessiveExecutionTimeTable> ExcessiveExecutionTime { get; set; }
        public List<OmegaSDKRuleExcessiveQueryParseTimeTable> ExcessiveQueryParseTime { get; set; }
        public List<OmegaSDKRuleBufferCacheUsageTable> BufferCacheUsage { get; set; }
        public List<OmegaSDKRuleLibraryCacheUsageTable> LibraryCacheUsage { get; set; }
        public List<OmegaSDKRuleDictionaryCacheUsageTable> DictionaryCacheUsage { get; set; }
        public List<OmegaSDKRuleLongSessionUsageTable> LongSessionUsage { get; set; }
        public List<OmegaSDKRuleSessionCountTable> SessionCount { get; set; }
        public List<OmegaSDKRuleSystemGlobalAreaDBBufferTable> SystemGlobalAreaDBBuffer { get; set; }
        public List<OmegaSDKRuleSystemGlobalAreaRedoBufferTable> SystemGlobalAreaRedoBuffer { get; set; }
        public List<OmegaSDKRuleSystemGlobalAreaVariableTable> SystemGlobalAreaVariable { get; set; }
        public List<OmegaSDKRuleParallelProcessingTable> ParallelProcessing { get; set; }
        public List<OmegaSDKRuleBadFileCountTable> BadFileCount { get; set; }
        public List<OmegaSDKRuleDatabaseModeTable> DatabaseMode { get; set; }
        public List<OmegaSDKRuleLogonTriggerStatusTable> LogonTriggerStatus { get; set; }
        public List<OmegaSDKRuleObjectNameTable> ObjectName { get; set; }
        public List<OmegaSDKRuleBackupCrashedTable> BackupCrashed { get; set; }
        public List<OmegaSDKRuleOwnerCountTable> OwnerCount { get; set; }
        public List<OmegaSDKRuleBackupPendingTable> BackupPending { get; set; }
        public List<OmegaSDKRuleTableCountTable> TableCount { get; set; }
        public List<OmegaSDKRuleProcessCountTable> ProcessCount { get; set; }
        public List<OmegaSDKRuleDatafileOfflineTable> DatafileOffline { get; set; }
        public List<OmegaSDKRuleSortToDiskRatioTable> SortToDiskRatio { get; set; }
        public List<OmegaSDKRuleControlFileCountTable> ControlFileCount { get; set; }
        public List<OmegaSDKRuleActivityTable> Activity { get; set; }
        public List<OmegaSDKRuleBlockedSessionTable> BlockedSession { get; set; }
        public List<OmegaSDKRuleLongestBlockedSessionTable> LongestBlockedSession { get; set; }
        public List<OmegaSDKRuleSequenceTable> Sequence { get; set; }
        /// <summary>
        /// Last of the table lists. Each setter stores the list reference it is given. Assigning
        /// one list object to two instances means later changes made through either are seen by
        /// both.
        /// </summary>
        public List<OmegaSDKRuleOracleLogonTable> OracleLogon { get; set; }
    }
}
