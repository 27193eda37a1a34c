/*
 * Saves baseline rule definitions of three kinds (service, perf and PS) into the rule table, one
 * method per kind, all with the same shape. Each method opens a context for the audit user and
 * looks the rule up by name. It rejects a duplicate when `insert` is set, and rejects an existing
 * row of a different concrete type. An existing row is updated through `Update` with a delegate
 * that copies the fields and rebuilds the child rows. Otherwise a new entity is built and stored
 * through `Add`. The uuid of the stored rule is returned, and a write count of zero or less is
 * reported as a `MyUserException`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using DrareVel;
using TellaVo;
using WelmeRix;
using ObleNia;
using RalriTor;
using BrireVia;
using CyraLix;
using RenvaRix;

using log4net;

using System.Data.Entity;

using Newtonsoft.Json;



namespace MibeVio
{
	/// <summary>
	/// Implements the OmegaWebApiInterface.
	/// </summary>
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{

    /// <summary>
    /// Saves a service rule and its list of individual services. With `insert` false this behaves
    /// as an upsert: it updates the rule when the name exists and inserts it otherwise.
    /// </summary>
    private Guid SaveServiceRule(OmegaBaselineRuleService rule, bool insert, OmegaDbAuditUser auditUser)
    {
        using (var context = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
        {
            OmegaSDKRuleTable rbase;
            try
            {
                // The lookup is by name only, so a rule of any type with this name counts as
                // existing.
                rbase = context.GetRuleByName(rule.name);
            }
            catch
            {
                throw;
            }

            // With `insert` set, an existing name is an error rather than an update.
            if (insert && rbase != null)
                throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (rbase != null)
            {
                // A name held by a rule of another type is rejected instead of being overwritten.
                if (!(rbase is OmegaSDKRuleServiceTable))
                    throw new MyUserException("Rule type does not match existing record");

                // `Update` locates the row with the name predicate below and applies the delegate
                // to it. A result of zero or less is turned into an error.
                if (PelvatraOmegaforActiveDirectory_COPIA.Update<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>(context,
                    delegate(RenvaRixContext ctx, OmegaSDKRuleServiceTable rc)
                    {
                        // The shared base fields are copied first, then the service-specific flags
                        // and firing options.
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
                        // A null service list clears the collection and returns before the old
                        // rows are marked deleted and before any rebuild.
                        if (rule.omegaruleoneservices == null)
                        {
                            rc.omegasdkruleoneservices = null;
                            return;
                        }

                        //Delete
                        if (rc.omegasdkruleoneservices != null)
                            foreach (var entry in rc.omegasdkruleoneservices.ToList())
                                context.Entry(entry).State = EntityState.Deleted;

                        // The old child rows were marked Deleted just above, iterating a copy so
                        // that state changes can't disturb the loop. A new list is then built in
                        // the input order, with each child copied field by field from the input.
                        rc.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
                        foreach (var a in rule.omegaruleoneservices)
                        {
                            OmegaSDKRuleOneServiceTable tmp = new OmegaSDKRuleOneServiceTable();
                            tmp.display_name = a.display_name;
                            tmp.service_name = a.service_name;
                            tmp.use_regexp = a.use_regexp;
                            tmp.use_macro = a.use_macro;
                            rc.omegasdkruleoneservices.Add(tmp);
                        }
                    },
                    m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    throw new MyUserException("Failed to update rule definition");

                // An update keeps the uuid of the existing row.
                return rbase.uuid;
            }
            else  // Insert
            {
                // Insert path: the same fields as the update delegate, set through an initializer,
                // followed by the base fields.
                OmegaSDKRuleServiceTable rc = new OmegaSDKRuleServiceTable
                    {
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
                rc.AssignOmegaRuleBaseTable(rule);


                // A null service list is stored as a null collection rather than an empty one.
                if (rule.omegaruleoneservices == null)
                {
                    rc.omegasdkruleoneservices = null;
                }
                else
                {
                    rc.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
                    foreach (var a in rule.omegaruleoneservices)
                    {
                        OmegaSDKRuleOneServiceTable tmp = new OmegaSDKRuleOneServiceTable();
                        tmp.display_name = a.display_name;
                        tmp.service_name = a.service_name;
                        tmp.use_regexp = a.use_regexp;
                        tmp.use_macro = a.use_macro;
                        rc.omegasdkruleoneservices.Add(tmp);
                    }
                }

                // The child list is saved together with the rule through `Add`; a count of zero or
                // less means nothing was inserted.
                if (PelvatraOmegaforActiveDirectory_COPIA.Add<OmegaSDKRuleServiceTable>(context, rc, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");

                // The uuid is read from the new entity after `Add` has stored it.
                return rc.uuid;
            }
        }
    }


    /// <summary>
    /// Saves a perf rule and its ranked sub-counters, following the same lookup, duplicate and type
    /// checks as the service rule.
    /// </summary>
    private Guid SavePerfRule(OmegaBaselineRulePerf rule, bool insert, OmegaDbAuditUser auditUser)
    {
        using (var context = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
        {
            OmegaSDKRuleTable rbase;
            try
            {
                rbase = context.GetRuleByName(rule.name);
            }
            catch
            {
                throw;
            }

            if (insert && rbase != null)
                throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (rbase != null)
            {
                // A name held by a rule of another type is rejected here as well.
                if (!(rbase is OmegaSDKRulePerfTable))
                    throw new MyUserException("Rule type does not match existing record");

                // The delegate copies the base fields, the counter selection, calculation,
                // thresholds and volume-label options onto the stored row.
                if (PelvatraOmegaforActiveDirectory_COPIA.Update<OmegaSDKRulePerfTable, OmegaSDKRuleTable>(context,
                    delegate(RenvaRixContext ctx, OmegaSDKRulePerfTable rc)
                    {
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
                        // A null `compare` in the input is stored as 0.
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
                        // A null counter list clears the collection and returns before the old
                        // counters are marked deleted and before any rebuild.
                        if (rule.omegaruleonecounters == null)
                        {
                            rc.omegasdkruleonecounters = null;
                            return;
                        }

                        //Delete
                        if (rc.omegasdkruleonecounters != null)
                            foreach (var entry in rc.omegasdkruleonecounters.ToList())
                                context.Entry(entry).State = EntityState.Deleted;


                        // The old counters were marked Deleted just above, and the list is rebuilt
                        // from the input.
                        rc.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();
                        int tmprank = 0;
                        foreach (var a in rule.omegaruleonecounters)
                        {
                            OmegaSDKRuleOneCounterTable tmp = new OmegaSDKRuleOneCounterTable();
                            // Ranks start at 1 and follow the input order, so three counters get
                            // ranks 1, 2 and 3, whatever ranks they had before.
                            tmp.rank = ++tmprank;
                            tmp.subrule_type = a.subrule_type;
                            tmp.formula = a.formula;
                            tmp.perf_object = a.perf_object;
                            tmp.perf_counter = a.perf_counter;
                            tmp.perf_instance_include = a.perf_instance_include;
                            tmp.perf_instance = a.perf_instance;
                            tmp.instance_use_regexp = a.instance_use_regexp;
                            tmp.algorithm = a.algorithm;
                            tmp.calculation = a.calculation;
                            tmp.delta_interval = a.delta_interval;
                            tmp.scale = a.scale;
                            tmp.compare = a.compare;
                            tmp.value_1 = a.value_1;
                            tmp.value_2 = a.value_2;
                            tmp.var_name = a.var_name;
                            rc.omegasdkruleonecounters.Add(tmp);
                        }
                    },
                   m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    throw new MyUserException("Failed to update rule definition");

                // The existing row's uuid is returned after a successful update.
                return rbase.uuid;
            }
            else  // Insert
            {
                // The insert path mirrors the update field for field, including the `compare ?? 0`
                // default.
                OmegaSDKRulePerfTable rc = new OmegaSDKRulePerfTable
                    {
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
                rc.AssignOmegaRuleBaseTable(rule);
                // A null counter list is stored as a null collection; otherwise the counters are
                // ranked from 1 exactly as in the update.
                if (rule.omegaruleonecounters == null)
                {
                    rc.omegasdkruleonecounters = null;
                }
                else
                {
                    rc.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();
                    int tmprank = 0;
                    foreach (var a in rule.omegaruleonecounters)
                    {
                        OmegaSDKRuleOneCounterTable tmp = new OmegaSDKRuleOneCounterTable();
                        tmp.rank = ++tmprank;
                        tmp.subrule_type = a.subrule_type;
                        tmp.formula = a.formula;
                        tmp.perf_object = a.perf_object;
                        tmp.perf_counter = a.perf_counter;
                        tmp.perf_instance_include = a.perf_instance_include;
                        tmp.perf_instance = a.perf_instance;
                        tmp.instance_use_regexp = a.instance_use_regexp;
                        tmp.algorithm = a.algorithm;
                        tmp.calculation = a.calculation;
                        tmp.delta_interval = a.delta_interval;
                        tmp.scale = a.scale;
                        tmp.compare = a.compare;
                        tmp.value_1 = a.value_1;
                        tmp.value_2 = a.value_2;
                        tmp.var_name = a.var_name;
                        rc.omegasdkruleonecounters.Add(tmp);
                    }
                }

                // Counters are inserted with the rule; a count of zero or less is reported as a
                // failed insert.
                if (PelvatraOmegaforActiveDirectory_COPIA.Add<OmegaSDKRulePerfTable>(context, rc, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");

                return rc.uuid;
            }
        }
    }


    /// <summary>
    /// Saves a PS rule with its script settings and parameter list, following the same lookup,
    /// duplicate and type checks as the other two kinds.
    /// </summary>
    private Guid SavePSRule(OmegaBaselineRulePS rule, bool insert, OmegaDbAuditUser auditUser)
    {
        using (var context = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
        {
            OmegaSDKRuleTable rbase;
            try
            {
                rbase = context.GetRuleByName(rule.name);
            }
            catch
            {
                throw;
            }

            if (insert && rbase != null)
                throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (rbase != null)
            {
                // An existing rule of another type with this name is rejected.
                if (!(rbase is OmegaSDKRulePSTable))
                    throw new MyUserException("Rule type does not match existing record");

                if (PelvatraOmegaforActiveDirectory_COPIA.Update<OmegaSDKRulePSTable, OmegaSDKRuleTable>(context,
                    delegate(RenvaRixContext ctx, OmegaSDKRulePSTable rc)
                    {
                        // Base fields are copied first, then the timeout, script, title and hide
                        // flag.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.timeout = rule.timeout;
                        rc.broken_if_timeout = rule.broken_if_timeout;
                        rc.script = rule.script;
                        rc.title = rule.title;
                        rc.title = rule.title;
                        rc.hide_script = rule.hide_script;
                        // Unlike the service and perf rules, the old parameters are marked Deleted
                        // before the null check, so a null parameter list also removes them.
                        if (rc.omegasdkrulepsparams != null)
                            foreach (var entry in rc.omegasdkrulepsparams.ToList())
                                context.Entry(entry).State = EntityState.Deleted;

                        if (rule.parameters == null)
                            rc.omegasdkrulepsparams = null;
                        else
                        {
                            // Parameters are rebuilt in input order, copying the name, value and
                            // type of each.
                            rc.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                            foreach (var a in rule.parameters)
                            {
                                OmegaSDKRulePSParamTable tmp = new OmegaSDKRulePSParamTable();
                                tmp.name = a.name;
                                tmp.value = a.value;
                                tmp.type = a.type;
                                rc.omegasdkrulepsparams.Add(tmp);
                            }
                        }
                    },
                   m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    throw new MyUserException("Failed to update rule definition");

                // An update returns the uuid the rule already had.
                return rbase.uuid;
            }
            else  // Insert
            {
                // Insert path: builds the new PS rule from the same fields the update copies.
                OmegaSDKRulePSTable rc = new OmegaSDKRulePSTable
                    {
                        name = rule.name,
                        timeout = rule.timeout,
                        broken_if_timeout = rule.broken_if_timeout,
                        script = rule.script,
                        title = rule.title,
                        hide_script = rule.hide_script
                    };
                rc.AssignOmegaRuleBaseTable(rule);

                // A null parameter list is stored as a null collection.
                if (rule.parameters == null)
                    rc.omegasdkrulepsparams = null;
                else
                {
                    rc.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                    foreach (var a in rule.parameters)
                    {
                        OmegaSDKRulePSParamTable tmp = new OmegaSDKRulePSParamTable();
                        tmp.name = a.name;
                        tmp.value = a.value;
                        tmp.type = a.type;
                        rc.omegasdkrulepsparams.Add(tmp);
                    }
                }

                // The parameters are inserted with the rule; a count of zero or less is reported
                // as a failed insert.
                if (PelvatraOmegaforActiveDirectory_COPIA.Add<OmegaSDKRulePSTable>(context, rc, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");

                // The new rule's uuid is read after `Add` has stored it.
                return rc.uuid;
            }
        }
    }
}

}
