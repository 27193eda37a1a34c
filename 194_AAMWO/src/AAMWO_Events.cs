/*
 * Defines the XML shapes that a fire-event work order carries: alert and escalation requests,
 * environment key/value pairs, an EAP memo and file attachments. Each class is a plain property
 * bag. XmlSerializer maps each property to the element name in its attribute, so those element
 * names, not the property names, are what the XML has to match. FireEventReq holds lists of these
 * objects, ResolveEventReq reuses the alert request, and TestAlertReq reuses the environment
 * variable shape.
 */
using System;
using System.Xml.Serialization;


using AAMWO;

namespace AAMWO
{
    #region FireEventReq
    [XmlType(TypeName = "AAM_ALERT_REQUEST")]
    public class AAM_Alert_Request
    {
        [XmlElement("NAME")]
        public string Name { get; set; }

        [XmlElement("PARAMETER_1")]
        public string Parameter_1 { get; set; }

        [XmlElement("PARAMETER_2")]
        public string Parameter_2 { get; set; }

        /// <summary>
        /// XmlSerializer matches element names exactly on read, so USE_TIME_RANAGE must stay as
        /// written for existing XML to keep round-tripping.
        /// </summary>
        [XmlElement("USE_TIME_RANAGE")]
        public DrareVel.Use_Time_Range UseTimeRange { get; set; }
    }

    [XmlType(TypeName = "AAM_ESCALATION_REQUEST")]
    public class AAM_Escalation_Request
    {
        /// <summary>
        /// AfterMinutes is a non-nullable int, so a missing AFTER_MINIUTES element deserializes to
        /// 0. RepeatMinutes is nullable, so a missing REPEAT_MINIUTES stays null, which is distinct
        /// from 0.
        /// </summary>
        [XmlElement("AFTER_MINIUTES")]
        public int AfterMinutes { get; set; }

        [XmlElement("REPEAT_MINIUTES")]
        public int? RepeatMinutes { get; set; }

        [XmlElement("NAME")]
        public string Name { get; set; }

        [XmlElement("PARAMETER_1")]
        public string Parameter_1 { get; set; }

        [XmlElement("PARAMETER_2")]
        public string Parameter_2 { get; set; }

        [XmlElement("USE_TIME_RANAGE")]
        public DrareVel.Use_Time_Range UseTimeRange { get; set; }
    }

    /// <summary>
    /// The XmlRoot name only applies when this object is serialized as the document root, not when
    /// it is an item inside a list.
    /// </summary>
    [XmlRoot("AAM_EVENT_ENVIRONMENT_VARAIBLE")]
    public class FireEventEnvironmentVar
    {
        [XmlElement("KEY")]
        public string Key { get; set; }
        [XmlElement("VALUE")]
        public string Value { get; set; }
    }
    #endregion

    [XmlRoot("AAM_EVENT_EAP_MEMO")]
    public class FireEventEAPMemo
    {
        [XmlElement("MACHINE")]
        public string Machine { get; set; }
        [XmlElement("SLA")]
        public bool SLA { get; set; }
        [XmlElement("RULE_CAEGORY")]
        public string RuleCategory { get; set; }
        [XmlElement("RULE")]
        public string Rule { get; set; }
        /// <summary>
        /// Because this array uses XmlElement rather than XmlArray, each keyword is written as a
        /// repeated KEYWORDS element directly under the memo, with no wrapper element.
        /// </summary>
        [XmlElement("KEYWORDS")]
        public string[] Keywords { get; set; }

        [XmlElement("APPLICATION")]
        public string Application { get; set; }
        [XmlElement("SUMMARY")]
        public string Summary { get; set; }

        [XmlElement("MESSAGE")]
        public string Message { get; set; }
        [XmlElement("SEVERITY")]
        public Nullable<int> Severity { get; set; }
        [XmlElement("CONSOLE_COMMENT")]
        public string ConsoleComment { get; set; }
        [XmlElement("VENDOR")]
        public string Vendor { get; set; }
    }

    [XmlRoot("AAM_EVENT_ATTACHMENT")]
    public class FireEventAttachment
    {
        [XmlElement("FILE_NAME")]
        public string FileName { get; set; }
        [XmlElement("ATTACHMENT")]
        public string EncodedContent { get; set; }
    }
}// end of namespace AAMWO
