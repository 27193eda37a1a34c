/*
 * Defines the XML control file of counter definitions that the generator reads, and reads and
 * writes it with XmlSerializer. The file has a root element holding a COUNTERS list of DATA
 * entries. Each entry gives object, counter and instance, plus the average, maximum and minimum
 * that shape generated values.
 */
using System;
using System.Collections.Generic;
using log4net;
using System.Reflection;
using DrareVel;
using System.IO;
using System.Xml.Serialization;
using System.Threading;

namespace AOFTestData
{
    /// <summary>
    /// One counter definition; generated values keep their 0 to 1 ratio only when averval lies
    /// between minval and maxval, and an INSTANCE may contain {machine}.
    /// </summary>
    [Serializable]
    public class OneTestPerfInfo
    {
        [XmlElement("OBJECT")]
        public string perf_object { get; set; }

        [XmlElement("COUNTER")]
        public string perf_counter { get; set; }

        [XmlElement("INSTANCE")]
        public string perf_instance { get; set; }

        [XmlElement("AVERVAL")]
        public double averval { get; set; }

        [XmlElement("MAXVAL")]
        public double maxval { get; set; }

        [XmlElement("MINVAL")]
        public double minval { get; set; }
    }

    [Serializable]
    public class TestDataInfo
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The list is serialized as a COUNTERS element holding one DATA element per definition.
        /// </summary>
        [XmlArray("COUNTERS"), XmlArrayItem(ElementName = "DATA", Type = typeof(OneTestPerfInfo))]
        public List<OneTestPerfInfo> data = new List<OneTestPerfInfo>();

        /// <summary>
        /// Opens the file with up to three attempts 300 ms apart, retrying only on IOException,
        /// which includes a missing file or one still being written. If every attempt fails it
        /// logs, sets bCanBeRetried and returns null. A deserialization error or any other failure
        /// also returns null but leaves the flag false.
        /// </summary>
        public static TestDataInfo ReadXml(string xml, out bool bCanBeRetried)
        {
            bCanBeRetried = false;
            try
            {
                FileStream fs = null;
                int count = 0;
                while (true)
                {
                    try
                    {
                        fs = new FileStream(xml, FileMode.Open);  // File may be in creation...
                        break;
                    }
                    catch (IOException x)
                    {
                        // Failures at count 0 and 1 sleep and retry; the third failure, at count
                        // 2, gives up.
                        if (count < 2)
                        {
                            Thread.Sleep(300);
                        }
                        else
                        {
                            log.ErrorFormat("Could not de-serialize template xml file: {0} ({1})", xml, x.Message);
                            bCanBeRetried = true;
                            return null;
                        }
                    }
                    count++;
                }

                TestDataInfo data;
                try
                {
                    XmlSerializer s = new XmlSerializer(typeof(TestDataInfo));
                    data = (TestDataInfo)s.Deserialize(fs);
                }
                finally
                {
                    // The stream is closed even when deserialization throws, and that exception
                    // then reaches the outer handler.
                    fs.Close();
                }
                log.DebugFormat("Successfully de-serialize control file: {0}", xml);
                return data;
            }
            catch (Exception x)
            {
                log.ErrorFormat("Failed to de-serialize control file: {0} ({1})", xml, x.Message);
            }
            return null;
        }

        /// <summary>
        /// Serializes this object to the given path through the shared utility; on any exception it
        /// logs a warning and returns false instead of throwing.
        /// </summary>
        public bool WriteXml(string xml)
        {
            try
            {
                Utilities.XmlSerializeToFile<TestDataInfo>(xml, this);
                log.DebugFormat("Successfully saved control file: {0}", xml);
                return true;
            }
            catch (Exception x)
            {
                log.WarnFormat("Could not save Work Order file: {0} ({1})", xml, x.Message);
            }
            return false;
        }
    }
}
