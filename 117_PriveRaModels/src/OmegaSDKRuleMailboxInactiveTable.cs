/*
 * Holds an inactive-mailbox rule's limits and mailbox filter, and gets its checksum from the
 * shared utility applied to this instance.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleMailboxInactiveTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// Nullable, so an unset limit is distinct from a limit of zero.
        /// </summary>
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        /// <summary>
        /// Travels with mailbox and mailbox_use_regexp as one filter setting.
        /// </summary>
        public bool mailbox_include { get; set; }
        public string mailbox { get; set; }
        public bool mailbox_use_regexp { get; set; }
        public bool exclude_inactive { get; set; }
        public bool fire_individual { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
