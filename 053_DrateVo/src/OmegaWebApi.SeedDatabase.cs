/*
 * Seeds the rule tables. SeedDatabase calls the generic SeedOneTable once for each of 57 rule
 * table types, in a fixed order. Each call gets the table's type, a short name and the caller's
 * bFresh flag unchanged. No value passes from one call to the next here, and the method returns
 * nothing, so the list order is the only order the tables are handled in.
 */
using DrareVel;
using TellaVo;
using WellaFen.Models;
using SolraNix;
using System.Linq.Expressions;
using System.Security.Policy;
using Newtonsoft.Json;
using BrireVia;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// The calls run one after another. If any call throws, the exception leaves SeedDatabase
        /// and the tables after it in the list are not reached. bFresh is only forwarded, so every
        /// table gets the same value of it.
        /// </summary>
        public void SeedDatabase(bool bFresh)
        {
            // In every call the name is the type name without its OmegaSDKRule prefix and Table
            // suffix; for example, OmegaSDKRuleServiceTable gives "Service". A table added to the
            // list matches the rest when it keeps that pattern.
            SeedOneTable<RalriTor.OmegaSDKRuleServiceTable>("Service", bFresh);

            // The Service and PS types come from RalriTor. Every other type in the list is taken
            // from WellaFen.Models, written out in full.
            SeedOneTable<RalriTor.OmegaSDKRulePSTable>("PS", bFresh);

            // The data file, temporary tablespace and tablespace extent tables come next.
            SeedOneTable<WellaFen.Models.OmegaSDKRuleDataFileTable>("DataFile", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleDataFileSizeByFileNameTable>("DataFileSizeByFileName", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleDataFileSizeByTablespaceTable>("DataFileSizeByTablespace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable>("TemporaryTablespaceSizeByTablespace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleDataFileFreeSpaceTable>("DataFileFreeSpace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable>("TemporaryTablespaceFreePCTByTableSpace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleTablespaceExtentsPercentageTable>("TablespaceExtentsPercentage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceTable>("TemporaryTablespace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable>("TemporaryTablespaceFreeSpacePCT", bFresh);

            // The undo tablespace tables are grouped together, from the plain table to its size
            // and free-percentage variants.
            SeedOneTable<WellaFen.Models.OmegaSDKRuleUndoTablespaceTable>("UndoTablespace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleUndoTablespaceSizeByTablespaceTable>("UndoTablespaceSizeByTablespace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTTable>("UndoTablespaceFreePCT", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable>("UndoTablespaceFreePCTByTablespace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleTablespaceOfflineTable>("TablespaceOffline", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleTableLogFileSizeTable>("TableLogFileSize", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRulePartitionTableFreeSpaceTable>("PartitionTableFreeSpace", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleOracleQueryTable>("OracleQuery", bFresh);

            // The CPU usage tables (parse, excessive and recursive) precede memory, ratio and read
            // tables.
            SeedOneTable<WellaFen.Models.OmegaSDKRuleParseCPUUsageTable>("ParseCPUUsage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleExcessiveCPUUsageTable>("ExcessiveCPUUsage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleRecursiveCPUUsageTable>("RecursiveCPUUsage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleMemoryUsageTable>("MemoryUsage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleBufferNowaitRatioTable>("BufferNowaitRatio", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleRedoNowaitRatioTable>("RedoNowaitRatio", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleSoftParseRatioTable>("SoftParseRatio", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRulePhysicalReadsTable>("PhysicalReads", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleBusyServerTable>("BusyServer", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleAvailableProcessPercentageTable>("AvailableProcessPercentage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleExcessiveExecutionTimeTable>("ExcessiveExecutionTime", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleExcessiveQueryParseTimeTable>("ExcessiveQueryParseTime", bFresh);

            // Buffer, library and dictionary cache tables follow one another here.
            SeedOneTable<WellaFen.Models.OmegaSDKRuleBufferCacheUsageTable>("BufferCacheUsage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleLibraryCacheUsageTable>("LibraryCacheUsage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleDictionaryCacheUsageTable>("DictionaryCacheUsage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleLongSessionUsageTable>("LongSessionUsage", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleSessionCountTable>("SessionCount", bFresh);

            // The three SystemGlobalArea tables sit together, between the session tables and
            // parallel processing.
            SeedOneTable<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable>("SystemGlobalAreaDBBuffer", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable>("SystemGlobalAreaRedoBuffer", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable>("SystemGlobalAreaVariable", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleParallelProcessingTable>("ParallelProcessing", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleBadFileCountTable>("BadFileCount", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleDatabaseModeTable>("DatabaseMode", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable>("LogonTriggerStatus", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleObjectNameTable>("ObjectName", bFresh);

            // The backup, owner, table, process and data file checks are interleaved here in the
            // order given, not grouped by kind.
            SeedOneTable<WellaFen.Models.OmegaSDKRuleBackupCrashedTable>("BackupCrashed", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleOwnerCountTable>("OwnerCount", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleBackupPendingTable>("BackupPending", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleTableCountTable>("TableCount", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleProcessCountTable>("ProcessCount", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleDatafileOfflineTable>("DatafileOffline", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleSortToDiskRatioTable>("SortToDiskRatio", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleControlFileCountTable>("ControlFileCount", bFresh);

            // Activity and the two blocked session tables come near the end of the list.
            SeedOneTable<WellaFen.Models.OmegaSDKRuleActivityTable>("Activity", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleBlockedSessionTable>("BlockedSession", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleLongestBlockedSessionTable>("LongestBlockedSession", bFresh);

            SeedOneTable<WellaFen.Models.OmegaSDKRuleSequenceTable>("Sequence", bFresh);

            // OracleLogon is seeded last, so it runs only once all 56 calls above it have
            // returned.
            SeedOneTable<WellaFen.Models.OmegaSDKRuleOracleLogonTable>("OracleLogon", bFresh);
        }
    }
}
