using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant locating certificates by container, subfolder and object name with
    /// regex options, then matching on subject and issuer and flagging self-signed, untrusted,
    /// expired or expiring ones. It also carries mode, service and port settings.
    /// </summary>
    public class OmegaRuleSSLCertTable : OmegaBaselineRuleTable
    {
        public int location { get; set; }
        public string container { get; set; }
        public string subfolder { get; set; }
        public bool subfolder_match_one { get; set; }
        public bool subfolder_use_regex { get; set; }
        public string object_name { get; set; }
        public bool object_name_use_regex { get; set; }
        /// <summary>
        /// Holds a password value alongside the location fields, stored as a plain string property.
        /// </summary>
        public string pfx_pass { get; set; }
        public bool dir_traverse { get; set; }
        public bool not_use_ps { get; set; }
        public bool include_current_user { get; set; }
        /// <summary>
        /// Subject and issuer conditions are nullable, so either test can be left unset while its
        /// match flags stay plain booleans.
        /// </summary>
        public Nullable<int> subject_condition { get; set; }
        public string subject_value { get; set; }
        public bool subject_match_case { get; set; }
        public bool subject_match_whole_word { get; set; }
        public Nullable<int> issuer_condition { get; set; }
        public string issuer_value { get; set; }
        public bool issuer_match_case { get; set; }
        public bool issuer_match_whole_word { get; set; }
        public bool ignore_self_signed { get; set; }
        public bool untrusted { get; set; }
        public bool expired { get; set; }
        /// <summary>
        /// Nullable, so the expiring check can have no value at all.
        /// </summary>
        public Nullable<int> expiring { get; set; }
        public string SSLMode { get; set; }
        public string service { get; set; }
        public Nullable<int> port { get; set; }
        public Boolean fina { get; set; }
        /// <summary>
        /// No children, so the list reaches the shared helper unchanged with this object.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
