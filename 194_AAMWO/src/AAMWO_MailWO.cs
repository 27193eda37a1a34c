/*
 * Mail work orders: a request describing an email to send, a response reporting the outcome, and a
 * message with a sender, subject and body. The request and response share alert and relator names,
 * EVENT_UUID, INSTANCE_UUID and IS_ESCALATION, so a response can be matched to its request. Each
 * class derives from WOBase and appears in its XmlInclude list, so it can be serialized through a
 * WOBase reference.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AAMWO
{
    [XmlRoot(ElementName = "WO_EMAIL_REQUEST")]
    public class MailWOReq : WOBase
    {
        [XmlElement("ALERT")]               public string AlertName { get; set; }
        [XmlElement("RELATOR")]             public string RelatorName { get; set; }
        [XmlElement("TYPE")]                public DrareVel.MailType Type { get; set; }
        [XmlElement("IMPORTANCE")]          public int Importance { get; set; }
        [XmlElement("RECIPIENTS")]          public string Recipients { get; set; }
        [XmlElement("CC")]                  public string Cc { get; set; }
        [XmlElement("BCC")]                 public string Bcc { get; set; }
        [XmlElement("SUBJECT")]             public string Subject { get; set; }
        [XmlElement("MESSAGE")]             public string Message { get; set; }
        
        /// <summary>
        /// Guid is non-nullable, so a missing element deserializes to Guid.Empty.
        /// </summary>
        [XmlElement("EVENT_UUID")]          public Guid EventUUID { get; set; }
        [XmlElement("INSTANCE_UUID")]       public Guid InstanceUUID { get; set; }
        [XmlElement("IS_ESCALATION")]       public bool bEscalation { get; set; }

        /// <summary>
        /// With no XmlArrayItem, each string item is written as a &lt;string&gt; element inside the
        /// wrapper. The file lists and name lists are separate, and nothing here keeps their
        /// lengths or indexes in step.
        /// </summary>
        [XmlArray("ATTACHMENTS")]           public List<string> arrAttachment = new List<string>();
        [XmlArray("ATTACHMENT_NAMES")]      public List<string> arrAttachmentName = new List<string>();

        [XmlArray("TEMP_ATTACHMENTS")]      public List<string> arrTempAttachment = new List<string>();
        [XmlArray("TEMP_ATTACHMENT_NAMES")] public List<string> arrTempAttachmentName = new List<string>();

        [XmlArray("IMAGES")]                public List<string> arrImage = new List<string>();
    }

    [XmlRoot(ElementName = "WO_EMAIL_RESPONSE")]
    public class MailWORes : WOBase
    {
        [XmlElement("ALERT")]           public string AlertName { get; set; }
        [XmlElement("RELATOR")]         public string RelatorName { get; set; }

        /// <summary>
        /// STATUS maps to bSuccess, so the element name differs from the property name.
        /// </summary>
        [XmlElement("STATUS")]          public bool bSuccess { get; set; }
        [XmlElement("COMMENT")]         public string Comment { get; set; }

        [XmlElement("EVENT_UUID")]      public Guid EventUUID { get; set; }
        [XmlElement("INSTANCE_UUID")]   public Guid InstanceUUID { get; set; }
        [XmlElement("IS_ESCALATION")]   public bool bEscalation { get; set; }

        [XmlElement("RECIPIENTS")]      public string Recipients { get; set; }
    }

    [XmlRoot(ElementName = "WO_EMAIL_MESSAGE")]
    public class MailWOMessage : WOBase
    {
        [XmlElement("SENDER")]          public string Sender { get; set; }
        [XmlElement("SUBJECT")]         public string Subject { get; set; }
        [XmlElement("MESSAGE")]         public string Message { get; set; }
    }
}
