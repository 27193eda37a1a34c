/*
 * Converts rule rows read through WeltaRoContext into the rule objects passed to the engine, and
 * loads a rule row by name. GetRuleByName first reads the row's DISCRIMINATOR with raw SQL and
 * maps it to a table type by reflection. It then queries with that type, so the row comes back as
 * its derived class. TranslateDbObject then switches on that runtime class and copies the columns
 * into the matching rule object. Marshal.GetWrap calls these two in that order.
 */
using TellaVo;
using RalriTor;
using WeltaRo;
using WeltaRo.Models;
using SolteRen;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenvaVelMarshal
{
    /// <summary>
    /// Turns the Exchange rule rows (WeltaRo) into the rule objects of the engine and the WebApi (TellaVo, SolteRen),
    /// and finds a rule row by its name.
    /// </summary>
    public static class SDKRuleMarshalExtension
    {
        /// <summary>
        /// Picks a branch by testing the row's runtime type with "is", one branch after another,
        /// and the first match wins. If one listed table type derives from another, the derived
        /// check must come first or the base branch would take it. A null row gives null. A type
        /// with no branch reaches the final throw, so every new table type needs a branch here.
        /// </summary>
        public static OmegaRuleBase TranslateDbObject(this OmegaSDKRuleTable rule)
        {
            if (rule == null)
            {
                return null;
            }

            //sdk rule service
            if (rule is OmegaSDKRuleServiceTable)
            {
                // Each branch fills the fields common to all rules through
                // AssignOmegaRuleBaseData, then copies its own columns one by one. A column added
                // to a table but not copied here is left at its default in the result, with no
                // error.
                OmegaBaselineRuleService result = new OmegaBaselineRuleService();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleServiceTable;
                result.stalled = src.stalled;
                result.installed = src.installed;
                result.not_installed = src.not_installed;
                result.running = src.running;
                result.stopped = src.stopped;
                result.paused = src.paused;
                result.start_pending = src.start_pending;
                result.stop_pending = src.stop_pending;
                result.continue_pending = src.continue_pending;
                result.pause_pending = src.pause_pending;
                result.method = src.method;
                result.action = src.action;
                result.fire_even_corrected = src.fire_even_corrected;
                result.fire_individual = src.fire_individual;
                result.fina = src.fina;
                result.ignore_disabled = src.ignore_disabled;
                // Child rows are copied only when the collection is non-null. Otherwise
                // omegaruleoneservices keeps whatever the new object starts with, while an empty
                // collection gives an empty list. Sorting by display_name makes the order
                // independent of how the database returned the rows.
                if (src.omegasdkruleoneservices != null)
                {
                    result.omegaruleoneservices = new List<OmegaRuleOneService>();
                    foreach (var item in src.omegasdkruleoneservices.OrderBy(m => m.display_name).ToList())
                    {
                        result.omegaruleoneservices.Add(new OmegaRuleOneService()
                        {
                            display_name = item.display_name,
                            service_name = item.service_name,
                            use_regexp = item.use_regexp,
                            use_macro = item.use_macro
                        });
                    }
                }
                // The service, PowerShell and performance branches set product and allow cluster
                // nodes too. The branches from the mail flow test on set neither product nor the
                // cluster node type.
                result.product = Marshal.GetProductName();
                result.supported_node_types = new List<string>() { "windows", "cluster node" };
                return result;
            }

            //sdk rule powerssehll
            if (rule is OmegaSDKRulePSTable)
            {
                OmegaBaselineRulePS result = new OmegaBaselineRulePS();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRulePSTable;
                result.timeout = src.timeout;
                result.broken_if_timeout = src.broken_if_timeout;
                result.script = src.script;
                result.title = src.title;
                result.hide_script = src.hide_script;
                if (src.omegasdkrulepsparams != null)
                {
                    result.parameters = new List<OmegaRulePSParam>();
                    // Parameters come out ordered by name, so stored rows b, a, c give a, b, c.
                    foreach (var item in src.omegasdkrulepsparams.OrderBy(m => m.name).ToList())
                    {
                        result.parameters.Add(new OmegaRulePSParam()
                        {
                            name = item.name,
                            value = item.value,
                            type = item.type
                        });
                    }
                }
                result.product = Marshal.GetProductName();
                result.supported_node_types = new List<string>() { "windows", "cluster node" };
                return result;
            }

            if (rule is OmegaSDKRulePerfTable)
            {
                var ret = new OmegaBaselineRulePerf();
                ret.AssignOmegaRuleBaseData(rule);
                OmegaSDKRulePerfTable r = rule as OmegaSDKRulePerfTable;
                ret.rule_option = r.rule_option;
                ret.method = r.method;
                ret.perf_object = r.perf_object;
                ret.perf_counter = r.perf_counter;
                ret.perf_instance_include = r.perf_instance_include;
                ret.perf_instance = r.perf_instance;
                ret.instance_use_regexp = r.instance_use_regexp;
                ret.algorithm = r.algorithm;
                ret.calculation = r.calculation;
                ret.delta_interval = r.delta_interval;
                ret.scale = r.scale;
                ret.compare = r.compare;
                ret.value_1 = r.value_1;
                ret.value_2 = r.value_2;
                ret.acceptable_operation = r.acceptable_operation;
                ret.approaching_limit = r.approaching_limit;
                ret.at_limit = r.at_limit;
                ret.exceed_limit = r.exceed_limit;
                ret.major_overload = r.major_overload;
                ret.continue_check = r.continue_check;
                ret.subrule_logic = r.subrule_logic;
                ret.fire_individual = r.fire_individual;
                ret.fina = r.fina;
                ret.match_instance = r.match_instance;
                ret.save_prd_only = r.save_prd_only;
                ret.volume_label_condition = r.volume_label_condition;
                ret.volume_label_value = r.volume_label_value;
                ret.volume_label_match_case = r.volume_label_match_case;
                ret.volume_label_match_whole_word = r.volume_label_match_whole_word;

                // Counter child rows follow the same null rule as service rows: no collection, no
                // list assigned.
                if (r.omegasdkruleonecounters != null)
                {
                    ret.omegaruleonecounters = new List<OmegaRuleOneCounter>();
                    // Counters are ordered by rank, so rank alone fixes subrule order: rows with
                    // ranks 3, 1, 2 are added as 1, 2, 3. Rows with equal rank keep their relative
                    // order, because OrderBy is a stable sort.
                    foreach (var q in r.omegasdkruleonecounters.OrderBy(m => m.rank).ToList())
                    {
                        ret.omegaruleonecounters.Add(new OmegaRuleOneCounter()
                        {
                            subrule_type = q.subrule_type,
                            formula = q.formula,
                            perf_object = q.perf_object,
                            perf_counter = q.perf_counter,
                            perf_instance_include = q.perf_instance_include,
                            perf_instance = q.perf_instance,
                            instance_use_regexp = q.instance_use_regexp,
                            algorithm = q.algorithm,
                            calculation = q.calculation,
                            delta_interval = q.delta_interval,
                            scale = q.scale,
                            compare = q.compare,
                            value_1 = q.value_1,
                            value_2 = q.value_2,
                            var_name = q.var_name
                        });
                    }
                }
                ret.product = Marshal.GetProductName();
                ret.supported_node_types = new List<string>() { "windows", "cluster node" };
                return ret;
            }

            // This and each branch below set supported_node_types to windows only. Most also copy
            // low, medium, critical, SavePredictorOnly and Fina, where their table has them.
            if (rule is OmegaSDKRuleMailFlowTestTable)
            {
                OmegaSDKRuleMailFlowTest result = new OmegaSDKRuleMailFlowTest();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleMailFlowTestTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.SendTo = src.SendTo;
                result.Target = src.Target;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleOutlookMAPIConnectivityTable)
            {
                OmegaSDKRuleOutlookMAPIConnectivity result = new OmegaSDKRuleOutlookMAPIConnectivity();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleOutlookMAPIConnectivityTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.Identity = src.Identity;
                result.Database = src.Database;
                result.DomainController = src.DomainController;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleExchangeWebServiceTable)
            {
                OmegaSDKRuleExchangeWebService result = new OmegaSDKRuleExchangeWebService();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleExchangeWebServiceTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.TrustAnySSL = src.TrustAnySSL;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            // This type copies only Fina beyond the common fields.
            if (rule is OmegaSDKRuleExchangeBaselineServiceHealthTable)
            {
                OmegaSDKRuleExchangeBaselineServiceHealth result = new OmegaSDKRuleExchangeBaselineServiceHealth();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleExchangeBaselineServiceHealthTable;
                result.Fina = src.Fina;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleExchangeTransportQueueTable)
            {
                OmegaSDKRuleExchangeTransportQueue result = new OmegaSDKRuleExchangeTransportQueue();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleExchangeTransportQueueTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.Queue = src.Queue;
                result.FailRetry = src.FailRetry;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleExchangeTransportConnectorTable)
            {
                OmegaSDKRuleExchangeTransportConnector result = new OmegaSDKRuleExchangeTransportConnector();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleExchangeTransportConnectorTable;
                result.Fina = src.Fina;
                result.Type = src.Type;
                result.Connector = src.Connector;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleInformationStorageMailboxDatabaseTable)
            {
                OmegaSDKRuleInformationStorageMailboxDatabase result = new OmegaSDKRuleInformationStorageMailboxDatabase();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleInformationStorageMailboxDatabaseTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.StorageGroup = src.StorageGroup;
                result.Database = src.Database;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.Algorithm = src.Algorithm;
                result.FailIfNotMount = src.FailIfNotMount;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable)
            {
                OmegaSDKRuleInformationStorageMailboxDatabaseStatus result = new OmegaSDKRuleInformationStorageMailboxDatabaseStatus();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable;
                // The status rule copies just the extra column on top of the common fields.
                result.extra = src.extra;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)
            {
                OmegaSDKRuleInformationStoragePublicFolderDatabase result = new OmegaSDKRuleInformationStoragePublicFolderDatabase();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleInformationStoragePublicFolderDatabaseTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.StorageGroup = src.StorageGroup;
                result.Database = src.Database;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.Algorithm = src.Algorithm;
                result.FailIfNotMount = src.FailIfNotMount;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleMailboxSizeLimitTable)
            {
                OmegaSDKRuleMailboxSizeLimit result = new OmegaSDKRuleMailboxSizeLimit();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleMailboxSizeLimitTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.StorageGroup = src.StorageGroup;
                result.Database = src.Database;
                result.Mailbox = src.Mailbox;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.IgnoreDisabledMB = src.IgnoreDisabledMB;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleMailboxMessageCountTable)
            {
                OmegaSDKRuleMailboxMessageCount result = new OmegaSDKRuleMailboxMessageCount();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleMailboxMessageCountTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.StorageGroup = src.StorageGroup;
                result.Database = src.Database;
                result.Mailbox = src.Mailbox;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.IgnoreDisabledMB = src.IgnoreDisabledMB;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleMailboxInactiveMailboxTable)
            {
                OmegaSDKRuleMailboxInactiveMailbox result = new OmegaSDKRuleMailboxInactiveMailbox();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleMailboxInactiveMailboxTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.StorageGroup = src.StorageGroup;
                result.Database = src.Database;
                result.Mailbox = src.Mailbox;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.IgnoreDisabledMB = src.IgnoreDisabledMB;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleMailboxInactiveMailboxUserTable)
            {
                OmegaSDKRuleMailboxInactiveMailboxUser result = new OmegaSDKRuleMailboxInactiveMailboxUser();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleMailboxInactiveMailboxUserTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.StorageGroup = src.StorageGroup;
                result.Database = src.Database;
                result.Mailbox = src.Mailbox;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.IgnoreDisabledMB = src.IgnoreDisabledMB;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleMailboxQuotaTable)
            {
                OmegaSDKRuleMailboxQuota result = new OmegaSDKRuleMailboxQuota();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleMailboxQuotaTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.StorageGroup = src.StorageGroup;
                result.Database = src.Database;
                result.Mailbox = src.Mailbox;
                result.Exclude = src.Exclude;
                result.UseAsRegExpr = src.UseAsRegExpr;
                result.IssueWarningQuota = src.IssueWarningQuota;
                result.ProhibitSendQuota = src.ProhibitSendQuota;
                result.ProhibitSendRecvQuota = src.ProhibitSendRecvQuota;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleSMTPProtocolTable)
            {
                OmegaSDKRuleSMTPProtocol result = new OmegaSDKRuleSMTPProtocol();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleSMTPProtocolTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.Logon = src.Logon;
                // A null or empty stored password passes through unchanged. A non-empty one goes
                // to EncryptOrDecryptPassword together with the row's Logon and false, so the
                // result carries the value that call returns.
                result.Password = string.IsNullOrEmpty(src.Password) ? src.Password : DrareVel.Utilities.EncryptOrDecryptPassword(src.Logon, src.Password, false);   // stored encrypted (SaveSMTP/POP/IMAPProtocolRule)
                result.Port = src.Port;
                result.AuthMode = src.AuthMode;
                result.SSLMode = src.SSLMode;
                result.Helo = src.Helo;
                result.AllowUseExtension = src.AllowUseExtension;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRulePOPProtocolTable)
            {
                OmegaSDKRulePOPProtocol result = new OmegaSDKRulePOPProtocol();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRulePOPProtocolTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.Logon = src.Logon;
                // Same password handling as the SMTP branch, with the row's own Logon.
                result.Password = string.IsNullOrEmpty(src.Password) ? src.Password : DrareVel.Utilities.EncryptOrDecryptPassword(src.Logon, src.Password, false);   // stored encrypted (SaveSMTP/POP/IMAPProtocolRule)
                result.Port = src.Port;
                result.AuthMode = src.AuthMode;
                result.SSLMode = src.SSLMode;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            if (rule is OmegaSDKRuleIMAPProtocolTable)
            {
                OmegaSDKRuleIMAPProtocol result = new OmegaSDKRuleIMAPProtocol();
                result.AssignOmegaRuleBaseData(rule);
                var src = rule as OmegaSDKRuleIMAPProtocolTable;
                result.low = src.low;
                result.medium = src.medium;
                result.critical = src.critical;
                result.SavePredictorOnly = src.SavePredictorOnly;
                result.Fina = src.Fina;
                result.Logon = src.Logon;
                // Same password handling again; Mailbox is the only extra column over POP.
                result.Password = string.IsNullOrEmpty(src.Password) ? src.Password : DrareVel.Utilities.EncryptOrDecryptPassword(src.Logon, src.Password, false);   // stored encrypted (SaveSMTP/POP/IMAPProtocolRule)
                result.Port = src.Port;
                result.AuthMode = src.AuthMode;
                result.SSLMode = src.SSLMode;
                result.Mailbox = src.Mailbox;
                result.supported_node_types = new List<string>() { "windows" };
                return result;
            }

            // Reached by a non-null row whose type matches no branch above, including a row loaded
            // as the plain OmegaSDKRuleTable.
            throw new Exception("Not implemented");
        }

        private static Type DetermineRuleType(string discriminator)
        {
            // Looks for a subclass of OmegaSDKRuleTable whose class name equals the discriminator
            // plus "table", ignoring case. For example, a discriminator "OmegaSDKRulePS" gives
            // "OmegaSDKRulePStable", which matches OmegaSDKRulePSTable. The first search runs over
            // the assembly that defines the mail flow test table.
            var result = typeof(OmegaSDKRuleMailFlowTestTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (result != null)
            {
                return result;
            }

            // The second search covers the assembly that defines OmegaSDKRuleTable itself. When
            // both are the same assembly, this repeats the first search and finds nothing new.
            result = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (result != null)
            {
                return result;
            }

            // With no match the base type is returned. The query then loads the row as whatever
            // class the context maps it to, and TranslateDbObject may reach its throw.
            return typeof(OmegaSDKRuleTable);
        }

        private static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>(WeltaRoContext context, string name) where T : OmegaSDKRuleTable
        {
            // OfType<T> narrows the query to one entity type, so the derived columns and class
            // come back. With several rows of that type and name, FirstOrDefault picks one, and
            // none gives null.
            return context.omegasdkrules.OfType<T>().Where(m => m.name == name).FirstOrDefault();
        }

        public static OmegaSDKRuleTable GetRuleByName(this WeltaRoContext context, string name)
        {
            // Only the table name is formatted into the text. The name is bound as @p0 through
            // SqlQuery's parameter list.
            string queryString = string.Format("select [DISCRIMINATOR] from {0} where NAME = @p0", "VALNEVO_OMEGA_EXCHANGE_RULE");
            // If several rows share the name, this takes the first discriminator returned, and the
            // typed query below then looks only at rows of that type.
            string ruleType = context.Database.SqlQuery<string>(queryString, name).FirstOrDefault();
            // No row with this name: null, which Marshal.GetWrap turns into an exception.
            if (ruleType == null)
            {
                return null;
            }
            var specifiedType = DetermineRuleType(ruleType);
            // InternalGetRuleByNameAndType is reached by its name as a string and needs the
            // NonPublic and Static flags because it is private static. Renaming it or changing its
            // signature makes GetMethod return null and this line throw.
            var method = typeof(SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(new Type[] { specifiedType });
            // The static method takes no target, so the target is null; the arguments are the
            // context and the name, in that order.
            return method.Invoke(null, new object[] { context, name }) as OmegaSDKRuleTable;
        }
    }
}
