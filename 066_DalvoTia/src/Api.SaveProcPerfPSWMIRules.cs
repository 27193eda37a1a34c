/*
 * Creates or updates process, performance, PS and WMI rule definitions by rule name, and each
 * method works the same way against its own database context. It looks up any stored rule with the
 * same name, whatever its type. It refuses the save when insert is requested and the name is
 * taken, or when the stored row is a different rule subtype. A stored rule is changed through
 * PelvatraOmega_COPIA.Update, with a lambda that copies fields and replaces the child rows;
 * otherwise a new entity and its child list are built and passed to PelvatraOmega_COPIA.Add. A
 * result of zero or less from either call becomes a MyUserException, and the saved rule's uuid is
 * returned.
 */
using ObnoLia;
using TellaVo;
using TelbeTia;
using BrireVia;
using TorsaTor;
using TorsaTor.Models;
using System;
using System.Linq;
using System.Collections.Generic;
using DrareVel;
using System.Data.Entity;

namespace DalvoTia
{
    public partial class Api
    {
        /// <summary>
        /// Saves a process rule keyed by rule.name. With insert true the name must be free. With
        /// insert false, a name that is not yet stored still falls through to the insert branch, so
        /// the call acts as an upsert. Returns the uuid of the row that was written, either the
        /// existing row's or the new entity's.
        /// </summary>
        private Guid SaveProcRule(OmegaBaselineRuleProc rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The using block disposes the context on every exit, including the MyUserException
            // throws inside it.
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaBaselineRuleTable orNameEx;

                // The lookup uses only the name and returns the base rule type, so a name held by
                // a rule of any other kind is found here too.
                orNameEx = ctx.GetRuleByName(rule.name);

                // Example: with insert true and a stored rule named "cpu", saving "cpu" throws
                // before anything is written; with insert false the same call goes on to the
                // update branch.
                if (insert && orNameEx != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (orNameEx != null)
                {
                    // A row of another subtype cannot be turned into a process rule in place, so
                    // the save is refused rather than writing process fields onto it.
                    if (!(orNameEx is OmegaRuleProcTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    
                    // Update receives a lambda that edits the entity it is given, a predicate that
                    // picks the row by name, and the audit user. Old child rows are marked deleted
                    // on the outer ctx, not on the lambda's first argument. A return of zero or
                    // less is treated as a failed update.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleProcTable, OmegaBaselineRuleTable>(ctx, (TorsaTorContext omegacapture, OmegaRuleProcTable orp) =>
                    {
                        // Base-rule fields are copied first, so the process-specific assignments
                        // below win over anything this helper writes to the same properties.
                        orp.AssignOmegaRuleBaseTable(rule);
                        orp.stopped = rule.stopped;
                        orp.op = rule.op;
                        orp.value_1 = rule.value_1;
                        orp.value_2 = rule.value_2;
                        orp.method = rule.method;
                        orp.fire_individual = rule.fire_individual;
                        orp.fina = rule.fina;

                        // A null child list clears the navigation and returns before the deletion
                        // loop runs, so stored child rows are not marked deleted on this path. An
                        // empty, non-null list goes on, deletes them, and leaves an empty
                        // collection.
                        if(rule.omegaruleoneprocs == null)
                        {
                            orp.omegaruleoneprocs = null;

                            return;
                        }

                        if (orp.omegaruleoneprocs != null)
                        {
                            // ToList takes a snapshot, because changing an entry's state can
                            // change the navigation collection, and enumerating it directly would
                            // then fail.
                            foreach (var omegaruleoneproc in orp.omegaruleoneprocs.ToList())
                            {
                                // Stored children are deleted rather than matched and updated, so
                                // each save replaces the whole set with the caller's list.
                                ctx.Entry(omegaruleoneproc).State = EntityState.Deleted;
                            }
                        }

                        // A fresh list of new child entities is built from the input, so none of
                        // the old child identities carry over.
                        orp.omegaruleoneprocs = new List<OmegaRuleOneProcTable>();

                        // Child entries are added in input order. Process children have no rank
                        // column, so order is not stored explicitly.
                        foreach (var omegaruleoneproc in rule.omegaruleoneprocs)
                        {
                            OmegaRuleOneProcTable ortp = new OmegaRuleOneProcTable();

                            ortp.name = omegaruleoneproc.name;
                            ortp.parameter = omegaruleoneproc.parameter;
                            ortp.use_regexp = omegaruleoneproc.use_regexp;
                            ortp.use_macro = omegaruleoneproc.use_macro;
                            orp.omegaruleoneprocs.Add(ortp);
                        }
                    },
                        m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                    {
                        // Reached when Update reports zero or fewer affected rows. The exception
                        // leaves the using block and disposes the context.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // Updating keeps the row found by name, so its uuid, read before the update,
                    // is the one returned.
                    return orNameEx.uuid;
                }
                else
                {
                    // Reached whenever no rule with this name exists, whatever the insert flag
                    // was.
                    var rp = new OmegaRuleProcTable
                    {
                        name = rule.name,
                        stopped = rule.stopped,
                        op = rule.op,
                        value_1 = rule.value_1,
                        value_2 = rule.value_2,
                        method = rule.method,
                        fire_individual = rule.fire_individual,
                        fina = rule.fina
                    };

                    // Called after the initializer, so any property this helper sets overrides a
                    // value given above.
                    rp.AssignOmegaRuleBaseTable(rule);

                    // A null input leaves the navigation null, and an empty list gives an empty
                    // collection. Either way the rule is saved with no child rows.
                    if(rule.omegaruleoneprocs == null)
                    {
                        rp.omegaruleoneprocs = null;
                    }
                    else
                    {
                        // Children are attached to the new parent before Add, so parent and
                        // children are handed over together as one entity graph.
                        rp.omegaruleoneprocs = new List<OmegaRuleOneProcTable>();

                        foreach (var omegaruleoneproc in rule.omegaruleoneprocs)
                        {
                            OmegaRuleOneProcTable ortp = new OmegaRuleOneProcTable();

                            ortp.name = omegaruleoneproc.name;
                            ortp.parameter = omegaruleoneproc.parameter;
                            ortp.use_regexp = omegaruleoneproc.use_regexp;
                            ortp.use_macro = omegaruleoneproc.use_macro;
                            rp.omegaruleoneprocs.Add(ortp);
                        }
                    }

                    // A result of zero or less counts as a failed insert.
                    if (PelvatraOmega_COPIA.Add(ctx, rp, GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is read only after Add has returned a positive result.
                    return rp.uuid;
                }
            }


        }
        
         /// <summary>
         /// Saves a performance-counter rule in the same flow as SaveProcRule. It has a larger set
         /// of scalar fields and sub-rule counter rows that carry a rank.
         /// </summary>
         private Guid SavePerfRule(OmegaBaselineRulePerf rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaBaselineRuleTable orNameEx;

                // Like the other savers, this lookup spans every rule type, so names are unique
                // across all of them.
                orNameEx = ctx.GetRuleByName(rule.name);

                if (insert && orNameEx != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (orNameEx != null)
                {
                    // Refuses to overwrite a same-named rule of another subtype.
                    if (!(orNameEx is OmegaRulePerfTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The lambda edits the tracked performance entity. Counter deletions are
                    // recorded on the outer ctx.
                    if (PelvatraOmega_COPIA.Update<OmegaRulePerfTable, OmegaBaselineRuleTable>(ctx, (TorsaTorContext omegacapture, OmegaRulePerfTable orp) =>
                    {
                        // Base fields go first so the specific assignments below take precedence.
                        orp.AssignOmegaRuleBaseTable(rule);
                        orp.rule_option = rule.rule_option;
                        orp.method = rule.method;
                        orp.perf_object = rule.perf_object;
                        orp.perf_counter = rule.perf_counter;
                        orp.perf_instance_include = rule.perf_instance_include;
                        orp.perf_instance = rule.perf_instance;
                        orp.instance_use_regexp = rule.instance_use_regexp;
                        orp.algorithm = rule.algorithm;
                        orp.calculation = rule.calculation;
                        orp.delta_interval = rule.delta_interval;
                        orp.scale = rule.scale;
                        // compare is nullable on the input and is stored as 0 when missing. For
                        // example, compare null becomes 0 and compare 3 stays 3. The sub-rule
                        // compare below is copied with no such default.
                        orp.compare = rule.compare ?? 0;
                        orp.value_1 = rule.value_1;
                        orp.value_2 = rule.value_2;
                        orp.acceptable_operation = rule.acceptable_operation;
                        orp.approaching_limit = rule.approaching_limit;
                        orp.at_limit = rule.at_limit;
                        orp.exceed_limit = rule.exceed_limit;
                        orp.major_overload = rule.major_overload;
                        orp.continue_check = rule.continue_check;
                        orp.subrule_logic = rule.subrule_logic;
                        orp.fire_individual = rule.fire_individual;
                        orp.fina = rule.fina;
                        orp.match_instance = rule.match_instance;
                        orp.save_prd_only = rule.save_prd_only;
                        orp.volume_label_condition = rule.volume_label_condition;
                        orp.volume_label_value = rule.volume_label_value;
                        orp.volume_label_match_case = rule.volume_label_match_case;
                        orp.volume_label_match_whole_word = rule.volume_label_match_whole_word;

                        // This follows the process rule: a null counter list clears the navigation
                        // and returns before stored counters are marked deleted.
                        if (rule.omegaruleonecounters == null)
                        {
                            orp.omegaruleonecounters = null;

                            return;
                        }

                        if (orp.omegaruleonecounters != null)
                        {
                            // Snapshot with ToList so that state changes do not disturb the loop
                            // over the navigation collection.
                            foreach (var omegaruleoneval in orp.omegaruleonecounters.ToList())
                            {
                                ctx.Entry(omegaruleoneval).State = EntityState.Deleted;
                            }
                        }

                        // The replacement list holds only new entities built from the input.
                        orp.omegaruleonecounters = new List<OmegaRuleOneCounterTable>();

                        // The rank numbering restarts on each save and follows input order. With
                        // three counters the new rows get ranks 1, 2 and 3, whatever ranks the
                        // deleted rows had.
                        int rank = 0;

                        foreach (var omegaruleoneval in rule.omegaruleonecounters)
                        {
                            OmegaRuleOneCounterTable ortp = new OmegaRuleOneCounterTable();

                            // Pre-increment means the first counter gets rank 1, not 0.
                            ortp.rank = ++rank;
                            ortp.subrule_type = omegaruleoneval.subrule_type;
                            ortp.formula = omegaruleoneval.formula;
                            ortp.perf_object = omegaruleoneval.perf_object;
                            ortp.perf_counter = omegaruleoneval.perf_counter;
                            ortp.perf_instance_include = omegaruleoneval.perf_instance_include;
                            ortp.perf_instance = omegaruleoneval.perf_instance;
                            ortp.instance_use_regexp = omegaruleoneval.instance_use_regexp;
                            ortp.algorithm = omegaruleoneval.algorithm;
                            ortp.calculation = omegaruleoneval.calculation;
                            ortp.delta_interval = omegaruleoneval.delta_interval;
                            ortp.scale = omegaruleoneval.scale;
                            // Copied as given, without the null-to-0 default that the top-level
                            // compare gets.
                            ortp.compare = omegaruleoneval.compare;
                            ortp.value_1 = omegaruleoneval.value_1;
                            ortp.value_2 = omegaruleoneval.value_2;
                            ortp.var_name = omegaruleoneval.var_name;
                            orp.omegaruleonecounters.Add(ortp);
                        }
                    },
                        m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                    {
                        // Zero or fewer affected rows is reported as a failed update.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The existing row keeps its identity, so the uuid found by name is returned.
                    return orNameEx.uuid;
                }
                else
                {
                    // The insert path copies the same top-level fields as the update lambda,
                    // including the null-to-0 default for compare.
                    var rp = new OmegaRulePerfTable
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
                        volume_label_match_whole_word = rule.volume_label_match_whole_word
                    };

                    // Runs after the initializer, so anything it writes overrides the values set
                    // above.
                    rp.AssignOmegaRuleBaseTable(rule);

                    // Null gives no counter rows; an empty list gives an empty collection.
                    if(rule.omegaruleonecounters == null)
                    {
                        rp.omegaruleonecounters = null;
                    }
                    else
                    {
                        rp.omegaruleonecounters = new List<OmegaRuleOneCounterTable>();

                        // Numbering matches the update path: counters are ranked 1..n in input
                        // order.
                        int rank = 0;

                        foreach (var omegaruleonecounter in rule.omegaruleonecounters)
                        {
                            OmegaRuleOneCounterTable ortp = new OmegaRuleOneCounterTable();

                            ortp.rank = ++rank;
                            ortp.subrule_type = omegaruleonecounter.subrule_type;
                            ortp.formula = omegaruleonecounter.formula;
                            ortp.perf_object = omegaruleonecounter.perf_object;
                            ortp.perf_counter = omegaruleonecounter.perf_counter;
                            ortp.perf_instance_include = omegaruleonecounter.perf_instance_include;
                            ortp.perf_instance = omegaruleonecounter.perf_instance;
                            ortp.instance_use_regexp = omegaruleonecounter.instance_use_regexp;
                            ortp.algorithm = omegaruleonecounter.algorithm;
                            ortp.calculation = omegaruleonecounter.calculation;
                            ortp.delta_interval = omegaruleonecounter.delta_interval;
                            ortp.scale = omegaruleonecounter.scale;
                            ortp.compare = omegaruleonecounter.compare;
                            ortp.value_1 = omegaruleonecounter.value_1;
                            ortp.value_2 = omegaruleonecounter.value_2;
                            ortp.var_name = omegaruleonecounter.var_name;
                            rp.omegaruleonecounters.Add(ortp);
                        }
                    }

                    // Parent and counters go to Add as one graph, and a result of zero or less
                    // fails the insert.
                    if (PelvatraOmega_COPIA.Add(ctx, rp, GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is read after a successful Add.
                    return rp.uuid;
                }
            }


        }

        /// <summary>
        /// Saves a PS rule in the same flow as SaveProcRule. Its child rows are parameters, taken
        /// from rule.parameters.
        /// </summary>
        private Guid SavePSRule(OmegaBaselineRulePS rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaBaselineRuleTable orNameEx;

                // The name lookup covers every rule type.
                orNameEx = ctx.GetRuleByName(rule.name);

                if (insert && orNameEx != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }


                if (orNameEx != null)
                {
                    // Refuses to overwrite a same-named rule of another subtype.
                    if (!(orNameEx is OmegaRulePSTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    
                    // The lambda edits the tracked PS entity. Parameter deletions go through the
                    // outer ctx.
                    if (PelvatraOmega_COPIA.Update<OmegaRulePSTable, OmegaBaselineRuleTable>(ctx, (TorsaTorContext omegacapture, OmegaRulePSTable orp) =>
                        {
                            
                            // Base fields are copied before the script-specific ones, so the
                            // latter take precedence.
                            orp.AssignOmegaRuleBaseTable(rule);

                            orp.timeout = rule.timeout;
                            orp.broken_if_timeout = rule.broken_if_timeout;
                            orp.script = rule.script;
                            orp.title = rule.title;
                            orp.title = rule.title;
                            orp.hide_script = rule.hide_script;
                            orp.pre_script = rule.pre_script;

                            // Unlike the process and performance paths, stored parameter rows are
                            // marked deleted before the null check. A null parameter list
                            // therefore removes them as well as clearing the navigation.
                            if (orp.omegarulepsparams != null)
                            {
                                foreach (var omegaruleparam in orp.omegarulepsparams.ToList())
                                {
                                    ctx.Entry(omegaruleparam).State = EntityState.Deleted;
                                }
                            }

                            // Example: a stored rule has two parameters and rule.parameters is
                            // null. Both are marked deleted, the navigation is set to null, and
                            // the lambda returns.
                            if (rule.parameters == null)
                            {
                                orp.omegarulepsparams = null;

                                return;
                            }

                            // Parameters have no rank; their order is only the order in which they
                            // are added here.
                            orp.omegarulepsparams = new List<OmegaRulePSParamTable>();

                             foreach (var parameter in rule.parameters)
                            {
                                OmegaRulePSParamTable orpst = new OmegaRulePSParamTable();

                                orpst.name = parameter.name;
                                orpst.value = parameter.value;
                                orpst.type = parameter.type;
                                orp.omegarulepsparams.Add(orpst);
                            }
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                    {
                        // Zero or fewer affected rows is reported as a failed update.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The uuid of the row found by name is returned unchanged.
                    return orNameEx.uuid;
                }
                else
                {
                    // The insert path copies the same scalar fields as the update lambda.
                    var rp = new OmegaRulePSTable
                    {
                        name = rule.name,
                        timeout = rule.timeout,
                        broken_if_timeout = rule.broken_if_timeout,
                        script = rule.script,
                        title = rule.title,
                        hide_script = rule.hide_script,
                        pre_script = rule.pre_script
                    };

                    // Called after the initializer, so it can override any of those values.
                    rp.AssignOmegaRuleBaseTable(rule);

                    // Null gives no parameter rows; an empty list gives an empty collection.
                    if(rule.parameters == null)
                    {
                        rp.omegarulepsparams = null;
                    }
                    else
                    {
                        rp.omegarulepsparams = new List<OmegaRulePSParamTable>();

                        foreach (var parameter in rule.parameters)
                        {
                            OmegaRulePSParamTable orpst = new OmegaRulePSParamTable();

                            orpst.name = parameter.name;
                            orpst.value = parameter.value;
                            orpst.type = parameter.type;
                            rp.omegarulepsparams.Add(orpst);
                        }
                    }

                    // Parent and parameters are added together, and zero or less fails the insert.
                    if (PelvatraOmega_COPIA.Add(ctx, rp, GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is read after a successful Add.
                    return rp.uuid;
                }
            }

        }

        /// <summary>
        /// Saves a WMI rule with the same steps as SavePSRule. It has no pre_script field, and its
        /// parameter rows go to omegarulewmiparams.
        /// </summary>
        private Guid SaveWMIRule(OmegaBaselineRuleWMI rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaBaselineRuleTable orNameEx;

                // The lookup spans every rule type, so a name used by any other rule blocks this
                // one.
                orNameEx = ctx.GetRuleByName(rule.name);

                if (insert && orNameEx != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }


                if (orNameEx != null)
                {
                    // Refuses to overwrite a same-named rule of another subtype.
                    if (!(orNameEx is OmegaRuleWMITable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    
                    // The lambda edits the tracked WMI entity. Parameter deletions are recorded on
                    // the outer ctx.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleWMITable, OmegaBaselineRuleTable>(ctx, (TorsaTorContext omegacapture, OmegaRuleWMITable orw) =>
                        {
                            
                            // Base fields first, then the WMI-specific fields override them.
                            orw.AssignOmegaRuleBaseTable(rule);

                            orw.timeout = rule.timeout;
                            orw.broken_if_timeout = rule.broken_if_timeout;
                            orw.script = rule.script;
                            orw.title = rule.title;
                            orw.hide_script = rule.hide_script;

                            // Deletion comes before the null check here too, so a null parameter
                            // list drops the stored parameters.
                            if (orw.omegarulewmiparams != null)
                            {
                                foreach (var omegaruleparam in orw.omegarulewmiparams.ToList())
                                {
                                    ctx.Entry(omegaruleparam).State = EntityState.Deleted;
                                }
                            }

                            // After the deletions, a null list leaves the navigation null and
                            // skips the rebuild.
                            if (rule.parameters == null)
                            {
                                orw.omegarulewmiparams = null;

                                return;
                            }

                            // The rebuilt list holds only new entities, in input order.
                            orw.omegarulewmiparams = new List<OmegaRuleWMIParamTable>();

                             foreach (var parameter in rule.parameters)
                            {
                                OmegaRuleWMIParamTable orpst = new OmegaRuleWMIParamTable();

                                orpst.name = parameter.name;
                                orpst.value = parameter.value;
                                orpst.type = parameter.type;
                                orw.omegarulewmiparams.Add(orpst);
                            }
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                    {
                        // Zero or fewer affected rows is reported as a failed update.
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The uuid of the row that was found is returned.
                    return orNameEx.uuid;
                }
                else
                {
                    // Reached whenever no rule with this name exists.
                    var rw = new OmegaRuleWMITable
                    {
                        name = rule.name,
                        timeout = rule.timeout,
                        broken_if_timeout = rule.broken_if_timeout,
                        script = rule.script,
                        title = rule.title,
                        hide_script = rule.hide_script
                    };

                    // Runs after the initializer, so its writes take precedence over the values
                    // above.
                    rw.AssignOmegaRuleBaseTable(rule);

                    // Null gives no parameter rows; an empty list gives an empty collection.
                    if(rule.parameters == null)
                    {
                        rw.omegarulewmiparams = null;
                    }
                    else
                    {
                        rw.omegarulewmiparams = new List<OmegaRuleWMIParamTable>();

                        foreach (var parameter in rule.parameters)
                        {
                            OmegaRuleWMIParamTable orpst = new OmegaRuleWMIParamTable();

                            orpst.name = parameter.name;
                            orpst.value = parameter.value;
                            orpst.type = parameter.type;
                            rw.omegarulewmiparams.Add(orpst);
                        }
                    }

                    // A result of zero or less from Add is reported as a failed insert.
                    if (PelvatraOmega_COPIA.Add(ctx, rw, GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is read only after Add succeeds.
                    return rw.uuid;
                }
            }

        }
    }
}
