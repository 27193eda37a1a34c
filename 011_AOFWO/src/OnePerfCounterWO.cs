/*
 * Shapes one performance counter for XML serialization, with its identifying strings as child
 * elements and its samples as DATA_POINT items inside DATA_POINTS.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using AOFWO;

namespace AOFWO
{
    #region APU Web Out classes

    [Serializable]
    public class OnePerfCounterWO
    {
        [XmlElement("OBJECT")]
        public string perf_object { get; set; }
        [XmlElement("COUNTER")]
        public string perf_counter { get; set; }
        [XmlElement("INSTANCE")]
        public string perf_instance { get; set; }
        [XmlElement("PORT")]
        public string port { get; set; }
        [XmlElement("VENDOR")]
        public string vendor { get; set; }
        /// <summary>
        /// Starting with an empty list lets callers add points directly, and a counter without
        /// samples still writes an empty DATA_POINTS element.
        /// </summary>
        [XmlArrayItem(ElementName = "DATA_POINT", Type = typeof(OnePerfDataPointWO))]
        [XmlArray("DATA_POINTS")]
        public List<OnePerfDataPointWO> data = new List<OnePerfDataPointWO>();

    }
    #endregion
}
