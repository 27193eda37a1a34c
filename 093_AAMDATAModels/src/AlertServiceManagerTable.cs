/*
 * Adds a single Parameters string to the alert row, and overrides the checksum hook with the
 * shared helper call.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertServiceManagerTable : AlertTable
    {
        public string Parameters { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
