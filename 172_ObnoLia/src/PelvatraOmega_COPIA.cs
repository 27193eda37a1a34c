/*
 * Builds indented JSON setup strings for SQL Server, SQL Server Compact and SQLite, and sets up a
 * database backend through a loader chosen by database type. The loader fills in the connection
 * string and optional extra settings, which are kept in shared GlobalVariables fields.
 * GetConnectionString, GetDBType and GetBatchUpdateSize read those fields, so they reflect a
 * backend only after Initialize has run. TestSqlBackend uses the stored connection string by
 * opening and closing a connection on a context from GetDbContext.
 */
namespace ObnoLia
{
    using DrareVel;
    using RalriTor;
    using RalriTor.MSSQL;
    using RalriTor.SCE;
    using RalriTor.SQLITE;
    using TorsaTor;
    using TorsaTorContext = TorsaTor.TorsaTorContext;
    using TelroVel;
    using WelleRex;
    using ElreRen;
    using System;
    using log4net;
    using Newtonsoft.Json;
    using System.Data.Entity.Infrastructure;
    using System.Reflection;

    public static partial class PelvatraOmega_COPIA
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, Nullable<bool> log_sql_to_console = null)
        {
            SQLServerInitJson json = new SQLServerInitJson()
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                TrustServerCertificate = trust_server_certificate,
                Encrypt = encrypt,
                log_sql_to_console = log_sql_to_console
            };

            // A null or empty sqlmi leaves json.sqlmi unassigned. Otherwise the match ignores
            // case, so "adpass" gives ADPASS, and any unrecognised text such as "foo" falls back
            // to SQLSERVER.
            if(!string.IsNullOrEmpty(sqlmi))
            {
                if(sqlmi.ToUpper() == "ADPASS")
                    json.sqlmi = SQLMILogonOption.ADPASS;
                else if (sqlmi.ToUpper() == "ADINTEGRATE")
                    json.sqlmi = SQLMILogonOption.ADINTEGRATE;
                else
                    json.sqlmi = SQLMILogonOption.SQLSERVER;
            }

            // Ignoring nulls means a null log_sql_to_console is left out of the output instead of
            // being written as null.
            return Newtonsoft.Json.JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.Indented,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
        }

        public static string GetSqlServerCompactJson(string path, Nullable<bool> log_sql_to_console = null)
        {
            // Only the file path and the optional logging flag go into the Compact setup JSON,
            // with nulls dropped as in GetSqlServerJson.
            SQLServerCompactInitJson json = new SQLServerCompactInitJson()
            {
                database = path,
                log_sql_to_console = log_sql_to_console,
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.Indented,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
        }

        public static string GetSqliteJson(string path, Nullable<bool> log_sql_to_console = null)
        {
            // Same shape as the Compact builder: a path plus an optional logging flag, with nulls
            // dropped on output.
            SQLiteInitJson json = new SQLiteInitJson()
            {
                database = path,
                log_sql_to_console = log_sql_to_console,
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(json, Newtonsoft.Json.Formatting.Indented,
                    new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
        }

        public static int GetBatchUpdateSize()
        {
            // A zero or negative stored size falls back to 30, so 0 or -5 give 30, while 50 is
            // returned unchanged.
            if (GlobalVariables.g_batch_update_size <= 0)
                return 30;

            return GlobalVariables.g_batch_update_size;
        }

        public static string GetConnectionString()
        {
            return GlobalVariables.g_connection_string;
        }

        public static int GetDBType()
        {
            // The backend enum is returned as its underlying int value.
            return (int)GlobalVariables.g_db_type;
        }

        public static bool Initialize(PelvatraOmega_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                // The progress callback is stored globally first so the chosen loader receives it
                // when it is constructed.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;

                COPIA_Interface context_loader = null;
                switch (type)
                {
                    case PelvatraOmega_DBType.SQLServer:
                        context_loader = new PelvatraOmega_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    case PelvatraOmega_DBType.SQLServerCompact:
                        context_loader = new PelvatraOmega_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    case PelvatraOmega_DBType.SQLite:
                        context_loader = new PelvatraOmega_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;
                    default:
                        // An unknown type returns false before g_db_type or the connection string
                        // are touched.
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                }

                // g_db_type is set before the loader runs, so it stays changed even if the
                // loader's Initialize returns false.
                GlobalVariables.g_db_type = type;
                COPIA_InitExtra init_extra;
                bool ret = context_loader.Initialize(Json, out GlobalVariables.g_connection_string, out init_extra);

                // The extra text is appended only on success, with a separator added if needed, so
                // "Server=x" plus "Pooling=false" becomes "Server=x;Pooling=false".
                if (ret && !string.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                        GlobalVariables.g_connection_string += ";";

                    GlobalVariables.g_connection_string += connectionStringExtra;
                }

                // We have extra variables
                if (init_extra != null)
                {
                    // Each override applies only when present, leaving earlier global values in
                    // place otherwise. These overrides are applied even when ret is false.
                    if (init_extra.lock_stale_minutes != null)
                        GlobalVariables.g_lock_stale_minutes = (int)init_extra.lock_stale_minutes;

                    if (init_extra.batch_update_size != null)
                        GlobalVariables.g_batch_update_size = (int)init_extra.batch_update_size;

                    if (init_extra.log_sql_to_console != null)
                        GlobalVariables.g_sql_log = (bool)init_extra.log_sql_to_console;
                }

                return ret;
            }
            catch (Exception e)
            {
                // An exception is logged and the method returns false, but any globals already set
                // before the throw keep their new values.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return false;
        }

        public static bool TestSqlBackend(out string connectionString)
        {
            // The out value is set before the attempt, so callers get the stored string even when
            // the test fails.
            connectionString = GlobalVariables.g_connection_string;
            
            // Attempt to create the database context and open a SQL connection
            try
            {
                // Any exception while creating the context or opening the connection is swallowed,
                // and the method reports false.
                using (TorsaTorContext ctx = GetDbContext(null))
                {
                    // Opening then closing the connection proves it is reachable, and the using
                    // block disposes the context afterwards.
                    ctx.Database.Connection.Open();
                    ctx.Database.Connection.Close();
                    return true;
                }
            }
            catch { } // Swallow any error conditions
            
            return false;
        }
    }
}
