/*
 * Defines the serializable data shapes for relators, forecasts, network scans, system info, SNMP
 * trap credentials and server time, plus a converter between concrete baseline rules and marshal
 * records. Wrap picks a type tag from the rule's exact runtime type, decides whether the rule
 * needs task state, and stores the rule as JSON. Unwrap and Convertwrap read the tag back
 * case-insensitively and deserialize the JSON into the matching class. Both directions use the
 * same Json.NET setting, so nested type names written on the way out are honoured on the way in.
 * The data classes hold no logic.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

using DrareVel;
using BrireVia;
using TellaVo;

namespace TelbeTia
{
    /// <summary>
    /// Relator settings saved as a database object: scheduling, suspension, time zone, alerting,
    /// prerequisite rule and post-relator options, with child collections carried as lists. Only
    /// members marked [DataMember] take part in data-contract serialization, so a new field needs
    /// the attribute to travel.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaRelator : OmegaDbObject
    {
        /// <summary>
        /// suspend_start_time_utc and suspend_minutes are nullable, so an absent value stays null
        /// rather than becoming a default time or 0.
        /// </summary>
        [DataMember]
        public DateTime? suspend_start_time_utc { get; set; }
        [DataMember]
        public int? suspend_minutes { get; set; } 
        [DataMember]
        public int? pool_id { get; set; } 
        /// <summary>
        /// The plain Boolean flags here read false when they are absent from the input.
        /// </summary>
        [DataMember]
        public Boolean auto_resolution { get; set; } 
        [DataMember]
        public Boolean use_time_zone { get; set; }
        [DataMember]
        public string time_zone { get; set; }
        [DataMember]
        public Boolean DST { get; set; }
        [DataMember]
        public int? sla_root_cause { get; set; }
        [DataMember]
        public Boolean rerun_if_cancelled { get; set; }
        [DataMember]
        public Boolean fire_group_alert_always { get; set; }
        [DataMember]
        public int? fire_once_every { get; set; } 
        [DataMember]
        public int? recheck_interval { get; set; }
        [DataMember]
        public int? priority { get; set; }
        [DataMember]
        public string custom_priority_text { get; set; }
        /// <summary>
        /// trace_flag is a plain int, unlike most numeric settings here, so it reads 0 rather than
        /// null when absent.
        /// </summary>
        [DataMember]
        public int trace_flag { get; set; }

        /// <summary>
        /// Nullable Guid, so an absent post relator stays null instead of becoming Guid.Empty.
        /// </summary>
        [DataMember]
        public Guid? post_relator_uuid { get; set; }

        [DataMember]
        public int? post_relator_every { get; set; }
        [DataMember]
        public int? post_relator_for { get; set; }
        [DataMember]
        public Boolean post_relator_broken_node_only { get; set; }
        [DataMember]
        public Boolean not_run_rules_on_inaccessible_node { get; set; }
        [DataMember]
        public string run_prereq_rule_on_custom_node { get; set; }
        [DataMember]
        public Boolean fire_event_on_prereq_rule { get; set; }
        /// <summary>
        /// bool? gives three states, true, false and null, where the neighbouring flags have only
        /// two.
        /// </summary>
        [DataMember]
        public bool? prereq_rule_sla_status { get; set; }
        [DataMember]
        public string prereq_rule_sla_instance { get; set; }
        [DataMember]
        public string category { get; set; }
        [DataMember]
        public string subcategory { get; set; }
        [DataMember]
        public int? timeout { get; set; }

        // Support the old JSON format;  new format to be all loaded as a table
        [DataMember]
        public List<OmegaRelatorRule> rules { get; set; }
        /// <summary>
        /// Json.NET leaves these list properties null when their key is absent, so readers must
        /// allow a null list as well as an empty one.
        /// </summary>
        [DataMember]
        public List<OmegaRelatorMGroup> mgroups { get; set; }
        [DataMember]
        public List<OmegaRelatorAlert> alerts { get; set; }
        [DataMember]
        public List<OmegaRelatorEscalation> escalations { get; set; }
        [DataMember]
        public List<OmegaRelatorNotification> notifications { get; set; }
        [DataMember]
        public List<OmegaRelatorSchedule> schedules { get; set; } 
        [DataMember]
        public List<OmegaRelatorScheduleExclude> scheduleexcludes { get; set; }
    }

    /// <summary>
    /// Input for a schedule forecast on one machine: the from/to window as strings, schedules and
    /// exclusions as arrays, and time zone settings with the same names as on OmegaRelator.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RelatorForecast
    {
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public string from { get; set; }  // UTC
        [DataMember]
        public string to { get; set; }
        [DataMember]
        public OmegaRelatorSchedule[] schedules { get; set; }
        [DataMember]
        public OmegaRelatorScheduleExclude[] scheduleexcludes { get; set; }
        [DataMember]
        public Boolean use_time_zone { get; set; }
        [DataMember]
        public string time_zone { get; set; }
        [DataMember]
        public Boolean DST { get; set; }
    }

    /// <summary>
    /// Converts between concrete baseline rule objects and OmegaRuleMarshal records; the ruleType
    /// strings Wrap writes are the ones Convertwrap accepts, so a tag added to one side must be
    /// added to the other.
    /// </summary>
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// Copies name and description, sets ruleType from the exact runtime type, turns on
        /// bUseTaskState for the FILE, WUS and PS cases that need it, then stores the whole rule as
        /// JSON. The match uses ==, not is, so a subclass of a listed rule type is not recognized
        /// and reaches the throw at the end; a null rule fails on the first property read.
        /// </summary>
        public static OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            OmegaRuleMarshal marshal = new OmegaRuleMarshal();

            marshal.name = rule.name;
            marshal.description = rule.description;

            // Not really used, a place holder for dynamic now
            marshal.assemblyPrefix = string.Empty;

            // Update KernelConstants.cs ( RuleTypes ), and OmegaRuntime.cs ( CreateRuleFromJson ) too
            //
            Type t = rule.GetType();

            // Starts false, so every branch that does not set it leaves task state off; only the
            // FILE, WUS and PS branches can turn it on.
            marshal.bUseTaskState = false;    // True if this rule type use task state

            if (t == typeof(OmegaBaselineRuleSLA))
            {
                marshal.ruleType = "SLA";
            }
            else if (t == typeof(OmegaBaselineRuleAS400Status))
            {
                marshal.ruleType = "AS400_STATUS";
            }
            else if (t == typeof(OmegaBaselineRuleAS400Perf))
            {
                marshal.ruleType = "AS400_PERF";
            }
            else if (t == typeof(OmegaBaselineRuleAS400Text))
            {
                marshal.ruleType = "AS400_TEXT";
            }
            else if (t == typeof(OmegaBaselineRuleAS400MsgQ))
            {
                marshal.ruleType = "AS400_MSGQ";
            }
            else if (t == typeof(OmegaBaselineRuleFile))
            {
                marshal.ruleType = "FILE";

                // FILE needs task state in two cases: test_exist and test_object_changed are both
                // non-null and test_changed_use_content is true, or test_object_size is 3 or 4.
                // Example: test_exist set, test_object_changed null, test_object_size 3 gives true
                // through the second test; the same rule with test_object_size 2 gives false.
                var me = (rule as OmegaBaselineRuleFile);
                if (me.test_exist != null && me.test_object_changed != null && me.test_changed_use_content == true)
                    marshal.bUseTaskState = true;
                else if (me.test_object_size == 3 || me.test_object_size == 4)
                    marshal.bUseTaskState = true;
            }
            else if (t == typeof(OmegaBaselineRuleWUS))
            {
                marshal.ruleType = "WUS";
                // WUS rules always use task state, whatever their settings.
                marshal.bUseTaskState = true;
            }
            else if (t == typeof(OmegaBaselineRulePrinter))
            {
                marshal.ruleType = "PRINTER";
            }
            else if (t == typeof(OmegaBaselineRuleReg))
            {
                marshal.ruleType = "REGISTRY";
            }
            else if (t == typeof(OmegaBaselineRuleConnect))
            {
                marshal.ruleType = "CONNECT";
            }
            else if (t == typeof(OmegaBaselineRuleCommand))
            {
                marshal.ruleType = "COMMAND";
            }
            else if (t == typeof(OmegaBaselineRuleSSLCert))
            {
                marshal.ruleType = "SSLCERT";
            }
            else if (t == typeof(OmegaBaselineRuleDown))
            {
                marshal.ruleType = "DOWN";
            }
            else if (t == typeof(OmegaBaselineRuleService))
            {
                marshal.ruleType = "SERVICE";
            }
            else if (t == typeof(OmegaBaselineRuleProc))
            {
                marshal.ruleType = "PROC";
            }
            else if (t == typeof(OmegaBaselineRulePerf))
            {
                marshal.ruleType = "PERFORMANCE";
            }
            else if (t == typeof(OmegaBaselineRulePS))
            {
                marshal.ruleType = "PS";

                OmegaBaselineRulePS r = (rule as OmegaBaselineRulePS);
                // Task state is turned on when the script contains SetTaskState or
                // DiscoverSFTPChanges anywhere; IndexOf(string) is case-sensitive, so settaskstate
                // would not match. With a null script the ?. yields a null int?, and null >= 0 is
                // false, so the flag stays false.
                if (r.script?.IndexOf("SetTaskState") >= 0 || r.script?.IndexOf("DiscoverSFTPChanges") >= 0)
                    marshal.bUseTaskState = true;
            }
            else if (t == typeof(OmegaBaselineRuleWMI))
            {
                marshal.ruleType = "WMI";
            }
            else if (t == typeof(OmegaBaselineRuleUnix))
            {
                // All five Unix tags come from this one class; the tag is chosen from category,
                // and any value other than AIX, HPUX, SCO or SUNOS lands in the LINUX branch
                // through default.
                var unixRule = (rule as OmegaBaselineRuleUnix);

                switch (unixRule.category.Int2Enum(RuleUnixType.LINUX))
                {
                    case RuleUnixType.LINUX:
                    default:
                        {
                            marshal.ruleType = "LINUX";
                            break;
                        }

                    case RuleUnixType.AIX:
                        {
                            marshal.ruleType = "AIX";
                            break;
                        }

                    case RuleUnixType.HPUX:
                        {
                            marshal.ruleType = "HPUX";
                            break;
                        }

                    case RuleUnixType.SCO:
                        {
                            marshal.ruleType = "SCO";
                            break;
                        }

                    case RuleUnixType.SUNOS:
                        {
                            marshal.ruleType = "SUNOS";
                            break;
                        }
                }


            }
            else
            {
                // Unknown types fail with a plain Exception naming the full type, before any JSON
                // is produced.
                throw new Exception("Unknown Rule type: " + t.ToString());
            }

            // Serialize to json off line
            //
            var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto };
            // TypeNameHandling.Auto writes $type only where a nested value's runtime type differs
            // from its declared type; the root rule carries no type name, so reading it back
            // relies on the ruleType tag to pick the class.
            marshal.json = JsonConvert.SerializeObject(rule, settings);

            return marshal;
        }

        /// <summary>
        /// Reverses Wrap using only ruleType and json; the marshal's name, description and
        /// bUseTaskState are not read, so the rule's values all come from the JSON. A null marshal
        /// throws NullReferenceException.
        /// </summary>
        public static OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            return Convertwrap(rule.ruleType, rule.json);
        }

        /// <summary>
        /// Deserializes json into the class matching type, compared case-insensitively, so "sla"
        /// and "SLA" both give OmegaBaselineRuleSLA. A null type compares unequal to every tag and
        /// ends at MyUserException, as does any unlisted tag.
        /// </summary>
        public static OmegaRuleBase Convertwrap(string type, string json)
        {
            var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto };

            if (string.Compare(type, "SLA", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleSLA>(json, settings);
            }
            else if (string.Compare(type, "AS400_STATUS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleAS400Status>(json, settings);
            }
            else if (string.Compare(type, "AS400_PERF", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleAS400Perf>(json, settings);
            }
            else if (string.Compare(type, "AS400_TEXT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleAS400Text>(json, settings);
            }
            else if (string.Compare(type, "AS400_MSGQ", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleAS400MsgQ>(json, settings);
            }
            else if (string.Compare(type, "WUS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleWUS>(json, settings);
            }
            else if (string.Compare(type, "PRINTER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePrinter>(json, settings);
            }
            else if (string.Compare(type, "REGISTRY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleReg>(json, settings);
            }
            else if (string.Compare(type, "CONNECT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleConnect>(json, settings);
            }
            else if (string.Compare(type, "COMMAND", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleCommand>(json, settings);
            }
            else if (string.Compare(type, "FILE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleFile>(json, settings);
            }
            else if (string.Compare(type, "SSLCERT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleSSLCert>(json, settings);
            }
            else if (string.Compare(type, "DOWN", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleDown>(json, settings);
            }
            else if (string.Compare(type, "SERVICE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(json, settings);
            }
            else if (string.Compare(type, "PROC", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleProc>(json, settings);
            }
            else if (string.Compare(type, "PERFORMANCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePerf>(json, settings);
            }
            else if (string.Compare(type, "PS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(json, settings);
            }
            else if (string.Compare(type, "WMI", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaBaselineRuleWMI>(json, settings);
            }
            else if (string.Compare(type, "LINUX", true) == 0 || string.Compare(type, "AIX", true) == 0
                        || string.Compare(type, "HPUX", true) == 0 || string.Compare(type, "SCO", true) == 0
                        || string.Compare(type, "SUNOS", true) == 0)
            {
                // All five Unix tags give the same class and the tag itself is not passed on, so
                // the category stored in the JSON is what keeps the distinction.
                return JsonConvert.DeserializeObject<OmegaBaselineRuleUnix>(json, settings);
            }
            else
            {
                // Unlisted tags raise MyUserException with the tag in the message, a different
                // exception type from the one Wrap throws.
                throw new MyUserException("Unknown type: {0}", type);
            }
        }
    }

    /// <summary>
    /// Network scan tied to one cluster name; everything else comes from OmegaScanNetwork.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaScanNetworkCluster : OmegaScanNetwork
    {
        [DataMember]
        public string cluster { get; set; }
    }

    /// <summary>
    /// SNMP scan options. port is nullable and stays null when not given, while timeout, retry and
    /// thread_limit are plain ints that read 0 when absent.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaScanNetworkSnmp : OmegaScanNetwork
    {
        [DataMember]
        public int? port { get; set; } 
        [DataMember]
        public int timeout { get; set; }
        [DataMember]
        public int retry { get; set; }
        [DataMember]
        public int thread_limit { get; set; }
        [DataMember]
        public Boolean poll_neighbors { get; set; }
        [DataMember]
        public Boolean set_downport_flag { get; set; }
        [DataMember]
        public Boolean include_links { get; set; }
        [DataMember]
        public string console_logon { get; set; }
        [DataMember]
        public string console_password { get; set; }
        /// <summary>
        /// credentials and segments stay null when absent from the input, like the other list
        /// members.
        /// </summary>
        [DataMember]
        public List<ScanCredential> credentials { get; set; }
        [DataMember]
        public List<ScanNetworkSegment> segments { get; set; }
    }

    /// <summary>
    /// IP range scan; it has the same timeout, retry and thread_limit as the SNMP variant but holds
    /// its targets in ipranges, using the same ScanNetworkSegment type.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaScanNetworkIP : OmegaScanNetwork
    {
        [DataMember]
        public int timeout { get; set; }
        [DataMember]
        public int retry { get; set; }
        [DataMember]
        public int thread_limit { get; set; }
        [DataMember]
        public List<ScanNetworkSegment> ipranges { get; set; }
    }

    /// <summary>
    /// Directory-based scan: domain controller, logon, OU and Boolean filters, all of which read
    /// false when absent.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaScanNetworkAD : OmegaScanNetwork
    {
        [DataMember]
        public string domain_controller { get; set; }
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public string password { get; set; }
        [DataMember]
        public string ou { get; set; }
        [DataMember]
        public Boolean server_only { get; set; }
        [DataMember]
        public Boolean scan_printer_queue { get; set; }
        [DataMember]
        public Boolean save_printer_queue_only { get; set; }
        [DataMember]
        public Boolean live_only { get; set; }
        [DataMember]
        public Boolean auto_delete { get; set; }
        [DataMember]
        public string auto_delete_move_to { get; set; }
    }

    /// <summary>
    /// Base for the cluster, SNMP, IP and AD scans; values held as strings, such as exclude_nodes,
    /// run_on_engines, start_time and repeat_until, are neither parsed nor checked here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaScanNetwork : OmegaDbObject
    {
        // can not be Omega (localhost)
        [DataMember]
        public string exclude_nodes { get; set; }
        [DataMember]
        public string save_to_group { get; set; }
        [DataMember]
        public string license_to_products { get; set; }
        [DataMember]
        public string run_on_engines { get; set; }
        [DataMember]
        public Boolean use_engine_location { get; set; } // don't save to database
        [DataMember]
        public string credential { get; set; }
        [DataMember]
        public string calendar { get; set; }
        [DataMember]
        public string start_time { get; set; }
        /// <summary>
        /// repeat_every is nullable but its unit is a plain int, so an absent unit reads 0 even
        /// when repeat_every is set.
        /// </summary>
        [DataMember]
        public int? repeat_every { get; set; }
        [DataMember]
        public int repeat_every_unit { get; set; }
        [DataMember]
        public string repeat_until { get; set; }
        [DataMember]
        public string alert { get; set; }
        [DataMember]
        public int trace_flag { get; set; }
        [DataMember]
        public string category { get; set; }
        [DataMember]
        public string subcategory { get; set; }
    }

    /// <summary>
    /// Network and wifi figures; AP is a plain int that reads 0 when absent, while the other counts
    /// and rates are nullable and stay null when not given.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSuperConsole
    {
        [DataMember]
        public int ? internet_usage { get; set; }
        [DataMember]
        public double? internet_in_mbps { get; set; }
        [DataMember]
        public double? internet_out_mbps { get; set; }
        [DataMember]
        public int AP { get; set; }
        [DataMember]
        public int ? wifi_client_count { get; set; }
        [DataMember]
        public int? wifi_guest_count { get; set; }
    }

    /// <summary>
    /// System-wide settings and license flags on top of OmegaSystemInfoBase. It has no
    /// data-contract attributes, so DataContractSerializer would include all of its public
    /// properties, and Json.NET does the same by default.
    /// </summary>
    public class OmegaSystemInfo : OmegaSystemInfoBase
    {
        public List<string> vendors { get; set; }
        public Boolean is_pelvatra_reporter_licensed { get; set; }
        public Boolean is_pelvatra_siem_complete_licensed { get; set; }
        public Boolean is_total_application_assurance_licensed { get; set; }
        public string cloud_subscription_size { get; set; }
        public Dictionary<string, List<string>> vendorLicensable { get; set; }
        public Dictionary<string, List<VendorCMDBXProp>> vendorCMDBXProp { get; set; }
        public int iPoolSize { get; set; }
        public List<string> acuEngines { get; set; }
        public Boolean bUseCustomHeartbeat { get; set; }
        public Dictionary<string, string> dictSystemEvent2Internal { get; set; }
        public Boolean bUseOldPingImpl { get; set; }
        public int ExecJobKeepDays { get; set; }
        public List<string> extraColumns { get; set; }
        public Dictionary<string, string> dictExtraCustomColumns { get; set; }  // from web.config
        public string TSAUrl { get; set; }
    }

    /// <summary>
    /// Protocol and algorithm are kept as plain ints, so values other than the listed codes are not
    /// rejected here.
    /// </summary>
    public class OmegaSnmpTrapAuth
    {
        public string SnmpUser { get; set; }
        public string SnmpAuthPassword { get; set; }
        public string SnmpEncryptPassword { get; set; }
        public int AuthenticationProtocol { get; set; }  // 0 md5, 1 sha1
        public int EncryptionAlgorithm { get; set; }     // 0 DES, 1 AES
    }

    /// <summary>
    /// Request naming a time zone, with a flag to leave out daylight saving.
    /// </summary>
    public class OmegaServerTimeReq
    {
        public string TZ { get; set; }
        public Boolean bNoDST { get; set; }
    }

    /// <summary>
    /// Reply with the current UTC time, the local-to-UTC offset and the zone name.
    /// </summary>
    public class OmegaServerTime
    {
        public DateTime utcNow { get; set; }
        public int local2UtcDiff { get; set; }   // In mode (use DrareVel.Timezone2Min)
        public string TZ { get; set; }
    }
}
