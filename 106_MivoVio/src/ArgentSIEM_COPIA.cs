/*
 * Turns database settings into backend-specific JSON and uses that JSON to set up the process-wide
 * data-access state in GlobalVariables. The three Get*Json helpers only serialize settings.
 * Initialize picks a COPIA_Interface implementation for the chosen database type and lets it parse
 * the JSON into a connection string and optional tuning values, all stored globally. CheckObjectDB
 * and CheckDatabase read that stored type and connection string, so Initialize must run first.
 * CheckObjectDB maps a model type to one or more table names to test, and CheckDatabase walks a
 * fixed list of model types in order and stops at the first failed check.
 */
using RalriTor;
using System;
using NorveNex;
using System.Data.Entity;
using NorveNex.Models;
using Newtonsoft.Json;
using System.Data.Entity.Migrations;
using ZalleVex;
using SolvaTia;
using CyvaVan;
using Newtonsoft.Json.Linq;
using DrareVel;
using log4net;
using RalriTor.MSSQL;
using RalriTor.SCE;
using RalriTor.SQLITE;

namespace MivoVio
{
    public static partial class PelvatraSIEM_COPIA
    {
        #region Misc
        /// <summary>
        /// Builds the indented JSON settings document for the SQL Server backend. The server,
        /// database, logon, password and the two TLS flags are copied as given. sqlmi is mapped
        /// from free text to an enum value. A null log_sql_to_console leaves that key out of the
        /// output entirely.
        /// </summary>
        public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool? log_sql_to_console = null)
        {
            var obj = new SQLServerInitJson()
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,

                TrustServerCertificate = trust_server_certificate,
                Encrypt = encrypt,

                log_sql_to_console = log_sql_to_console
            };
            // A null or empty sqlmi leaves obj.sqlmi unassigned, so it keeps whatever default
            // SQLServerInitJson gives it. Any non-empty value always assigns one of the three
            // options.
            if (!string.IsNullOrEmpty(sqlmi))
            {
                // The ToUpper comparison makes the match case-insensitive, so "adpass" or "AdPass"
                // both give ADPASS. Any other non-empty text, such as "windows", falls through to
                // SQLSERVER rather than being rejected.
                if (sqlmi.ToUpper() == "ADPASS")
                    obj.sqlmi = SQLMILogonOption.ADPASS;
                else if (sqlmi.ToUpper() == "ADINTEGRATE")
                    obj.sqlmi = SQLMILogonOption.ADINTEGRATE;
                else
                    obj.sqlmi = SQLMILogonOption.SQLSERVER;
            }

