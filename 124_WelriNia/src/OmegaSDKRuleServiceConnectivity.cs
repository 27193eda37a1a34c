/*
 * SERVICECONNECTIVITY rule data: eight DataMember values, including five nullable int levels, that
 * OmegaRuleConvert writes to JSON and reads back.
 */
using System;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleServiceConnectivity : OmegaRuleBase
    {
        /// <summary>
        /// method is a plain int, so it defaults to 0 when absent from JSON.
        /// </summary>
        [DataMember]
        public int method { get; set; }
        [DataMember]
        public bool sku_use_regexp { get; set; }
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
        public bool save_response_time { get; set; }

        public OmegaSDKRuleServiceConnectivity() { }
    }
}
