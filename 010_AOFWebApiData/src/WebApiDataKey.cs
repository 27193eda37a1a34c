using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using DrareVel;
using AOFCommon;

namespace AOFWebApiData
{
    [Serializable]
    [DataContract]
    public class AOFWebApiPerfMetricReq : AOFWebApiPerfInstanceReq
    {
        [DataMember] public string perf_instance { get; set; }
        [DataMember] public bool bExclude { get; set; }
        [DataMember] public int? scale { get; set; }

        // for get performance data from some start time (utc)
        [DataMember] public DateTime start_utc { get; set; }
        [DataMember] public DateTime end_utc { get; set; }

        [DataMember] public int? required_resolution { get; set; } // in [required_resolution_unit]s, 0 means not specified, so it will be one of the normal required resolution by the system
        [DataMember] public DrareVel.RESOLUTION_UNIT required_resolution_unit { get; set; }
        [DataMember] public bool useUtc { get; set; } // in case we need to use non-UTC date, useUtc must be false, then the local date will be used.
        [DataMember] public int? local2UtcDiff { get; set; } // if useUtc is false, non-null local-to-UTC time diff in minutes will be used. If null, current timezone will be used.
        [DataMember] public int? topN { get; set; } // in case only top N performance data are needed
        [DataMember] public int? useVal { get; set; } // in case only top N performance data are needed
        [DataMember] public bool? ascending { get; set; } // in case only top N performance data are needed
        [DataMember] public int? display_data { get; set; } // in case only top N performance data are needed, bit field, 0 - no metrics, bit0 - maximum, bit1 - minimum, bit2 - last
        [DataMember] public DrareVel.ExtrapolateTerm? extrapolate { get; set; } // in case only top N performance data are needed
        [DataMember] public int? regression { get; set; } // in case only top N performance data are needed
        [DataMember] public int? data_range_min { get; set; }
        [DataMember] public int? data_range_max { get; set; }

