/*
 * Command-line tool that deletes expired rows from data store tables and drops expired
 * date-sharded tables. Main parses switches into GlobalVariables, and Initialize then sets up
 * logging and the data-access library from the product SQL settings. It then picks the data stores
 * to process and turns each into a DSInfo that maps table key names to retention days. For each
 * table that GetDSTableNames returns, it either runs a batched delete loop built by GetPurgeDSSql
 * or drops a shard whose date is older than the retention cutoff. SQLite databases go through
 * PurgeSqlite instead. The exit code is 0 on success, 1 on an exception and 9999 when
 * initialization fails.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AOF_DATA;
using AOF_DAL;
using RalriTor;
using log4net;
using DrareVel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Security;
using AOF_DATA.Models;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using log4net.Layout;
using System.Net.NetworkInformation;

namespace AOFPurge
{
    class Program
    {
        static bool ConfigureLogger()
        {
            try
            {
                Log4NetWrapper log = new Log4NetWrapper();
                return log.ConfigureLog4Net(false, null, false, true, false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Receives the RAISERROR progress messages of the purge loop and logs them as they arrive.
        /// </summary>
        static void SqlInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            log.Info(e.Message);
        }

#region ARGUMENTS PARSING

        static void ShowUsage()
        {
            string thisProcess = Path.GetFileName(Assembly.GetEntryAssembly().Location);

            Console.WriteLine("Usage: {0} [/help | /?]", thisProcess);
            Console.WriteLine("Usage: {0} [/repository:xxxx] [/batch:nnnn]", thisProcess);
        }
#endregion
        static int Main(string[] args)
        {
            // The resolve hook is installed before MainHelper is compiled and run, so assemblies
            // that MainHelper references can be found through it.
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(System.AppDomain.CurrentDomain);

            return MainHelper(args);
        }

        static int MainHelper(string[] args)
        {
            try
            {
                foreach (string s in args) 
                {
					// "/?" is matched exactly, while every other switch is matched
					// case-insensitively.
					if (s == "/?" || s.ToLower() == "/help")
                    {
                        ShowUsage();
                        return 0;
                    }
					else if (s.ToLower().StartsWith("/datastore:"))
					{
						GlobalVariables.g_datastore = s.Substring("/datastore:".Length);
					}
					else if (s.ToLower().StartsWith("/batch:")) 
					{
						// A non-numeric value makes Int32.Parse throw, so the run ends through the
						// catch below with exit code 1. Values up to 1000 become 1000:
						// "/batch:500" gives 1000 and "/batch:5000" stays 5000.
						GlobalVariables.g_PurgeBatchSize = Int32.Parse(s.Substring("/batch:".Length));
						if (GlobalVariables.g_PurgeBatchSize <= 1000)
							GlobalVariables.g_PurgeBatchSize = 1000;
					}
					else if (s.ToLower() == "/slow") 
					{
						GlobalVariables.g_iSlowMinutes = 1;
					}
					else if (s.ToLower().StartsWith("/slow:"))
					{
						string minutes = s.Substring("/slow:".Length);
						GlobalVariables.g_iSlowMinutes = Int32.Parse(minutes);
					}
					else
						throw new MyUserException("Unknown Argument: {0}", s);
                }

				// Settings and logging must be ready before any data store is queried.
				if (!Initialize())
					return 9999;

				List<DSInfo> repos;
				bool verifyLastUsed = true;

				if (string.IsNullOrEmpty(GlobalVariables.g_datastore))
				{
					using (AOF_DataContext ctx = AOF_COPIA.GetDbContext(null))
					{
						ConfigTable config = ctx.configs.Where(m => m.key_name == "DEFAULT_DATASTORE").FirstOrDefault();
						// Uses the configured default store unless IsEmptyString reports the value
						// empty, with "{default}" as its argument.
						if (config.key_value != null && config.key_value.IsEmptyString("{default}") == false)
						{
							GlobalVariables.g_datastore = config.key_value;
							log.InfoFormat("Default Data Store: {0}", GlobalVariables.g_datastore);
						}
					}
				}

				if (string.IsNullOrEmpty(GlobalVariables.g_datastore)) 
				{
					// Null when DEFAULT_RETAIN_DAYS is missing, unparseable or not positive.
					DSInfo baseOmega = DSInfo.GetBaseDSInfo();
					if (baseOmega == null)
					{
						log.Info("Default DataStore does not have retain policy configured");
						return 0;
					}

					// The base store stamps last_used_utc with the current time, so the 24-hour
					// check would pass anyway.
					verifyLastUsed = false;
					repos = new List<DSInfo>() { baseOmega };
				}
				else
				{
					using (AOF_DataContext ctx = AOF_COPIA.GetDbContext(null))
					{
						if (GlobalVariables.g_datastore == "*")
						{
							// "*" takes every data store, with the base store first when it has a
							// retention policy.
							repos = ctx.datastores.ToArray().Select(m => DSInfo.GetDSInfo(m)).ToList();

							DSInfo baseOmega = DSInfo.GetBaseDSInfo();
							if (baseOmega != null)
								repos.Insert(0, baseOmega);
						}
						else if (GlobalVariables.g_datastore.IndexOfAny(new char[] { '*', '?'}) >= 0)
						{
							// The wildcard filter runs in memory on the fetched rows, not in the
							// database query.
							Regex reWildCard = Utilities.IsLikeRegEx(GlobalVariables.g_datastore, false, false, false);
							repos = ctx.datastores.ToArray()
								.Where(m => reWildCard.IsMatch(m.name)).Select(m => DSInfo.GetDSInfo(m)).ToList();
						}
						else
						{
							repos = ctx.datastores.Where(m => m.name == GlobalVariables.g_datastore)
								.ToArray().Select(m => DSInfo.GetDSInfo(m)).ToList();
							// A store named exactly is purged even if it has not been used
							// recently.
							verifyLastUsed = false;
						}

						// For "*" an empty list is allowed and simply does nothing.
						if (GlobalVariables.g_datastore != "*" && repos.Count <= 0)
						{
							log.InfoFormat("*** No Matching *** Data Store: {0}", GlobalVariables.g_datastore);
							return 0;
						}
					}
				}

				foreach (DSInfo dsinfo in repos) 
				{
					if (verifyLastUsed)
					{
						// A store is kept only if it was used within the last 24 hours; a null
						// timestamp or one 30 hours old skips it.
						if (dsinfo.last_used_utc != null && DateTime.UtcNow.Subtract(dsinfo.last_used_utc.Value).TotalHours <= 24)
						{
						}
						else
						{
							log.WarnFormat("*** IGNORED Retention Policy in Data Store '{0}'. It is not used in past 24 hours", dsinfo.name);
							continue;
						}
					}

					// Maps each purgeable table to its shard date, or to null when the table is
					// not sharded.
					var sqltables = dsinfo.GetDSTableNames();
					foreach (string sqltable in sqltables.Keys)
					{
						DateTime? time = sqltables[sqltable];

						bool bShard = time != null;
						string sqltableKeyName = sqltable.GetDSTableKeyName(bShard);

						// The key is present, because GetDSTableNames returns only tables whose
						// key is in keepdata with a positive value.
						int keepDays = dsinfo.keepdata[sqltableKeyName];

						// Midnight UTC today minus keepDays; with keepDays 30 a shard dated 31
						// days ago is dropped and one dated 30 days ago is kept.
						DateTime keepDate = DateTime.UtcNow.Date.Subtract(TimeSpan.FromDays(keepDays));

						if (GlobalVariables.g_SQLDbCfgInfo.SqlType == SQLType.SQLite)
						{
							// SQLite gets its own simpler delete or drop, and the SqlConnection
							// path below is skipped.
							dsinfo.PurgeSqlite(sqltable, time, keepDays);
							continue;
						}

						using (SqlConnection connection = new SqlConnection(dsinfo.connectionString))
						{
							connection.InfoMessage += new SqlInfoMessageEventHandler(SqlInfoMessage);
							// With this set, SqlClient raises low-severity server errors as
							// InfoMessage events, so per-batch messages are logged during the
							// long-running command.
							connection.FireInfoMessageEventOnUserErrors = true;
							connection.Open();

							if (bShard == false) 
							{
								string timeCol = null;
                                // The timestamp column used for the cutoff depends on the table
                                // family.
                                if (sqltable.ToUpper().StartsWith("PELVATRA_FORECASTER_PRD_DAUGHTER_RAW"))
                                    timeCol = "SNAP_TIME_UTC";
                                else if (sqltable.ToUpper().StartsWith("PELVATRA_FORECASTER_PRD_SLA_INTERVAL"))
                                    timeCol = "UP_TIME_UTC";
                                else
                                    timeCol = "START_SNAP_TIME_UTC";

								string sql = sqltable.GetPurgeDSSql(timeCol, keepDays);

								using (SqlCommand command = new SqlCommand(sql, connection))
								{
									command.CommandType = CommandType.Text;
									// Zero means the command never times out, which lets the
									// batched loop run until it finishes.
									command.CommandTimeout = 0;
									command.ExecuteNonQuery();
									log.InfoFormat("PURGED table [{0}].[{1}] (< {2})", dsinfo.schema, sqltable, keepDate.ToString("yyyy-MM-dd HH:mm:ss"));
								}
							}
							else if (time < keepDate)
							{
								// drop sharding table
								using (SqlCommand command = new SqlCommand(String.Format("DROP TABLE [{0}].[{1}]", dsinfo.schema.QuoteSqlName(), sqltable.QuoteSqlName()), connection))
								{
									command.ExecuteNonQuery();
									log.InfoFormat("PURGED AND DROPPED table [{0}].[{1}] (< {2})", dsinfo.schema, sqltable, keepDate.ToString("yyyy-MM-dd HH:mm:ss"));
								}
							}
						}
					}
				}

				return 0;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }


            return 1;
        }


		/// <summary>
		/// Reads the product SQL settings from the location given by regPath and copies them into
		/// sqlDbCfgInfo. It then builds the JSON configuration for the matching database type and
		/// initializes AOF_COPIA with it. Unknown types are handled like SQL Server. Either failure
		/// throws MyUserException, which Initialize turns into a false return.
		/// </summary>
		public static void GetProductSqlSetting(ref SQLDbCfgInfo sqlDbCfgInfo, bool bSqlLog)
		{
			SQLType SqlType;
			string SqlServer, SqlDatabase;
			SQLMILogonOption? LogonOption;
			string SqlLogon, SqlPassword;
			bool TrustServerCertificate;
			bool Encrypt;
			string Path;


			string regPath = "Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER";
			string strJson;

			bool bRet = SQLConfigInfo.GetSqlSettings(out SqlType, out SqlServer, out SqlDatabase, out LogonOption, 
				out SqlLogon, out SqlPassword, out TrustServerCertificate, out Encrypt, out Path, regPath);
			if (bRet == false)
				throw new MyUserException("Failed to read product SQL configuration");

			sqlDbCfgInfo.SqlType = SqlType;
			sqlDbCfgInfo.SqlServer = SqlServer;
			sqlDbCfgInfo.SqlDatabase = SqlDatabase;
			sqlDbCfgInfo.LogonOption = LogonOption;
			sqlDbCfgInfo.SqlLogon = SqlLogon;
			sqlDbCfgInfo.SqlPassword = SqlPassword;
			sqlDbCfgInfo.TrustServerCertificate = TrustServerCertificate;
			sqlDbCfgInfo.Encrypt = Encrypt;

			switch(sqlDbCfgInfo.SqlType)
			{
				case SQLType.SQLServer:
				default:
					strJson = AOF_DAL.AOF_COPIA.GetSqlServerJson(sqlDbCfgInfo.SqlServer, sqlDbCfgInfo.SqlDatabase, 
						sqlDbCfgInfo.LogonOption?.GetEnumDescription(), 
						sqlDbCfgInfo.SqlLogon, sqlDbCfgInfo.SqlPassword, sqlDbCfgInfo.TrustServerCertificate, sqlDbCfgInfo.Encrypt, bSqlLog);

					bRet = AOF_DAL.AOF_COPIA.Initialize(AOF_DAL.AOF_DBType.SQLServer, strJson, Path);
					break;
				case SQLType.SQLServerCompact:
					strJson = AOF_DAL.AOF_COPIA.GetSqlServerCompactJson(sqlDbCfgInfo.SqlDatabase, bSqlLog);
					bRet = AOF_DAL.AOF_COPIA.Initialize(AOF_DAL.AOF_DBType.SQLServerCompact, strJson, Path);
					break;
				case SQLType.SQLite:
					strJson = AOF_DAL.AOF_COPIA.GetSqliteJson(sqlDbCfgInfo.SqlDatabase, bSqlLog);
					bRet = AOF_DAL.AOF_COPIA.Initialize(AOF_DAL.AOF_DBType.SQLite, strJson, Path);
					break;
			}

			if (bRet == false)
				throw new MyUserException("Failed to initialize COPIA library");
		}

        /// <summary>
        /// An alias already set is left alone. Otherwise the alias is the text after the first '@'
        /// in the program's directory name, so a folder "Engine@NODE2" gives "NODE2". The finally
        /// block logs the effective engine name even if this lookup throws.
        /// </summary>
        static void DetermineEngineAlias()
        {
            try
            {
                if (!String.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    return;

                string path = Utilities.GetCurrentAssemblyDirectory();
                string subdirectory = Path.GetFileName(path);
                Console.WriteLine(subdirectory);
                int pos = subdirectory.IndexOf('@');
                if (pos >= 0)
                {
                    GlobalVariables.g_EngineAlias = subdirectory.Substring(pos + 1);
                }
            }
            finally
            {
                log.Info(Utilities.PairValues("Pelvatra Omega Generator", GlobalVariables.EngineName, 40));
            }
        }

        /// <summary>
        /// Logging is configured first so that every later message reaches the configured
        /// appenders. The SQL settings must be loaded before the connection string can be logged.
        /// Any exception is logged and turned into a false return.
        /// </summary>
        static bool Initialize()
        {
            try
            {
                ConfigureLogger();

                DetermineEngineAlias();

                log.Info(Utilities.PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName, 40));

                log.Info(Utilities.PairValues("Product Name",
                        GlobalVariables.ProductName, 40));
                log.Info(Utilities.PairValues("Product Version",
                        String.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion),
                        40));

                if (!String.IsNullOrEmpty(GlobalVariables.g_EngineAlias) &&
                    String.Compare(GlobalVariables.g_EngineAlias, Environment.MachineName, true) != 0)
                {
                    log.Info(Utilities.PairValues("Generator Machine Name", Environment.MachineName, 40));
                    log.Info(Utilities.PairValues("Generator Alias", GlobalVariables.g_EngineAlias, 40));
                }
                else
                {
                    // An alias equal to the machine name (ignoring case) is cleared, so EngineName
                    // falls back to the machine name.
                    GlobalVariables.g_EngineAlias = String.Empty;
                }

				GetProductSqlSetting(ref GlobalVariables.g_SQLDbCfgInfo, GlobalVariables.g_bSqlLog);
				// The connection string is masked before it is logged.
				log.Info(Utilities.PairValues("SQL Connection String", Utilities.MaskConnectionString(AOF_COPIA.GetConnectionString(), false), 40));

				if (!String.IsNullOrEmpty(GlobalVariables.g_datastore))
					log.Info(Utilities.PairValues("Data Store", GlobalVariables.g_datastore, 40));
				log.Info(Utilities.PairValues("Batch Size", GlobalVariables.g_PurgeBatchSize.ToString("n0"), 40));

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
        /// A static initializer, so it is ready before the first static method of Program logs
        /// anything, despite being declared last.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

	/// <summary>
	/// Helpers that derive schema, connection strings, table names and purge SQL from data store
	/// records.
	/// </summary>
	static class DSExtension
	{
		static public string Schema(this AOF_DATA.Models.DataStoreTable ds)
		{
			if (String.IsNullOrEmpty(ds.sql_schema))
				return "dbo";
			else
				return ds.sql_schema;
		}

		/// <summary>
		/// A store with no logon user connects with integrated security.
		/// </summary>
		static public bool useTrustedConnection(this AOF_DATA.Models.DataStoreTable ds)
		{
			return String.IsNullOrEmpty(ds.sql_logon_user);
		}

		/// <summary>
		/// A store with neither a server nor a database uses the product's own connection string.
		/// If only one is missing, that part is taken from the product settings. Stored credentials
		/// are used only when a logon user is set, with the password passed through
		/// Utilities.EncryptOrDecryptPassword with false.
		/// </summary>
		static public string SQLConnectionString(this AOF_DATA.Models.DataStoreTable ds)
		{
			// default data store
			if(String.IsNullOrEmpty(ds.sql_server) && String.IsNullOrEmpty(ds.sql_database))
			{
				return AOF_DAL.AOF_COPIA.GetConnectionString();
			}

			// custom data store
			string server = String.IsNullOrEmpty(ds.sql_server) ? GlobalVariables.g_SQLDbCfgInfo.SqlServer : ds.sql_server;
			string database = String.IsNullOrEmpty(ds.sql_database) ? GlobalVariables.g_SQLDbCfgInfo.SqlDatabase : ds.sql_database;

			if (ds.useTrustedConnection())
			{
				return Utilities.MakeConnectionString(SQLType.SQLServer, server, database, null, null, null, ds.TrustServerCertificate, ds.Encrypt);
			}

			string password = Utilities.EncryptOrDecryptPassword(ds.sql_logon_user, ds.sql_logon_password, false);			
			return Utilities.MakeConnectionString(SQLType.SQLServer, server, database, null, ds.sql_logon_user, password, ds.TrustServerCertificate, ds.Encrypt);
		}

		/// <summary>
		/// Builds the aggregate table name from the shared prefix, the interval and the unit. Unit
		/// 2 gives HOUR, unit 3 gives DAY, and 1 or any other value gives MINUTE. Intervals above 1
		/// take a plural S, so interval 15 with unit 1 gives "..._15_MINUTES" and interval 1 with
		/// unit 2 gives "..._1_HOUR".
		/// </summary>
		static public string AggrSqlTable(this AOF_DATA.Models.DataStoreCustomIntervalTable ds_interval)
		{
			string table;
			switch (ds_interval.interval_unit)
			{
				case 1: default: table = String.Format("{0}_{1}_MINUTE", "PELVATRA_FORECASTER_PRD_DAUGHTER", ds_interval.interval); break;
				case 2: table = String.Format("{0}_{1}_HOUR", "PELVATRA_FORECASTER_PRD_DAUGHTER", ds_interval.interval); break;
				case 3: table = String.Format("{0}_{1}_DAY", "PELVATRA_FORECASTER_PRD_DAUGHTER", ds_interval.interval); break;
			}

			if (ds_interval.interval > 1)
				table += "S";

			return table;
		}

		/// <summary>
		/// For a shard, the trailing underscore and 8-character date suffix (9 characters) are
		/// removed, so all shards share their base table's key. Keys are upper-cased to match
		/// keepdata.
		/// </summary>
		static public string GetDSTableKeyName(this string sqltable, bool bShard)
		{
			if (bShard)
				return sqltable.Substring(0, sqltable.Length - 9).ToUpper();
			else
				return sqltable.ToUpper();
		}

		/// <summary>
		/// Doubles ']' so the name stays inside bracket quoting; null passes through unchanged.
		/// </summary>
		static public string QuoteSqlName(this string name)
		{
			return name == null ? null : name.Replace("]", "]]");
		}

        /// <summary>
        /// Builds a T-SQL loop that deletes up to the batch size rows per pass where timeCol is
        /// older than retainDays before the current UTC time. Each pass that deletes rows raises a
        /// severity-10 message with the comma-grouped count, and the loop stops after a pass that
        /// deletes fewer rows than the batch size. With batch 3000 and 7500 old rows, the passes
        /// delete 3000, 3000 and 1500. This cutoff counts from the current time, not from midnight
        /// like keepDate.
        /// </summary>
        static public string GetPurgeDSSql(this string sqltable, string timeCol, int retainDays)
		{
			string delay = String.Empty;
			// A null g_iSlowMinutes compares as false, so no delay is added; "/slow" gives
			// "WAITFOR DELAY '00:01:00'" before every pass.
			if (GlobalVariables.g_iSlowMinutes > 0) 
			{
				delay = String.Format("WAITFOR DELAY '{0}'", TimeSpan.FromMinutes(GlobalVariables.g_iSlowMinutes.Value).ToString("hh\\:mm\\:ss"));
			}

			return String.Format(@"
DECLARE 
  @days INT = {0},
  @batchSize INT = {1},
  @deletedRows INT,
  @msg NVARCHAR(MAX);

WHILE 1 = 1  -- Loop until no rows deleted
BEGIN
  {5}

  -- Delete rows older than threshold in batches
  DELETE TOP (@batchSize)
  FROM [dbo].[{2}]
  WHERE {3} < DATEADD(DAY, -@days, GETUTCDATE())

  SET @deletedRows = @@ROWCOUNT;

  IF @deletedRows > 0
	BEGIN
		SET @msg = 'PURGED ' + REPLACE(CONVERT(nvarchar(256), CONVERT(MONEY, @deletedRows), 1), '.00', '') + ' rows ({4})' 
		RAISERROR(@msg, 10, 1)
	END;
  -- Exit loop if no rows deleted in this iteration
  IF @deletedRows < @batchSize
  BREAK;
END;", retainDays, GlobalVariables.g_PurgeBatchSize, sqltable.QuoteSqlName(), timeCol, sqltable == null ? null : sqltable.Replace("'", "''"), delay);
        }
    }

	/// <summary>
	/// One data store's connection details and its retention days per table key; a value of zero or
	/// less means the table is never purged.
	/// </summary>
	class DSInfo
	{
		public string datastore { get; set; }

		public string connectionString { get; set; }

		public string sqlserver { get; set; }

		public string sqldatabase { get; set; }

		public string schema { get; set; }

		public bool shared { get; set; }

		public string name { get; set; }

		public Dictionary<string, int> keepdata { get; set; } = new Dictionary<string, int>();

		public DateTime? last_used_utc { get; set; }

		/// <summary>
		/// Builds the built-in store from DEFAULT_RETAIN_DAYS and returns null when that value is
		/// missing, unparseable or not positive. The same day count applies to the raw table, the
		/// SLA table and the 15-minute, 1-hour and 1-day aggregates. Its empty schema makes
		/// GetDSTableNames look in "dbo".
		/// </summary>
		static public DSInfo GetBaseDSInfo()
		{
			int? time = null;
			ConfigTable retainRepo = AOF_COPIA.Get<ConfigTable>(m => m.key_name == "DEFAULT_RETAIN_DAYS", false);
			if (retainRepo?.key_value != null && Int32.TryParse(retainRepo.key_value, out int days))
				time = days;
			if (time > 0)
			{
				DSInfo baseDs = new DSInfo()
				{
					datastore = String.Empty,
					connectionString = AOF_COPIA.GetConnectionString(),
					sqlserver = GlobalVariables.g_SQLDbCfgInfo.SqlServer,
					sqldatabase = GlobalVariables.g_SQLDbCfgInfo.SqlDatabase,
					schema = String.Empty,

					name = "{default}",
					keepdata = 
					{
						["PELVATRA_FORECASTER_PRD_DAUGHTER_RAW".ToUpper()] = time.Value, 
						["PELVATRA_FORECASTER_PRD_SLA_INTERVAL".ToUpper()] = time.Value,
					}
				};

				DataStoreCustomIntervalTable aggr = new DataStoreCustomIntervalTable() { interval = 15, interval_unit = 1 }; // 15MIN
				baseDs.keepdata[aggr.AggrSqlTable().ToUpper()] = time.Value;

				aggr = new DataStoreCustomIntervalTable() { interval = 1, interval_unit = 2 }; // 1HOUR
				baseDs.keepdata[aggr.AggrSqlTable().ToUpper()] = time.Value;

				aggr = new DataStoreCustomIntervalTable() { interval = 1, interval_unit = 3 }; // 1DAY
				baseDs.keepdata[aggr.AggrSqlTable().ToUpper()] = time.Value;

				// The current time lets this store pass the 24-hour usage check.
				baseDs.last_used_utc = DateTime.UtcNow;

				return baseDs;
			}

			return null;
		}

		/// <summary>
		/// Each custom interval adds or overwrites a key with its own retention, so a later
		/// interval with the same table name replaces an earlier one.
		/// </summary>
		static public DSInfo GetDSInfo(DataStoreTable stor)
		{
			string strConn = stor.SQLConnectionString();
			string server = String.IsNullOrEmpty(stor.sql_server) ? GlobalVariables.g_SQLDbCfgInfo.SqlServer : stor.sql_server;
			string database = String.IsNullOrEmpty(stor.sql_database) ? GlobalVariables.g_SQLDbCfgInfo.SqlDatabase : stor.sql_database;

			DSInfo info = new DSInfo()
			{
				datastore = stor.name,
				connectionString = strConn,
				sqlserver = server,
				sqldatabase = database,
				schema = stor.Schema(),

				keepdata =
				{
					["PELVATRA_FORECASTER_PRD_DAUGHTER_RAW".ToUpper()] = stor.keep_raw_sharding,
					["PELVATRA_FORECASTER_PRD_SLA_INTERVAL".ToUpper()] = stor.keep_sla_interval,
				}
			};

			foreach (var custom in stor.datastorecustomintervals)
			{
				info.keepdata[custom.AggrSqlTable().ToUpper()] = custom.keep_sharding;
			}

			info.name = stor.name;
			info.last_used_utc = stor.last_used_utc;
			return info;
		}

		/// <summary>
		/// Lists the store's tables in its schema, or in "dbo" when the schema is empty, keeping
		/// only daughter tables. A table is sharded when its last '_'-separated token has 8
		/// characters and Utilities.ParseShardingSufix accepts it, in which case its date is
		/// recorded. Tables whose key is not in keepdata are ignored, and those with zero or
		/// negative retention are only logged.
		/// </summary>
		public Dictionary<string, DateTime?> GetDSTableNames()
		{
			DateTime t = default(DateTime);
			Dictionary<string, DateTime?> tables = new Dictionary<string, DateTime?>();

			using (var connection = GlobalVariables.g_SQLDbCfgInfo.SqlType == SQLType.SQLite ? (System.Data.Common.DbConnection)new System.Data.SQLite.SQLiteConnection(connectionString) : new SqlConnection(connectionString))
			{
				connection.Open();
				DataTable dt = connection is SqlConnection ? connection.GetSchema("Tables") : SqliteTables(connection);

				foreach (DataRow row in dt.Rows)
				{
					string tableSchema = (string)row["table_schema"];
					// The && binds before ||, so a table matches either as "dbo" under an empty
					// schema or by a case-insensitive schema match.
					if (string.IsNullOrEmpty(this.schema) && tableSchema == "dbo" || string.Compare(tableSchema, this.schema, true) == 0)
					{
						string tableName = (string)row["table_name"];
						if (tableName.ToUpper().StartsWith("PELVATRA_FORECASTER_PRD_DAUGHTER_"))
						{
							// daughter-related tables
							string[] token = tableName.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
							string suffix = token[token.Length - 1];
							bool bShard;
							DateTime? dtSharding = null;
							if (suffix.Length == 8)
							{
								bShard = Utilities.ParseShardingSufix(suffix, out t);
								if (bShard)
									dtSharding = t;
							}
							else
								bShard = false;

							string keyname = tableName.GetDSTableKeyName(bShard);
							if (keepdata.ContainsKey(keyname))
							{
								if (keepdata[keyname] <= 0)
									log.InfoFormat("Never purge table [{0}].[{1}] ({2})", tableSchema, tableName, datastore);
								else
									tables[tableName] = dtSharding;
							}
						}
					}
				}
			}

			return tables;
		}

		// SQLite has no schemas and no GetSchema("Tables") of this form: its tables, listed under the data store's schema
		DataTable SqliteTables(System.Data.Common.DbConnection connection)
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("table_schema");
			dt.Columns.Add("table_name");
			using (var cmd = connection.CreateCommand())
			{
				cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
				using (var reader = cmd.ExecuteReader())
					while (reader.Read())
						dt.Rows.Add(string.IsNullOrEmpty(this.schema) ? "dbo" : this.schema, reader.GetString(0));
			}
			return dt;
		}

		// The SQLite form of GetPurgeDSSql and of dropping an expired sharding table
		public void PurgeSqlite(string sqltable, DateTime? time, int keepDays)
		{
			using (var connection = new System.Data.SQLite.SQLiteConnection(connectionString))
			using (var cmd = connection.CreateCommand())
			{
				connection.Open();
				if (time == null)
				{
					// Non-sharded tables get a single unbatched DELETE whose cutoff, now minus
					// keepDays, is bound as a parameter. Sharded tables use the same midnight
					// cutoff as the SQL Server path.
					string timeCol = sqltable.ToUpper().StartsWith("PELVATRA_FORECASTER_PRD_DAUGHTER_RAW") ? "SNAP_TIME_UTC"
						: sqltable.ToUpper().StartsWith("PELVATRA_FORECASTER_PRD_SLA_INTERVAL") ? "UP_TIME_UTC" : "START_SNAP_TIME_UTC";
					cmd.CommandText = String.Format("DELETE FROM [{0}] WHERE [{1}] < @cutoff", sqltable.QuoteSqlName(), timeCol);
					cmd.Parameters.AddWithValue("@cutoff", DateTime.UtcNow.AddDays(-keepDays));
					log.InfoFormat("PURGED {0} rows ({1})", cmd.ExecuteNonQuery(), sqltable);
				}
				else if (time < DateTime.UtcNow.Date.Subtract(TimeSpan.FromDays(keepDays)))
				{
					cmd.CommandText = String.Format("DROP TABLE [{0}]", sqltable.QuoteSqlName());
					cmd.ExecuteNonQuery();
					log.InfoFormat("PURGED AND DROPPED table [{0}]", sqltable);
				}
			}
		}

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}     

    /// <summary>
    /// Supplies product details and the log file path to the shared log4net setup used by
    /// ConfigureLogger.
    /// </summary>
    class Log4NetWrapper : Log4NetWrapperBase
    {
		public override string GetProductName()
		{
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false);
            return productAttribute.Product;
		}

		public override string GetProductVersion()
		{
			return String.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
		}

		protected override string GetEngineName()
		{
			// Uses the machine name, not the alias.
			return Environment.MachineName;
		}

		public override bool IsServiceCode()
		{
			return true;
		}

        protected override string GetLogFilePath()
        {
            // A relative path, so its location depends on how the base class resolves it.
            return "LOGS\\AOFSvc_Log.txt";
        }
	}
}
