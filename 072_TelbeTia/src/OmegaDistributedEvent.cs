/*
 * Serializable record of one event on a machine, keyed by uuid, with its type, product, detail and
 * UTC time. OmegaDaughterEngine and OmegaDistributedEngine carry lists of these in system_events.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace TelbeTia
{
    [DataContract]
    [Serializable]
    public class OmegaDistributedEvent
    {
        [DataMember]
        public Guid uuid { get; set; }
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public DateTime event_time_utc { get; set; }
        [DataMember]
        public string event_type { get; set; }
        [DataMember]
        public int? severity { get; set; }
        /// <summary>
        /// Nullable, so an event with no resolution yet keeps this empty.
        /// </summary>
        [DataMember]
        public DateTime? resolution_time_utc { get; set; }
        [DataMember]
        public string detail { get; set; }
        [DataMember]
        public string product { get; set; }
    }
}
