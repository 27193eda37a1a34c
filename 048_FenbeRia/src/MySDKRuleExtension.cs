/*
 * Computes a checksum string for any rule table by dispatching on its runtime type. The one
 * generic extension method tests the value against fifteen rule-table types in a fixed sequence.
 * It casts the value to the first type that matches and returns that type's own calculateCheckSum
 * result. Any other value fails with MyUserException.
 */
using DrareVel;
using RalriTor;
using PriveRa.Models;
using FenbeRia;

namespace FenbeRia
{
static class MySDKRuleExtension
{
    /// <summary>
    /// T only limits callers to OmegaSDKRuleTable. The branch taken depends on the runtime type, so
    /// a variable typed as the base class still reaches the specific checksum.
    /// </summary>
    public static string calculateCheckSum<T>(this T rule) where T : OmegaSDKRuleTable
    {
        // The tests run top to bottom and the first match returns. A subclass must therefore be
        // tested before any listed type it derives from. A new rule table type needs its own
        // branch here.
        if (rule is OmegaSDKRulePSTable)
        {
            return (rule as OmegaSDKRulePSTable).calculateCheckSum();
        }
        if (rule is OmegaSDKRuleTeamStorUsageTable)
        {
            return (rule as OmegaSDKRuleTeamStorUsageTable).calculateCheckSum();
        }
        if (rule is OmegaSDKRuleOneDriveUsageTable)
        {
            return (rule as OmegaSDKRuleOneDriveUsageTable).calculateCheckSum();
        }
        if (rule is OmegaSDKRuleSPUrlSizeTable)
        {
            return (rule as OmegaSDKRuleSPUrlSizeTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleSPSiteChangeTable)
        {
            return (rule as OmegaSDKRuleSPSiteChangeTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleSPSiteSizeTable)
        {
            return (rule as OmegaSDKRuleSPSiteSizeTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleSPSiteHealthTable)
        {
            return (rule as OmegaSDKRuleSPSiteHealthTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleMailRoundTripTable)
        {
            return (rule as OmegaSDKRuleMailRoundTripTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleMailboxInactiveTable)
        {
            return (rule as OmegaSDKRuleMailboxInactiveTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleMailboxItemTable)
        {
            return (rule as OmegaSDKRuleMailboxItemTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleMailboxSizeTable)
        {
            return (rule as OmegaSDKRuleMailboxSizeTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleMessageCenterTable)
        {
            return (rule as OmegaSDKRuleMessageCenterTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleServiceHealthTable)
        {
            return (rule as OmegaSDKRuleServiceHealthTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleExpiringLicenseTable)
        {
            return (rule as OmegaSDKRuleExpiringLicenseTable).calculateCheckSum();
        }

        if (rule is OmegaSDKRuleServiceConnectivityTable)
        {
            return (rule as OmegaSDKRuleServiceConnectivityTable).calculateCheckSum();
        }


        // This is reached for a null rule, because is yields false for null. It is also reached
        // for any type not tested above.
        throw new MyUserException("Not implemented");
    }
}
}
