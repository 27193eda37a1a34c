/*
 * Serializable engine record built on OmegaDbObject, with the same host and time zone fields as
 * the engine classes nearby. It adds a port and separate home path and share pairs for aam and
 * aof. It has no checksum or comparison method, so any equality check happens outside this type.
 */
using BrireVia;
using System;
using System.Runtime.Serialization;

namespace TelbeTia
{
    #region Tailored from OmegaCsScheduled
    [DataContract]
    [Serializable]
    public class OmegaMotor : OmegaDbObject
    {
        [DataMember]
        public string account { get; set; } //read only
        [DataMember]
        public string cluster { get; set; }  // readonly
        [DataMember]
        public string ip_address { get; set; }   // readonly
        [DataMember]
        public string fqdn { get; set; }         // readonly
        [DataMember]
        public string location { get; set; }
        /// <summary>
        /// Plain int here, while OmegaDistributedEngine uses int?, so this record always holds a
        /// weight and defaults to 0.
        /// </summary>
        [DataMember]
        public int weight { get; set; }
        [DataMember]
        public int port { get; set; } // readonly
        /// <summary>
        /// A plain int rather than the nullable EngineStatus used by OmegaDistributedEngine.
        /// </summary>
        [DataMember]
        public int status { get; set; } // readonly
        [DataMember]
        public string TZ { get; set; } // readonly
        [DataMember]
        public bool use_dst { get; set; }
        [DataMember]
        public bool dr_backup_engine { get; set; }

        [DataMember]
        public string version { get; set; } // readonly
        [DataMember]
        public string netbios { get; set; }  // readonly
        [DataMember]
        public string home_path { get; set; } // readonly
        [DataMember]
        public string share { get; set; }
        /// <summary>
        /// Each home path is marked readonly, but its matching share has a setter used the same way
        /// as the main home_path and share.
        /// </summary>
        [DataMember]
        public string aam_home_path { get; set; } // readonly
        [DataMember]
        public string aam_share { get; set; }
        [DataMember]
        public string aof_home_path { get; set; } // readonly
        [DataMember]
        public string aof_share { get; set; }
        [DataMember]
        public int tz_bias { get; set; } // readonly
        [DataMember]
        public string os { get; set; } // readonly
        [DataMember]
        public string cpu { get; set; } // readonly
        [DataMember]
        public int core { get; set; } // readonly
        [DataMember]
        public int memory { get; set; } // readonly

        [DataMember]
        public bool active { get; set; } // readonly
        [DataMember]
        public bool running { get; set; } // readonly
        [DataMember]
        public DateTime? heartbeat { get; set; }   // readonly

    }

    #endregion Tailored from OmegaCsScheduled
}
