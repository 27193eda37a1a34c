using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant that runs a command or script with parameters, checks its exit code
    /// and output value, and holds grouping, comparison, filter and saving options.
    /// </summary>
    public class OmegaRuleCommandTable : OmegaBaselineRuleTable
    {
        public string command { get; set; }
        public string parameters { get; set; }
        public bool use_ps_remoting { get; set; }
        /// <summary>
        /// Declared int?, so the timeout can be null instead of zero.
        /// </summary>
        public int? timeout { get; set; }
        public bool fina { get; set; }
        public bool logic_and { get; set; }
        public bool exclude { get; set; }
        public string exitcode { get; set; }

        public Nullable<int> condition { get; set; }
        public string value { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        
        public Nullable<int> group { get; set; }
        public int group_compare { get; set; }
        /// <summary>
        /// group_value_1 always holds a value, while group_value_2 is nullable and can be unset.
        /// </summary>
        public int group_value_1 { get; set; }
        public Nullable<int> group_value_2 { get; set; }
        public string perf_value { get; set; }

        public bool save_prd_only { get; set; }
        public string script { get; set; }
        public string advanced_filter { get; set; }
        public bool save_sla { get; set; }

        /// <summary>
        /// No children, so the list goes to the shared helper as received.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
