/*
 * Converts monitoring rule objects to and from a marshal object that carries a type tag plus the
 * rule's JSON. Wrap picks the tag from the rule's exact runtime type, copies name and description,
 * flags task-state use for some PS and SQL query rules, and serializes the whole rule with
 * Json.NET. Unwrap and Convertwrap go the other way: they match the tag without regard to case,
 * deserialize the JSON into the matching concrete class, and throw on an unknown tag. The three
 * tag lists must stay in step, because a tag written by Wrap but missing from a reader cannot be
 * read back through that reader.
 */
using System;

using Newtonsoft.Json;

namespace QuaveDex
{
	/// <summary>
	/// Holds no state; each method works only on its arguments and the Json.NET calls it makes.
	/// </summary>
	public static class OmegaRuleConvert
	{
		/// <summary>
		/// Builds the marshal form of a rule. Example: an OmegaSDKRuleSQLQuery whose CheckOption is
		/// "rule is broken if query results are changed", in any letter case, comes out with
		/// ruleType SQLQUERY, bUseTaskState true and json holding its serialized properties. A null
		/// rule throws on the first property read.
		/// </summary>
		public static TellaVo.OmegaRuleMarshal Wrap(TellaVo.OmegaRuleBase rule)
		{
			// Connvert the rule into a marshallable object
			TellaVo.OmegaRuleMarshal ruleMarshal = new TellaVo.OmegaRuleMarshal();

			// Name and description are copied onto the marshal itself so a caller can read them
			// without parsing json.
			ruleMarshal.name = rule.name;
			ruleMarshal.description = rule.description;

			// Every wrapped rule gets this same fixed prefix, whatever its type.
			ruleMarshal.assemblyPrefix = "PelvatraOmegaforSQLServer";
			// Starts false; only the PS and SQLQUERY branches below can set it to true.
			ruleMarshal.bUseTaskState = false;

			// Types are compared for exact equality, so a subclass of any listed rule class
			// matches no branch and ends in the exception below, even though it is an
			// OmegaRuleBase.
			Type ruleType = rule.GetType();
			// The first matching branch sets ruleType; each tag string here must match the one
			// tested in Unwrap and Convertwrap, or the wrapped rule cannot be read back there.
			if (ruleType == typeof(TellaVo.OmegaBaselineRuleService)) { ruleMarshal.ruleType = "SERVICE"; }
			else if (ruleType == typeof(TellaVo.OmegaBaselineRulePerf)) { ruleMarshal.ruleType = "PERFORMANCE"; }
			else if (ruleType == typeof(TellaVo.OmegaBaselineRulePS)) 
			{ 
				ruleMarshal.ruleType = "PS";
				// The as cast cannot give null here, because the exact type was checked just
				// above.
				TellaVo.OmegaBaselineRulePS tPS = rule as TellaVo.OmegaBaselineRulePS;
				// IndexOf here is case-sensitive, so a script that mentions settaskstate in lower
				// case does not set the flag. With a null script both ?. calls give a null int?,
				// the >= comparisons are false and the flag stays false. Example: a script
				// containing DiscoverSFTPChanges gives an index of 0 or more and sets the flag.
				if (tPS.script?.IndexOf("SetTaskState") >= 0 || tPS.script?.IndexOf("DiscoverSFTPChanges") >= 0) { ruleMarshal.bUseTaskState = true; }
			}
			else if (ruleType == typeof(OmegaSDKRuleSQLQuery))
			{
				ruleMarshal.ruleType = "SQLQUERY";
				// The comparison ignores case. A null CheckOption sorts before any string, so
				// Compare is nonzero and the flag stays false; any other CheckOption text also
				// leaves it false.
				if ((rule as OmegaSDKRuleSQLQuery) != null && String.Compare((rule as OmegaSDKRuleSQLQuery).CheckOption, "Rule Is Broken If Query Results Are Changed", true) == 0)
				{
					ruleMarshal.bUseTaskState = true;
				}
			}
			else if (ruleType == typeof(OmegaSDKRuleSQLLogon)) { ruleMarshal.ruleType = "SQLLOGON"; }
			else if (ruleType == typeof(OmegaSDKRuleSQLJob)) { ruleMarshal.ruleType = "SQLJOB"; }
			else if (ruleType == typeof(OmegaSDKRuleConcurrentUser)) { ruleMarshal.ruleType = "CONCURRENTUSER"; }
			else if (ruleType == typeof(OmegaSDKRuleSQLLock)) { ruleMarshal.ruleType = "SQLLOCK"; }
			else if (ruleType == typeof(OmegaSDKRuleSQLDeadlock)) { ruleMarshal.ruleType = "SQLDEADLOCK"; }
			else if (ruleType == typeof(OmegaSDKRuleDatabaseBackup)) { ruleMarshal.ruleType = "DATABASEBACKUP"; }
			else if (ruleType == typeof(OmegaSDKRuleDatabaseIntegrityCheck)) { ruleMarshal.ruleType = "DATABASEINTEGRITYCHECK"; }
			else if (ruleType == typeof(OmegaSDKRuleSQLProcessorUsage)) { ruleMarshal.ruleType = "SQLPROCESSORUSAGE"; }
			else if (ruleType == typeof(OmegaSDKRuleSQLIOUsage)) { ruleMarshal.ruleType = "SQLIOUSAGE"; }
			else if (ruleType == typeof(OmegaSDKRuleDatabaseSize)) { ruleMarshal.ruleType = "DATABASESIZE"; }
			else if (ruleType == typeof(OmegaSDKRuleTransactionLogSize)) { ruleMarshal.ruleType = "TRANSACTIONLOGSIZE"; }
			else if (ruleType == typeof(OmegaSDKRuleQueryBlockedProcess)) { ruleMarshal.ruleType = "QUERYBLOCKEDPROCESS"; }
			else if (ruleType == typeof(OmegaSDKRuleQueryRunawayProcess)) { ruleMarshal.ruleType = "QUERYRUNAWAYPROCESS"; }
			else if (ruleType == typeof(OmegaSDKRuleRunawayQuery)) { ruleMarshal.ruleType = "RUNAWAYQUERY"; }
			else if (ruleType == typeof(OmegaSDKRuleInProcessRunawayQuery)) { ruleMarshal.ruleType = "INPROCESSRUNAWAYQUERY"; }
			else if (ruleType == typeof(OmegaSDKRuleBlockedQuery)) { ruleMarshal.ruleType = "BLOCKEDQUERY"; }
			else if (ruleType == typeof(OmegaSDKRuleSlowRunningTrigger)) { ruleMarshal.ruleType = "SLOWRUNNINGTRIGGER"; }
			else if (ruleType == typeof(OmegaSDKRuleSlowRunningProcedure)) { ruleMarshal.ruleType = "SLOWRUNNINGPROCEDURE"; }
			else if (ruleType == typeof(OmegaSDKRuleAverageFragmentationInPercent)) { ruleMarshal.ruleType = "AVERAGEFRAGMENTATIONINPERCENT"; }
			else if (ruleType == typeof(OmegaSDKRuleOfflineDatabase)) { ruleMarshal.ruleType = "OFFLINEDATABASE"; }
			else if (ruleType == typeof(OmegaSDKRuleSecurity)) { ruleMarshal.ruleType = "SECURITY"; }
			else if (ruleType == typeof(OmegaSDKRuleLongRunningOpenTransactions)) { ruleMarshal.ruleType = "LONGRUNNINGOPENTRANSACTIONS"; }
			else
			{
				// Reached for any type not listed above, subclasses included; nothing has been
				// serialized yet, and the partly filled marshal is dropped.
				throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
			}

			// With Auto, Json.NET writes a $type name only where a value's runtime type differs
			// from its declared type, so nested members of a derived type keep their concrete type
			// name in json.
			JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
			// The concrete rule object is serialized, so json holds the subclass's properties; for
			// classes marked DataContract, Json.NET keeps only the members marked DataMember.
			ruleMarshal.json = JsonConvert.SerializeObject(rule, settings);
				return ruleMarshal;
		}