            // NullValueHandling.Ignore drops every null property from the output. For example,
            // log_sql_to_console = null produces no such key, whereas false is written out.
            return JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// Same pattern for SQL Server Compact. The file path is carried in the database property,
        /// and a null log flag is omitted from the indented JSON.
        /// </summary>
        public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
        {
            var obj = new SQLServerCompactInitJson()
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };
            return JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// Same pattern for SQLite. The database file path goes into database, and a null
        /// log_sql_to_console is left out of the JSON.
        /// </summary>
        public static string GetSqliteJson(string path, bool? log_sql_to_console = null)
        {
            var obj = new SQLiteInitJson()
            {
                database = path,
                log_sql_to_console = log_sql_to_console
            };
            return JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        /// <summary>
        /// Returns the configured batch size, falling back to 30 whenever the stored value is zero
        /// or negative. For example, a configured 0 or -5 yields 30, while 50 yields 50. The global
        /// value is only set by Initialize when the backend returns a batch_update_size.
        /// </summary>
        public static int GetBatchUpdateSize()
        {
            if (GlobalVariables.g_batch_update_size <= 0)
                return 30;
            return GlobalVariables.g_batch_update_size;
        }

        /// <summary>
        /// Returns the connection string held globally. It includes any connectionStringExtra that
        /// Initialize appended, and it is unset until Initialize has run.
        /// </summary>
        public static string GetConnectionString()
        {
            return GlobalVariables.g_connection_string;
        }

        /// <summary>
        /// Exposes the stored PelvatraSIEM_DBType as its underlying integer value, for callers that
        /// work with plain ints.
        /// </summary>
        public static int GetDBType()
        {
            return (int)GlobalVariables.g_db_type;
        }

        /// <summary>
        /// Sets up global data-access state for the given backend and returns the backend's own
        /// success result. Unknown types and any exception both yield false. The progress callback,
        /// database type, connection string, lock staleness, batch size and SQL logging flag all
        /// end up in GlobalVariables, where the other methods here read them.
        /// </summary>
        static public bool Initialize(PelvatraSIEM_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                // Stored before the switch so that the backend chosen here, and the backends
                // CheckObjectDB creates later, receive the same callback.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;

                COPIA_Interface IAuditSIEMParam;
                // Each case creates a fresh backend object. Only the database type and the values
                // it produces are kept; the object itself is not stored.
                switch (type)
                {
                    case PelvatraSIEM_DBType.SQLServer:
                        IAuditSIEMParam = new PelvatraSIEM_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    case PelvatraSIEM_DBType.SQLServerCompact:
                        IAuditSIEMParam = new PelvatraSIEM_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    case PelvatraSIEM_DBType.SQLite:
                        IAuditSIEMParam = new PelvatraSIEM_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    default:
                        // Returns before anything but the progress callback has been written, so
                        // the previous database type and connection string stay in place.
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                }

                // Recorded before the backend parses the JSON. The type therefore changes even
                // when the backend's Initialize later returns false.
                GlobalVariables.g_db_type = type;

                COPIA_InitExtra extra;
                // The backend writes the connection string straight into the global field through
                // the out parameter. It also returns optional extra settings parsed from the same
                // JSON.
                bool ret = IAuditSIEMParam.Initialize(Json, out GlobalVariables.g_connection_string, out extra);
                // The extra text is appended only on success, with a separating semicolon added
                // when needed. For example, "Server=a;Database=b" plus "Pooling=false" gives
                // "Server=a;Database=b;Pooling=false", and a string already ending in ";" gets no
                // second one.
                if (ret && !String.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                        GlobalVariables.g_connection_string += ";";
                    GlobalVariables.g_connection_string += connectionStringExtra;
                }

                // This block runs whether or not ret is true. Each value is applied only when
                // present, so an absent setting leaves its earlier global value unchanged, and
                // GetBatchUpdateSize still guards against a zero or negative batch size.
                if (extra != null)
                {
                    if (extra.lock_stale_minutes.HasValue)
                        GlobalVariables.g_lock_stale_minutes = extra.lock_stale_minutes.Value;
                    if (extra.batch_update_size.HasValue)
                        GlobalVariables.g_batch_update_size = extra.batch_update_size.Value;
                    if (extra.log_sql_to_console.HasValue)
                        GlobalVariables.g_sql_log = extra.log_sql_to_console.Value;
                }
                return ret;
            }
            catch (Exception ex)
            {
                // Any exception is logged at fatal level with the method name and stack trace, and
                // Initialize then reports failure through the final return false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Proves the stored connection string works by opening and closing a real connection. The
        /// out parameter is assigned before the try, so callers get the string to report even when
        /// the test fails.
        /// </summary>
        public static bool TestSqlBackend(out string connectionString)
        {
            connectionString = GlobalVariables.g_connection_string;
            try
            {
                using (var context = GetDbContext())
                {
                    // Open followed by Close is the whole test. Any failure here, or while
                    // creating the context, is swallowed by the bare catch and turned into false,
                    // and the using block disposes the context either way.
                    context.Database.Connection.Open();
                    context.Database.Connection.Close();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Tests the table or tables behind model type T through a backend built from the stored
        /// database type. The first failing table returns false, and an unmapped T throws. With
        /// bNoChildTable true, each parent type tests only its own table. With it false,
        /// ComplianceShareTable also tests SHARE_DACL, PolicyTable tests POLICY_PARAM, and
        /// PerfValueTable tests PERF_DAY_VALUE. Every other type tests a single table either way.
        /// </summary>
        public static bool CheckObjectDB<T>(bool bNoChildTable = false)
        {
            COPIA_Interface IAuditSIEMParam;
            // Repeats the backend choice from Initialize because no backend object is kept between
            // calls. If the stored type matches none of the three cases, the method logs an error
            // and returns false before any table is tested.
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraSIEM_DBType.SQLServer:
                    IAuditSIEMParam = new PelvatraSIEM_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case PelvatraSIEM_DBType.SQLServerCompact:
                    IAuditSIEMParam = new PelvatraSIEM_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case PelvatraSIEM_DBType.SQLite:
                    IAuditSIEMParam = new PelvatraSIEM_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                default:
                    string msg = String.Format("DAL library has not been initialized yet");
                    log.Error(msg);
                    return false;
            }

            // The configuration and runtime-statistics types test one table and ignore
            // bNoChildTable, so they are handled before any flag check.
            if (typeof(T) == typeof(ConfigTable))
            {
                return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_CONFIGURATION");
            }
            if (typeof(T) == typeof(SIEMCompleteRuntimeTable))
            {
                return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_RUNTIME_STAT");
            }


            // Each pair of blocks below follows one layout: the flag-true branch tests only the
            // type's own table, and the else branch handles the flag-false case. When the flag is
            // true and T does not match, control simply falls through to the next type.
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ArchiveRepositoryTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_ARCHIVE_REPOSITORY");
                }
            }
            else if (typeof(T) == typeof(ArchiveRepositoryTable))
            {
                // With the flag false, this type still has just one table, so the result matches
                // the flag-true branch.
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_ARCHIVE_REPOSITORY")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceLogArchiveTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_LOG_ARCHIVE");
                }
            }
            else if (typeof(T) == typeof(ComplianceLogArchiveTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_LOG_ARCHIVE")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceHotfixTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX");
                }
            }
            else if (typeof(T) == typeof(ComplianceHotfixTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_HOTFIX")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceMSITable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI");
                }
            }
            else if (typeof(T) == typeof(ComplianceMSITable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceShareAccessTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS");
                }
            }
            else if (typeof(T) == typeof(ComplianceShareAccessTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceShareTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE");
                }
            }
            else if (typeof(T) == typeof(ComplianceShareTable))
            {
                // Flag false: the share table and its DACL child table are both required. The
                // second test is skipped if the first fails.
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE")) return false;
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL")) return false;
                return true;
            }

            // The DACL table has its own type, which is tested the same way regardless of the
            // flag.
            if (typeof(T) == typeof(ShareDACLTable))
            {
                return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SHARE_DACL");
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceAccountManagementTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT");
                }
            }
            else if (typeof(T) == typeof(ComplianceAccountManagementTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceComputerManagementTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT");
                }
            }
            else if (typeof(T) == typeof(ComplianceComputerManagementTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceDSObjectTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT");
                }
            }
            else if (typeof(T) == typeof(ComplianceDSObjectTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT")) return false;
                return true;
            }


            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceFileSystemTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM");
                }
            }
            else if (typeof(T) == typeof(ComplianceFileSystemTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceGroupManagementTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT");
                }
            }
            else if (typeof(T) == typeof(ComplianceGroupManagementTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceHostSessionTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION");
                }
            }
            else if (typeof(T) == typeof(ComplianceHostSessionTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceKerberosAuthTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH");
                }
            }
            else if (typeof(T) == typeof(ComplianceKerberosAuthTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceLogonLogoffTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF");
                }
            }
            else if (typeof(T) == typeof(ComplianceLogonLogoffTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceNPSOperationTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION");
                }
            }
            else if (typeof(T) == typeof(ComplianceNPSOperationTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(CompliancePolicyChangeTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE");
                }
            }
            else if (typeof(T) == typeof(CompliancePolicyChangeTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceProcessEventTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT");
                }
            }
            else if (typeof(T) == typeof(ComplianceProcessEventTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceSystemEventTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT");
                }
            }
            else if (typeof(T) == typeof(ComplianceSystemEventTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT")) return false;
                return true;
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(ComplianceTaskEventTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT");
                }
            }
            else if (typeof(T) == typeof(ComplianceTaskEventTable))
            {
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT")) return false;
                return true;
            }


            if (bNoChildTable)
            {
                if (typeof(T) == typeof(PolicyTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_POLICY");
                }
            }
            else if (typeof(T) == typeof(PolicyTable))
            {
                // Flag false: the policy table and its parameter table must both pass, tested in
                // that order with an early return on failure.
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_POLICY")) return false;
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_POLICY_PARAM")) return false;
                return true;
            }

            // PolicyParamTable is checked directly whatever the flag, so a flag-true sweep can
            // reach the parameter table through this type.
            if (typeof(T) == typeof(PolicyParamTable))
            {
                return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_POLICY_PARAM");
            }

            if (bNoChildTable)
            {
                if (typeof(T) == typeof(PerfValueTable))
                {
                    return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_PERF_VALUE_MOTHER");
                }
            }
            else if (typeof(T) == typeof(PerfValueTable))
            {
                // Flag false: the performance value table and its per-day child table are both
                // tested, stopping at the first failure.
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_PERF_VALUE_MOTHER")) return false;
                if (!IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_PERF_DAY_VALUE")) return false;
                return true;
            }

            // The per-day table has its own type and is tested alone whatever the flag.
            if (typeof(T) == typeof(PerfDayValueTable))
            {
                return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_PERF_DAY_VALUE");
            }

            // The watermark table has no child and is tested alone.
            if (typeof(T) == typeof(WaterMarkTable))
            {
                return IAuditSIEMParam.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_SIEM_WATERMARK");
            }

            // Reached only when T matches none of the types above. This throws instead of
            // returning false, so callers outside a try see the exception; CheckDatabase catches
            // it and reports failure.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Checks every known table once by calling CheckObjectDB with bNoChildTable true for each
        /// model type, in a fixed order. Child tables are reached through their own types rather
        /// than through their parents. The first failure logs the offending type and returns false,
        /// and later types are not checked.
        /// </summary>
        static public bool CheckDatabase()
        {
            try
            {
                // Passing true everywhere keeps each table to a single test. Passing false here
                // would test the share DACL, policy parameter and per-day tables twice, once
                // through the parent and once through their own types.
                if (!CheckObjectDB<ConfigTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ConfigTable));
                    return false;
                }
                if (!CheckObjectDB<SIEMCompleteRuntimeTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(SIEMCompleteRuntimeTable));
                    return false;
                }
                if (!CheckObjectDB<ArchiveRepositoryTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ArchiveRepositoryTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceLogArchiveTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceLogArchiveTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceHotfixTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceHotfixTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceMSITable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceMSITable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceShareAccessTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceShareAccessTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceShareTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceShareTable));
                    return false;
                }
                // Listed separately because the flag-true call for ComplianceShareTable does not
                // test the DACL table.
                if (!CheckObjectDB<ShareDACLTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ShareDACLTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceAccountManagementTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceAccountManagementTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceComputerManagementTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceComputerManagementTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceDSObjectTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceDSObjectTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceFileSystemTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceFileSystemTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceGroupManagementTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceGroupManagementTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceHostSessionTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceHostSessionTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceKerberosAuthTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceKerberosAuthTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceLogonLogoffTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceLogonLogoffTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceNPSOperationTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceNPSOperationTable));
                    return false;
                }
                if (!CheckObjectDB<CompliancePolicyChangeTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(CompliancePolicyChangeTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceProcessEventTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceProcessEventTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceSystemEventTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceSystemEventTable));
                    return false;
                }
                if (!CheckObjectDB<ComplianceTaskEventTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(ComplianceTaskEventTable));
                    return false;
                }
                if (!CheckObjectDB<PolicyTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PolicyTable));
                    return false;
                }
                // Same reason: the flag-true call for PolicyTable skipped the parameter table.
                if (!CheckObjectDB<PolicyParamTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PolicyParamTable));
                    return false;
                }
                if (!CheckObjectDB<PerfValueTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfValueTable));
                    return false;
                }
                // Same reason: the flag-true call for PerfValueTable skipped the per-day table.
                if (!CheckObjectDB<PerfDayValueTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(PerfDayValueTable));
                    return false;
                }
                if (!CheckObjectDB<WaterMarkTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(WaterMarkTable));
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including the unknown-type exception from CheckObjectDB or a
                // backend error, is logged as fatal and the method falls through to return false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }
        #endregion

           }
}
