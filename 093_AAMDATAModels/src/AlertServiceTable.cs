/*
 * Adds an integer Operation plus ServiceName and DisplayName to the alert row. The checksum
 * override hashes this derived instance with the base's empty list.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertServiceTable : AlertTable
    {
        public int Operation { get; set; }
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
