/*
 * Builds JSON configuration for three database backends, stores connection settings from such JSON
 * in shared globals, and uses those globals to test connectivity and check that expected tables
 * exist. The Get…Json methods serialize a backend-specific init object. Initialize picks a backend
 * wrapper from the type, lets it parse the JSON into a connection string and optional extras, and
 * writes the results into GlobalVariables. GetConnectionString, GetDBType, GetBatchUpdateSize,
 * TestSqlBackend, CheckObjectDB and CheckDatabase read those same globals, so their results
 * reflect whatever Initialize last stored.
 */
using System;
using System.Data.Entity;
using QuaroVia;

using QuaroVia.Models;
using CalleDex;
using AlbeLor;
using FenleRo;
using DrareVel;
using Newtonsoft.Json;
using RalriTor.MSSQL;
using RalriTor.SCE;
using RalriTor.SQLITE;
using log4net;
using RalriTor;

using QuaroViaContext = QuaroVia.QuaroViaContext;

namespace JalroRio
{
    public static partial class PelvatraAtlas_COPIA
    {
        /// <summary>
        /// Produces indented SQL Server init JSON from the given server, database, credentials and
        /// TLS flags, plus an optional logon mode chosen from the sqlmi text and an optional
        /// console SQL logging flag.
        /// </summary>
        public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool? log_sql_to_console = null)
        {
            // log_sql_to_console is assigned through the COPIA_InitExtra view of the object, so
            // the member declared on that type is the one that receives the value even if the
            // derived type declares a member with the same name.
            var rawInit = new SQLServerInitJson
            {
                sql_server = server,
                database = database,
                sql_logon = logon,
                sql_password = password,
                TrustServerCertificate = trust_server_certificate,
                Encrypt = encrypt
            };
            ((RalriTor.COPIA_InitExtra)rawInit).log_sql_to_console = log_sql_to_console;

            // A null or empty sqlmi leaves the sqlmi property at whatever the init class starts it
            // with; only a non-empty value selects one of the three logon options below.
            if (!string.IsNullOrEmpty(sqlmi))
            {
                // The comparison upper-cases the input first, so "adpass", "AdPass" and "ADPASS"
                // all select ADPASS, and "adintegrate" selects ADINTEGRATE the same way.
                if (sqlmi.ToUpper() == "ADPASS")
                {
                    rawInit.sqlmi = SQLMILogonOption.ADPASS;
                }
                else if (sqlmi.ToUpper() == "ADINTEGRATE")
                {
                    rawInit.sqlmi = SQLMILogonOption.ADINTEGRATE;
                }
                else
                {
                    // Any other non-empty text, for example "foo" or "sql", falls through to the
                    // SQLSERVER option rather than being rejected.
                    rawInit.sqlmi = SQLMILogonOption.SQLSERVER;
                }
            }

            // Null-valued properties are left out of the output entirely, so a null
            // log_sql_to_console does not appear in the JSON instead of being written as null.
            JsonSerializerSettings ss = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            // Indented formatting only affects whitespace; the property set is the same as compact
            // output.
            return JsonConvert.SerializeObject(rawInit, Formatting.Indented, ss);
        }

        /// <summary>
        /// Produces indented SQL Server Compact init JSON in which the file path is written as the
        /// database property and the optional logging flag is set through the COPIA_InitExtra view,
        /// as in GetSqlServerJson.
        /// </summary>
        public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
        {
            var rawInit = new SQLServerCompactInitJson
            {
                database = path
            };
            ((RalriTor.COPIA_InitExtra)rawInit).log_sql_to_console = log_sql_to_console;

            // With nulls ignored, passing log_sql_to_console as null yields JSON holding only the
            // database path and any non-null defaults of the init class.
            JsonSerializerSettings ss = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            return JsonConvert.SerializeObject(rawInit, Newtonsoft.Json.Formatting.Indented, ss);
        }

