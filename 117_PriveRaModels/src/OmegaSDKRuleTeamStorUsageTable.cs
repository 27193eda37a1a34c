/*
 * Holds a TeamStor usage rule's nullable limits, unit and team filter, and gets its checksum by
 * handing itself to the shared utility.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleTeamStorUsageTable : OmegaSDKRuleTable
    {
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public int unit { get; set; }
        /// <summary>
        /// Stored with team and team_use_regexp as the team filter.
        /// </summary>
        public bool team_include { get; set; }
        public string team { get; set; }
        public bool team_use_regexp { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
