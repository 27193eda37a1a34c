/*
 * Carries one user event as a data contract: product, user, workstation, an integer severity,
 * source, entity and message text, each a plain serialized member with no checks of its own.
 */
using System;
using System.Runtime.Serialization;

namespace TellaVo
{
    [DataContract]
    [Serializable]
    public class LogUserEventReq
    {
        [DataMember]
        public string product { get; set; }
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public string workstation { get; set; }
        [DataMember]
        public int severity { get; set; }
        [DataMember]
        public string source { get; set; }
        [DataMember]
        public string entity { get; set; }
        [DataMember]
        public string message { get; set; }
    }
}
