/*
 * Extends the alert row with nine string fields: priority, message, description, note, teams,
 * recipients, actions, tags and parameters. Priority is therefore free text rather than a number.
 * AlertTable.calculateCheckSum reaches the override below with an empty child list.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertOpsGenieTable : AlertTable
    {
        public string Priority { get; set; }
        public string Message { get; set; }
        public string DescText { get; set; }
        public string Note { get; set; }
        public string Teams { get; set; }
        public string Recipients { get; set; }
        public string Actions { get; set; }
        public string Tags { get; set; }
        public string Parameters { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
