/*
 * Checks whether a named SQL table is ready by passing the name to the helper class written for
 * that table. The TestSqlTable override takes a connection string and a table name. A string
 * switch picks the matching helper, builds it with the connection string, and returns whatever
 * that helper's own TestSqlTable reports. The helper also gets the progress callback that the
 * constructor gave to the base class. Names with no case are logged as errors and yield false, so
 * the caller gets one boolean for any name. Nothing is kept between calls except the static
 * logger.
 */
using System.Data.SqlClient;
using System.Reflection;

using log4net;

using RalriTor;
using RalriTor.SCE;

namespace CyvaVan
{
    /// <summary>
    /// Extends the base class only to supply the table-name dispatch in TestSqlTable; the
    /// constructor and the progress callback come from the base.
    /// </summary>
    public class PelvatraSIEM_SCE_COPIA : RalriTor.SCE.SCE_COPIA
    {
        /// <summary>
        /// One logger per class, named after the declaring type found by reflection and shared by
        /// all instances; the only message it writes here is the unknown-name error below.
        /// </summary>
        private static readonly ILog log = 
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passes the callback to the base class unchanged; the override later reads it back
        /// through the inherited updateProgressMessage member, so what is passed here is what each
        /// table helper receives.
        /// </summary>
        public PelvatraSIEM_SCE_COPIA(UpdateProgressMessage updateProgressMessage)
        : base(updateProgressMessage)
        { }