		/// <summary>
		/// Reverses Wrap by reading only ruleType and json; the other marshal fields are not
		/// consulted. A null marshal throws when ruleType is read.
		/// </summary>
		public static TellaVo.OmegaRuleBase Unwrap(TellaVo.OmegaRuleMarshal rule)
		{
			// None makes Json.NET ignore any type names while reading, so the target class comes
			// only from ruleType, never from a $type entry inside json.
			JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };

			// Each branch compares without regard to case, so "sqlquery" and "SQLQUERY" select the
			// same class. A null ruleType matches no branch and ends in the exception, with
			// nothing after "Unknown type: " in its message.
			if (String.Compare(rule.ruleType, "SERVICE", true) == 0) { return JsonConvert.DeserializeObject<TellaVo.OmegaBaselineRuleService>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "PERFORMANCE", true) == 0) { return JsonConvert.DeserializeObject<TellaVo.OmegaBaselineRulePerf>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "PS", true) == 0) { return JsonConvert.DeserializeObject<TellaVo.OmegaBaselineRulePS>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SQLQUERY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLQuery>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SQLLOGON", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLLogon>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SQLJOB", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLJob>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "CONCURRENTUSER", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleConcurrentUser>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SQLLOCK", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLLock>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SQLDEADLOCK", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLDeadlock>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "DATABASEBACKUP", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleDatabaseBackup>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "DATABASEINTEGRITYCHECK", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleDatabaseIntegrityCheck>(rule.json, settings); }

			else if (String.Compare(rule.ruleType, "SQLPROCESSORUSAGE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLProcessorUsage>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SQLIOUSAGE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLIOUsage>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "DATABASESIZE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleDatabaseSize>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "TRANSACTIONLOGSIZE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleTransactionLogSize>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "QUERYBLOCKEDPROCESS", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleQueryBlockedProcess>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "QUERYRUNAWAYPROCESS", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleQueryRunawayProcess>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "RUNAWAYQUERY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleRunawayQuery>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "INPROCESSRUNAWAYQUERY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleInProcessRunawayQuery>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "BLOCKEDQUERY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleBlockedQuery>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SLOWRUNNINGTRIGGER", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSlowRunningTrigger>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SLOWRUNNINGPROCEDURE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSlowRunningProcedure>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "AVERAGEFRAGMENTATIONINPERCENT", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleAverageFragmentationInPercent>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "OFFLINEDATABASE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleOfflineDatabase>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "SECURITY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSecurity>(rule.json, settings); }
			else if (String.Compare(rule.ruleType, "LONGRUNNINGOPENTRANSACTIONS", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleLongRunningOpenTransactions>(rule.json, settings); }

			else { throw new System.Exception(String.Format("Unknown type: {0}", rule.ruleType)); }
		}

		/// <summary>
		/// Same tag-to-class mapping as Unwrap, but takes the tag and the JSON as separate strings
		/// and calls DeserializeObject without a settings object, so Json.NET's default settings
		/// apply. Example: type "ps" with a rule's JSON returns an OmegaBaselineRulePS, while type
		/// "XYZ" throws "Unknown type: XYZ".
		/// </summary>
		public static TellaVo.OmegaRuleBase Convertwrap(string type, string json)
		{
			// A tag added to Wrap must be added here as well, or rules wrapped under it cannot be
			// read through this path.
			if (String.Compare(type, "SERVICE", true) == 0) { return JsonConvert.DeserializeObject<TellaVo.OmegaBaselineRuleService>(json); }
			else if (String.Compare(type, "PERFORMANCE", true) == 0) { return JsonConvert.DeserializeObject<TellaVo.OmegaBaselineRulePerf>(json); }
			else if (String.Compare(type, "PS", true) == 0) { return JsonConvert.DeserializeObject<TellaVo.OmegaBaselineRulePS>(json); }
			else if (String.Compare(type, "SQLQUERY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLQuery>(json); }
			else if (String.Compare(type, "SQLLOGON", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLLogon>(json); }
			else if (String.Compare(type, "SQLJOB", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLJob>(json); }
			else if (String.Compare(type, "CONCURRENTUSER", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleConcurrentUser>(json); }
			else if (String.Compare(type, "SQLLOCK", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLLock>(json); }
			else if (String.Compare(type, "SQLDEADLOCK", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLDeadlock>(json); }
			else if (String.Compare(type, "DATABASEBACKUP", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleDatabaseBackup>(json); }
			else if (String.Compare(type, "DATABASEINTEGRITYCHECK", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleDatabaseIntegrityCheck>(json); }

			else if (String.Compare(type, "SQLPROCESSORUSAGE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLProcessorUsage>(json); }
			else if (String.Compare(type, "SQLIOUSAGE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSQLIOUsage>(json); }
			else if (String.Compare(type, "DATABASESIZE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleDatabaseSize>(json); }
			else if (String.Compare(type, "TRANSACTIONLOGSIZE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleTransactionLogSize>(json); }
			else if (String.Compare(type, "QUERYBLOCKEDPROCESS", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleQueryBlockedProcess>(json); }
			else if (String.Compare(type, "QUERYRUNAWAYPROCESS", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleQueryRunawayProcess>(json); }
			else if (String.Compare(type, "RUNAWAYQUERY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleRunawayQuery>(json); }
			else if (String.Compare(type, "INPROCESSRUNAWAYQUERY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleInProcessRunawayQuery>(json); }
			else if (String.Compare(type, "BLOCKEDQUERY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleBlockedQuery>(json); }
			else if (String.Compare(type, "SLOWRUNNINGTRIGGER", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSlowRunningTrigger>(json); }
			else if (String.Compare(type, "SLOWRUNNINGPROCEDURE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSlowRunningProcedure>(json); }
			else if (String.Compare(type, "AVERAGEFRAGMENTATIONINPERCENT", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleAverageFragmentationInPercent>(json); }
			else if (String.Compare(type, "OFFLINEDATABASE", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleOfflineDatabase>(json); }
			else if (String.Compare(type, "SECURITY", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleSecurity>(json); }
			else if (String.Compare(type, "LONGRUNNINGOPENTRANSACTIONS", true) == 0) { return JsonConvert.DeserializeObject<OmegaSDKRuleLongRunningOpenTransactions>(json); }

			else { throw new System.Exception(String.Format("Unknown type: {0}", type)); }
		}
	}
}
