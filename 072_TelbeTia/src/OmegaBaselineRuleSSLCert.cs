/*
 * Describes a rule on SSL certificates as a serializable contract with no logic. It records where
 * to find them (location, folder, and file name with regex flags, or a service and port), which
 * subject and issuer to match, and which problems to test, such as untrusted, expired or expiring.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on SSL certificate
    /// </summary>
    public class OmegaBaselineRuleSSLCert : OmegaRuleBase {
        [DataMember]
        public int location { get; set; }
        [DataMember]
        public string container { get; set; }
        [DataMember]
        public string subfolder { get; set; }

        [DataMember]
        public bool subfolder_match_one { get; set; }
        [DataMember]
        public bool subfolder_use_regex { get; set; }

        [DataMember]
        public string object_name { get; set; }
        [DataMember]
        public bool object_name_use_regex { get; set; }

        [DataMember]
        public string pfx_pass { get; set; }
        [DataMember]
        public bool dir_traverse { get; set; }
        [DataMember]
        public bool not_use_ps { get; set; }
        [DataMember]
        public bool include_current_user { get; set; }

        /// <summary>
        /// Subject and issuer each use a text value, a nullable condition and two match flags, so
        /// an unset condition stays null.
        /// </summary>
        [DataMember]
        public int? subject_condition { get; set; }
        [DataMember]
        public string subject_value { get; set; }
        [DataMember]
        public bool subject_match_case { get; set; }
        [DataMember]
        public bool subject_match_whole_word { get; set; }

        [DataMember]
        public int? issuer_condition { get; set; }
        [DataMember]
        public string issuer_value { get; set; }

        [DataMember]
        public bool issuer_match_case { get; set; }
        [DataMember]
        public bool issuer_match_whole_word { get; set; }

        [DataMember]
        public bool ignore_self_signed { get; set; }

        [DataMember]
        public bool untrusted { get; set; }

        [DataMember]
        public bool expired { get; set; }

        /// <summary>
        /// expiring is nullable, so an unset value stays null rather than 0, while expired and
        /// untrusted are plain flags.
        /// </summary>
        [DataMember]
        public int? expiring { get; set; }

        [DataMember]
        public string SSLMode { get; set; }
        [DataMember]
        public string service { get; set; }
        /// <summary>
        /// port is nullable and SSLMode is a free string; neither is checked here.
        /// </summary>
        [DataMember]
        public int? port { get; set; }
        [DataMember]
        public bool fina { get; set; }
    }
}
