/*
 * Adds EventId, Severity, Detail, Source and LogType to the alert row. Its checksum override is
 * reached by virtual dispatch from AlertTable.calculateCheckSum with an empty list.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertEventLogTable : AlertTable
    {
        public int EventId { get; set; }
        public int Severity { get; set; }
        public string Detail { get; set; }
        public string Source { get; set; }
        public string LogType { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
