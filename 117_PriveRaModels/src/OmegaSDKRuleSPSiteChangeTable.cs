/*
 * Holds an SP site-change rule's path, object filter and change window, and computes its checksum
 * by handing itself to the shared utility.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleSPSiteChangeTable : OmegaSDKRuleTable
    {
        public string site_url { get; set; }
        public string root_path { get; set; }
        public bool recursive { get; set; }
        public bool check_folder { get; set; }
        public bool object_include { get; set; }
        public string object_name { get; set; }
        public bool object_name_use_regexp { get; set; }
        public bool test_exist { get; set; }
        /// <summary>
        /// Unlike test_exist this flag is nullable, so it can also be left unset.
        /// </summary>
        public bool? test_change { get; set; }
        /// <summary>
        /// Defaults to zero when not set.
        /// </summary>
        public int change_in_past_minutes { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
