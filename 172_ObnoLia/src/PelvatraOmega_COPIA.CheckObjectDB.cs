/*
 * Checks that the database table behind an entity type is ready, by building the back end for the
 * configured database kind and asking it to test tables by name. It reads three globals: the
 * database kind, the connection string and the progress callback, and all three must be set before
 * the call. With bNoChildTable false, it tests the two license tables and returns, whatever T is.
 * With bNoChildTable true, it runs T through a long sequence of exact type checks, tests only the
 * one table mapped to T, and throws when T matches none. Each test result is returned as it
 * stands, and nothing here catches exceptions.
 */
using System.Reflection;
using System.Security.Cryptography;
using DrareVel;
using TorsaTor.Models;
using log4net;
using RalriTor;
using TelroVel;
using WelleRex;
using ElreRen;

namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {
        #region private fields
        #endregion

        #region public methods

        #region CheckObjectDB

        /// <summary>
        /// T is never instantiated; only typeof(T) is compared, and only by exact equality. A class
        /// derived from one of the listed table types therefore matches nothing, and with
        /// bNoChildTable true it ends at the throw. A new type needs its own check placed before
        /// that throw, or it will never be reached.
        /// </summary>
        public static bool CheckObjectDB<T> ( bool bNoChildTable = false )
        {
            // Declared as the interface, so that every later TestSqlTable call is written once and
            // goes to whichever back end the switch builds.
            COPIA_Interface copiaProcess;
            // A new back end object is built on every call from the global database kind, and
            // nothing is cached between calls. Changing GlobalVariables.g_db_type therefore takes
            // effect on the next call.
            switch ( GlobalVariables.g_db_type )
            {
                // SQL Server, SQL Server Compact and SQLite are the three kinds handled, and each
                // back end receives the same global progress callback.
                case PelvatraOmega_DBType.SQLServer:
                    copiaProcess = new PelvatraOmega_MSSQL_COPIA ( GlobalVariables.g_updateProgressMessage );
                    break;
                case PelvatraOmega_DBType.SQLServerCompact:
                    copiaProcess = new PelvatraOmega_SCE_COPIA ( GlobalVariables.g_updateProgressMessage );
                    break;
                case PelvatraOmega_DBType.SQLite:
                    copiaProcess = new PelvatraOmega_SQLITE_COPIA ( GlobalVariables.g_updateProgressMessage );
                    break;
                // Any other kind is logged as an uninitialized library and reported as false
                // before any table is tested, in either mode.
                default:
                    log.Error ( "DAL library has not been initialized yet" );
                    return false;
            }

            // This first test separates the two modes. With bNoChildTable true, only T equal to
            // OmegaLicenseTable stops here; every other type falls through to the checks below.
            // With it false, control enters the else branch and returns from there for every T, so
            // all the code after this block runs only in true mode.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaLicenseTable ) )
                {
                    // For example, CheckObjectDB<OmegaLicenseTable>(true) tests only the license
                    // table, while CheckObjectDB<OmegaLicenseTable>() also tests the license
                    // product table.
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH" );
                }
            }
            else
            {
                // The product table is tested only when the license table passes. The first
                // failure returns false at once, and the remaining name is not tried.
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH" ) == false )
                {
                    return false;
                }
                // Reached only when both license tables passed, so the result is the same for
                // every T.
                return true;
            }

            // Types in this chain map straight to one table each and have no bNoChildTable test of
            // their own. The first match returns, so each type is tested at most once.
            if ( typeof ( T ) == typeof ( OmegaLicenseProductTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH" );
            }
            else if ( typeof ( T ) == typeof ( OmegaSLAStatusTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_SLA_STATUS" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRuleExecutionTable ) )
            {
                // OmegaRuleExecutionTable is stored in VALNEVO_OMEGA_BAD_RULE_STAT. The type name
                // and the table name share no stem, so this mapping has to be read here rather
                // than guessed from the name.
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BAD_RULE_STAT" );
            }
            else if ( typeof ( T ) == typeof ( OmegaExcessiveAuditFailureTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE" );
            }
            else if ( typeof ( T ) == typeof ( OmegaDaughterTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_DAUGHTER" );
            }
            else if ( typeof ( T ) == typeof ( OmegaAgentTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_AGENT" );
            }
            else if ( typeof ( T ) == typeof ( OmegaConfigTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_CONFIGURATION" );
            }
            else if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaTaskStateTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_TASK_STATE" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_TASK_STATE" ) == false )
                {
                    return false;
                }
                return true;
            }


            // In each group of this shape, true mode tests the table of the one named type and
            // lets every other T fall through to the next group. A type's position in this
            // sequence therefore decides which check catches it.
            if ( bNoChildTable == true )
            {
                // For example, T = OmegaJobWatermarkTable in true mode tests
                // VALNEVO_OMEGA_JOBWATERMARK and returns, never reaching the exec job check below.
                if ( typeof ( T ) == typeof ( OmegaJobWatermarkTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_JOBWATERMARK" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_JOBWATERMARK" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_EXECJOBS" ) == false )
                {
                    return false;
                }
                return true;
            }

            // OmegaExecJobTable maps to VALNEVO_OMEGA_EXECJOBS and is reached only after the
            // watermark group has let it through.
            if ( typeof ( T ) == typeof ( OmegaExecJobTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_EXECJOBS" );
            }

            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaRelatorTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_RULE" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_MGROUP" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_ALERT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_ESCALATION" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_SCHEDULE" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE" ) == false )
                {
                    return false;
                }
                return true;
            }
            // The relator types each map to a table whose name extends VALNEVO_OMEGA_RELATOR.
            // OmegaRelatorNotificationTable maps to the RESOLUTE_NOTIFICATION table, a word its
            // type name lacks.
            if ( typeof ( T ) == typeof ( OmegaRelatorRuleTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_RULE" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRelatorMGroupTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_MGROUP" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRelatorAlertTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_ALERT" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRelatorEscalationTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_ESCALATION" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRelatorNotificationTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRelatorScheduleTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_SCHEDULE" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRelatorScheduleExcludeTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE" );
            }


            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaWorkflowTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_STEP" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_ALERT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_ESCALATION" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_SCHEDULE" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE" ) == false )
                {
                    return false;
                }
                return true;
            }

            // For example, T = OmegaWorkflowStepTable in true mode passes the workflow group above
            // without a test, and this check then tests VALNEVO_OMEGA_WORKFLOW_STEP.
            if ( typeof ( T ) == typeof ( OmegaWorkflowStepTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_STEP" );
            }
            else if ( typeof ( T ) == typeof ( OmegaWorkflowAlertTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_ALERT" );
            }
            else if ( typeof ( T ) == typeof ( OmegaWorkflowEscalationTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_ESCALATION" );
            }
            else if ( typeof ( T ) == typeof ( OmegaWorkflowNotificationTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION" );
            }
            else if ( typeof ( T ) == typeof ( OmegaWorkflowScheduleTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_SCHEDULE" );
            }
            else if ( typeof ( T ) == typeof ( OmegaWorkflowScheduleExcludeTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE" );
            }

            // These two types are checked without any bNoChildTable test. In true mode, they reach
            // this point only after every earlier group has let them pass.
            if ( typeof ( T ) == typeof ( OmegaPerfLastValueTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_PERF_LASTVAL" );
            }
            if ( typeof ( T ) == typeof ( OmegaRuleExtraTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RULE_EXTRA" );
            }

            // True mode tests the baseline rule table only for OmegaBaselineRuleTable. The rule
            // types checked after this group reach their own checks below.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaBaselineRuleTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER" ) == false )
                {
                    return false;
                }
                return true;
            }
            // Type names in this chain drop the BASELINE part that their table names carry. For
            // example, OmegaRulePSParamTable maps to VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM, and
            // OmegaRuleOneProcTable maps to VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS.
            if ( typeof ( T ) == typeof ( OmegaRulePSParamTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_PS_PARAM" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRuleWMIParamTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_WMI_PARAM" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRuleUnixParamTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_UNIX_PARAM" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRuleDownScriptTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_SCRIPT" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRuleDownCascadeLogicTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_DOWN_CASCADED_LOGIC" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRuleOneServiceTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_ONE_SERVICE" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRuleOneProcTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_ONE_PROCESS" );
            }
            else if ( typeof ( T ) == typeof ( OmegaRuleOneCounterTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE_ONE_COUNTER" );
            }

            // True mode tests the network scan table only for OmegaNetworkScanTable; the range,
            // credential and segment types continue to the chain below.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaNetworkScanTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT" ) == false )
                {
                    return false;
                }
                return true;
            }
            // ScanCredentialTable and ScanNetworkSegmentTable carry no Omega prefix, yet they map
            // to the SNMP credential and SNMP segment tables under VALNEVO_OMEGA_NETWORK_SCAN.
            if ( typeof ( T ) == typeof ( OmegaNetworkScanIPRangeTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN_IP_RANGE" );
            }
            else if ( typeof ( T ) == typeof ( ScanCredentialTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_CREDENTIAL" );
            }
            else if ( typeof ( T ) == typeof ( ScanNetworkSegmentTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN_SNMP_SEGMENT" );
            }

            // BookmarkTable maps to VALNEVO_OMEGA_REALTIME_BOOKMARK. Like the other unguarded
            // checks, it matches whenever T reaches this point.
            if ( typeof ( T ) == typeof ( BookmarkTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REALTIME_BOOKMARK" );
            }

            // True mode tests the report table only for OmegaReportTable; the param, node, perf
            // and column types are matched in the chain that follows.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaReportTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_PARAM" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_NODE" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_PERF_OBJECT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_COLUMN" ) == false )
                {
                    return false;
                }
                return true;
            }
            // OmegaReportPerfTable maps to the REPORT_PERF_OBJECT table; the other report types
            // map to the table whose suffix repeats their own name.
            if ( typeof ( T ) == typeof ( OmegaReportParamTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_PARAM" );
            }
            else if ( typeof ( T ) == typeof ( OmegaReportNodeTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_NODE" );
            }
            else if ( typeof ( T ) == typeof ( OmegaReportPerfTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_PERF_OBJECT" );
            }
            else if ( typeof ( T ) == typeof ( OmegaReportColumnTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_COLUMN" );
            }

            // OmegaRDLTable is the only type in this method whose table name starts with
            // PELVATRA_OMEGA rather than VALNEVO.
            if ( typeof ( T ) == typeof ( OmegaRDLTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "PELVATRA_OMEGA_RDL" );
            }

            // From here to the end, the groups for easy automator, report group, daughter event,
            // device configuration, update manager, pending update and workflow audit all work the
            // same way in true mode: one type tested, everything else passed on.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaEasyAutomatorTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_EASY_AUTOMATOR" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_EASY_AUTOMATOR" ) == false )
                {
                    return false;
                }
                return true;
            }

            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaReportGroupTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_GROUP" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_GROUP" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_GROUP_ITEM" ) == false )
                {
                    return false;
                }
                return true;
            }
            if ( typeof ( T ) == typeof ( OmegaReportGroupItemTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_GROUP_ITEM" );
            }

            // True mode tests the daughter event table only for OmegaDaughterEventTable; a keyword
            // type passes through to its own check below.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( OmegaDaughterEventTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_DAUGHTER_EVENT" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_DAUGHTER_EVENT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD" ) == false )
                {
                    return false;
                }
                return true;
            }
            // For example, T = OmegaDaughterEventKeywordTable in true mode is not caught by the
            // group above, so control reaches this check and tests
            // VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD.
            if ( typeof ( T ) == typeof ( OmegaDaughterEventKeywordTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD" );
            }

            // DeviceConfigurationTaskTable maps to VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK, one
            // of the few table names in this method without the OMEGA part.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( DeviceConfigurationTaskTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE" ) == false )
                {
                    return false;
                }
                return true;
            }
            // DeviceConfigurationExecJobTable maps to
            // VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE; the type says ExecJob where the table
            // says INSTANCE.
            if ( typeof ( T ) == typeof ( DeviceConfigurationExecJobTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE" );
            }

            // In true mode, WindowsUpdateManagerTable maps to VALNEVO_OMEGA_WUS.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( WindowsUpdateManagerTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WUS" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WUS" ) == false )
                {
                    return false;
                }
                return true;
            }

            // In true mode, PendingUpdateTable maps to VALNEVO_PENDING_UPDATE, another table name
            // without the OMEGA part.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( PendingUpdateTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_PENDING_UPDATE" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_PENDING_UPDATE" ) == false )
                {
                    return false;
                }
                return true;
            }

            // True mode tests the workflow audit table only for WorkflowAuditTable; the step,
            // machine and update audit types reach the chain below.
            if ( bNoChildTable == true )
            {
                if ( typeof ( T ) == typeof ( WorkflowAuditTable ) )
                {
                    return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_AUDIT" );
                }
            }
            else
            {
                if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_AUDIT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT" ) == false )
                {
                    return false;
                }
                else if ( copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT" ) == false )
                {
                    return false;
                }
                return true;
            }
            // WorkflowStepMachineAuditTable maps to the MACHINE_AUDIT table, and
            // WorkflowStepMachineUpdateAuditTable maps to the WUS_AUDIT table; the step in their
            // type names does not appear in those table names.
            if ( typeof ( T ) == typeof ( WorkflowStepAuditTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT" );
            }
            else if ( typeof ( T ) == typeof ( WorkflowStepMachineAuditTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT" );
            }
            else if ( typeof ( T ) == typeof ( WorkflowStepMachineUpdateAuditTable ) )
            {
                return copiaProcess.TestSqlTable ( GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT" );
            }

            // Reached only in true mode, by a T that matched no check above; the exception gets
            // the format text and typeof(T). For example, given a known database kind,
            // CheckObjectDB<string>(true) ends here, while CheckObjectDB<string>() returns from
            // the license tests instead.
            throw new MyUserException ( "Unknown object type: {0}", typeof ( T ) );
        }
        #endregion
        #endregion
    }
}
