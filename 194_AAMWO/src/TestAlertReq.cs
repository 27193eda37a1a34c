/*
 * Requests a test of a named alert for a machine and service at a given event time, with
 * environment variables in the same shape that fire events use.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AAMWO
{
    public class TestAlertReq : WOBase
    {
        [XmlElement("EVENT_TIME")] public DateTime EventTime { get; set; }

        [XmlElement("ALERT_NAME")]      public string AlertName { get; set; }
        [XmlElement("MACHINE")]         public string Machine { get; set; }
        [XmlElement("SERVICE_NAME")]    public string ServiceName { get; set; }

        [XmlArray("ENVIRONMENT")]
        public List<FireEventEnvironmentVar> EnvironmentVariable_Collection = new List<FireEventEnvironmentVar>();
    }
}