        public void NormalizeDateRange(out int required_resolution, out AOFCommon.DS_INTERVAL required_resolution_unit, out DateTime startUtc, out DateTime endUtc)
        {
            required_resolution = 0;
            required_resolution_unit = AOFCommon.DS_INTERVAL.INTERVAL_MINUTE;

            // Normalize the required resolution and unit
            if (this.required_resolution != null && this.required_resolution > 0)
            {
                required_resolution = this.required_resolution.Value;
                switch (this.required_resolution_unit)
                {
                    case DrareVel.RESOLUTION_UNIT.MINUTE:
                        required_resolution_unit = AOFCommon.DS_INTERVAL.INTERVAL_MINUTE;
                        break;
                    case DrareVel.RESOLUTION_UNIT.HOUR:
                        required_resolution_unit = AOFCommon.DS_INTERVAL.INTERVAL_HOUR;
                        break;
                    case DrareVel.RESOLUTION_UNIT.DAY:
                        required_resolution_unit = AOFCommon.DS_INTERVAL.INTERVAL_DAY;
                        break;
                    default:
                        required_resolution_unit = AOFCommon.DS_INTERVAL.INTERVAL_MINUTE;
                        break;
                }
            }
            // Normalize/align the start_utc and end_utc time with input resolution unit and size
            switch (required_resolution_unit)
            {
                case AOFCommon.DS_INTERVAL.INTERVAL_MINUTE:
                    {
                        startUtc = new DateTime(start_utc.Year, start_utc.Month, start_utc.Day, start_utc.Hour, start_utc.Minute, 0, DateTimeKind.Utc);
                        endUtc = new DateTime(end_utc.Year, end_utc.Month, end_utc.Day, end_utc.Hour, end_utc.Minute, 0, DateTimeKind.Utc);
                    }
                    break;
                case AOFCommon.DS_INTERVAL.INTERVAL_HOUR:
                    {
                        startUtc = new DateTime(start_utc.Year, start_utc.Month, start_utc.Day, start_utc.Hour, 0, 0, DateTimeKind.Utc);
                        endUtc = new DateTime(end_utc.Year, end_utc.Month, end_utc.Day, end_utc.Hour, 0, 0, DateTimeKind.Utc);
                    }
                    break;
                case AOFCommon.DS_INTERVAL.INTERVAL_DAY:
                    {
                        if (useUtc)
                        {
                            startUtc = new DateTime(start_utc.Year, start_utc.Month, start_utc.Day, 0, 0, 0, DateTimeKind.Utc);
                            endUtc = new DateTime(end_utc.Year, end_utc.Month, end_utc.Day, 23, 59, 59, DateTimeKind.Utc); // end of that day
                        }
                        else
                        {
                            TimeSpan local2Utc = local2UtcDiff != null ? TimeSpan.FromMinutes(local2UtcDiff.Value) : TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                            DateTime startLocalTime = start_utc + local2Utc;
                            startUtc = new DateTime(startLocalTime.Year, startLocalTime.Month, startLocalTime.Day, 0, 0, 0, DateTimeKind.Utc);
                            startUtc -= local2Utc;

                            DateTime endLocalTime = end_utc + local2Utc;
                            endUtc = new DateTime(endLocalTime.Year, endLocalTime.Month, endLocalTime.Day, 23, 59, 59, DateTimeKind.Utc);
                            endUtc -= local2Utc;
                        }
                    }
                    break;
                default:
                    {
                        startUtc = new DateTime(start_utc.Year, start_utc.Month, start_utc.Day, start_utc.Hour, start_utc.Minute, 0, DateTimeKind.Utc);
                        endUtc = new DateTime(end_utc.Year, end_utc.Month, end_utc.Day, end_utc.Hour, end_utc.Minute, 0, DateTimeKind.Utc);
                    }
                    break;
            }
        }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfTopNOneMetric
    {
        [DataMember] public string machine { get; set; }
        [DataMember] public string perf_object { get; set; }
        [DataMember] public string perf_counter { get; set; }
        [DataMember] public string perf_instance { get; set; }
        [DataMember] public int? scale { get; set; }

        [DataMember] public DateTime start_utc { get; set; }
        [DataMember] public DateTime end_utc { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfTopNMetricReq
    {
        [DataMember] public string datastore { get; set; }
        [DataMember] public string tag { get; set; }
        [DataMember] public DateTime? least_end_time_utc { get; set; } // if more than 1 server in a same datastore, if the latest data time for 1 server reaches this time, the request can be sent out. 
        [DataMember] public int? required_resolution { get; set; } // in [required_resolution_unit]s, 0 means not specified, so it will be one of the normal required resolution by the system
        [DataMember] public DrareVel.RESOLUTION_UNIT required_resolution_unit { get; set; }
        [DataMember] public bool useUtc { get; set; } // in case we need to use non-UTC date, useUtc must be false, then the local date will be used
        [DataMember] public int local2UtcDiff { get; set; }// if useUtc is false, local-to-UTC time diff in minutes
        [DataMember] public List< AOFWebApiPerfTopNOneMetric> metrics { get; set; } = new List<AOFWebApiPerfTopNOneMetric>(); // counter name
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfLastOneMetric
    {
        [DataMember] public string machine { get; set; }
        [DataMember] public string perf_object { get; set; }
        [DataMember] public string perf_counter { get; set; }
        [DataMember] public string perf_instance { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfLastMetricReq
    {
        [DataMember] public string datastore { get; set; }
        [DataMember] public string tag { get; set; }
        [DataMember] public DateTime? least_end_time_utc { get; set; } // if more than 1 server in a same datastore, if the latest data time for 1 server reaches this time, the request can be sent out. 
        [DataMember] public List<AOFWebApiPerfLastOneMetric> metrics { get; set; } = new List<AOFWebApiPerfLastOneMetric>(); // counter name
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiOnePerfLastValue
    {
        // output only, no need to verify
        [DataMember] public string machine { get; set; }
        [DataMember] public string perf_object { get; set; }
        [DataMember] public string perf_counter { get; set; }
        [DataMember] public string perf_instance { get; set; }

        [DataMember] public DateTime snaptime_utc { get; set; }

        [DataMember] public double perf_metric { get; set; }

        [DataMember] public bool isSLA { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfDataInstanceValue
    {
        [DataMember] public string name { get; set; }
        [DataMember] public double? lastval { get; set; }
        [DataMember] public DateTime? lasttime_utc { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfCounterInstanceX
    {
        [DataMember] public string name { get; set; }
        [DataMember] public List<AOFWebApiPerfDataInstanceValue> instances { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfObjectCounterX
    {
        [DataMember] public string name { get; set; }
        [DataMember] public List<AOFWebApiPerfCounterInstanceX> counters { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfCounterInstance
    {
        [DataMember] public string name { get; set; }
        [DataMember] public List<string> instances { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfObjectCounter
    {
        [DataMember] public string name { get; set; }
        [DataMember] public List<AOFWebApiPerfCounterInstance> counters { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfSLAIntervalReq
    {
        [DataMember] public string datastore { get; set; }
        [DataMember] public string machine { get; set; } // support % for any string in the sql filter
        [DataMember] public bool sla_instance_any { get; set; }
        [DataMember] public string method { get; set; }
        [DataMember] public string service { get; set; } // support % for any string in the sql filter
        [DataMember] public int? service_if_condition { get; set; }
        [DataMember] public bool service_match_case { get; set; }
        [DataMember] public bool service_match_whole_word { get; set; }
        [DataMember] public string tag { get; set; }

        // for get performance data from some start time (utc)
        [DataMember] public DateTime start_utc { get; set; }
        [DataMember] public DateTime end_utc { get; set; }

        [DataMember] public int? ignore_less_than { get; set; }
        [DataMember] public int sla_missing_data { get; set; } // how the missing data will be handled
        [DataMember] public int? topN { get; set; } // in case only top N performance data are needed
        [DataMember] public bool? ascending { get; set; } // in case only top N performance data are needed
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiOnePerfSLAInterval
    {
        [DataMember] public DateTime down_time_utc { get; set; }
        [DataMember] public DateTime? up_time_utc { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfSLAInterval
    {
        [DataMember] public string machine { get; set; }
        [DataMember] public string ipaddress { get; set; }
        [DataMember] public string alias { get; set; }
        [DataMember] public string OS { get; set; }
        [DataMember] public string location { get; set; }
        [DataMember] public string contact { get; set; }
        [DataMember] public string type { get; set; }
        [DataMember] public string subtype { get; set; }
        [DataMember] public string service { get; set; }
        [DataMember] public string perf_instance { get; set; }

        [DataMember] public double upPercent { get; set; }
        [DataMember] public List<AOFWebApiOnePerfSLAInterval> intervals { get; set; } = new List<AOFWebApiOnePerfSLAInterval>();

        [DataMember] public bool NotMonitored { get; set; }
        [DataMember] public string tag_1 { get; set; }
        [DataMember] public string tag_2 { get; set; }
        [DataMember] public string tag_3 { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfDataMetric // metric for 1 snaptime_utc
    {
        [DataMember] public int total { get; set; }
        [DataMember] public double perf_metric_average { get; set; }
        [DataMember] public double perf_metric_maximum { get; set; }
        [DataMember] public double perf_metric_minimum { get; set; }
        [DataMember] public double perf_metric_last { get; set; }
        [DataMember] public bool extrapolated { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiOnePerfMetric // metric for 1 counter
    {
        // Input and output
        [DataMember] public string datastore { get; set; }
        [DataMember] public string machine { get; set; }
        [DataMember] public string perf_object { get; set; }
        [DataMember] public string perf_counter { get; set; }
        [DataMember] public string perf_instance { get; set; }
        [DataMember] public string port { get; set; } // for iOS type only
        [DataMember] public string vendor { get; set; }

        // output only, no need to verify
        [DataMember] public bool isSLA { get; set; }
        [DataMember] public string exception { get; set; }
        [DataMember] public double? averVal { get; set; }
        [DataMember] public DateTime? startUtc { get; set; }
        [DataMember] public DateTime? endUtc { get; set; }
        [DataMember] public double? threshold { get; set; }

        /// <summary>
        /// User in client side
        /// </summary>
        [DataMember] public List<AOFWebApiPerfDataMetric> metrics { get; set; } = new List<AOFWebApiPerfDataMetric>();

        public double? maxVal => this.metrics?.Max(m =>{ return (double?)m.perf_metric_maximum; } );
        public double? minVal => this.metrics?.Min(m => { return (double?)m.perf_metric_minimum; });
        public double? lastVal => (this.metrics?.Count > 0) ? this.metrics.Last().perf_metric_last : (double?)null;

        [DataMember] public DateTime? cutoff { get; set; }
        [DataMember] public DrareVel.CutOffUseVal? useVal { get; set; } // choose 'max','min','last' to ad with the threshld value
        [DataMember] public string tag_1 { get; set; }
        [DataMember] public string tag_2 { get; set; }
        [DataMember] public string tag_3 { get; set; }

    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfMetric
    {
        [DataMember] public DateTime start_snaptime_utc { get; set; }
        [DataMember] public DateTime end_snaptime_utc { get; set; }
        [DataMember] public int resolution { get; set; } // in minutes
        [DataMember] public int slots { get; set; } // slots count and resolution determine the start_snaptime_utc and end_snaptime_utc.
        [DataMember] public bool isSLA { get; set; }
        [DataMember] public bool slow { get; set; } // if compute or data transfer is late, then this is true
        [DataMember] public List<AOFWebApiOnePerfMetric> counters { get; set; } = new List<AOFWebApiOnePerfMetric>();
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfDataValue
    {
        // in case only detail data needed, measn no detail floating window size specified, expecting user to
        // send in snam time and value
        [DataMember] public DateTime snaptime_utc { get; set; }
        [DataMember] public double perf_metric { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiOnePerfValue
    {
        // Input and output
        [DataMember] public string machine { get; set; }
        [DataMember] public string perf_object { get; set; }
        [DataMember] public string perf_counter { get; set; }
        [DataMember] public string perf_instance { get; set; }

        // output only, no need to verify
        [DataMember] public bool isSLA { get; set; }
        [DataMember] public string exception { get; set; }
        [DataMember] public List<AOFWebApiPerfDataValue> values { get; set; } = new List<AOFWebApiPerfDataValue>();
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiAddOnePerfMetric
    {
        [DataMember] public double metric { get; set; }
        [DataMember] public DateTime snaptime_utc { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiAddPerfMetric
    {
        [DataMember] public string datastore { get; set; }
        [DataMember] public string machine { get; set; }
        [DataMember] public string perf_object { get; set; }
        [DataMember] public string perf_counter { get; set; }
        [DataMember] public string perf_instance { get; set; }
        [DataMember] public string vendor { get; set; }

        [DataMember] public List<AOFWebApiAddOnePerfMetric> values { get; set; }= new List<AOFWebApiAddOnePerfMetric>();
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiPerfCounter
    {
        // inputs:
        [DataMember] public string datastore { get; set; }
        [DataMember] public string machine { get; set; }
        [DataMember] public string perf_object { get; set; }
        [DataMember] public string perf_counter { get; set; }
        [DataMember] public string perf_instance { get; set; }
        // outputs:
        [DataMember] public double? perf_metric_average { get; set; }
        [DataMember] public double? perf_metric_maximum { get; set; }
        [DataMember] public double? perf_metric_minimum { get; set; }
        [DataMember] public double? perf_metric_last { get; set; }
        [DataMember] public int? total { get; set; }
        [DataMember] public DateTime? start_utc { get; set; }
        [DataMember] public DateTime? end_utc { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AOFWebApiSqlLogon
    {
        [DataMember] public string sql_server { get; set; }
        [DataMember] public string sql_database { get; set; }
        [DataMember] public string sql_logon { get; set; }
        [DataMember] public string sql_password { get; set; }
        [DataMember] public bool TrustServerCertificate { get; set; }
        [DataMember] public bool Encrypt { get; set; }
    }

    [Serializable]
    [DataContract]
    public class AAMWebApiSystemEventInfo
    {
        [DataMember] public Guid uuid { get; set; }
        [DataMember] public DateTime event_time_utc { get; set; }
        [DataMember] public string machine { get; set; }
        [DataMember] public string type { get; set; }
        [DataMember] public int severity { get; set; }
        [DataMember] public DateTime? resolution_time_utc { get; set; }
        [DataMember] public string detail { get; set; }
    }
}
