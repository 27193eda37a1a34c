/*
 * Adds no members to OmegaSDKRuleVMwareSummary; its class maps to the HOSTSUMMARY tag.
 */
using System;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleHostSummary : OmegaSDKRuleVMwareSummary
    { 
    }
}
