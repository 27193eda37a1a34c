/*
 * IP network scan record whose checksum also covers its child range rows. The override adds each
 * child's own checksum to the list and only then calls the shared helper, so the child checksums
 * reach the helper together with the parent.
 */
using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class OmegaNetworkScanIPTable : OmegaNetworkScanTable
    {
        public string start_ip_address { get; set; }
        public string end_ip_address { get; set; }
        public string mask_ip_address { get; set; }
        public int timeout { get; set; }
        public int retry { get; set; }
        public int thread_limit { get; set; }

        public virtual ICollection<OmegaNetworkScanIPRangeTable> omeganetworkscanipranges { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {

            // A null collection is skipped rather than throwing; an empty one adds no entries.
            if (omeganetworkscanipranges != null)
            {
                // Entries are appended in the collection's enumeration order, so the same ranges
                // in a different order give a differently ordered list.
                foreach (OmegaNetworkScanIPRangeTable child in omeganetworkscanipranges)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
