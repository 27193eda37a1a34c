/*
 * Serializable network scan settings for printers. It extends OmegaScanNetwork with a machines
 * string, a licensed_only flag and an integer method.
 */
using System.Runtime.Serialization;

namespace TelbeTia
{
    [DataContract]
    [System.SerializableAttribute()]
    public class OmegaScanNetworkPrinter : OmegaScanNetwork
    {
        [DataMember]
        public string machines { get; set; }
        [DataMember]
        public bool licensed_only { get; set; }
        [DataMember]
        public int method { get; set; }
    }
}
