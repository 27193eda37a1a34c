/*
 * Settings for the IISWEBSITEAVAILABILITY tag: a website name and an exclude flag.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleIISWebsiteAvailability : OmegaRuleBase
    {
        /// <summary>
        /// The JSON key is this property name exactly as spelled, so renaming it changes the stored
        /// format.
        /// </summary>
        [DataMember] public bool BreakRuleWhenAnyErroroccurred { get; set; }
        [DataMember] public string WebsiteName { get; set; }
        [DataMember] public bool ExcludeWebsite { get; set; }
    }
}
