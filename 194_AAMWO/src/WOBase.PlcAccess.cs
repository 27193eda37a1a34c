/*
 * Holds the fields shared by every work-order item: the target (Line, ID1, ID2), access mode, data
 * type, and four timing values in seconds. Each field is mapped to an XML element name.
 */
using System;
using DrareVel;

namespace AAMWO
{
    [Serializable]
    public class WOBase
    {
        /// <summary>
        /// READWRITE is 3, the sum of READ and WRITE.
        /// </summary>
        public enum AccessMode
        {
            READ = 1,
            WRITE = 2,
            READWRITE = 3
        }

        [System.Xml.Serialization.XmlElement("ACCESS_MODE")]
        public AccessMode AccessModes { get; set; }

        [System.Xml.Serialization.XmlElement("LINE")]
        public string Line { get; set; }

        [System.Xml.Serialization.XmlElement("ID1")]
        public string ID1 { get; set; }

        [System.Xml.Serialization.XmlElement("ID2")]
        public string ID2 { get; set; }

        [System.Xml.Serialization.XmlElement("DATA_TYPE")]
        public CElementInfo.EInfoType DataType { get; set; }

        [System.Xml.Serialization.XmlElement("AAM_REQ_TIME_SEC")]
        public double ReqTimeSec { get; set; }

        [System.Xml.Serialization.XmlElement("AAM_SEND_TIME_SEC")]
        public double SendTimeSec { get; set; }

        [System.Xml.Serialization.XmlElement("AAM_RECEIVE_TIME_SEC")]
        public double ReceiveTimeSec { get; set; }

        [System.Xml.Serialization.XmlElement("AAM_READWRITE_TIME_SEC")]
        public double ReadWriteTimeSec { get; set; }

        /// <summary>
        /// Joins the target parts with fixed markers. For Line "2", ID1 "10" and ID2 "5" it returns
        /// "L2_3E10_3A5"; a null part adds nothing.
        /// </summary>
        public virtual string GetLogText()
        {
            return ("L" + Line + "_3E" + ID1 + "_3A" + ID2);
        }
    }
}
