using System;
using System.Runtime.Serialization;

namespace DrareVel
{
    /// <summary>SNMP credential tried on the addresses of a network scan (v1/v2c community, or v3 user).</summary>
    [Serializable, DataContract]
    public class ScanCredential
    {
        [DataMember] public int snmpver { get; set; }
        [DataMember] public string community { get; set; }
        [DataMember] public string user { get; set; }
        [DataMember] public string authenticate_password { get; set; }
        [DataMember] public int? authenticate_protocol { get; set; }
        [DataMember] public string encrypt_password { get; set; }
        [DataMember] public int? encrypt_algorithm { get; set; }
        [DataMember] public string context_names { get; set; }
    }

    /// <summary>An IP address range of a network scan.</summary>
    [Serializable, DataContract]
    public class ScanNetworkSegment
    {
        [DataMember] public string start_ip_address { get; set; }
        [DataMember] public string end_ip_address { get; set; }
        [DataMember] public string network_mask { get; set; }
        [DataMember] public string comment { get; set; }
    }

    /// <summary>Base of the system information that the web APIs hand to their clients.</summary>
    public class OmegaSystemInfoBase
    {
    }
}
