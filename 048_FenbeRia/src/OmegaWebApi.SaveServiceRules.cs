/*
 * Saves rule definitions of five kinds by inserting a new record or updating the record that
 * already has the rule's name, moves single rules between folder groups, and renames whole groups
 * with one SQL statement. Each save method opens its own context, looks the name up across all
 * rule kinds, rejects a duplicate when inserting and a kind mismatch when updating, then copies
 * the shared base fields through AssignOmegaRuleBaseTable plus the kind-specific fields. The Guid
 * it returns is the existing record's uuid after an update, or the new entity's uuid after an
 * insert. GetJsonStreamReader opens a JSON resource from a folder beside the assembly, or from an
 * embedded resource when no such file exists.
 */
using System;
using System.IO;
using System.Reflection;
using System.Data.Entity;

using log4net;

using DrareVel;
using GarroLia;
using TellaVo;
using SelveLor;

using BrireVia;
using WelriNia;

using RalriTor;
using IxsaTo;
using PriveRa.Models;

using Newtonsoft.Json;

namespace FenbeRia
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Rules

        /// <summary>
        /// With insert true, an existing name is an error. With insert false, the method works as
        /// an upsert: it updates the record with that name, or inserts one if none exists.
        /// </summary>
        private Guid SaveMailboxInactiveRule(OmegaSDKRuleMailboxInactive rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context is built with the caller's audit user, and the same audit user is passed
            // again to Update and Add below.
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_existing;
                // GetRuleByName returns the base OmegaSDKRuleTable, so the match can be a rule of
                // any kind. A name therefore identifies one rule across all kinds, not just within
                // this kind.
                try { rule_existing = ctx.GetRuleByName(rule.name); }
                catch { throw; }

                // This check only applies when insert is true. An update call that finds the name
                // goes on to the type check instead.
                if (insert && rule_existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (rule_existing != null)
                {
                    // Stops an update from overwriting a rule of another kind that has the same
                    // name, for example a message-center rule that shares its name with the
                    // incoming mailbox-inactive rule.
                    if (!(rule_existing is OmegaSDKRuleMailboxInactiveTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Update runs the lambda on the records that match the name predicate. A
                    // result of zero or less counts as failure and raises a user exception, so
                    // nothing is reported as saved when no row changed.
                    if (ctx.Update<OmegaSDKRuleMailboxInactiveTable, OmegaSDKRuleTable>((dbContext, rc) =>
                    {
                        // The shared base fields are assigned first and the kind-specific fields
                        // after them. A field that both steps set ends up with the kind-specific
                        // value.
                        rc.AssignOmegaRuleBaseTable(rule);

                        // MailboxInAcive - Fields

                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                        rc.mailbox_include = rule.mailbox_include;
                        rc.mailbox = rule.mailbox;
                        rc.mailbox_use_regexp = rule.mailbox_use_regexp;
                        rc.exclude_inactive = rule.exclude_inactive;
                        rc.fire_individual = rule.fire_individual;
                        rc.fina = rule.fina;
                    }, e => e.name == rule.name, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to update rule definition");

                    // The uuid comes from the record read before the update, and the lambda never
                    // assigns uuid, so it is the same identifier the caller already had.
                    return rule_existing.uuid;
                }
                else
                {
                    // The name and kind-specific fields go into the initializer. The base fields
                    // are applied afterwards by AssignOmegaRuleBaseTable, so any base field it
                    // sets replaces a value given here.
                    var new_rule = new OmegaSDKRuleMailboxInactiveTable
                    {
                        name = rule.name,

                        // MailboxInactiveTable - Fields

                        acceptable_operation = rule.acceptable_operation,
                        approaching_limit = rule.approaching_limit,
                        at_limit = rule.at_limit,
                        exceed_limit = rule.exceed_limit,
                        major_overload = rule.major_overload,
                        mailbox_include = rule.mailbox_include,
                        mailbox = rule.mailbox,
                        mailbox_use_regexp = rule.mailbox_use_regexp,
                        exclude_inactive = rule.exclude_inactive,
                        fire_individual = rule.fire_individual,
                        fina = rule.fina,
                    };

                    new_rule.AssignOmegaRuleBaseTable(rule);

                    // A non-positive result from Add is treated as a failed insert.
                    if (ctx.Add(new_rule, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

                    // The uuid is read after Add returns, so the caller receives whatever value
                    // the entity holds once it has been added.
                    return new_rule.uuid;
                }
            }
        }

        /// <summary>
        /// Same insert-or-update flow as SaveMailboxInactiveRule, for message-center rules. The
        /// copied fields are ignore_older_than, classification, service_include, service,
        /// service_use_regexp and fina.
        /// </summary>
        private Guid SaveMessageCenterRule(OmegaSDKRuleMessageCenter rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_existing;
                try { rule_existing = ctx.GetRuleByName(rule.name); }
                catch { throw; }

                if (insert && rule_existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (rule_existing != null)
                {
                    // Rejects an existing record of any other rule kind that has this name.
                    if (!(rule_existing is OmegaSDKRuleMessageCenterTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (ctx.Update<OmegaSDKRuleMessageCenterTable, OmegaSDKRuleTable>((dbContext, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);

                        // MessageCenter - Fields

                        rc.ignore_older_than = rule.ignore_older_than;
                        rc.classification = rule.classification;
                        rc.service_include = rule.service_include;
                        rc.service = rule.service;
                        rc.service_use_regexp = rule.service_use_regexp;
                        rc.fina = rule.fina;
                    }, e => e.name == rule.name, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to update rule definition");

                    return rule_existing.uuid;
                }
                else
                {
                    var new_rule = new OmegaSDKRuleMessageCenterTable
                    {
                        name = rule.name,

                        // MessageCenter - Fields

                        ignore_older_than = rule.ignore_older_than,
                        classification = rule.classification,
                        service_include = rule.service_include,
                        service = rule.service,
                        service_use_regexp = rule.service_use_regexp,
                        fina = rule.fina,
                    };

                    new_rule.AssignOmegaRuleBaseTable(rule);

                    if (ctx.Add(new_rule, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

                    return new_rule.uuid;
                }
            }
        }

        /// <summary>
        /// Same insert-or-update flow, for service-health rules. The copied fields are the service
        /// filter (service_include, service, service_use_regexp), ignore_status and fina.
        /// </summary>
        private Guid SaveServiceHealthRule(OmegaSDKRuleServiceHealth rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_existing;
                try { rule_existing = ctx.GetRuleByName(rule.name); }
                catch { throw; }

                if (insert && rule_existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (rule_existing != null)
                {
                    // Rejects an existing record of any other rule kind that has this name.
                    if (!(rule_existing is OmegaSDKRuleServiceHealthTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (ctx.Update<OmegaSDKRuleServiceHealthTable, OmegaSDKRuleTable>((dbContext, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);

                        // ServiceHealth - Fields

                        rc.service_include = rule.service_include;
                        rc.service = rule.service;
                        rc.service_use_regexp = rule.service_use_regexp;
                        rc.ignore_status = rule.ignore_status;
                        rc.fina = rule.fina;
                    }, e => e.name == rule.name, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to update rule definition");

                    return rule_existing.uuid;
                }
                else
                {
                    var new_rule = new OmegaSDKRuleServiceHealthTable
                    {
                        name = rule.name,

                        // ServiceHealth - Fields

                        service_include = rule.service_include,
                        service = rule.service,
                        service_use_regexp = rule.service_use_regexp,
                        ignore_status = rule.ignore_status,
                        fina = rule.fina,
                    };

                    new_rule.AssignOmegaRuleBaseTable(rule);

                    if (ctx.Add(new_rule, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

                    return new_rule.uuid;
                }
            }
        }

        /// <summary>
        /// Same insert-or-update flow, for expiring-license rules. The copied fields are warning,
        /// expired, the sku filter (sku_include, sku, sku_use_regexp) and fina.
        /// </summary>
        private Guid SaveExpiringLicenseRule(OmegaSDKRuleExpiringLicense rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_existing;
                try { rule_existing = ctx.GetRuleByName(rule.name); }
                catch { throw; }

                if (insert && rule_existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (rule_existing != null)
                {
                    // Rejects an existing record of any other rule kind that has this name.
                    if (!(rule_existing is OmegaSDKRuleExpiringLicenseTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (ctx.Update<OmegaSDKRuleExpiringLicenseTable, OmegaSDKRuleTable>((dbContext, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);

                        // ExpiringLicense - Fields

                        rc.warning = rule.warning;
                        rc.expired = rule.expired;
                        rc.sku_include = rule.sku_include;
                        rc.sku = rule.sku;
                        rc.sku_use_regexp = rule.sku_use_regexp;
                        rc.fina = rule.fina;
                    }, e => e.name == rule.name, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to update rule definition");

                    return rule_existing.uuid;
                }
                else
                {
                    var new_rule = new OmegaSDKRuleExpiringLicenseTable
                    {
                        name = rule.name,

                        // ExpiringLicense - Fields

                        warning = rule.warning,
                        expired = rule.expired,
                        sku_include = rule.sku_include,
                        sku = rule.sku,
                        sku_use_regexp = rule.sku_use_regexp,
                        fina = rule.fina,
                    };

                    new_rule.AssignOmegaRuleBaseTable(rule);

                    if (ctx.Add(new_rule, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

                    return new_rule.uuid;
                }
            }
        }

        /// <summary>
        /// Same insert-or-update flow, for service-connectivity rules. It copies method, the five
        /// limit levels and save_response_time. Unlike the other four save methods, it copies no
        /// fina field.
        /// </summary>
        private Guid SaveServiceConnectivityRule(OmegaSDKRuleServiceConnectivity rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_existing;
                try { rule_existing = ctx.GetRuleByName(rule.name); }
                catch { throw; }

                if (insert && rule_existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (rule_existing != null)
                {
                    // Rejects an existing record of any other rule kind that has this name.
                    if (!(rule_existing is OmegaSDKRuleServiceConnectivityTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (ctx.Update<OmegaSDKRuleServiceConnectivityTable, OmegaSDKRuleTable>((dbContext, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);

                        // ServiceConnectivityTable - Fields

                        rc.method = rule.method;
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                        rc.save_response_time = rule.save_response_time;
                    }, e => e.name == rule.name, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to update rule definition");

                    return rule_existing.uuid;
                }
                else
                {
                    var new_rule = new OmegaSDKRuleServiceConnectivityTable
                    {
                        name = rule.name,

                        // ServiceConnectivityTable - Fields

                        method = rule.method,
                        acceptable_operation = rule.acceptable_operation,
                        approaching_limit = rule.approaching_limit,
                        at_limit = rule.at_limit,
                        exceed_limit = rule.exceed_limit,
                        major_overload = rule.major_overload,
                        save_response_time = rule.save_response_time,
                    };

                    new_rule.AssignOmegaRuleBaseTable(rule);

                    if (ctx.Add(new_rule, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");

                    return new_rule.uuid;
                }
            }
        }

        /// <summary>
        /// Moves one rule, found by name, into a folder group and returns its uuid. An unknown name
        /// raises a user exception before anything changes. This context is opened without an audit
        /// user, so the audit user reaches the record only through its header.
        /// </summary>
        public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext())
            {
                var rule = ctx.GetRuleByName(name);
                if (rule == null) throw new MyUserException("Could not find Rule definition ({0})", name);

                // Three cases. A null group fails the first test and is stored as null by the else
                // branch. A group that IsEmptyFolderPath accepts is stored as null. Any other
                // value is stored exactly as given.
                if (group != null && group.IsEmptyFolderPath())
                    rule.folderPath = null;
                else
                    rule.folderPath = group;

                // The header is re-initialized with the audit user before the checksum is taken,
                // and the checksum is computed after the folder change, so it reflects the record
                // in its final state.
                rule.record_header.Initialize(false, GetDbAuditUser(auditUser));

                rule.record_header.md5_checksum = rule.calculateCheckSum();

                // A single SaveChanges writes the folder, header and checksum together.
                ctx.SaveChanges();

                return rule.uuid;
            }
        }

        /// <summary>
        /// Moves every rule whose name starts with prefix from old_group, and its subfolders, into
        /// new_group, using one SQL UPDATE. A null prefix becomes "%", which matches every name.
        /// </summary>
        public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext())
            {
                string sql_update;

                // Case 1: the old group is the default group, meaning a NULL, empty or '_Default'
                // path. All rules in it get new_group as their path.
                if (old_group == null || old_group.IsEmptyFolderPath())
                    sql_update = String.Format("UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') AND NAME LIKE @p3",
                        "VALNEVO_OMEGA_MICROSOFT365_RULE");
                else if (String.IsNullOrEmpty(new_group))
                    sql_update = String.Format("UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3",
                        "VALNEVO_OMEGA_MICROSOFT365_RULE");
                else
                    sql_update = String.Format("UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3",
                        "VALNEVO_OMEGA_MICROSOFT365_RULE");

                // The parameters are positional: @p0 is new_group, @p1 is old_group, @p2 is
                // old_group followed by \%, and @p3 is the name prefix pattern. All four are
                // always passed, even though each statement uses only some of them.
                ctx.Database.ExecuteSqlCommand(sql_update, new_group, old_group, old_group + @"\%", (prefix ?? String.Empty) + "%");
            }
        }

        #endregion

        #region JSON

        /// <summary>
        /// Opens a JSON resource by section and file name. The caller owns the returned reader and
        /// must dispose it.
        /// </summary>
        private static StreamReader GetJsonStreamReader(string section, string json)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // The file is looked up at <assembly folder>\<section>\<json>, so a file placed there
            // takes priority over the embedded copy.
            string file = Path.GetDirectoryName(assembly.Location) + String.Format(@"\{0}\{1}", section, json);

            // The fallback resource name is the section followed by "WebAPI.JSON." and the file
            // name. If no resource has that name, GetManifestResourceStream returns null and the
            // StreamReader constructor throws.
            return File.Exists(file) ? new StreamReader(file) : new StreamReader(assembly.GetManifestResourceStream(String.Format("{0}WebAPI.JSON.{1}", section, json)));
        }

        #endregion
    }
}
