/*
 * Has the same shape as the logon failure entity: a context_names string, two non-nullable Int32
 * values, one flag, and a checksum taken from this object plus the caller's child list.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleCISCOVPNTunnelPeerLostTable : OmegaSDKRuleTable
    {
        public string context_names { get; set; }
        public Int32 limit_value { get; set; }
        public Int32 past_minutes { get; set; }

        public bool fina { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
