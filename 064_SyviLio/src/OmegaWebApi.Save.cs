/*
 * Routes a rule to the save method for its concrete type and returns the Guid that method
 * produces. Each branch casts with as after a successful is test, and the first test that matches
 * decides.
 */
using System;

using DrareVel;
using TellaVo;
using EvdeNix;

namespace SyviLio
{
    public partial class OmegaWebApi
    {
        /// <summary>
        /// Saves a VMware rule: hands it to the Save method of its rule type (the most derived type first).
        /// </summary>
        public Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // is also matches subclasses, so a type listed below one of its own base types would
            // never be reached; a new rule type must go ahead of any base it derives from.
            if (rule is OmegaBaselineRulePS)
                return SavePSRule(rule as OmegaBaselineRulePS, insert, auditUser);
            if (rule is OmegaBaselineRulePerf)
                return SaveVMwarePerformanceRule(rule as OmegaBaselineRulePerf, insert, auditUser);
            if (rule is OmegaSDKRuleVMwareSummary)
                return SaveVMwareSummaryRule(rule as OmegaSDKRuleVMwareSummary, insert, auditUser);
            if (rule is OmegaSDKRuleHostStatus)
                return SaveHostStatusRule(rule as OmegaSDKRuleHostStatus, insert, auditUser);
            if (rule is OmegaSDKRuleVMwareStatus)
                return SaveVMwareStatusRule(rule as OmegaSDKRuleVMwareStatus, insert, auditUser);
            if (rule is OmegaSDKRuleHardwareStatus)
                return SaveHardwareStatusRule(rule as OmegaSDKRuleHardwareStatus, insert, auditUser);
            if (rule is OmegaSDKRuleSnapshot)
                return SaveSnapshotRule(rule as OmegaSDKRuleSnapshot, insert, auditUser);
            if (rule is OmegaSDKRuleVersionAndPatch)
                return SaveVersionAndPatchRule(rule as OmegaSDKRuleVersionAndPatch, insert, auditUser);
            if (rule is OmegaSDKRulevCenterIdleSession)
                return SavevCenterIdleSessionRule(rule as OmegaSDKRulevCenterIdleSession, insert, auditUser);
            if (rule is OmegaSDKRuleGuestTool)
                return SaveGuestToolRule(rule as OmegaSDKRuleGuestTool, insert, auditUser);
            if (rule is OmegaSDKRuleDatastoreVolume)
                return SaveDatastoreVolumeRule(rule as OmegaSDKRuleDatastoreVolume, insert, auditUser);
            if (rule is OmegaSDKRuleDatastoreVisibility)
                return SaveDatastoreVisibilityRule(rule as OmegaSDKRuleDatastoreVisibility, insert, auditUser);

            // A rule that matches none of the types ends here with a MyUserException naming its
            // runtime type. A null rule fails every is test, and then GetType throws
            // NullReferenceException.
            throw new MyUserException("Unknown rule type: {0}", rule.GetType());
        }
    }
}
