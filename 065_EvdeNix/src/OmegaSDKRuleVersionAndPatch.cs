/*
 * Holds version-and-patch rule settings, tagged VERSIONANDPATCH by OmegaRuleConvert: version and
 * build strings, which are null when absent, plus fina.
 */
using System;
using System.Windows;
using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleVersionAndPatch : OmegaRuleBase
    {
        [System.Runtime.Serialization.DataMember]
        public string version { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string build { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fina { get; set; }
    }
}
