/*
 * Stores a global statistics rule as an OmegaSDKRuleTable subtype: a context_names string,
 * nullable session, mbps and dropped-packet limits, and two flags.
 */
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable : OmegaSDKRuleTable
    {
        public string context_names { get; set; }

        public int? session_total { get; set; }

        public int? in_mbps_limit { get; set; }
        
        public int? out_mbps_limit { get; set; }
        
        public int? inout_mbps_limit { get; set; }
        
        public int? in_drop_packet_limit { get; set; }
        public int? out_drop_packet_limit { get; set; }
        public bool save_prd_only { get; set; }
        public bool fina { get; set; }

        /// <summary>
        /// The rule owns no children, so the checksum input is only this object plus whatever the
        /// caller already put in childCheckSums.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
