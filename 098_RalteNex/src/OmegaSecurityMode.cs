/*
 * Serializable flag for advanced security mode, plus a list of Windows group names that stays null
 * until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalteNex
{
    [DataContract]
    [Serializable]
    public class OmegaSecurityMode
    {
        [DataMember]
        public bool useSecurityAdvanced { get; set; }
        [DataMember]
        public List<string> usedWindowsGroups { get; set; }
    }
}
