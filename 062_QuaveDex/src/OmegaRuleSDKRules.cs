/*
 * Declares the data classes for the SDK rule kinds that OmegaRuleConvert tags and serializes. Each
 * class derives from OmegaRuleBase and only adds settable properties, with no behaviour of its
 * own. The DataContract and DataMember attributes choose which properties a data-contract
 * serializer reads and writes, and Json.NET honours them too; Serializable marks the types for the
 * runtime's field-based serializers. Property names become the JSON keys that Wrap writes and the
 * readers match, so renaming a property stops stored JSON from filling it.
 */
using System;

namespace QuaveDex
{
		#region Rules

	/// <summary>
	/// The converter reads only this class's CheckOption: Wrap sets bUseTaskState when it equals
	/// "Rule Is Broken If Query Results Are Changed", ignoring case. Nullable ints stay null when
	/// their key is missing or null in the JSON, while plain bools fall back to false.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract]
	public class OmegaSDKRuleSQLQuery : TellaVo.OmegaRuleBase 
	{
		/// <summary>
		/// Every property here carries DataMember; one added without it would be left out of the
		/// JSON that Wrap produces and so lost across a Wrap and Unwrap round trip.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string StatementToExecute { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> SQLTimeout { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLDatabaseName { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string SQLServerInstanceName { get; set; }

		/// <summary>
		/// Free text compared against a fixed phrase in Wrap; any other value, null included,
		/// leaves bUseTaskState false.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string CheckOption { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> ComparisonColumn { get; set; }

		[System.Runtime.Serialization.DataMember]
		public Nullable<int> ExecuteOption { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> PerfColumn { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string RuleCondition { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenAnyErrorOccured { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool IncludeCompleteQueryResult { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool SaveFirstRow { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ShowQueryInResult { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ShowResultInTabularFormat { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string Object { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string Counter { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string Instance { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSpecificInstances { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool AttachCSV { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string AttachFileName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> AttachLimitMB { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool IgnoreNewRow { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool IgnoreRemovedRow { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool IgnoreChangedRow { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool IgnoreEmptyResult { get; set; }
	}

	/// <summary>
	/// Smallest of these rule classes: instance name, timeout and the instance exclusion flag on
	/// top of the base.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract]
	public class OmegaSDKRuleSQLLogon : TellaVo.OmegaRuleBase 
	{
		[System.Runtime.Serialization.DataMember]
		public string SQLServerInstanceName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> SQLTimeout { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSpecificInstances { get; set; }
	}

	/// <summary>
	/// Most options here are Nullable&lt;bool&gt; or Nullable&lt;int&gt;, so a rule read from JSON
	/// that lacks a key keeps null rather than false or 0, and code reading them must handle null.
	/// The two BreakRule flags and ExcludeSpecificInstances are plain bools and default to false.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract]
	public class OmegaSDKRuleSQLJob : TellaVo.OmegaRuleBase 
	{
		[System.Runtime.Serialization.DataMember]
		public string SQLJobName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> CheckFailedJobs { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLServerInstanceName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> SQLTimeout { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> CheckCancelledJobs { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> CheckUnknownJobs { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> CheckSucceededJobs { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> CheckProgressingJobs { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> IgnoreJobLastRunTime { get; set; }
		/// <summary>
		/// These LastRunTimeType values are stored as bare ints; nothing in this class limits their
		/// range.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> LastRunTimeType { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> LastRunTimeTypeValue { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> LastRunTimeTypeUnit { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> CheckJobIsRunning { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> JobRunningHours { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> JobRunningMinutes { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> SaveSLA { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<bool> ExcludeDisabledJobs { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenAnyErrorOccured { get; set; }
		/// <summary>
		/// The property name is the JSON key, so renaming it leaves stored rules without a value
		/// for it.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> RuleBrakingCondition { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSpecificInstances { get; set; }
	}
	
	/// <summary>
	/// low, medium and critical are three nullable int levels; nothing here checks their order, so
	/// values such as 10, 5 and 20 are stored exactly as given.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract]
	public class OmegaSDKRuleConcurrentUser : TellaVo.OmegaRuleBase 
	{
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> low { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> medium { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> critical { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenAnyErrorOccured { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> SQLTimeout { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLDatabaseName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLServerInstanceName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> DatabaseOption { get; set; }
		/// <summary>
		/// CheckIndividualDBSpace is a different key from CheckIndividualDB in the lock rule, so
		/// JSON written for one class does not fill this flag in the other.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public bool CheckIndividualDBSpace { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSumOfDB { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool SaveIndividualPerfData { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool SavePredictorOnly { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSpecificInstances { get; set; }
	}
	
	/// <summary>
	/// Shares most properties with the concurrent-user rule but is a separate class with its own
	/// SQLLOCK tag, so Wrap and the readers never mix the two.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract]
	public class OmegaSDKRuleSQLLock : TellaVo.OmegaRuleBase 
	{
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> low { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> medium { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> critical { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenAnyErrorOccured { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> SQLTimeout { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLDatabaseName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLServerInstanceName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> DatabaseOption { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool CheckIndividualDB { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSumOfDB { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool SaveIndividualPerfData { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool SavePredictorOnly { get; set; }
		/// <summary>
		/// Its JSON key is ExclsiveLocks as written; a key with different letters leaves this flag
		/// false.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public bool ExclsiveLocks { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSpecificInstances { get; set; }
	}

	/// <summary>
	/// Holds connection and scope settings only; it has no threshold properties.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract]
	public class OmegaSDKRuleSQLDeadlock : TellaVo.OmegaRuleBase 
	{
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenAnyErrorOccured { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> SQLTimeout { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLDatabaseName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLServerInstanceName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> DatabaseOption { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSpecificInstances { get; set; }
	}
	
	/// <summary>
	/// BackupDays, BackupHours and BackupMinutes are separate nullable parts, each null when
	/// absent; nothing here combines or bounds them, so 0 days and 30 hours is stored as is.
	/// </summary>
	[Serializable()]
	[System.Runtime.Serialization.DataContract]
	public class OmegaSDKRuleDatabaseBackup : TellaVo.OmegaRuleBase 
	{
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool BreakRuleWhenAnyErrorOccured { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> SQLTimeout { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLDatabaseName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public string SQLServerInstanceName { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> BackupDays { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> BackupHours { get; set; }
		[System.Runtime.Serialization.DataMember]
		public Nullable<int> BackupMinutes { get; set; }
		/// <summary>
		/// ExcludeSpecifiedDb and ExcludeSpecificInstances are distinct keys, and each defaults to
		/// false when missing.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSpecifiedDb { get; set; }
		[System.Runtime.Serialization.DataMember]
		public bool ExcludeSpecificInstances { get; set; }
	}
	
	#endregion

}
