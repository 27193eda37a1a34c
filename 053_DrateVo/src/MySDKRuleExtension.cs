/*
 * Extension methods for rule objects derived from OmegaSDKRuleTable that compute a checksum,
 * prepare a rule as a record, and derive its type name. calculateCheckSum tests the rule's runtime
 * class and forwards to that class's own checksum method. InitializeWithDefaults ensures an id,
 * initializes the record header, and then stores that checksum in the header. FillInfoAfterGet
 * sets rule_type_name from the runtime class name. The only state written is on the rule passed
 * in; no data is kept between calls.
 */
using RalriTor;
using WellaFen.Models;

namespace DrateVo
{
    /// <summary>
    /// Static and internal, so these extensions are visible only inside this assembly and apply to
    /// any OmegaSDKRuleTable subtype as the receiver.
    /// </summary>
    internal static class MySDKRuleExtension
    {

        /// <summary>
        /// Returns the checksum string produced by the concrete rule type, or throws if that type
        /// is not in the chain below.
        /// </summary>
        public static string calculateCheckSum<T>(this T rule) where T : OmegaSDKRuleTable
        {
            // The tests run in order and the first match returns, and `is` also matches
            // subclasses, so a listed type that derives from another listed type must appear
            // before it to reach its own branch. Each cast gives the call the concrete static
            // type, so it binds to that type's own calculateCheckSum rather than back to this
            // generic method. For example, an OmegaSDKRuleSessionCountTable fails every earlier
            // test, matches its own branch and returns that class's checksum.
            if (rule is OmegaSDKRuleServiceTable)
                return (rule as OmegaSDKRuleServiceTable).calculateCheckSum();
            else if (rule is OmegaSDKRulePSTable)
                return (rule as OmegaSDKRulePSTable).calculateCheckSum();else if (rule is OmegaSDKRuleDataFileTable)
                return (rule as OmegaSDKRuleDataFileTable).calculateCheckSum();
            else if (rule is OmegaSDKRuleDataFileSizeByFileNameTable)
                return (rule as OmegaSDKRuleDataFileSizeByFileNameTable).calculateCheckSum(); else if (rule is OmegaSDKRuleDataFileSizeByTablespaceTable)
                return (rule as OmegaSDKRuleDataFileSizeByTablespaceTable).calculateCheckSum();else if (rule is OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable)
                return (rule as OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable).calculateCheckSum(); else if (rule is OmegaSDKRuleDataFileFreeSpaceTable)
                return (rule as OmegaSDKRuleDataFileFreeSpaceTable).calculateCheckSum();else if (rule is OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable)
                return (rule as OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable).calculateCheckSum();else if (rule is OmegaSDKRuleTablespaceExtentsPercentageTable)
                return (rule as OmegaSDKRuleTablespaceExtentsPercentageTable).calculateCheckSum();else if (rule is OmegaSDKRuleTemporaryTablespaceTable)
                return (rule as OmegaSDKRuleTemporaryTablespaceTable).calculateCheckSum();else if (rule is OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable)
                return (rule as OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable).calculateCheckSum();else if (rule is OmegaSDKRuleUndoTablespaceTable)
                return (rule as OmegaSDKRuleUndoTablespaceTable).calculateCheckSum();else if (rule is OmegaSDKRuleUndoTablespaceSizeByTablespaceTable)
                return (rule as OmegaSDKRuleUndoTablespaceSizeByTablespaceTable).calculateCheckSum();else if (rule is OmegaSDKRuleUndoTablespaceFreePCTTable)
                return (rule as OmegaSDKRuleUndoTablespaceFreePCTTable).calculateCheckSum();else if (rule is OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable)
                return (rule as OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable).calculateCheckSum();else if (rule is OmegaSDKRuleTablespaceOfflineTable)
                return (rule as OmegaSDKRuleTablespaceOfflineTable).calculateCheckSum();else if (rule is OmegaSDKRuleTableLogFileSizeTable)
                return (rule as OmegaSDKRuleTableLogFileSizeTable).calculateCheckSum();else if (rule is OmegaSDKRulePartitionTableFreeSpaceTable)
                return (rule as OmegaSDKRulePartitionTableFreeSpaceTable).calculateCheckSum();
            else if (rule is OmegaSDKRuleOracleQueryTable)
                return (rule as OmegaSDKRuleOracleQueryTable).calculateCheckSum(); else if (rule is OmegaSDKRuleParseCPUUsageTable)
                return (rule as OmegaSDKRuleParseCPUUsageTable).calculateCheckSum();else if (rule is OmegaSDKRuleExcessiveCPUUsageTable)
                return (rule as OmegaSDKRuleExcessiveCPUUsageTable).calculateCheckSum();else if (rule is OmegaSDKRuleRecursiveCPUUsageTable)
                return (rule as OmegaSDKRuleRecursiveCPUUsageTable).calculateCheckSum();else if (rule is OmegaSDKRuleMemoryUsageTable)
                return (rule as OmegaSDKRuleMemoryUsageTable).calculateCheckSum();else if (rule is OmegaSDKRuleBufferNowaitRatioTable)
                return (rule as OmegaSDKRuleBufferNowaitRatioTable).calculateCheckSum();else if (rule is OmegaSDKRuleRedoNowaitRatioTable)
                return (rule as OmegaSDKRuleRedoNowaitRatioTable).calculateCheckSum();else if (rule is OmegaSDKRuleSoftParseRatioTable)
                return (rule as OmegaSDKRuleSoftParseRatioTable).calculateCheckSum();else if (rule is OmegaSDKRulePhysicalReadsTable)
                return (rule as OmegaSDKRulePhysicalReadsTable).calculateCheckSum();else if (rule is OmegaSDKRuleBusyServerTable)
                return (rule as OmegaSDKRuleBusyServerTable).calculateCheckSum();else if (rule is OmegaSDKRuleAvailableProcessPercentageTable)
                return (rule as OmegaSDKRuleAvailableProcessPercentageTable).calculateCheckSum();else if (rule is OmegaSDKRuleExcessiveExecutionTimeTable)
                return (rule as OmegaSDKRuleExcessiveExecutionTimeTable).calculateCheckSum();else if (rule is OmegaSDKRuleExcessiveQueryParseTimeTable)
                return (rule as OmegaSDKRuleExcessiveQueryParseTimeTable).calculateCheckSum();else if (rule is OmegaSDKRuleBufferCacheUsageTable)
                return (rule as OmegaSDKRuleBufferCacheUsageTable).calculateCheckSum();else if (rule is OmegaSDKRuleLibraryCacheUsageTable)
                return (rule as OmegaSDKRuleLibraryCacheUsageTable).calculateCheckSum();else if (rule is OmegaSDKRuleDictionaryCacheUsageTable)
                return (rule as OmegaSDKRuleDictionaryCacheUsageTable).calculateCheckSum();else if (rule is OmegaSDKRuleLongSessionUsageTable)
                return (rule as OmegaSDKRuleLongSessionUsageTable).calculateCheckSum();else if (rule is OmegaSDKRuleSessionCountTable)
                return (rule as OmegaSDKRuleSessionCountTable).calculateCheckSum(); else if (rule is OmegaSDKRuleSystemGlobalAreaDBBufferTable)
                return (rule as OmegaSDKRuleSystemGlobalAreaDBBufferTable).calculateCheckSum();else if (rule is OmegaSDKRuleSystemGlobalAreaRedoBufferTable)
                return (rule as OmegaSDKRuleSystemGlobalAreaRedoBufferTable).calculateCheckSum();else if (rule is OmegaSDKRuleSystemGlobalAreaVariableTable)
                return (rule as OmegaSDKRuleSystemGlobalAreaVariableTable).calculateCheckSum();else if (rule is OmegaSDKRuleParallelProcessingTable)
                return (rule as OmegaSDKRuleParallelProcessingTable).calculateCheckSum();else if (rule is OmegaSDKRuleBadFileCountTable)
                return (rule as OmegaSDKRuleBadFileCountTable).calculateCheckSum();else if (rule is OmegaSDKRuleDatabaseModeTable)
                return (rule as OmegaSDKRuleDatabaseModeTable).calculateCheckSum();else if (rule is OmegaSDKRuleLogonTriggerStatusTable)
                return (rule as OmegaSDKRuleLogonTriggerStatusTable).calculateCheckSum();else if (rule is OmegaSDKRuleObjectNameTable)
                return (rule as OmegaSDKRuleObjectNameTable).calculateCheckSum();else if (rule is OmegaSDKRuleBackupCrashedTable)
                return (rule as OmegaSDKRuleBackupCrashedTable).calculateCheckSum();else if (rule is OmegaSDKRuleOwnerCountTable)
                return (rule as OmegaSDKRuleOwnerCountTable).calculateCheckSum();else if (rule is OmegaSDKRuleBackupPendingTable)
                return (rule as OmegaSDKRuleBackupPendingTable).calculateCheckSum(); else if (rule is OmegaSDKRuleTableCountTable)
                return (rule as OmegaSDKRuleTableCountTable).calculateCheckSum();else if (rule is OmegaSDKRuleProcessCountTable)
                return (rule as OmegaSDKRuleProcessCountTable).calculateCheckSum();else if (rule is OmegaSDKRuleDatafileOfflineTable)
                return (rule as OmegaSDKRuleDatafileOfflineTable).calculateCheckSum();else if (rule is OmegaSDKRuleSortToDiskRatioTable)
                return (rule as OmegaSDKRuleSortToDiskRatioTable).calculateCheckSum();
            else if (rule is OmegaSDKRuleControlFileCountTable)
                return (rule as OmegaSDKRuleControlFileCountTable).calculateCheckSum();
            else if (rule is OmegaSDKRuleActivityTable)
                return (rule as OmegaSDKRuleActivityTable).calculateCheckSum();
            else if (rule is OmegaSDKRuleBlockedSessionTable)
                return (rule as OmegaSDKRuleBlockedSessionTable).calculateCheckSum();
            else if (rule is OmegaSDKRuleLongestBlockedSessionTable)
                return (rule as OmegaSDKRuleLongestBlockedSessionTable).calculateCheckSum();
            else if (rule is OmegaSDKRuleSequenceTable)
                return (rule as OmegaSDKRuleSequenceTable).calculateCheckSum();
            else if (rule is OmegaSDKRuleOracleLogonTable)
                return (rule as OmegaSDKRuleOracleLogonTable).calculateCheckSum();
            
            // Reached by a null rule, since `is` is false for null, by an instance of the base
            // class itself, and by any subtype not listed above. Callers such as
            // InitializeWithDefaults get this exception instead of a checksum.
            throw new DrareVel.MyUserException("Not implemented");


        }



