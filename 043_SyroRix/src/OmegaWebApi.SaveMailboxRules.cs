/*
 * Writes six kinds of rule definitions from SDK rule objects into their matching database table
 * records, using the rule name as the lookup key. Each method opens its own database context for
 * the audited user, looks up any rule already stored under that name, and rejects a duplicate when
 * inserting or a stored rule of another type. It then either updates the stored row through a
 * callback or builds and adds a new row, and returns that row's Guid. Nothing is shared between
 * calls except the audit user passed in, and each context is disposed before the method returns.
 */
using System;
using log4net;
using TellaVo;
using RenvaVelMarshal;
using SolteRen;
using DrareVel;
using GarroLia;
using BrireVia;
using WeltaRo;
using CyriVio;
using WeltaRo.Models;
using OmegaDalCommon = CyriVio.RenvaVel_COPIA;
using RalriTor;

namespace SyroRix {
    public partial class OmegaWebApi {
        /// <summary>
        /// Saves a public-folder-database rule, which has no Mailbox field but carries Algorithm
        /// and FailIfNotMount. With insert true, an existing name is an error. With insert false,
        /// an existing row is updated, and a missing one is inserted. For example, insert=false
        /// with an unused name "R1" takes the else branch and creates R1.
        /// </summary>
        private Guid SaveInformationStoragePublicFolderDatabaseRule(OmegaSDKRuleInformationStoragePublicFolderDatabase rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ret;
            // The context is tied to the audit user, and every later Add and Update is also given
            // GetDbAuditUser(auditUser), so all writes in this call are recorded under the same
            // user.
            using (var ctx = OmegaDalCommon.GetDbContext(GetDbAuditUser(auditUser))) {
                OmegaSDKRuleTable old_rule;
                try {
                    // The lookup returns the base table type, or null when no rule has this name,
                    // so one query covers every rule type. Any exception it throws is rethrown
                    // unchanged to the caller.
                    old_rule = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
                } catch {
                    throw;
                }
                // The check runs before any write, so an insert request with a taken name leaves
                // the database untouched.
                if (insert && old_rule != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (old_rule != null) {
                    // A name held by a rule of another type, such as a quota rule, cannot be
                    // overwritten here. Without this check, the typed Update below would be asked
                    // to change a row of the wrong derived type.
                    if (!(old_rule is OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)) throw new MyUserException("Rule type does not match existing record");
                    // Update selects rows by name and runs the callback on each typed record. It
                    // returns a count, and zero or less is treated as failure. The field list here
                    // must stay the same as the one in the insert branch, or updated and newly
                    // inserted rules will hold different data.
                    if (OmegaDalCommon.Update<OmegaSDKRuleInformationStoragePublicFolderDatabaseTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) => {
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
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    // An update keeps the Guid of the stored row, so callers get the same
                    // identifier back every time they save a given name.
                    ret = old_rule.uuid;
                } else {
                    // Only the name is set in the initializer. The shared base fields come from
                    // AssignOmegaRuleBaseTable and the type-specific fields follow.
                    var rc = new OmegaSDKRuleInformationStoragePublicFolderDatabaseTable() {
                        name = rule.name
                    };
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
                    // Add reports how many records were written, so a result of zero or less means
                    // nothing was stored. The method throws in that case instead of returning an
                    // identifier.
                    if (OmegaDalCommon.Add(ctx, rc, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    // The Guid is read from the new record only after Add returns, so any value
                    // Add assigns to it is the one the caller receives.
                    ret = rc.uuid;
                }
                // ret is set on both branches. Every failure path throws, so a Guid is returned
                // only after a successful write.
                return ret;
            }
        }
        /// <summary>
        /// Saves a mailbox size-limit rule using the same flow. Its extra fields are Mailbox and
        /// IgnoreDisabledMB, and unlike the public-folder-database rule it has no Algorithm or
        /// FailIfNotMount.
        /// </summary>
        private Guid SaveMailboxSizeLimitRule(OmegaSDKRuleMailboxSizeLimit rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ret;
            using (var ctx = OmegaDalCommon.GetDbContext(GetDbAuditUser(auditUser))) {
                OmegaSDKRuleTable old_rule;
                try {
                    old_rule = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
                } catch {
                    throw;
                }
                if (insert && old_rule != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (old_rule != null) {
                    // The stored row must be a size-limit record. The same name stored as any
                    // other rule type stops the save here.
                    if (!(old_rule is OmegaSDKRuleMailboxSizeLimitTable)) throw new MyUserException("Rule type does not match existing record");
                    if (OmegaDalCommon.Update<OmegaSDKRuleMailboxSizeLimitTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.StorageGroup = rule.StorageGroup;
                        rc.Database = rule.Database;
                        // Mailbox is copied in both branches. A field added to the update callback
                        // but not to the insert block would be lost on first creation.
                        rc.Mailbox = rule.Mailbox;
                        rc.Exclude = rule.Exclude;
                        rc.UseAsRegExpr = rule.UseAsRegExpr;
                        rc.IgnoreDisabledMB = rule.IgnoreDisabledMB;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    // The update path returns the existing uuid, and the insert path returns the
                    // one on the newly added record.
                    ret = old_rule.uuid;
                } else {
                    // Creates a new size-limit row when no rule has this name. This happens for
                    // insert=true and also for insert=false.
                    var rc = new OmegaSDKRuleMailboxSizeLimitTable() {
                        name = rule.name
                    };
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.SavePredictorOnly = rule.SavePredictorOnly;
                    rc.Fina = rule.Fina;
                    rc.StorageGroup = rule.StorageGroup;
                    rc.Database = rule.Database;
                    rc.Mailbox = rule.Mailbox;
                    rc.Exclude = rule.Exclude;
                    rc.UseAsRegExpr = rule.UseAsRegExpr;
                    rc.IgnoreDisabledMB = rule.IgnoreDisabledMB;
                    if (OmegaDalCommon.Add(ctx, rc, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    ret = rc.uuid;
                }
                return ret;
            }
        }
        /// <summary>
        /// Saves a mailbox message-count rule. It copies the same fields as the size-limit rule but
        /// writes them to its own table type.
        /// </summary>
        private Guid SaveMailboxMessageCountRule(OmegaSDKRuleMailboxMessageCount rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ret;
            using (var ctx = OmegaDalCommon.GetDbContext(GetDbAuditUser(auditUser))) {
                OmegaSDKRuleTable old_rule;
                try {
                    old_rule = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
                } catch {
                    throw;
                }
                if (insert && old_rule != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (old_rule != null) {
                    // This type check keeps a message-count save from overwriting a size-limit or
                    // inactive-mailbox rule that has the same name.
                    if (!(old_rule is OmegaSDKRuleMailboxMessageCountTable)) throw new MyUserException("Rule type does not match existing record");
                    if (OmegaDalCommon.Update<OmegaSDKRuleMailboxMessageCountTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.StorageGroup = rule.StorageGroup;
                        rc.Database = rule.Database;
                        rc.Mailbox = rule.Mailbox;
                        rc.Exclude = rule.Exclude;
                        rc.UseAsRegExpr = rule.UseAsRegExpr;
                        rc.IgnoreDisabledMB = rule.IgnoreDisabledMB;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    ret = old_rule.uuid;
                } else {
                    // The new record gets its name here. Later rule lookups go through that name.
                    var rc = new OmegaSDKRuleMailboxMessageCountTable() {
                        name = rule.name
                    };
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.SavePredictorOnly = rule.SavePredictorOnly;
                    rc.Fina = rule.Fina;
                    rc.StorageGroup = rule.StorageGroup;
                    rc.Database = rule.Database;
                    rc.Mailbox = rule.Mailbox;
                    rc.Exclude = rule.Exclude;
                    rc.UseAsRegExpr = rule.UseAsRegExpr;
                    rc.IgnoreDisabledMB = rule.IgnoreDisabledMB;
                    if (OmegaDalCommon.Add(ctx, rc, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    ret = rc.uuid;
                }
                return ret;
            }
        }
        /// <summary>
        /// Saves an inactive-mailbox rule. It uses the same fields and steps as the message-count
        /// and size-limit rules, but writes to the inactive-mailbox table type.
        /// </summary>
        private Guid SaveMailboxInactiveMailboxRule(OmegaSDKRuleMailboxInactiveMailbox rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ret;
            using (var ctx = OmegaDalCommon.GetDbContext(GetDbAuditUser(auditUser))) {
                OmegaSDKRuleTable old_rule;
                try {
                    old_rule = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
                } catch {
                    throw;
                }
                if (insert && old_rule != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (old_rule != null) {
                    // The stored rule must already be an inactive-mailbox record. An
                    // inactive-mailbox-user record stored under the same name does not match,
                    // because the type check is against this exact table type.
                    if (!(old_rule is OmegaSDKRuleMailboxInactiveMailboxTable)) throw new MyUserException("Rule type does not match existing record");
                    if (OmegaDalCommon.Update<OmegaSDKRuleMailboxInactiveMailboxTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.StorageGroup = rule.StorageGroup;
                        rc.Database = rule.Database;
                        rc.Mailbox = rule.Mailbox;
                        rc.Exclude = rule.Exclude;
                        rc.UseAsRegExpr = rule.UseAsRegExpr;
                        rc.IgnoreDisabledMB = rule.IgnoreDisabledMB;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    ret = old_rule.uuid;
                } else {
                    // The insert path is reached whenever the name lookup returned null, whatever
                    // the insert flag says.
                    var rc = new OmegaSDKRuleMailboxInactiveMailboxTable() {
                        name = rule.name
                    };
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.SavePredictorOnly = rule.SavePredictorOnly;
                    rc.Fina = rule.Fina;
                    rc.StorageGroup = rule.StorageGroup;
                    rc.Database = rule.Database;
                    rc.Mailbox = rule.Mailbox;
                    rc.Exclude = rule.Exclude;
                    rc.UseAsRegExpr = rule.UseAsRegExpr;
                    rc.IgnoreDisabledMB = rule.IgnoreDisabledMB;
                    if (OmegaDalCommon.Add(ctx, rc, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    ret = rc.uuid;
                }
                return ret;
            }
        }
        /// <summary>
        /// Saves an inactive-mailbox-user rule. Its fields match the inactive-mailbox rule, but it
        /// is stored as a separate table type.
        /// </summary>
        private Guid SaveMailboxInactiveMailboxUserRule(OmegaSDKRuleMailboxInactiveMailboxUser rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ret;
            using (var ctx = OmegaDalCommon.GetDbContext(GetDbAuditUser(auditUser))) {
                OmegaSDKRuleTable old_rule;
                try {
                    old_rule = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
                } catch {
                    throw;
                }
                if (insert && old_rule != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (old_rule != null) {
                    // Rejects a name that is already used by the plain inactive-mailbox rule type
                    // or any other type.
                    if (!(old_rule is OmegaSDKRuleMailboxInactiveMailboxUserTable)) throw new MyUserException("Rule type does not match existing record");
                    if (OmegaDalCommon.Update<OmegaSDKRuleMailboxInactiveMailboxUserTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.StorageGroup = rule.StorageGroup;
                        rc.Database = rule.Database;
                        rc.Mailbox = rule.Mailbox;
                        rc.Exclude = rule.Exclude;
                        rc.UseAsRegExpr = rule.UseAsRegExpr;
                        rc.IgnoreDisabledMB = rule.IgnoreDisabledMB;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    ret = old_rule.uuid;
                } else {
                    // A new user-level inactive rule is created here when the name is unused.
                    var rc = new OmegaSDKRuleMailboxInactiveMailboxUserTable() {
                        name = rule.name
                    };
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.SavePredictorOnly = rule.SavePredictorOnly;
                    rc.Fina = rule.Fina;
                    rc.StorageGroup = rule.StorageGroup;
                    rc.Database = rule.Database;
                    rc.Mailbox = rule.Mailbox;
                    rc.Exclude = rule.Exclude;
                    rc.UseAsRegExpr = rule.UseAsRegExpr;
                    rc.IgnoreDisabledMB = rule.IgnoreDisabledMB;
                    if (OmegaDalCommon.Add(ctx, rc, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    ret = rc.uuid;
                }
                return ret;
            }
        }
        /// <summary>
        /// Saves a mailbox quota rule. It copies Mailbox and three quota thresholds, and it has no
        /// IgnoreDisabledMB field.
        /// </summary>
        private Guid SaveMailboxQuotaRule(OmegaSDKRuleMailboxQuota rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ret;
            using (var ctx = OmegaDalCommon.GetDbContext(GetDbAuditUser(auditUser))) {
                OmegaSDKRuleTable old_rule;
                try {
                    old_rule = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
                } catch {
                    throw;
                }
                if (insert && old_rule != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (old_rule != null) {
                    // A stored rule of any other type, for example a mailbox size-limit rule with
                    // this name, makes the quota save fail before anything is written.
                    if (!(old_rule is OmegaSDKRuleMailboxQuotaTable)) throw new MyUserException("Rule type does not match existing record");
                    if (OmegaDalCommon.Update<OmegaSDKRuleMailboxQuotaTable, OmegaSDKRuleTable>(ctx, (ctx1, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        rc.Fina = rule.Fina;
                        rc.StorageGroup = rule.StorageGroup;
                        rc.Database = rule.Database;
                        rc.Mailbox = rule.Mailbox;
                        rc.Exclude = rule.Exclude;
                        rc.UseAsRegExpr = rule.UseAsRegExpr;
                        // The three quota values are copied as given, and no ordering between them
                        // is checked here.
                        rc.IssueWarningQuota = rule.IssueWarningQuota;
                        rc.ProhibitSendQuota = rule.ProhibitSendQuota;
                        rc.ProhibitSendRecvQuota = rule.ProhibitSendRecvQuota;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    ret = old_rule.uuid;
                } else {
                    var rc = new OmegaSDKRuleMailboxQuotaTable() {
                        name = rule.name
                    };
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.SavePredictorOnly = rule.SavePredictorOnly;
                    rc.Fina = rule.Fina;
                    rc.StorageGroup = rule.StorageGroup;
                    rc.Database = rule.Database;
                    rc.Mailbox = rule.Mailbox;
                    rc.Exclude = rule.Exclude;
                    rc.UseAsRegExpr = rule.UseAsRegExpr;
                    // These quota fields must match the three set in the update callback, or a
                    // created rule and an updated rule will differ.
                    rc.IssueWarningQuota = rule.IssueWarningQuota;
                    rc.ProhibitSendQuota = rule.ProhibitSendQuota;
                    rc.ProhibitSendRecvQuota = rule.ProhibitSendRecvQuota;
                    // A failed insert throws here, and the using block still disposes the context.
                    if (OmegaDalCommon.Add(ctx, rc, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    ret = rc.uuid;
                }
                // Returns the existing rule's Guid after an update, or the new record's Guid after
                // an insert.
                return ret;
            }
        }
    }
}
