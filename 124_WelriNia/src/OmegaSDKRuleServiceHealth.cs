/*
 * Stores SERVICEHEALTH rule data as five DataMember values. OmegaRuleConvert serializes them into
 * the marshal JSON and rebuilds this class when the tag is SERVICEHEALTH.
 */
using System;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleServiceHealth : OmegaRuleBase
    {
        [DataMember]
        public bool service_include { get; set; }
        [DataMember]
        public string service { get; set; }
        [DataMember]
        public bool service_use_regexp { get; set; }
        [DataMember]
        public string ignore_status { get; set; }
        [DataMember]
        public bool fina { get; set; }

        public OmegaSDKRuleServiceHealth() { }
    }
}
