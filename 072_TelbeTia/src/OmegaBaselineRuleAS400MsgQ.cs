/*
 * Holds the settings of a rule on an AS400 message queue as a serializable data contract. It adds
 * queue, job and message filters, a text test and a severity test to what OmegaRuleBase already
 * carries, and has no behaviour of its own.
 */
using DrareVel;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on AS400 message queue
    /// </summary>
    public class OmegaBaselineRuleAS400MsgQ : OmegaRuleBase {
        [DataMember]
        public string queue_name { get; set; }
        [DataMember]
        public string job_name { get; set; }
        [DataMember]
        public string message_id { get; set; }
        [DataMember]
        public int? condition { get; set; }
        [DataMember]
        public string value { get; set; }
        [DataMember]
        public bool match_case { get; set; }
        [DataMember]
        public bool match_whole_word { get; set; }
        [DataMember]
        public int past { get; set; }
        [DataMember]
        public int past_unit { get; set; }
        /// <summary>
        /// severity_compare and severity_value_2 may stay null, while severity_value_1 always holds
        /// a number, 0 when never set.
        /// </summary>
        [DataMember]
        public int? severity_compare { get; set; }
        [DataMember]
        public int severity_value_1 { get; set; }
        [DataMember]
        public int? severity_value_2 { get; set; }
        [DataMember]
        public bool fina { get; set; }
    }
}
