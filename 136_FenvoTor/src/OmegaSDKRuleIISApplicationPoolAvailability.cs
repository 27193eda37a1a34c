/*
 * Settings for the IISAPPLICATIONPOOLAVAILABILITY tag: an application pool name and an exclude
 * flag, round-tripped as JSON.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleIISApplicationPoolAvailability : OmegaRuleBase
    {
        [DataMember] public bool BreakRuleWhenAnyErroroccurred { get; set; }
        [DataMember] public string AppPoolName { get; set; }
        /// <summary>
        /// Defaults to false when absent from the JSON.
        /// </summary>
        [DataMember] public bool ExcludeAppPool { get; set; }
    }
}
