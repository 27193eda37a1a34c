using TellaVo;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelbeTia{
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting a stored procedure and its parameters (if any) in Omega rule on SQL stored procedure
    /// </summary>
    public class OmegaRuleOneProc { 
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string parameter { get; set; }
        [DataMember]
        public bool use_regexp { get; set; }
        [DataMember]
        public bool use_macro { get; set; }
    }

    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on SQL stored procedure
    /// </summary>
    public class OmegaBaselineRuleProc : OmegaRuleBase {
        [DataMember]
        public bool stopped { get; set; }
        [DataMember]
        public int op { get; set; }
        [DataMember]
        public int? value_1 { get; set; }
        [DataMember]
        public int? value_2 { get; set; }
        [DataMember]
        public int method { get; set; }
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }
        [DataMember]
        public List<OmegaRuleOneProc> omegaruleoneprocs { get; set; }
    }
}
