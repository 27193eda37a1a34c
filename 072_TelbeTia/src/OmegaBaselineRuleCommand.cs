/*
 * Stores how to run a command or script for a rule and how to judge its output, exit code and
 * grouped values, as a serializable contract with no logic of its own.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on Microsoft PowerShell script file or executable file (batch, more)
    /// </summary>
    public class OmegaBaselineRuleCommand : OmegaRuleBase {
        [DataMember]
        public string command { get; set; }
        [DataMember]
        public string parameters { get; set; }
        [DataMember]
        public bool use_ps_remoting { get; set; }
        /// <summary>
        /// timeout is nullable, so an unset timeout stays null rather than 0.
        /// </summary>
        [DataMember]
        public int? timeout { get; set; }
        [DataMember]
        public bool fina { get; set; }
        [DataMember]
        public bool logic_and { get; set; }
        [DataMember]
        public bool exclude { get; set; }
        [DataMember]
        public string exitcode { get; set; }
        [DataMember]
        public int? condition { get; set; }
        [DataMember]
        public string value { get; set; }
        [DataMember]
        public bool match_case { get; set; }
        [DataMember]
        public bool match_whole_word { get; set; }
        [DataMember]
        public int? group { get; set; }
        /// <summary>
        /// group is nullable, while group_compare and group_value_1 are plain ints that are 0 when
        /// not set; group_value_2 can stay null.
        /// </summary>
        [DataMember]
        public int group_compare { get; set; }
        [DataMember]
        public int group_value_1 { get; set; }
        [DataMember]
        public int? group_value_2 { get; set; }
        /// <summary>
        /// perf_value is kept as a string, not a number, so it holds whatever text the rule stores.
        /// </summary>
        [DataMember]
        public string perf_value { get; set; }
        [DataMember]
        public bool save_prd_only { get; set; }
        [DataMember]
        public bool save_sla { get; set; }
        [DataMember]
        public string script { get; set; }
        [DataMember]
        public string advanced_filter { get; set; }
    }
}
