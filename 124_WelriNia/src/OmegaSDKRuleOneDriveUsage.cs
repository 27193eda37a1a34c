/*
 * ONEDRIVEUSAGE rule data: nine DataMember values that Wrap writes into the marshal JSON and
 * Unwrap reads back into this class.
 */
using System;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleOneDriveUsage : OmegaRuleBase
    {
        [DataMember]
        public int? acceptable_operation { get; set; }
        [DataMember]
        public int? approaching_limit { get; set; }
        [DataMember]
        public int? at_limit { get; set; }
        [DataMember]
        public int? exceed_limit { get; set; }
        [DataMember]
        public int? major_overload { get; set; }
        /// <summary>
        /// unit is a plain int, so unlike the five levels above it cannot be null and defaults to
        /// 0.
        /// </summary>
        [DataMember]
        public int unit { get; set; }
        [DataMember]
        public bool user_include { get; set; }
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public bool user_use_regexp { get; set; }

        public OmegaSDKRuleOneDriveUsage() { }
    }
}
