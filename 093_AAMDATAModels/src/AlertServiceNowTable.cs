/*
 * Adds CallerId, AssignmentGroupId, Summary, Message, Comment and Parameters, all strings, to the
 * alert row. The checksum override receives the empty list built by AlertTable.calculateCheckSum.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertServiceNowTable : AlertTable
    {
        public string CallerId { get; set; }
        public string AssignmentGroupId { get; set; }
        public string Summary { get; set; }
        public string Message { get; set; }
        public string Comment { get; set; }
        public string Parameters { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
