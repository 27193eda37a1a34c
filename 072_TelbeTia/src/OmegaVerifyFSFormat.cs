/*
 * Holds the machine, time format, regex switch and source for a format check, as data-contract
 * members with no logic.
 */
using System;
using System.Runtime.Serialization;

using DrareVel;

namespace TelbeTia
{
    [Serializable]
    [DataContract]
    public class OmegaVerifyFSFormat
    {
        [DataMember]
        public string log_path { get; set; } // depricated
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public string time_format { get; set; }
        [DataMember]
        public Boolean use_regex { get; set; }
        [DataMember]
        public OmegaVerifyFSFormatSource source { get; set; }
    }
}
