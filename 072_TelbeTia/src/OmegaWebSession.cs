/*
 * Data-contract record for a web session: test status, unique name, home URL, scripts, parameters
 * and window options. slow_mo is nullable and stays null when not given, while the bool options
 * read false when they are absent.
 */
using System;
using System.Runtime.Serialization;

using DrareVel;

namespace TelbeTia
{
    [Serializable]
    [DataContract]
    public class OmegaWebSession
    {
        [DataMember]
        public Omega_Test_Status status { get; set; } 
        [DataMember]
        public string name { get; set; }     // must be unique, web app name too, this will be session name
        [DataMember]
        public string home_url { get; set; }
        [DataMember]
        public string rtp { get; set; }
        [DataMember]
        public string vbscript { get; set; }
        [DataMember]
        public string parameters { get; set; }
        [DataMember]
        public bool disable_new_window { get; set; }
        [DataMember]
        public bool no_external_url { get; set; }
        [DataMember]
        public int? slow_mo { get; set; }
        [DataMember]
        public bool incognito { get; set; }
        [DataMember]
        public string extra_arguments { get; set; }
        [DataMember]
        public DateTime? last_update_utc { get; set; } // ignored in save
    }
}
