/*
 * Holds snapshot rule settings, tagged SNAPSHOT by OmegaRuleConvert: a vm_name filter with its
 * matching flags, plus age, count and size thresholds.
 */
using System;
using System.Windows;
using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleSnapshot : OmegaRuleBase
    {
        [System.Runtime.Serialization.DataMember]
        public int? vm_condition { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string vm_name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool vm_match_case { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool vm_match_whole_word { get; set; }

        /// <summary>
        /// older_than and exceed_size are nullable, so they may be absent. Their unit fields are
        /// plain int, however, and read as 0 when missing from the JSON.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? older_than { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int older_than_unit { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? exceed_count { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? exceed_size { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int exceed_size_unit { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fina { get; set; }
    }
}
