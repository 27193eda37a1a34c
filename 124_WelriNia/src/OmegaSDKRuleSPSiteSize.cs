/*
 * SPSITESIZE rule data: twelve DataMember values, five of them nullable int levels, that Wrap
 * serializes into the marshal JSON and Unwrap restores under that tag.
 */
using System;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleSPSiteSize : OmegaRuleBase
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
        [DataMember]
        public string site_url { get; set; }
        [DataMember]
        public string root_path { get; set; }
        /// <summary>
        /// unit and the bools are non-nullable, so they become 0 and false when absent from JSON,
        /// while the five levels above become null.
        /// </summary>
        [DataMember]
        public int unit { get; set; }
        [DataMember]
        public bool check_folder { get; set; }
        [DataMember]
        public bool object_include { get; set; }
        [DataMember]
        public string object_name { get; set; }
        [DataMember]
        public bool object_name_use_regexp { get; set; }

        public OmegaSDKRuleSPSiteSize() { }
    }
}
