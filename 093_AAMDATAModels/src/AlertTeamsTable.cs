/*
 * Adds TeamId, ChannelId, PowerAutomateUrl, an integer MessageType, a nullable Importance and
 * MessageText to the alert row. Unlike AlertEmailTable's Importance, this one may be null.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertTeamsTable : AlertTable
    {
        public string TeamId { get; set; }
        public string ChannelId { get; set; }
        public string PowerAutomateUrl { get; set; }
        public int MessageType { get; set; }
        public int? Importance { get; set; }
        public string MessageText { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
