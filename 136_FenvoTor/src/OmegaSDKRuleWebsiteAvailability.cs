/*
 * Settings for the WEBSITEAVAILABILITY tag, holding one flag that OmegaRuleConvert round-trips as
 * JSON.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleWebsiteAvailability : OmegaRuleBase
    {
        [DataMember]
       public bool BreakRuleWhenAnyErroroccurred { get; set; }
    }
   
}
