/*
 * Serves the VMware-rule data layer from state kept in GlobalVariables, which Initialize fills and
 * every later call reads. Initialize gets a COPIA_Interface handler for the back end, which turns
 * the JSON from the Get...Json helpers into a connection string. CheckDatabase and GetDbContext
 * then rebuild a handler or a context from the stored type. Query, Add and Update each come in a
 * form that takes a context and a form that opens and disposes its own. Their generic types are
 * only constrained to class, so at run time they check that the type, value or predicate fits
 * OmegaSDKRuleTable and throw MyUserException when it does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DrareVel;
using GarroLia;
using log4net;
using Newtonsoft.Json;
using RalriTor;
using RalriTor.MSSQL;
using RalriTor.SCE;
using RalriTor.SQLITE;
using FenraBex;
using FenraBex.Models;

namespace CyneTec
{
    /// <summary>
    /// Data layer of the VMware rules: picks the SQL Server (TelleFen), SQL Server Compact (MiroNex) or SQLite (GalviLor)
    /// back end that Initialize names and hands out its FenraBexContext; adds, queries and updates the rules.
    /// </summary>
    public static partial class FenteZo_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Callback that Update invokes with each matched object and the context tracking it, so
        /// its changes go out in the same SaveChanges.
        /// </summary>
        public delegate void ProcessData<T>(FenraBexContext context, T data) where T : class;

        /// <summary>
        /// CheckDatabase checks these in this order: the rule table, then its PS parameter and
        /// counter child tables.
        /// </summary>
        static readonly string[] sqlTables = { "VALNEVO_OMEGA_VMWARE_RULE", "VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM", "VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER" };

        /// <summary>
        /// "SQLSERVER" and "ADPASS", in any case, pick those options. Any other non-empty sqlmi
        /// picks ADINTEGRATE, and null or empty leaves it unset. Null properties are omitted from
        /// the output.
        /// </summary>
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
            if (!string.IsNullOrEmpty(sqlmi))
            {
                if (sqlmi.ToUpper() == "SQLSERVER")
                    json.sqlmi = SQLMILogonOption.SQLSERVER;
                else if (sqlmi.ToUpper() == "ADPASS")
                    json.sqlmi = SQLMILogonOption.ADPASS;
                else
                    json.sqlmi = SQLMILogonOption.ADINTEGRATE;
            }
            return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// The file path is written as the database property.
        /// </summary>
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
        /// Each call returns a new handler carrying the progress callback stored at that moment, or
        /// null for a type not listed here.
        /// </summary>
        static COPIA_Interface NewCopia(MitaBexType type)
        {
            switch (type)
            {
                case MitaBexType.SQLServer:
                    return new TelleFen.FenteZo_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                case MitaBexType.SQLServerCompact:
                    return new MiroNex.FenteZo_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                case MitaBexType.SQLite:
                    return new GalviLor.FenteZo_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The callback is stored first so that NewCopia passes it to the handler. The type is kept
        /// as soon as it is known, even if the handler then fails. Only a successful call gets the
        /// extra part appended, with a separator when needed: "Data Source=rules.db" plus
        /// "Cache=Shared" gives "Data Source=rules.db;Cache=Shared". Exceptions are logged and give
        /// false.
        /// </summary>
        public static bool Initialize(MitaBexType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;
                COPIA_Interface copIa = NewCopia(type);
                if (copIa == null)
                {
                    log.ErrorFormat("Unknown DB type: {0}", type);
                    return false;
                }
                GlobalVariables.g_db_type = type;

                // The handler writes the connection string straight into the global.
                bool bRet = copIa.Initialize(Json, out GlobalVariables.g_connection_string, out COPIA_InitExtra copIaExtra);
                if (bRet && !string.IsNullOrEmpty(connectionStringExtra))
                {
                    if (!GlobalVariables.g_connection_string.EndsWith(";"))
                        GlobalVariables.g_connection_string += ";";
                    GlobalVariables.g_connection_string += connectionStringExtra;
                }
                // Supplied extras replace their globals even when the handler reported failure,
                // and missing ones keep their earlier values.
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
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
            }
            return false;
        }

        /// <summary>
        /// Creates the rule table and its child tables where missing and checks their structure against the model.
        /// </summary>
        public static bool CheckDatabase()
        {
            try
            {
                // A null handler means the stored type is not one NewCopia knows, and it is
                // reported as an uninitialized library.
                COPIA_Interface copIa = NewCopia(GlobalVariables.g_db_type);
                if (copIa == null)
                {
                    log.Error("DAL library has not been initialized yet");
                    return false;
                }
                // Returns false at the first table that fails, leaving the rest unchecked.
                foreach (string table in sqlTables)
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

        /// <summary>
        /// Builds a new context per call, which the caller must dispose, with the audit user
        /// attached. An unknown stored type throws rather than returning null.
        /// </summary>
        public static FenraBexContext GetDbContext(DbAuditUser auditUser = null)
        {
            FenraBexContext context;
            switch (GlobalVariables.g_db_type)
            {
                case MitaBexType.SQLServer:
                    context = new TelleFen.FenraBexContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case MitaBexType.SQLServerCompact:
                    context = new MiroNex.FenraBexContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                case MitaBexType.SQLite:
                    context = new GalviLor.FenraBexContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
                    break;
                default:
                    throw new MyUserException("DAL library has not been initialized yet");
            }
            context.auditUser = auditUser;
            return context;
        }

        public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null) where T : class
        {
            return Query<T, T>(pr);
        }

        /// <summary>
        /// Opens a context only for this query and disposes it, so the returned rules are not
        /// tracked afterwards.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : class
        {
            using (FenraBexContext context = GetDbContext(null))
            {
                return Query<T, TBase>(context, pr);
            }
        }

        /// <summary>
        /// Rules of type T (a rule table class or OmegaSDKRuleTable for all), selected by a predicate on the rule table.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(FenraBexContext context, Expression<Func<TBase, bool>> pr = null) where T : class
        {
            // T is only constrained to class, so a call such as Query<string> reaches this point
            // and throws before the database is touched.
            if (!typeof(OmegaSDKRuleTable).IsAssignableFrom(typeof(T)))
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            IQueryable<OmegaSDKRuleTable> rules = context.omegasdkrules;
            if (pr != null)
            {
                // Only a predicate typed on OmegaSDKRuleTable passes this cast. A null predicate
                // skips the filter and selects every rule.
                var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                if (prT == null)
                    throw new MyUserException("Unknown object type: {0}", typeof(TBase));
                rules = rules.Where(prT);
            }
            // ToList runs the query with only the predicate, and OfType then filters in memory.
            // Every rule that pr selects is loaded even if few of them are of type T.
            return rules.ToList().OfType<T>().ToList();
        }

        /// <summary>
        /// Adds a new rule with its child rows: new keys, record header and checksum.
        /// </summary>
        public static int Add<T>(this FenraBexContext context, T data, DbAuditUser auditUser = null)
        {
            // data must be a rule. Anything else, null included, throws before the context is
            // touched.
            OmegaSDKRuleTable rule = data as OmegaSDKRuleTable;
            if (rule == null)
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            // The key is set before KeyChildren because new child rows copy it as their
            // mother_uuid.
            rule.uuid = Guid.NewGuid();
            KeyChildren(rule);
            // The header is stamped as an insert, and the checksum is computed last from the
            // finished rule.
            rule.record_header.Initialize(true, auditUser);
            rule.record_header.md5_checksum = rule.calculateCheckSum();
            context.omegasdkrules.Add(rule);
            // Child rows added with the rule are written in the same call and counted in the
            // result.
            return context.SaveChanges();
        }

        /// <summary>
        /// The context is opened with the audit user, and the same user is stamped in the header;
        /// the context is disposed before returning.
        /// </summary>
        public static int Add<T>(T data, DbAuditUser auditUser = null)
        {
            using (var context = GetDbContext(auditUser))
            {
                return Add(context, data, auditUser);
            }
        }

        /// <summary>
        /// Runs func on each rule of type T that pr selects, then stamps its record header and checksum and saves it.
        /// Returns the number of rows written.
        /// </summary>
        public static int Update<T, TBase>(this FenraBexContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            // pr must be non-null and typed on OmegaSDKRuleTable. A null pr also fails this cast
            // and throws, so unlike Query there is no select-all form.
            var pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
            if (pr2 == null)
                throw new MyUserException("Object does not support update:{0}", typeof(TBase));
            int iRows = 0;
            // The matched rules are fully loaded before the loop, so the saves inside it do not
            // interleave with reading the query. This method loads no child collections itself.
            foreach (var obj in context.omegasdkrules.Where(pr2).ToList().OfType<T>())
            {
                func(context, obj);
                // Every object here came from omegasdkrules, so the cast yields the rule itself.
                var rule = obj as OmegaSDKRuleTable;
                KeyChildren(rule);
                rule.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                rule.record_header.md5_checksum = rule.calculateCheckSum();
                // Each rule is saved on its own, so a failing save leaves earlier rules written
                // and later ones unvisited.
                iRows += context.SaveChanges();
            }
            return iRows;
        }

        /// <summary>
        /// The context it opens carries the audit user and is disposed when the update ends.
        /// </summary>
        public static int Update<T, TBase>(ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false)
            where T : class
            where TBase : class
        {
            using (FenraBexContext context = GetDbContext(auditUser))
            {
                return Update<T, TBase>(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }

        // New child rows (PowerShell parameters, performance counters) get their own key and their rule's.
        static void KeyChildren(OmegaSDKRuleTable rule)
        {
            // Only child rows with an empty uuid get a new key and the rule's uuid as mother_uuid;
            // existing rows keep both. A null collection is skipped. A rule with two stored
            // parameters and one new parameter changes only the new one.
            if (rule is OmegaSDKRulePSTable ps && ps.omegasdkrulepsparams != null)
                foreach (var c in ps.omegasdkrulepsparams.Where(c => c.uuid == Guid.Empty)) { c.uuid = Guid.NewGuid(); c.mother_uuid = rule.uuid; }
            // Counter rows follow the same rule as the PowerShell parameters above.
            if (rule is OmegaSDKRuleVMwarePerformanceTable perf && perf.omegasdkrulevmwareperformanceonecounters != null)
                foreach (var c in perf.omegasdkrulevmwareperformanceonecounters.Where(c => c.uuid == Guid.Empty)) { c.uuid = Guid.NewGuid(); c.mother_uuid = rule.uuid; }
        }
    }
}
