/*
 * Adds no members to OmegaSDKRuleVMwareStatus; its class maps to the VMSTATUS tag.
 */
using System;

using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleVMStatus : OmegaSDKRuleVMwareStatus
    {
    }
}
