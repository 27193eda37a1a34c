/*
 * Settings for the IISWORKERPROCESSCPUUSAGE tag: an application pool selection plus three nullable
 * levels.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleIISWorkerProcessCPUUsage : OmegaRuleBase
    {
        [DataMember] public bool BreakRuleWhenAnyErroroccurred { get; set; }
        [DataMember] public string AppPoolName { get; set; }
        [DataMember] public bool ExcludeAppPool { get; set; }
        /// <summary>
        /// Each level stays null when absent, and nothing here checks that the values rise from low
        /// to critical.
        /// </summary>
        [DataMember] public int? low { get; set; }
        [DataMember] public int? medium { get; set; }
        [DataMember] public int? critical { get; set; }
    }
}
