/*
 * Routes a table check, by exact table name, to a table-specific preparer for the MSSQL_COPIA
 * base. TestSqlTable builds a new preparer from the given connection string on every call. It
 * hands that preparer the progress callback the constructor passed to the base and returns the
 * preparer's boolean unchanged. A name with no matching case is logged and yields false. Between
 * calls the object holds only that callback and the static logger.
 */
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Reflection;
using RalriTor;
using RalriTor.MSSQL;
using TelroVel.ADO;

namespace TelroVel
{
    /// <summary>
    /// The class adds only the mapping from table name to preparer; everything else is inherited
    /// from MSSQL_COPIA.
    /// </summary>
    public class PelvatraOmega_MSSQL_COPIA : MSSQL_COPIA
    {
        /// <summary>
        /// One static logger serves all instances, named after this class through reflection on the
        /// running method's declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The callback goes to the base unchanged. The cases below read it back through the
        /// inherited updateProgressMessage member and pass it to each preparer.
        /// </summary>
        public PelvatraOmega_MSSQL_COPIA(RalriTor.UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) { }

        /// <summary>
        /// Returns the preparer's own result for a known name and false for any other. The
        /// connection string is not inspected here; it goes straight to the preparer's constructor.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // A C# switch compares strings exactly and case-sensitively, so "valnevo_omega_agent",
            // or a name with a trailing space, falls to default. A null sqlTable also reaches
            // default.
            switch (sqlTable)
            {
                // The license keys end in a double underscore plus DO_NOT_TOUCH, and that suffix
                // is part of the key the caller must pass.
                case "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH":
                    PrepareOmegaLicenseTable prepareOmegaLicenseTable = new PrepareOmegaLicenseTable(connectionString);
                    return prepareOmegaLicenseTable.TestSqlTable(updateProgressMessage);

                // A fresh preparer is built on every call, so repeated checks of the same table
                // share no preparer state.
                case "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH":
                    PrepareOmegaLicenseProductTable prepareOmegaLicenseProductTable = new PrepareOmegaLicenseProductTable(connectionString);
                    return prepareOmegaLicenseProductTable.TestSqlTable(updateProgressMessage);

                // Every case has this shape: construct with connectionString, call TestSqlTable
                // with the callback, return its bool.
                case "VALNEVO_OMEGA_SLA_STATUS":
                    PrepareOmegaSLAStatusTable prepareOmegaSLAStatusTable = new PrepareOmegaSLAStatusTable(connectionString);
                    return prepareOmegaSLAStatusTable.TestSqlTable(updateProgressMessage);

                // The key VALNEVO_OMEGA_BAD_RULE_STAT is served by PrepareOmegaRuleExecutionTable.
                // The table and type names differ, so trace this table by the string.
                case "VALNEVO_OMEGA_BAD_RULE_STAT":
                    PrepareOmegaRuleExecutionTable prepareOmegaRuleExecutionTable = new PrepareOmegaRuleExecutionTable(connectionString);
                    return prepareOmegaRuleExecutionTable.TestSqlTable(updateProgressMessage);
                
                case "VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE":
                    PrepareOmegaExcessiveAuditFailureTable prepareOmegaExcessiveAuditFailureTable = new PrepareOmegaExcessiveAuditFailureTable(connectionString);
                    return prepareOmegaExcessiveAuditFailureTable.TestSqlTable(updateProgressMessage);
                    
                // VALNEVO_OMEGA_DAUGHTER and the two DAUGHTER_EVENT keys further down have
                // separate preparers; matching one runs only that one.
                case "VALNEVO_OMEGA_DAUGHTER":
                    PrepareOmegaDaughterTable prepareOmegaDaughterTable = new PrepareOmegaDaughterTable(connectionString);
                    return prepareOmegaDaughterTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_AGENT":
                    PrepareOmegaAgentTable prepareOmegaAgentTable = new PrepareOmegaAgentTable(connectionString);
                    return prepareOmegaAgentTable.TestSqlTable(updateProgressMessage);

                // The configuration key maps to the shorter type name PrepareOmegaConfigTable.
                case "VALNEVO_OMEGA_CONFIGURATION":
                    PrepareOmegaConfigTable prepareOmegaConfigTable = new PrepareOmegaConfigTable(connectionString);
                    return prepareOmegaConfigTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_TASK_STATE":
                    PrepareOmegaTaskStateTable prepareOmegaTaskStateTable = new PrepareOmegaTaskStateTable(connectionString);
                    return prepareOmegaTaskStateTable.TestSqlTable(updateProgressMessage);

                // JOBWATERMARK is written with no underscore between JOB and WATERMARK; the key
                // must match that spelling.
                case "VALNEVO_OMEGA_JOBWATERMARK":
                    PrepareOmegaJobWatermarkTable prepareOmegaJobWatermarkTable = new PrepareOmegaJobWatermarkTable(connectionString);
                    return prepareOmegaJobWatermarkTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_EXECJOBS":
                    PrepareOmegaExecJobTable prepareOmegaExecJobTable = new PrepareOmegaExecJobTable(connectionString);
                    return prepareOmegaExecJobTable.TestSqlTable(updateProgressMessage);

                // The next eight keys all begin VALNEVO_OMEGA_RELATOR, and each maps to a
                // PrepareOmegaRelator type.
                case "VALNEVO_OMEGA_RELATOR":
                    PrepareOmegaRelatorTable prepareOmegaRelatorTable = new PrepareOmegaRelatorTable(connectionString);
                    return prepareOmegaRelatorTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_RELATOR_RULE":
                    PrepareOmegaRelatorRuleTable prepareOmegaRelatorRuleTable = new PrepareOmegaRelatorRuleTable(connectionString);
                    return prepareOmegaRelatorRuleTable.TestSqlTable(updateProgressMessage);

                // MGROUP is matched literally; its type is PrepareOmegaRelatorMGroupTable.
                case "VALNEVO_OMEGA_RELATOR_MGROUP":
                    PrepareOmegaRelatorMGroupTable prepareOmegaRelatorMGroupTable = new PrepareOmegaRelatorMGroupTable(connectionString);
                    return prepareOmegaRelatorMGroupTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_RELATOR_ALERT":
                    PrepareOmegaRelatorAlertTable prepareOmegaRelatorAlertTable = new PrepareOmegaRelatorAlertTable(connectionString);
                    return prepareOmegaRelatorAlertTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_RELATOR_ESCALATION":
                    PrepareOmegaRelatorEscalationTable prepareOmegaRelatorEscalationTable = new PrepareOmegaRelatorEscalationTable(connectionString);
                    return prepareOmegaRelatorEscalationTable.TestSqlTable(updateProgressMessage);

                // RESOLUTE_NOTIFICATION goes to PrepareOmegaRelatorNotificationTable. "Resolute"
                // appears in the key and the variable but not in the type.
                case "VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION":
                    PrepareOmegaRelatorNotificationTable prepareOmegaRelatorResoluteNotificationTable = new PrepareOmegaRelatorNotificationTable(connectionString);
                    return prepareOmegaRelatorResoluteNotificationTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_RELATOR_SCHEDULE":
                    PrepareOmegaRelatorScheduleTable prepareOmegaRelatorScheduleTable = new PrepareOmegaRelatorScheduleTable(connectionString);
                    return prepareOmegaRelatorScheduleTable.TestSqlTable(updateProgressMessage);

                // SCHEDULE and SCHEDULE_EXCLUDE are separate keys; a prefix never matches, so each
                // needs its full name.
                case "VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE":
                    PrepareOmegaRelatorScheduleExcludeTable prepareOmegaRelatorScheduleExcludeTable = new PrepareOmegaRelatorScheduleExcludeTable(connectionString);
                    return prepareOmegaRelatorScheduleExcludeTable.TestSqlTable(updateProgressMessage);

                // The seven keys from here to SCHEDULE_EXCLUDE begin VALNEVO_OMEGA_WORKFLOW and
                // map to PrepareOmegaWorkflow types. The workflow audit keys near the end use
                // other preparers.
                case "VALNEVO_OMEGA_WORKFLOW":
                    PrepareOmegaWorkflowTable prepareOmegaWorkflowTable = new PrepareOmegaWorkflowTable(connectionString);
                    return prepareOmegaWorkflowTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_WORKFLOW_STEP":
                    PrepareOmegaWorkflowStepTable prepareOmegaWorkflowStepTable = new PrepareOmegaWorkflowStepTable(connectionString);
                    return prepareOmegaWorkflowStepTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_WORKFLOW_ALERT":
                    PrepareOmegaWorkflowAlertTable prepareOmegaWorkflowAlertTable = new PrepareOmegaWorkflowAlertTable(connectionString);
                    return prepareOmegaWorkflowAlertTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_WORKFLOW_ESCALATION":
                    PrepareOmegaWorkflowEscalationTable prepareOmegaWorkflowEscalationTable = new PrepareOmegaWorkflowEscalationTable(connectionString);
                    return prepareOmegaWorkflowEscalationTable.TestSqlTable(updateProgressMessage);

                // As in the relator family, the workflow RESOLUTE_NOTIFICATION key is served by
                // PrepareOmegaWorkflowNotificationTable.
                case "VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION":
                    PrepareOmegaWorkflowNotificationTable prepareOmegaWorkflowResoluteNotificationTable = new PrepareOmegaWorkflowNotificationTable(connectionString);
                    return prepareOmegaWorkflowResoluteNotificationTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_WORKFLOW_SCHEDULE":
                    PrepareOmegaWorkflowScheduleTable prepareOmegaWorkflowScheduleTable = new PrepareOmegaWorkflowScheduleTable(connectionString);
                    return prepareOmegaWorkflowScheduleTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE":
                    PrepareOmegaWorkflowScheduleExcludeTable prepareOmegaWorkflowScheduleExcludeTable = new PrepareOmegaWorkflowScheduleExcludeTable(connectionString);
                    return prepareOmegaWorkflowScheduleExcludeTable.TestSqlTable(updateProgressMessage);

                // PERF_LASTVAL maps to PrepareOmegaPerfLastValueTable.
                case "VALNEVO_OMEGA_PERF_LASTVAL":
                    PrepareOmegaPerfLastValueTable prepareOmegaPerfLastValueTable = new PrepareOmegaPerfLastValueTable(connectionString);
                    return prepareOmegaPerfLastValueTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_RULE_EXTRA":
                    PrepareOmegaRuleExtraTable prepareOmegaRuleExtraTable = new PrepareOmegaRuleExtraTable(connectionString);
                    return prepareOmegaRuleExtraTable.TestSqlTable(updateProgressMessage);

                // VALNEVO_OMEGA_BASELINE_RULE is the table the PS and WMI parameter preparers
                // reference by foreign key, so it must exist before their creation scripts run.
                // The switch imposes no order; the order of the caller's names does.
                case "VALNEVO_OMEGA_BASELINE_RULE":
                    PrepareOmegaBaselineRuleTable prepareOmegaBaselineRuleTable = new PrepareOmegaBaselineRuleTable(connectionString);
                    return prepareOmegaBaselineRuleTable.TestSqlTable(updateProgressMessage);

                // Resolves to TelroVel.ADO.PrepareOmegaRulePSParamTable, which targets schema dbo.
                case "VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM":
                    PrepareOmegaRulePSParamTable prepareOmegaRulePSParamTable = new PrepareOmegaRulePSParamTable(connectionString);
                    return prepareOmegaRulePSParamTable.TestSqlTable(updateProgressMessage);

                // Likewise resolves to the dbo WMI parameter preparer in TelroVel.ADO.
                case "VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM":
                    PrepareOmegaRuleWMIParamTable prepareOmegaRuleWMIParamTable = new PrepareOmegaRuleWMIParamTable(connectionString);
                    return prepareOmegaRuleWMIParamTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM":
                    PrepareOmegaRuleUnixParamTable prepareOmegaRuleUnixParamTable = new PrepareOmegaRuleUnixParamTable(connectionString);
                    return prepareOmegaRuleUnixParamTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT":
                    PrepareOmegaRuleDownScriptTable prepareOmegaRuleDownScriptTable = new PrepareOmegaRuleDownScriptTable(connectionString);
                    return prepareOmegaRuleDownScriptTable.TestSqlTable(updateProgressMessage);

                // DOWN_CASCADED_LOGIC is handled by PrepareOmegaRuleDownCascadeLogicTable, spelled
                // Cascade rather than Cascaded.
                case "VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC":
                    PrepareOmegaRuleDownCascadeLogicTable prepareOmegaRuleDownCascadeLogicTable = new PrepareOmegaRuleDownCascadeLogicTable(connectionString);
                    return prepareOmegaRuleDownCascadeLogicTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE":
                    PrepareOmegaRuleOneServiceTable prepareOmegaRuleOneServiceTable = new PrepareOmegaRuleOneServiceTable(connectionString);
                    return prepareOmegaRuleOneServiceTable.TestSqlTable(updateProgressMessage);

                // ONE_PROCESS maps to PrepareOmegaRuleOneProcTable, whose name is abbreviated.
                case "VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS":
                    PrepareOmegaRuleOneProcTable prepareOmegaRuleOneProcTable = new PrepareOmegaRuleOneProcTable(connectionString);
                    return prepareOmegaRuleOneProcTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER":
                    PrepareOmegaRuleOneCounterTable prepareOmegaRuleOneCounterTable = new PrepareOmegaRuleOneCounterTable(connectionString);
                    return prepareOmegaRuleOneCounterTable.TestSqlTable(updateProgressMessage);

                // The four network-scan keys share a prefix, but only the first two use
                // PrepareOmega types. The SNMP keys go to PrepareScanCredentialTable and
                // PrepareScanNetworkSegmentTable.
                case "VALNEVO_OMEGA_NETWORK_SCAN":
                    PrepareOmegaNetworkScanTable prepareOmegaNetworkScanTable = new PrepareOmegaNetworkScanTable(connectionString);
                    return prepareOmegaNetworkScanTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE":
                    PrepareOmegaNetworkScanIPRangeTable prepareOmegaNetworkScanIPRangeTable = new PrepareOmegaNetworkScanIPRangeTable(connectionString);
                    return prepareOmegaNetworkScanIPRangeTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL":
                    PrepareScanCredentialTable prepareScanCredentialTable = new PrepareScanCredentialTable(connectionString);
                    return prepareScanCredentialTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT":
                    PrepareScanNetworkSegmentTable prepareScanNetworkSegmentTable = new PrepareScanNetworkSegmentTable(connectionString);
                    return prepareScanNetworkSegmentTable.TestSqlTable(updateProgressMessage);
    
                // REALTIME_BOOKMARK is served by PrepareBookmarkTable, whose name has neither
                // Omega nor Realtime.
                case "VALNEVO_OMEGA_REALTIME_BOOKMARK":
                    PrepareBookmarkTable prepareRealtimeBookmarkTable = new PrepareBookmarkTable(connectionString);
                    return prepareRealtimeBookmarkTable.TestSqlTable(updateProgressMessage);

                // Five VALNEVO_OMEGA_REPORT keys follow. REPORT_PERF_OBJECT maps to
                // PrepareOmegaReportPerfTable.
                case "VALNEVO_OMEGA_REPORT":
                    PrepareOmegaReportTable prepareOmegaReportTable = new PrepareOmegaReportTable(connectionString);
                    return prepareOmegaReportTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_REPORT_PARAM":
                    PrepareOmegaReportParamTable prepareOmegaReportParamTable = new PrepareOmegaReportParamTable(connectionString);
                    return prepareOmegaReportParamTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_REPORT_NODE":
                    PrepareOmegaReportNodeTable prepareOmegaReportNodeTable = new PrepareOmegaReportNodeTable(connectionString);
                    return prepareOmegaReportNodeTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_REPORT_PERF_OBJECT":
                    PrepareOmegaReportPerfTable prepareOmegaReportPerfTable = new PrepareOmegaReportPerfTable(connectionString);
                    return prepareOmegaReportPerfTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_REPORT_COLUMN":
                    PrepareOmegaReportColumnTable prepareOmegaReportColumnTable = new PrepareOmegaReportColumnTable(connectionString);
                    return prepareOmegaReportColumnTable.TestSqlTable(updateProgressMessage);

                // This key begins with PELVATRA_ rather than VALNEVO_. Callers must supply exactly
                // this text to reach PrepareOmegaRDLTable.
                case "PELVATRA_OMEGA_RDL":
                    PrepareOmegaRDLTable prepareOmegaRDLTable = new PrepareOmegaRDLTable(connectionString);
                    return prepareOmegaRDLTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_EASY_AUTOMATOR":
                    PrepareOmegaEasyAutomatorTable prepareOmegaEasyAutomatorTable = new PrepareOmegaEasyAutomatorTable(connectionString);
                    return prepareOmegaEasyAutomatorTable.TestSqlTable(updateProgressMessage);

                // The local names here lack Omega, but the types are PrepareOmegaReportGroupTable
                // and PrepareOmegaReportGroupItemTable.
                case "VALNEVO_OMEGA_REPORT_GROUP":
                    PrepareOmegaReportGroupTable prepareReportGroupTable = new PrepareOmegaReportGroupTable(connectionString);
                    return prepareReportGroupTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_REPORT_GROUP_ITEM":
                    PrepareOmegaReportGroupItemTable prepareReportGroupItemTable = new PrepareOmegaReportGroupItemTable(connectionString);
                    return prepareReportGroupItemTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_DAUGHTER_EVENT":
                    PrepareOmegaDaughterEventTable prepareOmegaDaughterEventTable = new PrepareOmegaDaughterEventTable(connectionString);
                    return prepareOmegaDaughterEventTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD":
                    PrepareOmegaDaughterEventKeywordTable prepareOmegaDaughterEventKeywordTable = new PrepareOmegaDaughterEventKeywordTable(connectionString);
                    return prepareOmegaDaughterEventKeywordTable.TestSqlTable(updateProgressMessage);

                // The two device-configuration-backup keys begin VALNEVO_DEVICE_ with no OMEGA.
                // INSTANCE maps to PrepareDeviceConfigurationExecJobTable.
                case "VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK":
                    PrepareDeviceConfigurationTaskTable prepareDeviceConfigurationTaskTable = new PrepareDeviceConfigurationTaskTable(connectionString);
                    return prepareDeviceConfigurationTaskTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE":
                    PrepareDeviceConfigurationExecJobTable prepareOmegaDeviceConfigurationExecJobTable = new PrepareDeviceConfigurationExecJobTable(connectionString);
                    return prepareOmegaDeviceConfigurationExecJobTable.TestSqlTable(updateProgressMessage);

                // VALNEVO_OMEGA_WUS is handled by PrepareWindowsUpdateManagerTable.
                case "VALNEVO_OMEGA_WUS":
                    PrepareWindowsUpdateManagerTable prepareWindowsUpdateManagerTable = new PrepareWindowsUpdateManagerTable(connectionString);
                    return prepareWindowsUpdateManagerTable.TestSqlTable(updateProgressMessage);

                // VALNEVO_PENDING_UPDATE also has no OMEGA in its key.
                case "VALNEVO_PENDING_UPDATE":
                    PreparePendingUpdateTable prepareOmegaPendingUpdateTable = new PreparePendingUpdateTable(connectionString);
                    return prepareOmegaPendingUpdateTable.TestSqlTable(updateProgressMessage);

                // Four audit keys close the list. MACHINE_AUDIT maps to
                // PrepareWorkflowStepMachineAuditTable and WUS_AUDIT to
                // PrepareWorkflowStepMachineUpdateAuditTable, so key and type names do not line up
                // word for word.
                case "VALNEVO_OMEGA_WORKFLOW_AUDIT":
                    PrepareWorkflowAuditTable prepareWorkflowAuditTable = new PrepareWorkflowAuditTable(connectionString);
                    return prepareWorkflowAuditTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT":
                    PrepareWorkflowStepAuditTable prepareWorkflowStepAuditTable = new PrepareWorkflowStepAuditTable(connectionString);
                    return prepareWorkflowStepAuditTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT":
                    PrepareWorkflowStepMachineAuditTable prepareWorkflowStepMachineAuditTable = new PrepareWorkflowStepMachineAuditTable(connectionString);
                    return prepareWorkflowStepMachineAuditTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT":
                    PrepareWorkflowStepMachineUpdateAuditTable prepareWorkflowStepMachineUpdateAuditTable = new PrepareWorkflowStepMachineUpdateAuditTable(connectionString);
                    return prepareWorkflowStepMachineUpdateAuditTable.TestSqlTable(updateProgressMessage);

                // Every other name ends here: no preparer is built and nothing is thrown. The
                // caller gets the same false it would get from a preparer that returned false.
                default:
                    // A null name is formatted as empty text, leaving only "Unknown table object "
                    // in the log.
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
