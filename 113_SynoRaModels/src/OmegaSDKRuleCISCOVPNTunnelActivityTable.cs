/*
 * Keeps a tunnel activity rule's settings: a session_total that may be null, location checking
 * options, separate create and terminate tunnel flags, and the checksum hook.
 */
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleCISCOVPNTunnelActivityTable : OmegaSDKRuleTable
    {
        public string context_names { get; set; }

        public int? session_total { get; set; }

        public string check_location { get; set; }
        public bool check_multiple { get; set; }

        public bool alert_create_tunnel { get; set; }
        public bool alert_terminate_tunnel { get; set; }

        public bool save_prd_only { get; set; }
        public bool fina { get; set; }

        /// <summary>
        /// Delegates directly to Utilities.calculateCheckSum with the caller's list and adds
        /// nothing to it.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
