/*
 * Settings for the WEBSITERELIABILITY tag: crawl limits, link flags and an exclusion string.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleWebsiteReliability : OmegaRuleBase
    {
        [DataMember]public bool BreakRuleWhenAnyErrorOccurred{get;set;}
        /// <summary>
        /// MaxPages and MaxLevels are int? and stay null when absent; this class sets no default
        /// for them.
        /// </summary>
        [DataMember]public int? MaxPages{get;set;}
        [DataMember]public bool CheckOffsiteLinks{get;set;}
        [DataMember]public bool CancelIfBrokenLinksFound{get;set;}
        [DataMember]public string ExcludeURLs{get;set;}
        [DataMember]public int? MaxLevels{get;set;}
    }
}
