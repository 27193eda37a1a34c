/*
 * Computes a checksum for any rule table by testing its runtime type against six known table types
 * and calling that type's own calculateCheckSum; any other type raises MyUserException.
 */
using DrareVel;
using RalriTor;
using RenvaRix.Models;

namespace MibeVio
{
    internal static class MySDKRuleExtension
    {
        public static string calculateCheckSum<T>(this T rule) where T : OmegaSDKRuleTable
        {
            // The tests run in order and the first match wins, so each cast below is to the type
            // just tested.
            if (rule is OmegaSDKRuleServiceTable)
            {
                return (rule as OmegaSDKRuleServiceTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRulePerfTable)
            {
                return (rule as OmegaSDKRulePerfTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRulePSTable)
            {
                return (rule as OmegaSDKRulePSTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleLDAPQueryTable)
            {
                return (rule as OmegaSDKRuleLDAPQueryTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleDNSTable)
            {
                return (rule as OmegaSDKRuleDNSTable).calculateCheckSum();
            }
            else if (rule is OmegaSDKRuleActiveDirectoryTable)
            {
                return (rule as OmegaSDKRuleActiveDirectoryTable).calculateCheckSum();
            }
            else
            {
                // A null rule also lands here, because every is test is false for null.
                throw new MyUserException("Not implemented");
            }
        }
    }

}
