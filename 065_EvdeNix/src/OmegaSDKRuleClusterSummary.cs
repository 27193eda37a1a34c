/*
 * Adds no members to OmegaSDKRuleVMwareSummary; its class maps to the CLUSTERSUMMARY tag.
 */
using System;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleClusterSummary : OmegaSDKRuleVMwareSummary
    {

    }
}
