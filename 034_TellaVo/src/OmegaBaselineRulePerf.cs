/*
 * A serializable performance rule definition that extends OmegaPerfRuleBase with counter, instance
 * and calculation settings, plus a list of single-counter sub-rules. It implements
 * IOmegaRulePerfCompare by returning its own and inherited scale, compare, threshold, algorithm,
 * calculation and delta values. OmegaRuleOneCounter exposes the same getters, so both can be
 * handled through that interface.
 */
using DrareVel;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TellaVo
{
    [Serializable, DataContract]
    public class OmegaBaselineRulePerf : OmegaPerfRuleBase, IOmegaRulePerfCompare
    {
        [DataMember]
        public string product { get; set; }
        [DataMember]
        public int method { get; set; }
        [DataMember]
        public string perf_object { get; set; }
        [DataMember]
        public string perf_counter { get; set; }
        [DataMember]
        public bool perf_instance_include { get; set; }
        [DataMember]
        public string perf_instance { get; set; }
        [DataMember]
        public bool instance_use_regexp { get; set; }
        [DataMember]
        public int algorithm { get; set; }
        [DataMember]
        public int calculation { get; set; }
        [DataMember]
        public int? delta_interval { get; set; }
        [DataMember]
        public int? continue_check { get; set; }
        [DataMember]
        public int? subrule_logic { get; set; }
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }
        [DataMember]
        public bool match_instance { get; set; }

        /// <summary>
        /// Holds the per-counter sub-rules; each one can be checked with
        /// OmegaRuleOneCounter.TestValidity.
        /// </summary>
        [DataMember]
        public List<OmegaRuleOneCounter> omegaruleonecounters { get; set; }

        public int? getScale()
        {
            return this.scale;
        }

        /// <summary>
        /// The inherited compare is nullable; a missing value is reported as 0 so the interface can
        /// return a plain int.
        /// </summary>
        public int getCompare()
        {
            return this.compare.GetValueOrDefault();
        }

        public int? getValue1()
        {
            return this.value_1;
        }

        public int? getValue2()
        {
            return this.value_2;
        }

        public int getAlgorithm()
        {
            return this.algorithm;
        }

        public int getCalculation()
        {
            return this.calculation;
        }

        public int? getDeltaInterval()
        {
            return this.delta_interval;
        }
    }
}
