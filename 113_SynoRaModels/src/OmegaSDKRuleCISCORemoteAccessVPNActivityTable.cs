/*
 * Holds one remote access VPN activity rule as an OmegaSDKRuleTable subtype; its limits are int?,
 * so a row may leave any of them empty, and the user and client checks each pair a nullable
 * compare code with a string value.
 */
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleCISCORemoteAccessVPNActivityTable : OmegaSDKRuleTable
    {
        public string context_names { get; set; }
        public string check_location { get; set; }
        public bool check_multiple { get; set; }
        
        public int? duration_limit { get; set; }
        
        public int? in_mbps_limit { get; set; }
        
        public int? out_mbps_limit { get; set; }
        
        public int? inout_mbps_limit { get; set; }
        
        public int? user_compare { get; set; }
        
        public string user_value { get; set; }
        
        public int? client_compare { get; set; }
        
        public string client_value { get; set; }
        
        public bool save_prd_only { get; set; }
        public bool fina { get; set; }

        /// <summary>
        /// Hands this object and the caller's childCheckSums, unchanged, to
        /// Utilities.calculateCheckSum; this rule adds no entries, because it owns no child
        /// collection.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
