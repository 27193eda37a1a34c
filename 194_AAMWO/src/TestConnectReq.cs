/*
 * Connectivity test work order carrying only an event time and a machine.
 */
using System;
using System.Xml.Serialization;

namespace AAMWO
{
    public class TestConnectReq : WOBase
    {
        [XmlElement("EVENT_TIME")] public DateTime EventTime { get; set; }
        [XmlElement("MACHINE")]         public string Machine { get; set; }
    }
}
