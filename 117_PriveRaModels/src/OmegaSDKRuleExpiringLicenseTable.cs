/*
 * Stores one expiring-license rule's settings as public properties and builds its checksum from
 * them through the shared utility.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleExpiringLicenseTable : OmegaSDKRuleTable
    {
        public bool warning { get; set; }
        public bool expired { get; set; }
        public bool sku_include { get; set; }
        public string sku { get; set; }
        public bool sku_use_regexp { get; set; }
        public bool fina { get; set; }

        /// <summary>
        /// Passes this instance and the given child checksums unchanged to
        /// Utilities.calculateCheckSum and returns its result.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
