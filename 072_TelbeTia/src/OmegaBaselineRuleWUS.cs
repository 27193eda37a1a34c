/*
 * Holds the settings of a Windows Update Services rule as a serializable contract with no logic.
 * It has an option, a KB filter with its compare and match flags, and filters for drivers, age,
 * non-MSI updates and a repository.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on Windows Update Services
    /// </summary>
    public class OmegaBaselineRuleWUS : OmegaRuleBase {
        [DataMember]
        public int option { get; set; }
        [DataMember]
        public string KB { get; set; }
        [DataMember]
        public int kb_compare { get; set; }
        [DataMember]
        public bool match_case { get; set; }
        [DataMember]
        public bool match_whole_word { get; set; }
        [DataMember]
        public bool ignore_driver { get; set; }
        /// <summary>
        /// ignore_older_than_days is a plain int, so it is 0 when not set.
        /// </summary>
        [DataMember]
        public int ignore_older_than_days { get; set; }
        [DataMember]
        public bool ps_remoting { get; set; }
        [DataMember]
        public bool include_non_msi { get; set; }
        [DataMember]
        public string repository { get; set; }
        [DataMember]
        public bool save_prd_only { get; set; }
        [DataMember]
        public bool fina { get; set; }
    }
}
