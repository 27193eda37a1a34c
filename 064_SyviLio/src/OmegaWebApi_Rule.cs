/*
 * Saves four kinds of rule definition by name, each method following the same sequence: open a
 * context for the audit user, look up any stored rule with the incoming name, then update or
 * insert. An existing record is only accepted if its stored type matches the method's table type,
 * and it is rewritten by passing a delegate to FenteZo_COPIA.Update with a name predicate. When no
 * record exists, a new table entity is built from the incoming rule and passed to
 * FenteZo_COPIA.Add. Either helper returning zero or less is turned into a MyUserException, and
 * the caller receives the stored rule's uuid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.Entity;


using log4net

;
using log4net.Config;

using DrareVel;

using TellaVo;
using DraleTo;

using BrireVia;
using RalriTor;
using EvdeNix;

using GarroLia;

using CyneTec;
using FenraBex;
using FenraBex.Models;

namespace SyviLio
{
public partial class OmegaWebApi
{
    /// <summary>
    /// Creates or updates a PS rule by name and returns its uuid. With insert true, an existing
    /// name is an error. With insert false and no record found, the method still inserts, so false
    /// means "update if present".
    /// </summary>
    private System.Guid SavePSRule(OmegaBaselineRulePS rule, bool insert, OmegaDbAuditUser auditUser)
    {
        // The context is disposed when the method leaves, including on the throws below. Nothing
        // read or tracked here outlives the call.
        using (FenraBexContext context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
        {
            OmegaSDKRuleTable omegaRule;

            try
            {
                // Name is the only lookup key. The result may be any rule table subtype, which is
                // why the type is checked before updating.
                omegaRule = context.GetRuleByName(rule.name);
            }
            catch
            {
                throw;
            }

            // Duplicate check applies only to explicit inserts; the update branch below handles
            // the non-insert case.
            if (insert && omegaRule != null)
            {
                throw new MyUserException("Duplicated rule name '{0}'", rule.name);
            }

            if (omegaRule != null)
            {
                // A name shared by a different rule kind is rejected instead of being overwritten.
                // For example, saving a PS rule under the name of a stored host status rule fails
                // here.
                if (!(omegaRule is OmegaSDKRulePSTable))
                {
                    throw new MyUserException("Rule type does not match existing record");
                }


                // Update receives the mutation as a delegate and selects the row with the same
                // name predicate used for the lookup. The result is compared against zero, so a
                // count of 0 (no row changed or matched) is reported as a failure.
                if (FenteZo_COPIA.Update<OmegaSDKRulePSTable, OmegaSDKRuleTable>(context,
                    delegate(FenraBexContext ctx, OmegaSDKRulePSTable rc)
                    {
                        // Shared base fields are copied first. The PS-specific fields below are
                        // then written over them.
                        rc.AssignOmegaRuleBaseTable(rule);

                        rc.timeout = rule.timeout;
                        rc.broken_if_timeout = rule.broken_if_timeout;
                        rc.script = rule.script;
                        rc.title = rule.title;
                        rc.title = rule.title;
                        rc.hide_script = rule.hide_script;

                        rc.pre_script = rule.pre_script;

                        // Existing parameter rows are marked Deleted before the collection is
                        // replaced. As a result, the stored parameter set ends up equal to the
                        // incoming one instead of keeping old entries alongside new ones.
                        if (rc.omegasdkrulepsparams != null)
                        {
                            // The loop walks a ToList snapshot, so changing entity state inside it
                            // does not enumerate the navigation collection it may affect.
                            foreach (OmegaSDKRulePSParamTable old in rc.omegasdkrulepsparams.ToList())
                            {
                                context.Entry(old).State = EntityState.Deleted;
                            }
                        }

                        // A null incoming list leaves the rule with no parameter collection. An
                        // empty list gives an empty collection; both end with no parameter rows.
                        if (rule.parameters == null)
                        {
                            rc.omegasdkrulepsparams = null;
                        }
                        else
                        {
                            // Each incoming parameter becomes a fresh row, copying name, value and
                            // type in input order. Duplicates in the input are not merged.
                            rc.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                            foreach (OmegaRulePSParam par in rule.parameters)
                            {
                                OmegaSDKRulePSParamTable p = new OmegaSDKRulePSParamTable();
                                p.name = par.name;
                                p.value = par.value;
                                p.type = par.type;
                                rc.omegasdkrulepsparams.Add(p);
                            }
                        }
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)
                    ) <= 0)
                {
                    throw new MyUserException("Failed to update rule definition");
                }

                // The uuid comes from the record found by the earlier lookup, because the update
                // selects the row by name and does not return an id.
                return omegaRule.uuid;
            }
            else
            {
                // Insert path: PS-specific fields are set in the initializer, and the base fields
                // are applied right after.
                OmegaSDKRulePSTable r = new OmegaSDKRulePSTable()
                {
                    name = rule.name,

                    timeout = rule.timeout,
                    broken_if_timeout = rule.broken_if_timeout,
                    script = rule.script,
                    title = rule.title,
                    hide_script = rule.hide_script,

                    pre_script = rule.pre_script
                };

                // Runs after the initializer. Any field that AssignOmegaRuleBaseTable also sets
                // takes the base value.
                r.AssignOmegaRuleBaseTable(rule);

                // Same null-versus-list rule as the update path. No Deleted marking is needed here
                // because a new entity has no stored children.
                if (rule.parameters == null)
                {
                    r.omegasdkrulepsparams = null;
                }
                else
                {
                    r.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                    foreach (OmegaRulePSParam par in rule.parameters)
                    {
                        OmegaSDKRulePSParamTable p = new OmegaSDKRulePSParamTable();
                        p.name = par.name;
                        p.value = par.value;
                        p.type = par.type;
                        r.omegasdkrulepsparams.Add(p);
                    }
                }


                // Add gets its own GetDbAuditUser call, matching the user the context was opened
                // with. A result of zero or less is treated as a failed insert.
                if (FenteZo_COPIA.Add<OmegaSDKRulePSTable>(context, r, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                // Read after Add returns, so the caller gets whatever uuid the entity holds once
                // the insert has completed.
                return r.uuid;
            }
        }
    }

    /// <summary>
    /// Same create-or-update flow as SavePSRule, applied to performance rules. The child collection
    /// here holds per-counter subrules instead of script parameters.
    /// </summary>
    private System.Guid SaveVMwarePerformanceRule(OmegaBaselineRulePerf rule, bool insert, OmegaDbAuditUser auditUser)
    {
        using (FenraBexContext context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
        {
            OmegaSDKRuleTable omegaRule;

            try
            {
                omegaRule = context.GetRuleByName(rule.name);
            }
            catch
            {
                throw;
            }

            if (insert && omegaRule != null)
            {
                throw new MyUserException("Duplicated rule name '{0}'", rule.name);
            }

            if (omegaRule != null)
            {
                // Guards against rewriting a record of another rule kind that happens to share the
                // name.
                if (!(omegaRule is OmegaSDKRuleVMwarePerformanceTable))
                {
                    throw new MyUserException("Rule type does not match existing record");
                }


                // The delegate rewrites every top-level performance field and then rebuilds the
                // counter subrule collection from scratch.
                if (FenteZo_COPIA.Update<OmegaSDKRuleVMwarePerformanceTable, OmegaSDKRuleTable>(context,
                    delegate(FenraBexContext ctx, OmegaSDKRuleVMwarePerformanceTable rc)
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
                        // A null compare from the incoming rule is stored as 0. For example,
                        // compare null gives rc.compare 0, while compare 3 stays 3.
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

                        // Old counter rows are marked Deleted from a snapshot before replacement,
                        // for the same reason as the PS parameter rows.
                        if (rc.omegasdkrulevmwareperformanceonecounters != null)
                        {
                            foreach (OmegaSDKRuleVMwarePerformanceOneCounterTable old in rc.omegasdkrulevmwareperformanceonecounters.ToList())
                            {
                                context.Entry(old).State = EntityState.Deleted;
                            }
                        }

                        // A null counter list clears the collection. Otherwise one row is built
                        // per incoming counter.
                        if (rule.omegaruleonecounters == null)
                        {
                            rc.omegasdkrulevmwareperformanceonecounters = null;
                        }
                        else
                        {
                            rc.omegasdkrulevmwareperformanceonecounters = new List<OmegaSDKRuleVMwarePerformanceOneCounterTable>();
                            foreach (OmegaRuleOneCounter par in rule.omegaruleonecounters)
                            {
                                OmegaSDKRuleVMwarePerformanceOneCounterTable p = new OmegaSDKRuleVMwarePerformanceOneCounterTable();
                                // Rank is copied as given, with no renumbering or uniqueness
                                // check. Rows are also added in input order.
                                p.rank = par.rank;

                                p.subrule_type = par.subrule_type;
                                p.formula = par.formula;

                                p.perf_object = par.perf_object;
                                p.perf_counter = par.perf_counter;
                                p.perf_instance_include = par.perf_instance_include;
                                p.perf_instance = par.perf_instance;
                                p.instance_use_regexp = par.instance_use_regexp;
                                p.algorithm = par.algorithm;
                                p.calculation = par.calculation;
                                p.delta_interval = par.delta_interval;
                                p.scale = par.scale;
                                p.compare = par.compare;
                                p.value_1 = par.value_1;
                                p.value_2 = par.value_2;
                                p.var_name = par.var_name;

                                rc.omegasdkrulevmwareperformanceonecounters.Add(p);
                            }
                        }
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)
                    ) <= 0)
                {
                    throw new MyUserException("Failed to update rule definition");
                }

                // The uuid is taken from the record found by name, as in the PS update path.
                return omegaRule.uuid;
            }
            else
            {
                // Insert path: only the name is set in the initializer, and the remaining fields
                // are assigned after the base copy.
                OmegaSDKRuleVMwarePerformanceTable r = new OmegaSDKRuleVMwarePerformanceTable()
                {
                    name = rule.name
                };

                // Base fields are applied before the performance fields. A performance field that
                // the base copy also writes keeps the value assigned below.
                r.AssignOmegaRuleBaseTable(rule);

                r.rule_option = rule.rule_option;
                r.method = rule.method;
                r.perf_object = rule.perf_object;
                r.perf_counter = rule.perf_counter;
                r.perf_instance_include = rule.perf_instance_include;
                r.perf_instance = rule.perf_instance;
                r.instance_use_regexp = rule.instance_use_regexp;
                r.algorithm = rule.algorithm;
                r.calculation = rule.calculation;
                r.delta_interval = rule.delta_interval;
                r.scale = rule.scale;
                // Same null-to-0 default for compare as the update path, so both paths store the
                // same value for the same input.
                r.compare = rule.compare ?? 0;
                r.value_1 = rule.value_1;
                r.value_2 = rule.value_2;
                r.acceptable_operation = rule.acceptable_operation;
                r.approaching_limit = rule.approaching_limit;
                r.at_limit = rule.at_limit;
                r.exceed_limit = rule.exceed_limit;
                r.major_overload = rule.major_overload;
                r.continue_check = rule.continue_check;
                r.subrule_logic = rule.subrule_logic;
                r.fire_individual = rule.fire_individual;
                r.fina = rule.fina;
                r.match_instance = rule.match_instance;
                r.save_prd_only = rule.save_prd_only;

                // A new entity has no stored counters, so the list is just built. Nothing is
                // marked Deleted here.
                if (rule.omegaruleonecounters == null)
                {
                    r.omegasdkrulevmwareperformanceonecounters = null;
                }
                else
                {
                    r.omegasdkrulevmwareperformanceonecounters = new List<OmegaSDKRuleVMwarePerformanceOneCounterTable>();
                    foreach (OmegaRuleOneCounter par in rule.omegaruleonecounters)
                    {
                        OmegaSDKRuleVMwarePerformanceOneCounterTable p = new OmegaSDKRuleVMwarePerformanceOneCounterTable();
                        p.rank = par.rank;

                        p.subrule_type = par.subrule_type;
                        p.formula = par.formula;

                        p.perf_object = par.perf_object;
                        p.perf_counter = par.perf_counter;
                        p.perf_instance_include = par.perf_instance_include;
                        p.perf_instance = par.perf_instance;
                        p.instance_use_regexp = par.instance_use_regexp;
                        p.algorithm = par.algorithm;
                        p.calculation = par.calculation;
                        p.delta_interval = par.delta_interval;
                        p.scale = par.scale;
                        p.compare = par.compare;
                        p.value_1 = par.value_1;
                        p.value_2 = par.value_2;
                        p.var_name = par.var_name;

                        r.omegasdkrulevmwareperformanceonecounters.Add(p);
                    }
                }

                // A result of zero or less from Add is reported as a failed insert.
                if (FenteZo_COPIA.Add<OmegaSDKRuleVMwarePerformanceTable>(context, r, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                // Returned after the insert, taken from the entity passed to Add.
                return r.uuid;
            }
        }
    }

    /// <summary>
    /// Create-or-update for summary rules. There are no child rows, so an update is a plain field
    /// copy.
    /// </summary>
    private System.Guid SaveVMwareSummaryRule(OmegaSDKRuleVMwareSummary rule, bool insert, OmegaDbAuditUser auditUser)
    {
        using (FenraBexContext context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
        {
            OmegaSDKRuleTable omegaRule;

            try
            {
                omegaRule = context.GetRuleByName(rule.name);
            }
            catch
            {
                throw;
            }

            if (insert && omegaRule != null)
            {
                throw new MyUserException("Duplicated rule name '{0}'", rule.name);
            }

            if (omegaRule != null)
            {
                // Rejects a same-named record of a different rule kind.
                if (!(omegaRule is OmegaSDKRuleVMwareSummaryTable))
                {
                    throw new MyUserException("Rule type does not match existing record");
                }


                // All summary fields are overwritten from the incoming rule. There is no child
                // collection to rebuild, and the row is matched by name.
                if (FenteZo_COPIA.Update<OmegaSDKRuleVMwareSummaryTable, OmegaSDKRuleTable>(context,
                    delegate(FenraBexContext ctx, OmegaSDKRuleVMwareSummaryTable rc)
                    {
                        rc.AssignOmegaRuleBaseTable(rule);

                        rc.counter_name = rule.counter_name;
                        rc.ignore_total = rule.ignore_total;
                        rc.fire_individual = rule.fire_individual;
                        rc.scale = rule.scale;
                        rc.rule_option = rule.rule_option;
                        // Unlike the performance rule, compare is copied without a null default.
                        rc.compare = rule.compare;
                        rc.value_1 = rule.value_1;
                        rc.value_2 = rule.value_2;
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                        rc.save_prd_only = rule.save_prd_only;
                        rc.fina = rule.fina;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)
                    ) <= 0)
                {
                    throw new MyUserException("Failed to update rule definition");
                }

                // Uuid of the record found by the earlier name lookup.
                return omegaRule.uuid;
            }
            else
            {
                // New summary entity: name first, then base fields, then summary fields.
                OmegaSDKRuleVMwareSummaryTable r = new OmegaSDKRuleVMwareSummaryTable()
                {
                    name = rule.name
                };

                r.AssignOmegaRuleBaseTable(rule);

                r.counter_name = rule.counter_name;
                r.ignore_total = rule.ignore_total;
                r.fire_individual = rule.fire_individual;
                r.scale = rule.scale;
                r.rule_option = rule.rule_option;
                // Copied as is, mirroring the update path for this rule kind.
                r.compare = rule.compare;
                r.value_1 = rule.value_1;
                r.value_2 = rule.value_2;
                r.acceptable_operation = rule.acceptable_operation;
                r.approaching_limit = rule.approaching_limit;
                r.at_limit = rule.at_limit;
                r.exceed_limit = rule.exceed_limit;
                r.major_overload = rule.major_overload;
                r.save_prd_only = rule.save_prd_only;
                r.fina = rule.fina;


                // A result of zero or less is reported as a failed insert.
                if (FenteZo_COPIA.Add<OmegaSDKRuleVMwareSummaryTable>(context, r, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                return r.uuid;
            }
        }
    }

    /// <summary>
    /// Create-or-update for host status rules. Each copies the base fields plus four state fields
    /// and fina.
    /// </summary>
    private System.Guid SaveHostStatusRule(OmegaSDKRuleHostStatus rule, bool insert, OmegaDbAuditUser auditUser)
    {
        using (FenraBexContext context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
        {
            OmegaSDKRuleTable omegaRule;

            try
            {
                omegaRule = context.GetRuleByName(rule.name);
            }
            catch
            {
                throw;
            }

            if (insert && omegaRule != null)
            {
                throw new MyUserException("Duplicated rule name '{0}'", rule.name);
            }

            if (omegaRule != null)
            {
                // Only an existing host status record may be updated under this name.
                if (!(omegaRule is OmegaSDKRuleHostStatusTable))
                {
                    throw new MyUserException("Rule type does not match existing record");
                }


                // The delegate overwrites the base fields and the state fields on the row whose
                // name matches.
                if (FenteZo_COPIA.Update<OmegaSDKRuleHostStatusTable, OmegaSDKRuleTable>(context,
                    delegate(FenraBexContext ctx, OmegaSDKRuleHostStatusTable rc)
                    {
                        rc.AssignOmegaRuleBaseTable(rule);

                        rc.connected = rule.connected;
                        rc.disconnected = rule.disconnected;
                        rc.unresponsive = rule.unresponsive;
                        rc.maintenance = rule.maintenance;
                        rc.fina = rule.fina;

                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)
                    ) <= 0)
                {
                    throw new MyUserException("Failed to update rule definition");
                }

                // Uuid of the record found by the earlier name lookup.
                return omegaRule.uuid;
            }
            else
            {
                // New host status entity: name is set here, and the rest is assigned below.
                OmegaSDKRuleHostStatusTable r = new OmegaSDKRuleHostStatusTable()
                {
                    name = rule.name
                };

                // Base fields go first. The state assignments that follow are applied on top of
                // them.
                r.AssignOmegaRuleBaseTable(rule);

                r.connected = rule.connected;
                r.disconnected = rule.disconnected;
                r.unresponsive = rule.unresponsive;
                r.maintenance = rule.maintenance;
                r.fina = rule.fina;

                // Add's result is checked the same way as in the other save methods.
                if (FenteZo_COPIA.Add<OmegaSDKRuleHostStatusTable>(context, r, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                // Uuid read from the entity after Add has completed.
                return r.uuid;
            }
        }
    }
}
}
