/*
 * Holds SPSITECHANGE rule data as ten DataMember values that OmegaRuleConvert carries as JSON.
 */
using System;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleSPSiteChange : OmegaRuleBase
    {
        [DataMember]
        public string site_url { get; set; }
        [DataMember]
        public string root_path { get; set; }
        [DataMember]
        public bool recursive { get; set; }
        [DataMember]
        public bool check_folder { get; set; }
        [DataMember]
        public bool object_include { get; set; }
        [DataMember]
        public string object_name { get; set; }
        [DataMember]
        public bool object_name_use_regexp { get; set; }
        [DataMember]
        public bool test_exist { get; set; }
        /// <summary>
        /// test_change is the only nullable bool here, so it can hold null as well as true or
        /// false. test_exist defaults to false.
        /// </summary>
        [DataMember]
        public bool? test_change { get; set; }
        [DataMember]
        public int change_in_past_minutes { get; set; }

        public OmegaSDKRuleSPSiteChange() { }
    }
}
