/*
 * Adds Script, Timeout and an integer Category to the alert row. The checksum override hashes the
 * derived instance with the empty list.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertUnixActionTable : AlertTable
    {
        public string Script { get; set; }
        public int Timeout { get; set; }
        public int Category { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
