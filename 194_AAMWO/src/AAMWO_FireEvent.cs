/*
 * Defines the fire-event work order plus small mail and SMS message shapes. FireEventReq inherits
 * the UUID, response flag and vendor from WOBase and adds event identity, timing, timezone and
 * notification-throttling settings. It also carries lists of alerts, escalations, environment
 * variables, EAP memos and attachments. SetKeywords sets Keywords and Fire_Individual together.
 * GetOccurKeyword then reads both, returning a single keyword or the literal {MULTIPLE}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using AAMCommon;

namespace AAMWO
{
    #region FireEventReq
    [XmlRoot("MAIL")]
    public class CE_Email_WO
    {
        [XmlElement("TO")] public string To { get; set; }
        [XmlElement("CC")] public string CC { get; set; }
        [XmlElement("BCC")] public string Bcc { get; set; }
        [XmlElement("SUBJECT")] public string subject { get; set; }
        [XmlElement("MESSAGE")] public string message { get; set; }
        [XmlElement("PREFERRED_EMAIL_TYPE")] public string prefer_email_type { get; set; }
        /// <summary>
        /// XmlArray with XmlArrayItem nests the attachments as ATTACHMENT elements inside one
        /// ATTACHMENTS wrapper.
        /// </summary>
        [XmlArray("ATTACHMENTS")][XmlArrayItem("ATTACHMENT")] public string[] attachments { get; set; }
    }

    [XmlRoot("SMS")]
    public class CE_SMS_WO
    {
        [XmlElement("TO")] public string To { get; set; }
        [XmlElement("MESSAGE")] public string message { get; set; }
    }
    #endregion

    #region FireEventReq
    public class FireEventReq : WOBase
    {
        /// <summary>
        /// Keywords is a public field, not a property. SetKeywords clears it in place on some paths
        /// but assigns a new list on the split path, so a reference taken to the old list earlier
        /// will not see the split result.
        /// </summary>
        [XmlArray("KEYWORDS")]
        [XmlArrayItem("KEYWORD")]
        public List<string> Keywords = new List<string>();
        [XmlArray("ALERTS")]
        public List<AAM_Alert_Request> Alert_Collection = new List<AAM_Alert_Request>();
        [XmlArray("ESCALATIONS")]
        public List<AAM_Escalation_Request> Escalation_Collection = new List<AAM_Escalation_Request>();

        [XmlArray("ENVIRONMENT")]
        public List<FireEventEnvironmentVar> EnvironmentVariable_Collection = new List<FireEventEnvironmentVar>();
        [XmlArray("EAP_MEMO")]
        public List<FireEventEAPMemo> EAPMemo_Collection = new List<FireEventEAPMemo>();
        [XmlArray("ATTACHMENETS")]
        public List<FireEventAttachment> Attachment_Collection = new List<FireEventAttachment>();

        /// <summary>
        /// EventTime is non-nullable, so a missing EVENT_TIME leaves it at DateTime.MinValue.
        /// </summary>
        [XmlElement("EVENT_TIME")]      public DateTime EventTime { get; set; }
        [XmlElement("MACHINE")]         public string Machine { get; set; }
        [XmlElement("TZ")]              public string TZ { get; set; }
        [XmlElement("NO_DST" )]         public bool bNoDST { get; set; }
        [XmlElement("TZ_UTC_DIFF")]     public Nullable<int> TZUtcDiff { get; set; }
        [XmlElement("PORT")]            public string Port { get; set; }
        [XmlElement("SERVICE")]         public string Service { get; set; }
        [XmlElement("RELATOR")]         public string Relator { get; set; }
        [XmlElement("RULE")]            public string Rule { get; set; }
        [XmlElement("RULE_DESCRIPTION")] public string RuleDescription { get; set; }
        [XmlElement("RULE_CATEGORY")]   public string RuleCategory { get; set; }
        [XmlElement("CATEGORY")]        public string Category { get; set; }
        [XmlElement("SUBCATEGORY")]     public string Subcategory { get; set; }
        [XmlElement("APPLICATION")]     public string Application { get; set; }
        [XmlElement("SLA")]             public bool SLA { get; set; }
        [XmlElement("SUMMARY")]         public string Summary { get; set; }
        [XmlElement("MESSAGE")]         public string Message { get; set; }
        [XmlElement("FIRE_INDIVIDUAL")] public bool Fire_Individual { get; set; }
        [XmlElement("SEVERITY")]        public Nullable<int> Severity { get; set; }
        [XmlElement("CONSOLE_COMMENT")] public string ConsoleComment { get; set; }
        [XmlElement("PRIORITY")]        public AAM_Console_Event_Priority Priority { get; set; }
        [XmlElement("CUSTOM_PRIORITY_TEXT")] public string CustomPriorityText { get; set; }
        /// <summary>
        /// These nullable ints let an absent element read as null, which is distinct from an
        /// explicit 0.
        /// </summary>
        [XmlElement("ALERT_AFTER_OCCUR_COUNT")] public Nullable<int> AlertAfterOccurTimes { get; set; }
        [XmlElement("RESET_OCCUR_COUNT")] public AAM_Console_Event_ResetOccur ResetOccur { get; set; }
        [XmlElement("IGNORE_SAME_EVENT_WITHIN_SECONDS")]      public Nullable<int> IgnoreSameEventLookback { get; set; }
        [XmlElement("ALWAYS_NOTIFY_AFTER_PENDING_SECONDS")]     public Nullable<int> iAlwaysNotifyConsoleAfter { get; set; }
        [XmlElement("ALWAYS_NOTIFY_CONSOLE")]   public bool AlwaysNotifyConsole { get; set; }
        [XmlElement("NO_RAISE_EVENT")]          public bool NoRaiseEvent { get; set; }
        [XmlElement("FIRE_ONCE_WITHIN_MINUTES")] public Nullable<int> iFireOnceEveryMinutes { get; set; }
        [XmlElement("CORRELATION")]             public string Correlation { get; set; }
        [XmlElement("DATASTORE")]               public string DataStore { get; set; }
        [XmlElement("ROOT_CAUSE")]              public string RootCause { get; set; }
        [XmlElement("DEFAULT_EMAIL")]           public string DefaultNodeEmail { get; set; }
        [XmlElement("DEFAULT_SMS")]             public string DefaultNodeSMS { get; set; }
        [XmlElement("URL")]                     public string Url { get; set; }
        [XmlElement("RUNBOOK")]                 public string Runbook { get; set; }
        [XmlElement("SCHEDULER")]               public string Scheduler { get; set; }
        [XmlElement("ENGINE")]                  public string Engine { get; set; }

        [XmlElement("SCHEDULER_TZ")]            public string AGScheduleTimezone { get; set; }

        [XmlElement("MGROUP")]                  public string AGMonitoringGroup { get; set; }

        /// <summary>
        /// bSuccess is nullable, giving three states: true, false, or not reported.
        /// </summary>
        [XmlElement("SUCCESS")]                 public Nullable<bool> bSuccess { get; set; }

        /// <summary>
        /// Sets both Fire_Individual and Keywords from one raw string, so the two stay consistent
        /// when they are set through this method.
        /// </summary>
        public void SetKeywords(bool bFireIndividual, string keywords)
        {
            if (bFireIndividual)
            {
                Fire_Individual = true;
                // Clear empties the existing list instance rather than replacing it.
                Keywords.Clear();
                if (!string.IsNullOrEmpty(keywords))
                {
                    // In individual mode the whole string becomes one keyword, newlines included.
                    // For example, "a\nb" gives ["a\nb"].
                    Keywords.Add(keywords);
                }
            }
            else
            {
                Fire_Individual = false;
                if (string.IsNullOrEmpty(keywords))
                {
                    Keywords.Clear();
                }
                else
                {
                    // Splits on '\n' and trims each piece. Trim also removes '\r', so
                    // "disk\r\ncpu" gives ["disk","cpu"]. Empty pieces are kept, so "a\n" gives
                    // ["a",""].
                    Keywords = keywords.Split('\n')
                                       .Select(p => p.Trim())
                                       .ToList();
                }
            }
        }

        /// <summary>
        /// Reads Fire_Individual as it stands, whether it was set by SetKeywords, directly, or by
        /// deserialization.
        /// </summary>
        public string GetOccurKeyword()
        {
            // In individual mode this returns the first keyword, or null when the list is empty or
            // null. Otherwise it always returns "{MULTIPLE}", whatever the list holds.
            return Fire_Individual ? Keywords?.FirstOrDefault() : "{MULTIPLE}";
        }
    }
    #endregion    
}
