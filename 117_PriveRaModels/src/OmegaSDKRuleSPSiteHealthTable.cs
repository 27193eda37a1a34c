/*
 * Holds an SP site-health rule's nullable limits, web logon, ten fixed site URL slots and a regexp
 * flag, and computes its checksum by passing itself to the shared utility.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleSPSiteHealthTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// Nullable, so an unset limit differs from zero.
        /// </summary>
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public bool include_personal_sites { get; set; }
        public bool site_include { get; set; }
        public string web_logon { get; set; }
        public string web_password { get; set; }
        /// <summary>
        /// Ten separate string properties rather than a list, so the number of site URLs is fixed
        /// at ten.
        /// </summary>
        public string site_url_1 { get; set; }
        public string site_url_2 { get; set; }
        public string site_url_3 { get; set; }
        public string site_url_4 { get; set; }
        public string site_url_5 { get; set; }
        public string site_url_6 { get; set; }
        public string site_url_7 { get; set; }
        public string site_url_8 { get; set; }
        public string site_url_9 { get; set; }
        public string site_url_10 { get; set; }
        public bool site_url_use_regexp { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
