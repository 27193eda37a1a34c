/*
 * Defines rule definitions as data contracts: OmegaRuleBase adds shared rule settings and a
 * node-type filter, OmegaPerfRuleBase adds performance-counter limits with a validity check, and
 * RuleExtraJson holds per-machine extra data found by upper-cased machine name. TestValidity
 * throws a user exception when the chosen rule option lacks the limit values it needs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DrareVel;
using AAMWebApiData;
using NorviRa;
using BrireVia;
using System.Xml.Serialization;

namespace TellaVo
{
    [DataContract]
    [Serializable]
    public class RuleExtraJson
    {
        [DataMember]
        public Dictionary<string, List<AAMWebApiServiceMacroEntity>> serviceMacros { get; set; }
        [DataMember]
        public Dictionary<string, List<AAMWebApiProcMacroEntity>> procMacros { get; set; }
        // machine, counter, instance
        [DataMember]
        public List<PerfLastValue> perfLastValues { get; set; }
        [DataMember]
        public List<LocationInfo> locations { get; set; }
        [DataMember]
        public List<MacroInfo> eids { get; set; }   // name = alias; description = input macro value
        [DataMember]
        public List<string> machines { get; set; }
        [DataMember]
        public Dictionary<string, string> pfx_passwords { get; set; }
        /// <summary>
        /// Looks up by machine.ToUpper(), so keys must be stored upper-case unless the dictionary
        /// compares without case; any exception, such as a missing key, a null machine or a null
        /// dictionary, yields null.
        /// </summary>
        public static RuleExtraJson ParseRuleExtra(string machine, Dictionary<string, RuleExtraJson> extraJsons)
        {
            try
            {
                return extraJsons[machine.ToUpper()];
            }
            catch
            {
                return null;
            }
        }
    }
    [DataContract]
    [Serializable]
    public class OmegaRuleBase : OmegaDbObject
    {
        [DataMember]
        public string assemblyPrefix { get; set; }
        [DataMember]
        public Guid rule_type { get; set; }
        [DataMember]
        public string rule_category { get; set; }
        [DataMember]
        public string subcategory { get; set; }
        [DataMember]
        public string console_comment { get; set; }
        [DataMember]
        public bool save_to_apu { get; set; }
        [DataMember]
        public bool logeach { get; set; }
        [DataMember]
        public int? logeach_after { get; set; }
        [DataMember]
        public bool check_occurrence { get; set; }
        [DataMember]
        public int? occurrence { get; set; }
        [DataMember]
        public int? reset_after { get; set; }
        [DataMember]
        public int? ignore_same_event_lookback { get; set; }
        [DataMember]
        public string application { get; set; }
        [DataMember]
        public string url { get; set; }
        [DataMember]
        public string runbook { get; set; }
        [DataMember]
        public string DataStore { get; set; } // not used at Omega
        [DataMember]
        public List<string> supported_node_types { get; set; }
        [DataMember]
        public bool always_isolate { get; set; }
        /// <summary>
        /// A null or empty supported list accepts every node. Otherwise a case-insensitive match of
        /// either type or subtype suffices, e.g. a list holding SQL accepts type "sql"; an empty
        /// type or subtype is never matched.
        /// </summary>
        public bool IsSupportedNodeType(string type, string subtype)
        {
            if (supported_node_types == null || supported_node_types.Count <= 0)
                return true;
            else
            {
                if (!string.IsNullOrEmpty(type) && supported_node_types.Any(m=>string.Compare(m,type, true) == 0))
                    return true;
                if (!string.IsNullOrEmpty(subtype) && supported_node_types.Any(m => string.Compare(m, subtype, true) == 0))
                    return true;
                return false;
            }
        }
    }
    [DataContract]
    [Serializable]
    public class OmegaPerfRuleBase : OmegaRuleBase
    {
        /// <summary>Values of rule_option: one counter with an absolute limit, one counter with capacity-percent limits, several counters (omegaruleonecounters).</summary>
        public static class PERFMON_RULE_OPTIONS
        {
            public const int SIMPLE = 0;
            public const int COMPLEX = 1;
            public const int PERFMON_2000 = 2;
        }
        [DataMember]
        public int? scale { get; set; }
        [DataMember]
        public int rule_option { get; set; }  //absolute = 0, CapPct relative = 1, 
        [DataMember]
        public int? compare { get; set; }
        [DataMember]
        public int? value_1 { get; set; }
        [DataMember]
        public int? value_2 { get; set; }
        [DataMember]
        public int? acceptable_operation { get; set; }
        [DataMember]
        public int? approaching_limit { get; set; }
        [DataMember]
        public int? at_limit { get; set; }
        [DataMember]
        public int? exceed_limit { get; set; }
        [DataMember]
        public int? major_overload { get; set; }
        [DataMember]
        public bool save_prd_only { get; set; }
        [DataMember]
        public int? volume_label_condition { get; set; }
        [DataMember]
        public string volume_label_value { get; set; }
        [DataMember]
        public bool volume_label_match_case { get; set; }
        [DataMember]
        public bool volume_label_match_whole_word { get; set; }
        //no-save
        public void TestValidity()
        {
            if (save_prd_only)
                return; // not relevant for on-demand calculation
            // Only the two PerfRuleOption values below are checked; any other rule_option passes
            // without an exception.
            switch (this.rule_option)
            {
                case (int)PerfRuleOption.Absolute:
                    // compare 2 is checked as a range needing both bounds with value_1 no larger
                    // than value_2, e.g. 10 and 5 throws while equal bounds pass; every other
                    // compare value, null included, needs only value_1.
                    if (this.compare == 2)
                    {
                        if (!this.value_1.HasValue)
                            throw new MyUserException("Invalid rule definition: lower range value is not specified");
                        if (!this.value_2.HasValue)
                            throw new MyUserException("Invalid rule definition: higher range value is not specified");
                        if (this.value_1.Value > this.value_2.Value)
                            throw new MyUserException("Invalid rule definition: higher range value is smaller than lower range value");
                    }
                    else
                    {
                        if (!this.value_1.HasValue)
                            throw new MyUserException("Invalid rule definition: limit value is not specified");
                    }
                    break;
                case (int)PerfRuleOption.CapPercent:
                    // One of the five capacity levels being set is enough; only all five missing
                    // throws.
                    if (!this.acceptable_operation.HasValue
                        && !this.approaching_limit.HasValue
                        && !this.at_limit.HasValue
                        && !this.exceed_limit.HasValue
                        && !this.major_overload.HasValue)
                        throw new MyUserException("Invalid rule definition: limit value is not specified");
                    break;
            }
        }
    }
}
