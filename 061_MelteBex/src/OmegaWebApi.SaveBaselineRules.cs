/*
 * Saves baseline rule definitions of three kinds (service state, performance counter and script
 * rules) by name, and each method opens its own audited database context. Each method looks the
 * name up across all rule types. It rejects a duplicate when insert is true and rejects a match of
 * another rule type. Otherwise it either updates the existing record through the generic Update
 * helper or builds and adds a new table entity. Child rows (services, counters or script
 * parameters) are rebuilt from the incoming rule rather than merged, and the uuid of the saved
 * record is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaDex;
using PelvatraOmegaforSQLServer_DATA;
using RalriTor;
using TellaVo;
using PelsaLio;
using DrareVel;
using BrireVia;
using GarroLia;
using log4net;
using log4net.Config;
using Newtonsoft.Json;




namespace MelteBex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Baseline SDK methods

        /// <summary>
        /// Saves a service-state rule and returns its uuid. With insert true an existing name is an
        /// error. With insert false the method updates when the name exists and inserts when it
        /// does not, so false behaves as insert-or-update. Failures surface as MyUserException with
        /// a user-facing message.
        /// </summary>
        private Guid SaveServiceRule(OmegaBaselineRuleService rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context is created with the converted audit user and disposed at the end of the
            // using block, which covers both the update and the insert path.
            using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rc;
                try
                {
                    // The lookup is by name only and returns the base rule type, so it can find a
                    // rule of any kind; any exception from it propagates unchanged to the caller.
                    rc = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                // Example: saving 'Svc1' with insert true when 'Svc1' already exists stops here;
                // with insert false the same call continues to the update branch.
                if (insert && rc != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (rc != null)
                {
                    // A name already used by a rule of another type, such as a performance rule,
                    // is rejected rather than converted to a service rule.
                    if (!(rc is OmegaSDKRuleServiceTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // Update is asked for the service table type under the base rule table. It
                    // finds the record with the name predicate, runs the lambda to copy the values
                    // onto it, and returns a count; zero or less is treated as failure. The lambda
                    // works through the outer context, not its ctx argument.
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>(context,
                        (ctx, rcx) =>
                        {
                            // Base-rule values are applied first, then every service-specific flag
                            // is overwritten from the incoming rule.
                            rcx.AssignOmegaRuleBaseTable(rule);
                            rcx.stalled = rule.stalled;
                            rcx.installed = rule.installed;
                            rcx.not_installed = rule.not_installed;
                            rcx.running = rule.running;
                            rcx.stopped = rule.stopped;
                            rcx.paused = rule.paused;
                            rcx.start_pending = rule.start_pending;
                            rcx.stop_pending = rule.stop_pending;
                            rcx.continue_pending = rule.continue_pending;
                            rcx.pause_pending = rule.pause_pending;
                            rcx.method = rule.method;
                            rcx.action = rule.action;
                            rcx.fire_even_corrected = rule.fire_even_corrected;
                            rcx.fire_individual = rule.fire_individual;
                            rcx.fina = rule.fina;
                            rcx.ignore_disabled = rule.ignore_disabled;
                            // A null service list from the caller sets the navigation to null;
                            // existing child rows are marked deleted only in the non-null branch.
                            if (rule.omegaruleoneservices == null)
                                rcx.omegasdkruleoneservices = null;
                            else
                            {
                                // Existing child rows are iterated through a ToList copy, so the
                                // collection can change while entries are marked Deleted, and the
                                // old list is replaced wholesale instead of merged with the new
                                // entries.
                                if (rcx.omegasdkruleoneservices != null)
                                    foreach (var x in rcx.omegasdkruleoneservices.ToList())
                                        context.Entry(x).State = System.Data.Entity.EntityState.Deleted;
                                // New child entities are created without keys, one per incoming
                                // entry and in the caller's order.
                                rcx.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
                                foreach (var v in rule.omegaruleoneservices)
                                    rcx.omegasdkruleoneservices.Add(new OmegaSDKRuleOneServiceTable
                                    {
                                        display_name = v.display_name,
                                        service_name = v.service_name,
                                        use_regexp = v.use_regexp,
                                        use_macro = v.use_macro
                                    }); //new record
                            }
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        // Raised when Update reports zero or fewer affected records.
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // The uuid comes from the record read before the update, so an update returns
                    // the id the rule already had.
                    return rc.uuid;
                } //if existing                


                // Insert path: reached when no rule with this name exists, whatever the insert
                // flag says.
                var sr = new OmegaSDKRuleServiceTable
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
                // Base-rule values are applied after the type-specific fields have been
                // initialized.
                sr.AssignOmegaRuleBaseTable(rule);
                // With a null list no child rows are created; an empty list gives an empty
                // collection.
                if (rule.omegaruleoneservices == null)
                    sr.omegasdkruleoneservices = null;
                else
                {
                    sr.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
                    foreach (var v in rule.omegaruleoneservices)
                        sr.omegasdkruleoneservices.Add(new OmegaSDKRuleOneServiceTable
                        {
                            display_name = v.display_name,
                            service_name = v.service_name,
                            use_regexp = v.use_regexp,
                            use_macro = v.use_macro
                        }); //new record
                }


                // Add saves the new entity with the audit user; a result of zero or less means
                // nothing was written and is reported as failure.
                if (PelvatraOmegaforSQLServer_COPIA.Add(context, sr, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                // The uuid is read from the entity after Add has run.
                return sr.uuid;
            } //using
        }


        /// <summary>
        /// Saves a performance-counter rule and returns its uuid. It uses the same lookup,
        /// duplicate, type and insert-or-update rules as the service variant.
        /// </summary>
        private Guid SavePerfRule(OmegaBaselineRulePerf rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rc;
                try
                {
                    rc = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                if (insert && rc != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (rc != null)
                {
                    // Only an existing performance rule may be updated under this name; any other
                    // rule type with the same name is rejected.
                    if (!(rc is OmegaSDKRulePerfTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // Same Update contract as the service rule: the name predicate picks the
                    // record, the lambda overwrites its fields, and a result of zero or less
                    // raises MyUserException.
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRulePerfTable, OmegaSDKRuleTable>(context,
                        (ctx, rcx) =>
                        {
                            rcx.AssignOmegaRuleBaseTable(rule);
                            rcx.rule_option = rule.rule_option;
                            rcx.method = rule.method;
                            rcx.perf_object = rule.perf_object;
                            rcx.perf_counter = rule.perf_counter;
                            rcx.perf_instance_include = rule.perf_instance_include;
                            rcx.perf_instance = rule.perf_instance;
                            rcx.instance_use_regexp = rule.instance_use_regexp;
                            rcx.algorithm = rule.algorithm;
                            rcx.calculation = rule.calculation;
                            rcx.delta_interval = rule.delta_interval;
                            rcx.scale = rule.scale;
                            // A null compare from the caller is stored as 0, while sub-rule
                            // compare values are copied as they come.
                            rcx.compare = rule.compare ?? 0;
                            rcx.value_1 = rule.value_1;
                            rcx.value_2 = rule.value_2;
                            rcx.acceptable_operation = rule.acceptable_operation;
                            rcx.approaching_limit = rule.approaching_limit;
                            rcx.at_limit = rule.at_limit;
                            rcx.exceed_limit = rule.exceed_limit;
                            rcx.major_overload = rule.major_overload;
                            rcx.continue_check = rule.continue_check;
                            rcx.subrule_logic = rule.subrule_logic;
                            rcx.fire_individual = rule.fire_individual;
                            rcx.fina = rule.fina;
                            rcx.match_instance = rule.match_instance;
                            rcx.save_prd_only = rule.save_prd_only;
                            rcx.volume_label_condition = rule.volume_label_condition;
                            rcx.volume_label_value = rule.volume_label_value;
                            rcx.volume_label_match_case = rule.volume_label_match_case;
                            rcx.volume_label_match_whole_word = rule.volume_label_match_whole_word;
                            if (rule.omegaruleonecounters == null)
                                rcx.omegasdkruleonecounters = null;
                            else
                            {
                                // Old counter rows are marked Deleted from a ToList snapshot
                                // before the new list is attached, so the stored counters follow
                                // the incoming list rather than being merged with it.
                                if (rcx.omegasdkruleonecounters != null)
                                    foreach (var x in rcx.omegasdkruleonecounters.ToList())
                                        context.Entry(x).State = System.Data.Entity.EntityState.Deleted;


                                rcx.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();
                                // rank restarts at 0 on each save and is pre-incremented, so three
                                // counters get ranks 1, 2 and 3 in the order the caller supplied
                                // them; ranks are rebuilt on every update.
                                int rank = 0;
                                foreach (var v in rule.omegaruleonecounters)
                                    rcx.omegasdkruleonecounters.Add(new OmegaSDKRuleOneCounterTable
                                                                        {
                                                                            rank = ++rank,
                                                                            subrule_type = v.subrule_type,
                                                                            formula = v.formula,
                                                                            perf_object = v.perf_object,
                                                                            perf_counter = v.perf_counter,
                                                                            perf_instance_include = v.perf_instance_include,
                                                                            perf_instance = v.perf_instance,
                                                                            instance_use_regexp = v.instance_use_regexp,
                                                                            algorithm = v.algorithm,
                                                                            calculation = v.calculation,
                                                                            delta_interval = v.delta_interval,
                                                                            scale = v.scale,
                                                                            compare = v.compare,
                                                                            value_1 = v.value_1,
                                                                            value_2 = v.value_2,
                                                                            var_name = v.var_name
                                                                        }); //new record
                            }
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // Returns the uuid of the existing record found by name.
                    return rc.uuid;
                } //if existing

                // The insert path mirrors the update lambda field by field, including the compare
                // default of 0.
                var sr = new OmegaSDKRulePerfTable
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
                sr.AssignOmegaRuleBaseTable(rule);
                if (rule.omegaruleonecounters == null)
                    sr.omegasdkruleonecounters = null;
                else
                {
                    sr.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();
                    // Same numbering as on update: the first counter gets rank 1, the next 2, and
                    // so on.
                    int rank= 0;
                    foreach (var v in rule.omegaruleonecounters)
                        sr.omegasdkruleonecounters.Add(new OmegaSDKRuleOneCounterTable
                                                            {
                                                                rank = ++rank,
                                                                subrule_type = v.subrule_type,
                                                                formula = v.formula,
                                                                perf_object = v.perf_object,
                                                                perf_counter = v.perf_counter,
                                                                perf_instance_include = v.perf_instance_include,
                                                                perf_instance = v.perf_instance,
                                                                instance_use_regexp = v.instance_use_regexp,
                                                                algorithm = v.algorithm,
                                                                calculation = v.calculation,
                                                                delta_interval = v.delta_interval,
                                                                scale = v.scale,
                                                                compare = v.compare,
                                                                value_1 = v.value_1,
                                                                value_2 = v.value_2,
                                                                var_name = v.var_name
                                                            }); //new record
                }

                // Zero or fewer records added is reported as an insert failure.
                if (PelvatraOmegaforSQLServer_COPIA.Add(context, sr, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                return sr.uuid;
            } //using
        }


        /// <summary>
        /// Saves a script rule with its parameters and returns its uuid. It follows the same
        /// lookup, duplicate, type and insert-or-update rules as the other save methods.
        /// </summary>
        private Guid SavePSRule(OmegaBaselineRulePS rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rc;
                try
                {
                    rc = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                if (insert && rc != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (rc != null)
                {
                    // Only an existing script rule may be updated under this name.
                    if (!(rc is OmegaSDKRulePSTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // Update selects the record by name and applies the lambda; zero or less
                    // affected is reported as failure.
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRulePSTable, OmegaSDKRuleTable>(context,
                        (ctx, rcx) =>
                        {
                            rcx.AssignOmegaRuleBaseTable(rule);
                            rcx.timeout = rule.timeout;
                            rcx.broken_if_timeout = rule.broken_if_timeout;
                            rcx.script = rule.script;
                            rcx.pre_script = rule.pre_script;
                            rcx.title = rule.title;
                            rcx.title = rule.title;
                            rcx.hide_script = rule.hide_script;
                            rcx.pre_script = rule.pre_script;
                            // Unlike the service and counter lists, existing parameter rows are
                            // marked Deleted before the null check, so a null parameter list also
                            // clears stored parameters. ToList snapshots the collection while
                            // entries change state.
                            if (rcx.omegasdkrulepsparams != null)
                                foreach (var x in rcx.omegasdkrulepsparams.ToList())
                                    context.Entry(x).State = System.Data.Entity.EntityState.Deleted;
                            if (rule.parameters == null)
                                rcx.omegasdkrulepsparams = null;
                            else
                            {
                                // Parameters are recreated from the incoming list as new rows in
                                // the caller's order; no rank is stored for them.
                                rcx.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                                foreach (var v in rule.parameters)
                                    rcx.omegasdkrulepsparams.Add(new OmegaSDKRulePSParamTable
                                    {
                                        name = v.name,
                                        value = v.value,
                                        type = v.type
                                    }); //new record
                            }
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // Returns the uuid of the record found by name.
                    return rc.uuid;
                } //if existing

                // Insert path: no rule with this name exists.
                var sr = new OmegaSDKRulePSTable
                {
                    name = rule.name,
                    timeout = rule.timeout,
                    broken_if_timeout = rule.broken_if_timeout,
                    script = rule.script,
                    title = rule.title,
                    hide_script = rule.hide_script,
                    pre_script = rule.pre_script,
                };
                sr.AssignOmegaRuleBaseTable(rule);
                // Null parameters leave the new rule without a parameter collection.
                if (rule.parameters == null)
                    sr.omegasdkrulepsparams = null;
                else
                {
                    sr.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                    foreach (var v in rule.parameters)
                        sr.omegasdkrulepsparams.Add(new OmegaSDKRulePSParamTable
                        {
                            name = v.name,
                            value = v.value,
                            type = v.type
                        }); //new record
                }
                // A count of zero or less from Add is reported as failure.
                if (PelvatraOmegaforSQLServer_COPIA.Add(context, sr, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }
                return sr.uuid;
            } //using
        }



        #endregion
   } //class
}
