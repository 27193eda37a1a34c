/*
 * SNMP network scan record plus its two child row types, credentials and network segments, each
 * tied to the scan by mother_uuid and a parent property. The scan's checksum override gathers
 * every child checksum into the list, credentials first and then segments, before calling the
 * shared helper with the scan itself. Each child computes its own checksum from itself alone.
 */
using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class OmegaNetworkScanSnmpTable : OmegaNetworkScanTable
    {
        /// <summary>
        /// Only the port is nullable; timeout, retry and thread_limit are plain ints and so always
        /// carry a value, zero by default.
        /// </summary>
        public Nullable<int> port { get; set; }
        public int timeout { get; set; }
        public int retry { get; set; }
        public int thread_limit { get; set; }
        public bool poll_neighbors { get; set; }
        public bool set_downport_flag { get; set; }        
        public bool include_links { get; set; }

        public string console_logon { get; set; }
        public string console_password { get; set; }

        public virtual ICollection<ScanCredentialTable> scancredentials { get; set; }
        public virtual ICollection<ScanNetworkSegmentTable> scannetworksegments { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            // A null credential collection is skipped. Credentials go in before segments, so
            // swapping the two loops would change the order of the list given to the helper.
            if (scancredentials != null)
            {
                foreach (ScanCredentialTable child in scancredentials)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            // Segment checksums follow the credential ones; a null or empty collection adds
            // nothing.
            if (scannetworksegments != null)
            {
                foreach (ScanNetworkSegmentTable child in scannetworksegments)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Child row of an SNMP scan holding one credential set; the protocol and algorithm fields are
    /// nullable and may stay unset.
    /// </summary>
    public class ScanCredentialTable
    {
        public System.Guid uuid { get; set; }
        public System.Guid mother_uuid { get; set; }
        public int snmpver { get; set; }
        public string community { get; set; }
        public string user { get; set; }
        public string authenticate_password { get; set; }
        public Nullable<int> authenticate_protocol { get; set; }
        public string encrypt_password { get; set; }
        public Nullable<int> encrypt_algorithm { get; set; }
        public string context_names { get; set; }
        
        public virtual OmegaNetworkScanSnmpTable parent { get; set; }

        /// <summary>
        /// Built from this row alone; the parent's override calls it once per credential.
        /// </summary>
        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
        }
    }

    /// <summary>
    /// Child row of an SNMP scan holding one address range, with the same fields as the IP scan's
    /// range rows but pointing to an SNMP scan parent.
    /// </summary>
    public class ScanNetworkSegmentTable
    {
        public System.Guid uuid { get; set; }
        public System.Guid mother_uuid { get; set; }
        public string start_ip_address { get; set; }
        public string end_ip_address { get; set; }
        public string network_mask { get; set; }
        public string comment { get; set; }
        public virtual OmegaNetworkScanSnmpTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
        }
    }
}