        /// <summary>
        /// The result is the chosen helper's own result, returned as is, while false also marks a
        /// name that is not listed. The connection string is not checked here; it goes straight
        /// into the helper's constructor.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // The match is an exact, case-sensitive comparison of the whole string: for example
            // "valnevo_siem_policy" in lower case matches no case and falls to default. A null
            // sqlTable also matches no case and ends in default.
            switch (sqlTable)
            {
                // Written first but reached only when no case label matches, since the order of
                // labels does not matter in a C# switch; it logs the name and returns false
                // without opening any connection.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;

                // Each case creates a new helper on every call with no caching, so testing the
                // same table twice builds two separate objects.
                case "VALNEVO_SIEM_CONFIGURATION":
                    {
                        CyvaVan.ADO.PrepareConfigTable prepareConfigTable =
                            new CyvaVan.ADO.PrepareConfigTable(connectionString);
                        return prepareConfigTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_SIEM_RUNTIME_STAT":
                    {
                        CyvaVan.ADO.PrepareSIEMCompleteRuntimeTable prepareSIEMCompleteRuntimeTable =
                            new CyvaVan.ADO.PrepareSIEMCompleteRuntimeTable(connectionString);
                        return prepareSIEMCompleteRuntimeTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_SIEM_ARCHIVE_REPOSITORY":
                    {
                        CyvaVan.ADO.PrepareArchiveRepositoryTable prepareArchiveRepositoryTable =
                            new CyvaVan.ADO.PrepareArchiveRepositoryTable(connectionString);
                        return prepareArchiveRepositoryTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_LOG_ARCHIVE":
                    {
                        CyvaVan.ADO.PrepareComplianceLogArchiveTable prepareComplianceLogArchiveTable =
                            new CyvaVan.ADO.PrepareComplianceLogArchiveTable(connectionString);
                        return prepareComplianceLogArchiveTable.TestSqlTable(updateProgressMessage);
                    }
                // ADO.PrepareComplianceHotfixTable is the same type as
                // CyvaVan.ADO.PrepareComplianceHotfixTable, because the short name resolves inside
                // namespace CyvaVan; the later cases that use the short form work the same way.
                case "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX":
                    {
                        CyvaVan.ADO.PrepareComplianceHotfixTable _PrepareComplianceHotfixTable =
                            new ADO.PrepareComplianceHotfixTable(connectionString);
                        return _PrepareComplianceHotfixTable.TestSqlTable(updateProgressMessage);
                    }

                case "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI":
                    {
                        CyvaVan.ADO.PrepareComplianceMSITable _PrepareComplianceMSITable =
                            new ADO.PrepareComplianceMSITable(connectionString);
                        return _PrepareComplianceMSITable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS":
                    {
                        CyvaVan.ADO.PrepareComplianceShareAccessTable _PrepareComplianceShareAccessTable =
                            new ADO.PrepareComplianceShareAccessTable(connectionString);
                        return _PrepareComplianceShareAccessTable.TestSqlTable(updateProgressMessage);
                    }

                case "VALNEVO_COMPLIANCE_AUDIT_SHARE":
                    {
                        CyvaVan.ADO.PrepareComplianceShareTable _PrepareComplianceShareTable =
                            new ADO.PrepareComplianceShareTable(connectionString);
                        return _PrepareComplianceShareTable.TestSqlTable(updateProgressMessage);
                    }

                // This helper's name lacks the Compliance part that its neighbours carry, so the
                // helper cannot be worked out from the table name; every pair has to be spelled
                // out as its own case.
                case "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL":
                    {
                        CyvaVan.ADO.PrepareShareDACLTable _PrepareShareDACLTable =
                            new ADO.PrepareShareDACLTable(connectionString);
                        return _PrepareShareDACLTable.TestSqlTable(updateProgressMessage);
                    }

                // From here to the task-event case each audit table VALNEVO_COMPLIANCE_AUDIT_X
                // maps to PrepareComplianceXTable, but nothing derives the helper from the name at
                // run time, so a new table needs its own case.
                case "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT":
                    {
                        CyvaVan.ADO.PrepareComplianceAccountManagementTable prepareComplianceAccountManagementTable =
                            new ADO.PrepareComplianceAccountManagementTable(connectionString);
                        return prepareComplianceAccountManagementTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT":
                    {
                        CyvaVan.ADO.PrepareComplianceComputerManagementTable prepareComplianceComputerManagementTable =
                            new ADO.PrepareComplianceComputerManagementTable(connectionString);
                        return prepareComplianceComputerManagementTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT":
                    {
                        CyvaVan.ADO.PrepareComplianceDSObjectTable prepareComplianceDSObjectTable =
                            new ADO.PrepareComplianceDSObjectTable(connectionString);
                        return prepareComplianceDSObjectTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM":
                    {
                        CyvaVan.ADO.PrepareComplianceFileSystemTable prepareComplianceFileSystemTable =
                            new ADO.PrepareComplianceFileSystemTable(connectionString);
                        return prepareComplianceFileSystemTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT":
                    {
                        CyvaVan.ADO.PrepareComplianceGroupManagementTable prepareComplianceGroupManagementTable =
                            new ADO.PrepareComplianceGroupManagementTable(connectionString);
                        return prepareComplianceGroupManagementTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION":
                    {
                        CyvaVan.ADO.PrepareComplianceHostSessionTable prepareComplianceHostSessionTable =
                            new ADO.PrepareComplianceHostSessionTable(connectionString);
                        return prepareComplianceHostSessionTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH":
                    {
                        CyvaVan.ADO.PrepareComplianceKerberosAuthTable prepareComplianceKerberosAuthTable =
                            new ADO.PrepareComplianceKerberosAuthTable(connectionString);
                        return prepareComplianceKerberosAuthTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF":
                    {
                        CyvaVan.ADO.PrepareComplianceLogonLogoffTable prepareComplianceLogonLogoffTable =
                            new ADO.PrepareComplianceLogonLogoffTable(connectionString);
                        return prepareComplianceLogonLogoffTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION":
                    {
                        CyvaVan.ADO.PrepareComplianceNPSOperationTable prepareComplianceNPSOperationTable =
                            new ADO.PrepareComplianceNPSOperationTable(connectionString);
                        return prepareComplianceNPSOperationTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE":
                    {
                        CyvaVan.ADO.PrepareCompliancePolicyChangeTable prepareCompliancePolicyChangeTable =
                            new ADO.PrepareCompliancePolicyChangeTable(connectionString);
                        return prepareCompliancePolicyChangeTable.TestSqlTable(updateProgressMessage);
                    }

                case "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT":
                    {
                        CyvaVan.ADO.PrepareComplianceProcessEventTable prepareComplianceProcessEventTable =
                            new ADO.PrepareComplianceProcessEventTable(connectionString);
                        return prepareComplianceProcessEventTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT":
                    {
                        CyvaVan.ADO.PrepareComplianceSystemEventTable prepareComplianceSystemEventTable =
                            new ADO.PrepareComplianceSystemEventTable(connectionString);
                        return prepareComplianceSystemEventTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT":
                    {
                        CyvaVan.ADO.PrepareComplianceTaskEventTable prepareComplianceTaskEventTable =
                            new ADO.PrepareComplianceTaskEventTable(connectionString);
                        return prepareComplianceTaskEventTable.TestSqlTable(updateProgressMessage);
                    }
                // The policy, parameter, performance and watermark cases use the full CyvaVan.ADO
                // prefix but behave exactly like the audit cases above.
                case "VALNEVO_SIEM_POLICY":
                    {
                        CyvaVan.ADO.PreparePolicyTable _PreparePolicyTable =
                            new CyvaVan.ADO.PreparePolicyTable(connectionString);
                        return _PreparePolicyTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_SIEM_POLICY_PARAM":
                    {
                        CyvaVan.ADO.PreparePolicyParamTable _PreparePolicyParamTable =
                            new CyvaVan.ADO.PreparePolicyParamTable(connectionString);
                        return _PreparePolicyParamTable.TestSqlTable(updateProgressMessage);
                    }
                // The key ends in _MOTHER while the helper is PreparePerfValueTable, another place
                // where the helper name does not follow from the table name.
                case "VALNEVO_SIEM_PERF_VALUE_MOTHER":
                    {
                        CyvaVan.ADO.PreparePerfValueTable _PreparePerfValueTable =
                            new CyvaVan.ADO.PreparePerfValueTable(connectionString);
                        return _PreparePerfValueTable.TestSqlTable(updateProgressMessage);
                    }
                // Day values have a helper separate from the one for
                // VALNEVO_SIEM_PERF_VALUE_MOTHER, so each of the two tables is tested on its own
                // call.
                case "VALNEVO_SIEM_PERF_DAY_VALUE":
                    {
                        CyvaVan.ADO.PreparePerfDayValueTable _PreparePerfDayValueTable =
                            new CyvaVan.ADO.PreparePerfDayValueTable(connectionString);
                        return _PreparePerfDayValueTable.TestSqlTable(updateProgressMessage);
                    }
                // Last listed name; a table added after it needs its own case, or the call lands
                // in default, logs an error and returns false.
                case "VALNEVO_SIEM_WATERMARK":
                    {
                        CyvaVan.ADO.PrepareWaterMarkTable _PrepareWaterMarkTable =
                            new CyvaVan.ADO.PrepareWaterMarkTable(connectionString);
                        return _PrepareWaterMarkTable.TestSqlTable(updateProgressMessage);
                    }
            }
        }
    }
}
