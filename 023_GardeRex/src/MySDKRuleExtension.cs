/*
 * Adds a calculateCheckSum extension to rule tables that accepts eleven named rule table subtypes
 * and rejects any other. It tests the runtime type in turn, and for the first match it upcasts the
 * value to OmegaSDKRuleTable and calls calculateCheckSum on that view.
 */
using DrareVel;
using GarteTra.Models;
using RalriTor;

namespace GardeRex
{
    internal static class MySDKRuleExtension
    {
        /// <summary>
        /// The generic constraint lets callers pass any OmegaSDKRuleTable subtype without casting,
        /// while the type tests below use the runtime type, not T.
        /// </summary>
        public static string calculateCheckSum<T>(this T rule) where T : OmegaSDKRuleTable
        {
            // Checks run top to bottom and the first match wins. A null rule fails every is test
            // and so ends in MyUserException, as does any subtype not named here.
            if (rule is OmegaSDKRulePSTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRulePSTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleWindowsComplianceTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleWindowsComplianceTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleWindowsEventLogTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleWindowsEventLogTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleWindowsFileLogTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleWindowsFileLogTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleLINUXUnixFileLogTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleLINUXUnixFileLogTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleSYSLOGTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleSYSLOGTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleSQLServerLogTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleSQLServerLogTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleMicrosoft365AuditLogTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleMicrosoft365AuditLogTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleWindowsNetworkShareTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleWindowsNetworkShareTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleVMwareLogTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleVMwareLogTable)).calculateCheckSum();
            else if (rule is OmegaSDKRuleVMwareEventTable)
                return ((OmegaSDKRuleTable)(rule as OmegaSDKRuleVMwareEventTable)).calculateCheckSum();
            else
                throw new MyUserException("Not implemented");
        }
    }
}