        // Stamps a rule read from the seed JSON as a new record with its checksum.
        public static void InitializeWithDefaults<T>(this T rule, bool bAddNew) where T : OmegaSDKRuleTable
        {
            // An existing non-empty uuid is kept, so calling this again on the same rule does not
            // change its identity; only the empty Guid is replaced with a fresh random one.
            if (rule.uuid == System.Guid.Empty)
                rule.uuid = System.Guid.NewGuid();
            // The header is initialized before the checksum line below, so the checksum step runs
            // on the rule with its id and header already set for this call.
            rule.record_header.Initialize(bAddNew);
            // The checksum is computed last and stored in the header; an unlisted rule type throws
            // here, after the uuid and header have already been changed.
            rule.record_header.md5_checksum = rule.calculateCheckSum();
        }

        // Fills the rule type name (not stored) of a rule read from the database.
        public static void FillInfoAfterGet<T>(this T rule) where T : OmegaSDKRuleTable
        {
            // GetType gives the runtime class, not T, so a rule held through a base-typed variable
            // still yields its concrete name.
            string name = rule.GetType().Name;
            // The five characters removed are the length of "Table". For example,
            // OmegaSDKRuleSessionCountTable becomes OmegaSDKRuleSessionCount, a class named
            // exactly Table yields an empty string, and a name without the suffix is used as it
            // stands.
            rule.rule_type_name = name.EndsWith("Table") ? name.Substring(0, name.Length - 5) : name;
        }
    }

}
