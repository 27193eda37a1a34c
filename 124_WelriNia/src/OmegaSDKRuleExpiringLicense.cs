/*
 * Data for the EXPIRINGLICENSE rule type: six DataMember values that OmegaRuleConvert writes to
 * JSON in Wrap and reads back into this class when the tag is EXPIRINGLICENSE.
 */
using System;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleExpiringLicense : OmegaRuleBase
    {
        [DataMember]
        public bool warning { get; set; }
        [DataMember]
        public bool expired { get; set; }
        [DataMember]
        public bool sku_include { get; set; }
        [DataMember]
        public string sku { get; set; }
        [DataMember]
        public bool sku_use_regexp { get; set; }
        [DataMember]
        public bool fina { get; set; }

        public OmegaSDKRuleExpiringLicense() { }
    }
}
