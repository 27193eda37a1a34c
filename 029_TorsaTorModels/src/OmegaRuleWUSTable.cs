using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant with an option selector, a KB value and its comparison and match
    /// flags, and driver, age, non-MSI, remoting, repository and saving settings.
    /// </summary>
    public class OmegaRuleWUSTable : OmegaBaselineRuleTable
    {
        public int option { get; set; }
        public string KB { get; set; }
        public int kb_compare { get; set; }
        public bool match_case { get; set; }
        public bool match_whole_word { get; set; }
        public bool ignore_driver { get; set; }
        public int ignore_older_than_days { get; set; }
        public bool include_non_msi { get; set; }
        public bool ps_remoting { get; set; }
        public string repository { get; set; }
        public bool save_prd_only { get; set; }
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
