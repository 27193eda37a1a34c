/*
 * Holds the settings for monitoring rules: one class per rule kind, each adding its own options to
 * OmegaRuleBase, plus a Constants class of rule-type keys and option captions. No class here has
 * logic. Every member is an auto-property marked as a data member, so DataContractSerializer reads
 * and writes the settings by property name, and [Serializable] also opens them to formatter-based
 * serializers. Several option groups (instance name, timeout, the two break-when flags, instance
 * exclusion) are declared again in each class rather than shared, so a change to one of them has
 * to be made in every class that carries it. Each rule class lines up by name with a type string
 * in Constants, as OmegaSDKRuleSQLIOUsage does with "SQLIOUSAGE".
 */
using System;
using TellaVo;

namespace QuaveDex
{
    //Rule Database Integrity Check
    [Serializable]
    [global::System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleDatabaseIntegrityCheck : OmegaRuleBase
    {
        /// <summary>
        /// DataMember and DataMemberAttribute, used by the later classes, are the same attribute.
        /// No Name is given, so the wire name is the property name. Renaming a property changes the
        /// serialized element, and stored settings written under the old name no longer fill it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        /// <summary>
        /// When stored data has no element for a bool member, deserialization leaves it at false,
        /// so older payloads read this flag as false.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        /// <summary>
        /// int? rather than int, so a missing or nil element comes back as null and stays distinct
        /// from an explicit 0; a reader must handle null before treating it as a number.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        public int? SQLTimeout { get; set; }
        /// <summary>
        /// Nothing runs on assignment, so the setter keeps whatever string it is given, null
        /// included; any format for the name is left to the code that reads it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        public string SQLDatabaseName { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public string SQLServerInstanceName { get; set; }
        /// <summary>
        /// CheckDays, CheckHours and CheckMinutes are three separate nullable members that nothing
        /// here combines, so any mix can be stored, for example days 2 with hours null and minutes
        /// 30.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        public int? CheckDays { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public int? CheckHours { get; set; }
        [global::System.Runtime.Serialization.DataMember]
        public int? CheckMinutes { get; set; }
        /// <summary>
        /// Spelled ExcludeSpecifiedDb here but ExcludeSpecifiedDB in the size, log and other
        /// classes; data-contract names are matched case-sensitively, so these are two different
        /// elements on the wire.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        public bool ExcludeSpecifiedDb { get; set; }
        /// <summary>
        /// Every rule class here declares this flag, along with SQLTimeout, SQLServerInstanceName
        /// and both break-when flags.
        /// </summary>
        [global::System.Runtime.Serialization.DataMember]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule SQL Processor Usage
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleSQLProcessorUsage : OmegaRuleBase
    {
        /// <summary>
        /// Unlike the integrity check, this rule has no SQLDatabaseName; databases are scoped
        /// through the IncludeDBs and ExcludeDBs strings instead.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        /// <summary>
        /// Stored as one string, not a collection; nothing here parses it, so any list format or
        /// separator is settled by the code that reads it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string IncludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string ExcludeDBs { get; set; }
        /// <summary>
        /// low, medium and critical keep lower-case names, which are also their element names.
        /// Nothing orders them, so low 90 with critical 50 is stored exactly as given.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? low { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? medium { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? critical { get; set; }
        /// <summary>
        /// Defaults to false when absent from stored data, like every bool member here.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SavePredictorOnly { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule SQL IO Usage
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleSQLIOUsage : OmegaRuleBase
    {
        /// <summary>
        /// Has the same members with the same types as OmegaSDKRuleSQLProcessorUsage. Each class
        /// takes its contract name from its class name, though, so XML written for one is not
        /// accepted as the other by DataContractSerializer.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string IncludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string ExcludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? low { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? medium { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? critical { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SavePredictorOnly { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Database Size
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleDatabaseSize : OmegaRuleBase
    {
        /// <summary>
        /// Declared ahead of the connection options here, but with no Order set
        /// DataContractSerializer writes members alphabetically, so moving declarations changes
        /// nothing on the wire.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? low { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? medium { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? critical { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        /// <summary>
        /// Kept alongside DatabaseOption and CheckIndividualDB; nothing here ties the single name
        /// to those options, so each can be set independently.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLDatabaseName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        /// <summary>
        /// A plain int? rather than an enum, so any integer, negatives included, deserializes
        /// without complaint; what each value means is decided by the reader.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? DatabaseOption { get; set; }
        /// <summary>
        /// Named CheckIndividualDB here and in the log-size rule, but CheckIndividualDBSpace in the
        /// fragmentation rule, so the two never map onto each other.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool CheckIndividualDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSumOfDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SaveIndividualPerfData { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SavePredictorOnly { get; set; }
        /// <summary>
        /// A raw int? with no unit list here; null means not set, and any integer is accepted.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? Unit { get; set; }
        /// <summary>
        /// Like the other flags, this is only stored; nothing in the class acts on it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SkipRecalculation { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeLog { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecifiedDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool FireAlertForEachDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Transaction Log Size
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleTransactionLogSize : OmegaRuleBase
    {
        /// <summary>
        /// Has the same members with the same types as OmegaSDKRuleDatabaseSize, including int?
        /// thresholds and the Unit and ExcludeLog options, but it is a separate contract type.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? low { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? medium { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? critical { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLDatabaseName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? DatabaseOption { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool CheckIndividualDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSumOfDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SaveIndividualPerfData { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SavePredictorOnly { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? Unit { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SkipRecalculation { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeLog { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecifiedDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool FireAlertForEachDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Query Blocked Process
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleQueryBlockedProcess : OmegaRuleBase
    {
        /// <summary>
        /// Carries SQLDatabaseName with no Include or Exclude lists, plus one WaitTime setting.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLDatabaseName { get; set; }
        /// <summary>
        /// Nullable and unchecked, so 0, negative or missing values are all stored as given.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? WaitTime { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Query Runaway Process
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleQueryRunawayProcess : OmegaRuleBase
    {
        /// <summary>
        /// Both break-when-exceeds flags and both thresholds are independent, so CPUThreshold can
        /// hold a value while BreakRuleWhenCPUExceedsThreshold is false, and both flags may be true
        /// at once.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLDatabaseName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenCPUExceedsThreshold { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenTimeExceedsThreshold { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? CPUThreshold { get; set; }
        /// <summary>
        /// RunAwayThreshold and RunAwayThresholdUnit are set apart and checked by nothing here, so
        /// a threshold with a null unit, or the reverse, can be stored.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? RunAwayThreshold { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? RunAwayThresholdUnit { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Runaway Query
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleRunawayQuery : OmegaRuleBase
    {
        /// <summary>
        /// Holds the runaway threshold pair without the database name or the CPU options of the
        /// runaway-process rule.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? RunAwayThreshold { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? RunAwayThresholdUnit { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule In Progress Runaway Query
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleInProcessRunawayQuery : OmegaRuleBase
    {
        /// <summary>
        /// Same members as OmegaSDKRuleRunawayQuery plus ExcludeSystemQueries, yet a distinct
        /// contract type with its own type string.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? RunAwayThreshold { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? RunAwayThresholdUnit { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSystemQueries { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Blocked Query
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleBlockedQuery : OmegaRuleBase
    {
        /// <summary>
        /// Holds only the five options shared by every rule class, with nothing specific to
        /// blocking.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Slow Running Trigger
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleSlowRunningTrigger : OmegaRuleBase
    {
        /// <summary>
        /// Holds the processor-usage members plus Unit; the slow-procedure and
        /// long-open-transaction rules carry the same set.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string IncludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string ExcludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? low { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? medium { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? critical { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SavePredictorOnly { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? Unit { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Slow Running Procedure
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleSlowRunningProcedure : OmegaRuleBase
    {
        /// <summary>
        /// The same members as OmegaSDKRuleSlowRunningTrigger; only the class name, and so the
        /// contract name, tells the two apart.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string IncludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string ExcludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? low { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? medium { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? critical { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SavePredictorOnly { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? Unit { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Average Fragmentation In Percent
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleAverageFragmentationInPercent : OmegaRuleBase
    {
        /// <summary>
        /// double? here, while the other rules use int? thresholds, so a value such as 12.5
        /// round-trips. Changing this back to int? would make XML holding 12.5 fail to deserialize.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public double? low { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public double? medium { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public double? critical { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLDatabaseName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? DatabaseOption { get; set; }
        /// <summary>
        /// Named CheckIndividualDBSpace, not CheckIndividualDB as in the size rules, so stored
        /// values do not cross between those rules.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool CheckIndividualDBSpace { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSumOfDB { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SaveIndividualPerfData { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SavePredictorOnly { get; set; }
        /// <summary>
        /// PageCount and ScanLevel are plain nullable ints; no range is checked, so 0 or negative
        /// values are kept.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? PageCount { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? ScanLevel { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Offline Database
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleOfflineDatabase : OmegaRuleBase
    {
        /// <summary>
        /// Combines a single SQLDatabaseName with DatabaseOption, without the threshold or save
        /// options of the size rules.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLDatabaseName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? DatabaseOption { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }

    //Rule Security
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleSecurity : OmegaRuleBase
    {
        /// <summary>
        /// Holds the same five shared options as OmegaSDKRuleBlockedQuery in a different declared
        /// order; with alphabetical member ordering both write those elements in the same sequence.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
    }

    //Rule Long Running OpenTransactions
    [Serializable]
    [global::System.Runtime.Serialization.DataContractAttribute]
    public class OmegaSDKRuleLongRunningOpenTransactions : OmegaRuleBase
    {
        /// <summary>
        /// Same member set as the slow-trigger and slow-procedure rules, under its own contract
        /// name.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? SQLTimeout { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string SQLServerInstanceName { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string IncludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public string ExcludeDBs { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? low { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? medium { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? critical { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool SavePredictorOnly { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public int? Unit { get; set; }
        [global::System.Runtime.Serialization.DataMemberAttribute]
        public bool ExcludeSpecificInstances { get; set; }
    }


    /// <summary>
    /// const values are copied into each assembly that uses them at build time, so editing a string
    /// here reaches other assemblies only after they are rebuilt.
    /// </summary>
    public static class Constants
    {
        //Rule Type
        public const string RuleSQLQueryTypeString = "SQLQUERY";
        /// <summary>
        /// All type strings are upper case with no spaces; the first seven, SQLQUERY through
        /// DATABASEBACKUP, have no settings class among those declared above.
        /// </summary>
        public const string RuleSQLLogonTypeString = "SQLLOGON";
        public const string RuleSQLJobTypeString = "SQLJOB";
        public const string RuleConcurrentUserTypeString = "CONCURRENTUSER";
        public const string RuleSQLLockTypeString = "SQLLOCK";
        public const string RuleSQLDeadlockTypeString = "SQLDEADLOCK";
        public const string RuleDatabaseBackupTypeString = "DATABASEBACKUP";
        /// <summary>
        /// From here on each string is the rule class name after OmegaSDKRule in upper case, e.g.
        /// OmegaSDKRuleDatabaseIntegrityCheck becomes DATABASEINTEGRITYCHECK.
        /// </summary>
        public const string RuleDatabaseIntegrityCheckTypeString = "DATABASEINTEGRITYCHECK";
        public const string RuleSQLProcessorUsageTypeString = "SQLPROCESSORUSAGE";
        public const string RuleSQLIOUsageTypeString = "SQLIOUSAGE";
        public const string RuleDatabaseSizeTypeString = "DATABASESIZE";
        public const string RuleTransactionLogSizeTypeString = "TRANSACTIONLOGSIZE";
        public const string RuleQueryBlockedProcessTypeString = "QUERYBLOCKEDPROCESS";
        public const string RuleQueryRunawayProcessTypeString = "QUERYRUNAWAYPROCESS";
        /// <summary>
        /// RUNAWAYQUERY is a substring of the next value, INPROCESSRUNAWAYQUERY, so an EndsWith or
        /// Contains test for it also matches the in-process rule; only an exact comparison tells
        /// them apart.
        /// </summary>
        public const string RuleRunawayQueryTypeString = "RUNAWAYQUERY";
        /// <summary>
        /// Keeps the InProcess spelling of its class, OmegaSDKRuleInProcessRunawayQuery.
        /// </summary>
        public const string RuleInProcessRunawayQueryTypeString = "INPROCESSRUNAWAYQUERY";
        public const string RuleBlockedQueryTypeString = "BLOCKEDQUERY";
        public const string RuleSlowRunningTriggerTypeString = "SLOWRUNNINGTRIGGER";
        public const string RuleSlowRunningProcedureTypeString = "SLOWRUNNINGPROCEDURE";
        /// <summary>
        /// The longest type string here at 29 characters, which matters to any code that stores
        /// these keys in a fixed-width column.
        /// </summary>
        public const string RuleAverageFragmentationInPercentTypeString = "AVERAGEFRAGMENTATIONINPERCENT";
        public const string RuleOfflineDatabaseTypeString = "OFFLINEDATABASE";
        public const string RuleSecurityTypeString = "SECURITY";
        public const string RuleLongRunningOpenTransactionsTypeString = "LONGRUNNINGOPENTRANSACTIONS";

        //Rule Options
        public const string OPTION_CHECK_ALL_ROWS = "Check All Rows";
        /// <summary>
        /// Unlike the type strings, the option values are mixed-case English phrases with spaces,
        /// so an exact ordinal match needs the same capitals and spacing, not just the same words.
        /// </summary>
        public const string OPTION_NOT_BROKEN_IF_ANY_ROW_SATISFIES_THE_CONDITION = "Rule Is NOT Broken If ANY Row Satisfies The Condition";

        public const string OPTION_RULE_IS_BROKEN_IF_ANY_ROW_IS_RETURNED = "Rule Is Broken If Any Row Is Returned";
        /// <summary>
        /// Differs from the previous option only by the inserted NOT, so a case-insensitive or
        /// substring match on "Broken If Any Row Is Returned" hits both.
        /// </summary>
        public const string OPTION_RULE_IS_NOT_BROKEN_IF_ANY_ROW_IS_RETURNED = "Rule Is NOT Broken If Any Row Is Returned";

        public const string OPTION_RULE_IS_BROKEN_IF_RESULT_CHANGED = "Rule Is Broken If Query Results Are Changed";
        /// <summary>
        /// Likewise differs from the option above only by NOT; "Broken If Query Results Are
        /// Changed" is contained in both strings.
        /// </summary>
        public const string OPTION_RULE_IS_NOT_BROKEN_IF_RESULT_CHANGED = "Rule Is NOT Broken If Query Results Are Changed";
    }
}
