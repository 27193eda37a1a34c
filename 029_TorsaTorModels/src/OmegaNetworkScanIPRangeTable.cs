/*
 * One address range row owned by an IP scan record, linked back through mother_uuid and the parent
 * property. Its checksum comes from the shared helper applied to this row alone, with no child
 * list.
 */
using System;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class OmegaNetworkScanIPRangeTable
    {
        public System.Guid uuid { get; set; }
        public System.Guid mother_uuid { get; set; }
        public string start_ip_address { get; set; }
        public string end_ip_address { get; set; }
        public string network_mask { get; set; }
        public string comment { get; set; }
        public virtual OmegaNetworkScanIPTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
        }
    }
}
