/*
 * Performance-counter rule row. It adds counter, instance, calculation and comparison settings,
 * plus limit, sub-rule and volume-label options, to the common rule columns. Its sub-rules are
 * OmegaSDKRuleOneCounterTable rows, and its checksum covers them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalriTor
{
    public class OmegaSDKRulePerfTable : OmegaSDKRuleTable
    {
        public Int32 rule_option { get; set; }
        public Int32 method { get; set; }
        public String perf_object { get; set; }
        public String perf_counter { get; set; }
        public Boolean perf_instance_include { get; set; }
        public String perf_instance { get; set; }
        public Boolean instance_use_regexp { get; set; }
        public Int32 algorithm { get; set; }
        public Int32 calculation { get; set; }
        /// <summary>
        /// Nullable columns like this one can be left empty, while the Int32 and Boolean ones
        /// default to 0 and false.
        /// </summary>
        public Int32? delta_interval { get; set; }
        public Int32? scale { get; set; }
        public Int32 compare { get; set; }
        public Int32? value_1 { get; set; }
        public Int32? value_2 { get; set; }
        public Int32? acceptable_operation { get; set; }
        public Int32? approaching_limit { get; set; }
        public Int32? at_limit { get; set; }
        public Int32? exceed_limit { get; set; }
        public Int32? major_overload { get; set; }
        public Int32? continue_check { get; set; }
        public Int32? subrule_logic { get; set; }
        public Boolean fire_individual { get; set; }
        public Boolean fina { get; set; }
        public Boolean match_instance { get; set; }
        public Boolean save_prd_only { get; set; }
        public Int32? volume_label_condition { get; set; }
        public String volume_label_value { get; set; }
        public Boolean volume_label_match_case { get; set; }
        public Boolean volume_label_match_whole_word { get; set; }

        /// <summary>
        /// Virtual so EF6 proxies can load it lazily when that is enabled; it may be null, which
        /// calculateCheckSumHelper handles.
        /// </summary>
        public virtual ICollection<OmegaSDKRuleOneCounterTable> omegasdkruleonecounters { get; set; }

        /// <summary>
        /// Example: with two sub-rules the list holds their two checksums, in enumeration order,
        /// before this row is hashed with it. Reordering the collection changes the list handed to
        /// Utilities.calculateCheckSum.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            if (omegasdkruleonecounters != null)
            {
                foreach (OmegaSDKRuleOneCounterTable item in omegasdkruleonecounters) { childCheckSums.Add(item.calculateCheckSum()); }  // add in checkSum of any children
            }

            return Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }

    }
}
