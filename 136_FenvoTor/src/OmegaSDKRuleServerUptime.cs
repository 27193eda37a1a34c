/*
 * Settings for the SERVERUPTIME tag, which OmegaRuleConvert round-trips as JSON.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleServerUptime : OmegaRuleBase
    {
        [DataMember] public bool BreakRuleWhenAnyErroroccurred { get; set; }
        /// <summary>
        /// The three levels are int? and stay null when absent; no ordering among them is enforced
        /// here.
        /// </summary>
        [DataMember] public int? low { get; set; }
        [DataMember] public int? medium { get; set; }
        [DataMember] public int? critical { get; set; }
    }
}
