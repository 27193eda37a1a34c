/*
 * Settings for the WEBSESSION tag, with snake_case property names that Json.NET uses directly as
 * the JSON keys when OmegaRuleConvert serializes the rule.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    /// <summary>
    /// Because the class has DataContract, Json.NET serializes only members marked DataMember, so a
    /// new setting needs that attribute to survive Wrap and Unwrap.
    /// </summary>
    [Serializable, DataContract]
    public class OmegaSDKRuleWebSession : OmegaRuleBase
    {
        [DataMember] public string home_url {get;set;}
        [DataMember] public string rtp {get;set;}
        [DataMember] public string vbscript {get;set;}
        [DataMember] public string parameters {get;set;}
        [DataMember] public string expanded_parameters {get;set;}
        [DataMember] public bool disable_new_window {get;set;}
        /// <summary>
        /// re_run_script and timeout are plain int, so a missing value becomes 0, while the int?
        /// limits below stay null.
        /// </summary>
        [DataMember] public int re_run_script {get;set;}
        [DataMember] public int timeout {get;set;}
        [DataMember] public bool no_external_url {get;set;}
        [DataMember] public int? slow_mo{get;set;}
        [DataMember] public bool headless_off{get;set;}
        [DataMember] public bool incognito{get;set;}
        [DataMember] public string viewport{get;set;}
        [DataMember] public string extra_arguments {get;set;}
        [DataMember] public bool ping_first {get;set;}
        /// <summary>
        /// These five limits are int?, so null stays distinct from 0 after a round trip.
        /// </summary>
        [DataMember] public int? page_time_limit {get;set;}
        [DataMember] public int? rtp_time_limit {get;set;}
        [DataMember] public int? ping_limit {get;set;}
        [DataMember] public int? hop_limit {get;set;}
        [DataMember] public int? dns_limit {get;set;}
        /// <summary>
        /// page_errors and exclude_urls are each kept as a single string; this class does not split
        /// or parse them.
        /// </summary>
        [DataMember] public string page_errors {get;set;}
        [DataMember] public string exclude_urls{get;set;}
        [DataMember] public bool attach_session_log{get;set;}
        [DataMember] public bool ignore_external_errors{get;set;}
        [DataMember] public bool ignore_exception_errors{get;set;}
        [DataMember] public bool ignore_popup_errors{get;set;}

    }
}
