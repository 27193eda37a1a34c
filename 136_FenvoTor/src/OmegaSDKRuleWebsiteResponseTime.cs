/*
 * Settings for the WEBSITERESPONSETIME tag: three nullable levels, URL options and a filter.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleWebsiteResponseTime : OmegaRuleBase
    {
        [DataMember]public bool BreakRuleWhenAnyErrorOccurred{get;set;}
        /// <summary>
        /// low, medium and critical are independent int? values that may be null; no ordering among
        /// them is checked here.
        /// </summary>
        [DataMember]public int? low{get;set;}
        [DataMember]public int? medium{get;set;}
        [DataMember]public int? critical{get;set;}
        [DataMember]public bool IgnoreBaseURL{get;set;}
        [DataMember]public bool SavePredictorOnly{get;set;}
        /// <summary>
        /// AdditionalURLs and Filter are each kept as one raw string.
        /// </summary>
        [DataMember]public string AdditionalURLs{get;set;}
        [DataMember]public string Filter{get;set;}
    }
}
