using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant matching an AS400 object and instance, each with its own condition and
    /// match flags, plus a value condition and fire_individual and fina flags.
    /// </summary>
    public class OmegaRuleAS400TextTable : OmegaBaselineRuleTable
    {
        public string object_name { get; set; }
        public string instance_name { get; set; }
        public Nullable<int> instance_condition { get; set; }
        public bool instance_match_case { get; set; }
        public bool instance_match_whole_word { get; set; }

        public Nullable<int> condition { get; set; }
        public string value { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public bool fire_individual { get; set; }

        public Boolean fina { get; set; }

        /// <summary>
        /// Overrides the base rule's checksum hook without adding children.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
