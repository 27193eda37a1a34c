/*
 * Serializable record of one outstanding event on a machine. It has its rule, vendor, UTC time, a
 * Fire_Individual flag and keyword pairs. OmegaDistributedEngineChanges carries a list of these in
 * OutstandingEvents.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace TelbeTia
{
    [DataContract]
    [Serializable]
    public class OmegaDaughterOutstandingEvent
    {
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public string relator { get; set; }
        [DataMember]
        public string rule { get; set; }
        [DataMember]
        public string vendor { get; set; }
        [DataMember]
        public DateTime event_time_utc { get; set; }
        [DataMember]
        public bool Fire_Individual { get; set; }
        [DataMember]
        public List<string> keywords { get; set; } // pair of keyword:value

    }
}
