/*
 * Saves SDK rule definitions of three kinds (LDAP query, DNS, Active Directory), seeds six rule
 * tables and exports six rule types to JSON files. Each save method opens its own database context
 * and looks up any stored rule with the incoming name. Depending on that result it rejects the
 * call, updates the matched record or builds and adds a new one, and it returns the Guid of the
 * stored rule. The insert flag only forbids overwriting: with insert false and no rule of that
 * name, a new record is still added. In each save method the update lambda and the insert block
 * copy the same fields, so a field added to one must be added to the other.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using System.Data.SqlClient;
using System.IO;
using System.DirectoryServices;
using System.Reflection;
using System.Web;
using System.Web.Http;
using System.Net.Http;

using DrareVel;
using BrireVia;
using TellaVo;
using GarroLia;
using ObleNia;
using RenvaRix;
using RenvaRix.Models;
using WelmeRix;
using RalriTor;
using CyraLix;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.ServiceProcess;
using log4net;

namespace MibeVio
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Static logger named after the declaring type. The type is resolved through reflection in
        /// the static initializer rather than written with typeof.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region SDK Rule non-overridden interfaces

        /// <summary>
        /// Insert or Update an existing LDAP query SDK Rule definition metadata
        /// </summary>
        /// <param name="auditUser">The Database AuditUser for the Database Context</param>
        /// <param name="rule">the SDK rule metadata information</param>
        /// <param name="insert">true if this is an insert and not an update</param>
        /// <returns>The Guid of the rule metadata in the system</returns>
        private Guid SaveLDAPQueryRule(OmegaSDKRuleLDAPQuery rule, bool insert, OmegaDbAuditUser auditUser) {
            // A fresh context is opened per call and disposed when the using block ends, including
            // when one of the MyUserException throws below leaves it. The audit user converted by
            // GetDbAuditUser goes to the context here and is converted and passed again to Update
            // or Add.
            using (var ctx = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {

                OmegaSDKRuleTable existing_rule;
                try {
                    // The lookup is by name alone and returns the base OmegaSDKRuleTable, so the
                    // result can be a rule of any subtype. Any exception from the lookup reaches
                    // the caller unchanged.
                    existing_rule = ctx.GetRuleByName(rule.name);
                }
                catch {
                    throw;
                }

                // A true insert flag means a strict create: a stored rule with the same name fails
                // here even if its type and fields match. A false flag is not a strict update: if
                // no rule has the name, control skips the next block and a new record is added.
                if (insert && (existing_rule != null))
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (existing_rule != null) {
                    // Names are shared across rule types. Saving LDAP rule 'X' while 'X' is stored
                    // as a DNS rule ends here, instead of turning that record into a different
                    // type.
                    if (!(existing_rule is OmegaSDKRuleLDAPQueryTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // We found one so that's an existing one and we need to update
                    if (PelvatraOmegaforActiveDirectory_COPIA.Update<OmegaSDKRuleLDAPQueryTable, OmegaSDKRuleTable>(ctx, (RenvaRixContext dc, OmegaSDKRuleLDAPQueryTable rc) => {
                        // Update receives this lambda, the selector m.name == rule.name, the audit
                        // user and false. The lambda starts with the base-rule fields and then
                        // copies each type-specific field onto the record it is handed. It never
                        // assigns name, which stays the match key. A return value of zero or less
                        // is treated as a failed update.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.container = rule.container;
                        rc.group_name = rule.group_name;
                        rc.include_nested = rule.include_nested;
                        rc.ignore_past = rule.ignore_past;
                        rc.past_unit = rule.past_unit;
                        rc.query_type = rule.query_type;
                        rc.param_value_1 = rule.param_value_1;
                        rc.param_value_2 = rule.param_value_2;
                        rc.compare = rule.compare;

                        // The five threshold values are copied as given. Nothing in this method
                        // checks them against each other.
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;

                        // The directory query settings follow: type, path, class, custom filter
                        // and two attribute conditions. The second condition is tied to the first
                        // through additional_logic.
                        rc.ad_type = rule.ad_type;
                        rc.ad_path = rule.ad_path;
                        rc.append_to_ad_path = rule.append_to_ad_path;
                        rc.class_name_value = rule.class_name_value;
                        rc.custom_filter = rule.custom_filter;
                        rc.match_all_nodes = rule.match_all_nodes;
                        rc.attr_name_1 = rule.attr_name_1;
                        rc.compare_1 = rule.compare_1;
                        rc.attr_1_value = rule.attr_1_value;
                        rc.attr_1_match_case = rule.attr_1_match_case;
                        rc.attr_1_match_whole_word = rule.attr_1_match_whole_word;
                        rc.attr_1_value_1 = rule.attr_1_value_1;
                        rc.attr_1_value_2 = rule.attr_1_value_2;
                        rc.additional_logic = rule.additional_logic;
                        rc.attr_name_2 = rule.attr_name_2;
                        rc.compare_2 = rule.compare_2;
                        rc.attr_2_value = rule.attr_2_value;
                        rc.attr_2_match_case = rule.attr_2_match_case;
                        rc.attr_2_match_whole_word = rule.attr_2_match_whole_word;
                        rc.attr_2_value_1 = rule.attr_2_value_1;
                        rc.attr_2_value_2 = rule.attr_2_value_2;
                        rc.attr_mulval = rule.attr_mulval;

                        rc.save_prd_only = rule.save_prd_only;
                        rc.fina = rule.fina;
                    },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // The Guid comes from the record found by the earlier lookup, not from
                    // anything Update returns, so the caller gets the identifier the rule already
                    // had.
                    return existing_rule.uuid;
                }

                // This is a new one
                var entry = new OmegaSDKRuleLDAPQueryTable() { name = rule.name };
                // This block mirrors the update lambda field for field. Name is set in the
                // initializer because later updates match on it.
                entry.AssignOmegaRuleBaseTable(rule);
                entry.container = rule.container;
                entry.group_name = rule.group_name;
                entry.include_nested = rule.include_nested;
                entry.ignore_past = rule.ignore_past;
                entry.past_unit = rule.past_unit;
                entry.query_type = rule.query_type;
                entry.param_value_1 = rule.param_value_1;
                entry.param_value_2 = rule.param_value_2;
                entry.compare = rule.compare;

                entry.acceptable_operation = rule.acceptable_operation;
                entry.approaching_limit = rule.approaching_limit;
                entry.at_limit = rule.at_limit;
                entry.exceed_limit = rule.exceed_limit;
                entry.major_overload = rule.major_overload;

                entry.ad_type = rule.ad_type;
                entry.ad_path = rule.ad_path;
                entry.append_to_ad_path = rule.append_to_ad_path;
                entry.class_name_value = rule.class_name_value;
                entry.custom_filter = rule.custom_filter;
                entry.match_all_nodes = rule.match_all_nodes;
                entry.attr_name_1 = rule.attr_name_1;
                entry.compare_1 = rule.compare_1;
                entry.attr_1_value = rule.attr_1_value;
                entry.attr_1_match_case = rule.attr_1_match_case;
                entry.attr_1_match_whole_word = rule.attr_1_match_whole_word;
                entry.attr_1_value_1 = rule.attr_1_value_1;
                entry.attr_1_value_2 = rule.attr_1_value_2;
                entry.additional_logic = rule.additional_logic;
                entry.attr_name_2 = rule.attr_name_2;
                entry.compare_2 = rule.compare_2;
                entry.attr_2_value = rule.attr_2_value;
                entry.attr_2_match_case = rule.attr_2_match_case;
                entry.attr_2_match_whole_word = rule.attr_2_match_whole_word;
                entry.attr_2_value_1 = rule.attr_2_value_1;
                entry.attr_2_value_2 = rule.attr_2_value_2;
                entry.attr_mulval = rule.attr_mulval;

                entry.save_prd_only = rule.save_prd_only;
                entry.fina = rule.fina;

                // Add's result is checked the same way as Update's. Zero or less raises an error,
                // and no Guid is returned.
                if (PelvatraOmegaforActiveDirectory_COPIA.Add<OmegaSDKRuleLDAPQueryTable>(ctx, entry, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");

                // The Guid is read from entry only after Add has succeeded.
                return entry.uuid;

            }

        }

        /// <summary>
        /// Insert or Update an existing DNS SDK Rule definition metadata
        /// </summary>
        /// <param name="auditUser">The Database AuditUser for the Database Context</param>
        /// <param name="rule">the SDK rule metadata information</param>
        /// <param name="insert">true if this is an insert and not an update</param>
        /// <returns>The Guid of the rule metadata in the system</returns>
        private Guid SaveDNSRule(OmegaSDKRuleDNS rule, bool insert, OmegaDbAuditUser auditUser) {
            // Same flow as SaveLDAPQueryRule: one context per call, lookup by name, then reject,
            // update or add.
            using (var ctx = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {

                OmegaSDKRuleTable existing_rule;
                try {
                    existing_rule = ctx.GetRuleByName(rule.name);
                }
                catch {
                    throw;
                }

                if (insert && (existing_rule != null))
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (existing_rule != null) {
                    // Same cross-type rule as above: a name held by a non-DNS rule is rejected
                    // rather than overwritten.
                    if (!(existing_rule is OmegaSDKRuleDNSTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // We found one so that's an existing one and we need to update
                    if (PelvatraOmegaforActiveDirectory_COPIA.Update<OmegaSDKRuleDNSTable, OmegaSDKRuleTable>(ctx, (RenvaRixContext dc, OmegaSDKRuleDNSTable rc) => {
                        // Besides the base fields, only object_name, object_type,
                        // test_response_time, save_prd_only and the five thresholds are copied.
                        // The insert block below lists the same set.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.object_name = rule.object_name;
                        rc.object_type = rule.object_type;
                        rc.test_response_time = rule.test_response_time;
                        rc.save_prd_only = rule.save_prd_only;

                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                    },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // An update returns the identifier of the record found by name, unchanged.
                    return existing_rule.uuid;
                }

                // This is a new one
                var entry = new OmegaSDKRuleDNSTable() { name = rule.name };
                // Name is set once at construction; the remaining assignments match the update
                // lambda above.
                entry.AssignOmegaRuleBaseTable(rule);
                entry.object_name = rule.object_name;
                entry.object_type = rule.object_type;
                entry.test_response_time = rule.test_response_time;
                entry.save_prd_only = rule.save_prd_only;

                entry.acceptable_operation = rule.acceptable_operation;
                entry.approaching_limit = rule.approaching_limit;
                entry.at_limit = rule.at_limit;
                entry.exceed_limit = rule.exceed_limit;
                entry.major_overload = rule.major_overload;

                if (PelvatraOmegaforActiveDirectory_COPIA.Add<OmegaSDKRuleDNSTable>(ctx, entry, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");

                return entry.uuid;

            }

        }

        /// <summary>
        /// Insert or Update an existing Active Directory SDK Rule definition metadata
        /// </summary>
        /// <param name="auditUser">The Database AuditUser for the Database Context</param>
        /// <param name="rule">the SDK rule metadata information</param>
        /// <param name="insert">true if this is an insert and not an update</param>
        /// <returns>The Guid of the rule metadata in the system</returns>
        private Guid SaveActiveDirectoryRule(OmegaSDKRuleActiveDirectory rule, bool insert, OmegaDbAuditUser auditUser) {
            // Same flow as the other two save methods. The only difference is that the stored
            // password is derived from the incoming one.
            using (var ctx = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {

                OmegaSDKRuleTable existing_rule;
                try {
                    existing_rule = ctx.GetRuleByName(rule.name);
                }
                catch {
                    throw;
                }

                if (insert && (existing_rule != null))
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (existing_rule != null) {
                    // A stored rule of another type with this name is rejected here, as in the
                    // other save methods.
                    if (!(existing_rule is OmegaSDKRuleActiveDirectoryTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // We found one so that's an existing one and we need to update
                    if (PelvatraOmegaforActiveDirectory_COPIA.Update<OmegaSDKRuleActiveDirectoryTable, OmegaSDKRuleTable>(ctx, (RenvaRixContext dc, OmegaSDKRuleActiveDirectoryTable rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.logon_user = rule.logon_user;
                        // The stored password is the result of EncryptOrDecryptPassword, given the
                        // logon user, the incoming password and true. It is recomputed from
                        // rule.password on every update, so the value sent in is processed again
                        // rather than the stored one being kept.
                        rc.password = DrareVel.Utilities.EncryptOrDecryptPassword(rule.logon_user, rule.password, true);
                        rc.test_response_time = rule.test_response_time;
                        rc.save_prd_only = rule.save_prd_only;

                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;
                    },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    return existing_rule.uuid;
                }

                // This is a new one
                var entry = new OmegaSDKRuleActiveDirectoryTable() { name = rule.name };
                entry.AssignOmegaRuleBaseTable(rule);
                entry.logon_user = rule.logon_user;
                // Same call and same arguments as the update path, so both paths store the
                // password the same way for a given logon user.
                entry.password = DrareVel.Utilities.EncryptOrDecryptPassword(rule.logon_user, rule.password, true);
                entry.test_response_time = rule.test_response_time;
                entry.save_prd_only = rule.save_prd_only;

                entry.acceptable_operation = rule.acceptable_operation;
                entry.approaching_limit = rule.approaching_limit;
                entry.at_limit = rule.at_limit;
                entry.exceed_limit = rule.exceed_limit;
                entry.major_overload = rule.major_overload;

                if (PelvatraOmegaforActiveDirectory_COPIA.Add<OmegaSDKRuleActiveDirectoryTable>(ctx, entry, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");

                // A new rule returns the Guid on the entry after a successful Add.
                return entry.uuid;

            }

        }

        #endregion

        /// <summary>
        /// Wrapper function to prepopulate database with seed data, optionally cleaing it first
        /// </summary>
        /// <param name="bFresh">Prior to seeding, should the rule table be cleaned up</param>
        public void SeedDatabase(bool bFresh) {
            // Six rule types are seeded in this fixed order. Each has its own SeedOneTable call
            // with a label and the same bFresh flag.
            SeedOneTable<OmegaSDKRuleServiceTable>("Service", bFresh);
            SeedOneTable<OmegaSDKRulePerfTable>("Perf", bFresh);
            SeedOneTable<OmegaSDKRulePSTable>("PS", bFresh);
            SeedOneTable<OmegaSDKRuleLDAPQueryTable>("LDAPQuery", bFresh);
            SeedOneTable<OmegaSDKRuleDNSTable>("DNS", bFresh);
            SeedOneTable<OmegaSDKRuleActiveDirectoryTable>("ActiveDirectory", bFresh);
        }

        /// <summary>
        /// Public manager interface to export all the known sets of rules
        /// </summary>
        /// <param name="folder">the path where the rule files are written</param>
        public void ExportRules(string folder) {
            // Write out the service rules
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // The null is typed as DbAuditUser, which selects the GetDbContext overload taking
            // that type. The export passes no audit user.
            using (var ctx = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext( (DbAuditUser) null)) {
                // Each rule type is taken from the shared omegasdkrules set with OfType and sorted
                // by name, so unchanged data exports in the same order each time.
                var dbResults1  = ctx.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().OrderBy(a => a.name).ToList();
                // ReferenceLoopHandling.Ignore drops a property whose value would loop back to an
                // object already being serialized. WriteAllText replaces any existing file, and a
                // type with no rules still yields a file holding [].
                File.WriteAllText(folder + @"\" + @"service.json", JToken.FromObject(dbResults1, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var dbResults2  = ctx.omegasdkrules.OfType<OmegaSDKRulePerfTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\" + @"perf.json", JToken.FromObject(dbResults2, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var dbResults3 = ctx.omegasdkrules.OfType<OmegaSDKRulePSTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\" + @"ps.json", JToken.FromObject(dbResults3, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // Files are written one at a time. An exception on a later type leaves the earlier
                // files already written in the folder and writes none after it.
                var dbResults4 = ctx.omegasdkrules.OfType<OmegaSDKRuleLDAPQueryTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\" + @"ldapquery.json", JToken.FromObject(dbResults4, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var dbResults5 = ctx.omegasdkrules.OfType<OmegaSDKRuleDNSTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\" + @"dns.json", JToken.FromObject(dbResults5, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var dbResults6 = ctx.omegasdkrules.OfType<OmegaSDKRuleActiveDirectoryTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\" + @"activedirectory.json", JToken.FromObject(dbResults6, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

            }
        }

    }

}
