/*
 * Holds the settings of a network connectivity rule: a connect setting, an optional endpoint, and
 * an error code test. That test is made of a nullable compare and one or two codes, where
 * errcode_2 may stay null.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on network connectivity
    /// </summary>
    public class OmegaBaselineRuleConnect : OmegaRuleBase {
        [DataMember]
        public int connect { get; set; }
        [DataMember]
        public int? endpoint { get; set; }
        [DataMember]
        public int? errcode_compare { get; set; }
        [DataMember]
        public int errcode_1 { get; set; }
        [DataMember]
        public int? errcode_2 { get; set; }
    }
}
