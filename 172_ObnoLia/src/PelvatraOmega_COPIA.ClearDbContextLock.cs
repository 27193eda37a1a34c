/*
 * Routes database maintenance calls to one of three backends (SQL Server, SQL Server Compact or
 * SQLite), chosen by GlobalVariables.g_db_type. ClearObjectDB maps an entity type to a fixed table
 * name and passes it to a backend-specific COPIA_Interface object. GetDbContext builds the
 * matching TorsaTorContext, and GetSqlServerUtcHelper reads the database clock, but only on SQL
 * Server. RequireLockHelper decides whether an STLock record may be taken by the current process,
 * and RequireLock then stamps the record with this process's identity. Every method here reads
 * GlobalVariables, so the database type, connection string and lock settings must be set before
 * the first call.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Data.Entity;

using DrareVel;
using RalriTor;
using RalriTor.Helper;

using GarroLia;

using TorsaTor;
using TorsaTor.Models;

namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// Empties the table behind entity type T on whichever backend is configured. Each call
        /// first picks a backend from g_db_type, then walks a chain of exact type comparisons to
        /// find the table name. A type that matches no branch throws instead of doing nothing.
        /// Table names are string literals, so they must match the schema exactly. Renaming a table
        /// means editing every branch that names it.
        /// </summary>
        public static void ClearObjectDB<T>()
        {
            COPIA_Interface artifact;

            // The backend is chosen before T is looked at. So with an unset or unknown database
            // type, any T fails with the "not initialized" message, never with "Unknown object
            // type".
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraOmega_DBType.SQLServer:
                    // Each backend object gets the same progress callback from GlobalVariables, so
                    // progress reporting during the clear does not depend on the backend.
                    artifact = new TelroVel.PelvatraOmega_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);break;

                case PelvatraOmega_DBType.SQLServerCompact:
                    artifact = new WelleRex.PelvatraOmega_SCE_COPIA(GlobalVariables.g_updateProgressMessage); break;

                case PelvatraOmega_DBType.SQLite:
                    artifact = new ElreRen.PelvatraOmega_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage); break;

                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }

            // The comparison is typeof equality, not assignability. A subclass of a listed type
            // matches no branch and falls through to the "Unknown object type" exception. For
            // example, ClearObjectDB<OmegaRulePerfTable>() matches only its own branch and clears
            // VALNEVO_OMEGA_BASELINE_RULE.
            if (typeof(T) == typeof(OmegaLicenseProductTable))
            {
                // The third argument is true for most tables and false for some. These include the
                // license, job watermark, relator, workflow, report, report group, daughter event
                // and backup task tables, plus the shared baseline-rule and network-scan tables.
                // Keep each branch's value as it is when editing or copying a branch.
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH", true);
            }
            else if (typeof(T) == typeof(OmegaLicenseTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH", false);
            }
            else if (typeof(T) == typeof(OmegaSLAStatusTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_SLA_STATUS", true);
            }
            else if (typeof(T) == typeof(OmegaRuleExecutionTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BAD_RULE_STAT", true);
            }
            else if (typeof(T) == typeof(OmegaExcessiveAuditFailureTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE", true);
            }
            else if (typeof(T) == typeof(OmegaDaughterTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_DAUGHTER", true);
            }
            else if (typeof(T) == typeof(OmegaAgentTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_AGENT", true);
            }
            else if (typeof(T) == typeof(OmegaConfigTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_CONFIGURATION", true);
            }
            else if (typeof(T) == typeof(OmegaTaskStateTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_TASK_STATE", true);
            }
            else if (typeof(T) == typeof(OmegaExecJobTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_EXECJOBS", true);
            }
            else if (typeof(T) == typeof(OmegaJobWatermarkTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_JOBWATERMARK", false);
            }
            else if (typeof(T) == typeof(OmegaRelatorRuleTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_RULE", true);
            }
            else if (typeof(T) == typeof(OmegaRelatorMGroupTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_MGROUP", true);
            }
            else if (typeof(T) == typeof(OmegaRelatorAlertTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_ALERT", true);
            }
            else if (typeof(T) == typeof(OmegaRelatorEscalationTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_ESCALATION", true);
            }
            else if (typeof(T) == typeof(OmegaRelatorNotificationTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_RESOLUTE_NOTIFICATION", true);
            }
            else if (typeof(T) == typeof(OmegaRelatorScheduleTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_SCHEDULE", true);
            }
            else if (typeof(T) == typeof(OmegaRelatorScheduleExcludeTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE", true);
            }
            else if (typeof(T) == typeof(OmegaRelatorTable))
            {
                // This parent table is cleared with false, while its relator child tables above
                // all use true. Keep that pairing when adding a new relator-related table.
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RELATOR", false);
            }
            else if (typeof(T) == typeof(OmegaWorkflowStepTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_STEP", true);
            }
            else if (typeof(T) == typeof(OmegaWorkflowAlertTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_ALERT", true);
            }
            else if (typeof(T) == typeof(OmegaWorkflowEscalationTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_ESCALATION", true);
            }
            else if (typeof(T) == typeof(OmegaWorkflowNotificationTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION", true);
            }
            else if (typeof(T) == typeof(OmegaWorkflowScheduleTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_SCHEDULE", true);
            }
            else if (typeof(T) == typeof(OmegaWorkflowScheduleExcludeTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE", true);
            }
            else if (typeof(T) == typeof(OmegaWorkflowTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW", false);
            }
            else if (typeof(T) == typeof(OmegaPerfLastValueTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_PERF_LASTVAL", true);
            }
            else if (typeof(T) == typeof(OmegaRuleExtraTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_RULE_EXTRA", true);
            }
            else if (typeof(T) == typeof(OmegaRuleSLATable))
            {
                // Every rule variant from here through OmegaBaselineRuleTable passes the same
                // table name and flag. At this level, clearing any one rule type is the same call
                // as clearing any other.
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRulePSTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleWMITable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleUnixTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleDownTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleServiceTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleProcTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRulePerfTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleSSLCertTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleCommandTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleFileTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleConnectTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleRegTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRulePrinterTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleWUSTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleAS400StatusTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleAS400PerfTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleAS400TextTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaRuleAS400MsgQTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaBaselineRuleTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_BASELINE_RULE", false);
            }
            else if (typeof(T) == typeof(OmegaNetworkScanADTable))
            {
                // All eight network scan types share one table and one flag, so the calls for them
                // are identical.
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN", false);
            }
            else if (typeof(T) == typeof(OmegaNetworkScanClusterTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN", false);
            }
            else if (typeof(T) == typeof(OmegaNetworkScanPrinterTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN", false);
            }
            else if (typeof(T) == typeof(OmegaNetworkScanIPTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN", false);
            }
            else if (typeof(T) == typeof(OmegaNetworkScanSnmpTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN", false);
            }
            else if (typeof(T) == typeof(OmegaNetworkScanVimTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN", false);
            }
            else if (typeof(T) == typeof(OmegaNetworkScanAzureTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN", false);
            }
            else if (typeof(T) == typeof(OmegaNetworkScanTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_NETWORK_SCAN", false);
            }
            else if (typeof(T) == typeof(BookmarkTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REALTIME_BOOKMARK", true);
            }
            else if (typeof(T) == typeof(OmegaReportParamTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_PARAM", true);
            }
            else if (typeof(T) == typeof(OmegaReportNodeTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_NODE", true);
            }
            else if (typeof(T) == typeof(OmegaReportPerfTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_PERF_OBJECT", true);
            }
            else if (typeof(T) == typeof(OmegaReportColumnTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_COLUMN", true);
            }
            else if (typeof(T) == typeof(OmegaReportTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT", false);
            }
            else if (typeof(T) == typeof(OmegaRDLTable))
            {
                // This name uses a different prefix from the other tables. It must stay as written
                // to match the table the backend clears.
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "PELVATRA_OMEGA_RDL", true);
            }
            else if (typeof(T) == typeof(OmegaEasyAutomatorTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_EASY_AUTOMATOR", true);
            }
            else if (typeof(T) == typeof(OmegaReportGroupItemTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_GROUP_ITEM", true);
            }
            else if (typeof(T) == typeof(OmegaReportGroupTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_REPORT_GROUP", false);
            }
            else if (typeof(T) == typeof(OmegaDaughterEventKeywordTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_DAUGHTER_EVENT_KEYWORD", true);
            }
            else if (typeof(T) == typeof(OmegaDaughterEventTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_DAUGHTER_EVENT", false);
            }
            else if (typeof(T) == typeof(DeviceConfigurationExecJobTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE", true);
            }
            else if (typeof(T) == typeof(DeviceConfigurationTaskTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK", false);
            }
            else if (typeof(T) == typeof(WindowsUpdateManagerTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WUS", true);
            }
            else if (typeof(T) == typeof(PendingUpdateTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_PENDING_UPDATE", true);
            }

            else if (typeof(T) == typeof(WorkflowStepAuditTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT", true);
            }
            else if (typeof(T) == typeof(WorkflowAuditTable))
            {
                artifact.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WORKFLOW_AUDIT", false);
            }
            else
            {
                // Reached for any entity type not listed above. The type name is put into the
                // message so the caller can see which branch is needed.
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }


        /// <summary>
        /// Tries to read the current UTC time from the database server. It returns true when SqlUtc
        /// holds a usable value and false after a failure. Only SQL Server is queried. Other
        /// backends get the local machine's UTC time and still report success.
        /// </summary>
        public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            // The out value is set before anything can fail. Callers therefore always receive a
            // time, even when the method returns false. In that case the time comes from the local
            // clock, not the server.
            SqlUtc = DateTime.UtcNow;

            try
            {
                if (GlobalVariables.g_db_type == PelvatraOmega_DBType.SQLServer)
                {
                    // A short-lived context is opened and disposed just for this one query. It
                    // does not share GetDbContext's audit-user setup.
                    using (var ctx = new TelroVel.TorsaTorContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                    {
                        IEnumerable<DateTime> qry_SqlUtc = ctx.Database.SqlQuery<DateTime>("select GETUTCDATE();");
                        // Only the first row is used; the method returns from inside the loop. If
                        // the query returns no rows, the loop body never runs. Control then
                        // reaches the final return false, and SqlUtc keeps the local time.
                        foreach (DateTime dt in qry_SqlUtc)
                        {
                            SqlUtc = dt;
                            return true;
                        }
                    }
                }
                else
                {
                    // Compact Edition has no SQL stored procedures and so cannot do this
                    // SQlite Edition has no DateTime data type and so cannot do this

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, not rethrown. The caller only learns of the
                // failure through the false return value.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            // Reached after a caught exception or an empty SQL Server result. It is never reached
            // on the non-SQL Server path, which returns true first.
            return false;
        }

        /// <summary>
        /// Returns a new context for the configured backend on each call. The caller owns it and
        /// should dispose it, as the using block in GetSqlServerUtcHelper does with its own
        /// context. Passing no auditUser leaves the context's auditUser field null.
        /// </summary>
        public static TorsaTorContext GetDbContext(DbAuditUser auditUser = null)
        {
            TorsaTorContext ctx;

            switch (GlobalVariables.g_db_type)
            {
                case PelvatraOmega_DBType.SQLServer:
                    ctx = new TelroVel.TorsaTorContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;

                case PelvatraOmega_DBType.SQLServerCompact:
                    ctx = new WelleRex.TorsaTorContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;

                case PelvatraOmega_DBType.SQLite:
                    ctx = new ElreRen.TorsaTorContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;

                default:
                    // An unknown database type throws here, so a context is never returned without
                    // a backend behind it.
                    throw new MyUserException("DAL library has not been initialized yet");

            }
            // The audit user is attached after construction and applies to this context only. Two
            // contexts built with different users do not affect each other.
            ctx.auditUser = auditUser;
            return ctx;
        }

        /// <summary>
        /// Decides whether the current process may take the lock described by lck, checking
        /// conditions in order and returning GOT_LOCK at the first one that holds. A missing or
        /// FREE status means anyone may take it. An identical user, machine, domain and process id
        /// means this process already holds it. A null lock time, or one older than
        /// g_lock_stale_minutes, also gives GOT_LOCK. Only a fresh lock held by someone else yields
        /// LOCK_NOT_AVAILABLE.
        /// </summary>
        private static LockOperationStatus RequireLockHelper(STLock lck)
        {
            if (lck.status == null || lck.status == LockStatus.LOCK_STATUS_FREE) return LockOperationStatus.GOT_LOCK;

            // All four identity fields must match. The same user on the same machine in a
            // different process, or after a restart with a new process id, is treated as another
            // holder.
            if (lck.user == Environment.UserName &&
                    lck.machine == Environment.MachineName &&
                    lck.domain == Environment.UserDomainName &&
                    lck.process_id == Process.GetCurrentProcess().Id) return LockOperationStatus.GOT_LOCK;

            // Without a lock time the age cannot be measured, so the lock is granted. This also
            // guarantees lock_time_utc is non-null whenever LOCK_NOT_AVAILABLE is returned.
            if (lck.lock_time_utc == null) return LockOperationStatus.GOT_LOCK;

            TimeSpan span = (DateTime.UtcNow) - (DateTime)lck.lock_time_utc;
            // Uses a strict greater-than comparison. With g_lock_stale_minutes = 30, a lock set 45
            // minutes ago gives 45 > 30 and is granted. A lock set exactly 30 minutes ago is still
            // unavailable. Both times are UTC, so time zone differences between machines do not
            // affect the age.
            if (span.TotalMinutes > GlobalVariables.g_lock_stale_minutes) return LockOperationStatus.GOT_LOCK;

            return LockOperationStatus.LOCK_NOT_AVAILABLE;
        }

        /// <summary>
        /// Runs the availability check and throws if the lock is held by another process. Otherwise
        /// it overwrites every holder field on lck with this process's identity and a fresh UTC
        /// time. It only changes the object passed in and does no database write itself.
        /// </summary>
        private static LockOperationStatus RequireLock(STLock lck)
        {
            LockOperationStatus status = RequireLockHelper(lck);
            if (status == LockOperationStatus.LOCK_NOT_AVAILABLE)
            {
                // The cast of lock_time_utc cannot meet a null here, because RequireLockHelper
                // returns LOCK_NOT_AVAILABLE only after checking that the time is non-null. The
                // message shows the domain, user, machine and time of the current holder.
                throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, ((DateTime)lck.lock_time_utc).ToString("dd MMM yyyy HH:mm:ss"));
            }
            else if (status == LockOperationStatus.STOLE_LOCK)
            {
                // When the status is STOLE_LOCK, a warning naming the previous holder is logged.
                // Execution then continues to overwrite that holder's fields.
                log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})", lck.domain, lck.user, lck.machine, ((DateTime)lck.lock_time_utc).ToString("dd MMM yyyy HH:mm:ss"));
            }

            // Update lock
            lck.status = LockStatus.LOCK_STATUS_HELD;
            // Component and user type come from GlobalVariables, not from the environment. A
            // process must set them before locking, or the lock records whatever values they hold
            // at that point.
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            lck.user = System.Environment.UserName;
            lck.machine = System.Environment.MachineName;
            lck.domain = System.Environment.UserDomainName;
            // The module is recorded as the file name of the entry assembly, without its
            // directory.
            lck.module = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            lck.process_id = Process.GetCurrentProcess().Id;
            // The managed thread id is stored along with the other fields. RequireLockHelper does
            // not compare it, so a different thread in the same process still counts as the
            // holder.
            lck.thread_id = Thread.CurrentThread.ManagedThreadId;
            // The lock time is refreshed on each successful call. Re-acquiring a lock therefore
            // restarts the stale-minutes countdown that RequireLockHelper measures.
            lck.lock_time_utc = DateTime.UtcNow;

            // Returns the helper's status. A caller can compare it with STOLE_LOCK to tell a
            // taken-over lock from a free one.
            return status;
        }
    }
}
