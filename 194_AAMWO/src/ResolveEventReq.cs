/*
 * Resolves events matching a machine, rule and keywords, with detail, memo, scheduler and engine
 * text. Notification_Collection reuses the alert request shape and is serialized under ALERTS.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AAMWO
{
    public class ResolveEventReq : WOBase
    {
        [XmlElement("MACHINE")]         public string Machine { get; set; }
        [XmlElement("RULE")]            public string Rule { get; set; }
        /// <summary>
        /// Unlike Notification_Collection, Keywords has no initializer and can be null.
        /// </summary>
        [XmlArray("KEYWORDS")] [XmlArrayItem("KEYWORD")] public string[] Keywords { get; set; }
        [XmlElement("OK_DETAIL")]       public string OKDetail { get; set; }
        [XmlElement("MEMO")]            public string Memo { get; set; }
        [XmlElement("SCHEDULER")]       public string Scheduler { get; set; }
        [XmlElement("ENGINE")]          public string Engine { get; set; }

        [XmlArray("ALERTS")]
        public List<AAM_Alert_Request> Notification_Collection = new List<AAM_Alert_Request>();
    }
}
