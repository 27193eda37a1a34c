/*
 * Turns stored rule rows into in-memory OmegaRuleBase objects. Loading by name takes two steps.
 * GetRuleByName first reads the row's DISCRIMINATOR with raw SQL. DetermineRuleType matches that
 * value to a subclass of OmegaSDKRuleTable, and the generic InternalGetRuleByNameAndType is then
 * invoked through reflection to load the row as that subclass. TranslateDbObject checks the
 * runtime type of the row, builds the matching rule class, copies the shared data through
 * AssignOmegaRuleBaseData and then the type-specific columns.
 */
using DrareVel;
using RalriTor;
using TellaVo;
using PriveRa;
using Models = PriveRa.Models;
using WelriNia;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Generic;

namespace SelveLor
{
    public static class SDKRuleMarshalExtension
    {
        /// <summary>
        /// Branches are tried in order with "is", and the first match returns. Because "is" also
        /// matches subclasses, a table type that derived from one listed earlier would be caught by
        /// the earlier branch. A null row gives null, and an unmatched type falls through to the
        /// exception at the end.
        /// </summary>
        public static OmegaRuleBase TranslateDbObject(this OmegaSDKRuleTable rule)
        {
            if (rule == null)
                return null;

            if (rule is OmegaSDKRulePSTable)
            {
                OmegaBaselineRulePS nrule = new OmegaBaselineRulePS();

                nrule.AssignOmegaRuleBaseData(rule);

                OmegaSDKRulePSTable trule = rule as OmegaSDKRulePSTable;

                nrule.timeout = trule.timeout;
                nrule.broken_if_timeout = trule.broken_if_timeout;
                nrule.script = trule.script;
                nrule.title = trule.title;
                nrule.hide_script = trule.hide_script;
                nrule.pre_script = trule.pre_script;
                
                // Parameters are sorted by name, so the list order does not depend on the order
                // the database returns them in. For example, rows named b, a give [a, b]. A null
                // collection leaves parameters unassigned, and an empty one gives an empty list.
                if (trule.omegasdkrulepsparams != null)
                {
                    nrule.parameters = new List<OmegaRulePSParam>();

                    foreach (OmegaSDKRulePSParamTable param in trule.omegasdkrulepsparams.OrderBy(m => m.name).ToList())
                    {
                        nrule.parameters.Add(new OmegaRulePSParam() { name = param.name, value = param.value, type = param.type });
                    }
                }
                // GetProductName reads this assembly's product attribute, so a build without that
                // attribute throws here.
                nrule.product = Marshal.GetProductName();
                // This is the only branch that lists more than one node type. The branches below
                // that set supported_node_types list only "office365".
                nrule.supported_node_types = new List<string>() { "windows", "unix", "ip", "xenserver", "windows_cluster", "vmware", "internet_object","link","office365" };
                
                return nrule;
            }

            // This branch shows the pattern most of the later branches share. It copies five
            // threshold levels, from acceptable_operation up to major_overload, plus a unit. It
            // then copies a filter triple: the value, an include flag and a regexp flag, here for
            // team.
            if (rule is Models.OmegaSDKRuleTeamStorUsageTable)
            {
                OmegaSDKRuleTeamStorUsage nrule = new OmegaSDKRuleTeamStorUsage();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleTeamStorUsageTable trule = rule as Models.OmegaSDKRuleTeamStorUsageTable;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;
                nrule.unit = trule.unit;

                nrule.team = trule.team;
                nrule.team_include = trule.team_include;
                nrule.team_use_regexp = trule.team_use_regexp;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Same threshold and unit fields as the team branch, with the filter triple applied to
            // user instead.
            if (rule is Models.OmegaSDKRuleOneDriveUsageTable)
            {
                OmegaSDKRuleOneDriveUsage nrule = new OmegaSDKRuleOneDriveUsage();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleOneDriveUsageTable trule = rule as Models.OmegaSDKRuleOneDriveUsageTable;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;
                nrule.unit = trule.unit;

                nrule.user = trule.user;
                nrule.user_include = trule.user_include;
                nrule.user_use_regexp = trule.user_use_regexp;

                return nrule;
            }

            // Adds include_personal_sites and the site_url filter triple to the shared threshold
            // fields.
            if (rule is Models.OmegaSDKRuleSPUrlSizeTable)
            {
                OmegaSDKRuleSPUrlSize nrule = new OmegaSDKRuleSPUrlSize();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleSPUrlSizeTable trule = rule as Models.OmegaSDKRuleSPUrlSizeTable;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;
                nrule.unit = trule.unit;

                nrule.include_personal_sites = trule.include_personal_sites;

                nrule.site_url = trule.site_url;
                nrule.url_include = trule.url_include;
                nrule.url_use_regexp = trule.url_use_regexp;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // No threshold fields here. The rule combines a site and root path, a recursion flag,
            // an object-name filter triple and two tests: existence and change within
            // change_in_past_minutes.
            if (rule is Models.OmegaSDKRuleSPSiteChangeTable)
            {
                OmegaSDKRuleSPSiteChange nrule = new OmegaSDKRuleSPSiteChange();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleSPSiteChangeTable trule = rule as Models.OmegaSDKRuleSPSiteChangeTable;

                nrule.site_url = trule.site_url;
                nrule.root_path = trule.root_path;
                nrule.recursive = trule.recursive;

                nrule.object_name = trule.object_name;
                nrule.object_include = trule.object_include;
                nrule.object_name_use_regexp = trule.object_name_use_regexp;

                nrule.check_folder = trule.check_folder;

                nrule.test_exist = trule.test_exist;
                nrule.test_change = trule.test_change;
                nrule.change_in_past_minutes = trule.change_in_past_minutes;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Thresholds plus a site, path and object-name filter like the change rule, with no
            // recursive flag.
            if (rule is Models.OmegaSDKRuleSPSiteSizeTable)
            {
                OmegaSDKRuleSPSiteSize nrule = new OmegaSDKRuleSPSiteSize();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleSPSiteSizeTable trule = rule as Models.OmegaSDKRuleSPSiteSizeTable;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;

                nrule.site_url = trule.site_url;
                nrule.root_path = trule.root_path;

                nrule.object_name = trule.object_name;
                nrule.object_include = trule.object_include;
                nrule.object_name_use_regexp = trule.object_name_use_regexp;

                nrule.unit = trule.unit;

                nrule.check_folder = trule.check_folder;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }



            if (rule is Models.OmegaSDKRuleSPSiteHealthTable)
            {
                OmegaSDKRuleSPSiteHealth nrule = new OmegaSDKRuleSPSiteHealth();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleSPSiteHealthTable trule = rule as Models.OmegaSDKRuleSPSiteHealthTable;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;

                nrule.include_personal_sites = trule.include_personal_sites;
                nrule.site_include = trule.site_include;
                
                // Ten numbered columns feed positions 0 to 9 through SetSiteUrl, each column n
                // going to index n - 1. For example, site_url_3 lands at index 2. Adding an
                // eleventh column would need both a new call here and support in SetSiteUrl.
                nrule.SetSiteUrl(0, trule.site_url_1);
                nrule.SetSiteUrl(1, trule.site_url_2);
                nrule.SetSiteUrl(2, trule.site_url_3);
                nrule.SetSiteUrl(3, trule.site_url_4);
                nrule.SetSiteUrl(4, trule.site_url_5);
                nrule.SetSiteUrl(5, trule.site_url_6);
                nrule.SetSiteUrl(6, trule.site_url_7);
                nrule.SetSiteUrl(7, trule.site_url_8);
                nrule.SetSiteUrl(8, trule.site_url_9);
                nrule.SetSiteUrl(9, trule.site_url_10);

                nrule.site_url_use_regexp = trule.site_url_use_regexp;

                nrule.web_logon = trule.web_logon;
                // The stored password is not copied as is. It goes through
                // Utilities.EncryptOrDecryptPassword with the logon as the first argument and
                // false as the flag. The same call shape is used for every credential pair in the
                // branches below.
                nrule.web_password = Utilities.EncryptOrDecryptPassword(trule.web_logon, trule.web_password, false);

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Carries three separate credential pairs (MAPI profile, SMTP and POP3/IMAP), each
            // password keyed by its own logon or profile. The thresholds apply to the round-trip
            // result, and timeout is a separate field.
            if (rule is Models.OmegaSDKRuleMailRoundTripTable)
            {
                OmegaSDKRuleMailRoundTrip nrule = new OmegaSDKRuleMailRoundTrip();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleMailRoundTripTable trule = rule as Models.OmegaSDKRuleMailRoundTripTable;

                nrule.method = trule.method;
                nrule.send_message_only = trule.send_message_only;
                nrule.timeout = trule.timeout;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;

                nrule.mapi_profile = trule.mapi_profile;
                nrule.mapi_password = Utilities.EncryptOrDecryptPassword(trule.mapi_profile, trule.mapi_password, false);

                nrule.smtp_logon = trule.smtp_logon;
                nrule.smtp_password = Utilities.EncryptOrDecryptPassword(trule.smtp_logon, trule.smtp_password, false);

                nrule.send_to = trule.send_to;

                nrule.pop3_or_imap = trule.pop3_or_imap;
                nrule.pop3_imap_logon = trule.pop3_imap_logon;
                nrule.pop3_imap_password = Utilities.EncryptOrDecryptPassword(trule.pop3_imap_logon, trule.pop3_imap_password, false);

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Mailbox filter triple plus fire_individual and fina. exclude_inactive appears only
            // in this mailbox branch.
            if (rule is Models.OmegaSDKRuleMailboxInactiveTable)
            {
                OmegaSDKRuleMailboxInactive nrule = new OmegaSDKRuleMailboxInactive();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleMailboxInactiveTable trule = rule as Models.OmegaSDKRuleMailboxInactiveTable;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;

                nrule.mailbox_include = trule.mailbox_include;
                nrule.mailbox = trule.mailbox;
                nrule.mailbox_use_regexp = trule.mailbox_use_regexp;

                nrule.exclude_inactive = trule.exclude_inactive;
                nrule.fire_individual = trule.fire_individual;
                nrule.fina = trule.fina;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Same fields as the inactive-mailbox branch except exclude_inactive.
            if (rule is Models.OmegaSDKRuleMailboxItemTable)
            {
                OmegaSDKRuleMailboxItem nrule = new OmegaSDKRuleMailboxItem();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleMailboxItemTable trule = rule as Models.OmegaSDKRuleMailboxItemTable;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;

                nrule.mailbox_include = trule.mailbox_include;
                nrule.mailbox = trule.mailbox;
                nrule.mailbox_use_regexp = trule.mailbox_use_regexp;

                nrule.fire_individual = trule.fire_individual;
                nrule.fina = trule.fina;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Same fields as the mailbox item branch, mapped onto the size rule class.
            if (rule is Models.OmegaSDKRuleMailboxSizeTable)
            {
                OmegaSDKRuleMailboxSize nrule = new OmegaSDKRuleMailboxSize();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleMailboxSizeTable trule = rule as Models.OmegaSDKRuleMailboxSizeTable;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;

                nrule.mailbox_include = trule.mailbox_include;
                nrule.mailbox = trule.mailbox;
                nrule.mailbox_use_regexp = trule.mailbox_use_regexp;

                nrule.fire_individual = trule.fire_individual;
                nrule.fina = trule.fina;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // No thresholds. The rule carries an age cut-off, a classification and a service
            // filter triple.
            if (rule is Models.OmegaSDKRuleMessageCenterTable)
            {
                OmegaSDKRuleMessageCenter nrule = new OmegaSDKRuleMessageCenter();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleMessageCenterTable trule = rule as Models.OmegaSDKRuleMessageCenterTable;

                nrule.ignore_older_than = trule.ignore_older_than;

                nrule.classification = trule.classification;
                nrule.service_include = trule.service_include;
                nrule.service = trule.service;
                nrule.service_use_regexp = trule.service_use_regexp;

                nrule.fina = trule.fina;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Service filter triple plus ignore_status, and no thresholds.
            if (rule is Models.OmegaSDKRuleServiceHealthTable)
            {
                OmegaSDKRuleServiceHealth nrule = new OmegaSDKRuleServiceHealth();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleServiceHealthTable trule = rule as Models.OmegaSDKRuleServiceHealthTable;

                nrule.service_include = trule.service_include;
                nrule.service = trule.service;
                nrule.service_use_regexp = trule.service_use_regexp;

                nrule.ignore_status = trule.ignore_status;

                nrule.fina = trule.fina;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Uses two levels, warning and expired, instead of the five-level thresholds, and
            // filters on sku.
            if (rule is Models.OmegaSDKRuleExpiringLicenseTable)
            {
                OmegaSDKRuleExpiringLicense nrule = new OmegaSDKRuleExpiringLicense();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleExpiringLicenseTable trule = rule as Models.OmegaSDKRuleExpiringLicenseTable;

                nrule.warning = trule.warning;
                nrule.expired = trule.expired;

                nrule.sku_include = trule.sku_include;
                nrule.sku = trule.sku;
                nrule.sku_use_regexp = trule.sku_use_regexp;

                nrule.fina = trule.fina;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Five-level thresholds plus method and the save_response_time flag.
            if (rule is Models.OmegaSDKRuleServiceConnectivityTable)
            {
                OmegaSDKRuleServiceConnectivity nrule = new OmegaSDKRuleServiceConnectivity();

                nrule.AssignOmegaRuleBaseData(rule);

                Models.OmegaSDKRuleServiceConnectivityTable trule = rule as Models.OmegaSDKRuleServiceConnectivityTable;

                nrule.method = trule.method;

                nrule.acceptable_operation = trule.acceptable_operation;
                nrule.approaching_limit = trule.approaching_limit;
                nrule.at_limit = trule.at_limit;
                nrule.exceed_limit = trule.exceed_limit;
                nrule.major_overload = trule.major_overload;

                nrule.save_response_time = trule.save_response_time;

                nrule.supported_node_types = new List<string>() { "office365" };

                return nrule;
            }

            // Reached by any non-null row whose type matches none of the branches above. This
            // includes a plain OmegaSDKRuleTable returned when DetermineRuleType finds no
            // subclass.
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Maps a discriminator value to a subclass of OmegaSDKRuleTable whose name equals the
        /// value plus "table", ignoring case. For example, "OmegaSDKRulePS" becomes
        /// "OmegaSDKRulePStable", which matches OmegaSDKRulePSTable.
        /// </summary>
        static Type DetermineRuleType(string discriminator)
        {
            Type t;

            // The assembly holding PriveRaContext is searched first, and FirstOrDefault keeps the
            // first match in that assembly's type order.
            t = typeof(PriveRaContext).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => String.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();

            if (t != null)
                return t;

            // Then the assembly that declares OmegaSDKRuleTable is searched. If it is the same
            // assembly, this repeats the first search with the same result.
            t = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => String.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();

            if (t != null)
                return t;

            // With no match the base type is returned, so the later query is not narrowed to any
            // subclass.
            return typeof(OmegaSDKRuleTable);
        }

        /// <summary>
        /// Restricts the query to rows of T or its subtypes and returns the first with this name,
        /// or null if there is none. It is reached only through reflection by its name string in
        /// GetRuleByName, so renaming it or changing its parameters makes GetMethod return null and
        /// the call fail at runtime.
        /// </summary>
        static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>(PriveRaContext context, string name) where T : OmegaSDKRuleTable
        {
            return context.omegasdkrules.OfType<T>().Where(m => m.name == name).FirstOrDefault();
        }

        /// <summary>
        /// 用这个方法代替这个不能正确选择衍生类型的ef bug
        /// </summary>
        public static OmegaSDKRuleTable GetRuleByName(this PriveRaContext context, string name)
        {
            // Only the table name is formatted into the text. The rule name goes in as parameter
            // @p0, filled from the first argument passed to SqlQuery.
            var sql = String.Format("select [DISCRIMINATOR] from {0} where NAME = @p0","VALNEVO_OMEGA_MICROSOFT365_RULE");

            // A missing row gives null and ends the lookup early. If several rows share the name,
            // only the first discriminator returned is used.
            var result = context.Database.SqlQuery<string>(sql, name).FirstOrDefault();
            
            if (result == null)
                return null;

            var t = DetermineRuleType(result);

            // The type is known only at run time, so the generic method is closed over it with
            // MakeGenericMethod and invoked with a null target because it is static. The arguments
            // must match the context and name parameters in order.
            var x = typeof(SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(new Type[] {t}).Invoke(null, new object[] {context, name });

            // Null here means the typed query found no row, even though the discriminator query
            // did.
            return x as OmegaSDKRuleTable;
        }
    }
}
