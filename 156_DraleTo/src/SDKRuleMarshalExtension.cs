/*
 * Turns stored rule entities, which are classes derived from OmegaSDKRuleTable, into the matching
 * rule model objects, and loads a stored rule by its name. TranslateDbObject picks a branch by the
 * entity's runtime class. For the VMware performance, summary and status families it then also
 * picks a concrete model class by rule_type. Each branch copies the shared base data and that
 * family's own fields, then sets supported_node_types. GetRuleByName first reads the discriminator
 * column with raw SQL and maps it to an entity class by reflection. It then calls a generic Entity
 * Framework query through reflection so that OfType filters on that concrete class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaVo;
using RalriTor;
using FenraBex.Models;
using FenraBex;
using EvdeNix;
using Constants = EvdeNix.Constants;

namespace DraleTo
{
    /// <summary>
    /// Stateless extension methods. The only data shared between calls is what the given context
    /// holds.
    /// </summary>
    public static class SDKRuleMarshalExtension
    {
        /// <summary>
        /// Returns null for a null input. Otherwise the `is` tests run top to bottom, so an entity
        /// is handled by the first listed class it is an instance of. An unknown rule_type in a
        /// VMware family throws MyUserException, and an unlisted entity class throws a plain
        /// Exception.
        /// </summary>
        public static OmegaRuleBase TranslateDbObject(this OmegaSDKRuleTable rule)
        {
            if (rule == null) return null;

            if (rule is OmegaSDKRulePSTable)
            {
                var ret = new OmegaBaselineRulePS();

                // Base data is assigned first; the assignments after it then set the
                // script-specific fields on top of it.
                ret.AssignOmegaRuleBaseData(rule);
                var psrule = rule as OmegaSDKRulePSTable;
                ret.timeout = psrule.timeout;
                ret.broken_if_timeout = psrule.broken_if_timeout;
                ret.script = psrule.script;
                ret.title = psrule.title;
                ret.hide_script = psrule.hide_script;
                ret.pre_script = psrule.pre_script;

                // If the parameter collection is null, parameters is not assigned here and keeps
                // whatever the new object already held. An empty collection gives an empty list.
                if (psrule.omegasdkrulepsparams != null)
                {
                    ret.parameters = new List<OmegaRulePSParam>();
                    // Sorting by name makes the output order independent of the order in which
                    // rows come back, so two translations of the same rule list their parameters
                    // the same way.
                    foreach (var param in psrule.omegasdkrulepsparams.OrderBy(m => m.name).ToList())
                    {
                        ret.parameters.Add(new OmegaRulePSParam
                        {
                            name = param.name,
                            value = param.value,
                            type = param.type
                        });
                    }
                }

                // Only this branch sets product, and it takes the value from Marshal rather than
                // from the stored row.
                ret.product = DraleTo.Marshal.GetProductName();
                // Script rules are the only family here offered for windows, unix and esx nodes
                // together.
                ret.supported_node_types = new List<string> { "windows",
                            "unix",
                            "esx"};

                return ret;
            }
            else if (rule is OmegaSDKRuleVMwarePerformanceTable)
            {
                // The declared type is the shared base, so the field copies below are written once
                // for all five concrete performance classes.
                OmegaBaselineRulePerf ret;
                // Compared with ==, so the stored rule_type must equal the constant exactly. Any
                // other value throws before any data is copied.
                if (rule.rule_type == Constants.uuidHostPerformance)
                {
                    ret = new OmegaSDKRuleHostPerformance();
                }
                else if (rule.rule_type == Constants.uuidVMPerformance)
                {
                    ret = new OmegaSDKRuleVMPerformance();
                }
                else if (rule.rule_type == Constants.uuidResourcePoolPerformance)
                {
                    ret = new OmegaSDKRuleResourcePoolPerformance();
                }
                else if (rule.rule_type == Constants.uuidClusterPerformance)
                {
                    ret = new OmegaSDKRuleClusterPerformance();
                }
                else if (rule.rule_type == Constants.uuidDatacenterPerformance)
                {
                    ret = new OmegaSDKRuleDatacenterPerformance();
                }
                else
                    throw new DrareVel.MyUserException("Unknown Rule Type: {0}", rule.rule_type);
                
                // The node-type chain further down reads ret.rule_type, not rule.rule_type, so it
                // sees whatever value this call leaves on ret.
                ret.AssignOmegaRuleBaseData(rule);
                // The `is` check above means this cast cannot yield null here.
                var perfRule = rule as OmegaSDKRuleVMwarePerformanceTable;
                ret.rule_option = perfRule.rule_option;
                ret.method = perfRule.method;
                ret.perf_object = perfRule.perf_object;
                ret.perf_counter = perfRule.perf_counter;
                ret.perf_instance_include = perfRule.perf_instance_include;
                ret.perf_instance = perfRule.perf_instance;
                ret.instance_use_regexp = perfRule.instance_use_regexp;
                ret.algorithm = perfRule.algorithm;
                ret.calculation = perfRule.calculation;
                ret.delta_interval = perfRule.delta_interval;
                ret.scale = perfRule.scale;
                ret.compare = perfRule.compare;
                ret.value_1 = perfRule.value_1;
                ret.value_2 = perfRule.value_2;
                ret.acceptable_operation = perfRule.acceptable_operation;
                ret.approaching_limit = perfRule.approaching_limit;
                ret.at_limit = perfRule.at_limit;
                ret.exceed_limit = perfRule.exceed_limit;
                ret.major_overload = perfRule.major_overload;
                ret.continue_check = perfRule.continue_check;
                ret.subrule_logic = perfRule.subrule_logic;
                ret.fire_individual = perfRule.fire_individual;
                ret.fina = perfRule.fina;
                ret.match_instance = perfRule.match_instance;
                ret.save_prd_only = perfRule.save_prd_only;
                // A null counter collection leaves omegaruleonecounters unassigned. Unlike script
                // parameters, counters keep their source order and are not sorted; rank is copied
                // as it stands.
                if (perfRule.omegasdkrulevmwareperformanceonecounters != null)
                {
                    ret.omegaruleonecounters = new List<OmegaRuleOneCounter>();
                    // Each counter becomes a new OmegaRuleOneCounter, so changes to the result do
                    // not touch the entity's counter objects.
                    foreach (var one in perfRule.omegasdkrulevmwareperformanceonecounters.ToList())
                    {
                        var onecounter = new OmegaRuleOneCounter();
                        onecounter.rank = one.rank;
                        onecounter.subrule_type = one.subrule_type;
                        onecounter.formula = one.formula;
                        onecounter.perf_object = one.perf_object;
                        onecounter.perf_counter = one.perf_counter;
                        onecounter.perf_instance_include = one.perf_instance_include;
                        onecounter.perf_instance = one.perf_instance;
                        onecounter.instance_use_regexp = one.instance_use_regexp;
                        onecounter.algorithm = one.algorithm;
                        onecounter.calculation = one.calculation;
                        onecounter.delta_interval = one.delta_interval;
                        onecounter.scale = one.scale;
                        onecounter.compare = one.compare;
                        onecounter.value_1 = one.value_1;
                        onecounter.value_2 = one.value_2;
                        onecounter.var_name = one.var_name;
                        ret.omegaruleonecounters.Add(onecounter);
                    }
                }

                // Maps rule_type to node kinds. For example, host performance gives ["esx"], VM
                // performance gives ["windows","unix"], and datacenter gives ["vm_datacenter"]. A
                // rule_type that passed the first chain but not this one still throws.
                if (ret.rule_type == Constants.uuidHostPerformance)
                {
                    ret.supported_node_types = new List<string> { "esx" };
                }
                else if (ret.rule_type == Constants.uuidVMPerformance)
                {
                    ret.supported_node_types = new List<string> { "windows",
                       "unix" };
                }
                else if (ret.rule_type == Constants.uuidResourcePoolPerformance)
                {
                    ret.supported_node_types = new List<string> { "vm_rspl" };
                }
                else if (ret.rule_type == Constants.uuidClusterPerformance)
                {
                    ret.supported_node_types = new List<string> { "vm_cluster" };
                }
                else if (ret.rule_type == Constants.uuidDatacenterPerformance)
                {
                    ret.supported_node_types = new List<string> { "vm_datacenter" };
                }
                else
                    throw new DrareVel.MyUserException("Unknown Rule Type: {0}", ret.rule_type);

                return ret;
            }
            else if (rule is OmegaSDKRuleVMwareSummaryTable)
            {
                // The summary family has four concrete classes, with no datacenter variant, so a
                // datacenter summary rule_type falls through to the exception.
                OmegaSDKRuleVMwareSummary ret;
                if (rule.rule_type == Constants.uuidHostSummary)
                {
                    ret = new OmegaSDKRuleHostSummary();
                }
                else if (rule.rule_type == Constants.uuidVMSummary)
                {
                    ret = new OmegaSDKRuleVMSummary();
                }
                else if (rule.rule_type == Constants.uuidResourcePoolSummary)
                {
                    ret = new OmegaSDKRuleResourcePoolSummary();
                }
                else if (rule.rule_type == Constants.uuidClusterSummary)
                {
                    ret = new OmegaSDKRuleClusterSummary();
                }
                else
                    throw new DrareVel.MyUserException("Unknown Rule Type: {0}", rule.rule_type);

                // Like the performance branch, base data is applied before the summary fields and
                // before the rule_type lookup below.
                ret.AssignOmegaRuleBaseData(rule);
                var summaryRule = rule as OmegaSDKRuleVMwareSummaryTable;
                ret.counter_name = summaryRule.counter_name;
                ret.ignore_total = summaryRule.ignore_total;
                ret.fire_individual = summaryRule.fire_individual;
                ret.scale = summaryRule.scale;
                ret.rule_option = summaryRule.rule_option;
                ret.compare = summaryRule.compare;
                ret.value_1 = summaryRule.value_1;
                ret.value_2 = summaryRule.value_2;
                ret.acceptable_operation = summaryRule.acceptable_operation;
                ret.approaching_limit = summaryRule.approaching_limit;
                ret.at_limit = summaryRule.at_limit;
                ret.exceed_limit = summaryRule.exceed_limit;
                ret.major_overload = summaryRule.major_overload;
                ret.save_prd_only = summaryRule.save_prd_only;
                ret.fina = summaryRule.fina;
                // Same node mapping as performance for host, VM, resource pool and cluster.
                if (ret.rule_type == Constants.uuidHostSummary)
                {
                    ret.supported_node_types = new List<string> { "esx" };
                }
                else if (ret.rule_type == Constants.uuidVMSummary)
                {
                    ret.supported_node_types = new List<string> { "windows",
                       "unix" };
                }
                else if (ret.rule_type == Constants.uuidResourcePoolSummary)
                {
                    ret.supported_node_types = new List<string> { "vm_rspl" };
                }
                else if (ret.rule_type == Constants.uuidClusterSummary)
                {
                    ret.supported_node_types = new List<string> { "vm_cluster" };
                }
                else
                    throw new DrareVel.MyUserException("Unknown Rule Type: {0}", ret.rule_type);

                return ret;
            }
            else if (rule is OmegaSDKRuleVMwareStatusTable)
            {
                // Status covers VM, datacenter, cluster and resource pool. Host status is a
                // separate entity class handled in the next branch.
                OmegaSDKRuleVMwareStatus ret;
                if (rule.rule_type == Constants.uuidVMStatus)
                {
                    ret = new OmegaSDKRuleVMStatus();
                }
                else if (rule.rule_type == Constants.uuidDatacenterStatus)
                {
                    ret = new OmegaSDKRuleDatacenterStatus();
                }
                else if (rule.rule_type == Constants.uuidClusterStatus)
                {
                    ret = new OmegaSDKRuleClusterStatus();
                }
                else if (rule.rule_type == Constants.uuidResourcePoolStatus)
                {
                    ret = new OmegaSDKRuleResourcePoolStatus();
                }
                else
                    throw new DrareVel.MyUserException("Unknown Rule Type: {0}", rule.rule_type);

                ret.AssignOmegaRuleBaseData(rule);
                var statusRule = rule as OmegaSDKRuleVMwareStatusTable;
                ret.green = statusRule.green;
                ret.yellow = statusRule.yellow;
                ret.red = statusRule.red;
                ret.gray = statusRule.gray;
                ret.poweron = statusRule.poweron;
                ret.poweroff = statusRule.poweroff;
                ret.suspended = statusRule.suspended;
                ret.fina = statusRule.fina;
                // VM status rules target windows and unix guests; the other three target the
                // vCenter container node kinds.
                if (ret.rule_type == Constants.uuidVMStatus)
                {
                    ret.supported_node_types = new List<string> { "windows",
                       "unix" };
                }
                else if (ret.rule_type == Constants.uuidDatacenterStatus)
                {
                    ret.supported_node_types = new List<string> { "vm_datacenter" };
                }
                else if (ret.rule_type == Constants.uuidClusterStatus)
                {
                    ret.supported_node_types = new List<string> { "vm_cluster" };
                }
                else if (ret.rule_type == Constants.uuidResourcePoolStatus)
                {
                    ret.supported_node_types = new List<string> { "vm_rspl" };
                }
                else
                    throw new DrareVel.MyUserException("Unknown Rule Type: {0}", ret.rule_type);

                return ret;
            }
            else if (rule is OmegaSDKRuleHostStatusTable)
            {
                // Host status has one fixed model class, so no rule_type check is made, and
                // rule_type does not affect the node types.
                var ret = new OmegaSDKRuleHostStatus();

                ret.AssignOmegaRuleBaseData(rule);
                var hostRule = rule as OmegaSDKRuleHostStatusTable;
                ret.connected = hostRule.connected;
                ret.disconnected = hostRule.disconnected;
                ret.unresponsive = hostRule.unresponsive;
                ret.maintenance = hostRule.maintenance;
                ret.fina = hostRule.fina;
                ret.supported_node_types = new List<string> { "esx" };

                return ret;
            }
            else if (rule is FenraBex.Models.OmegaSDKRuleHardwareStatusTable)
            {
                // Hardware status copies color flags plus separate sensor and NIC name filters,
                // each with its own case and whole-word options.
                var ret = new OmegaSDKRuleHardwareStatus();

                ret.AssignOmegaRuleBaseData(rule);
                var drule = rule as FenraBex.Models.OmegaSDKRuleHardwareStatusTable;
                ret.green = drule.green;
                ret.yellow = drule.yellow;
                ret.red = drule.red;
                ret.gray = drule.gray;
                ret.sensor = drule.sensor;
                ret.sensor_condition = drule.sensor_condition;
                ret.sensor_name = drule.sensor_name;
                ret.sensor_match_case = drule.sensor_match_case;
                ret.sensor_match_whole_word = drule.sensor_match_whole_word;
                ret.nic_condition = drule.nic_condition;
                ret.nic_name = drule.nic_name;
                ret.nic_match_case = drule.nic_match_case;
                ret.nic_match_whole_word = drule.nic_match_whole_word;
                ret.fire_individual = drule.fire_individual;
                ret.fina = drule.fina;

                // Hardware status is offered only for esx nodes.
                ret.supported_node_types = new List<string> { "esx" };
                return ret;
            }
            else if (rule is FenraBex.Models.OmegaSDKRuleSnapshotTable)
            {
                // Snapshot rules copy age, count and size thresholds together with the units they
                // are stored in, with no unit conversion here.
                var ret = new OmegaSDKRuleSnapshot();

                ret.AssignOmegaRuleBaseData(rule);
                var srule = rule as FenraBex.Models.OmegaSDKRuleSnapshotTable;
                ret.vm_condition = srule.vm_condition;
                ret.vm_name = srule.vm_name;
                ret.vm_match_case = srule.vm_match_case;
                ret.vm_match_whole_word = srule.vm_match_whole_word;
                ret.older_than = srule.older_than;
                ret.older_than_unit = srule.older_than_unit;
                ret.exceed_count = srule.exceed_count;
                ret.exceed_size = srule.exceed_size;
                ret.exceed_size_unit = srule.exceed_size_unit;
                ret.fina = srule.fina;

                // Snapshot rules are offered for esx hosts and for windows and unix guests.
                ret.supported_node_types = new List<string> {   "esx",
                                                                "windows",
                                                                "unix"};
                return ret;
            }
            else if (rule is FenraBex.Models.OmegaSDKRuleVersionAndPatchTable)
            {
                // Only version, build and fina are copied beyond the base data.
                var ret = new OmegaSDKRuleVersionAndPatch();

                ret.AssignOmegaRuleBaseData(rule);
                var srule = rule as FenraBex.Models.OmegaSDKRuleVersionAndPatchTable;
                ret.version = srule.version;
                ret.build = srule.build;
                ret.fina = srule.fina;

                ret.supported_node_types = new List<string> {   "esx"};
                return ret;
            }
            else if (rule is FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable)
            {
                // Idle session rules copy the idle-minute limit and a user name filter with its
                // match options.
                var ret = new OmegaSDKRulevCenterIdleSession();

                ret.AssignOmegaRuleBaseData(rule);
                var srule = rule as FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable;
                ret.exceed_count = srule.exceed_count;
                ret.idle_more_than_minutes = srule.idle_more_than_minutes;
                ret.terminate_user_condition = srule.terminate_user_condition;
                ret.terminate_user_name = srule.terminate_user_name;
                ret.terminate_user_match_case = srule.terminate_user_match_case;
                ret.terminate_user_match_whole_word = srule.terminate_user_match_whole_word;
                ret.fina = srule.fina;

                ret.supported_node_types = new List<string> {   "esx" };
                return ret;
            }
            else if (rule is FenraBex.Models.OmegaSDKRuleGuestToolTable)
            {
                // Guest tool rules copy version, state and boot-time tests plus the four color
                // flags, and target only windows and unix guests.
                var ret = new OmegaSDKRuleGuestTool();

                ret.AssignOmegaRuleBaseData(rule);
                var srule = rule as FenraBex.Models.OmegaSDKRuleGuestToolTable;
                ret.test_version = srule.test_version;
                ret.test_state = srule.test_state;
                ret.test_just_boot_minutes = srule.test_just_boot_minutes;
                ret.green = srule.green;
                ret.yellow = srule.yellow;
                ret.red = srule.red;
                ret.gray = srule.gray;
                ret.fina = srule.fina;

                ret.supported_node_types = new List<string> {   "windows",
                                                                "unix"};
                return ret;
            }
            else if (rule is FenraBex.Models.OmegaSDKRuleDatastoreVolumeTable)
            {
                // Datastore volume has the widest field set outside performance: a datastore name
                // filter, counter, offline and delta options, and the threshold fields.
                var ret = new OmegaSDKRuleDatastoreVolume();

                ret.AssignOmegaRuleBaseData(rule);
                var drule = rule as FenraBex.Models.OmegaSDKRuleDatastoreVolumeTable;
                ret.datastore = drule.datastore;
                ret.datastore_if_condition = drule.datastore_if_condition;
                ret.datastore_match_case = drule.datastore_match_case;
                ret.datastore_match_whole_word = drule.datastore_match_whole_word;
                ret.counter = drule.counter;
                ret.only_monitored_object = drule.only_monitored_object;
                ret.ignore_offline = drule.ignore_offline;
                ret.test_delta = drule.test_delta;
                ret.scale = drule.scale;
                ret.rule_option = drule.rule_option;
                ret.compare = drule.compare;
                ret.value_1 = drule.value_1;
                ret.value_2 = drule.value_2;
                ret.acceptable_operation = drule.acceptable_operation;
                ret.approaching_limit = drule.approaching_limit;
                ret.at_limit = drule.at_limit;
                ret.exceed_limit = drule.exceed_limit;
                ret.major_overload = drule.major_overload;
                ret.save_prd_only = drule.save_prd_only;
                ret.fire_individual = drule.fire_individual;
                ret.fina = drule.fina;

                // Four node kinds: esx, vm_datacenter, windows and unix.
                ret.supported_node_types = new List<string> {   "esx",
                                                                "vm_datacenter",
                                                                "windows",
                                                                "unix"};
                return ret;
            }
            else if (rule is FenraBex.Models.OmegaSDKRuleDatastoreVisibilityTable)
            {
                // Datastore visibility copies only the datastore name filter, fire_individual and
                // fina.
                var ret = new OmegaSDKRuleDatastoreVisibility();

                ret.AssignOmegaRuleBaseData(rule);
                var drule = rule as FenraBex.Models.OmegaSDKRuleDatastoreVisibilityTable;
                ret.datastore = drule.datastore;
                ret.datastore_if_condition = drule.datastore_if_condition;
                ret.datastore_match_case = drule.datastore_match_case;
                ret.datastore_match_whole_word = drule.datastore_match_whole_word;
                ret.fire_individual = drule.fire_individual;
                ret.fina = drule.fina;

                ret.supported_node_types = new List<string> {   "esx"};
                return ret;
            }
            else
            { 
                // Reached by any OmegaSDKRuleTable subclass not listed above, including the base
                // class itself.
                throw new Exception("Not implemented"); 
            }
        }

        /// <summary>
        /// Finds the entity class whose name equals the discriminator plus "table", ignoring case.
        /// For example, "OmegaSDKRuleSnapshot" matches OmegaSDKRuleSnapshotTable. The assembly of
        /// FenraBexContext is searched first, then the assembly of RalriTor.OmegaSDKRuleTable. If
        /// neither matches, the base class is returned.
        /// </summary>
        private static Type DetermineRuleType(string discriminator)
        {
            // IsSubclassOf excludes OmegaSDKRuleTable itself, so only derived classes can match.
            // All types in the assembly are scanned on every call; no result is cached.
            var ret = typeof(FenraBexContext).Assembly.GetTypes()
                .Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList()
                .Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (ret != null) return ret;

            // Checked only when the first assembly has no match, so a same-named class in the
            // first assembly wins.
            ret = typeof(RalriTor.OmegaSDKRuleTable).Assembly.GetTypes()
                .Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList()
                .Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (ret != null) return ret;

            // With the base class as T, OfType accepts any rule with that name, whatever its
            // class.
            return typeof(OmegaSDKRuleTable);
        }

        /// <summary>
        /// Generic so that OfType&lt;T&gt; gets a concrete type for the query. GetRuleByName
        /// supplies T at run time through reflection, and finds this method by its name string.
        /// </summary>
        private static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>(FenraBexContext context, string name) 
            where T : OmegaSDKRuleTable
        {
            // FirstOrDefault returns null when no rule of type T has this name; with several
            // matches it takes the first one the query returns.
            return context.omegasdkrules.OfType<T>().Where(m => m.name == name).FirstOrDefault();
        }

        public static OmegaSDKRuleTable GetRuleByName(this FenraBexContext context, string name)
        {
            // string.Format inserts only the fixed table and column names; the bracketed column is
            // quoted.
            string sql = string.Format("select [{0}] from {1} where {2} = @p0", "DISCRIMINATOR", "VALNEVO_OMEGA_VMWARE_RULE", "NAME");
            // If several rows share the name, only the first discriminator returned is used.
            var discriminator = context.Database.SqlQuery<string>(sql, name).FirstOrDefault();
            if (discriminator == null) return null;

            // Reflection turns the discriminator text into the entity class that the generic query
            // below uses as T.
            var ruleType = DetermineRuleType(discriminator);
            // The method is found by its name string, so renaming InternalGetRuleByNameAndType
            // makes GetMethod return null and this line throw. Exceptions from the invoked method
            // arrive wrapped in TargetInvocationException.
            return typeof(SDKRuleMarshalExtension)
                .GetMethod("InternalGetRuleByNameAndType", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .MakeGenericMethod(ruleType).Invoke(null, new object[] { context, name }) as OmegaSDKRuleTable;
        }//GetRuleByName
    }
}
