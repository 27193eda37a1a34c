/*
 * Computes a checksum string for a rule table by checking its runtime type and forwarding to that
 * concrete table's own calculateCheckSum, so callers can hold any OmegaSDKRuleTable and still get
 * the type-specific result.
 */
using Newtonsoft.Json.Linq;

using DrareVel;
using RalriTor;
using TellaVo;
using GarroLia;

namespace SyviLio
{
    internal static class MySDKRuleExtension
    {
        /// <summary>
        /// Overload resolution uses the static type T, so this extension is reached even when the
        /// runtime object is a concrete table; the is-checks recover the concrete type so its own
        /// calculateCheckSum is called.
        /// </summary>
        public static string calculateCheckSum<T>(this T rule)
            where T : OmegaSDKRuleTable
        {
            // Checks run top to bottom and the first match wins, so if one listed table type
            // derived from another, the earlier check would decide which checksum is used.
            if (rule is OmegaSDKRulePSTable)
                return (rule as OmegaSDKRulePSTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleVMwarePerformanceTable)
                return (rule as FenraBex.Models.OmegaSDKRuleVMwarePerformanceTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleVMwareSummaryTable)
                return (rule as FenraBex.Models.OmegaSDKRuleVMwareSummaryTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleHostStatusTable)
                return (rule as FenraBex.Models.OmegaSDKRuleHostStatusTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleVMwareStatusTable)
                return (rule as FenraBex.Models.OmegaSDKRuleVMwareStatusTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleHardwareStatusTable)
                return (rule as FenraBex.Models.OmegaSDKRuleHardwareStatusTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleSnapshotTable)
                return (rule as FenraBex.Models.OmegaSDKRuleSnapshotTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleVersionAndPatchTable)
                return (rule as FenraBex.Models.OmegaSDKRuleVersionAndPatchTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable)
                return (rule as FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleGuestToolTable)
                return (rule as FenraBex.Models.OmegaSDKRuleGuestToolTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleDatastoreVolumeTable)
                return (rule as FenraBex.Models.OmegaSDKRuleDatastoreVolumeTable).calculateCheckSum();
            if (rule is FenraBex.Models.OmegaSDKRuleDatastoreVisibilityTable)
                return (rule as FenraBex.Models.OmegaSDKRuleDatastoreVisibilityTable).calculateCheckSum();
            // Any unlisted table type lands here, and so does a null rule, because every is-check
            // is false for null.
            throw new MyUserException("Not implemented");
        }
    }
}
