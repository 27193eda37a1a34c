/*
 * Saves seven kinds of rule by name. Each method opens a database context, looks up any stored
 * rule under rule.name, and either updates that record in place or inserts a new one. A duplicate
 * name is rejected when insert is true, and a stored record of a different rule kind is rejected
 * in every case. Updates pass a lambda to RenvaVel_COPIA.Update that applies the shared base
 * fields first and then the kind-specific ones. Inserts build the table object in the same order
 * and pass it to RenvaVel_COPIA.Add. A result of zero or less from either call raises
 * MyUserException; otherwise the rule's uuid is returned.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Web;
using System.Linq.Expressions;

using DrareVel;

using TellaVo;

using BrireVia;
using SolteRen;

using log4net;


using Newtonsoft.Json;

using System.Data.Entity;

using CyriVio;
using WeltaRo;

using WeltaRo.Models;
using RalriTor;
using RenvaVelMarshal;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// The insert flag only decides whether an existing name is an error. With insert false and
        /// no stored rule under the name, the insert branch still runs, so the call behaves as an
        /// upsert keyed by rule.name.
        /// </summary>
        private Guid SaveOutlookMAPIConnectivityRule(OmegaSDKRuleOutlookMAPIConnectivity rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRule;
                try
                {
                    // The lookup is called in static form on ctx and typed as the base table, so
                    // it may return any rule kind. The bare catch rethrows the exception
                    // unchanged.
                    existingRule = (SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name));
                }
                catch
                {
                    throw;
                }

                // Example: saving 'Q1' with insert true while 'Q1' is stored throws; the same call
                // with insert false updates the stored 'Q1'.
                if (insert && null != existingRule)
                    throw new MyUserException(String.Format("Duplicated rule name '{0}'", rule.name));

                if (null != existingRule)
                {
                    // A name owned by another kind of rule is refused, because the lambda below
                    // only sets OmegaSDKRuleOutlookMAPIConnectivityTable fields.
                    if (!(existingRule is OmegaSDKRuleOutlookMAPIConnectivityTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Alter the existing rule
                    if (RenvaVel_COPIA.Update<OmegaSDKRuleOutlookMAPIConnectivityTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) =>
                    {
                        // The record changed is the one matching the same name predicate as the
                        // lookup. Base fields go first, so the kind-specific assignments that
                        // follow win wherever they overlap; the lambda's own context parameter is
                        // not used.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.Identity = rule.Identity;
                        rc.Database = rule.Database;
                        rc.DomainController = rule.DomainController;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    else
                        return existingRule.uuid;
                }

                else
                {
                    // Add the new rule
                    OmegaSDKRuleOutlookMAPIConnectivityTable dbRule = new OmegaSDKRuleOutlookMAPIConnectivityTable()
                    {
                        name = rule.name
                    };

                    // The object is created with only its name. Base fields are assigned next and
                    // then the kind-specific fields, mirroring the update lambda so both paths
                    // store the same values for a given rule.
                    dbRule.AssignOmegaRuleBaseTable(rule);
                    dbRule.low = rule.low;
                    dbRule.medium = rule.medium;
                    dbRule.critical = rule.critical;
                    dbRule.SavePredictorOnly = rule.SavePredictorOnly;
                    dbRule.Fina = rule.Fina;
                    dbRule.Identity = rule.Identity;
                    dbRule.Database = rule.Database;
                    dbRule.DomainController = rule.DomainController;

                    // A count of zero or less from Add means the row was not stored; on success
                    // dbRule.uuid is read from the added object.
                    if (RenvaVel_COPIA.Add(ctx, dbRule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    else
                        return dbRule.uuid;
                }
            }
        }

        /// <summary>
        /// Uses the same insert-or-update flow as SaveOutlookMAPIConnectivityRule, with TrustAnySSL
        /// as the only field beyond the shared levels, SavePredictorOnly and Fina.
        /// </summary>
        private Guid SaveExchangeWebServiceRule(OmegaSDKRuleExchangeWebService rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRule;
                try
                {
                    existingRule = (SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name));
                }
                catch
                {
                    throw;
                }

                if (insert && null != existingRule)
                    throw new MyUserException(String.Format("Duplicated rule name '{0}'", rule.name));

                if (null != existingRule)
                {
                    // Rejects a name held by a different rule kind before any change is made to
                    // the record.
                    if (!(existingRule is OmegaSDKRuleExchangeWebServiceTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Alter the existing rule
                    if (RenvaVel_COPIA.Update<OmegaSDKRuleExchangeWebServiceTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) =>
                    {
                        // Base fields come first, then the three levels, SavePredictorOnly, Fina
                        // and TrustAnySSL; these later assignments override any overlap with the
                        // base.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.TrustAnySSL = rule.TrustAnySSL;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    else
                        return existingRule.uuid;
                }

                else
                {
                    // Add the new rule
                    OmegaSDKRuleExchangeWebServiceTable dbRule = new OmegaSDKRuleExchangeWebServiceTable()
                    {
                        name = rule.name
                    };

                    // Copies the same fields in the same order as the update lambda, so insert and
                    // update store identical values for a given rule.
                    dbRule.AssignOmegaRuleBaseTable(rule);
                    dbRule.low = rule.low;
                    dbRule.medium = rule.medium;
                    dbRule.critical = rule.critical;
                    dbRule.SavePredictorOnly = rule.SavePredictorOnly;
                    dbRule.Fina = rule.Fina;
                    dbRule.TrustAnySSL = rule.TrustAnySSL;

                    if (RenvaVel_COPIA.Add(ctx, dbRule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    else
                        return dbRule.uuid;
                }
            }
        }

        /// <summary>
        /// Uses the same flow for the smallest rule kind here: apart from the base fields only Fina
        /// is stored, with no level values.
        /// </summary>
        private Guid SaveExchangeBaselineServiceHealthRule(OmegaSDKRuleExchangeBaselineServiceHealth rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRule;
                try
                {
                    existingRule = (SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name));
                }
                catch
                {
                    throw;
                }

                if (insert && null != existingRule)
                    throw new MyUserException(String.Format("Duplicated rule name '{0}'", rule.name));

                if (null != existingRule)
                {
                    if (!(existingRule is OmegaSDKRuleExchangeBaselineServiceHealthTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Alter the existing rule
                    if (RenvaVel_COPIA.Update<OmegaSDKRuleExchangeBaselineServiceHealthTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) =>
                    {
                        // Only the base assignment and Fina touch the record, so any column
                        // neither of them sets keeps its stored value.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.Fina = rule.Fina;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    else
                        return existingRule.uuid;
                }

                else
                {
                    // Add the new rule
                    OmegaSDKRuleExchangeBaselineServiceHealthTable dbRule = new OmegaSDKRuleExchangeBaselineServiceHealthTable()
                    {
                        name = rule.name
                    };

                    // Uses the same two steps as the update lambda.
                    dbRule.AssignOmegaRuleBaseTable(rule);
                    dbRule.Fina = rule.Fina;

                    if (RenvaVel_COPIA.Add(ctx, dbRule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    else
                        return dbRule.uuid;
                }
            }
        }

        /// <summary>
        /// Uses the same flow for queue rules, which add Queue, FailRetry, Exclude and UseAsRegExpr
        /// to the shared levels, SavePredictorOnly and Fina.
        /// </summary>
        private Guid SaveExchangeTransportQueueRule(OmegaSDKRuleExchangeTransportQueue rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRule;
                try
                {
                    existingRule = (SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name));
                }
                catch
                {
                    throw;
                }

                if (insert && null != existingRule)
                    throw new MyUserException(String.Format("Duplicated rule name '{0}'", rule.name));

                if (null != existingRule)
                {
                    if (!(existingRule is OmegaSDKRuleExchangeTransportQueueTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Alter the existing rule
                    if (RenvaVel_COPIA.Update<OmegaSDKRuleExchangeTransportQueueTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) =>
                    {
                        // The assignments match the insert branch below field for field and in
                        // order, so either path leaves the same stored values.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.Queue = rule.Queue;
                        rc.FailRetry = rule.FailRetry;
                        rc.Exclude = rule.Exclude;
                        rc.UseAsRegExpr = rule.UseAsRegExpr;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    else
                        return existingRule.uuid;
                }

                else
                {
                    // Add the new rule
                    OmegaSDKRuleExchangeTransportQueueTable dbRule = new OmegaSDKRuleExchangeTransportQueueTable()
                    {
                        name = rule.name
                    };

                    dbRule.AssignOmegaRuleBaseTable(rule);
                    dbRule.low = rule.low;
                    dbRule.medium = rule.medium;
                    dbRule.critical = rule.critical;
                    dbRule.SavePredictorOnly = rule.SavePredictorOnly;
                    dbRule.Fina = rule.Fina;
                    dbRule.Queue = rule.Queue;
                    dbRule.FailRetry = rule.FailRetry;
                    dbRule.Exclude = rule.Exclude;
                    dbRule.UseAsRegExpr = rule.UseAsRegExpr;

                    // Failure is any count of zero or less; the new uuid is returned only after
                    // Add reports success.
                    if (RenvaVel_COPIA.Add(ctx, dbRule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    else
                        return dbRule.uuid;
                }
            }
        }

        /// <summary>
        /// Uses the same flow for connector rules. Unlike the queue rule, no low, medium, critical
        /// or SavePredictorOnly values are stored, only Fina, Type, Connector, Exclude and
        /// UseAsRegExpr beyond the base fields.
        /// </summary>
        private Guid SaveExchangeTransportConnectorRule(OmegaSDKRuleExchangeTransportConnector rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRule;
                try
                {
                    existingRule = (SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name));
                }
                catch
                {
                    throw;
                }

                if (insert && null != existingRule)
                    throw new MyUserException(String.Format("Duplicated rule name '{0}'", rule.name));

                if (null != existingRule)
                {
                    // Checked on every save that finds the name, whether or not insert is true.
                    if (!(existingRule is OmegaSDKRuleExchangeTransportConnectorTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Alter the existing rule
                    if (RenvaVel_COPIA.Update<OmegaSDKRuleExchangeTransportConnectorTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.Fina = rule.Fina;
                        rc.Type = rule.Type;
                        rc.Connector = rule.Connector;
                        rc.Exclude = rule.Exclude;
                        rc.UseAsRegExpr = rule.UseAsRegExpr;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    else
                        return existingRule.uuid;
                }

                else
                {
                    // Add the new rule
                    OmegaSDKRuleExchangeTransportConnectorTable dbRule = new OmegaSDKRuleExchangeTransportConnectorTable()
                    {
                        name = rule.name
                    };

                    // Mirrors the update lambda's assignments in the same order.
                    dbRule.AssignOmegaRuleBaseTable(rule);
                    dbRule.Fina = rule.Fina;
                    dbRule.Type = rule.Type;
                    dbRule.Connector = rule.Connector;
                    dbRule.Exclude = rule.Exclude;
                    dbRule.UseAsRegExpr = rule.UseAsRegExpr;

                    if (RenvaVel_COPIA.Add(ctx, dbRule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    else
                        return dbRule.uuid;
                }
            }
        }

        /// <summary>
        /// Uses the same flow for mailbox database rules, the widest kind here. Besides the shared
        /// levels, SavePredictorOnly and Fina, it stores StorageGroup, Database, Exclude,
        /// UseAsRegExpr, Algorithm and FailIfNotMount.
        /// </summary>
        private Guid SaveInformationStorageMailboxDatabaseRule(OmegaSDKRuleInformationStorageMailboxDatabase rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRule;
                try
                {
                    existingRule = (SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name));
                }
                catch
                {
                    throw;
                }

                if (insert && null != existingRule)
                    throw new MyUserException(String.Format("Duplicated rule name '{0}'", rule.name));

                if (null != existingRule)
                {
                    if (!(existingRule is OmegaSDKRuleInformationStorageMailboxDatabaseTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Alter the existing rule
                    if (RenvaVel_COPIA.Update<OmegaSDKRuleInformationStorageMailboxDatabaseTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) =>
                    {
                        // Every kind-specific field is reassigned from the input, so whatever the
                        // incoming rule holds, including default values, replaces the stored
                        // value.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.StorageGroup = rule.StorageGroup;
                        rc.Database = rule.Database;
                        rc.Exclude = rule.Exclude;
                        rc.UseAsRegExpr = rule.UseAsRegExpr;
                        rc.Algorithm = rule.Algorithm;
                        rc.FailIfNotMount = rule.FailIfNotMount;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    else
                        return existingRule.uuid;
                }

                else
                {
                    // Add the new rule
                    OmegaSDKRuleInformationStorageMailboxDatabaseTable dbRule = new OmegaSDKRuleInformationStorageMailboxDatabaseTable()
                    {
                        name = rule.name
                    };

                    // The insert path sets the same twelve fields after the base assignment as the
                    // update lambda does.
                    dbRule.AssignOmegaRuleBaseTable(rule);
                    dbRule.low = rule.low;
                    dbRule.medium = rule.medium;
                    dbRule.critical = rule.critical;
                    dbRule.SavePredictorOnly = rule.SavePredictorOnly;
                    dbRule.Fina = rule.Fina;
                    dbRule.StorageGroup = rule.StorageGroup;
                    dbRule.Database = rule.Database;
                    dbRule.Exclude = rule.Exclude;
                    dbRule.UseAsRegExpr = rule.UseAsRegExpr;
                    dbRule.Algorithm = rule.Algorithm;
                    dbRule.FailIfNotMount = rule.FailIfNotMount;

                    if (RenvaVel_COPIA.Add(ctx, dbRule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    else
                        return dbRule.uuid;
                }
            }
        }

        /// <summary>
        /// Uses the same flow for mailbox database status rules, which store only the base fields
        /// and extra.
        /// </summary>
        private Guid SaveInformationStorageMailboxDatabaseStatusRule(OmegaSDKRuleInformationStorageMailboxDatabaseStatus rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (WeltaRoContext ctx = RenvaVel_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRule;
                try
                {
                    existingRule = (SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name));
                }
                catch
                {
                    throw;
                }

                if (insert && null != existingRule)
                    throw new MyUserException(String.Format("Duplicated rule name '{0}'", rule.name));

                if (null != existingRule)
                {
                    if (!(existingRule is OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Alter the existing rule
                    if (RenvaVel_COPIA.Update<OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) =>
                    {
                        // The update touches just the base fields and extra; the record to change
                        // is chosen by the rule name.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.extra = rule.extra;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    else
                        return existingRule.uuid;
                }

                else
                {
                    // Add the new rule
                    OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable dbRule = new OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable()
                    {
                        name = rule.name
                    };

                    dbRule.AssignOmegaRuleBaseTable(rule);
                    dbRule.extra = rule.extra;

                    // A count of zero or less from Add raises the insert error; otherwise the new
                    // record's uuid is returned.
                    if (RenvaVel_COPIA.Add(ctx, dbRule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    else
                        return dbRule.uuid;
                }
            }
        }

    }
}
