/*
 * Provides one set of static calls for reading and writing rule records on any of three database
 * backends. Initialize picks a backend helper by PelvatraOmegaWebDefender_DBType, has it turn a
 * JSON settings string into a connection string, and keeps the type, the connection string and
 * optional tuning values in GlobalVariables. Every later call reads those globals to build a
 * helper or an ObmeToContext of the matching flavour. The Get, Query, Add, Update and Delete
 * families branch on typeof(T) and all work on context.omegasdkrules, narrowing to a rule subtype
 * with OfType; each has one overload taking a caller-owned context and one that opens and disposes
 * its own through GetDbContext. Initialize therefore runs first: while g_db_type holds none of the
 * three handled values, these calls throw or return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using System.IO;
using System.Threading;

using Newtonsoft.Json;
using log4net;

using RalriTor;
using RalriTor.Helper;
using RalriTor.MSSQL;
using RalriTor.SCE;
using RalriTor.SQLITE;
using ObmeTo.Models;
using ObmeTo;
using NorlaNia;
using IxmeBex;
using RennoRa;

using ObmeToContext = ObmeTo.ObmeToContext;

using System.Data.SqlClient;

using GarroLia;
using DrareVel;
using System.Data;



namespace SyvaVia
{
    public static class PelvatraOmegaWebDefender_COPIA
    {
        /// <summary>
        /// Logger created for this class's type and shared by every static method for its error,
        /// warning and fatal reports, so all messages from this facade appear under one logger
        /// name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Callback used by Update. It receives the open context and one tracked entity and edits
        /// that entity in place. Update then refreshes the record header and checksum and calls
        /// SaveChanges, so the callback's edits are saved by Update.
        /// </summary>
        public delegate void ProcessData<T>(ObmeToContext context, T data) where T : class;

        #region Initialization
        /// <summary>
        /// Builds the JSON settings string that Initialize receives for the SQL Server backend. The
        /// parameters are copied into a SQLServerInitJson, the sqlmi text is mapped to a
        /// SQLMILogonOption, and the object is serialized as indented JSON.
        /// </summary>
        public static string GetSqlServerJson(
            string server, string database, string sqlmi,
            string logon, string password,
            Boolean trust_server_certificate, Boolean encrypt,
            Boolean? log_sql_to_console = null)
        {
            // The flags and the nullable logging switch are copied unchanged; only sqlmi needs
            // translation from free text to an enum value.
            var json = new SQLServerInitJson
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                TrustServerCertificate = trust_server_certificate,
                Encrypt = encrypt,
                log_sql_to_console = log_sql_to_console
            };

            // Null or empty sqlmi leaves the sqlmi member at whatever SQLServerInitJson starts
            // with; only a non-empty string chooses a logon option.
            if (!string.IsNullOrEmpty(sqlmi))
            {
                // The text is upper-cased before comparing, so "adpass", "AdPass" and "ADPASS" all
                // select ADPASS.
                if (sqlmi.ToUpper() == "ADPASS")
                {
                    json.sqlmi = SQLMILogonOption.ADPASS;
                }
                else if (sqlmi.ToUpper() == "ADINTEGRATE")
                {
                    // Likewise "adintegrate" in any letter case selects ADINTEGRATE.
                    json.sqlmi = SQLMILogonOption.ADINTEGRATE;
                }
                else
                {
                    // Any other non-empty text, for example "sql" or a misspelling such as
                    // "ADPAS", selects plain SQL Server logon instead of being rejected.
                    json.sqlmi = SQLMILogonOption.SQLSERVER;
                }
            }

            // NullValueHandling.Ignore drops null members, so when log_sql_to_console is left null
            // the emitted JSON has no such key at all rather than a null value.
            return JsonConvert.SerializeObject(json, Formatting.Indented,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
        /// <summary>
        /// Same pattern for the SQL Server Compact backend, where the only setting besides logging
        /// is the database path, stored in the database member.
        /// </summary>
        public static string GetSqlServerCompactJson(string path, Boolean? log_sql_to_console = null)
        {
            var json = new SQLServerCompactInitJson { database = path,
                log_sql_to_console = log_sql_to_console
            };

            // As for SQL Server, a null log_sql_to_console is left out of the output instead of
            // being written as null.
            return JsonConvert.SerializeObject(json, Formatting.Indented,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
        /// <summary>
        /// SQLite counterpart: the file path goes into the database member and the result is the
        /// indented JSON that Initialize receives for PelvatraOmegaWebDefender_DBType.SQLite.
        /// </summary>
        public static string GetSqliteJson(string path, Boolean? log_sql_to_console = null)
        {
            var json = new SQLiteInitJson { database = path,
                log_sql_to_console = log_sql_to_console
            };

            return JsonConvert.SerializeObject(json, Formatting.Indented,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
        /// <summary>
        /// Returns the configured batch size, falling back to 30 whenever the global is zero or
        /// negative. For example a stored 0 or -5 yields 30, while 50 yields 50. Initialize sets
        /// the global from the backend's batch_update_size extra when one is given.
        /// </summary>
        public static int GetBatchUpdateSize()
        {
            if (GlobalVariables.g_batch_update_size <= 0)
            {
                return 30;
            }
            return GlobalVariables.g_batch_update_size;
        }
        /// <summary>
        /// Returns the connection string built by Initialize, including any connectionStringExtra
        /// it appended.
        /// </summary>
        public static string GetConnectionString()
        {
            return GlobalVariables.g_connection_string;
        }
        /// <summary>
        /// Exposes the current backend as the integer value of its enum.
        /// </summary>
        public static int GetDBType()
        {
            return (int)GlobalVariables.g_db_type;
        }
        /// <summary>
        /// Selects and configures the backend. It stores the progress callback and the type in
        /// GlobalVariables, asks the backend helper to parse Json into the connection string and an
        /// optional COPIA_InitExtra, appends connectionStringExtra, and copies any extra settings
        /// into globals. It returns the helper's success flag; any exception is logged as fatal and
        /// reported as false.
        /// </summary>
        public static Boolean Initialize(PelvatraOmegaWebDefender_DBType type, String Json, String connectionStringExtra,
            UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                // The callback is kept globally because CheckObjectDB and ClearObjectDB later
                // build fresh backend helpers and hand each of them this same callback.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;

                COPIA_Interface copia;

                // The default label is written first but is still taken only for values that match
                // no case; an unknown type is logged and returns false with only the callback
                // global changed.
                switch (type)
                {
                    default:
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                    // Each case builds the helper for its backend with the stored callback; the
                    // helper is used only inside this call.
                    case PelvatraOmegaWebDefender_DBType.SQLServer: copia = new PelvatraOmegaWebDefender_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage); break;
                    case PelvatraOmegaWebDefender_DBType.SQLServerCompact: copia = new PelvatraOmegaWebDefender_SCE_COPIA(GlobalVariables.g_updateProgressMessage); break;
                    case PelvatraOmegaWebDefender_DBType.SQLite: copia = new BribeLiaWebDefender_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage); break;
                }

                // The type is recorded before the helper parses the JSON, so it stays set even
                // when parsing fails or throws; GetDbContext will then use this type with whatever
                // connection string the global holds.
                GlobalVariables.g_db_type = type;

                COPIA_InitExtra extra;
                // The helper writes the connection string straight into the global through the out
                // argument and also hands back the extra settings, which may be null.
                var f = copia.Initialize(Json, out GlobalVariables.g_connection_string, out extra);
                // The extra text is appended only after a successful parse and only when it is
                // non-empty, with a separating semicolon added if needed. For example
                // "Server=a;Database=b" plus "Pooling=false" gives
                // "Server=a;Database=b;Pooling=false", and a string already ending in ";" gets no
                // second one.
                if (f && !String.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                    {
                        GlobalVariables.g_connection_string += ";";
                    }
                    GlobalVariables.g_connection_string += connectionStringExtra;
                }
                // Extra settings are applied even when the helper reported failure, and each one
                // overwrites its global only when present, so a null member keeps the value left
                // by an earlier call.
                if (extra != null)
                {
                    if (extra.lock_stale_minutes != null)
                    {
                        // Minutes after which a held lock counts as abandoned; RequireLockHelper
                        // compares a lock's age against this value.
                        GlobalVariables.g_lock_stale_minutes = extra.lock_stale_minutes.Value;
                    }
                    if (extra.batch_update_size != null)
                    {
                        // Read back through GetBatchUpdateSize, which replaces a value of zero or
                        // less with 30.
                        GlobalVariables.g_batch_update_size = extra.batch_update_size.Value;
                    }
                    if (extra.log_sql_to_console != null)
                    {
                        // Passed to every ObmeToContext constructed later as its SQL logging
                        // switch.
                        GlobalVariables.g_sql_log = extra.log_sql_to_console.Value;
                    }
                }
                return f;
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and then its stack trace, after
                // which control falls through to the final return false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// Checks that the configured backend can be reached by opening and closing one connection
        /// through a new context. The out parameter is filled from the global before the attempt,
        /// so the caller can show which connection string was tried even on failure. Any exception,
        /// including the not-initialized one from GetDbContext, is swallowed without logging and
        /// turns into false.
        /// </summary>
        public static Boolean TestSqlBackend(out string connectionString)
        {
            connectionString = GlobalVariables.g_connection_string;
            try
            {
                using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext())
                {
                    // Only the connection is opened; no query is run, so a reachable server with
                    // missing tables still passes here, and CheckDatabase is the call that looks
                    // at tables.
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
        /// Checks that backing tables exist for the current backend by calling TestSqlTable on a
        /// fresh helper. With bNoChildTable false, T is ignored and all four rule tables must pass.
        /// With bNoChildTable true, only the table that matches T is tested, and a T other than the
        /// four listed types throws MyUserException. An uninitialized backend is logged and returns
        /// false instead of throwing.
        /// </summary>
        public static Boolean CheckObjectDB<T>(Boolean bNoChildTable = false)
        {
            COPIA_Interface copia;
            // A new helper is built on every call from the stored type and callback; nothing is
            // cached between calls.
            switch (GlobalVariables.g_db_type)
            {
                default:
                    log.Error("DAL library has not been initialized yet");
                    return false;
                case PelvatraOmegaWebDefender_DBType.SQLServer: copia = new PelvatraOmegaWebDefender_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage); break;
                case PelvatraOmegaWebDefender_DBType.SQLServerCompact: copia = new PelvatraOmegaWebDefender_SCE_COPIA(GlobalVariables.g_updateProgressMessage); break;
                case PelvatraOmegaWebDefender_DBType.SQLite: copia = new BribeLiaWebDefender_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage); break;
            }

            // When T is the base rule type the single rule table answers the check; for any other
            // T control falls past this block into the per-type checks below.
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(OmegaSDKRuleTable))
                {
                    return copia.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                }
            }
            else
            {
                // Tables are tested in a fixed order and the first missing one ends the check with
                // false, so later tables are not tested once one fails.
                if (!copia.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE")) return false;
                if (!copia.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE")) return false;
                if (!copia.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER")) return false;
                if (!copia.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM")) return false;
                return true;
            }

            // Reached only in single-table mode, because the other branch has already returned
            // true or false.
            if (typeof(T) == typeof(OmegaSDKRuleOneServiceTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE");
            }

            if (typeof(T) == typeof(OmegaSDKRuleOneCounterTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER");
            }

            if (typeof(T) == typeof(OmegaSDKRulePSParamTable))
            {
                return copia.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM");
            }

            // Thrown in single-table mode for any T without a table mapping here, for example a
            // rule subtype such as OmegaSDKRulePSTable.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Runs CheckObjectDB in single-table mode for the four table types in a fixed order,
        /// logging the type that failed and returning false at the first failure. An exception from
        /// any check is logged as fatal and also yields false.
        /// </summary>
        public static Boolean CheckDatabase()
        {
            try
            {
                // Single-table mode is used so each step tests exactly one table and the log names
                // the type whose table failed.
                if (!CheckObjectDB<OmegaSDKRuleTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRuleTable));
                    return false;
                }
                if (!CheckObjectDB<OmegaSDKRuleOneServiceTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRuleOneServiceTable));
                    return false;
                }
                if (!CheckObjectDB<OmegaSDKRuleOneCounterTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRuleOneCounterTable));
                    return false;
                }
                if (!CheckObjectDB<OmegaSDKRulePSParamTable>(true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSDKRulePSParamTable));
                    return false;
                }
                // True only after all four tables passed.
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// Empties a table on the current backend through a fresh helper. Every accepted T, the
        /// base rule type and each rule subtype, passes the same "VALNEVO_OMEGA_WEBDEFENDER_RULE"
        /// table, which fits the way Query reads every subtype from the one omegasdkrules set. The
        /// three child table types are not accepted and throw. Unlike CheckObjectDB, an
        /// uninitialized backend throws here instead of returning false.
        /// </summary>
        public static void ClearObjectDB<T>()
        {
            COPIA_Interface copia;
            switch (GlobalVariables.g_db_type)
            {
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
                case PelvatraOmegaWebDefender_DBType.SQLServer: copia = new PelvatraOmegaWebDefender_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage); break;
                case PelvatraOmegaWebDefender_DBType.SQLServerCompact: copia = new PelvatraOmegaWebDefender_SCE_COPIA(GlobalVariables.g_updateProgressMessage); break;
                case PelvatraOmegaWebDefender_DBType.SQLite: copia = new BribeLiaWebDefender_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage); break;
            }

            // Each check below passes the identical table name and flag; only the accepted type
            // differs between them.
            if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRulePerfTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleWebsiteAvailabilityTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleWebsiteResponseTimeTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleWebsiteReliabilityTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleEmailPerformanceTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleFTPSiteTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleWebSessionTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRulePSTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteAvailabilityTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteResponseTimeTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteErrorCodeCheckTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleIISApplicationPoolAvailabilityTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCPUUsageTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCountTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessStatusTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleServerUptimeTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleIdleWorkersTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleBusyWorkersTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleTotalAccessTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleRequestPerSecondTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            if (typeof(T) == typeof(OmegaSDKRuleBytesPerSecondTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            // The base type is tested after all subtypes, but the typeof comparisons are exact, so
            // the order does not change which branch runs.
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                copia.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_WEBDEFENDER_RULE", false);
                return;
            }

            // Reached for the OneService, OneCounter and PSParam table types as well as any
            // unrelated type; nothing is cleared in that case.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Fetches the current UTC time, from the database server when the backend is SQL Server.
        /// SqlUtc is first set from the local clock, so it still holds a usable value whenever
        /// false is returned. Other backends keep the local value and return true. On SQL Server,
        /// if the query yields no row the method falls through to false, and any exception is
        /// logged as fatal and also gives false.
        /// </summary>
        public static Boolean GetSqlServerUtcHelper(out DateTime SqlUtc)
        {
            SqlUtc = DateTime.UtcNow;

            try
            {
                if ((int)GlobalVariables.g_db_type == (int)PelvatraOmegaWebDefender_DBType.SQLServer)
                {
                    // The SQL Server context is built directly rather than through GetDbContext,
                    // so no audit user is attached; it lives only for this query.
                    using (ObmeToContext context = new NorlaNia.ObmeToContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
                    {
                        // SqlQuery runs when enumerated; returning inside the loop takes the first
                        // row and lets the using block dispose the context.
                        foreach (var q in context.Database.SqlQuery<DateTime>("select GETUTCDATE();"))
                        {
                            SqlUtc = q;
                            return true;
                        }
                    }
                }
                else
                {
                    // SQL Server Compact and SQLite report success with the local UtcNow already
                    // stored in SqlUtc.
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Creates the context class that matches g_db_type from the shared connection string and
        /// SQL log switch. The three context types come from different namespaces but are all
        /// handled as ObmeToContext. The caller owns the returned context and must dispose it; the
        /// wrapper overloads in this class do so with using. An uninitialized backend throws
        /// MyUserException.
        /// </summary>
        public static ObmeToContext GetDbContext(DbAuditUser auditUser = null)
        {
            ObmeToContext context;

            switch (GlobalVariables.g_db_type)
            {
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
                case PelvatraOmegaWebDefender_DBType.SQLServer: context = new NorlaNia.ObmeToContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log); break;
                case PelvatraOmegaWebDefender_DBType.SQLServerCompact: context = new IxmeBex.ObmeToContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log); break;
                case PelvatraOmegaWebDefender_DBType.SQLite: context = new RennoRa.ObmeToContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log); break;
            }
            // Set after construction so each backend's context gets the same audit user, which may
            // be null.
            context.auditUser = auditUser;
            return context;
        }


        #endregion

        /// <summary>
        /// Decides whether the current process may take a lock record, without changing it. The
        /// lock is available when it has no status or is FREE, when it already belongs to this
        /// process, when its lock time is missing, or when it is older than g_lock_stale_minutes.
        /// </summary>
        private static RalriTor.Helper.LockOperationStatus RequireLockHelper(RalriTor.Helper.STLock lck)
        {
            if (!lck.status.HasValue || lck.status == LockStatus.LOCK_STATUS_FREE)
            {
                //not locked
                return RalriTor.Helper.LockOperationStatus.GOT_LOCK;
            }
            else
            {
                // Ownership means user, machine, domain and process id all match this process; the
                // thread id is not compared, so any thread of the same process counts as the
                // owner, which makes the lock re-entrant.
                if (lck.user == Environment.UserName &&
                    lck.machine == Environment.MachineName &&
                    lck.domain == Environment.UserDomainName &&
                    lck.process_id == System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    //mine
                    return RalriTor.Helper.LockOperationStatus.GOT_LOCK;
                }
                // A held lock with no recorded time cannot be aged, so it is treated as available.
                if (!lck.lock_time_utc.HasValue)
                {
                    //lock is incomplete
                    return RalriTor.Helper.LockOperationStatus.GOT_LOCK;
                }
                var timespan = DateTime.UtcNow - lck.lock_time_utc.Value;
                // The comparison is strict. With a limit of 30, a lock taken 45 minutes ago gives
                // 45 > 30 and is granted, while one exactly 30 minutes old is still refused. Both
                // times are UTC, so the local time zone of either machine does not matter.
                if (timespan.TotalMinutes > GlobalVariables.g_lock_stale_minutes)
                {
                    return RalriTor.Helper.LockOperationStatus.GOT_LOCK;
                }
                return RalriTor.Helper.LockOperationStatus.LOCK_NOT_AVAILABLE;
            }
        }
        /// <summary>
        /// Claims a lock record for the current process. It asks RequireLockHelper, throws
        /// MyUserException naming the holder and UTC lock time when the lock is not available, and
        /// otherwise overwrites the identity fields with this user, machine, domain, entry module,
        /// process, thread and the current UTC time. Only the object in memory changes; the caller
        /// saves it through its context for other processes to see the lock.
        /// </summary>
        private static RalriTor.Helper.LockOperationStatus RequireLock(RalriTor.Helper.STLock lck)
        {
            var status = RequireLockHelper(lck);
            if (status == RalriTor.Helper.LockOperationStatus.LOCK_NOT_AVAILABLE)
            {
                // The holder's lock time can be formatted here because the helper refuses a lock
                // only after confirming lock_time_utc has a value.
                throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})",
                    lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            }
            else if (status == RalriTor.Helper.LockOperationStatus.STOLE_LOCK)
            {
                // A status reporting a taken-over lock is logged as a warning with the previous
                // holder's details, and the lock is then claimed as usual.
                log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})",
                     lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
            }
            // The fields are written only after the checks, so a refused lock leaves the record
            // untouched.
            lck.status = RalriTor.Helper.LockStatus.LOCK_STATUS_HELD;
            lck.component = GlobalVariables.g_lock_component_type;
            lck.user_type = GlobalVariables.g_lock_user_type;
            lck.user = Environment.UserName;
            lck.machine = Environment.MachineName;
            lck.domain = Environment.UserDomainName;
            // Stores only the file name of the entry assembly, not its full path.
            lck.module = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            lck.process_id = System.Diagnostics.Process.GetCurrentProcess().Id;
            lck.thread_id = Thread.CurrentThread.ManagedThreadId;
            lck.lock_time_utc = DateTime.UtcNow;
            return status;
        }

        /// <summary>
        /// Returns the first rule matching the predicate from the given context, or null when none
        /// matches. Only OmegaSDKRuleTable is handled; the cast of pr succeeds because T is that
        /// type in this branch, and any other T throws. Rules carry no lock, so asking for one
        /// throws, but only once a match has been found.
        /// </summary>
        public static T Get<T>(
            ObmeToContext context,
            Expression<Func<T, bool>> pr, Boolean requireLock = false) where T : class
        {
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                var l = context.omegasdkrules.Where(pr2).FirstOrDefault();

                // A missing row returns null before the lock test, so requireLock true with no
                // match returns null instead of throwing.
                if (l is null) return null;
                if (requireLock)
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(OmegaSDKRuleTable));
                }
                return l as T;
            }
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Convenience form that opens its own context; the entity is returned after that context
        /// is disposed, so later edits to it are not tracked by any context.
        /// </summary>
        public static T Get<T>(
            Expression<Func<T, bool>> pr, Boolean requireLock = false) where T : class
        {
            using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            {
                return PelvatraOmegaWebDefender_COPIA.Get<T>(context, pr, requireLock);
            }
        }

        /// <summary>
        /// Releases a lock record held by this process. It returns false when the lock is not held,
        /// and sets it FREE and returns true when user, machine, domain and process id match the
        /// current process. A lock held by anyone else throws MyUserException reporting who now
        /// owns it. Like RequireLock, it changes the object only in memory.
        /// </summary>
        private static Boolean FreeLock(RalriTor.Helper.STLock lck)
        {
            if (!lck.status.HasValue || lck.status == LockStatus.LOCK_STATUS_FREE)
            {
                //not locked
                return false;
            }
            else
            {
                if (lck.user == Environment.UserName &&
                    lck.machine == Environment.MachineName &&
                    lck.domain == Environment.UserDomainName &&
                    lck.process_id == System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    //mine
                    lck.status = LockStatus.LOCK_STATUS_FREE;
                    return true;
                }
            }
            throw new MyUserException("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})",
                     lck.domain, lck.user, lck.machine, lck.lock_time_utc.Value.ToString("dd MMM yyyy HH:mm:ss"));
        }
        /// <summary>
        /// Every path ends in MyUserException: the base rule type reports that it has no lock, and
        /// any other T is unknown. The context is opened first, so an uninitialized backend fails
        /// there with its own exception.
        /// </summary>
        public static void ReleaseLock<T>(Expression<Func<T, bool>> pr) where T : class
        {
            using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            {
                if (typeof(T) == typeof(OmegaSDKRuleTable))
                {
                    throw new MyUserException("Object does not support lock:{0}", typeof(OmegaSDKRuleTable));
                }
            }
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Loads rules from the given context into a list: all rows when pr is null, otherwise
        /// those matching it. Only OmegaSDKRuleTable is accepted. The List&lt;OmegaSDKRuleTable&gt;
        /// is returned through an as-cast to ICollection&lt;T&gt;, which succeeds because T is that
        /// same type.
        /// </summary>
        public static ICollection<T> Query<T>(
            ObmeToContext context,
            Expression<Func<T, bool>> pr = null) where T : class
        {
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                if (pr == null)
                {
                    // ToList reads every row into memory at once, so a null predicate on a large
                    // table loads the whole table.
                    return context.omegasdkrules.ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.Where(pr2).ToList() as ICollection<T>;
            }
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Opens a context, runs the query and disposes the context; ToList has already read every
        /// row, so the returned collection is complete after disposal.
        /// </summary>
        public static ICollection<T> Query<T>(
            Expression<Func<T, bool>> pr = null) where T : class
        {
            using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            {
                return PelvatraOmegaWebDefender_COPIA.Query<T>(context, pr);
            }
        }

        /// <summary>
        /// Query for the base type or any rule subtype stored in omegasdkrules, with T choosing the
        /// subtype and TBase typing the predicate. The predicate is cast to an expression over
        /// OmegaSDKRuleTable, so it has to be written for that type; with any other TBase the cast
        /// gives null, which Where does not accept. A null predicate returns every row of the
        /// chosen type.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(
            ObmeToContext context,
            Expression<Func<TBase, bool>> pr = null) where T : class
        {
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                if (pr == null)
                {
                    // Base type with no predicate: every rule row, of whatever subtype, comes back
                    // in one list.
                    return context.omegasdkrules.ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.Where(pr2).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
            {
                if (pr == null)
                {
                    // OfType becomes a type filter in the query, so only rows of this subtype or
                    // of types derived from it are returned.
                    return context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Where with a predicate over OmegaSDKRuleTable widens the query back to the base
                // element type, so the second OfType restores the subtype; without it ToList would
                // build a List<OmegaSDKRuleTable> and the as-cast to ICollection<T> would give
                // null.
                return context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().Where(pr2).OfType<OmegaSDKRuleServiceTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRulePerfTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Same three steps for OmegaSDKRulePerfTable: narrow, filter with the base-type
                // predicate, then narrow again so the list has the subtype element type.
                return context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().Where(pr2).OfType<OmegaSDKRulePerfTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteAvailabilityTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleWebsiteAvailabilityTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleWebsiteAvailabilityTable>().Where(pr2).OfType<OmegaSDKRuleWebsiteAvailabilityTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteResponseTimeTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleWebsiteResponseTimeTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleWebsiteResponseTimeTable>().Where(pr2).OfType<OmegaSDKRuleWebsiteResponseTimeTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteReliabilityTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleWebsiteReliabilityTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleWebsiteReliabilityTable>().Where(pr2).OfType<OmegaSDKRuleWebsiteReliabilityTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleEmailPerformanceTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleEmailPerformanceTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleEmailPerformanceTable>().Where(pr2).OfType<OmegaSDKRuleEmailPerformanceTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleFTPSiteTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleFTPSiteTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleFTPSiteTable>().Where(pr2).OfType<OmegaSDKRuleFTPSiteTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebSessionTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleWebSessionTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleWebSessionTable>().Where(pr2).OfType<OmegaSDKRuleWebSessionTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRulePSTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(pr2).OfType<OmegaSDKRulePSTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteAvailabilityTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteAvailabilityTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Same pattern for OmegaSDKRuleIISWebsiteAvailabilityTable; the first OfType keeps
                // the filter inside the query, the second fixes the list's element type.
                return context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteAvailabilityTable>().Where(pr2).OfType<OmegaSDKRuleIISWebsiteAvailabilityTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteResponseTimeTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteResponseTimeTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteResponseTimeTable>().Where(pr2).OfType<OmegaSDKRuleIISWebsiteResponseTimeTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteErrorCodeCheckTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().Where(pr2).OfType<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISApplicationPoolAvailabilityTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleIISApplicationPoolAvailabilityTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleIISApplicationPoolAvailabilityTable>().Where(pr2).OfType<OmegaSDKRuleIISApplicationPoolAvailabilityTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCPUUsageTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Where(pr2).OfType<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCountTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessCountTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessCountTable>().Where(pr2).OfType<OmegaSDKRuleIISWorkerProcessCountTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessStatusTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessStatusTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Same narrowing and filtering for OmegaSDKRuleIISWorkerProcessStatusTable; a
                // predicate over any type other than OmegaSDKRuleTable would not survive the cast
                // above.
                return context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessStatusTable>().Where(pr2).OfType<OmegaSDKRuleIISWorkerProcessStatusTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleServerUptimeTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleServerUptimeTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleServerUptimeTable>().Where(pr2).OfType<OmegaSDKRuleServerUptimeTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIdleWorkersTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleIdleWorkersTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleIdleWorkersTable>().Where(pr2).OfType<OmegaSDKRuleIdleWorkersTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleBusyWorkersTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleBusyWorkersTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleBusyWorkersTable>().Where(pr2).OfType<OmegaSDKRuleBusyWorkersTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleTotalAccessTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleTotalAccessTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleTotalAccessTable>().Where(pr2).OfType<OmegaSDKRuleTotalAccessTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleRequestPerSecondTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleRequestPerSecondTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                return context.omegasdkrules.OfType<OmegaSDKRuleRequestPerSecondTable>().Where(pr2).OfType<OmegaSDKRuleRequestPerSecondTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSDKRuleBytesPerSecondTable))
            {
                if (pr == null)
                {
                    return context.omegasdkrules.OfType<OmegaSDKRuleBytesPerSecondTable>().ToList() as ICollection<T>;
                }
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Last subtype branch; each branch returns its own list, so at most one of them
                // runs per call.
                return context.omegasdkrules.OfType<OmegaSDKRuleBytesPerSecondTable>().Where(pr2).OfType<OmegaSDKRuleBytesPerSecondTable>().ToList() as ICollection<T>;
            }
            // Any T not listed, including the three child table types, ends here without reading
            // anything.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Context-owning form of the two-type query; the list is fully read before the context is
        /// disposed.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(
            Expression<Func<TBase, bool>> pr = null) where T : class
        {
            using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            {
                return PelvatraOmegaWebDefender_COPIA.Query<T, TBase>(context, pr);
            }
        }

        /// <summary>
        /// Inserts one rule of a concrete subtype and saves at once, returning the row count from
        /// SaveChanges. Each branch gives the object a new uuid, initializes its record header as a
        /// new record with the audit user, stores the checksum, and only then adds and saves. The
        /// base OmegaSDKRuleTable and the child table types are not accepted and throw
        /// MyUserException.
        /// </summary>
        public static int Add<T>(ObmeToContext context, T data, DbAuditUser auditUser = null)
        {
            if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
            {
                var o = data as OmegaSDKRuleServiceTable;
                // A fresh Guid replaces any uuid the caller set, so adding two objects with equal
                // data still gives two different uuids.
                o.uuid = System.Guid.NewGuid();
                // The header is set before the checksum, and calculateCheckSum runs last, so
                // whatever fields it reads already hold their final values.
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                // The subtype object goes into the shared omegasdkrules set, the same set Query
                // later narrows with OfType.
                context.omegasdkrules.Add(o);
                // SaveChanges writes everything pending in the context, so with a caller-supplied
                // context other tracked changes are saved together with this row.
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRulePerfTable))
            {
                var o = data as OmegaSDKRulePerfTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteAvailabilityTable))
            {
                var o = data as OmegaSDKRuleWebsiteAvailabilityTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteResponseTimeTable))
            {
                var o = data as OmegaSDKRuleWebsiteResponseTimeTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteReliabilityTable))
            {
                var o = data as OmegaSDKRuleWebsiteReliabilityTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleEmailPerformanceTable))
            {
                var o = data as OmegaSDKRuleEmailPerformanceTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleFTPSiteTable))
            {
                var o = data as OmegaSDKRuleFTPSiteTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebSessionTable))
            {
                var o = data as OmegaSDKRuleWebSessionTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRulePSTable))
            {
                var o = data as OmegaSDKRulePSTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteAvailabilityTable))
            {
                var o = data as OmegaSDKRuleIISWebsiteAvailabilityTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteResponseTimeTable))
            {
                var o = data as OmegaSDKRuleIISWebsiteResponseTimeTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteErrorCodeCheckTable))
            {
                var o = data as OmegaSDKRuleIISWebsiteErrorCodeCheckTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISApplicationPoolAvailabilityTable))
            {
                var o = data as OmegaSDKRuleIISApplicationPoolAvailabilityTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCPUUsageTable))
            {
                // Same insert sequence for OmegaSDKRuleIISWorkerProcessCPUUsageTable: new uuid,
                // header, checksum, add, save.
                var o = data as OmegaSDKRuleIISWorkerProcessCPUUsageTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCountTable))
            {
                var o = data as OmegaSDKRuleIISWorkerProcessCountTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessStatusTable))
            {
                var o = data as OmegaSDKRuleIISWorkerProcessStatusTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleServerUptimeTable))
            {
                var o = data as OmegaSDKRuleServerUptimeTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIdleWorkersTable))
            {
                var o = data as OmegaSDKRuleIdleWorkersTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleBusyWorkersTable))
            {
                var o = data as OmegaSDKRuleBusyWorkersTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleTotalAccessTable))
            {
                var o = data as OmegaSDKRuleTotalAccessTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleRequestPerSecondTable))
            {
                var o = data as OmegaSDKRuleRequestPerSecondTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleBytesPerSecondTable))
            {
                // Last subtype branch; like the others it returns right after its own save.
                var o = data as OmegaSDKRuleBytesPerSecondTable;
                o.uuid = System.Guid.NewGuid();
                o.record_header.Initialize(true, auditUser, false);
                o.record_header.md5_checksum = o.calculateCheckSum();
                context.omegasdkrules.Add(o);
                return context.SaveChanges();
            }
            // Reached for OmegaSDKRuleTable itself, the child table types and anything else; no
            // row is added then.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Opens a context carrying the audit user, passes the same audit user on for the record
        /// header, and disposes the context after the save.
        /// </summary>
        public static int Add<T>(T data, DbAuditUser auditUser = null)
        {
            using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext(auditUser))
            {
                return PelvatraOmegaWebDefender_COPIA.Add<T>(context, data, auditUser);
            }
        }

        /// <summary>
        /// Edits every row matching the predicate. Rows are read into a list first; then for each
        /// row func edits it, the record header is refreshed as an update with the audit user and
        /// bNoUpdateMTime, the checksum is recomputed and SaveChanges runs. The result is the sum
        /// of the per-row counts, so three matching rows that each save one row give 3, and no
        /// match gives 0. Because each row is saved separately, a failure partway leaves earlier
        /// rows already saved.
        /// </summary>
        public static int Update<T, TBase>(
            ObmeToContext context, ProcessData<T> func,
            Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, Boolean bNoUpdateMTime = false) where T : class where TBase : class
        {
            int total_affected = 0;
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // ToList reads all matches first, so SaveChanges inside the loop runs with no
                // query still reading from the connection.
                foreach (var q in context.omegasdkrules.Where(pr2).ToList())
                {
                    // func runs before the header and checksum are set, so the new checksum
                    // reflects the callback's edits.
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // In the base-type branch the row's runtime type picks which checksum method
                    // runs; the first matching is-test wins, and a row of none of these types
                    // keeps its previous checksum.
                    if (q is OmegaSDKRuleServiceTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleServiceTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRulePerfTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRulePerfTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleWebsiteAvailabilityTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleWebsiteAvailabilityTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleWebsiteResponseTimeTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleWebsiteResponseTimeTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleWebsiteReliabilityTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleWebsiteReliabilityTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleEmailPerformanceTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleEmailPerformanceTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleFTPSiteTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleFTPSiteTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleWebSessionTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleWebSessionTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRulePSTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRulePSTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleIISWebsiteAvailabilityTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleIISWebsiteAvailabilityTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleIISWebsiteResponseTimeTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleIISWebsiteResponseTimeTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleIISWebsiteErrorCodeCheckTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleIISWebsiteErrorCodeCheckTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleIISApplicationPoolAvailabilityTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleIISApplicationPoolAvailabilityTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleIISWorkerProcessCPUUsageTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleIISWorkerProcessCPUUsageTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleIISWorkerProcessCountTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleIISWorkerProcessCountTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleIISWorkerProcessStatusTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleIISWorkerProcessStatusTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleServerUptimeTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleServerUptimeTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleIdleWorkersTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleIdleWorkersTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleBusyWorkersTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleBusyWorkersTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleTotalAccessTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleTotalAccessTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleRequestPerSecondTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleRequestPerSecondTable).calculateCheckSum();
                    }
                    else if (q is OmegaSDKRuleBytesPerSecondTable)
                    {
                        q.record_header.md5_checksum = (q as OmegaSDKRuleBytesPerSecondTable).calculateCheckSum();
                    }
                    // One SaveChanges per row; anything else pending in the context is saved along
                    // with the first row.
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            // Subtype branches follow the same per-row sequence on rows narrowed with OfType; the
            // predicate still has to be an expression over OmegaSDKRuleTable.
            if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Where with the base-type predicate makes the list elements OmegaSDKRuleTable,
                // which is why the checksum line below casts q back to the subtype.
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().Where(pr2).ToList())
                {
                    // q as T yields the subtype instance, since every row here passed the OfType
                    // filter for that subtype.
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleServiceTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRulePerfTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRulePerfTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteAvailabilityTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleWebsiteAvailabilityTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleWebsiteAvailabilityTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteResponseTimeTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleWebsiteResponseTimeTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleWebsiteResponseTimeTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteReliabilityTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleWebsiteReliabilityTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleWebsiteReliabilityTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleEmailPerformanceTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleEmailPerformanceTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleEmailPerformanceTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleFTPSiteTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleFTPSiteTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleFTPSiteTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebSessionTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleWebSessionTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleWebSessionTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRulePSTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRulePSTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteAvailabilityTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Same per-row update for OmegaSDKRuleIISWebsiteAvailabilityTable: callback,
                // header, checksum, save.
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteAvailabilityTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleIISWebsiteAvailabilityTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteResponseTimeTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteResponseTimeTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleIISWebsiteResponseTimeTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteErrorCodeCheckTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleIISWebsiteErrorCodeCheckTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISApplicationPoolAvailabilityTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISApplicationPoolAvailabilityTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleIISApplicationPoolAvailabilityTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCPUUsageTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleIISWorkerProcessCPUUsageTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCountTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessCountTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleIISWorkerProcessCountTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessStatusTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessStatusTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleIISWorkerProcessStatusTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleServerUptimeTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Same sequence for OmegaSDKRuleServerUptimeTable; total_affected grows by each
                // row's save count.
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleServerUptimeTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleServerUptimeTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleIdleWorkersTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIdleWorkersTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleIdleWorkersTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleBusyWorkersTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleBusyWorkersTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleBusyWorkersTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleTotalAccessTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleTotalAccessTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleTotalAccessTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleRequestPerSecondTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleRequestPerSecondTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleRequestPerSecondTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            if (typeof(T) == typeof(OmegaSDKRuleBytesPerSecondTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Last subtype branch; its loop and count work exactly like the ones above.
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleBytesPerSecondTable>().Where(pr2).ToList())
                {
                    func(context, q as T);
                    q.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    q.record_header.md5_checksum = (q as OmegaSDKRuleBytesPerSecondTable).calculateCheckSum();
                    total_affected += context.SaveChanges();
                }
                return total_affected;
            }
            // No rows are touched for a type not listed here.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Opens a context carrying the audit user, runs the update in it and disposes it; the type
        /// arguments of the inner call are inferred from func and pr.
        /// </summary>
        public static int Update<T, TBase>(
            ProcessData<T> func,
            Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, Boolean bNoUpdateMTime = false) where T : class where TBase : class
        {
            using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext(auditUser))
            {
                return PelvatraOmegaWebDefender_COPIA.Update(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }
        /// <summary>
        /// Uses T as both the entity type and the predicate type of the two-type overload.
        /// </summary>
        public static int Update<T>(ObmeToContext context, ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, Boolean bNoUpdateMTime = false) where T : class
        {
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }
        /// <summary>
        /// Context-owning form of the one-type update, forwarding with T in both type positions.
        /// </summary>
        public static int Update<T>(ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, Boolean bNoUpdateMTime = false) where T : class
        {
            return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Deletes every row matching the predicate. Matching rows are read into a list, each is
        /// marked Deleted, and a single SaveChanges removes them together and returns its count, so
        /// no match returns 0. The base-type branch deletes matching rows of every subtype, while
        /// subtype branches narrow with OfType first. As elsewhere, the predicate has to be an
        /// expression over OmegaSDKRuleTable.
        /// </summary>
        public static int Delete<T, TBase>(ObmeToContext context, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
        {
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.Where(pr2).ToList())
                {
                    // Setting the entry state marks the row for deletion without removing it yet;
                    // nothing reaches the database until the SaveChanges below.
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                // One SaveChanges per call, unlike Update's per-row saves, so all deletes of the
                // call are sent together.
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRulePerfTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteAvailabilityTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleWebsiteAvailabilityTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteResponseTimeTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleWebsiteResponseTimeTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebsiteReliabilityTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleWebsiteReliabilityTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleEmailPerformanceTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleEmailPerformanceTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleFTPSiteTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Same delete sequence for OmegaSDKRuleFTPSiteTable: narrow, filter, mark each
                // row, save once.
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleFTPSiteTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleWebSessionTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleWebSessionTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRulePSTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteAvailabilityTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteAvailabilityTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteResponseTimeTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteResponseTimeTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWebsiteErrorCodeCheckTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISApplicationPoolAvailabilityTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISApplicationPoolAvailabilityTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCPUUsageTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessCPUUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessCountTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessCountTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIISWorkerProcessStatusTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIISWorkerProcessStatusTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleServerUptimeTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // Same sequence for OmegaSDKRuleServerUptimeTable; rows of other subtypes are not
                // touched even if they match the predicate.
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleServerUptimeTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleIdleWorkersTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleIdleWorkersTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleBusyWorkersTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleBusyWorkersTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleTotalAccessTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleTotalAccessTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleRequestPerSecondTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleRequestPerSecondTable>().Where(pr2).ToList())
                {
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            if (typeof(T) == typeof(OmegaSDKRuleBytesPerSecondTable))
            {
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var q in context.omegasdkrules.OfType<OmegaSDKRuleBytesPerSecondTable>().Where(pr2).ToList())
                {
                    // Last subtype branch; its single save returns the number of rows removed.
                    context.Entry(q).State = System.Data.Entity.EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // Any other T, including the child table types, throws and deletes nothing.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
        /// <summary>
        /// Context-owning delete; the audit user is attached to the new context, which is disposed
        /// once the save returns.
        /// </summary>
        public static int Delete<T, TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
        {
            using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext(auditUser))
            {
                return PelvatraOmegaWebDefender_COPIA.Delete<T, TBase>(context, pr, auditUser);
            }
        }

        /// <summary>
        /// Forwards with T in both type positions of the two-type delete.
        /// </summary>
        public static int Delete<T>(ObmeToContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(context, pr, auditUser);
        }
        /// <summary>
        /// Context-owning one-type delete, forwarding with T in both type positions.
        /// </summary>
        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(pr, auditUser);
        }
    };
}
