/*
 * Works out a checksum string for a rule whose concrete type is only known at runtime, by testing
 * it against a fixed list of rule table types and passing it to the calculateCheckSum that belongs
 * to the matching type. The one generic extension method keeps no state, so it can be called from
 * anywhere in any order. A rule of a type outside the list, or a null reference, ends in a
 * MyUserException rather than a checksum.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using PelvatraOmegaforSQLServer_DATA.Models;
using QuaveDex;
using System.Diagnostics.CodeAnalysis;

namespace MelteBex
{
    /// <summary>
    /// Static and declared directly in the namespace, so its method can be called with extension
    /// syntax on any OmegaSDKRuleTable value.
    /// </summary>
    static class MySDKRuleExtension
    {
        /// <summary>
        /// Can also directly call calculateCheckSum with the respective type for better performance. For use with untyped objects.
        /// </summary>
        public static string calculateCheckSum<T>(this T rule) where T : OmegaSDKRuleTable
        {
            // The tests run top to bottom and the first match returns, so if one listed type
            // derives from another, its position decides which checksum is produced. A null rule
            // fails every is test and falls through to the exception at the end.
            if (rule is OmegaSDKRuleServiceTable)
            {
                // The as cast cannot give null here because the is test just succeeded; it gives
                // the call the concrete static type, so the call is chosen for that type at
                // compile time.
                return (rule as OmegaSDKRuleServiceTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRulePerfTable)
            {
                return (rule as OmegaSDKRulePerfTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRulePSTable)
            {
                return (rule as OmegaSDKRulePSTable).calculateCheckSum();
            }

            // Each branch from here on repeats the same test, cast and call pattern for one more
            // rule type; only the type name changes.
            if (rule is OmegaSDKRuleSQLQueryTable)
            {
                return (rule as OmegaSDKRuleSQLQueryTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSQLLogonTable)
            {
                return (rule as OmegaSDKRuleSQLLogonTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSQLJobTable)
            {
                return (rule as OmegaSDKRuleSQLJobTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleConcurrentUserTable)
            {
                return (rule as OmegaSDKRuleConcurrentUserTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSQLLockTable)
            {
                return (rule as OmegaSDKRuleSQLLockTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSQLDeadlockTable)
            {
                return (rule as OmegaSDKRuleSQLDeadlockTable).calculateCheckSum();
            }

            // Supporting another rule type means adding one more test and call pair like these
            // above the final throw, since nothing else in the method inspects the type.
            if (rule is OmegaSDKRuleDatabaseBackupTable)
            {
                return (rule as OmegaSDKRuleDatabaseBackupTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleDatabaseIntegrityCheckTable)
            {
                return (rule as OmegaSDKRuleDatabaseIntegrityCheckTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSQLProcessorUsageTable)
            {
                return (rule as OmegaSDKRuleSQLProcessorUsageTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSQLIOUsageTable)
            {
                return (rule as OmegaSDKRuleSQLIOUsageTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleDatabaseSizeTable)
             {
                return (rule as OmegaSDKRuleDatabaseSizeTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleTransactionLogSizeTable)
            {
                return (rule as OmegaSDKRuleTransactionLogSizeTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleQueryBlockedProcessTable)
            {
                return (rule as OmegaSDKRuleQueryBlockedProcessTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleQueryRunawayProcessTable)
            {
                return (rule as OmegaSDKRuleQueryRunawayProcessTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleRunawayQueryTable)
            {
                 return (rule as OmegaSDKRuleRunawayQueryTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleInProcessRunawayQueryTable)
            {
                return (rule as OmegaSDKRuleInProcessRunawayQueryTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleBlockedQueryTable)
            {
                return (rule as OmegaSDKRuleBlockedQueryTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSlowRunningTriggerTable)
            {
                return (rule as OmegaSDKRuleSlowRunningTriggerTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSlowRunningProcedureTable)
            {
                return (rule as OmegaSDKRuleSlowRunningProcedureTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleAverageFragmentationInPercentTable)
            {
                return (rule as OmegaSDKRuleAverageFragmentationInPercentTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleOfflineDatabaseTable)
            {
                 return (rule as OmegaSDKRuleOfflineDatabaseTable).calculateCheckSum();
            }
            if (rule is OmegaSDKRuleSecurityTable)
            {
                 return (rule as OmegaSDKRuleSecurityTable).calculateCheckSum();
            }
            // Last listed type; any rule that is none of the types tested above goes on to the
            // throw.
            if (rule is OmegaSDKRuleLongRunningOpenTransactionsTable)
            {
                  return (rule as OmegaSDKRuleLongRunningOpenTransactionsTable).calculateCheckSum();
            }

            
            // Reached for null and for every OmegaSDKRuleTable subtype missing from the list,
            // including new ones, so callers get an exception instead of a checksum string.
            throw new MyUserException("Not implemented");
        }

    }
}
