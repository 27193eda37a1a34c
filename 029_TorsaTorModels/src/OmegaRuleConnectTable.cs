using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant holding a connect setting, an optional endpoint and an error-code
    /// comparison in which only errcode_1 is required. Its checksum override adds no child entries.
    /// </summary>
    public class OmegaRuleConnectTable : OmegaBaselineRuleTable
    {
        public int connect { get; set; }
        public Nullable<int> endpoint { get; set; }
        public Nullable<int> errcode_compare { get; set; }
        public int errcode_1 { get; set; }
        public Nullable<int> errcode_2 { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
