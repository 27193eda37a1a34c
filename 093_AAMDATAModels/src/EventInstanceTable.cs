/*
 * Maps one occurrence under an EventConsoleTable row, joined by mother_uuid. It holds the
 * scheduler and engine names, priority, UTC alert and record times, descriptions, correlation and
 * root cause text, default node targets, an attachment, the requesting server and account, and
 * external ids. It owns six child collections, and calculateCheckSum folds all their checksums
 * into one value that EventConsoleTable.calculateCheckSum adds to the console's list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EventInstanceTable
    {
        [Key]
        public Guid uuid { get; set; }
        /// <summary>
        /// Holds the uuid of the parent EventConsoleTable; the ForeignKey attribute on parent binds
        /// the navigation to this column.
        /// </summary>
        public Guid mother_uuid { get; set; }

        public string Scheduler { get; set; }
        public string Engine { get; set; }
        public int Priority { get; set; }
        public string CustomPriorityText { get; set; }
        public DateTime AlertTimeUtc { get; set; }
        public DateTime RecordTimeUtc { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public int? Severity { get; set; }
        public string ConsoleComment { get; set; }
        public string Correlation { get; set; }
        public string DataStore { get; set; }
        public string RootCause { get; set; }
        public string DefaultNodeEmail { get; set; }
        public string DefaultNodeSMS { get; set; }
        public DateTime? AlertFireTimeUtc { get; set; }
        // some alerts are not done yet
        // 1) snmptrap alert because .net snmp component does not spit out result until trap sent
        // 2) email alert because .net smtp client is not accurate to say an email has been sent successfully. Only email client does to say it's "done"
        // - this is not accurate, but that's the best we can do for now.
        public bool bHandled { get; set; }
        public string AttachmentFileName { get; set; }
        /// <summary>
        /// The content is a string property, so any binary attachment has to be held in text form
        /// next to its file name.
        /// </summary>
        public string AttachmentFileContent { get; set; }

        public string RequestServer { get; set; }
        public string RequestAccount { get; set; }

        /// <summary>
        /// RemedyEntryId and the Teams, ServiceNow, OpsGenie and ServiceManager ids below repeat
        /// same-named fields on EventConsoleTable, kept per instance. ServiceNowAssignmentGroupId
        /// and ServiceNowCallerId exist only here, while the Extra fields exist only on the console
        /// row.
        /// </summary>
        public string RemedyEntryId { get; set; }

        public string TeamsMessageId { get; set; }
        public string TeamId { get; set; }
        public string ChannelId { get; set; }
        public string TeamsReplyUrl { get; set; }

        public string ServiceNowEntryId { get; set; }
        public string ServiceNowIncidentNumber { get; set; }
        public string ServiceNowAssignmentGroupId { get; set; }
        public string ServiceNowCallerId { get; set; }

        public string OpsGenieEntryId { get; set; }
        public string OpsGenieEntryAlias { get; set; }

        public string ServiceManagerEntryId { get; set; }

        [ForeignKey("mother_uuid")]
        public virtual EventConsoleTable parent { get; set; }

        /// <summary>
        /// Each of these child types points back to this row through its own mother_uuid and parent
        /// navigation.
        /// </summary>
        public virtual ICollection<EventEAPMemoTable> eventeapmemos { get; set; }
        public virtual ICollection<EventAlertMemoTable> eventalertmemos { get; set; }
        public virtual ICollection<EscalationEnvironmentTable> escalationenvironments { get; set; }
        public virtual ICollection<EscalationUserTable> escalationusers { get; set; }
        public virtual ICollection<EscalationAlertTable> escalationalerts { get; set; }
        public virtual ICollection<EventDelayAlertTable> eventdelayalerts { get; set; }

        /// <summary>
        /// Combined hash of its record and all children records
        /// </summary>
        /// <returns></returns>
        public string calculateCheckSum()
        {
            // Builds the list in declaration order: EAP memos, alert memos, escalation
            // environments, escalation users, escalation alerts, then delay alerts, with null
            // collections adding nothing. For example, two alert memos and one escalation user,
            // with the rest null, give three entries: memo, memo, user.
            List<string> childCheckSums = new List<string>();
            if (eventeapmemos != null)
            {
                foreach (EventEAPMemoTable table in eventeapmemos)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }
            if (eventalertmemos != null)
            {
                foreach (EventAlertMemoTable table in eventalertmemos)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }
            if (escalationenvironments != null)
            {
                foreach (EscalationEnvironmentTable table in escalationenvironments)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }
            if (escalationusers != null)
            {
                foreach (EscalationUserTable table in escalationusers)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }
            if (escalationalerts != null)
            {
                foreach (EscalationAlertTable table in escalationalerts)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }
            if (eventdelayalerts != null)
            {
                foreach (EventDelayAlertTable table in eventdelayalerts)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }

            // Unlike EventConsoleTable, this calls the helper directly with no overridable hook in
            // between. Each of the six child types passes null for its own children, so nesting
            // ends below this level.
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
