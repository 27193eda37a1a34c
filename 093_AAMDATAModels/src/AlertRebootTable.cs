/*
 * Adds Message, Timeout and the flags bForceReboot and bRebootAfterShutdown to the alert row. The
 * override hashes the derived instance with the empty list from AlertTable.calculateCheckSum.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertRebootTable : AlertTable
    {
        public string Message { get; set; }
        public bool bForceReboot { get; set; }
        public bool bRebootAfterShutdown { get; set; }
        public int Timeout { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
