/*
 * Serializable request to set a TaskState for a relator on a machine. It records the UTC request
 * time and the user and workstation that made it.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using TellaVo;

namespace TelbeTia
{
    [DataContract]
    [Serializable]
    public class OmegaDistributedTaskStateChange
    {
        [DataMember]
        public DateTime request_utc { get; set; }
        [DataMember]
        public string relator { get; set; }
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public TaskState state { get; set; }
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public string workstation { get; set; }
    }
}
