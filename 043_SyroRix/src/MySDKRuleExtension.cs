/*
 * Computes a checksum string for any rule table derived from OmegaSDKRuleTable by working out its
 * concrete runtime type and calling calculateCheckSum on the value typed as that subtype. The
 * single extension method tests twenty rule table types one after another, and the first match
 * returns at once. Nothing is stored between calls, so calls may come in any order. Any value that
 * matches none of the listed types, null included, ends in a MyUserException.
 */
using RalriTor;
using WeltaRo.Models;
using SolteRen;

namespace SyroRix
{
    /// <summary>
    /// Holds only the dispatch method, so callers can write rule.calculateCheckSum() on any table
    /// type and get the matching branch below.
    /// </summary>
    internal static class MySDKRuleExtension
    {
        /// <summary>
        /// Because T is constrained to OmegaSDKRuleTable, every caller passes a rule table, but the
        /// checks below go by the runtime type, not by T. So a subtype passed through a variable
        /// typed as the base table still reaches its own branch.
        /// </summary>
        public static string calculateCheckSum<T>(this T rule) where T : OmegaSDKRuleTable
        {
            // The checks run top to bottom and the first true one returns. If one listed type
            // derives from another, the earlier check catches it and the later branch is never
            // reached for that value.
            if (rule is OmegaSDKRuleServiceTable)
            {
                // The is test just above has already shown rule to be a non-null
                // OmegaSDKRuleServiceTable, so this as cast cannot give null. The same holds for
                // every branch below.
                var xrule = rule as OmegaSDKRuleServiceTable;
                // Calling on xrule, typed as the subtype, binds to the calculateCheckSum visible
                // for that subtype rather than the generic T form.
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRulePerfTable)
            {
                var xrule = rule as OmegaSDKRulePerfTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRulePSTable)
            {
                var xrule = rule as OmegaSDKRulePSTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleMailFlowTestTable)
            {
                var xrule = rule as OmegaSDKRuleMailFlowTestTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleOutlookMAPIConnectivityTable)
            {
                var xrule = rule as OmegaSDKRuleOutlookMAPIConnectivityTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleExchangeWebServiceTable)
            {
                var xrule = rule as OmegaSDKRuleExchangeWebServiceTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleExchangeBaselineServiceHealthTable)
            {
                var xrule = rule as OmegaSDKRuleExchangeBaselineServiceHealthTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleExchangeTransportQueueTable)
            {
                var xrule = rule as OmegaSDKRuleExchangeTransportQueueTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleExchangeTransportConnectorTable)
            {
                var xrule = rule as OmegaSDKRuleExchangeTransportConnectorTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleInformationStorageMailboxDatabaseTable)
            {
                var xrule = rule as OmegaSDKRuleInformationStorageMailboxDatabaseTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable)
            {
                var xrule = rule as OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleInformationStoragePublicFolderDatabaseTable)
            {
                var xrule = rule as OmegaSDKRuleInformationStoragePublicFolderDatabaseTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleMailboxSizeLimitTable)
            {
                var xrule = rule as OmegaSDKRuleMailboxSizeLimitTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleMailboxMessageCountTable)
            {
                var xrule = rule as OmegaSDKRuleMailboxMessageCountTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleMailboxInactiveMailboxTable)
            {
                var xrule = rule as OmegaSDKRuleMailboxInactiveMailboxTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleMailboxInactiveMailboxUserTable)
            {
                var xrule = rule as OmegaSDKRuleMailboxInactiveMailboxUserTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleMailboxQuotaTable)
            {
                var xrule = rule as OmegaSDKRuleMailboxQuotaTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleSMTPProtocolTable)
            {
                var xrule = rule as OmegaSDKRuleSMTPProtocolTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRulePOPProtocolTable)
            {
                var xrule = rule as OmegaSDKRulePOPProtocolTable;
                return xrule.calculateCheckSum();
            }

            if (rule is OmegaSDKRuleIMAPProtocolTable)
            {
                var xrule = rule as OmegaSDKRuleIMAPProtocolTable;
                return xrule.calculateCheckSum();
            }

            // Reached when rule is null, because is gives false for null, or when it is a base
            // OmegaSDKRuleTable or any subtype not listed above. A new table type needs its own
            // branch placed before this line.
            throw new DrareVel.MyUserException("Not implemented");
        }

    }
}
