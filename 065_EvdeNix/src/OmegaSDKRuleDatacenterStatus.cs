/*
 * Adds no members to OmegaSDKRuleVMwareStatus; its class maps to the DATACENTERSTATUS tag.
 */
using System;

using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleDatacenterStatus : OmegaSDKRuleVMwareStatus
    {

    }
}
