/*
 * Holds host-status rule settings as five boolean data members, tagged HOSTSTATUS by
 * OmegaRuleConvert. It derives directly from OmegaRuleBase, unlike the VM, cluster, datacenter and
 * resource pool status rules, which extend OmegaSDKRuleVMwareStatus.
 */
using System;
using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleHostStatus : OmegaRuleBase
    {
        [System.Runtime.Serialization.DataMember]
        public bool connected { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool disconnected { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool unresponsive { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool maintenance { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fina { get; set; }
    }
}
