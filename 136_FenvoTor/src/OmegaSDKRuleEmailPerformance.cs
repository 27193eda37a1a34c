/*
 * Settings for the EMAILPERFORMANCE tag; OmegaRuleConvert turns each DataMember into JSON and
 * back.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleEmailPerformance : OmegaRuleBase
    {
        [DataMember]public bool BreakRuleWhenAnyErrorOccurred{get;set;}
        [DataMember]public string EmailSubject{get;set;}
        [DataMember]public string EmailAttachment{get;set;}
        [DataMember]public string EmailMessage{get;set;}
        /// <summary>
        /// The int? members stay null when they are absent from the JSON, while absent bool members
        /// default to false.
        /// </summary>
        [DataMember]public int? IncomingEmailInterval{get;set;}
        [DataMember]public bool RoundTripAlert{get;set;}
        [DataMember]public int? RoundTripAlertSeconds{get;set;}
        [DataMember]public bool RetainMessage { get; set; }
    }
}
