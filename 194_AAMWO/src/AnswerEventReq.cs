/*
 * Answers an existing event, identified by EVENT_UUID, with a resolve flag, an optional UTC
 * maintenance end time and a memo.
 */
using System;
using System.Xml.Serialization;

#region AnswerEvent
namespace AAMWO
{
    public class AnswerEventReq : WOBase
    {
        [XmlElement("EVENT_UUID")]
        public Guid EventUuid { get; set; }

        [XmlElement("RESOLVE")]
        public bool bResolve { get; set; }

        /// <summary>
        /// Null means no maintenance time was given.
        /// </summary>
        [XmlElement("MAINTENANCE_UNTIL_UTC")]
        public DateTime? MaintenanceUntilTimeUtc { get; set; }

        [XmlElement("MEMO")]
        public string Memo { get; set; }
    }
}
#endregion
