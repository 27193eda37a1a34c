/*
 * Holds a shell script rule as a serializable contract. It stores the script text, its title,
 * timeout and retry settings, and a list of named, typed parameters, each an OmegaRuleUnixParam.
 */
using TellaVo;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting a parameter in OmegaBaselineRuleUnix
    /// </summary>
    public class OmegaRuleUnixParam {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string value { get; set; }
        [DataMember]
        public int type { get; set; }
    }

    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on shell script
    /// </summary>
    public class OmegaBaselineRuleUnix : OmegaRuleBase {
        [DataMember]
        public int category { get; set; }
        /// <summary>
        /// timeout and retry are nullable, so unset values stay null rather than 0.
        /// </summary>
        [DataMember]
        public int? timeout { get; set; }
        [DataMember]
        public int? retry { get; set; }
        [DataMember]
        public bool fina { get; set; }

        [DataMember]
        public string sla_instance { get; set; }

        [DataMember]
        public string title { get; set; }

        [DataMember]
        public bool hide_script { get; set; }

        [DataMember]
        public string script { get; set; }

        /// <summary>
        /// parameters has no initializer, so it is null until set, and code that adds to it must
        /// create the list first.
        /// </summary>
        [DataMember]
        public List<OmegaRuleUnixParam> parameters { get; set; }
    }
}
