/*
 * Copies a stored monitoring rule under a new name and returns the identifier of the saved copy.
 * Copy opens one database context, loads the source rule by name and reports its identifier
 * through an out parameter. It then tests the rule's runtime type against a fixed chain of table
 * classes. The first match builds a new object of that same class with the type-specific fields,
 * copies the common base fields, copies any child rows, and saves it through the context. Every
 * branch ends in the same save-and-check path, and a type outside the chain is rejected before
 * anything is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using RalriTor;
using TellaVo;
using GarroLia;
using System.Data.Entity.Infrastructure;
using System.Data;
using log4net;
using Newtonsoft.Json;
using RenvaVelMarshal;
using CyriVio;
using WeltaRo;
using WeltaRo.Models;
using System.Net.NetworkInformation;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Returns the uuid of the new rule; old_uuid gets the source rule's uuid. Throws
        /// MyUserException when old_name is not found, when the source type has no branch below, or
        /// when the insert reports no rows. The context is created inside a using block, so it is
        /// disposed on every path, including each of these throws. new_name is passed through as
        /// given; the only lookup here is on old_name.
        /// </summary>
        public Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
        {
            //
            //  Make a copy of an existing rule
            //
            using (var dbContext = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // Holds the value returned by dbContext.Add in whichever branch runs; the shared
                // check near the end reads it. The final else throws, so the compiler sees it
                // assigned on every path that reaches that check.
                int count;
                // Read from the new entity just after Add returns, so the caller gets whatever
                // uuid the entity holds once the insert has run.
                Guid return_uuid;

                //
                //  Check if rule already exists
                //
                var rule = dbContext.GetRuleByName(old_name);

                // A lookup that finds nothing yields null here, and the name is formatted into the
                // error message. Nothing has been written at this point, so failing here leaves
                // the database unchanged.
                if (rule == null)
                    throw new MyUserException("Could not find rule definition ({0})", old_name);

                // Set before any branch, so it is filled even if a later step throws. A caller
                // only sees it on a normal return, because a thrown exception ends the call.
                old_uuid = rule.uuid;

                //
                //  Process Rule by Type
                //
                if (rule is OmegaSDKRuleServiceTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleServiceTable newRule = new OmegaSDKRuleServiceTable
                    {
                        name = new_name,

                        stalled = ((OmegaSDKRuleServiceTable)rule).stalled,
                        installed = ((OmegaSDKRuleServiceTable)rule).installed,
                        not_installed = ((OmegaSDKRuleServiceTable)rule).not_installed,
                        running = ((OmegaSDKRuleServiceTable)rule).running,
                        stopped = ((OmegaSDKRuleServiceTable)rule).stopped,
                        paused = ((OmegaSDKRuleServiceTable)rule).paused,
                        start_pending = ((OmegaSDKRuleServiceTable)rule).start_pending,
                        stop_pending = ((OmegaSDKRuleServiceTable)rule).stop_pending,
                        continue_pending = ((OmegaSDKRuleServiceTable)rule).continue_pending,
                        pause_pending = ((OmegaSDKRuleServiceTable)rule).pause_pending,
                        method = ((OmegaSDKRuleServiceTable)rule).method,
                        action = ((OmegaSDKRuleServiceTable)rule).action,
                        fire_even_corrected = ((OmegaSDKRuleServiceTable)rule).fire_even_corrected,
                        fire_individual = ((OmegaSDKRuleServiceTable)rule).fire_individual,
                        fina = ((OmegaSDKRuleServiceTable)rule).fina,

                        ignore_disabled = ((OmegaSDKRuleServiceTable)rule).ignore_disabled
                    };
                    // Copies the fields shared by every rule type from the source onto the new
                    // object. It runs after the object initializer, so any field it sets wins over
                    // a value set there. If it writes name, the copy would not keep new_name. The
                    // same call, in the same position, appears in every branch.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    //
                    //  One Services
                    //
                    if (((OmegaSDKRuleServiceTable)rule).omegasdkruleoneservices != null)
                    {
                        // A fresh list is made only when the source has one. When the source list
                        // is null, the new rule keeps whatever its constructor gave that property.
                        // An empty source list gives an empty new list.
                        newRule.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();

                        // Children are added sorted by display_name. For example, source entries
                        // "Spooler" then "Alerter" are added as "Alerter", "Spooler". ToList takes
                        // a snapshot of the sorted sequence before the loop adds to the new rule's
                        // separate list.
                        foreach (var one in ((OmegaSDKRuleServiceTable)rule).omegasdkruleoneservices.OrderBy(m => m.display_name).ToList())
                        {
                            // Each child is a new object with only these four properties copied.
                            // Any key or link property keeps the new object's default, so the
                            // source's child rows are not shared with the copy.
                            newRule.omegasdkruleoneservices.Add(new OmegaSDKRuleOneServiceTable()
                            {
                                display_name = one.display_name,
                                service_name = one.service_name,
                                use_regexp = one.use_regexp,
                                use_macro = one.use_macro
                            });
                        }
                    }

                    // Saves the new rule together with any child objects attached to it. A fresh
                    // audit user is built from auditUser for this call, separate from the one
                    // passed when the context was opened.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // uuid is read only after Add, so any value Add assigns to it is what Copy
                    // returns.
                    return_uuid = newRule.uuid;

                }
                else if (rule is OmegaSDKRulePerfTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRulePerfTable newRule = new OmegaSDKRulePerfTable
                    {
                        name = new_name,

                        rule_option = ((OmegaSDKRulePerfTable)rule).rule_option,
                        method = ((OmegaSDKRulePerfTable)rule).method,
                        perf_object = ((OmegaSDKRulePerfTable)rule).perf_object,
                        perf_counter = ((OmegaSDKRulePerfTable)rule).perf_counter,
                        perf_instance_include = ((OmegaSDKRulePerfTable)rule).perf_instance_include,
                        perf_instance = ((OmegaSDKRulePerfTable)rule).perf_instance,
                        instance_use_regexp = ((OmegaSDKRulePerfTable)rule).instance_use_regexp,
                        algorithm = ((OmegaSDKRulePerfTable)rule).algorithm,
                        calculation = ((OmegaSDKRulePerfTable)rule).calculation,
                        delta_interval = ((OmegaSDKRulePerfTable)rule).delta_interval,
                        scale = ((OmegaSDKRulePerfTable)rule).scale,
                        compare = ((OmegaSDKRulePerfTable)rule).compare,
                        value_1 = ((OmegaSDKRulePerfTable)rule).value_1,
                        value_2 = ((OmegaSDKRulePerfTable)rule).value_2,
                        acceptable_operation = ((OmegaSDKRulePerfTable)rule).acceptable_operation,
                        approaching_limit = ((OmegaSDKRulePerfTable)rule).approaching_limit,
                        at_limit = ((OmegaSDKRulePerfTable)rule).at_limit,
                        exceed_limit = ((OmegaSDKRulePerfTable)rule).exceed_limit,
                        major_overload = ((OmegaSDKRulePerfTable)rule).major_overload,
                        continue_check = ((OmegaSDKRulePerfTable)rule).continue_check,
                        subrule_logic = ((OmegaSDKRulePerfTable)rule).subrule_logic,
                        fire_individual = ((OmegaSDKRulePerfTable)rule).fire_individual,
                        fina = ((OmegaSDKRulePerfTable)rule).fina,
                        match_instance = ((OmegaSDKRulePerfTable)rule).match_instance,
                        save_prd_only = ((OmegaSDKRulePerfTable)rule).save_prd_only,
                        volume_label_condition = ((OmegaSDKRulePerfTable)rule).volume_label_condition,
                        volume_label_value = ((OmegaSDKRulePerfTable)rule).volume_label_value,
                        volume_label_match_case = ((OmegaSDKRulePerfTable)rule).volume_label_match_case,
                        volume_label_match_whole_word = ((OmegaSDKRulePerfTable)rule).volume_label_match_whole_word
                    };
                    // Base fields are copied after the perf-specific initializer, with the same
                    // override order as the service branch.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Counters are copied only when the source list is non-null. Otherwise the new
                    // rule's property keeps its constructor value.
                    if (((OmegaSDKRulePerfTable)rule).omegasdkruleonecounters != null)
                    {
                        // The new counter list belongs only to the copy. Adding to it does not
                        // touch the source rule's list.
                        newRule.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();

                        // Counters are added in ascending rank order. For example, ranks 3, 1, 2
                        // are added as 1, 2, 3. The rank values themselves are copied unchanged,
                        // so the copy keeps the same numbering, gaps included.
                        foreach (var one in ((OmegaSDKRulePerfTable)rule).omegasdkruleonecounters.OrderBy(m => m.rank).ToList())
                        {
                            // The formula and var_name of each counter are copied along with the
                            // counter settings, so the copy's sub-rules match the source entry for
                            // entry. No key or parent link is copied.
                            newRule.omegasdkruleonecounters.Add(new OmegaSDKRuleOneCounterTable()
                            {
                                rank = one.rank,
                                subrule_type = one.subrule_type,
                                formula = one.formula,
                                perf_object = one.perf_object,
                                perf_counter = one.perf_counter,
                                perf_instance_include = one.perf_instance_include,
                                perf_instance = one.perf_instance,
                                instance_use_regexp = one.instance_use_regexp,
                                algorithm = one.algorithm,
                                calculation = one.calculation,
                                delta_interval = one.delta_interval,
                                scale = one.scale,
                                compare = one.compare,
                                value_1 = one.value_1,
                                value_2 = one.value_2,
                                var_name = one.var_name,
                            });
                        }
                    }

                    // Saves the perf rule and its counters with its own audit user value. The
                    // return value goes through the same positive-count check as every other
                    // branch.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Returned to the caller once the count check passes.
                    return_uuid = newRule.uuid;

                }
                else if (rule is OmegaSDKRulePSTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRulePSTable newRule = new OmegaSDKRulePSTable
                    {
                        name = new_name,

                        timeout = ((OmegaSDKRulePSTable)rule).timeout,
                        broken_if_timeout = ((OmegaSDKRulePSTable)rule).broken_if_timeout,
                        script = ((OmegaSDKRulePSTable)rule).script
                    };
                    // Shared base fields for the script rule are copied after timeout,
                    // broken_if_timeout and script are set.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Parameters are copied only when the source has a list. An empty list is
                    // copied as an empty list.
                    if (((OmegaSDKRulePSTable)rule).omegasdkrulepsparams != null)
                    {
                        // A new list is made for the copy, so the two rules never share parameter
                        // collections.
                        newRule.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();

                        // Unlike services and counters, parameters are not sorted. They are added
                        // in whatever order the source collection enumerates them.
                        foreach (var one in ((OmegaSDKRulePSTable)rule).omegasdkrulepsparams)
                        {
                            // Only name, value and type are carried over. Each parameter is a new
                            // object with no identity taken from the source row.
                            newRule.omegasdkrulepsparams.Add(new OmegaSDKRulePSParamTable()
                            {
                                name = one.name,
                                value = one.value,
                                type = one.type
                            });
                        }
                    }

                    // Saves the script rule together with its parameter objects.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // The uuid read after the save becomes the method's result.
                    return_uuid = newRule.uuid;

                }
                else if (rule is OmegaSDKRuleMailFlowTestTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleMailFlowTestTable newRule = new OmegaSDKRuleMailFlowTestTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleMailFlowTestTable)rule).low,
                        medium = ((OmegaSDKRuleMailFlowTestTable)rule).medium,
                        critical = ((OmegaSDKRuleMailFlowTestTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleMailFlowTestTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleMailFlowTestTable)rule).Fina,
                        SendTo = ((OmegaSDKRuleMailFlowTestTable)rule).SendTo,
                        Target = ((OmegaSDKRuleMailFlowTestTable)rule).Target,
                    };
                    // This family has no child collection, so the base copy is the last step
                    // before the save. low, medium, critical, SavePredictorOnly and Fina are set
                    // by name in each such branch, because each class is a separate type here.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the mail-flow rule under new_name, with the same audit handling as the
                    // other branches.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // The result is taken from the new entity, not from the source rule, whose
                    // uuid went out through old_uuid.
                    return_uuid = newRule.uuid;

                }
                else if (rule is OmegaSDKRuleOutlookMAPIConnectivityTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleOutlookMAPIConnectivityTable newRule = new OmegaSDKRuleOutlookMAPIConnectivityTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleOutlookMAPIConnectivityTable)rule).low,
                        medium = ((OmegaSDKRuleOutlookMAPIConnectivityTable)rule).medium,
                        critical = ((OmegaSDKRuleOutlookMAPIConnectivityTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleOutlookMAPIConnectivityTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleOutlookMAPIConnectivityTable)rule).Fina,
                        Identity = ((OmegaSDKRuleOutlookMAPIConnectivityTable)rule).Identity,
                        Database = ((OmegaSDKRuleOutlookMAPIConnectivityTable)rule).Database,
                        DomainController = ((OmegaSDKRuleOutlookMAPIConnectivityTable)rule).DomainController,
                    };
                    // Identity, Database and DomainController are copied before this call, so the
                    // base copy can overwrite any of them it also sets.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the connectivity rule. There are no child rows to attach.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // The uuid is read after the save, as in the other branches.
                    return_uuid = newRule.uuid;

                }
                else if (rule is OmegaSDKRuleExchangeWebServiceTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleExchangeWebServiceTable newRule = new OmegaSDKRuleExchangeWebServiceTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleExchangeWebServiceTable)rule).low,
                        medium = ((OmegaSDKRuleExchangeWebServiceTable)rule).medium,
                        critical = ((OmegaSDKRuleExchangeWebServiceTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleExchangeWebServiceTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleExchangeWebServiceTable)rule).Fina,
                        TrustAnySSL = ((OmegaSDKRuleExchangeWebServiceTable)rule).TrustAnySSL,

                    };
                    // Only the severity fields, SavePredictorOnly, Fina and TrustAnySSL are set
                    // for this type before the base copy. Any other property comes from the
                    // constructor or from the base copy.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the web service rule with a freshly built audit user.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // The uuid is read here and goes through the shared count check.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleExchangeBaselineServiceHealthTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleExchangeBaselineServiceHealthTable newRule = new OmegaSDKRuleExchangeBaselineServiceHealthTable
                    {
                        name = new_name,
                        Fina = ((OmegaSDKRuleExchangeBaselineServiceHealthTable)rule).Fina,
                    };
                    // This type sets only name and Fina before the base copy. Everything else it
                    // carries over comes from CopyOmegaRuleBaseTable.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the baseline health rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Same result handling as every other branch.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleExchangeTransportQueueTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleExchangeTransportQueueTable newRule = new OmegaSDKRuleExchangeTransportQueueTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleExchangeTransportQueueTable)rule).low,
                        medium = ((OmegaSDKRuleExchangeTransportQueueTable)rule).medium,
                        critical = ((OmegaSDKRuleExchangeTransportQueueTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleExchangeTransportQueueTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleExchangeTransportQueueTable)rule).Fina,

                        Queue = ((OmegaSDKRuleExchangeTransportQueueTable)rule).Queue,
                        FailRetry = ((OmegaSDKRuleExchangeTransportQueueTable)rule).FailRetry,
                        Exclude = ((OmegaSDKRuleExchangeTransportQueueTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleExchangeTransportQueueTable)rule).UseAsRegExpr,

                    };
                    // Queue, FailRetry, Exclude and UseAsRegExpr are copied before this, so the
                    // copy filters queues the same way as the source.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the transport queue rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Returned after the shared check.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleExchangeTransportConnectorTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleExchangeTransportConnectorTable newRule = new OmegaSDKRuleExchangeTransportConnectorTable
                    {
                        name = new_name,
                        Fina = ((OmegaSDKRuleExchangeTransportConnectorTable)rule).Fina,

                        Type = ((OmegaSDKRuleExchangeTransportConnectorTable)rule).Type,
                        Connector = ((OmegaSDKRuleExchangeTransportConnectorTable)rule).Connector,
                        Exclude = ((OmegaSDKRuleExchangeTransportConnectorTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleExchangeTransportConnectorTable)rule).UseAsRegExpr,

                    };
                    // The connector rule sets Fina but none of low, medium, critical or
                    // SavePredictorOnly here. Any of those it has must come from the base copy or
                    // the constructor.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the connector rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // The uuid is read after the insert.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleInformationStorageMailboxDatabaseTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleInformationStorageMailboxDatabaseTable newRule = new OmegaSDKRuleInformationStorageMailboxDatabaseTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).low,
                        medium = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).medium,
                        critical = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).Fina,

                        StorageGroup = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).StorageGroup,
                        Database = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).Database,
                        Exclude = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).UseAsRegExpr,
                        Algorithm = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).Algorithm,
                        FailIfNotMount = ((OmegaSDKRuleInformationStorageMailboxDatabaseTable)rule).FailIfNotMount,

                    };
                    // The mailbox and public folder database branches set the same list of
                    // properties. Each needs its own branch because the is-test and the casts name
                    // a specific class.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the mailbox database rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Same result handling as the branches above.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable newRule = new OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable
                    {
                        name = new_name,

                        extra = ((OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable)rule).extra,

                    };
                    // Apart from name, extra is the only field set for this status rule before the
                    // base copy.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the status rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // The uuid of the copy is returned to the caller.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleInformationStoragePublicFolderDatabaseTable newRule = new OmegaSDKRuleInformationStoragePublicFolderDatabaseTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).low,
                        medium = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).medium,
                        critical = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).Fina,

                        StorageGroup = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).StorageGroup,
                        Database = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).Database,
                        Exclude = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).UseAsRegExpr,
                        Algorithm = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).Algorithm,
                        FailIfNotMount = ((OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)rule).FailIfNotMount,

                    };
                    // Base fields are copied last, after StorageGroup, Database, Exclude,
                    // UseAsRegExpr, Algorithm and FailIfNotMount.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the public folder database rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Read after the save, as in every branch.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleMailboxSizeLimitTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleMailboxSizeLimitTable newRule = new OmegaSDKRuleMailboxSizeLimitTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleMailboxSizeLimitTable)rule).low,
                        medium = ((OmegaSDKRuleMailboxSizeLimitTable)rule).medium,
                        critical = ((OmegaSDKRuleMailboxSizeLimitTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleMailboxSizeLimitTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleMailboxSizeLimitTable)rule).Fina,

                        StorageGroup = ((OmegaSDKRuleMailboxSizeLimitTable)rule).StorageGroup,
                        Database = ((OmegaSDKRuleMailboxSizeLimitTable)rule).Database,
                        Mailbox = ((OmegaSDKRuleMailboxSizeLimitTable)rule).Mailbox,
                        Exclude = ((OmegaSDKRuleMailboxSizeLimitTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleMailboxSizeLimitTable)rule).UseAsRegExpr,
                        IgnoreDisabledMB = ((OmegaSDKRuleMailboxSizeLimitTable)rule).IgnoreDisabledMB

                    };
                    // The mailbox size, message count and both inactive-mailbox branches copy the
                    // same property list, IgnoreDisabledMB included, before this call.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the size limit rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Same result handling.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleMailboxMessageCountTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleMailboxMessageCountTable newRule = new OmegaSDKRuleMailboxMessageCountTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleMailboxMessageCountTable)rule).low,
                        medium = ((OmegaSDKRuleMailboxMessageCountTable)rule).medium,
                        critical = ((OmegaSDKRuleMailboxMessageCountTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleMailboxMessageCountTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleMailboxMessageCountTable)rule).Fina,

                        StorageGroup = ((OmegaSDKRuleMailboxMessageCountTable)rule).StorageGroup,
                        Database = ((OmegaSDKRuleMailboxMessageCountTable)rule).Database,
                        Mailbox = ((OmegaSDKRuleMailboxMessageCountTable)rule).Mailbox,
                        Exclude = ((OmegaSDKRuleMailboxMessageCountTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleMailboxMessageCountTable)rule).UseAsRegExpr,
                        IgnoreDisabledMB = ((OmegaSDKRuleMailboxMessageCountTable)rule).IgnoreDisabledMB

                    };
                    // Same property set as the size limit branch, applied to the message count
                    // class.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the message count rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // The uuid goes through the shared count check before it is returned.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleMailboxInactiveMailboxTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleMailboxInactiveMailboxTable newRule = new OmegaSDKRuleMailboxInactiveMailboxTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).low,
                        medium = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).medium,
                        critical = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).Fina,

                        StorageGroup = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).StorageGroup,
                        Database = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).Database,
                        Mailbox = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).Mailbox,
                        Exclude = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).UseAsRegExpr,
                        IgnoreDisabledMB = ((OmegaSDKRuleMailboxInactiveMailboxTable)rule).IgnoreDisabledMB

                    };
                    // The is-tests run top to bottom and the first match wins. If one table class
                    // derived from another, a rule would take the branch that appears first.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the inactive mailbox rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Read after the insert.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleMailboxInactiveMailboxUserTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleMailboxInactiveMailboxUserTable newRule = new OmegaSDKRuleMailboxInactiveMailboxUserTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).low,
                        medium = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).medium,
                        critical = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).Fina,

                        StorageGroup = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).StorageGroup,
                        Database = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).Database,
                        Mailbox = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).Mailbox,
                        Exclude = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).UseAsRegExpr,
                        IgnoreDisabledMB = ((OmegaSDKRuleMailboxInactiveMailboxUserTable)rule).IgnoreDisabledMB

                    };
                    // The user variant repeats the inactive mailbox property list on its own
                    // class.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the inactive mailbox user rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Same result handling.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleMailboxQuotaTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleMailboxQuotaTable newRule = new OmegaSDKRuleMailboxQuotaTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleMailboxQuotaTable)rule).low,
                        medium = ((OmegaSDKRuleMailboxQuotaTable)rule).medium,
                        critical = ((OmegaSDKRuleMailboxQuotaTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleMailboxQuotaTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleMailboxQuotaTable)rule).Fina,

                        StorageGroup = ((OmegaSDKRuleMailboxQuotaTable)rule).StorageGroup,
                        Database = ((OmegaSDKRuleMailboxQuotaTable)rule).Database,
                        Mailbox = ((OmegaSDKRuleMailboxQuotaTable)rule).Mailbox,
                        Exclude = ((OmegaSDKRuleMailboxQuotaTable)rule).Exclude,
                        UseAsRegExpr = ((OmegaSDKRuleMailboxQuotaTable)rule).UseAsRegExpr,

                        IssueWarningQuota = ((OmegaSDKRuleMailboxQuotaTable)rule).IssueWarningQuota,
                        ProhibitSendQuota = ((OmegaSDKRuleMailboxQuotaTable)rule).ProhibitSendQuota,
                        ProhibitSendRecvQuota = ((OmegaSDKRuleMailboxQuotaTable)rule).ProhibitSendRecvQuota,

                    };
                    // The three quota fields are copied alongside the mailbox selection fields.
                    // Unlike the other mailbox branches, this one sets no IgnoreDisabledMB.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the quota rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Returned after the shared check.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleSMTPProtocolTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleSMTPProtocolTable newRule = new OmegaSDKRuleSMTPProtocolTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleSMTPProtocolTable)rule).low,
                        medium = ((OmegaSDKRuleSMTPProtocolTable)rule).medium,
                        critical = ((OmegaSDKRuleSMTPProtocolTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleSMTPProtocolTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleSMTPProtocolTable)rule).Fina,

                        Logon = ((OmegaSDKRuleSMTPProtocolTable)rule).Logon,
                        Password = ((OmegaSDKRuleSMTPProtocolTable)rule).Password,
                        Port = ((OmegaSDKRuleSMTPProtocolTable)rule).Port,
                        AuthMode = ((OmegaSDKRuleSMTPProtocolTable)rule).AuthMode,
                        SSLMode = ((OmegaSDKRuleSMTPProtocolTable)rule).SSLMode,
                        Helo = ((OmegaSDKRuleSMTPProtocolTable)rule).Helo,
                        AllowUseExtension = ((OmegaSDKRuleSMTPProtocolTable)rule).AllowUseExtension

                    };
                    // The copy gets the same stored Logon and Password values as the source, plus
                    // port, auth, SSL, Helo and extension settings.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the SMTP rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Read after the insert.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRulePOPProtocolTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRulePOPProtocolTable newRule = new OmegaSDKRulePOPProtocolTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRulePOPProtocolTable)rule).low,
                        medium = ((OmegaSDKRulePOPProtocolTable)rule).medium,
                        critical = ((OmegaSDKRulePOPProtocolTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRulePOPProtocolTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRulePOPProtocolTable)rule).Fina,

                        Logon = ((OmegaSDKRulePOPProtocolTable)rule).Logon,
                        Password = ((OmegaSDKRulePOPProtocolTable)rule).Password,
                        Port = ((OmegaSDKRulePOPProtocolTable)rule).Port,
                        AuthMode = ((OmegaSDKRulePOPProtocolTable)rule).AuthMode,
                        SSLMode = ((OmegaSDKRulePOPProtocolTable)rule).SSLMode

                    };
                    // The POP branch copies the same connection fields as SMTP, except Helo and
                    // AllowUseExtension.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the POP rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // Same result handling.
                    return_uuid = newRule.uuid;


                }
                else if (rule is OmegaSDKRuleIMAPProtocolTable)
                {
                    //
                    //  Create rule basic object value
                    //
                    OmegaSDKRuleIMAPProtocolTable newRule = new OmegaSDKRuleIMAPProtocolTable
                    {
                        name = new_name,

                        low = ((OmegaSDKRuleIMAPProtocolTable)rule).low,
                        medium = ((OmegaSDKRuleIMAPProtocolTable)rule).medium,
                        critical = ((OmegaSDKRuleIMAPProtocolTable)rule).critical,
                        SavePredictorOnly = ((OmegaSDKRuleIMAPProtocolTable)rule).SavePredictorOnly,
                        Fina = ((OmegaSDKRuleIMAPProtocolTable)rule).Fina,

                        Logon = ((OmegaSDKRuleIMAPProtocolTable)rule).Logon,
                        Password = ((OmegaSDKRuleIMAPProtocolTable)rule).Password,
                        Port = ((OmegaSDKRuleIMAPProtocolTable)rule).Port,
                        AuthMode = ((OmegaSDKRuleIMAPProtocolTable)rule).AuthMode,
                        SSLMode = ((OmegaSDKRuleIMAPProtocolTable)rule).SSLMode,
                        Mailbox = ((OmegaSDKRuleIMAPProtocolTable)rule).Mailbox,

                    };
                    // IMAP adds Mailbox to the connection fields the POP branch copies.
                    SDKRuleBaseMarshalExtension.CopyOmegaRuleBaseTable(newRule, rule);

                    // Saves the IMAP rule.
                    count = dbContext.Add(newRule, GetDbAuditUser(auditUser));
                    // The last typed branch. Its uuid is read after the insert, like the others.
                    return_uuid = newRule.uuid;


                }
                else
                {
                    // Reached when the source rule matches none of the classes tested above. The
                    // throw comes before any Add, so nothing is inserted for such a rule.
                    throw new MyUserException("Not implemented");
                }

                // Any positive count passes. Zero or a negative value makes the call fail with a
                // user error even though a uuid was already read, so the caller never receives
                // that uuid.
                if (count <= 0)
                    throw new MyUserException("Failed to insert record");

                // Returned only when the insert reported at least one row. The context is disposed
                // as the using block exits.
                return return_uuid;
            }
        }
    }
}
