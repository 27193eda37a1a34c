/*
 * Network scan variant adding one cluster string; its checksum override adds no child entries and
 * hands the list and this object to the shared helper.
 */
using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class OmegaNetworkScanClusterTable : OmegaNetworkScanTable
    {
        public string cluster { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