        /// <summary>
        /// Produces indented SQLite init JSON, with the file path written as the database property
        /// and the optional logging flag handled the same way as for the other two backends.
        /// </summary>
        public static string GetSqliteJson(string path, bool? log_sql_to_console = null)
        {
            var rawInit = new SQLiteInitJson
            {
                database = path
            };
            ((RalriTor.COPIA_InitExtra)rawInit).log_sql_to_console = log_sql_to_console;

            // Null properties are omitted here too, so all three JSON builders treat an
            // unspecified logging flag identically.
            JsonSerializerSettings ss = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            return JsonConvert.SerializeObject(rawInit, Newtonsoft.Json.Formatting.Indented, ss);
        }

        /// <summary>
        /// Returns the batch size stored by Initialize, replacing any value that is zero or
        /// negative with 30.
        /// </summary>
        public static int GetBatchUpdateSize()
        {
            // Worked values: a stored 0 or -5 returns 30, while a stored 50 returns 50; values
            // above zero pass through unchanged.
            if (GlobalVariables.g_batch_update_size <= 0)
                return 30;
            else
                return GlobalVariables.g_batch_update_size;
        }

        /// <summary>
        /// Returns the connection string stored by Initialize, including any suffix it appended.
        /// </summary>
        public static string GetConnectionString()
        {
            return GlobalVariables.g_connection_string;
        }

        /// <summary>
        /// Returns the stored backend type as its underlying integer value.
        /// </summary>
        public static int GetDBType()
        {
            // The number produced depends on how the enum declares its members, so callers
            // comparing against integers rely on that declaration order or explicit values.
            return (int)GlobalVariables.g_db_type;
        }

