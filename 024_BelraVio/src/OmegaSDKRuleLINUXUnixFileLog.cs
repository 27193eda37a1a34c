/*
 * Adds the path, scan, timing and event-count settings of a Linux/Unix file-log rule to the
 * file-log members it inherits. A serialized instance carries the inherited members first and
 * these after them. Like its base, it only stores values.
 */
using System;
using System.Runtime.Serialization;
using TellaVo;

namespace BelraVio
{
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleLINUXUnixFileLog : OmegaSDKRuleFileLog
    {
        [DataMember]
        public string log_path { get; set; }

        [DataMember]
        public int timeout { get; set; }

        /// <summary>
        /// log_path_is_regex is only a flag; this class does not check whether log_path holds a
        /// valid regular expression.
        /// </summary>
        [DataMember]
        public bool log_path_is_regex { get; set; }

        /// <summary>
        /// read_last_lines and the other Nullable&lt;int&gt; members come back as null when absent.
        /// timeout, scan_option, ignore_past and past_unit fall to 0 instead.
        /// </summary>
        [DataMember]
        public Nullable<int> read_last_lines { get; set; }

        [DataMember]
        public Nullable<int> dt_variable_hour_bias { get; set; }

        [DataMember]
        public bool dt_variable_use_yesterday { get; set; }

        [DataMember]
        public int scan_option { get; set; }

        [DataMember]
        public string time_format { get; set; }

        [DataMember]
        public bool is_utc { get; set; }

        [DataMember]
        public int ignore_past { get; set; }

        [DataMember]
        public int past_unit { get; set; }

        [DataMember]
        public Nullable<int> event_format { get; set; }

        [DataMember]
        public bool fina { get; set; }

        [DataMember]
        public Nullable<int> event_id { get; set; }

        [DataMember]
        public Nullable<int> include_lines_before { get; set; }

        [DataMember]
        public Nullable<int> include_lines_after { get; set; }

        [DataMember]
        public Nullable<int> alert_if_more_than { get; set; }

        [DataMember]
        public bool alert_if_no_event { get; set; }

        [DataMember]
        public bool no_alert_if_no_enough_data { get; set; }
    }
}
