/*
 * Serializable engine record that builds on OmegaDbObject. It carries host details, settings and
 * runtime state. CalcCheckSum turns a fixed subset of the fields into one MD5 string, and IsEqual
 * compares two records only through that string. Any field left out of the checksum can differ
 * without making IsEqual return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using BrireVia;
using DrareVel;
using DrasaRex;

namespace TelbeTia
{
    [DataContract]
    [Serializable]
    public class OmegaDaughterEngine : OmegaDbObject
    {
        [DataMember]
        // from mother: "engine.engine_name"
        public string mother { get; set; }
        [DataMember]
        public string account { get; set; }
        [DataMember]
        public string cluster { get; set; } // readonly
        [DataMember]
        public bool bUseCluster { get; set; }
        [DataMember]
        public string ip_address { get; set; }   // readonly
        [DataMember]
        public string fqdn { get; set; }         // readonly
        [DataMember]
        public string location { get; set; }
        [DataMember]
        public DateTime? heartbeat { get; set; }   // readonly
        [DataMember]
        public string version { get; set; } // readonly
        [DataMember]
        public string netbios { get; set; }  // readonly
        [DataMember]
        public string home_path { get; set; } // readonly
        [DataMember]
        public string share { get; set; }
        [DataMember]
        public string os { get; set; } // readonly
        [DataMember]
        public string cpu { get; set; } // readonly
        [DataMember]
        public int core { get; set; } // readonly
        [DataMember]
        public int memory { get; set; } // readonly
        [DataMember]
        public int tz_bias { get; set; } // readonly
        [DataMember]
        public string TZ { get; set; } // readonly
        [DataMember]
        public bool use_dst { get; set; }
        [DataMember]
        public int pool_size { get; set; }
        [DataMember]
        public string[] log_tail_lines { get; set; } // readonly "-1=X lines of engine's log_tail"
        [DataMember]
        public List<OmegaDistributedEvent> system_events { get; set; }  // readonly "true if someone called SystemApi.ReportEvent. webador and engine need keep alive all true system events"
        [DataMember]
        public bool running { get; set; } // readonly
        [DataMember]
        public bool active { get; set; } // readonly
        [DataMember]
        public int status { get; set; } // readonly
        [DataMember]
        public bool dr_backup_engine { get; set; }
        [DataMember]
        public int weight { get; set; }
        /// <summary>
        /// Joins 13 values with ":" in a fixed order and hashes the result. The values are mother,
        /// location, version, netbios, home_path, share, os, core, memory, tz_bias, TZ, use_dst and
        /// pool_size. Numbers and bools are written with ToString, so core 4 and use_dst true add
        /// ":4" and ":True". A null string adds nothing, so null and "" produce the same hash. The
        /// hash ignores account, cluster, bUseCluster, ip_address, fqdn, cpu, heartbeat, log tails,
        /// events, running, active, status, dr_backup_engine and weight.
        /// </summary>
        public string CalcCheckSum()
        {
            return CoreHelper.CalculateStringMD5(
                mother + ":" + location + ":" +
                version + ":" + netbios + ":" + home_path + ":" +
                share + ":" + os + ":" + core.ToString() + ":" + memory.ToString() + ":" +
                tz_bias.ToString() + ":" + TZ + ":" + use_dst.ToString() + ":" + pool_size.ToString());
        }

        /// <summary>
        /// True when both checksums match, so only the hashed fields count. The engine argument
        /// must not be null, because its CalcCheckSum is called directly.
        /// </summary>
        public bool IsEqual(OmegaDaughterEngine engine)
        {
            return this.CalcCheckSum() == engine.CalcCheckSum();
        }
    }
}
