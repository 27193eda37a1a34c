/*
 * Settings for the IISWORKERPROCESSSTATUS tag: an application pool selection plus one flag for
 * each state to check.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleIISWorkerProcessStatus : OmegaRuleBase
    {
        [DataMember] public bool BreakRuleWhenAnyErroroccurred { get; set; }
        [DataMember] public string AppPoolName { get; set; }
        [DataMember] public bool ExcludeAppPool { get; set; }
        /// <summary>
        /// The four Check flags are independent of one another; all of them may be false, and any
        /// that are absent from the JSON default to false.
        /// </summary>
        [DataMember] public bool CheckRunning { get; set; }
        [DataMember] public bool CheckStarting { get; set; }
        [DataMember] public bool CheckStopping { get; set; }
        [DataMember] public bool CheckUnknown { get; set; }
    }
}
