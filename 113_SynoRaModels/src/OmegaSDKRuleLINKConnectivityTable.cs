/*
 * Stores a link connectivity rule: context_names, two flags for losing a neighbor and for a new
 * link, and the fina flag, with its checksum taken by Utilities.calculateCheckSum from this object
 * and the caller's list.
 */
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleLINKConnectivityTable : OmegaSDKRuleTable
    {
        public string context_names { get; set; }

        public bool alert_on_lose_neighbor { get; set; }
        public bool alert_on_new_link { get; set; }
        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
