/*
 * Adds PhoneNumber, Subject, MessageText and the flags bReplaceEscalationRecipients and bWhatsApp
 * to the alert row. As with the other subclasses, the base builds an empty child list and virtual
 * dispatch sends it here.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertSMSTable : AlertTable
    {
        public string PhoneNumber { get; set; }
        public string Subject { get; set; }
        public string MessageText { get; set; }
        public bool bReplaceEscalationRecipients { get; set; }
        public bool bWhatsApp { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
