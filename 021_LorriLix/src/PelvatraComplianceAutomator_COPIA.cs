/*
 * Sets up and hands out the product's data back end. Initialize picks one of three back ends by
 * type and stores the type, connection string, progress callback and optional settings in
 * GlobalVariables. CheckDatabase and GetDbContext later read those globals to build a matching
 * back-end object or context, so they depend on Initialize having run. The Get...Json helpers
 * build the JSON text that a back end's Initialize parses.
 */
using System;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using DrareVel;
using GarroLia;
using RalriTor;
using RalriTor.SCE;
using RalriTor.SQLITE;
using RalriTor.MSSQL;
using GarteTra;

namespace LorriLix
{
    /// <summary>
    /// Data layer of the Compliance Automator product: picks the back end (SQL Server, SQL Server Compact or SQLite),
    /// checks its tables and hands out the product's database context.
    /// </summary>
    public static partial class PelvatraComplianceAutomator_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Tables that CheckDatabase tests, in this order. The first failure stops the check, so
        /// the rule table is always tested first.
        /// </summary>
        static readonly string[] sqlTables = { "VALNEVO_OMEGA_COMPLIANCE_RULE", "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT", "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM" };

        public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool? log_sql_to_console = null)
        {
            SQLServerInitJson json = new SQLServerInitJson
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                log_sql_to_console = log_sql_to_console,
                TrustServerCertificate = trust_server_certificate,
                Encrypt = encrypt,
            };
            // A null or empty sqlmi leaves json.sqlmi unset. "SQLSERVER" and "ADPASS" match in any
            // case ("adpass" gives ADPASS). Any other non-empty text, such as "xyz", falls through
            // to ADINTEGRATE.
            if (!string.IsNullOrEmpty(sqlmi))
            {
                if (sqlmi.ToUpper() == "SQLSERVER")
                    json.sqlmi = SQLMILogonOption.SQLSERVER;
                else if (sqlmi.ToUpper() == "ADPASS")
                    json.sqlmi = SQLMILogonOption.ADPASS;
                else
                    json.sqlmi = SQLMILogonOption.ADINTEGRATE;
            }
            // Null-valued properties, for example log_sql_to_console when not given, are left out
            // of the JSON rather than written as null.
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
        {
            var json = new SQLServerCompactInitJson { database = path, log_sql_to_console = log_sql_to_console };
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public static string GetSqliteJson(string path, bool? log_sql_to_console = null)
        {
            var json = new SQLiteInitJson { database = path, log_sql_to_console = log_sql_to_console };
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public static string GetConnectionString()
        {
            return GlobalVariables.g_connection_string;
        }

        public static int GetDBType()
        {
            return (int)GlobalVariables.g_db_type;
        }

        /// <summary>
        /// Builds a fresh back-end object on each call and passes it the stored progress callback.
        /// It returns null for an unknown type, which both callers treat as failure.
        /// </summary>
        private static COPIA_Interface NewCopia(PelvatraComplianceAutomator_DBType type)
        {
            switch (type)
            {
                case PelvatraComplianceAutomator_DBType.SQLServer:
                    return new ZenteTra.ArgentComplianceAutomator_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                case PelvatraComplianceAutomator_DBType.SQLServerCompact:
                    return new ObreFen.ArgentComplianceAutomator_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                case PelvatraComplianceAutomator_DBType.SQLite:
                    return new SydaLin.PelvatraComplianceAutomator_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                default:
                    return null;
            }
        }

        public static bool Initialize(PelvatraComplianceAutomator_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                // The callback is stored first because NewCopia reads it from the global.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;

                COPIA_Interface copIa = NewCopia(type);
                if (copIa == null)
                {
                    log.ErrorFormat("Unknown DB type: {0}", type);
                    return false;
                }

                // The type is stored as soon as it is known, even if the back end's Initialize
                // below then returns false.
                GlobalVariables.g_db_type = type;

                COPIA_InitExtra copIaExtra;
                // The back end parses Json and writes the connection string straight into the
                // global.
                bool bRet = copIa.Initialize(Json, out GlobalVariables.g_connection_string, out copIaExtra);

                // Extra text is appended only on success, with a ';' separator added when one is
                // missing. Example: "Server=a;Database=b" plus "Connect Timeout=30" gives
                // "Server=a;Database=b;Connect Timeout=30".
                if (bRet && !string.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                        GlobalVariables.g_connection_string += ";";
                    GlobalVariables.g_connection_string += connectionStringExtra;
                }

                // Each setting overrides its global only when present; missing values keep
                // whatever the globals already held.
                if (copIaExtra != null)
                {
                    if (copIaExtra.lock_stale_minutes != null)
                        GlobalVariables.g_lock_stale_minutes = (int)copIaExtra.lock_stale_minutes;
                    if (copIaExtra.batch_update_size != null)
                        GlobalVariables.g_batch_update_size = (int)copIaExtra.batch_update_size;
                    if (copIaExtra.log_sql_to_console != null)
                        GlobalVariables.g_sql_log = (bool)copIaExtra.log_sql_to_console;
                }

                return bRet;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false, never rethrown.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Creates the product's tables where they are missing and checks their columns against the model, the rule table first.
        /// </summary>
        public static bool CheckDatabase()
        {
            try
            {
                // A new back-end object is built from the stored type, because none is kept from
                // Initialize.
                COPIA_Interface copIa = NewCopia(GlobalVariables.g_db_type);
                if (copIa == null)
                {
                    log.Error("DAL library has not been initialized yet");
                    return false;
                }

                foreach (string table in sqlTables)
                {
                    // Each table is tested against the stored connection string.
                    if (!copIa.TestSqlTable(GlobalVariables.g_connection_string, table))
                    {
                        log.ErrorFormat("Failed to check database integrity: {0}", table);
                        return false;
                    }
                }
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
        /// Each call returns a new context that the caller must dispose; the Rules methods wrap it
        /// in using.
        /// </summary>
        public static GarteTraContext GetDbContext(DbAuditUser auditUser = null)
        {
            GarteTraContext context;
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraComplianceAutomator_DBType.SQLServer:
                    context = new ZenteTra.GarteTraContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case PelvatraComplianceAutomator_DBType.SQLServerCompact:
                    context = new ObreFen.GarteTraContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case PelvatraComplianceAutomator_DBType.SQLite:
                    context = new SydaLin.GarteTraContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                default:
                    // Any type other than the three known ones throws here instead of returning
                    // null.
                    throw new MyUserException("DAL library has not been initialized yet");
            }

            // The audit user travels with the context; null means none.
            context.auditUser = auditUser;
            return context;
        }
    }
}
