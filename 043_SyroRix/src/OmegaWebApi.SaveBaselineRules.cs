/*
 * Saves four kinds of baseline rule (service, perf, PS and mail-flow test) by updating the stored
 * record with the same name or inserting a new one. Each method opens its own database context for
 * GetDbAuditUser(auditUser) and looks the name up. It rejects a duplicate when insert is true, and
 * it rejects a stored record of another rule kind in every case. Updates pass a delegate to
 * context.Update, which applies it to the record matched by name. Inserts build the table object
 * and pass it to context.Add. A result of zero or less from either call becomes a MyUserException;
 * on success the rule's uuid is returned.
 */
#region using

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

using DrareVel;
using BrireVia;

using RalriTor;

using TellaVo;

using CyriVio;

using RenvaVelMarshal;

using SolteRen;

using WeltaRo;
using WeltaRo.Models;

using Newtonsoft.Json;

#endregion

namespace SyroRix {
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface {
	  #region Save

	  /// <summary>
	  /// Returns the uuid of the stored record. The insert flag only guards against duplicates:
	  /// with insert false and no record under the name, the method still takes the insert branch,
	  /// so the call acts as an upsert keyed by rule.name.
	  /// </summary>
	  Guid SaveServiceRule(OmegaBaselineRuleService rule, bool insert, OmegaDbAuditUser auditUser) {
		using (var context = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
		    OmegaSDKRuleTable existRc;
		    try {
			// The lookup is typed as the base table, so a hit may belong to any rule kind. The
			// bare catch rethrows without change, so lookup failures reach the caller as they are.
			existRc = context.GetRuleByName(rule.name);
		    }
		    catch {
			throw;
		    }

		    // Example: with insert true and a stored rule named 'X', saving 'X' throws with the
		    // name in the message. With insert false, the same call goes on to update 'X'.
		    if (insert && existRc != null) {
			throw new MyUserException("Duplicated rule name '{0}'", rule.name);
		    }

		    if (existRc != null) {
			// A name held by a rule of another kind is refused rather than converted, since the
			// update delegate only sets OmegaSDKRuleServiceTable fields.
			if (!(existRc is OmegaSDKRuleServiceTable)) {
			    throw new MyUserException("Rule type does not match existing record");
			}

			// The delegate runs against the record selected by the same name used for the lookup.
			// A returned count of zero or less is treated as failure, so no uuid is returned in
			// that case.
			if (context.Update<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>(
			    delegate(WeltaRoContext ctx, OmegaSDKRuleServiceTable rc) {
				// Base fields are assigned first, so the service-specific assignments below take
				// precedence wherever the two overlap.
				rc.AssignOmegaRuleBaseTable(rule);

				rc.stalled = rule.stalled;
				rc.installed = rule.installed;
				rc.not_installed = rule.not_installed;
				rc.running = rule.running;
				rc.stopped = rule.stopped;
				rc.paused = rule.paused;
				rc.start_pending = rule.start_pending;
				rc.stop_pending = rule.stop_pending;
				rc.continue_pending = rule.continue_pending;
				rc.pause_pending = rule.pause_pending;
				rc.method = rule.method;
				rc.action = rule.action;
				rc.fire_even_corrected = rule.fire_even_corrected;
				rc.fire_individual = rule.fire_individual;
				rc.fina = rule.fina;
				rc.ignore_disabled = rule.ignore_disabled;

				// A null incoming list sets the navigation to null and ends the delegate here,
				// before the deletion loop below is reached.
				if (rule.omegaruleoneservices == null) {
				    rc.omegasdkruleoneservices = null;
				    return;
				}

				if (rc.omegasdkruleoneservices != null) {
				    // Existing child rows are removed and rebuilt from the input rather than
				    // matched one by one. The loop runs over a copy because marking entities
				    // Deleted can change the navigation collection while it is being enumerated.
				    foreach (OmegaSDKRuleOneServiceTable entity in rc.omegasdkruleoneservices.ToList()) {
					context.Entry(entity).State = System.Data.Entity.EntityState.Deleted;
				    }
				}

				// A fresh list replaces the old one so that only the incoming entries are
				// attached; an empty incoming list leaves an empty collection, not null.
				rc.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();

				foreach (var ruleOneService in rule.omegaruleoneservices) {
				    OmegaSDKRuleOneServiceTable rs = new OmegaSDKRuleOneServiceTable();
				    rs.display_name = ruleOneService.display_name;
				    rs.service_name = ruleOneService.service_name;
				    rs.use_regexp = ruleOneService.use_regexp;
				    rs.use_macro = ruleOneService.use_macro;
				    rc.omegasdkruleoneservices.Add(rs);
				}
			    }, m => m.name == rule.name, GetDbAuditUser(auditUser), followData: false) <= 0) {
			    throw new MyUserException("Failed to update rule definition");
			}
			// The uuid comes from the record found before the update, which the delegate does not
			// assign.
			return existRc.uuid;
		    }
		    else {
			OmegaSDKRuleServiceTable rc = new OmegaSDKRuleServiceTable {
			    name = rule.name,
			    stalled = rule.stalled,
			    installed = rule.installed,
			    not_installed = rule.not_installed,
			    running = rule.running,
			    stopped = rule.stopped,
			    paused = rule.paused,
			    start_pending = rule.start_pending,
			    stop_pending = rule.stop_pending,
			    continue_pending = rule.continue_pending,
			    pause_pending = rule.pause_pending,
			    method = rule.method,
			    action = rule.action,
			    fire_even_corrected = rule.fire_even_corrected,
			    fire_individual = rule.fire_individual,
			    fina = rule.fina,
			    ignore_disabled = rule.ignore_disabled
			};
			// Runs after the object initializer, so for any field that both set, the base
			// assignment wins.
			SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(rc, rule);

			// Null is stored as null and an empty list as an empty collection, the same mapping
			// the update delegate uses.
			if (rule.omegaruleoneservices == null) {
			    rc.omegasdkruleoneservices = null;
			}
			else {
			    rc.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
			    foreach (var ruleOneService in rule.omegaruleoneservices) {
				OmegaSDKRuleOneServiceTable rs = new OmegaSDKRuleOneServiceTable();
				rs.display_name = ruleOneService.display_name;
				rs.service_name = ruleOneService.service_name;
				rs.use_regexp = ruleOneService.use_regexp;
				rs.use_macro = ruleOneService.use_macro;
				rc.omegasdkruleoneservices.Add(rs);
			    }
			}

			// Any count of zero or less from Add is reported as a failed insert; on success
			// rc.uuid is read back from the added object.
			if (context.Add(rc, GetDbAuditUser(auditUser)) <= 0) {
			    throw new MyUserException("Failed to insert new rule definition");
			}
			return rc.uuid;
		    }
		}
	  } // SaveServiceRule

	  /// <summary>
	  /// Uses the same name-keyed insert-or-update flow as SaveServiceRule, for perf rules whose
	  /// counter subrules are stored as ranked child rows.
	  /// </summary>
	  Guid SavePerfRule(OmegaBaselineRulePerf rule, bool insert, OmegaDbAuditUser auditUser) {
		using (var context = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
		    OmegaSDKRuleTable existRc;
		    try {
			existRc = context.GetRuleByName(rule.name);
		    }
		    catch {
			throw;
		    }
		    if (insert && existRc != null) {
			throw new MyUserException("Duplicated rule name '{0}'", rule.name);
		    }

		    if (existRc != null) {
			if (!(existRc is OmegaSDKRulePerfTable)) {
			    throw new MyUserException("Rule type does not match existing record");
			}

			if (context.Update<OmegaSDKRulePerfTable, OmegaSDKRuleTable>(
			    delegate(WeltaRoContext ctx, OmegaSDKRulePerfTable rc) {
				rc.AssignOmegaRuleBaseTable(rule);

				rc.rule_option = rule.rule_option;
				rc.method = rule.method;
				rc.perf_object = rule.perf_object;
				rc.perf_counter = rule.perf_counter;
				rc.perf_instance_include = rule.perf_instance_include;
				rc.perf_instance = rule.perf_instance;
				rc.instance_use_regexp = rule.instance_use_regexp;
				rc.algorithm = rule.algorithm;
				rc.calculation = rule.calculation;
				rc.delta_interval = rule.delta_interval;
				rc.scale = rule.scale;
				// A null compare on the incoming rule is stored as 0; the subrule compare below is
				// copied without this default.
				rc.compare = rule.compare ?? 0;
				rc.value_1 = rule.value_1;
				rc.value_2 = rule.value_2;
				rc.acceptable_operation = rule.acceptable_operation;
				rc.approaching_limit = rule.approaching_limit;
				rc.at_limit = rule.at_limit;
				rc.exceed_limit = rule.exceed_limit;
				rc.major_overload = rule.major_overload;
				rc.continue_check = rule.continue_check;
				rc.subrule_logic = rule.subrule_logic;
				rc.fire_individual = rule.fire_individual;
				rc.fina = rule.fina;
				rc.match_instance = rule.match_instance;
				rc.save_prd_only = rule.save_prd_only;
				rc.volume_label_condition = rule.volume_label_condition;
				rc.volume_label_value = rule.volume_label_value;
				rc.volume_label_match_case = rule.volume_label_match_case;
				rc.volume_label_match_whole_word = rule.volume_label_match_whole_word;

				// As in the service rule, a null counter list nulls the navigation and returns
				// before the stored children are marked Deleted.
				if (rule.omegaruleonecounters == null) {
				    rc.omegasdkruleonecounters = null;
				    return;
				}

				if (rc.omegasdkruleonecounters != null) {
				    foreach (OmegaSDKRuleOneCounterTable entity in rc.omegasdkruleonecounters.ToList()) {
					context.Entry(entity).State = System.Data.Entity.EntityState.Deleted;
				    }
				}

				rc.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();

				// rank is pre-incremented, so subrules are numbered from 1 in input order. For
				// example, three counters get ranks 1, 2 and 3, and every save renumbers them from
				// scratch.
				int rank = 0;
				foreach (var ruleOneCounter in rule.omegaruleonecounters) {
				    OmegaSDKRuleOneCounterTable rs = new OmegaSDKRuleOneCounterTable() {
					rank = ++rank,
					subrule_type = ruleOneCounter.subrule_type,
					formula = ruleOneCounter.formula,
					perf_object = ruleOneCounter.perf_object,
					perf_counter = ruleOneCounter.perf_counter,
					perf_instance_include = ruleOneCounter.perf_instance_include,
					perf_instance = ruleOneCounter.perf_instance,
					instance_use_regexp = ruleOneCounter.instance_use_regexp,
					algorithm = ruleOneCounter.algorithm,
					calculation = ruleOneCounter.calculation,
					delta_interval = ruleOneCounter.delta_interval,
					scale = ruleOneCounter.scale,
					compare = ruleOneCounter.compare,
					value_1 = ruleOneCounter.value_1,
					value_2 = ruleOneCounter.value_2,
					var_name = ruleOneCounter.var_name
				    };
				    rc.omegasdkruleonecounters.Add(rs);
				}

			    }, m => m.name == rule.name, GetDbAuditUser(auditUser), followData: false) <= 0) {
			    throw new MyUserException("Failed to update rule definition");
			}

			return existRc.uuid;
		    }
		    else {
			OmegaSDKRulePerfTable rc = new OmegaSDKRulePerfTable {
			    name = rule.name,
			    rule_option = rule.rule_option,
			    method = rule.method,
			    perf_object = rule.perf_object,
			    perf_counter = rule.perf_counter,
			    perf_instance_include = rule.perf_instance_include,
			    perf_instance = rule.perf_instance,
			    instance_use_regexp = rule.instance_use_regexp,
			    algorithm = rule.algorithm,
			    calculation = rule.calculation,
			    delta_interval = rule.delta_interval,
			    scale = rule.scale,
			    compare = rule.compare ?? 0,
			    value_1 = rule.value_1,
			    value_2 = rule.value_2,
			    acceptable_operation = rule.acceptable_operation,
			    approaching_limit = rule.approaching_limit,
			    at_limit = rule.at_limit,
			    exceed_limit = rule.exceed_limit,
			    major_overload = rule.major_overload,
			    continue_check = rule.continue_check,
			    subrule_logic = rule.subrule_logic,
			    fire_individual = rule.fire_individual,
			    fina = rule.fina,
			    match_instance = rule.match_instance,
			    save_prd_only = rule.save_prd_only,
			    volume_label_condition = rule.volume_label_condition,
			    volume_label_value = rule.volume_label_value,
			    volume_label_match_case = rule.volume_label_match_case,
			    volume_label_match_whole_word = rule.volume_label_match_whole_word,
			};
			SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(rc, rule);

			if (rule.omegaruleonecounters == null) {
			    rc.omegasdkruleonecounters = null;
			}
			else {
			    rc.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();
			    // Uses the same 1-based numbering as the update path, so inserted and updated
			    // rules rank their counters the same way.
			    int rank = 0;
			    foreach (var ruleOneCounter in rule.omegaruleonecounters) {
				OmegaSDKRuleOneCounterTable rs = new OmegaSDKRuleOneCounterTable() {
				    rank = ++rank,
				    subrule_type = ruleOneCounter.subrule_type,
				    formula = ruleOneCounter.formula,
				    perf_object = ruleOneCounter.perf_object,
				    perf_counter = ruleOneCounter.perf_counter,
				    perf_instance_include = ruleOneCounter.perf_instance_include,
				    perf_instance = ruleOneCounter.perf_instance,
				    instance_use_regexp = ruleOneCounter.instance_use_regexp,
				    algorithm = ruleOneCounter.algorithm,
				    calculation = ruleOneCounter.calculation,
				    delta_interval = ruleOneCounter.delta_interval,
				    scale = ruleOneCounter.scale,
				    compare = ruleOneCounter.compare,
				    value_1 = ruleOneCounter.value_1,
				    value_2 = ruleOneCounter.value_2,
				    var_name = ruleOneCounter.var_name
				};
				rc.omegasdkruleonecounters.Add(rs);
			    }
			}

			if (context.Add(rc, GetDbAuditUser(auditUser)) <= 0) {
			    throw new MyUserException("Failed to insert new rule definition");
			}

			return rc.uuid;
		    }
		}
	  }

	  /// <summary>
	  /// Uses the same flow as the other save methods, for rules that hold a script, its timeout
	  /// settings, a title and a list of named, typed parameters.
	  /// </summary>
	  Guid SavePSRule(OmegaBaselineRulePS rule, bool insert, OmegaDbAuditUser auditUser) {
		using (var context = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
		    OmegaSDKRuleTable existRc;
		    try {
			existRc = context.GetRuleByName(rule.name);
		    }
		    catch {
			throw;
		    }

		    if (insert && existRc != null) {
			throw new MyUserException("Duplicated rule name '{0}'", rule.name);
		    }

		    if (existRc != null) {
			if (!(existRc is OmegaSDKRulePSTable)) {
			    throw new MyUserException("Rule type does not match existing record");
			}

			if (context.Update<OmegaSDKRulePSTable, OmegaSDKRuleTable>(
			    delegate(WeltaRoContext ctx, OmegaSDKRulePSTable rc) {
				rc.AssignOmegaRuleBaseTable(rule);

				rc.timeout = rule.timeout;
				rc.broken_if_timeout = rule.broken_if_timeout;
				rc.script = rule.script;
				rc.title = rule.title;
				rc.title = rule.title;
				rc.hide_script = rule.hide_script;

				// Unlike the service and perf rules, stored parameter rows are marked Deleted
				// before the null check, so a null parameters list still marks them Deleted before
				// the navigation is set to null.
				if (rc.omegasdkrulepsparams != null) {
				    foreach (OmegaSDKRulePSParamTable entity in rc.omegasdkrulepsparams.ToList()) {
					context.Entry(entity).State = System.Data.Entity.EntityState.Deleted;
				    }
				}

				if (rule.parameters == null) {
				    rc.omegasdkrulepsparams = null;
				    return;
				}

				// Parameters keep their input order in the new list but carry no rank field.
				rc.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();

				foreach (var ruleParam in rule.parameters) {
				    OmegaSDKRulePSParamTable rs = new OmegaSDKRulePSParamTable();
				    rs.name = ruleParam.name;
				    rs.value = ruleParam.value;
				    rs.type = ruleParam.type;
				    rc.omegasdkrulepsparams.Add(rs);
				}
			    }, m => m.name == rule.name, GetDbAuditUser(auditUser), followData: false) <= 0) {
			    throw new MyUserException("Failed to update rule definition");
			}
			return existRc.uuid;
		    }
		    else {
			OmegaSDKRulePSTable rc = new OmegaSDKRulePSTable {
			    name = rule.name,
			    timeout = rule.timeout,
			    broken_if_timeout = rule.broken_if_timeout,
			    script = rule.script,
			    title = rule.title,
			    hide_script = rule.hide_script
			};
			SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(rc, rule);

			if (rule.parameters == null) {
			    rc.omegasdkrulepsparams = null;
			}
			else {
			    rc.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
			    foreach (var ruleParam in rule.parameters) {
				OmegaSDKRulePSParamTable rs = new OmegaSDKRulePSParamTable();
				rs.name = ruleParam.name;
				rs.value = ruleParam.value;
				rs.type = ruleParam.type;
				rc.omegasdkrulepsparams.Add(rs);
			    }
			}

			if (context.Add(rc, GetDbAuditUser(auditUser)) <= 0) {
			    throw new MyUserException("Failed to insert new rule definition");
			}


			return rc.uuid;
		    }
		}
	  }

	  /// <summary>
	  /// Uses the same flow for mail-flow test rules, which have no child rows. Only the base
	  /// fields, the low, medium and critical values, and four options are copied.
	  /// </summary>
	  Guid SaveMailFlowTestRule(OmegaSDKRuleMailFlowTest rule, bool insert, OmegaDbAuditUser auditUser) {
		using (var context = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
		    OmegaSDKRuleTable existRc;
		    try {
			existRc = context.GetRuleByName(rule.name);
		    }
		    catch {
			throw;
		    }

		    if (insert && existRc != null) {
			throw new MyUserException("Duplicated rule name '{0}'", rule.name);
		    }

		    if (existRc != null) {
			if (!(existRc is OmegaSDKRuleMailFlowTestTable)) {
			    throw new MyUserException("Rule type does not match existing record");
			}

			if (context.Update<OmegaSDKRuleMailFlowTestTable, OmegaSDKRuleTable>(
			    delegate(WeltaRoContext ctx, OmegaSDKRuleMailFlowTestTable rc) {
				rc.AssignOmegaRuleBaseTable(rule);

				rc.low = rule.low;
				rc.medium = rule.medium;
				rc.critical = rule.critical;

				rc.SavePredictorOnly = rule.SavePredictorOnly;
				rc.Fina = rule.Fina;
				rc.SendTo = rule.SendTo;
				rc.Target = rule.Target;
			    }, m => m.name == rule.name, GetDbAuditUser(auditUser), followData: false) <= 0) {
			    throw new MyUserException("Failed to update rule definition");
			}
			return existRc.uuid;
		    }
		    else {
			// Only name is set in the initializer. The base fields are assigned next and the
			// type-specific fields after them, in the same order the update delegate uses.
			OmegaSDKRuleMailFlowTestTable rc = new OmegaSDKRuleMailFlowTestTable {
			    name = rule.name,
			};
			rc.AssignOmegaRuleBaseTable(rule);

			rc.low = rule.low;
			rc.medium = rule.medium;
			rc.critical = rule.critical;

			rc.SavePredictorOnly = rule.SavePredictorOnly;
			rc.Fina = rule.Fina;
			rc.SendTo = rule.SendTo;
			rc.Target = rule.Target;

			if (context.Add(rc, GetDbAuditUser(auditUser)) <= 0) {
			    throw new MyUserException("Failed to insert new rule definition");
			}
			return rc.uuid;
		    }
		}
	  }
	  #endregion
    }
}
