/*
 * Extends the alert row with mail settings: recipients, sender, importance, subject and body, an
 * attachment, flags, correlation window values and report settings. AlertTable.calculateCheckSum
 * reaches the override below with an empty child list.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertEmailTable : AlertTable
    {
        public int EmailType { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string SenderName { get; set; }
        public string ReplyTo { get; set; }
        public int Importance { get; set; }
        public string Subject { get; set; }
        public string MessageText { get; set; }
        public string AttachFile { get; set; }
        public bool bReplaceEscalationRecipients { get; set; }
        public bool bUsePlainText { get; set; }
        public bool IncludeCorrelation { get; set; }
        public int CorrelationPast { get; set; }
        public int CorrelationPastUnit { get; set; }
        public int CorrelationLayout { get; set; } // obsolete
        public string RunReport { get; set; }
        public string RunReportNodes { get; set; }
        /// <summary>
        /// ReportPast is nullable while ReportPastUnit is not, so a row can carry a unit with no
        /// past value.
        /// </summary>
        public int? ReportPast { get; set; }
        public int ReportPastUnit { get; set; }
        public bool ReportUntilPastEnd { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
