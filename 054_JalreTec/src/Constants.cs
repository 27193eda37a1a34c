/*
 * Holds the string codes for rule types as compile-time constants, grouped by the summary comments
 * into storage, custom query, system resource, database object and activity codes. The class has
 * no state or methods, so callers just read these fields by name. Each value is the field name
 * with the leading Rule and trailing TypeString removed, in upper case; for example
 * RuleSessionCountTypeString holds "SESSIONCOUNT". Because the fields are const, their values are
 * copied into the compiled code of each assembly that uses them, so a changed value only reaches
 * other assemblies once they are rebuilt.
 */
using System;
using Newtonsoft.Json;
using TellaVo;


namespace JalreTec
{
    /// <summary>
    /// Class: Constants
    /// </summary>
    /// <category>Omega SDK Class</category>
    /// <keywords>Omega SDK Class</keywords>
    /// <description>The Omega SDK Class</description>
    /// <alias>OmegaSDKRuleOracleStringConstants</alias>
    public static class Constants
    {
        /// <summary>
        /// Rule type Data files
        /// </summary>
        public const String RuleDataFileTypeString = "DATAFILE";

        /// <summary>
        /// Begins with the same text as RuleDataFileTypeString ("DATAFILE"), so only a whole-string
        /// comparison, not a prefix test, tells these two codes apart.
        /// </summary>
        public const String RuleDataFileSizeByFileNameTypeString = "DATAFILESIZEBYFILENAME";

        public const String RuleDataFileSizeByTablespaceTypeString = "DATAFILESIZEBYTABLESPACE";

        public const String RuleTemporaryTablespaceSizeByTablespaceTypeString = "TEMPORARYTABLESPACESIZEBYTABLESPACE";

        /// <summary>
        /// Another code starting with "DATAFILE". No two fields in this class share a value, and a
        /// new field needs a value unlike all the others, or one code would name two rule types.
        /// </summary>
        public const String RuleDataFileFreeSpaceTypeString = "DATAFILEFREESPACE";

        public const String RuleTemporaryTablespaceFreePCTByTableSpaceTypeString = "TEMPORARYTABLESPACEFREEPCTBYTABLESPACE";

        public const String RuleTablespaceExtentsPercentageTypeString = "TABLESPACEEXTENTSPERCENTAGE";

        /// <summary>
        /// Rule type Temp tablespace
        /// </summary>
        public const String RuleTemporaryTablespaceTypeString = "TEMPORARYTABLESPACE";

        /// <summary>
        /// Shares the start "TEMPORARYTABLESPACE" with RuleTemporaryTablespaceTypeString and with
        /// two codes in the data file group, so matching needs exact equality.
        /// </summary>
        public const String RuleTemporaryTablespaceFreeSpacePCTTypeString = "TEMPORARYTABLESPACEFREESPACEPCT";

        /// <summary>
        /// Rule type Undo tablespace
        /// </summary>
        public const String RuleUndoTablespaceTypeString = "UNDOTABLESPACE";

        public const String RuleUndoTablespaceSizeByTablespaceTypeString = "UNDOTABLESPACESIZEBYTABLESPACE";

        public const String RuleUndoTablespaceFreePCTTypeString = "UNDOTABLESPACEFREEPCT";

        /// <summary>
        /// Differs from RuleUndoTablespaceFreePCTTypeString only by the trailing "BYTABLESPACE".
        /// Mixing the two up selects the other rule type wherever these codes are compared.
        /// </summary>
        public const String RuleUndoTablespaceFreePCTByTablespaceTypeString = "UNDOTABLESPACEFREEPCTBYTABLESPACE";

        public const String RuleTablespaceOfflineTypeString = "TABLESPACEOFFLINE";

        public const String RuleTableLogFileSizeTypeString = "TABLELOGFILESIZE";

        public const String RulePartitionTableFreeSpaceTypeString = "PARTITIONTABLEFREESPACE";

        /// <summary>
        /// Rule type to use a custom SQL query
        /// </summary>
        public const String RuleOracleQueryTypeString = "ORACLEQUERY";

        /// <summary>
        /// Rule type System resources
        /// </summary>
        public const String RuleParseCPUUsageTypeString = "PARSECPUUSAGE";

