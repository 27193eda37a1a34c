/*
 * Runs an integrity check over a fixed list of 61 table types by calling the generic CheckObjectDB
 * once per type, always passing true, and folds the results into one boolean. The checks run
 * strictly in the written order and stop at the first one that returns false; that type is logged
 * at error level and false is returned at once. Any exception thrown during the sequence is
 * caught, logged as fatal with the method name and stack trace, and also becomes false. The method
 * returns true only when every one of the 61 calls has returned true without throwing.
 */
using System;
using log4net;
using TorsaTor.Models;
using System.Reflection;
using DrareVel;
using Newtonsoft.Json;
using RalriTor;

namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// The boolean is the only result; a caller cannot tell from it which table failed, or
        /// whether a check returned false or an exception was thrown. Only the log records that.
        /// </summary>
        public static bool CheckDatabase()
        {
            // A single try wraps the whole sequence, so an exception from any CheckObjectDB call
            // or logging call skips every later table and goes straight to the catch below.
            try
            {
                // Every block has the same shape: call CheckObjectDB for one type with the
                // argument true, and on false log that type and return. A table is reached only if
                // all the ones before it passed. For example, if the third call,
                // OmegaSLAStatusTable, returns false, the first two have been checked, the
                // remaining 58 are never called, and the method returns false.
                if (!CheckObjectDB<OmegaLicenseTable>(true))
                {
                    // The Type object fills {0} through Type.ToString(), so the log line shows the
                    // type's namespace-qualified name rather than a short label.
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaLicenseTable));
                    // Returning here means at most one failure is logged per call. If several
                    // tables would fail, fixing the first and running again is the only way the
                    // next one shows up.
                    return false;
                }

                // When copying a block to add a table, the type must be changed in both the
                // generic argument and the typeof in the log call. If only one is changed, the
                // check runs on one type but the log names another.
                if (!CheckObjectDB<OmegaLicenseProductTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaLicenseProductTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaSLAStatusTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSLAStatusTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleExecutionTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleExecutionTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaExcessiveAuditFailureTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaExcessiveAuditFailureTable));
                    return false;
                }

                // The position of a block decides when it runs. A new check inserted here would
                // not run whenever any of the six checks above it fails.
                if (!CheckObjectDB<OmegaDaughterTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaDaughterTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaAgentTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaAgentTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaConfigTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaConfigTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaTaskStateTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaTaskStateTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaJobWatermarkTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaJobWatermarkTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaExecJobTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaExecJobTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRelatorTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRelatorTable));
                    return false;
                }

                // These calls are independent expressions with no shared local state between them.
                // Any effect one check has on the next can only come through CheckObjectDB itself.
                if (!CheckObjectDB<OmegaRelatorRuleTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRelatorRuleTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRelatorMGroupTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRelatorMGroupTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRelatorAlertTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRelatorAlertTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRelatorEscalationTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRelatorEscalationTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRelatorNotificationTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRelatorNotificationTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRelatorScheduleTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRelatorScheduleTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRelatorScheduleExcludeTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRelatorScheduleExcludeTable));
                    return false;
                }

                // Each failure returns false at once, so nothing done by earlier successful checks
                // is undone here when a later one fails.
                if (!CheckObjectDB<OmegaWorkflowTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaWorkflowTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaWorkflowStepTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaWorkflowStepTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaWorkflowAlertTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaWorkflowAlertTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaWorkflowEscalationTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaWorkflowEscalationTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaWorkflowNotificationTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaWorkflowNotificationTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaWorkflowScheduleTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaWorkflowScheduleTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaWorkflowScheduleExcludeTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaWorkflowScheduleExcludeTable));
                    return false;
                }

                // The argument true is identical in every call, so every table is checked in the
                // same mode, whatever CheckObjectDB does with that flag.
                if (!CheckObjectDB<OmegaPerfLastValueTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaPerfLastValueTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleExtraTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleExtraTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaBaselineRuleTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaBaselineRuleTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRulePSParamTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRulePSParamTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleWMIParamTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleWMIParamTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleUnixParamTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleUnixParamTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleDownScriptTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleDownScriptTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleDownCascadeLogicTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleDownCascadeLogicTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleOneServiceTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleOneServiceTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleOneProcTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleOneProcTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaRuleOneCounterTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRuleOneCounterTable));
                    return false;
                }

                // Because CheckObjectDB is generic, each type listed must satisfy whatever
                // constraints that method declares. A type that does not will fail at compile time
                // rather than at this check.
                if (!CheckObjectDB<OmegaNetworkScanTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaNetworkScanTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaNetworkScanIPRangeTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaNetworkScanIPRangeTable));
                    return false;
                }

                // From here the type names drop the Omega prefix, but the same pattern and the
                // same stop-on-first-failure rule apply unchanged.
                if (!CheckObjectDB<ScanCredentialTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ScanCredentialTable));
                    return false;
                }

                if (!CheckObjectDB<ScanNetworkSegmentTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ScanNetworkSegmentTable));
                    return false;
                }

                if (!CheckObjectDB<BookmarkTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(BookmarkTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaReportTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaReportTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaReportParamTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaReportParamTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaReportNodeTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaReportNodeTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaReportPerfTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaReportPerfTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaReportColumnTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaReportColumnTable));
                    return false;
                }

                // The log text is identical for every table and only the type name differs. To
                // find a failure in the log, search for the type name, not the message.
                if (!CheckObjectDB<OmegaRDLTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaRDLTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaEasyAutomatorTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaEasyAutomatorTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaReportGroupTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaReportGroupTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaReportGroupItemTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaReportGroupItemTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaDaughterEventTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaDaughterEventTable));
                    return false;
                }

                if (!CheckObjectDB<OmegaDaughterEventKeywordTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaDaughterEventKeywordTable));
                    return false;
                }

                // The sequence is not split into groups with separate handling. A failure in any
                // later table stops the method just as one of the first checks would.
                if (!CheckObjectDB<DeviceConfigurationTaskTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(DeviceConfigurationTaskTable));
                    return false;
                }

                if (!CheckObjectDB<DeviceConfigurationExecJobTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(DeviceConfigurationExecJobTable));
                    return false;
                }

                if (!CheckObjectDB<WindowsUpdateManagerTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(WindowsUpdateManagerTable));
                    return false;
                }

                if (!CheckObjectDB<PendingUpdateTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PendingUpdateTable));
                    return false;
                }

                if (!CheckObjectDB<WorkflowAuditTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(WorkflowAuditTable));
                    return false;
                }

                if (!CheckObjectDB<WorkflowStepAuditTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(WorkflowStepAuditTable));
                    return false;
                }

                if (!CheckObjectDB<WorkflowStepMachineAuditTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(WorkflowStepMachineAuditTable));
                    return false;
                }

                // This is the last of the 61 checks; a table added after it must go before the
                // return true below, or it will never run.
                if (!CheckObjectDB<WorkflowStepMachineUpdateAuditTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(WorkflowStepMachineUpdateAuditTable));
                    return false;
                }

                // Reached only when all 61 calls returned true and none threw. This is the one
                // path that reports success.
                return true;
            }
            catch (Exception ex)
            {
                // MethodBase.GetCurrentMethod().Name resolves at run time to this method's name,
                // so the fatal entry names CheckDatabase without a hard-coded string. The
                // exception text comes from the ExceptionToString helper.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                // The stack trace is written as a second fatal entry, separate from the message
                // above, so the two lines can be interleaved with other log output under
                // concurrent logging.
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // Every path inside the try ends in a return, so this line is reached only after an
            // exception was caught. An exception in any check is therefore reported to the caller
            // as a plain false, the same result as a failed check.
            return false;
        }
    }
}
