/*
 * Holds the settings for a hardware-status rule as data-contract properties, tagged HARDWARESTATUS
 * by OmegaRuleConvert. It derives directly from OmegaRuleBase, so it repeats the four colour flags
 * of OmegaSDKRuleVMwareStatus instead of sharing them.
 */
using System;
using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleHardwareStatus : OmegaRuleBase
    {
        /// <summary>
        /// Json.NET serializes a [DataContract] class on an opt-in basis, so any new property here
        /// needs [DataMember] to survive Wrap and Unwrap.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool green { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool yellow { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool red { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool gray { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string sensor { get; set; }

        /// <summary>
        /// The condition fields are nullable, so rule JSON that lacks sensor_condition or
        /// nic_condition deserializes to null rather than 0; the non-nullable match flags default
        /// to false instead.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? sensor_condition { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string sensor_name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool sensor_match_case { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool sensor_match_whole_word { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? nic_condition { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string nic_name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool nic_match_case { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool nic_match_whole_word { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fire_individual { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fina { get; set; }
    }
}