        /// <summary>
        /// Changing the spelling or case of a value like this one makes it a different string under
        /// ordinal comparison.
        /// </summary>
        public const String RuleExcessiveCPUUsageTypeString = "EXCESSIVECPUUSAGE";

        public const String RuleRecursiveCPUUsageTypeString = "RECURSIVECPUUSAGE";

        public const String RuleMemoryUsageTypeString = "MEMORYUSAGE";

        public const String RuleBufferNowaitRatioTypeString = "BUFFERNOWAITRATIO";

        public const String RuleRedoNowaitRatioTypeString = "REDONOWAITRATIO";

        public const String RuleSoftParseRatioTypeString = "SOFTPARSERATIO";

        public const String RulePhysicalReadsTypeString = "PHYSICALREADS";

        public const String RuleBusyServerTypeString = "BUSYSERVER";

        public const String RuleAvailableProcessPercentageTypeString = "AVAILABLEPROCESSPERCENTAGE";

        public const String RuleExcessiveExecutionTimeTypeString = "EXCESSIVEEXECUTIONTIME";

        public const String RuleExcessiveQueryParseTimeTypeString = "EXCESSIVEQUERYPARSETIME";

        public const String RuleBufferCacheUsageTypeString = "BUFFERCACHEUSAGE";

        public const String RuleLibraryCacheUsageTypeString = "LIBRARYCACHEUSAGE";

        public const String RuleDictionaryCacheUsageTypeString = "DICTIONARYCACHEUSAGE";

        public const String RuleLongSessionUsageTypeString = "LONGSESSIONUSAGE";

        public const String RuleSessionCountTypeString = "SESSIONCOUNT";

        /// <summary>
        /// The three SystemGlobalArea codes differ only in their last part: DBBUFFER, REDOBUFFER
        /// and VARIABLE.
        /// </summary>
        public const String RuleSystemGlobalAreaDBBufferTypeString = "SYSTEMGLOBALAREADBBUFFER";

        public const String RuleSystemGlobalAreaRedoBufferTypeString = "SYSTEMGLOBALAREAREDOBUFFER";

        public const String RuleSystemGlobalAreaVariableTypeString = "SYSTEMGLOBALAREAVARIABLE";

        public const String RuleParallelProcessingTypeString = "PARALLELPROCESSING";

        public const String RuleBadFileCountTypeString = "BADFILECOUNT";

        public const String RuleDatabaseModeTypeString = "DATABASEMODE";

        public const String RuleLogonTriggerStatusTypeString = "LOGONTRIGGERSTATUS";

        /// <summary>
        /// Rule type Database object
        /// </summary>
        public const String RuleObjectNameTypeString = "OBJECTNAME";

        public const String RuleBackupCrashedTypeString = "BACKUPCRASHED";

        public const String RuleOwnerCountTypeString = "OWNERCOUNT";

        public const String RuleBackupPendingTypeString = "BACKUPPENDING";

        public const String RuleTableCountTypeString = "TABLECOUNT";

        public const String RuleProcessCountTypeString = "PROCESSCOUNT";

        /// <summary>
        /// Starts with "DATAFILE" like the storage codes at the top, even though it sits in the
        /// database object group.
        /// </summary>
        public const String RuleDatafileOfflineTypeString = "DATAFILEOFFLINE";

        public const String RuleSortToDiskRatioTypeString = "SORTTODISKRATIO";

        public const String RuleControlFileCountTypeString = "CONTROLFILECOUNT";

        /// <summary>
        /// Rule type Oracle activity
        /// </summary>
        public const String RuleActivityTypeString = "ACTIVITY";

        public const String RuleBlockedSessionTypeString = "BLOCKEDSESSION";

        /// <summary>
        /// Its value ends with the whole of RuleBlockedSessionTypeString's value, so a substring
        /// search for "BLOCKEDSESSION" matches both codes.
        /// </summary>
        public const String RuleLongestBlockedSessionTypeString = "LONGESTBLOCKEDSESSION";

        public const String RuleSequenceTypeString = "SEQUENCE";

        public const String RuleOracleLogonTypeString = "ORACLELOGON";
    }
}
