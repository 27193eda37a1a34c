/*
 * Carries the settings of an AS400 performance rule and exposes them through the getter methods of
 * IOmegaRulePerfCompare, so that code using that interface can read scale, comparison and bounds
 * without knowing the rule type.
 */
using DrareVel;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on AS400 performance monitoring
    /// </summary>
    public class OmegaBaselineRuleAS400Perf: OmegaPerfRuleBase, IOmegaRulePerfCompare {
        [DataMember]
        public string counter_name { get; set; }
        [DataMember]
        public string instance_name { get; set; }
        [DataMember]
        public int? instance_condition { get; set; }
        [DataMember]
        public bool instance_match_case { get; set; }
        [DataMember]
        public bool instance_match_whole_word { get; set; }
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }

        public int? getScale() {
            return base.scale;
        }
        /// <summary>
        /// A missing compare is reported as 0, so callers always get a number: compare null gives
        /// 0, and compare 2 gives 2.
        /// </summary>
        public int getCompare() {
            return (base.compare == null ? 0 : (int)compare);
        }
        public int? getValue1() {
            return value_1;
        }
        public int? getValue2() {
            return value_2;
        }
        /// <summary>
        /// For this rule, algorithm and calculation are fixed at 0 and the delta interval at null,
        /// whatever the serialized data holds.
        /// </summary>
        public int getAlgorithm() {
            return 0;
        }
        public int getCalculation() {
            return 0;
        }
        public int? getDeltaInterval() {
            return null;
        }
    }
}
