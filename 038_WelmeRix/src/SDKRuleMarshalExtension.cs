/*
 * Turns rule rows from the database into rule objects and finds rule rows by name. GetRuleByName
 * reads the row's discriminator with raw SQL, and DetermineRuleType maps it by reflection to a
 * table type. It then calls InternalGetRuleByNameAndType, made generic over that type, so the
 * query returns a typed row. TranslateDbObject branches on the row's runtime type. It copies the
 * shared base data with AssignOmegaRuleBaseData, then the type's own fields, copies child lists in
 * a fixed order, and sets the supported node types.
 */
using System;
using System.Linq;
using DrareVel;
using RalriTor;
using TellaVo;

// ReSharper disable once CheckNamespace
namespace WelmeRix
{
	public static class SDKRuleMarshalExtension
	{
		/// <summary>
		/// A null rule returns null, and a type that no branch handles throws "Not implemented".
		/// Each test uses "is", so a subclass also matches its parent's branch, and the first
		/// branch that matches wins.
		/// </summary>
		public static TellaVo.OmegaRuleBase TranslateDbObject(this RalriTor.OmegaSDKRuleTable rule)
		{
			if (rule == null)
				return null;

			if (rule is RalriTor.OmegaSDKRuleServiceTable)
			{
				var result = new TellaVo.OmegaBaselineRuleService();
				result.AssignOmegaRuleBaseData(rule);
				var ruledata = rule as RalriTor.OmegaSDKRuleServiceTable;
				result.stalled = ruledata.stalled;
				result.installed = ruledata.installed;
				result.not_installed = ruledata.not_installed;
				result.running = ruledata.running;
				result.stopped = ruledata.stopped;
				result.paused = ruledata.paused;
				result.start_pending = ruledata.start_pending;
				result.stop_pending = ruledata.stop_pending;
				result.continue_pending = ruledata.continue_pending;
				result.pause_pending = ruledata.pause_pending;
				result.method = ruledata.method;
				result.action = ruledata.action;
				result.fire_even_corrected = ruledata.fire_even_corrected;
				result.fire_individual = ruledata.fire_individual;
				result.fina = ruledata.fina;
				result.ignore_disabled = ruledata.ignore_disabled;

				// Child services are copied only when the row has a collection. Sorting by
				// display_name makes the output order independent of database order.
				if (ruledata.omegasdkruleoneservices != null)
				{
					result.omegaruleoneservices = new System.Collections.Generic.List<TellaVo.OmegaRuleOneService>();
					foreach (var onedata in ruledata.omegasdkruleoneservices.OrderBy(m => m.display_name).ToList())
					{
						result.omegaruleoneservices.Add(new TellaVo.OmegaRuleOneService
						{
							display_name = onedata.display_name,
							service_name = onedata.service_name,
							use_regexp = onedata.use_regexp,
							use_macro = onedata.use_macro,
						});
					}
				}

				// Service, perf and PS rules get the product name and support both "windows" and
				// "cluster node". The LDAP, DNS and Active Directory branches set no product and
				// list only "windows".
				result.product = Marshal.GetProductName();
				result.supported_node_types = new System.Collections.Generic.List<string>() { "windows", "cluster node" };

				return result;
			}

			if (rule is RalriTor.OmegaSDKRulePerfTable)
			{
				var result = new TellaVo.OmegaBaselineRulePerf();
				result.AssignOmegaRuleBaseData(rule);
				var ruledata = rule as RalriTor.OmegaSDKRulePerfTable;
				result.rule_option = ruledata.rule_option;
				result.method = ruledata.method;
				result.perf_object = ruledata.perf_object;
				result.perf_counter = ruledata.perf_counter;
				result.perf_instance_include = ruledata.perf_instance_include;
				result.perf_instance = ruledata.perf_instance;
				result.instance_use_regexp = ruledata.instance_use_regexp;
				result.algorithm = ruledata.algorithm;
				result.calculation = ruledata.calculation;
				result.delta_interval = ruledata.delta_interval;
				result.scale = ruledata.scale;
				result.compare = ruledata.compare;
				result.value_1 = ruledata.value_1;
				result.value_2 = ruledata.value_2;
				result.acceptable_operation = ruledata.acceptable_operation;
				result.approaching_limit = ruledata.approaching_limit;
				result.at_limit = ruledata.at_limit;
				result.exceed_limit = ruledata.exceed_limit;
				result.major_overload = ruledata.major_overload;
				result.continue_check = ruledata.continue_check;
				result.subrule_logic = ruledata.subrule_logic;
				result.fire_individual = ruledata.fire_individual;
				result.fina = ruledata.fina;
				result.match_instance = ruledata.match_instance;
				result.save_prd_only = ruledata.save_prd_only;
				result.volume_label_condition = ruledata.volume_label_condition;
				result.volume_label_value = ruledata.volume_label_value;
				result.volume_label_match_case = ruledata.volume_label_match_case;
				result.volume_label_match_whole_word = ruledata.volume_label_match_whole_word;

				if (ruledata.omegasdkruleonecounters != null)
				{
					result.omegaruleonecounters = new System.Collections.Generic.List<TellaVo.OmegaRuleOneCounter>();
					// Sub-counters are ordered by rank, so rows stored with ranks 3, 1, 2 come out
					// as 1, 2, 3; the rank value itself is not copied.
					foreach (var onedata in ruledata.omegasdkruleonecounters.OrderBy(m => m.rank).ToList())
					{
						result.omegaruleonecounters.Add(new TellaVo.OmegaRuleOneCounter
						{
							subrule_type = onedata.subrule_type,
							formula = onedata.formula,
							perf_object = onedata.perf_object,
							perf_counter = onedata.perf_counter,
							perf_instance_include = onedata.perf_instance_include,
							perf_instance = onedata.perf_instance,
							instance_use_regexp = onedata.instance_use_regexp,
							algorithm = onedata.algorithm,
							calculation = onedata.calculation,
							delta_interval = onedata.delta_interval,
							scale = onedata.scale,
							compare = onedata.compare,
							value_1 = onedata.value_1,
							value_2 = onedata.value_2,
							var_name = onedata.var_name,
						});
					}
				}

				result.product = Marshal.GetProductName();
				result.supported_node_types = new System.Collections.Generic.List<string>() { "windows", "cluster node" };

				return result;
			}

			if (rule is RalriTor.OmegaSDKRulePSTable)
			{
				var result = new TellaVo.OmegaBaselineRulePS();
				result.AssignOmegaRuleBaseData(rule);
				var ruledata = rule as RalriTor.OmegaSDKRulePSTable;
				result.timeout = ruledata.timeout;
				result.broken_if_timeout = ruledata.broken_if_timeout;
				result.script = ruledata.script;
				result.title = ruledata.title;
				result.hide_script = ruledata.hide_script;

				if (ruledata.omegasdkrulepsparams != null)
				{
					result.parameters = new System.Collections.Generic.List<TellaVo.OmegaRulePSParam>();
					// Script parameters are ordered by name; only name, value and type are carried
					// over.
					foreach (var paramdata in ruledata.omegasdkrulepsparams.OrderBy(m => m.name).ToList())
					{
						result.parameters.Add(new TellaVo.OmegaRulePSParam
						{
							name = paramdata.name,
							value = paramdata.value,
							type = paramdata.type
						});
					}
				}

				result.product = Marshal.GetProductName();
				result.supported_node_types = new System.Collections.Generic.List<string>() { "windows", "cluster node" };

				return result;
			}

			// This branch and the two below it are tested against types from the RenvaRix.Models
			// namespace, which DetermineRuleType also searches first.
			if (rule is RenvaRix.Models.OmegaSDKRuleLDAPQueryTable)
			{
				var result = new CyraLix.OmegaSDKRuleLDAPQuery();
				result.AssignOmegaRuleBaseData(rule);
				var ruledata = rule as RenvaRix.Models.OmegaSDKRuleLDAPQueryTable;
				result.container = ruledata.container;
				result.group_name = ruledata.group_name;
				result.include_nested = ruledata.include_nested;
				result.ignore_past = ruledata.ignore_past;
				result.past_unit = ruledata.past_unit;
				result.query_type = ruledata.query_type;
				result.param_value_1 = ruledata.param_value_1;
				result.param_value_2 = ruledata.param_value_2;
				result.compare = ruledata.compare;
				result.acceptable_operation = ruledata.acceptable_operation;
				result.approaching_limit = ruledata.approaching_limit;
				result.at_limit = ruledata.at_limit;
				result.exceed_limit = ruledata.exceed_limit;
				result.major_overload = ruledata.major_overload;
				result.ad_type = ruledata.ad_type;
				result.ad_path = ruledata.ad_path;
				result.append_to_ad_path = ruledata.append_to_ad_path;
				result.class_name_value = ruledata.class_name_value;
				result.custom_filter = ruledata.custom_filter;
				result.match_all_nodes = ruledata.match_all_nodes;
				result.attr_name_1 = ruledata.attr_name_1;
				result.compare_1 = ruledata.compare_1;
				result.attr_1_value = ruledata.attr_1_value;
				result.attr_1_match_case = ruledata.attr_1_match_case;
				result.attr_1_match_whole_word = ruledata.attr_1_match_whole_word;
				result.attr_1_value_1 = ruledata.attr_1_value_1;
				result.attr_1_value_2 = ruledata.attr_1_value_2;
				result.additional_logic = ruledata.additional_logic;
				result.attr_name_2 = ruledata.attr_name_2;
				result.compare_2 = ruledata.compare_2;
				result.attr_2_value = ruledata.attr_2_value;
				result.attr_2_match_case = ruledata.attr_2_match_case;
				result.attr_2_match_whole_word = ruledata.attr_2_match_whole_word;
				result.attr_2_value_1 = ruledata.attr_2_value_1;
				result.attr_2_value_2 = ruledata.attr_2_value_2;
				result.attr_mulval = ruledata.attr_mulval;
				result.save_prd_only = ruledata.save_prd_only;
				result.fina = ruledata.fina;

				result.supported_node_types = new System.Collections.Generic.List<string>() { "windows" };

				return result;
			}


			if (rule is RenvaRix.Models.OmegaSDKRuleDNSTable)
			{
				var result = new CyraLix.OmegaSDKRuleDNS();
				result.AssignOmegaRuleBaseData(rule);
				var ruledata = rule as RenvaRix.Models.OmegaSDKRuleDNSTable;
				result.object_name = ruledata.object_name;
				result.object_type = ruledata.object_type;
				result.test_response_time = ruledata.test_response_time;
				result.save_prd_only = ruledata.save_prd_only;
				result.acceptable_operation = ruledata.acceptable_operation;
				result.approaching_limit = ruledata.approaching_limit;
				result.at_limit = ruledata.at_limit;
				result.exceed_limit = ruledata.exceed_limit;
				result.major_overload = ruledata.major_overload;

				result.supported_node_types = new System.Collections.Generic.List<string>() { "windows" };

				return result;
			}


			if (rule is RenvaRix.Models.OmegaSDKRuleActiveDirectoryTable)
			{
				var result = new CyraLix.OmegaSDKRuleActiveDirectory();
				result.AssignOmegaRuleBaseData(rule);
				var ruledata = rule as RenvaRix.Models.OmegaSDKRuleActiveDirectoryTable;
				result.logon_user = ruledata.logon_user;
				// The stored password is not copied as is: it is passed through
				// Utilities.EncryptOrDecryptPassword together with logon_user and the flag false.
				result.password = Utilities.EncryptOrDecryptPassword(ruledata.logon_user, ruledata.password, false);
				result.test_response_time = ruledata.test_response_time;
				result.save_prd_only = ruledata.save_prd_only;
				result.acceptable_operation = ruledata.acceptable_operation;
				result.approaching_limit = ruledata.approaching_limit;
				result.at_limit = ruledata.at_limit;
				result.exceed_limit = ruledata.exceed_limit;
				result.major_overload = ruledata.major_overload;

				result.supported_node_types = new System.Collections.Generic.List<string>() { "windows" };

				return result;
			}


			// Reached for the base table type too, which DetermineRuleType returns when no
			// subclass matches the discriminator.
			throw new Exception("Not implemented");
		}

		
		/// <summary>
		/// Looks for a strict subclass of OmegaSDKRuleTable whose name equals the discriminator
		/// plus "table", ignoring case. For example, "OmegaSDKRuleDNS" becomes
		/// "OmegaSDKRuleDNStable", which matches OmegaSDKRuleDNSTable. The assembly holding
		/// RenvaRixContext is searched first, so a match there wins over one of the same name
		/// elsewhere.
		/// </summary>
		static Type DetermineRuleType(string discriminator)
		{
			var result = typeof(RenvaRix.RenvaRixContext).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList()
				.Where(m => String.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
			if (result != null)
			{
				return result;
			}

			// If nothing matched, the assembly that defines OmegaSDKRuleTable is searched next.
			result = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList()
				.Where(m => String.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
			if (result != null)
			{
				return result;
			}

			// When neither search matches, the base type is returned, so the typed query still
			// finds the row but TranslateDbObject then throws.
			return typeof(OmegaSDKRuleTable);
		}
		/// <summary>
		/// This method is only reached through reflection from GetRuleByName, which finds it by
		/// this exact name as a static non-public method. Renaming it or making it public makes
		/// GetMethod return null. It returns the first row of type T with the name, or null.
		/// </summary>
		static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>(RenvaRix.RenvaRixContext context, string name) where T : OmegaSDKRuleTable
		{
			return context.omegasdkrules.OfType<T>().Where(m => m.name == name).FirstOrDefault();
		}

		/// <summary>
		/// Returns null when no row in the table has this name; otherwise it returns the row loaded
		/// as its concrete table type.
		/// </summary>
		public static OmegaSDKRuleTable GetRuleByName(this RenvaRix.RenvaRixContext context, string name)
		{
			// Only the table name is formatted into the SQL text; the rule name goes in as the @p0
			// parameter.
			var sql = string.Format("select [DISCRIMINATOR] from {0} where NAME = @p0", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE");
			// If several rows share the name, only the first discriminator returned is used.
			var dicriminator = context.Database.SqlQuery<string>(sql, name).FirstOrDefault();
			if (dicriminator == null)
				return null;
			var type = DetermineRuleType(dicriminator);
			// Invoke returns object, and the "as" cast keeps null from the typed query as null.
			return typeof(SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).MakeGenericMethod(new Type[] { type }).Invoke(null, new object[] { context, name }) as OmegaSDKRuleTable;
		}
	}
}
