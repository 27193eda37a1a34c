/*
 * Holds the summary-rule settings shared by the host, VM, cluster and resource pool summary rules,
 * stored as data members and exposed through the IOmegaRulePerfCompare getters. The getters are
 * methods, so they add nothing to the serialized JSON. scale, value_1 and value_2 are handed out
 * unchanged, while compare is turned into a plain int.
 */
using System;

using TellaVo;

using DrareVel;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleVMwareSummary : OmegaRuleBase, IOmegaRulePerfCompare
    {
        [System.Runtime.Serialization.DataMember]
        public string counter_name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? scale { get; set; }
        public int? getScale()
        {
            return this.scale;
        }

        [System.Runtime.Serialization.DataMember]
        public int rule_option { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? compare { get; set; }
        /// <summary>
        /// A missing compare reads as 0: compare null gives 0 and compare 3 gives 3, so through
        /// this getter a null and an explicit 0 look the same.
        /// </summary>
        public int getCompare()
        {
            if (this.compare == null)
                return 0;
            return (int)this.compare;
        }

        [System.Runtime.Serialization.DataMember]
        public int? value_1 { get; set; }
        public System.Nullable<int> getValue1()
        {
            return this.value_1;
        }


        [System.Runtime.Serialization.DataMember]
        public int? value_2 { get; set; }
        public System.Nullable<int> getValue2()
        {
            return this.value_2;
        }

        /// <summary>
        /// These are fixed answers for the interface: algorithm and calculation are always 0 and
        /// the delta interval is always null, whatever the stored settings.
        /// </summary>
        public int getAlgorithm()
        {
            return 0;
        }

        public int getCalculation()
        {
            return 0;
        }

        public int? getDeltaInterval()
        {
            return null;
        }

        [System.Runtime.Serialization.DataMember]
        public int? acceptable_operation { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? approaching_limit { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? at_limit { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? exceed_limit { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? major_overload { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool ignore_total { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fire_individual { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool save_prd_only { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fina { get; set; }
    }
}
