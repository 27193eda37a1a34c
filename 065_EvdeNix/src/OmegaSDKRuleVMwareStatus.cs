/*
 * Holds the settings shared by the VM, cluster, datacenter and resource pool status rules: colour
 * flags, power-state flags and fina. All of them are booleans that default to false when absent
 * from the JSON. OmegaRuleConvert has no tag for this class itself, so only its subclasses can be
 * wrapped.
 */
using System;

using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleVMwareStatus : OmegaRuleBase
    {
        [System.Runtime.Serialization.DataMember]
        public bool green { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool yellow { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool red { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool gray { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fina { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool poweron { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool poweroff { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool suspended { get; set; }
    }
}
