/*
 * Computes a checksum string for any rule table object by checking its runtime type and handing it
 * to the checksum method of the matching concrete table type. Callers use one generic entry point
 * on the base table type, and this method chooses the concrete overload from the object's actual
 * type.
 */
using RalriTor;
using SynoRa.Models;

namespace VelroVex
{
    static internal class MySDKRuleExtension
    {

        /// <summary>
        /// The generic constraint only guarantees an OmegaSDKRuleTable. The concrete type is found
        /// at run time, and the call is made after casting to that type so its own
        /// calculateCheckSum is chosen.
        /// </summary>
        public static string calculateCheckSum<T>(this T rule) where T: OmegaSDKRuleTable
        {
            // The checks run top to bottom and the first match wins. If one listed type derives
            // from another, place it before its base or it is never reached.
            if (rule is OmegaSDKRulePSTable)
            {
                return ((rule as OmegaSDKRulePSTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleDeviceMagicPortTable)
            {
                return ((rule as OmegaSDKRuleDeviceMagicPortTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNActivityTable)
            {
                return ((rule as OmegaSDKRuleCISCORemoteAccessVPNActivityTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable)
            {
                return ((rule as OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable)
            {
                return ((rule as OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable)
            {
                return ((rule as OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleCISCOVPNTunnelPeerLostTable)
            {
                return ((rule as OmegaSDKRuleCISCOVPNTunnelPeerLostTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleCISCOVPNTunnelActivityTable)
            {
                return ((rule as OmegaSDKRuleCISCOVPNTunnelActivityTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleGenericVPNTable)
            {
                return ((rule as OmegaSDKRuleGenericVPNTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleSNMPTable)
            {
                return ((rule as OmegaSDKRuleSNMPTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleSNMPTrapTable)
            {
                return ((rule as OmegaSDKRuleSNMPTrapTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleDeviceConfigurationTable)
            {
                return ((rule as OmegaSDKRuleDeviceConfigurationTable)).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleLINKConnectivityTable)
            {
                return ((rule as OmegaSDKRuleLINKConnectivityTable)).calculateCheckSum();
            }
            // Reached by any table type not in the chain and by a null rule, since "is" is false
            // for null. Add a branch above for each new table type.
            throw new DrareVel.MyUserException($"Not implemented"); 

        }

    }
}
