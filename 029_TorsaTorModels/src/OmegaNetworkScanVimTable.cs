/*
 * Network scan variant adding connection settings (user, password, port, no_https, vcenter) and
 * include flags for vm, esx, datacenter, cluster and resource pool entries.
 */
using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class OmegaNetworkScanVimTable : OmegaNetworkScanTable
    {
        public string user { get; set; }
        public string password { get; set; }
        public int port { get; set; }
        public bool no_https { get; set; }
        public string vcenter { get; set; }
        public bool include_vm { get; set; }
        public bool include_esx { get; set; }
        public bool include_datacenter { get; set; }
        public bool include_cluster { get; set; }
        public bool include_resource_pool { get; set; }
        /// <summary>
        /// No child rows, so the received list reaches the shared helper unchanged, together with
        /// this object.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
