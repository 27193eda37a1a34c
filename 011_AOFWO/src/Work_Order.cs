/*
 * Collects performance samples into a work order and moves that order to and from XML files.
 * Samples are filed under a machine entry keyed by datastore and machine, then under a counter
 * entry keyed by object, counter and instance; all matching ignores case, and a missing entry is
 * created on first use. WriteXmlToFolder saves the order under a fresh GUID file name by writing a
 * temporary file and renaming it. ReadXml loads an order back and retries the file open.
 * GetWOFolder picks the folder, either a share on another machine or a path from the local
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using DrareVel;
using System.IO;
using AOFWebApiData;

namespace AOFWO
{
    /// <summary>
    /// One timestamped metric value, stored under the counter it was measured for.
    /// </summary>
    [Serializable]
    public class OnePerfDataPointWO
    {
        [XmlElement("SNAPTIME_UTC")]
        public DateTime snaptime_utc { get; set; }

        [XmlElement("METRIC")]
        public double metric { get; set; }
    }

    /// <summary>
    /// Holds every counter reported for one datastore and machine pair, so each pair appears once
    /// in a work order.
    /// </summary>
    [Serializable]
    public class OneMachineWO
    {
        [XmlElement("MACHINE")]
        public string machine { get; set; }

        [XmlElement("DATASTORE")]
        public string datastore { get; set; }

        [XmlArrayItem(ElementName = "ONE_COUNTER", Type = typeof(OnePerfCounterWO))]
        [XmlArray("COUNTERS")]
        public List<OnePerfCounterWO> counters = new List<OnePerfCounterWO>();
    }

    /// <summary>
    /// Root of the serialized document, with one entry per datastore and machine pair under SET.
    /// </summary>
    public class WorkOrder
    {
        [XmlElement("REQ_SERVER")]
        public string request_server { get; set; }

        [XmlElement("REQ_TIME_UTC")]
        public DateTime request_datetime_utc { get; set; }

        [XmlArrayItem(ElementName = "DATA", Type = typeof(OneMachineWO))]
        [XmlArray("SET")]
        public List<OneMachineWO> counters = new List<OneMachineWO>();

        /// <summary>
        /// XmlSerializer also runs this constructor, so the server name and time stamped here stay
        /// only when the XML lacks those elements.
        /// </summary>
        public WorkOrder()
        {
            request_server = Environment.MachineName;
            request_datetime_utc = DateTime.UtcNow;
        }

        /// <summary>
        /// Adds one sample, creating the machine entry and counter entry on the way if needed, so
        /// repeated calls for the same counter collect their samples in one list.
        /// </summary>
        public void AddOneDataPoint(string datastore, string machine, string port, string vendor,
                      string perf_object, string perf_counter, string perf_instance,
                      double metric, DateTime snaptimeutc)
        {
            // The match ignores case, and string.Compare treats two nulls as equal, so "DB1"/"Srv"
            // finds an entry stored as "db1"/"SRV".
            var f = counters.Where(m => 
                                string.Compare(m.datastore, datastore, true) == 0 &&
                                string.Compare(m.machine, machine, true) == 0).FirstOrDefault();
            if (f == null)
            {
                f = new OneMachineWO
                {
                    datastore = datastore,
                    machine = machine
                };
                counters.Add(f);
            }

            OnePerfCounterWO f2 = null;
            foreach ( var c in f.counters)
            {
                // Instance names match when both are null or empty, so an incoming null finds a
                // stored "", or when they are equal ignoring case.
                if (string.Compare(c.perf_object, perf_object, true) == 0 &&
                    string.Compare(c.perf_counter, perf_counter, true) == 0 &&
                    (
                    (string.IsNullOrEmpty(perf_instance) && string.IsNullOrEmpty(c.perf_instance)) ||
                    string.Compare(c.perf_instance, perf_instance, true) == 0
                    )
                )
                {
                    f2 = c;
                    break;
                }
            }

            // Port and vendor are set only when the counter is created, so later calls with
            // another port or vendor leave the first values in place.
            if (f2 == null)
            {
                f2 = new OnePerfCounterWO
                {
                    perf_object = perf_object,
                    perf_counter = perf_counter,
                    perf_instance = perf_instance,
                    port = port,
                    vendor = vendor
                };
                f.counters.Add(f2);
            }

            // Samples are appended with no duplicate check, so the same timestamp sent twice gives
            // two points.
            OnePerfDataPointWO dp = new OnePerfDataPointWO{ metric = metric, snaptime_utc = snaptimeutc};
            f2.data.Add(dp);
        }

        /// <summary>
        /// Batch form of AddOneDataPoint that finds or creates entries the same way and appends
        /// every value of the request, but never sets a port.
        /// </summary>
        public void AddDataPoints(AOFWebApiAddPerfMetric counter)
        {
            var f = counters.Where(m =>
                                string.Compare(m.datastore, counter.datastore, true) == 0 &&
                                string.Compare(m.machine, counter.machine, true) == 0).FirstOrDefault();
            if (f == null)
            {
                f = new OneMachineWO
                {
                    datastore = counter.datastore,
                    machine = counter.machine
                };
                counters.Add(f);
            }

            OnePerfCounterWO f2 = null;
            foreach (var c in f.counters)
            {
                if (string.Compare(c.perf_object, counter.perf_object, true) == 0 &&
                    string.Compare(c.perf_counter, counter.perf_counter, true) == 0 &&
                    (
                    (string.IsNullOrEmpty(counter.perf_instance) && string.IsNullOrEmpty(c.perf_instance)) ||
                    string.Compare(c.perf_instance, counter.perf_instance, true) == 0
                    )
                )
                {
                    f2 = c;
                    break;
                }
            }

            if (f2 == null)
            {
                f2 = new OnePerfCounterWO
                {
                    perf_object = counter.perf_object,
                    perf_counter = counter.perf_counter,
                    perf_instance = counter.perf_instance
                };
                f.counters.Add(f2);
            }

            // An existing counter takes the request's vendor only when one is given, so an empty
            // vendor never erases a stored one.
            if (!string.IsNullOrEmpty(counter.vendor))
                f2.vendor = counter.vendor;

            foreach (var i in counter.values)
            {
                OnePerfDataPointWO dp = new OnePerfDataPointWO { metric = i.metric, snaptime_utc = i.snaptime_utc };
                f2.data.Add(dp);
            }
        }

        /// <summary>
        /// Returns null on any failure, with err holding the message, and sets bCanBeRetried only
        /// when the file could not be opened.
        /// </summary>
        public static WorkOrder ReadXml(string xml, out bool bCanBeRetried, out string err)
        {
            bCanBeRetried = false;
            err = string.Empty;
            try
            {
                FileStream fs = null;
                // Up to three open attempts with 300 ms pauses after the first two failures.
                // FileNotFoundException is an IOException, so a missing file is also retried and
                // then reported as retryable.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        fs = new FileStream(xml, FileMode.Open);
                        break;
                    }
                    catch (IOException e)
                    {
                        if (i >= 2)
                        {
                            bCanBeRetried = true;
                            err = e.Message;
                            return null;
                        }
                        System.Threading.Thread.Sleep(300);
                    }
                }
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(WorkOrder));
                // DTDs are refused and no external resolver is used. CloseInput makes disposing
                // the reader also close the file stream.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, CloseInput = true };
                WorkOrder ti;
                using (XmlReader reader = XmlReader.Create(fs, settings))
                {
                    ti = (WorkOrder)xmlSerializer.Deserialize(reader);
                }
                fs.Close();

                return ti;
            }
            catch (Exception e)
            {
                err = e.Message;
                return null;
            }
        }

        /// <summary>
        /// Turns any serialization exception into false plus its message for WriteXmlToFolder.
        /// </summary>
        bool WriteXml(string xml, out string err)
        {
            err = string.Empty;
            try
            {
                Utilities.XmlSerializeToFile<WorkOrder>(xml, this);
                return true;
            }
            catch (Exception e)
            {
                err = e.Message;
                return false;
            }
        }

        /// <summary>
        /// A name that is neither empty nor this machine's name gives a UNC path on that machine.
        /// For example, "SRV2" called from "SRV1" gives \\SRV2\&lt;share&gt;\WO. Otherwise the
        /// local registry is checked, with the local share as fallback.
        /// </summary>
        public static string GetWOFolder(string machine)
        {
            if (!string.IsNullOrEmpty(machine) && string.Compare(machine, Environment.MachineName, true) != 0)
            {
                return string.Format(@"\\{0}\{1}\WO", machine, "PelvatraForecaster");
            }

            string defaultt = string.Format(@"\\{0}\{1}\WO", Environment.MachineName, "PelvatraForecaster");

            // get HOME path from the registry
            using (Microsoft.Win32.RegistryKey theRegistryView = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                                                    Microsoft.Win32.RegistryView.Default))
            {
                using (Microsoft.Win32.RegistryKey el = theRegistryView.OpenSubKey(@"Software\Pelvatra", false))
                {
                    if (el == null)
                        return defaultt;

                    using (Microsoft.Win32.RegistryKey eldb = el.OpenSubKey("PELVATRA_OMEGA_FORECASTER", false))
                    {
                        if (eldb == null)
                            return defaultt;

                        // The value must be a string. A HOME_PATH of "D:\App" gives "D:\App\WO",
                        // and a missing key or value, or any other type, gives the default share
                        // path.
                        object h = eldb.GetValue("HOME_PATH");
                        if (h == null || !(h is string))
                            return defaultt;

                        defaultt = (string)h + @"\WO";
                        return defaultt;
                    }
                }
            }
        }

        /// <summary>
        /// The file is written as "&lt;guid&gt;.xml.tmp" and then renamed, so nothing named
        /// "&lt;guid&gt;.xml" exists until the write has finished. The chosen file name is returned
        /// through xml even when the method fails.
        /// </summary>
        public bool WriteXmlToFolder(string path, out string xml, out string err)
        {
            xml = string.Format("{0}.xml", Guid.NewGuid());
            err = string.Empty;
            try
            {
                string p = Path.Combine(path, xml);
                if (!WriteXml(p + ".tmp", out err))
                    return false;

                // File.Move throws if the target exists, so an existing file is removed first.
                if (File.Exists(p))
                    File.Delete(p);

                File.Move(p + ".tmp", p);
                return true;
            }
            catch (Exception e)
            {
                // Tries to remove the temporary file and ignores any error from that, so the
                // original message is the one reported.
                err = e.Message;
                try
                {
                    File.Delete(Path.Combine(path, xml) + ".tmp");
                }
                catch
                {
                }
                return false;
            }
        }
    }
}
