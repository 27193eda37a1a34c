/*
 * Stores a device configuration rule: a backup_only flag, a timeout that may be null and the fina
 * flag, with its checksum built by Utilities.calculateCheckSum from this object.
 */
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleDeviceConfigurationTable : OmegaSDKRuleTable
    {
        public bool backup_only { get; set; }

        public int? timeout { get; set; }
        
        public bool fina { get; set; }
        
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
