/*
 * Picks, for a SIEM table name, the ADO object that prepares that table and gives it the
 * connection string. TestSqlTable then runs that object's own TestSqlTable with the progress
 * callback and returns its result. A name outside the fixed list is logged as an error and yields
 * false without any table work. The class keeps no state of its own beyond the static logger.
 */
using System.Reflection;

using log4net;

using RalriTor;
using RalriTor.MSSQL;

namespace ZalleVex
{
    // The SIEM back end that PelvatraSIEM_COPIA (MivoVio) picks for this database kind: it checks (and creates) each SIEM table.
    public class PelvatraSIEM_MSSQL_COPIA : RalriTor.MSSQL.MSSQL_COPIA
    {
        /// <summary>
        /// One log4net logger for the class, named from the declaring type and shared by all
        /// instances; only the unknown-table branch writes to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Adds nothing to the base constructor; the callback given here goes to the base class,
        /// and TestSqlTable passes on the inherited updateProgressMessage member.
        /// </summary>
        public PelvatraSIEM_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage)
        : base(updateProgressMessage)
        { }

        /// <summary>
        /// Maps sqlTable to a table object by exact, case-sensitive string match. For example
        /// "VALNEVO_SIEM_WATERMARK" selects PrepareWaterMarkTable, while "valnevo_siem_watermark"
        /// or a name with trailing spaces falls to default and returns false. A null sqlTable also
        /// reaches default, since no case matches null.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Left unassigned here; every case assigns it and default returns, so it is always set
            // by the time it is used below.
            Common.PrepareSqlTables table;
            switch (sqlTable)
            {
                // Each case builds a new object bound to connectionString; a table name with no
                // case here is reported as unknown.
                case "VALNEVO_SIEM_CONFIGURATION": table = new ADO.PrepareConfigTable(connectionString); break;
                case "VALNEVO_SIEM_RUNTIME_STAT": table = new ADO.PrepareSIEMCompleteRuntimeTable(connectionString); break;
                case "VALNEVO_SIEM_ARCHIVE_REPOSITORY": table = new ADO.PrepareArchiveRepositoryTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_LOG_ARCHIVE": table = new ADO.PrepareComplianceLogArchiveTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX": table = new ADO.PrepareComplianceHotfixTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI": table = new ADO.PrepareComplianceMSITable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS": table = new ADO.PrepareComplianceShareAccessTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_SHARE": table = new ADO.PrepareComplianceShareTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL": table = new ADO.PrepareShareDACLTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT": table = new ADO.PrepareComplianceAccountManagementTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT": table = new ADO.PrepareComplianceComputerManagementTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT": table = new ADO.PrepareComplianceDSObjectTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM": table = new ADO.PrepareComplianceFileSystemTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT": table = new ADO.PrepareComplianceGroupManagementTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION": table = new ADO.PrepareComplianceHostSessionTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH": table = new ADO.PrepareComplianceKerberosAuthTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF": table = new ADO.PrepareComplianceLogonLogoffTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION": table = new ADO.PrepareComplianceNPSOperationTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE": table = new ADO.PrepareCompliancePolicyChangeTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT": table = new ADO.PrepareComplianceProcessEventTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT": table = new ADO.PrepareComplianceSystemEventTable(connectionString); break;
                case "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT": table = new ADO.PrepareComplianceTaskEventTable(connectionString); break;
                case "VALNEVO_SIEM_POLICY": table = new ADO.PreparePolicyTable(connectionString); break;
                case "VALNEVO_SIEM_POLICY_PARAM": table = new ADO.PreparePolicyParamTable(connectionString); break;
                case "VALNEVO_SIEM_PERF_VALUE_MOTHER": table = new ADO.PreparePerfValueTable(connectionString); break;
                case "VALNEVO_SIEM_PERF_DAY_VALUE": table = new ADO.PreparePerfDayValueTable(connectionString); break;
                case "VALNEVO_SIEM_WATERMARK": table = new ADO.PrepareWaterMarkTable(connectionString); break;
                default:
                    // The name is logged as given, so a null shows as empty text in the message.
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
            // The result is whatever the chosen table object reports; this override does not catch
            // its exceptions.
            return table.TestSqlTable(updateProgressMessage);
        }
    }
}
