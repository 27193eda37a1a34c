/*
 * Holds a message-center rule's age cutoff, classification and service filter, and supplies its
 * checksum by passing itself to the shared utility.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleMessageCenterTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// Plain int, so it defaults to zero when never set.
        /// </summary>
        public int ignore_older_than { get; set; }
        public string classification { get; set; }
        public bool service_include { get; set; }
        public string service { get; set; }
        public bool service_use_regexp { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
