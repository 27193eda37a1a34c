/*
 * Holds an SP site-size rule's nullable limits, site path, unit and object filter, and gets its
 * checksum from the shared utility applied to this instance.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleSPSiteSizeTable : OmegaSDKRuleTable
    {
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public string site_url { get; set; }
        public string root_path { get; set; }
        /// <summary>
        /// Plain int, so zero when never assigned.
        /// </summary>
        public int unit { get; set; }
        public bool check_folder { get; set; }
        /// <summary>
        /// Stored with object_name and object_name_use_regexp as one object filter.
        /// </summary>
        public bool object_include { get; set; }
        public string object_name { get; set; }
        public bool object_name_use_regexp { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
