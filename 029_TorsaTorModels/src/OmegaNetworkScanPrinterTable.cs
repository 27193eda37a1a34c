using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    /// <summary>
    /// Network scan variant adding machines, licensed_only and method; its checksum override passes
    /// the received list and this object to the shared helper without adding child entries.
    /// </summary>
    public class OmegaNetworkScanPrinterTable : OmegaNetworkScanTable
    {
        public string machines { get; set; }
        public bool licensed_only { get; set; }
        public int method { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
