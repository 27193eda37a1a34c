/*
 * SMS work orders that parallel the mail ones: a request listing phone numbers, a response, and a
 * message with a sender and body. The shared UUID and escalation fields link each response to its
 * request.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AAMWO
{
    /// <summary>
    /// The blank line below does not detach this attribute; it still applies to SMSWOReq.
    /// </summary>
    [XmlRoot(ElementName = "WO_SMS_REQUEST")]

    public class SMSWOReq : WOBase
    {
        [XmlElement("ALERT")]           public string AlertName { get; set; }
        [XmlElement("MESSAGE")]         public string Message { get; set; }

        [XmlElement("EVENT_UUID")]      public Guid EventUUID { get; set; }
        [XmlElement("INSTANCE_UUID")]   public Guid InstanceUUID { get; set; }
        [XmlElement("IS_ESCALATION")]   public bool bEscalation { get; set; }
        /// <summary>
        /// Only the request carries this flag; the response does not echo it.
        /// </summary>
        [XmlElement("IS_WHATSAPP")]     public bool bWhatsApp { get; set; }

        [XmlArray("PHONE_NUMBERS")]     public List<string> arrPhoneNumber = new List<string>();
    }

    [XmlRoot(ElementName = "WO_SMS_RESPONSE")]
    public class SMSWORes : WOBase
    {
        [XmlElement("ALERT")]           public string AlertName { get; set; }

        /// <summary>
        /// STATUS is one overall flag, reported alongside the per-number lists below.
        /// </summary>
        [XmlElement("STATUS")]          public bool bSuccess { get; set; }
        [XmlElement("COMMENT")]         public string Comment { get; set; }

        [XmlElement("EVENT_UUID")]      public Guid EventUUID { get; set; }
        [XmlElement("INSTANCE_UUID")]   public Guid InstanceUUID { get; set; }
        [XmlElement("IS_ESCALATION")]   public bool bEscalation { get; set; }

        /// <summary>
        /// The response splits the numbers into those that succeeded and those that failed, so a
        /// partial result can report both lists.
        /// </summary>
        [XmlArray("SUCCESS_PHONE_NUMBERS")] public List<string> arrSuccess = new List<string>();
        [XmlArray("FAILED_PHONE_NUMBERS")] public List<string> arrFailure = new List<string>();
    }

    [XmlRoot(ElementName = "WO_SMS_MESSAGE")]
    public class SMSWOMessage : WOBase
    {
        [XmlElement("SENDER")]          public string Sender { get; set; }
        [XmlElement("MESSAGE")]         public string Message { get; set; }
    }
}
