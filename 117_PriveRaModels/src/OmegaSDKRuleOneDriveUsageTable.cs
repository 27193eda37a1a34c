/*
 * Holds a OneDrive usage rule's nullable limits, unit and user filter, and computes its checksum
 * through the shared utility applied to this instance.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleOneDriveUsageTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// Nullable, so each limit can be left unset instead of zero.
        /// </summary>
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public int unit { get; set; }
        public bool user_include { get; set; }
        public string user { get; set; }
        public bool user_use_regexp { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
