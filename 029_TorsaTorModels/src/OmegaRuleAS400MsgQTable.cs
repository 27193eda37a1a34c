using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant for an AS400 message queue check, with queue, job and message id
    /// filters, a text condition with match options, past and past_unit settings, and a severity
    /// comparison.
    /// </summary>
    public class OmegaRuleAS400MsgQTable : OmegaBaselineRuleTable
    {
        public string queue_name { get; set; }
        public string job_name { get; set; }
        public string message_id { get; set; }
        public Nullable<int> condition { get; set; }
        public string value { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public int past { get; set; }
        public int past_unit { get; set; }
        public Nullable<int> severity_compare { get; set; }
        /// <summary>
        /// severity_value_1 always holds a value while severity_value_2 is nullable and can be left
        /// unset.
        /// </summary>
        public int severity_value_1 { get; set; }
        public Nullable<int> severity_value_2 { get; set; }

        public Boolean fina { get; set; }

        /// <summary>
        /// Overrides the base rule's checksum hook without adding child entries.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
