/*
 * Abstract base for every work order, holding a UUID, a no-response flag and a vendor. The
 * XmlInclude list tells XmlSerializer which derived types may appear where a WOBase is expected. A
 * subclass missing from that list throws an InvalidOperationException when serialized through a
 * WOBase-typed serializer, so any new subclass must be added there.
 */
using System;
using System.Xml.Serialization;

namespace AAMWO
{
    [XmlType(TypeName = "WO")]
    [XmlInclude(typeof(WOResponse))]
    [XmlInclude(typeof(FireEventReq))]
    [XmlInclude(typeof(ResolveEventReq))]
    [XmlInclude(typeof(ResetEventOccurReq))]
    [XmlInclude(typeof(AnswerEventReq))]
    [XmlInclude(typeof(SystemNotifyReq))]
    [XmlInclude(typeof(SMSWOReq))]
    [XmlInclude(typeof(SMSWORes))]
    [XmlInclude(typeof(SMSWOMessage))]
    [XmlInclude(typeof(MailWOReq))]
    [XmlInclude(typeof(MailWORes))]
    [XmlInclude(typeof(MailWOMessage))]
    [XmlInclude(typeof(TestAlertReq))]
    [XmlInclude(typeof(TestConnectReq))]
    public abstract class WOBase // base classes
    {
        [XmlElement("UUID"      )]          public Guid Uuid { get; set; }
        [XmlElement("NO_RESPONSE_REQUIRED")]public bool bNoResponseRequired { get; set; }
        [XmlElement("VENDOR"    )]          public string Vendor { get; set; }

        /// <summary>
        /// Prefers this order's own Vendor and falls back to the argument when Vendor is null or
        /// empty. For example, a Vendor of "" with "X" passed in returns "X".
        /// </summary>
        public string GetVendor(string vendor)
        {
            return string.IsNullOrEmpty(Vendor) ? vendor : Vendor;
        }
    }
}
