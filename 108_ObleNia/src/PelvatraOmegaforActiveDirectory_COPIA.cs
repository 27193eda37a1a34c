/*
 * Holds process-wide data-layer state in GlobalVariables, and every other member reads it, so
 * Initialize must succeed before anything else is used. Initialize asks a back-end helper to turn
 * the JSON settings into a connection string, stores that string with the DB type and optional
 * extras, and records the progress callback. CheckDatabase and GetDbContext both rebuild their
 * back-end objects from that stored type. Query filters and loads rules through a context, and
 * Update and Add stamp record headers and checksums before each save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using DrareVel;
using GarroLia;
using RalriTor;
using RalriTor.MSSQL;
using RalriTor.SCE;
using RalriTor.SQLITE;
using RenvaRix;

namespace ObleNia
{
    /// <summary>
    /// Data layer hub of the Active Directory rules: picks the SQL Server (189), SQL Server Compact (188)
    /// or SQLite (037) back end, checks its tables and hands out its RenvaRixContext.
    /// </summary>
    public static class PelvatraOmegaforActiveDirectory_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string RuleTable = "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE";
        /// <summary>
        /// Checked in this order by CheckDatabase: the rule table first, then names built by
        /// appending a suffix, such as VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE.
        /// </summary>
        static readonly string[] Tables = { RuleTable, RuleTable + "_ONE_SERVICE", RuleTable + "_ONE_COUNTER", RuleTable + "_PS_PARAM" };

        /// <summary>
        /// Callback that Update hands each selected rule to, along with the open context, so it can
        /// edit the rule before stamping and saving.
        /// </summary>
        public delegate void ProcessData<T>(RenvaRixContext context, T data) where T : class;

        #region Initialization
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
            // sqlmi is matched case-insensitively: "adpass" selects ADPASS, any other non-empty
            // value such as "xyz" selects ADINTEGRATE, and null or empty leaves json.sqlmi unset.
            if (!string.IsNullOrEmpty(sqlmi))
            {
                if (sqlmi.ToUpper() == "SQLSERVER")
                    json.sqlmi = SQLMILogonOption.SQLSERVER;
                else if (sqlmi.ToUpper() == "ADPASS")
                    json.sqlmi = SQLMILogonOption.ADPASS;
                else
                    json.sqlmi = SQLMILogonOption.ADINTEGRATE;
            }
            // NullValueHandling.Ignore drops null members, so a null log_sql_to_console is left
            // out of the JSON instead of being written as null.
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

        static COPIA_Interface GetCopia(PelvatraOmegaforActiveDirectory_DBType type)
        {
            switch (type)
            {
                case PelvatraOmegaforActiveDirectory_DBType.SQLServer:
                    return new WellaFen.ArgentOmegaforActiveDirectory_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                case PelvatraOmegaforActiveDirectory_DBType.SQLServerCompact:
                    return new JalraTra.PelvatraOmegaforActiveDirectory_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                case PelvatraOmegaforActiveDirectory_DBType.SQLite:
                    return new SelsaTec.BribeLiaforActiveDirectory_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                default:
                    return null;
            }
        }

        public static bool Initialize(PelvatraOmegaforActiveDirectory_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                // Set before GetCopia because the helper receives the callback in its constructor.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;
                COPIA_Interface copIa = GetCopia(type);
                if (copIa == null)
                {
                    log.ErrorFormat("Unknown DB type: {0}", type);
                    return false;
                }
                // The type is stored only once a helper exists for it, so an unknown type leaves
                // the previous setting in place.
                GlobalVariables.g_db_type = type;

                COPIA_InitExtra copIaExtra;
                // The helper writes the connection string straight into the global; the extra
                // options below are applied whether or not bRet is true.
                bool bRet = copIa.Initialize(Json, out GlobalVariables.g_connection_string, out copIaExtra);
                if (bRet && !string.IsNullOrEmpty(connectionStringExtra))
                {
                    // Adds a separator only when one is missing: "Data Source=a" with extra
                    // "Pooling=false" becomes "Data Source=a;Pooling=false", and "Data Source=a;"
                    // gets no second semicolon.
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                        GlobalVariables.g_connection_string += ";";
                    GlobalVariables.g_connection_string += connectionStringExtra;
                }
                // Only options the helper filled in are copied; a null field keeps the current
                // global value.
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
                // Any exception is logged and turned into a false return; globals assigned before
                // the throw keep their new values.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
            }
            return false;
        }

        /// <summary>
        /// Creates or checks the rule table and its child tables of the back end in use.
        /// </summary>
        public static bool CheckDatabase()
        {
            try
            {
                // Uses the type stored by Initialize; if that type has no helper, the check fails
                // without touching the database.
                COPIA_Interface copIa = GetCopia(GlobalVariables.g_db_type);
                if (copIa == null)
                {
                    log.Error("DAL library has not been initialized yet");
                    return false;
                }
                // Stops at the first table that fails, so true means all four passed.
                foreach (string table in Tables)
                {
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
            }
            return false;
        }

        public static RenvaRixContext GetDbContext(DbAuditUser auditUser = null)
        {
            RenvaRixContext context;
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraOmegaforActiveDirectory_DBType.SQLServer:
                    context = new WellaFen.RenvaRixContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case PelvatraOmegaforActiveDirectory_DBType.SQLServerCompact:
                    context = new JalraTra.RenvaRixContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case PelvatraOmegaforActiveDirectory_DBType.SQLite:
                    context = new SelsaTec.RenvaRixContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                default:
                    // Unlike CheckDatabase, this throws instead of returning false; the caller
                    // owns the returned context and must dispose it, as the Query overload below
                    // does with using.
                    throw new MyUserException("DAL library has not been initialized yet");
            }
            context.auditUser = auditUser;
            return context;
        }
        #endregion

        #region Query
        public static ICollection<T> Query<T, TBase>(RenvaRixContext context, Expression<Func<TBase, bool>> pr = null) where T : OmegaSDKRuleTable
        {
            IQueryable<OmegaSDKRuleTable> rules = context.omegasdkrules;
            if (pr != null)
            {
                // Expression<Func<...>> is invariant, so this cast succeeds only when TBase is
                // OmegaSDKRuleTable itself; a non-null pr written over a derived rule type, as
                // Query<T> passes it, throws here.
                var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                if (pr2 == null)
                    throw new MyUserException("Unknown object type: {0}", typeof(TBase));
                rules = rules.Where(pr2);
            }
            // The filter runs in the query first, then OfType narrows the results to T, and ToList
            // fills the list before a using caller disposes the context.
            return rules.OfType<T>().ToList();
        }

        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : OmegaSDKRuleTable
        {
            using (RenvaRixContext context = GetDbContext(null))
            {
                return Query<T, TBase>(context, pr);
            }
        }

        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null) where T : OmegaSDKRuleTable
        {
            return Query<T, T>(pr);
        }
        #endregion

        #region Add / Update
        /// <summary>
        /// Inserts a new rule with a new uuid (its child rows get theirs from the context), stamping its record header and checksum.
        /// Returns the number of rows written.
        /// </summary>
        public static int Add<T>(this RenvaRixContext context, T data, DbAuditUser auditUser = null) where T : OmegaSDKRuleTable
        {
            data.uuid = Guid.NewGuid();
            data.record_header.Initialize(true, auditUser);
            data.record_header.md5_checksum = data.calculateCheckSum();
            context.omegasdkrules.Add(data);
            return context.SaveChanges();
        }

        /// <summary>
        /// Runs func on each rule of type T that pr selects, then stamps its record header and checksum and saves it.
        /// Returns the number of rows written.
        /// </summary>
        public static int Update<T, TBase>(this RenvaRixContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : OmegaSDKRuleTable
        {
            int iRows = 0;
            // Query returns an already loaded list, so the SaveChanges calls inside the loop do
            // not run against an open reader.
            foreach (T rule in Query<T, TBase>(context, pr))
            {
                func(context, rule);
                // Stamped after func so the header and checksum reflect the edited rule; each rule
                // is saved separately, so an exception partway leaves earlier rules written.
                rule.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                rule.record_header.md5_checksum = rule.calculateCheckSum();
                iRows += context.SaveChanges();
            }
            return iRows;
        }
        #endregion
    }
}
