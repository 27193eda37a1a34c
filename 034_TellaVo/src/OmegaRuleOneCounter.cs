/*
 * A serializable single-counter sub-rule, either a counter match or a formula, with its own
 * thresholds, that also answers the IOmegaRulePerfCompare getters. TestValidity records which
 * features the sub-rule uses in the caller's flags. It also throws MyUserException when a range
 * comparison is badly defined.
 */
using DrareVel;
using System;
using System.Runtime.Serialization;

namespace TellaVo
{
    [Serializable, DataContract]
    public class OmegaRuleOneCounter : IOmegaRulePerfCompare
    {
        [DataMember]
        public int rank { get; set; }
        [DataMember]
        public int subrule_type { get; set; }
        [DataMember]
        public string formula { get; set; }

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
        public int? scale { get; set; }
        [DataMember]
        public int? delta_interval { get; set; }
        [DataMember]
        public int compare { get; set; }
        [DataMember]
        public int? value_1 { get; set; }
        [DataMember]
        public int? value_2 { get; set; }
        [DataMember]
        public string var_name { get; set; }

        /// <summary>
        /// Both flags are only ever set to true, never cleared, so a caller can pass the same flags
        /// through several sub-rules to learn whether any of them uses a formula or a wildcard. A
        /// formula sub-rule, where subrule_type is 1, is never checked for wildcards.
        /// </summary>
        public void TestValidity(ref bool bInstanceWildcard, ref bool bFormulaUsed)
        {
            if (this.subrule_type == 1)
            {
                bFormulaUsed = true;
            }
            else if (this.UseWildcard())
            {
                bInstanceWildcard = true;
            }
            // Range checks run only for compare 2 and only when the sub-rule is a formula or has
            // no var_name. A range on a named variable of a non-formula sub-rule is not checked
            // here. For example, value_1 10 with value_2 5 throws, while 5 and 5 passes, since
            // equal bounds are allowed.
            if (this.compare == 2 || this.value_1.HasValue)
            {
                if ((this.subrule_type == 1) || string.IsNullOrEmpty(this.var_name))
                {
                    switch (this.compare)
                    {
                        case 2:
                            if (!this.value_1.HasValue)
                            {
                                throw new MyUserException("Invalid sub-rule definition: lower range value is not specified");
                            }
                            if (!this.value_2.HasValue)
                            {
                                throw new MyUserException("Invalid sub-rule definition: higher range value is not specified");
                            }
                            if (this.value_1.Value > this.value_2.Value)
                            {
                                throw new MyUserException("Invalid sub-rule definition: higher range value is smaller than lower range value");
                            }
                            break;
                    }
                }
            }
        }

        public int? getScale()
        {
            return this.scale;
        }

        /// <summary>
        /// Unlike the baseline rule, compare here is non-nullable and is returned as is.
        /// </summary>
        public int getCompare()
        {
            return this.compare;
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
