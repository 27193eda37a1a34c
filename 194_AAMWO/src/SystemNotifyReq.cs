/*
 * Carries a system notification with a subject, a message, a NOTIFY target held in SendTo, and an
 * integer importance.
 */
using System.Xml.Serialization;

using AAMCommon;

namespace AAMWO
{
    public class SystemNotifyReq : WOBase
    {
        [XmlElement("SUBJECT")] public string Subject { get; set; }
        [XmlElement("MESSAGE")] public string Message { get; set; }
        [XmlElement("NOTIFY")]  public string SendTo { get; set; }
        [XmlElement("IMPORTANCE")] public int Importance { get; set; }
    }
}
