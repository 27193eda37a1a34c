/*
 * Describes a registry rule built from two OmegaBaselineRuleRegValue conditions joined by
 * logic_and; all of these are serializable contracts without logic.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;


namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting registry rule condition in Omega rule
    /// </summary>
    public class OmegaBaselineRuleRegValue {
        [DataMember]
        public int loc { get; set; }
        [DataMember]
        public string path { get; set; }
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public int? compare { get; set; }
        [DataMember]
        public int numeric_value_1 { get; set; }
        [DataMember]
        public int? numeric_value_2 { get; set; }
        [DataMember]
        public string string_value { get; set; }
        [DataMember]
        public bool match_case { get; set; }
        [DataMember]
        public bool match_whole_word { get; set; }
    }

    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on registry
    /// </summary>
    public class OmegaBaselineRuleReg : OmegaRuleBase {
        /// <summary>
        /// Both conditions start as empty instances when the rule is created through a constructor,
        /// so their members can be set at once. A serializer that skips constructors does not run
        /// these initializers.
        /// </summary>
        [DataMember]
        public OmegaBaselineRuleRegValue reg_1 { get; set; } = new OmegaBaselineRuleRegValue();
        /// <summary>
        /// logic_and is bool?, so null, true and false are three distinct states.
        /// </summary>
        [DataMember]
        public bool? logic_and { get; set; }
        [DataMember]
        public OmegaBaselineRuleRegValue reg_2 { get; set; } = new OmegaBaselineRuleRegValue();
        [DataMember]
        public bool fina { get; set; }
    }
}
