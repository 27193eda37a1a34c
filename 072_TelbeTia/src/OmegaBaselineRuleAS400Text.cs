/*
 * Holds the settings of a rule on an AS400 text file as a serializable contract. It has an object
 * name, an instance filter with its own condition and match flags, a separate value test with
 * another set of these, plus fire_individual and fina.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on AS400 text file
    /// </summary>
    public class OmegaBaselineRuleAS400Text : OmegaRuleBase {
        [DataMember]
        public string object_name { get; set; }
        [DataMember]
        public string instance_name { get; set; }
        [DataMember]
        public int? instance_condition { get; set; }
        [DataMember]
        public bool instance_match_case { get; set; }
        [DataMember]
        public bool instance_match_whole_word { get; set; }
        /// <summary>
        /// condition belongs to the value test and is separate from instance_condition above.
        /// </summary>
        [DataMember]
        public int? condition { get; set; }
        [DataMember]
        public string value { get; set; }
        [DataMember]
        public bool match_case { get; set; }
        [DataMember]
        public bool match_whole_word { get; set; }
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }
    }
}
