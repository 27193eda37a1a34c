/*
 * Describes a work order sent for execution: OmegaReqWO names the target nodes, the rules to run
 * with per-rule parameters and actions, how to reach the machines, and flags for test, recheck and
 * prerequisite handling. Its two helper methods join rule and node names with commas for display.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DrareVel;
using AAMWebApiData;
using NorviRa;
using BrireVia;

namespace TellaVo
{
    /// <summary>
    /// Pairs one rule with its parameter string and the per-rule settings a work order carries for
    /// it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaReqRule
    {
        [DataMember]
        public OmegaRuleMarshal rule { get; set; }
        [DataMember]
        public string parameters { get; set; }
        [DataMember]
        public bool prerequisite { get; set; }  // State Analyzers
        [DataMember]
        public OmegaConnTestSubType downrule_subtype { get; set; }  // State Analyzers
        [DataMember]
        public OmegaAction action { get; set; }
        [DataMember]
        public bool fire_event_always { get; set; } // event history
        [DataMember]
        public bool action_output_as_rca { get; set; } // event history
        [DataMember]
        public bool? event_status { get; set; } // event history
        [DataMember]
        public string task_state { get; set; }  // Event Monitoring
    }

    [DataContract]
    [Serializable]
    public class OmegaReqWO
    {
        [DataMember]
        public Guid uuid { get; set; }

        [DataMember]
        public int? job_number { get; set; }

        /// <summary>
        /// Defaults to the UTC time at which the object is constructed.
        /// </summary>
        [DataMember]
        public DateTime request_time_utc { get; set; } = DateTime.UtcNow;

        [DataMember]
        public string request_server { get; set; }

        [DataMember]
        public string request_user { get; set; }

        [DataMember]
        public string return_to { get; set; }

        [DataMember]
        public bool bUseRemoting { get; set; }

        [DataMember]
        public bool bPSHttps { get; set; }

        [DataMember]
        public int PSPort { get; set; }

        [DataMember]
        public string gMSA { get; set; }

        [DataMember]
        public OmegaResWOType wo_type { get; set; }

        [DataMember]
        public OmegaConnTestSubType wo_subtype { get; set; }

        [DataMember]
        public string relator { get; set; }  // executor machine name

        [DataMember]
        public string mgroup { get; set; } // executor machine group name

        /// <summary>
        /// rules and nodes start as empty lists, so the name helpers return an empty string on a
        /// new order.
        /// </summary>
        [DataMember]
        public List<OmegaReqRule> rules { get; set; } = new List<OmegaReqRule>();

        [DataMember]
        public List<NorviRa.OmegaCMDBXEntity> nodes { get; set; } =
            new List<NorviRa.OmegaCMDBXEntity>();

        [DataMember]
        public bool test_mode { get; set; }

        [DataMember]
        public bool recheck { get; set; }

        [DataMember]
        public bool not_run_rules_on_inaccessible_node { get; set; }

        [DataMember]
        public bool fire_event_on_prereq_rule { get; set; }

        [DataMember]
        public bool? prereq_rule_sla_status { get; set; }

        [DataMember]
        public string prereq_rule_sla_instance { get; set; }

        [DataMember]
        public int? sla_root_cause { get; set; }

        [DataMember]
        public RelatorTraceLevel trace_flag { get; set; }

        /// <summary>
        /// The dictionaries below have no initializer and stay null until assigned.
        /// </summary>
        [DataMember]
        public Dictionary<string, OmegaCMDBXEntity> reference_nodes { get; set; }

        [DataMember]
        public Dictionary<string, OmegaReqRule> reference_rules { get; set; }

        [DataMember]
        public OmegaCMDBXEntity prereq_custom_node { get; set; }

        [DataMember]
        public Dictionary<string, List<string>> outstanding_keywords { get; set; }

        [DataMember]
        public Dictionary<string, bool> product_ws_licenses { get; set; }

        /// <summary>
        /// Joins rule names with commas and no spaces, e.g. rules A and B give "A,B"; every entry
        /// and its rule must be non-null.
        /// </summary>
        public string GetRuleNames()
        {
            return string.Join(",", rules.Select(m => m.rule.name).ToArray());
        }

        /// <summary>
        /// Joins node names the same way; every node entry must be non-null.
        /// </summary>
        public string GetMachineNames()
        {
            return string.Join(",", nodes.Select(m => m.name).ToArray());
        }
    }
}
