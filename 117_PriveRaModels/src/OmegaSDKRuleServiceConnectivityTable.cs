/*
 * Holds a service-connectivity rule's method, nullable limits and response-time flag, and supplies
 * its checksum by passing itself to the shared utility.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleServiceConnectivityTable : OmegaSDKRuleTable
    {
        public int method { get; set; }
        /// <summary>
        /// The five limits are int?, so each may be left null instead of zero.
        /// </summary>
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public bool save_response_time { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
