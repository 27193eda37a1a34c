/*
 * Holds a service-health rule's service filter and ignore_status string, and computes its checksum
 * through the shared utility applied to this instance.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleServiceHealthTable : OmegaSDKRuleTable
    {
        public bool service_include { get; set; }
        public string service { get; set; }
        public bool service_use_regexp { get; set; }
        /// <summary>
        /// Kept as a single string, not a list.
        /// </summary>
        public string ignore_status { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
