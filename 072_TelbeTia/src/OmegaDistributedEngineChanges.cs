/*
 * Serializable set of values to apply to one engine, picked by name. Several fields share names
 * with OmegaDistributedEngine. The value-type fields are nullable, so each can be left unset, and
 * it also carries test, interval and event settings with a list of outstanding events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using DrareVel;

namespace TelbeTia
{
    [DataContract]
    [Serializable]
    public class OmegaDistributedEngineChanges
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string mother { get; set; }
        [DataMember]
        public string location { get; set; }
        /// <summary>
        /// Nullable, unlike the plain int pool_size on OmegaDistributedEngine.
        /// </summary>
        [DataMember]
        public int? pool_size { get; set; }
        [DataMember]
        public EngineStatus? status { get; set; } // readonly
        [DataMember]
        public bool? dr_backup_engine { get; set; }
        [DataMember]
        public int? weight { get; set; }
        [DataMember]
        public string monitorIntervals { get; set; }
        [DataMember]
        public string TestPassword { get; set; }
        [DataMember]
        public int? iAllowedDeadEngineLapse { get; set; }
        [DataMember]
        public string AllowedSystemEvents { get; set; }
        [DataMember]
        public List<OmegaDaughterOutstandingEvent> OutstandingEvents { get; set; }
    }
}