        /// <summary>
        /// Selects a backend wrapper for the type, has it parse the JSON into a connection string
        /// and extras, and saves the results in GlobalVariables. Returns the wrapper's success
        /// flag, or false for an unknown type or any exception, which is logged instead of thrown.
        /// </summary>
        public static bool Initialize(PelvatraAtlas_DBType type, string Json, string connectionStringExtra, RalriTor.UpdateProgressMessage updateProgressMessage = null)
        {
            try
            {
                // The progress callback is stored before the type is examined, so it replaces the
                // previous one even when the type turns out to be unknown or an exception follows.
                GlobalVariables.g_updateProgressMessage = updateProgressMessage;

                RalriTor.COPIA_Interface glue;

                // Each case passes the stored progress callback to the wrapper it creates, so the
                // wrapper reports through the same delegate that later calls will also find in
                // GlobalVariables.
                switch (type)
                {
                    case PelvatraAtlas_DBType.SQLServer:
                        glue = new WelvoTo_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    case PelvatraAtlas_DBType.SQLServerCompact:
                        glue = new WelvoTo_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    case PelvatraAtlas_DBType.SQLite:
                        glue = new WelvoTo_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                        break;

                    // An enum value outside the three backends is logged and rejected here, before
                    // g_db_type or the connection string are touched.
                    default:
                        log.ErrorFormat("Unknown DB type: {0}", type);
                        return false;
                }

                // The type is recorded before the wrapper parses the JSON, so it stays set to this
                // backend even if parsing reports failure.
                GlobalVariables.g_db_type = type;

                RalriTor.COPIA_InitExtra initExtra;
                // The connection string is written straight into the global through the out
                // parameter, replacing the previous value whatever the success result.
                bool success = glue.Initialize(Json, out GlobalVariables.g_connection_string, out initExtra);

                if (success)
                {
                    // The extra text is appended only on success. Example: "Server=a;Database=b"
                    // plus "Pooling=false" becomes "Server=a;Database=b;Pooling=false", while a
                    // string already ending in ";" gets no second separator.
                    if (!string.IsNullOrEmpty(connectionStringExtra))
                    {
                        if (!GlobalVariables.g_connection_string.EndsWith(";"))
                            GlobalVariables.g_connection_string += ";";

                        GlobalVariables.g_connection_string += connectionStringExtra;
                    }
                }

                // Extras are applied whenever the wrapper returned an object, independent of the
                // success flag, and each setting is copied only when non-null so earlier global
                // values survive otherwise.
                if (initExtra != null)
                {
                    // The nullable value is cast to int only after the null check, so a present
                    // value like 15 is stored as 15 and an absent one leaves the previous
                    // stale-lock setting.
                    if (initExtra.lock_stale_minutes != null)
                        GlobalVariables.g_lock_stale_minutes = (int)initExtra.lock_stale_minutes;

                    // A stored value of zero or less is still accepted here; GetBatchUpdateSize
                    // substitutes 30 for it when read.
                    if (initExtra.batch_update_size != null)
                        GlobalVariables.g_batch_update_size = (int)initExtra.batch_update_size;

                    // A null flag, such as one omitted from JSON built by the Get…Json methods
                    // with nulls ignored, leaves g_sql_log as it was.
                    if (initExtra.log_sql_to_console != null)
                        GlobalVariables.g_sql_log = (bool)initExtra.log_sql_to_console;
                }

                // Reaching this line means no exception occurred, so the result is exactly the
                // wrapper's own success flag.
                return success;
            }
            catch (Exception ex)
            {
                // The exception is logged at fatal level with the method name and trace, then
                // control drops to the false return below rather than rethrowing.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            // Only reached after a caught exception; the globals assigned before the failure keep
            // their new values.
            return false;
        }

        /// <summary>
        /// Tries to open and close a connection through a context from GetDbContext and returns
        /// whether that worked, handing back the current connection string for the caller to
        /// report.
        /// </summary>
        public static bool TestSqlBackend(out string connectionString)
        {
            // The out parameter is assigned before the try, so the caller receives the connection
            // string even when the test fails.
            connectionString = GlobalVariables.g_connection_string;

            try
            {
                // The using block disposes the context on both the success path and when Open
                // throws.
                using (var ctx = GetDbContext(null))
                {
                    // Opening the connection is the actual test; the Close that follows releases
                    // it immediately since nothing is queried.
                    ctx.Database.Connection.Open();
                    ctx.Database.Connection.Close();
                    return true;
                }
            }
            catch
            {
                // Any exception counts as failure and is discarded without logging, so callers
                // only learn that the test returned false.
                return false;
            }
        }

        /// <summary>
        /// Maps the table type T to one or more database table names and asks a freshly created
        /// backend wrapper to test each one against the stored connection string. Returns false at
        /// the first failing table, and throws MyUserException for a type it does not list.
        /// </summary>
        public static bool CheckObjectDB<T>(bool bNoChildTable = false)
        {
            RalriTor.COPIA_Interface glue;

            // A new wrapper is built on every call from the stored type, so this method depends on
            // Initialize having recorded one of the three backends.
            switch (GlobalVariables.g_db_type)
            {
                case PelvatraAtlas_DBType.SQLServer:
                    glue = new WelvoTo_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case PelvatraAtlas_DBType.SQLServerCompact:
                    glue = new WelvoTo_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                case PelvatraAtlas_DBType.SQLite:
                    glue = new WelvoTo_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
                    break;

                // Any stored value other than the three backends is logged as not initialized and
                // reported as false instead of throwing.
                default:
                    log.Error("DAL library has not been initialized yet");
                    return false;
            }

            // Types without child tables map to exactly one table name and return that single test
            // result directly.
            if (typeof(T) == typeof(MonitoringGroupTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_MONITORING_GROUP");
            }

            if (typeof(T) == typeof(OmegaKnownApplicationTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_KNOWN_APPLICATION");
            }

            // When bNoChildTable is true, NetworkGroupTable tests only its own table; the else
            // branch also tests its two child tables.
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(NetworkGroupTable))
                {
                    return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP");
                }
            }
            else
            {
                // Example: CheckObjectDB<NetworkGroupTable>() tests VALNEVO_NETWORK_GROUP, then
                // the preferred-engine table, then the extended-property table, returning true
                // only if all three pass.
                if (typeof(T) == typeof(NetworkGroupTable))
                {
                    // The tests run in order and stop early, so a missing parent table means the
                    // child tables are not tested at all.
                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY"))
                        return false;

                    return true;
                }
            }

            // Child tables can also be tested on their own by passing their own table type,
            // independent of the bNoChildTable flag.
            if (typeof(T) == typeof(NetworkGroupPreferredEngineTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE");
            }

            if (typeof(T) == typeof(NetworkGroupExtendedPropertyTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY");
            }

            // As for network groups, EntityTable with bNoChildTable true tests only
            // VALNEVO_CMDBX_ENTITY.
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(EntityTable))
                {
                    return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY");
                }
            }
            else
            {
                // Without the flag, EntityTable tests its own table and then 20 child tables in
                // the listed order, 21 tests in total, returning false at the first one that
                // fails.
                if (typeof(T) == typeof(EntityTable))
                {
                    // Because of the early return, a failure here skips all 20 child-table tests
                    // below.
                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ROLE"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_APPLICATION"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEPENDENCY"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_AZURE_PARAMS"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_SNMP_PARAMS"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEVICE_PORT"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT"))
                        return false;

                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE"))
                        return false;

                    return true;
                }
            }

            // From here each entity child type maps to the same single table that the full
            // EntityTable check includes in its chain.
            if (typeof(T) == typeof(EntityLicensedProductTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT");
            }

            if (typeof(T) == typeof(EntityExtendedPropertyTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_EXTENDED_PROPERTY");
            }

            if (typeof(T) == typeof(EntityRoleTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ROLE");
            }

            if (typeof(T) == typeof(EntityApplicationTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_APPLICATION");
            }

            if (typeof(T) == typeof(EntityDependencyTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEPENDENCY");
            }

            if (typeof(T) == typeof(EntityPreferredEngineTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_PREFERRED_ENGINE");
            }

            if (typeof(T) == typeof(EntityAzureTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_AZURE_PARAMS");
            }

            if (typeof(T) == typeof(EntitySnmpTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_SNMP_PARAMS");
            }

            if (typeof(T) == typeof(EntitySQLTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_SQL_SERVER_PARAMS");
            }

            if (typeof(T) == typeof(EntitySQLOtherInstanceTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_SQL_SERVER_INSTANCE");
            }

            if (typeof(T) == typeof(EntityExchangeTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_EXCHANGE_PARAMS");
            }

            if (typeof(T) == typeof(EntityOracleTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ORACLE_PARAMS");
            }

            if (typeof(T) == typeof(EntityOracleOtherInstanceTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ORACLE_INSTANCE");
            }

            if (typeof(T) == typeof(IpDevicePortTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEVICE_PORT");
            }

            if (typeof(T) == typeof(IpDeviceNeighborTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEVICE_NEIGHBOR");
            }
            if (typeof(T) == typeof(IpDeviceConsoleTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEVICE_CONSOLE");
            }

            if (typeof(T) == typeof(IpDeviceBackupTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP");
            }

            if (typeof(T) == typeof(InternetObjectUrlsTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_INTERNET_OBJECT_URL");
            }

            if (typeof(T) == typeof(EAPObjectTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT");
            }

            if (typeof(T) == typeof(EAPObjectRuleTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CMDBX_ENTITY_ENTERPRISE_APPLICATION_OBJECT_RULE");
            }

            // The device configuration table belongs to no parent chain above and is only tested
            // through its own type.
            if (typeof(T) == typeof(DeviceConfigurationTable))
            {
                return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_DEVICE_CONFIGURATION_BACKUP");
            }

            // OmegaCredentialTable tests VALNEVO_CREDENTIAL on both branches of this flag.
            if (bNoChildTable)
            {
                if (typeof(T) == typeof(OmegaCredentialTable))
                {
                    return glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL");
                }
            }
            else
            {
                if (typeof(T) == typeof(OmegaCredentialTable))
                {
                    if (!glue.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_CREDENTIAL"))
                        return false;

                    return true;
                }
            }


            // Reached only when T matches none of the listed types, so a new table type needs its
            // own mapping above or every call for it throws.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Tests every known table one at a time, in a fixed order, with bNoChildTable set so each
        /// table is tested once through its own type. Returns false at the first missing table
        /// after logging its type, or false after logging any exception.
        /// </summary>
        public static bool CheckDatabase()
        {
            try
            {
                // Every call below passes bNoChildTable true, so parent types test just their own
                // table and children are covered by their own calls further down.
                if (false == CheckObjectDB<MonitoringGroupTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(MonitoringGroupTable));
                    return false;
                }

                if (false == CheckObjectDB<OmegaKnownApplicationTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaKnownApplicationTable));
                    return false;
                }

                if (false == CheckObjectDB<NetworkGroupTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(NetworkGroupTable));
                    return false;
                }

                if (false == CheckObjectDB<NetworkGroupPreferredEngineTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(NetworkGroupPreferredEngineTable));
                    return false;
                }

                if (false == CheckObjectDB<NetworkGroupExtendedPropertyTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(NetworkGroupExtendedPropertyTable));
                    return false;
                }

                // EntityTable is tested alone here; its 20 child tables follow as separate calls,
                // covering the same set as the full EntityTable chain.
                if (false == CheckObjectDB<EntityTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityLicensedProductTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityLicensedProductTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityExtendedPropertyTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityExtendedPropertyTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityRoleTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityRoleTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityApplicationTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityApplicationTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityDependencyTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityDependencyTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityPreferredEngineTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityPreferredEngineTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityAzureTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityAzureTable));
                    return false;
                }

                if (false == CheckObjectDB<EntitySnmpTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntitySnmpTable));
                    return false;
                }

                if (false == CheckObjectDB<EntitySQLTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntitySQLTable));
                    return false;
                }

                if (false == CheckObjectDB<EntitySQLOtherInstanceTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntitySQLOtherInstanceTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityExchangeTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityExchangeTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityOracleTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityOracleTable));
                    return false;
                }

                if (false == CheckObjectDB<EntityOracleOtherInstanceTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EntityOracleOtherInstanceTable));
                    return false;
                }

                if (false == CheckObjectDB<IpDevicePortTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(IpDevicePortTable));
                    return false;
                }

                if (false == CheckObjectDB<IpDeviceNeighborTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(IpDeviceNeighborTable));
                    return false;
                }

                if (false == CheckObjectDB<IpDeviceConsoleTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(IpDeviceConsoleTable));
                    return false;
                }

                if (false == CheckObjectDB<IpDeviceBackupTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(IpDeviceBackupTable));
                    return false;
                }

                if (false == CheckObjectDB<InternetObjectUrlsTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(InternetObjectUrlsTable));
                    return false;
                }

                if (false == CheckObjectDB<EAPObjectTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EAPObjectTable));
                    return false;
                }

                if (false == CheckObjectDB<EAPObjectRuleTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(EAPObjectRuleTable));
                    return false;
                }

                // The device configuration backup table is tested by its own call since no parent
                // type includes it.
                if (false == CheckObjectDB<DeviceConfigurationTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(DeviceConfigurationTable));
                    return false;
                }

                // The credential table is the last of the 28 types tested, so true below means all
                // 28 tables passed.
                if (false == CheckObjectDB<OmegaCredentialTable>(bNoChildTable: true))
                {
                    log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaCredentialTable));
                    return false;
                }

                // Only reached when every check above returned true.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from CheckObjectDB, including MyUserException for an unlisted type or
                // errors raised by the backend wrapper, are logged here with the method name and
                // trace instead of reaching the caller.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            // Only reached after a caught exception; the caller cannot tell it apart from a
            // missing table except through the log.
            return false;
        }
    }
}
