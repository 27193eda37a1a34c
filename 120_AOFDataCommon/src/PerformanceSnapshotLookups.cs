namespace AOFDataCommon
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using System.Xml;
    using System.Xml.Serialization;
    
    using DrareVel;

    /// <summary>
    /// Base class for all performance data points collected or stored in AOF database.
    /// This represents a single performance counter value for a single counter and single instance.
    /// </summary>
    public class PerfDataBase
    {
        #region Member Variables

        // machine name from which the counter was collected
        public string machine { get; set; }

        // Counter Object name (examples: Process, LogicalDisk, SQLServer:Database etc)
        public string perf_object { get; set; }

        // Counter name(examples: "% Processor Time",  Avg Disk Read Queue Length, Cache Hit Ratio, etc)
        public string perf_counter { get; set; }

        // counter instance name (examples: lgti12dbi for counter="Database Connections", LOGFILE for object="Tablespace Space Usage"
        public string perf_instance { get; set; }

        public string vendor { get; set; }

        // extra tags such as GridCluster/SingleInstance, RAC or Non-RAC etc
        public string tag1 { get; set; }
        public string tag2 { get; set; }
        public string tag3 { get; set; }

        #endregion

        /// <summary>
        /// A key comprised of  machine+"\\"+perf_object+"\\"+perf_counter+"\\"+perf_instance
        /// This can be used to match this datapoint to an attibute value in Atlas RAD, while going from data to metadata.
        /// </summary>
        public string CompareKey
        {
            get
            {
                return GetCompareKey(this.machine, this.perf_object, this.perf_counter, this.perf_instance);
            }
        }

        /// <summary>
        /// Identify a SLA env counter given an object and counter name. Additional mapping needs to be added here
        /// in coordination with ArgentData.EnvProcess RecordPerfSnapshots method and the attribute mapping in Rad
        /// </summary>
        public bool IsSLA
        {
            get
            {
                return Utilities.IsSLACounter(this.perf_object, this.perf_counter);
            }
        }

        public static string GetCompareKey(string machine, string perf_object, string perf_counter, string perf_instance)
        {
            if (string.IsNullOrEmpty(perf_instance))
            {
                return string.Format("\\\\{0}\\{1}\\{2}", machine, perf_object, perf_counter);
            }
            else
            {
                return string.Format("\\\\{0}\\{1} ({2})\\{3}", machine, perf_object, perf_instance, perf_counter);
            }
        }

        /// <summary>
        /// Returns true if value is greater than 0.5 (for SLA only).
        /// </summary>
        /// <returns></returns>
        public static  bool GetSLAStatus(double value)
        {
            return value > 0.5;
        }

        /// <summary>
        /// Parse a perfmon counter or ARV and extract the machine, perf_object, perf_counter and perf_instance values.
        /// </summary>
        /// <param name="counter">The perfmon counter name to parse</param>
        /// <param name="machine">The machine portion of the counter, or the local machine</param>
        /// <param name="perf_object">The perf_object portion of the counter</param>
        /// <param name="perf_counter">The perf_counter portion of the counter</param>
        /// <param name="perf_instance">The perf_instance portion of the counter</param>
        /// <returns>True if counter is a valid perfmon counter path</returns>
        public static bool ParsePerfCounterPath(string counter, out string machine, out string perf_object, out string perf_counter, out string perf_instance)
        {
            machine = Environment.MachineName;
            perf_object = string.Empty;
            perf_counter = string.Empty;
            perf_instance = string.Empty;
            
            int slash;

            // Machine portion is optional so only parse the machine if counter begins with two slashes
            // If counter does not begin with two slashes then the local machine name is kept
            if (counter.StartsWith("\\\\"))
            {
                counter = counter.Substring(2);
                slash = counter.IndexOf('\\');
                if (slash <= 0)
                {
                    return false;
                }
                machine = counter.Substring(0, slash);
                counter = counter.Substring(slash);
            }

            // Invalid counter if no leading slash
            if (!counter.StartsWith("\\"))
            {
                return false;
            }
            counter = counter.Substring(1);

            // Invalid counter if no second slash
            slash = counter.IndexOf('\\');
            if (slash <= 0)
            {
                return false;
            }
            
            // after this point the default blank is used for perf_instance
            // If there are no parentheses then the only slash will be the one that separates the perf_object from perf_counter.
            // That means there is no instance part of the counter.  Otherwise assume we need to parse the instance from the perf_object.
            perf_counter = counter.Substring(slash + 1);
            counter = counter.Substring(0, slash);
            if (!counter.EndsWith(")"))
            {
                // No parentheses so there is no instance
                perf_object = counter;
                perf_instance = string.Empty;
            }
            else
            {
                // Need to parse out the instance portion from between the parentheses
                slash = counter.IndexOf('(');
                if (slash < 0)
                {
                    return false;
                }
                perf_instance = counter.Substring(slash + 1);
                // remove the terminating parentheses and scrub possible extraneous trailing and leading whitespace.
                perf_instance = perf_instance.Substring(0, perf_instance.Length - 1).Trim();
                // remove any incidental leading or trailing whitespace that might have been appended when the counter was formatted
                perf_object = counter.Substring(0, slash).Trim();
            }
            return true;
        }


        /// <summary>
        /// Generate a performance counter path from three or four components like:
        /// \\machine\object(instance)\counter    or
        /// \object(instance)\counter
        /// </summary>
        /// <param name="machine"></param>
        /// <param name="perf_object"></param>
        /// <param name="perf_counter"></param>
        /// <param name="perf_instance"></param>
        /// <returns></returns>
        public static string ComposePerfCounterPath(string machine, string perf_object, string perf_counter, string perf_instance)
        {
            if (string.IsNullOrEmpty(machine))
            {
                if (string.IsNullOrEmpty(perf_instance))
                {
                    return string.Format("\\{0}\\{1}", perf_object, perf_counter);
                }
                else
                {
                    return string.Format("\\{0}({1})\\{2}", perf_object, perf_instance, perf_counter);
                }
            }
            else if (string.IsNullOrEmpty(perf_instance))
            {
                return string.Format("\\\\{0}\\{1}\\{2}", machine, perf_object, perf_counter);
            }

            return string.Format("\\\\{0}\\{1}({2})\\{3}", machine, perf_object, perf_instance, perf_counter);
        }
    }

    /// <summary>
    /// This class represents a single performance counter value for a single counter and single instance.
    /// </summary>
    public class InPerfData : PerfDataBase
    {
        public string datastore { get; set; }

        public double perf_metric { get; set; }

        public DateTime perf_snaptime_utc { get; set; }

        /// <summary>
        /// CounterName formatted in standard manner
        /// </summary>
        public string CounterName
        {
            get
            {
                if (string.IsNullOrEmpty(this.perf_instance))
                    return string.Format("\\\\{0}\\{1}\\{2}", this.machine, this.perf_object, this.perf_counter);
                else
                    return string.Format("\\\\{0}\\{1}({3})\\{2}", this.machine, this.perf_object, this.perf_counter, this.perf_instance);
            }
        }

        public string SLAKey
        {
            get
            {
                return (this.machine + "\t" + this.vendor).ToUpper();
            }
        }
    }
    
    public class PerfDataMetric
    {
        [XmlElement("START_SNAPTIME_UTC")]
        public DateTime start_snaptime_utc { get; set; }

        [XmlElement("END_SNAPTIME_UTC")]
        public DateTime end_snaptime_utc { get; set; }

        [XmlElement("TOTAL")]
        public Int32 total { get; set; }

        [XmlElement("AVERVAL")]
        public double perf_metric_average { get; set; }

        [XmlElement("MAXVAL")]
        public double perf_metric_maximum { get; set; }

        [XmlElement("MINVAL")]
        public double perf_metric_minimum { get; set; }

        [XmlElement("LASTVAL")]
        public double perf_metric_last { get; set; }

    }


    [XmlRoot("PERFDATALIST")]
    public class PerfDataMetricList
    {
        [XmlElement("DATASTORE")]
        public string datastore { get; set; }

        [XmlElement("MACHINE")]
        public string machine { get; set; }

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

        [XmlElement("START_TIME")]
        public DateTime start_snaptime_utc { get; set; }

        [XmlElement("END_TIME")]
        public DateTime end_snaptime_utc { get; set; }

        [XmlElement("RESOLUTION")]
        public Int32 resolution { get; set; }

        /// <remarks>
        /// Identify a SLA env counter given an object and counter name. Additional mapping needs to be added here
        /// in coordination with ArgentData.EnvProcess RecordPerfSnapshots method and the attribute mapping in Rad
        /// </remarks>
        public bool IsSLA
        {
            get
            {
                return Utilities.IsSLACounter(this.perf_object, this.perf_counter);
            }
        }


        /// <summary>
        /// Adds the new values in the range BEFORE the start of the current range
        /// or AFTER the end of the current range, and not overlapping when they
        /// are outside the current range.
        /// </summary>
        /// <param name="newValues"></param>
        public void Add(List<PerfDataMetric> newValues)
        {
            if (newValues.Count > 0)
            {
                if (this.metrics.Count <= 0)
                {
                    foreach (PerfDataMetric m in newValues)
                        this.metrics.Add(m);
                }
                else
                {
                    PerfDataMetric existing = this.metrics[0];
                    if (newValues[0].start_snaptime_utc < existing.start_snaptime_utc)
                    {
                        // Add any earlier values
                        int idx = 0;
                        foreach (PerfDataMetric n in newValues)
                        {
                            if (n.start_snaptime_utc < existing.start_snaptime_utc)
                            {
                                this.metrics.Insert(idx, n);
                                idx++;
                            }
                        }
                    }
                    else
                    {
                        // Add any later values
                        PerfDataMetric last = this.metrics[this.metrics.Count - 1];
                        foreach (PerfDataMetric n in newValues)
                        {
                            if (n.start_snaptime_utc > last.start_snaptime_utc)
                                this.metrics.Add(n);
                        }
                    }
                }
            }
        }

        [XmlArray("METRICS")]
        [XmlArrayItem(ElementName="PERFDATA", Type=typeof(PerfDataMetric))]
        public List<PerfDataMetric> metrics = new List<PerfDataMetric>();
    }

}
