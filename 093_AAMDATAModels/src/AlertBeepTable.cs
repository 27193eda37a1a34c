/*
 * Adds RepeatBeep and WaveFile to the alert row. Its overridden checksum hook receives the empty
 * list built by AlertTable.calculateCheckSum.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertBeepTable : AlertTable
    {
        public int RepeatBeep { get; set; }
        public string WaveFile { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
