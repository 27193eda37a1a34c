/*
 * Adds Command, Arguments, Timeout and a bNoLog flag to the alert row. The base calculateCheckSum
 * builds an empty list, and virtual dispatch brings it to this override.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertCommandTable : AlertTable
    {
        public string Command { get; set; }
        public string Arguments { get; set; }
        public int Timeout { get; set; }
        public bool bNoLog { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
