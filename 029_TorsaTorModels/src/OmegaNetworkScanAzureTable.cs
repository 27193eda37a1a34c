/*
 * Network scan variant holding application id, directory id, certificate thumbprint, region and
 * resource group on top of the base scan fields.
 */
using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class OmegaNetworkScanAzureTable : OmegaNetworkScanTable
    {
        public string ApplicationId { get; set; }
        public string DirectoryId { get; set; }
        public string CertificateThumbPrint { get; set; }
        public string region { get; set; }
        public string resource_group { get; set; }
        /// <summary>
        /// No child rows here, so the list passes to the shared helper exactly as received.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
