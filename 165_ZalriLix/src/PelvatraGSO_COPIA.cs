/*
 * Routes typed database work to one of three backends: SQL Server, SQL Server Compact or SQLite.
 * Each backend is reached through its own Entity Framework context and its own COPIA_Interface
 * helper. Initialize must run first, because it stores the backend type, connection string and
 * tuning values in GlobalVariables, and every later call reads these to pick a helper or build a
 * context. The generic Get, Query, Add, Update and Delete methods compare typeof(T) with a fixed
 * list of table models, run the matching DbSet query, and throw MyUserException for any other
 * type. Get and ReleaseLock also manage a per-record lock on location and contact rows.
 */
using RalriTor;
using RalriTor.Helper;
using RalriTor.MSSQL;
using GarroLia;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using ObmeTo;
using MelvaVik;
using ArgentGSO_DB_SQLITE;
using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;
using DrareVel;
using System.Diagnostics;
using System.Threading;
using System.IO;
using PelvatraGSO_DataContext = ArgentGSO_DATA.ArgentGSO_DataContext;

namespace ZalriLix
{
	/// <summary>
	/// Holds no instance state. Everything it shares lives in GlobalVariables, so two callers that
	/// run Initialize with different settings overwrite each other's backend choice and connection
	/// string.
	/// </summary>
	public static class PelvatraGSO_COPIA
	{
		/// <summary>
		/// One log4net logger for the class, named after the declaring type. It records the fatal
		/// exceptions caught in Initialize, CheckDatabase and GetSqlServerUtcHelper, and the failed
		/// table checks.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Builds the indented JSON text that Initialize later passes to the SQL Server helper.
		/// Each argument is copied straight into SQLServerInitJson. Only sqlmi is translated, and
		/// only when it is neither null nor empty.
		/// </summary>
		public static string GetSqlServerJson(string server, string database, string sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool? log_sql_to_console = null)
		{
			//******************************************************************************
			SQLServerInitJson json = new SQLServerInitJson
			{
				sql_server = server,
				database = database,
				sql_logon = logon,
				sql_password = password,
				TrustServerCertificate = trust_server_certificate,
				Encrypt = encrypt,
				log_sql_to_console = log_sql_to_console
			};

			// A null or empty sqlmi leaves the sqlmi member at whatever value SQLServerInitJson
			// starts with.
			if (!string.IsNullOrEmpty(sqlmi))
			{
				// The match ignores case: "adpass" and "AdPass" both give ADPASS, and
				// "adintegrate" gives ADINTEGRATE. Any other non-empty text, such as "sql", falls
				// back to SQLSERVER rather than failing.
				if (sqlmi.ToUpper() == "ADPASS")
					json.sqlmi = DrareVel.SQLMILogonOption.ADPASS;
				else if (sqlmi.ToUpper() == "ADINTEGRATE")
					json.sqlmi = DrareVel.SQLMILogonOption.ADINTEGRATE;
				else
					json.sqlmi = DrareVel.SQLMILogonOption.SQLSERVER;
			}

			// NullValueHandling.Ignore drops members whose value is null, so a log_sql_to_console
			// of null is left out of the text instead of being written as null.
			return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
		}

		/// <summary>
		/// Same pattern for SQL Server Compact: the file path becomes the database member, and null
		/// members are dropped from the indented output.
		/// </summary>
		public static string GetSqlServerCompactJson(string path, bool? log_sql_to_console = null)
		{
			//******************************************************************************
			RalriTor.SCE.SQLServerCompactInitJson json = new RalriTor.SCE.SQLServerCompactInitJson
			{
				database = path,
				log_sql_to_console = log_sql_to_console
			};

			return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
		}

		/// <summary>
		/// Same pattern for SQLite: the path goes into database, and a null log_sql_to_console is
		/// omitted from the output.
		/// </summary>
		public static string GetSqliteJson(string path, bool? log_sql_to_console = null)
		{
			//******************************************************************************
			RalriTor.SQLITE.SQLiteInitJson json = new RalriTor.SQLITE.SQLiteInitJson
			{
				database = path,
				log_sql_to_console = log_sql_to_console
			};

			return JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
		}

		/// <summary>
		/// Returns the stored batch size, with 30 as the fallback for anything not positive. A
		/// stored 0 or -5 gives 30, while a stored 50 gives 50.
		/// </summary>
		public static int GetBatchUpdateSize()
		{
			//******************************************************************************
			if(GlobalVariables.g_batch_update_size <= 0)
				return 30;

			return GlobalVariables.g_batch_update_size;
		}

		/// <summary>
		/// Returns the connection string as Initialize left it, including any extra text appended
		/// there.
		/// </summary>
		public static string GetConnectionString()
		{
			//******************************************************************************
			return GlobalVariables.g_connection_string;
		}

		/// <summary>
		/// Casts the stored backend enum to int. The number is whatever value that enum member
		/// carries.
		/// </summary>
		public static int GetDBType()
		{
			//******************************************************************************
			return (int)GlobalVariables.g_db_type;
		}

		/// <summary>
		/// Sets up the shared state that every other method depends on. It picks the backend helper
		/// for type and lets the helper parse Json into a connection string and optional extra
		/// settings. It then appends connectionStringExtra and copies any extra settings into
		/// GlobalVariables. Returns the helper's success flag. An unknown type or any exception
		/// gives false, and the exception is logged as fatal rather than rethrown.
		/// </summary>
		public static bool Initialize(PelvatraGSO_DBType type, string Json, string connectionStringExtra, UpdateProgressMessage updateProgressMessage = null)
		{
			//******************************************************************************
			try
			{
				// The progress callback is stored before the backend is chosen, so the helpers
				// later built by CheckObjectDB and ClearObjectDB receive the same callback. It
				// stays stored even when this call then fails.
				GlobalVariables.g_updateProgressMessage = updateProgressMessage;
				COPIA_Interface G;

				// The helper chosen here is used only for the Initialize call below and is not
				// kept. An unknown type returns false in the default branch, before g_db_type is
				// changed.
				switch (type)
				{
					case PelvatraGSO_DBType.SQLServer:
						// Each helper is given the stored progress callback, which is null when
						// the caller passed none.
						G = new PelvatraGSO_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
						break;
					case PelvatraGSO_DBType.SQLServerCompact:
						G = new PelvatraGSO_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
						break;
					case PelvatraGSO_DBType.SQLite:
						G = new PelvatraGSO_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
						break;
					default:
						log.ErrorFormat("Unknown DB type: {0}", type);
						return false;
				}

				// The backend type is recorded before the helper parses Json, so it stays set even
				// when G.Initialize returns false or throws.
				GlobalVariables.g_db_type = type;

				COPIA_InitExtra init_extra;
				// The helper writes the connection string straight into the global through the out
				// parameter. On any normal return the global is replaced, whatever the result flag
				// says.
				bool _ret = G.Initialize(Json, out GlobalVariables.g_connection_string, out init_extra);

				// Extra text is appended only after a successful parse, and only when it is not
				// empty.
				if (_ret && !string.IsNullOrEmpty(connectionStringExtra))
				{
					// A separator is added only when missing. "Data Source=a.db" plus
					// "Pooling=False" becomes "Data Source=a.db;Pooling=False", while "Data
					// Source=a.db;" gets no second semicolon.
					if (!GlobalVariables.g_connection_string.EndsWith(";"))
						GlobalVariables.g_connection_string += ";";

					GlobalVariables.g_connection_string += connectionStringExtra;
				}

				// Extra settings are applied even when _ret is false, as long as the helper
				// returned an object. Each setting is nullable, and a null one leaves the current
				// global untouched, so values from an earlier Initialize carry over.
				if (init_extra != null)
				{
					// The stale-minutes value feeds RequireLockHelper's takeover rule; the batch
					// size feeds GetBatchUpdateSize; the SQL log flag is passed to every data
					// context built later.
					if (init_extra.lock_stale_minutes != null)
						GlobalVariables.g_lock_stale_minutes = (int)init_extra.lock_stale_minutes;

					if (init_extra.batch_update_size != null)
						GlobalVariables.g_batch_update_size = (int)init_extra.batch_update_size;

					if (init_extra.log_sql_to_console != null)
						GlobalVariables.g_sql_log = (bool)init_extra.log_sql_to_console;
				}

				return _ret;
			}
			catch (Exception ex)
			{
				// Exceptions do not reach the caller. After both log lines the method falls
				// through to return false.
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

			return false;
		}

		/// <summary>
		/// Reports whether a connection can be opened with the current settings. The connection
		/// string is handed back before the attempt, so the caller gets it even on failure. Any
		/// exception yields false and is not logged, including the one GetDbContext throws when no
		/// known backend is set.
		/// </summary>
		public static bool TestSqlBackend(out string connectionString)
		{
			//******************************************************************************
			connectionString = GlobalVariables.g_connection_string;

			try
			{
				using (var context = GetDbContext())
				{
					// Opening and closing the connection tests it without running any query.
					context.Database.Connection.Open();
					context.Database.Connection.Close();
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Checks that the table behind model type T exists. It maps T to a fixed table name and
		/// asks the backend helper's TestSqlTable. A new helper is built on every call from
		/// g_db_type. Without a known backend this logs an error and returns false, but an unmapped
		/// T throws MyUserException.
		/// </summary>
		public static bool CheckObjectDB<T>(bool bNoChildTable = false)
		{
			//******************************************************************************
			COPIA_Interface G;

			// Same backend switch as Initialize. Here the default branch means g_db_type matches
			// none of the three backends.
			switch (GlobalVariables.g_db_type)
			{
				case PelvatraGSO_DBType.SQLServer:
					G = new PelvatraGSO_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
					break;
				case PelvatraGSO_DBType.SQLServerCompact:
					G = new PelvatraGSO_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
					break;
				case PelvatraGSO_DBType.SQLite:
					G = new PelvatraGSO_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
					break;
				default:
					log.Error("DAL library has not been initialized yet");
					return false;
			}

			//******************************************************************************
			if (typeof(T) == typeof(SystemEventTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_SYSTEM_EVENT");

			// The first five types map straight to their own tables, whatever bNoChildTable holds.
			if (typeof(T) == typeof(OmegaGSOTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_GSO");

			if (typeof(T) == typeof(OmegaUserTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_USER");

			if (typeof(T) == typeof(OmegaSecurityTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_SECURITY");

			if (typeof(T) == typeof(OmegaLockTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LOCK");

			// With bNoChildTable false, any type not matched above is answered here by testing the
			// location table and its preferred-engine table. Both tables must exist for true.
			if (!bNoChildTable)
			{
				if (!G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LOCATION"))
					return false;

				if (!G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE"))
					return false;

				return true;
			}

			// With bNoChildTable true, each remaining type is tested against its own table only.
			// For example, CheckObjectDB<OmegaContactTable>(true) tests VALNEVO_OMEGA_CONTACT
			// alone.
			if (typeof(T) == typeof(OmegaLocationTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LOCATION");

			if (typeof(T) == typeof(OmegaLocationPreferEngineTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE");

			if (typeof(T) == typeof(OmegaContactTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_CONTACT");

			if (typeof(T) == typeof(ClusterLockTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_CLUSTER");

			if (typeof(T) == typeof(OmegaLastRunTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LAST_RUN");

			if (typeof(T) == typeof(UserEventTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_USER_EVENT");

			if (typeof(T) == typeof(OmegaTagTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_TAG");

			if (typeof(T) == typeof(CommonConfigTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "DRAREVEL_CONFIGURATION");

			if (!bNoChildTable)
			{
				if (!G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ENGINE"))
					return false;

				return true;
			}

			if (typeof(T) == typeof(OmegaMotorTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ENGINE");

			if (typeof(T) == typeof(ArgentGSO_DATA.Models.OmegaAuditTable))
				return G.TestSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_AUDIT");

			// Reached only by a type outside the mapped set. This exception is not caught here,
			// unlike the missing-backend case above, which returns false.
			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// Verifies every mapped table in a fixed order and stops at the first one missing, logging
		/// its model type so the log names what failed. All checks pass true, so each model tests
		/// only its own table. Any exception, including one for an unmapped type or a helper
		/// failure, is logged as fatal and becomes false.
		/// </summary>
		public static bool CheckDatabase()
		{
			//******************************************************************************
			try
			{
				// The order only decides which missing table is reported first. No check depends
				// on an earlier one beyond the early stop.
				if (!CheckObjectDB<SystemEventTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(SystemEventTable));
					return false;
				}

				if (!CheckObjectDB<OmegaGSOTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaGSOTable));
					return false;
				}

				if (!CheckObjectDB<OmegaUserTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaUserTable));
					return false;
				}
				if (!CheckObjectDB<OmegaSecurityTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaSecurityTable));
					return false;
				}

				if (!CheckObjectDB<OmegaLockTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaLockTable));
					return false;
				}

				if (!CheckObjectDB<OmegaLocationTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaLocationTable));
					return false;
				}

				if (!CheckObjectDB<OmegaLocationPreferEngineTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaLocationPreferEngineTable));
					return false;
				}

				if (!CheckObjectDB<OmegaContactTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaContactTable));
					return false;
				}

				if (!CheckObjectDB<ClusterLockTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(ClusterLockTable));
					return false;
				}

				if (!CheckObjectDB<OmegaLastRunTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaLastRunTable));
					return false;
				}

				if (!CheckObjectDB<UserEventTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(UserEventTable));
					return false;
				}

				if (!CheckObjectDB<OmegaTagTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaTagTable));
					return false;
				}

				if (!CheckObjectDB<CommonConfigTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(CommonConfigTable));
					return false;
				}

				if (!CheckObjectDB<OmegaMotorTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaMotorTable));
					return false;
				}

				// Last check. Reaching the return below means all fifteen tables answered true.
				if (!CheckObjectDB<OmegaAuditTable>(true))
				{
					log.ErrorFormat("Failed to check database integrity: {0}", typeof(OmegaAuditTable));
					return false;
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
		/// Empties the table behind model type T through the backend helper's ClearSqlTable. Unlike
		/// CheckObjectDB, it throws MyUserException when no known backend is set, and it also
		/// throws for an unmapped type. Each branch returns right after its call, so at most one
		/// table is cleared per call.
		/// </summary>
		public static void ClearObjectDB<T>()
		{
			//******************************************************************************
			COPIA_Interface G;

			switch (GlobalVariables.g_db_type)
			{
				case PelvatraGSO_DBType.SQLServer:
					G = new PelvatraGSO_MSSQL_COPIA(GlobalVariables.g_updateProgressMessage);
					break;
				case PelvatraGSO_DBType.SQLServerCompact:
					G = new PelvatraGSO_SCE_COPIA(GlobalVariables.g_updateProgressMessage);
					break;
				case PelvatraGSO_DBType.SQLite:
					G = new PelvatraGSO_SQLITE_COPIA(GlobalVariables.g_updateProgressMessage);
					break;
				default:
					throw new MyUserException("DAL library has not been initialized yet");
			}

			//******************************************************************************
			if (typeof(T) == typeof(SystemEventTable))
			{
				// The third argument is true for every table here except VALNEVO_OMEGA_LOCATION.
				// What it does is decided inside ClearSqlTable.
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_SYSTEM_EVENT", true);
				return;
			}

			if (typeof(T) == typeof(OmegaGSOTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_GSO", true);
				return;
			}

			if (typeof(T) == typeof(OmegaUserTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_USER", true);
				return;
			}

			if (typeof(T) == typeof(OmegaSecurityTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_SECURITY", true);
				return;
			}

			if (typeof(T) == typeof(OmegaLockTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LOCK", true);
				return;
			}

			if (typeof(T) == typeof(OmegaLocationPreferEngineTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LOCATION_PREFERRED_ENGINE", true);
				return;
			}

			if (typeof(T) == typeof(OmegaLocationTable))
			{
				// The only call in this method that passes false as the third argument.
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LOCATION", false);
				return;
			}

			if (typeof(T) == typeof(OmegaContactTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_CONTACT", true);
				return;
			}

			if (typeof(T) == typeof(ClusterLockTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_CLUSTER", true);
				return;
			}

			if (typeof(T) == typeof(OmegaLastRunTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_LAST_RUN", true);
				return;
			}

			if (typeof(T) == typeof(UserEventTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_USER_EVENT", true);
				return;
			}

			if (typeof(T) == typeof(OmegaTagTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_TAG", true);
				return;
			}

			if (typeof(T) == typeof(CommonConfigTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "DRAREVEL_CONFIGURATION", true);
				return;
			}

			if (typeof(T) == typeof(OmegaMotorTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_ENGINE", true);
				return;
			}

			if (typeof(T) == typeof(ArgentGSO_DATA.Models.OmegaAuditTable))
			{
				G.ClearSqlTable(GlobalVariables.g_connection_string, "VALNEVO_OMEGA_AUDIT", true);
				return;
			}

			// Reached only by a type outside the mapped set. No table has been touched at this
			// point.
			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// Returns the current UTC time: from the database server when the backend is SQL Server,
		/// and from the local clock otherwise. SqlUtc is preset to the local UTC time, so every
		/// path, failures included, leaves it holding a value. The result is false only when the
		/// SQL Server query returns no row or an exception occurs.
		/// </summary>
		public static bool GetSqlServerUtcHelper(out DateTime SqlUtc)
		{
			SqlUtc = DateTime.UtcNow;
			//******************************************************************************
			try
			{
				// Only SQL Server is asked for its clock.
				if (GlobalVariables.g_db_type == PelvatraGSO_DBType.SQLServer)
				{
					// A separate SQL Server context is opened just for this query. It is built
					// directly rather than through GetDbContext, so no audit user is attached.
					using (ObmeTo.PelvatraGSO_DataContext sqldb = new ObmeTo.PelvatraGSO_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log))
					{
						// GETUTCDATE() yields one row. The loop returns on its first row, so the
						// foreach only serves to read that single value.
						foreach (var row in sqldb.Database.SqlQuery<DateTime>("select GETUTCDATE();"))
						{
							SqlUtc = row;
							return true;
						}

						// Reached only when the query returned no rows. SqlUtc keeps the local
						// time.
						return false;
					}
				}

				// SQL Server Compact and SQLite are not queried. The local clock value set at the
				// start is returned together with true.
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
		/// Builds a new data context for the active backend and attaches the audit user. Each
		/// backend has its own context class, and all are returned as the shared ArgentGSO_DATA
		/// context type named here by the alias. The caller owns the context and must dispose it.
		/// The convenience overloads of Get, Query, Add, Update and Delete do this with using
		/// blocks.
		/// </summary>
		public static PelvatraGSO_DataContext GetDbContext(DbAuditUser auditUser = null)
		{
			//******************************************************************************
			PelvatraGSO_DataContext context;
			switch (GlobalVariables.g_db_type)
			{
				case PelvatraGSO_DBType.SQLServer:
					context = new ObmeTo.PelvatraGSO_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
					break;
				case PelvatraGSO_DBType.SQLServerCompact:
					context = new MelvaVik.PelvatraGSO_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
					break;
				case PelvatraGSO_DBType.SQLite:
					context = new ArgentGSO_DB_SQLITE.PelvatraGSO_DataContext(GlobalVariables.g_connection_string, GlobalVariables.g_sql_log);
					break;
				default:
					// Reached when g_db_type matches none of the three backends. Every method that
					// needs a context then throws.
					throw new MyUserException("DAL library has not been initialized yet");
			}

			// The audit user is stored on the context itself. Null is allowed and is the default.
			context.auditUser = auditUser;
			return context;
		}

		//******************************************************************************
		// Validate Locks
		private static LockOperationStatus RequireLockHelper(STLock lck)
		{
			//******************************************************************************
			if (lck.status == null || lck.status == LockStatus.LOCK_STATUS_FREE)
				return LockOperationStatus.GOT_LOCK;

			// A lock already held by this same user, machine, domain and process id counts as
			// ours, so re-locking a record this process holds succeeds. The thread id is not
			// compared, so any thread of the process qualifies.
			if (lck.user == Environment.UserName && lck.machine == Environment.MachineName &&
				lck.domain == Environment.UserDomainName && lck.process_id == Process.GetCurrentProcess().Id)
				return LockOperationStatus.GOT_LOCK;

			// the question now is, is the lock stale
			if (lck.lock_time_utc == null)
				return LockOperationStatus.GOT_LOCK;

			// Elapsed time is measured on this machine's UTC clock against lock_time_utc, which
			// the holder wrote from its own clock in RequireLock.
			TimeSpan elapsed = (DateTime.UtcNow - ((DateTime)lck.lock_time_utc));
			// The comparison is strict. With g_lock_stale_minutes at 30, a lock taken 30.5 minutes
			// ago is taken over, a lock taken 20 minutes ago is not, and one taken exactly 30
			// minutes ago is not yet stale.
			if (elapsed.TotalMinutes > GlobalVariables.g_lock_stale_minutes)
				return LockOperationStatus.GOT_LOCK;

			// The lock is held by another owner and is still fresh.
			return LockOperationStatus.LOCK_NOT_AVAILABLE;
		}

		/// <summary>
		/// Applies the rule from RequireLockHelper and, when the lock is allowed, stamps it with
		/// the current owner. A fresh lock held by someone else throws MyUserException naming the
		/// domain, user, machine and lock time. The stamping only changes the tracked entity; it
		/// reaches the database when the caller saves the context, which Get does straight after.
		/// </summary>
		private static LockOperationStatus RequireLock(STLock lck)
		{
			LockOperationStatus ret = RequireLockHelper(lck);

			// When this throws, lck is left unchanged. lock_time_utc is not null here, because
			// RequireLockHelper only refuses a lock that has a time.
			if (ret == LockOperationStatus.LOCK_NOT_AVAILABLE)
				throw new MyUserException("Object is locked by {0}\\{1} at workstation {2} (UTC: {3})",
					lck.domain, lck.user, lck.machine, ((DateTime)lck.lock_time_utc).ToString("dd MMM yyyy HH:mm:ss"));

			if(ret == LockOperationStatus.STOLE_LOCK)
				log.WarnFormat("Stolen object lock owned by  {0}\\{1} at workstation {2} (UTC: {3})",
					lck.domain, lck.user, lck.machine, ((DateTime)lck.lock_time_utc).ToString("dd MMM yyyy HH:mm:ss"));

			// Every field is overwritten, even when re-locking our own record, so lock_time_utc
			// restarts and the stale timer counts from this call.
			lck.status = LockStatus.LOCK_STATUS_HELD;
			lck.component = GlobalVariables.g_lock_component_type;
			lck.user_type = GlobalVariables.g_lock_user_type;
			lck.user = Environment.UserName;
			lck.machine = Environment.MachineName;
			lck.domain = Environment.UserDomainName;
			// The module is only the file name of the process's entry assembly, without its
			// directory.
			lck.module = Path.GetFileName(Assembly.GetEntryAssembly().Location);
			// Both the process id and the thread id are recorded, but RequireLockHelper and
			// FreeLock compare only the process id.
			lck.process_id = Process.GetCurrentProcess().Id;
			lck.thread_id = Thread.CurrentThread.ManagedThreadId;
			lck.lock_time_utc = DateTime.UtcNow;

			return ret;
		}

		/// <summary>
		/// Returns the first row of table T that matches pr, or null when none does, and leaves the
		/// row tracked in the caller's context. With requireLock true, location and contact rows
		/// are locked and the lock is saved at once. Every other mapped type throws
		/// MyUserException, but only after a row was found, so a lock request that matches nothing
		/// returns null.
		/// </summary>
		public static T Get<T>(PelvatraGSO_DataContext context, Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
		{
			//******************************************************************************
			if (typeof(T) == typeof(SystemEventTable))
			{
				// T equals SystemEventTable here, so this cast is an identity conversion and pr_
				// is the caller's predicate. The same holds in each branch below.
				Expression<Func<SystemEventTable, bool>> pr_ = pr as Expression<Func<SystemEventTable, bool>>;

				// With no OrderBy, the database decides which matching row comes first when
				// several match.
				SystemEventTable data = context.systemevents.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				// Lock requests on this type are refused. The check sits after the null test, so
				// such a request that matches nothing still returns null instead of throwing.
				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(SystemEventTable));

				return data as T;
			}

			if (typeof(T) == typeof(OmegaGSOTable))
			{
				Expression<Func<OmegaGSOTable, bool>> pr_ = pr as Expression<Func<OmegaGSOTable, bool>>;

				OmegaGSOTable data = context.omegagsos.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaGSOTable));
				
				return data as T;
			}

			if (typeof(T) == typeof(OmegaUserTable))
			{
				Expression<Func<OmegaUserTable, bool>> pr_ = pr as Expression<Func<OmegaUserTable, bool>>;

				OmegaUserTable data = context.omegausers.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaUserTable));
				
				return data as T;
			}

			if (typeof(T) == typeof(OmegaSecurityTable))
			{
				Expression<Func<OmegaSecurityTable, bool>> pr_ = pr as Expression<Func<OmegaSecurityTable, bool>>;

				OmegaSecurityTable data = context.omegasecuritys.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaSecurityTable));
				
				return data as T;
			}

			if (typeof(T) == typeof(OmegaLockTable))
			{
				Expression<Func<OmegaLockTable, bool>> pr_ = pr as Expression<Func<OmegaLockTable, bool>>;

				OmegaLockTable data = context.omegalocks.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaLockTable));

				return data as T;
			}

			if (typeof(T) == typeof(OmegaLocationTable))
			{
				Expression<Func<OmegaLocationTable, bool>> pr_ = pr as Expression<Func<OmegaLocationTable, bool>>;

				// Include loads the preferred-engine child collection in the same query, so it is
				// filled even after the convenience overload has disposed the context.
				var data = context.omegalocations.Include("omegalocationpreferengines").Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
				{
					// RequireLock either throws for a foreign fresh lock or stamps
					// data.record_lock in memory. Its return value is not used here, because any
					// refusal arrives as an exception.
					RequireLock(data.record_lock);

					try
					{
						// SaveChanges writes every pending change in the context. When the caller
						// passed a context that already holds edits, those are saved together with
						// the lock.
						context.SaveChanges();
					}
					catch (Exception ex)
					{
						// Only the message of the original exception is kept. The inner exception
						// and its stack are not attached.
						throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
					}
				}

				return data as T;
			}

			if (typeof(T) == typeof(OmegaContactTable))
			{
				Expression<Func<OmegaContactTable, bool>> pr_ = pr as Expression<Func<OmegaContactTable, bool>>;

				OmegaContactTable data = context.omegacontacts.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
				{
					// Same lock-and-save flow as for locations, but no child collection is loaded.
					RequireLock(data.record_lock);

					try
					{
						context.SaveChanges();
					}
					catch (Exception ex)
					{
						throw new MyUserException("Failed to lock object. Exception: {0}", ex.Message);
					}
				}

				return data as T;
			}

			if (typeof(T) == typeof(ClusterLockTable))
			{
				Expression<Func<ClusterLockTable, bool>> pr_ = pr as Expression<Func<ClusterLockTable, bool>>;

				ClusterLockTable data = context.clusterlocks.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(ClusterLockTable));

				return data as T;
			}

			if (typeof(T) == typeof(OmegaLastRunTable))
			{
				Expression<Func<OmegaLastRunTable, bool>> pr_ = pr as Expression<Func<OmegaLastRunTable, bool>>;

				OmegaLastRunTable data = context.omegalastruns.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaLastRunTable));

				return data as T;
			}

			if (typeof(T) == typeof(UserEventTable))
			{
				Expression<Func<UserEventTable, bool>> pr_ = pr as Expression<Func<UserEventTable, bool>>;

				UserEventTable data = context.userevents.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(UserEventTable));

				return data as T;
			}

			if (typeof(T) == typeof(OmegaTagTable))
			{
				Expression<Func<OmegaTagTable, bool>> pr_ = pr as Expression<Func<OmegaTagTable, bool>>;

				OmegaTagTable data = context.omegatags.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaTagTable));

				return data as T;
			}

			if (typeof(T) == typeof(CommonConfigTable))
			{
				Expression<Func<CommonConfigTable, bool>> pr_ = pr as Expression<Func<CommonConfigTable, bool>>;

				CommonConfigTable data = context.commonconfigs.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(CommonConfigTable));

				return data as T;
			}

			if (typeof(T) == typeof(OmegaMotorTable))
			{
				Expression<Func<OmegaMotorTable, bool>> pr_ = pr as Expression<Func<OmegaMotorTable, bool>>;

				OmegaMotorTable data = context.omegamotors.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaMotorTable));

				return data as T;
			}

			if (typeof(T) == typeof(OmegaAuditTable))
			{
				Expression<Func<OmegaAuditTable, bool>> pr_ = pr as Expression<Func<OmegaAuditTable, bool>>;

				OmegaAuditTable data = context.omegaaudits.Where(pr_).FirstOrDefault();

				if (data == null)
					return default(T);

				if (requireLock)
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaAuditTable));

				return data as T;
			}


			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// Runs the context overload on a fresh context that is disposed before returning, so the
		/// row comes back no longer tracked. Later edits to it need a new context, for example
		/// through Update. A requested lock has already been saved by then.
		/// </summary>
		public static T Get<T>(Expression<Func<T, bool>> pr, bool requireLock = false) where T : class
		{
			//******************************************************************************
			T ret;

			using (PelvatraGSO_DataContext context = GetDbContext())
			{
				ret = Get<T>(context, pr, requireLock);
			}

			return ret;
		}

		//******************************************************************************
		private static bool FreeLock(STLock lck)
		{
			// A lock that is free, or has never been set, needs no save. Returning false tells
			// ReleaseLock to skip SaveChanges.
			if (lck.status == null || lck.status == LockStatus.LOCK_STATUS_FREE)
				return false;

			// Ownership is judged by user, machine, domain and process id, as in
			// RequireLockHelper. Only status is cleared; the other owner fields keep their values.
			if (lck.user == Environment.UserName && lck.machine == Environment.MachineName &&
				lck.domain == Environment.UserDomainName && lck.process_id == Process.GetCurrentProcess().Id)
			{
				lck.status = LockStatus.LOCK_STATUS_FREE;
				return true;
			}

			// The lock is held by someone else, for example a process that took it over after it
			// went stale. The message names the current holder.
			throw new MyUserException("Object was stolen by {0}\\{1} at workstation {2} (UTC: {3})",
				lck.domain, lck.user, lck.machine, ((DateTime)lck.lock_time_utc).ToString("dd MMM yyyy HH:mm:ss"));
		}

		//******************************************************************************
		public static void ReleaseLock<T>(Expression<Func<T, bool>> pr) where T : class
		{
			//******************************************************************************
			using (PelvatraGSO_DataContext context = GetDbContext())
			{
				// Opens its own context and frees the lock on the first matching row. Only
				// OmegaLocationTable and OmegaContactTable carry a lock; every other mapped type
				// throws MyUserException, as in Get. Unlike Get, a predicate that matches nothing
				// throws here instead of returning quietly.
				if (typeof(T) == typeof(SystemEventTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(SystemEventTable));

				if (typeof(T) == typeof(OmegaGSOTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaGSOTable));

				if (typeof(T) == typeof(OmegaUserTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaUserTable));

				if (typeof(T) == typeof(OmegaSecurityTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaSecurityTable));

				if (typeof(T) == typeof(OmegaLockTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaLockTable));

				if (typeof(T) == typeof(OmegaLocationTable))
				{
					Expression<Func<OmegaLocationTable, bool>> pr_ = pr as Expression<Func<OmegaLocationTable, bool>>;

					// The child collection is not loaded here, since only the lock fields change.
					OmegaLocationTable data = context.omegalocations.Where(pr_).FirstOrDefault();

					if (data == null)
						throw new MyUserException("No object is found");

					// SaveChanges runs only when FreeLock actually cleared a held lock. A lock
					// that was already free returns without writing, and the context is disposed
					// when the using block ends either way.
					if (FreeLock(data.record_lock))
					{
						try
						{
							context.SaveChanges();
							return;
						}
						catch (Exception ex)
						{
							// As in Get, only the message of the original exception is carried
							// into the new one.
							throw new MyUserException("Failed to release object lock: OmegaLocationTable. Exception: {0}", ex.Message);
						}
					}

					return;
				}

				if (typeof(T) == typeof(OmegaContactTable))
				{
					Expression<Func<OmegaContactTable, bool>> pr_ = pr as Expression<Func<OmegaContactTable, bool>>;

					OmegaContactTable data = context.omegacontacts.Where(pr_).FirstOrDefault();

					if (data == null)
						throw new MyUserException("No object is found");

					if (FreeLock(data.record_lock))
					{
						try
						{
							context.SaveChanges();
							return;
						}
						catch (Exception ex)
						{
							throw new MyUserException("Failed to release object lock: OmegaContactTable. Exception: {0}", ex.Message);
						}
					}

					return;
				}

				if (typeof(T) == typeof(ClusterLockTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(ClusterLockTable));

				if (typeof(T) == typeof(OmegaLastRunTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaLastRunTable));

				if (typeof(T) == typeof(UserEventTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(UserEventTable));

				if (typeof(T) == typeof(OmegaTagTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaTagTable));

				if (typeof(T) == typeof(CommonConfigTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(CommonConfigTable));

				if (typeof(T) == typeof(OmegaMotorTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaMotorTable));

				if (typeof(T) == typeof(OmegaAuditTable))
					throw new MyUserException("Object does not support lock:{0}", typeof(OmegaAuditTable));

				throw new MyUserException("Unknown object type: {0}", typeof(T));
			}
		}

		//******************************************************************************
		public static ICollection<T> Query<T>(PelvatraGSO_DataContext context, Expression<Func<T, bool>> pr = null) where T : class
		{
			//******************************************************************************
			if (typeof(T) == typeof(SystemEventTable))
			{
				// Returns every row of table T when pr is null, and only the matching rows
				// otherwise. ToList runs the query at once, so the list stays usable after the
				// context is gone. An empty table or no match gives an empty list, not null.
				if (pr == null)
					return context.systemevents.ToList() as ICollection<T>;

				Expression<Func<SystemEventTable, bool>> pr_ = pr as Expression<Func<SystemEventTable, bool>>;

				// The List<SystemEventTable> converts to ICollection<T> because T is that same
				// type here. The same reasoning holds in every branch.
				return context.systemevents.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaGSOTable))
			{
				if (pr == null)
					return context.omegagsos.ToList() as ICollection<T>;

				Expression<Func<OmegaGSOTable, bool>> pr_ = pr as Expression<Func<OmegaGSOTable, bool>>;

				return context.omegagsos.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaUserTable))
			{
				if (pr == null)
					return context.omegausers.ToList() as ICollection<T>;

				Expression<Func<OmegaUserTable, bool>> pr_ = pr as Expression<Func<OmegaUserTable, bool>>;

				return context.omegausers.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaSecurityTable))
			{
				if (pr == null)
					return context.omegasecuritys.ToList() as ICollection<T>;

				Expression<Func<OmegaSecurityTable, bool>> pr_ = pr as Expression<Func<OmegaSecurityTable, bool>>;

				return context.omegasecuritys.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaLockTable))
			{
				if (pr == null)
					return context.omegalocks.ToList() as ICollection<T>;

				Expression<Func<OmegaLockTable, bool>> pr_ = pr as Expression<Func<OmegaLockTable, bool>>;

				return context.omegalocks.Where(pr_).ToList() as ICollection<T>;
			}

			// Location rows carry their preferred-engine children in both the filtered and the
			// unfiltered case.
			if (typeof(T) == typeof(OmegaLocationTable))
			{
				if (pr == null)
					return context.omegalocations.Include("omegalocationpreferengines").ToList() as ICollection<T>;

				Expression<Func<OmegaLocationTable, bool>> pr_ = pr as Expression<Func<OmegaLocationTable, bool>>;

				return context.omegalocations.Include("omegalocationpreferengines").Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaContactTable))
			{
				if (pr == null)
					return context.omegacontacts.ToList() as ICollection<T>;

				Expression<Func<OmegaContactTable, bool>> pr_ = pr as Expression<Func<OmegaContactTable, bool>>;

				return context.omegacontacts.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(ClusterLockTable))
			{
				if (pr == null)
					return context.clusterlocks.ToList() as ICollection<T>;

				Expression<Func<ClusterLockTable, bool>> pr_ = pr as Expression<Func<ClusterLockTable, bool>>;

				return context.clusterlocks.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaLastRunTable))
			{
				if (pr == null)
					return context.omegalastruns.ToList() as ICollection<T>;

				Expression<Func<OmegaLastRunTable, bool>> pr_ = pr as Expression<Func<OmegaLastRunTable, bool>>;

				return context.omegalastruns.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(UserEventTable))
			{
				if (pr == null)
					return context.userevents.ToList() as ICollection<T>;

				Expression<Func<UserEventTable, bool>> pr_ = pr as Expression<Func<UserEventTable, bool>>;

				return context.userevents.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaTagTable))
			{
				if (pr == null)
					return context.omegatags.ToList() as ICollection<T>;

				Expression<Func<OmegaTagTable, bool>> pr_ = pr as Expression<Func<OmegaTagTable, bool>>;

				return context.omegatags.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(CommonConfigTable))
			{
				if (pr == null)
					return context.commonconfigs.ToList() as ICollection<T>;

				Expression<Func<CommonConfigTable, bool>> pr_ = pr as Expression<Func<CommonConfigTable, bool>>;

				return context.commonconfigs.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaMotorTable))
			{
				if (pr == null)
					return context.omegamotors.ToList() as ICollection<T>;

				Expression<Func<OmegaMotorTable, bool>> pr_ = pr as Expression<Func<OmegaMotorTable, bool>>;

				return context.omegamotors.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaAuditTable))
			{
				if (pr == null)
					return context.omegaaudits.ToList() as ICollection<T>;

				Expression<Func<OmegaAuditTable, bool>> pr_ = pr as Expression<Func<OmegaAuditTable, bool>>;

				return context.omegaaudits.Where(pr_).ToList() as ICollection<T>;
			}

			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// Runs the query on a fresh context and disposes it. The returned rows are no longer
		/// tracked, so nothing here saves changes made to them.
		/// </summary>
		public static ICollection<T> Query<T>(Expression<Func<T, bool>> pr = null) where T : class
		{
			//******************************************************************************
			ICollection<T> ret;

			using (PelvatraGSO_DataContext context = GetDbContext())
			{
				ret = Query<T>(context, pr);
			}

			return ret;
		}

		/// <summary>
		/// Same as Query&lt;T&gt;, except that the predicate is typed on TBase. The casts below
		/// give a usable predicate only when TBase is exactly the matched entity type, because
		/// Expression&lt;Func&lt;A, bool&gt;&gt; and Expression&lt;Func&lt;B, bool&gt;&gt; do not
		/// convert to each other for different A and B. With pr null, TBase does not matter.
		/// </summary>
		public static ICollection<T> Query<T, TBase>(PelvatraGSO_DataContext context, Expression<Func<TBase, bool>> pr = null) where T : class
		{
			//******************************************************************************
			if (typeof(T) == typeof(SystemEventTable))
			{
				if (pr == null)
					return context.systemevents.ToList() as ICollection<T>;

				Expression<Func<SystemEventTable, bool>> pr_ = pr as Expression<Func<SystemEventTable, bool>>;

				return context.systemevents.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaGSOTable))
			{
				if (pr == null)
					return context.omegagsos.ToList() as ICollection<T>;

				Expression<Func<OmegaGSOTable, bool>> pr_ = pr as Expression<Func<OmegaGSOTable, bool>>;

				return context.omegagsos.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaUserTable))
			{
				if (pr == null)
					return context.omegausers.ToList() as ICollection<T>;

				Expression<Func<OmegaUserTable, bool>> pr_ = pr as Expression<Func<OmegaUserTable, bool>>;

				return context.omegausers.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaSecurityTable))
			{
				if (pr == null)
					return context.omegasecuritys.ToList() as ICollection<T>;

				Expression<Func<OmegaSecurityTable, bool>> pr_ = pr as Expression<Func<OmegaSecurityTable, bool>>;

				return context.omegasecuritys.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaLockTable))
			{
				if (pr == null)
					return context.omegalocks.ToList() as ICollection<T>;

				Expression<Func<OmegaLockTable, bool>> pr_ = pr as Expression<Func<OmegaLockTable, bool>>;

				return context.omegalocks.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaLocationTable))
			{
				if (pr == null)
					return context.omegalocations.Include("omegalocationpreferengines").ToList() as ICollection<T>;

				Expression<Func<OmegaLocationTable, bool>> pr_ = pr as Expression<Func<OmegaLocationTable, bool>>;

				return context.omegalocations.Include("omegalocationpreferengines").Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaContactTable))
			{
				if (pr == null)
					return context.omegacontacts.ToList() as ICollection<T>;

				Expression<Func<OmegaContactTable, bool>> pr_ = pr as Expression<Func<OmegaContactTable, bool>>;

				return context.omegacontacts.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(ClusterLockTable))
			{
				if (pr == null)
					return context.clusterlocks.ToList() as ICollection<T>;

				Expression<Func<ClusterLockTable, bool>> pr_ = pr as Expression<Func<ClusterLockTable, bool>>;

				return context.clusterlocks.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaLastRunTable))
			{
				if (pr == null)
					return context.omegalastruns.ToList() as ICollection<T>;

				Expression<Func<OmegaLastRunTable, bool>> pr_ = pr as Expression<Func<OmegaLastRunTable, bool>>;

				return context.omegalastruns.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(UserEventTable))
			{
				if (pr == null)
					return context.userevents.ToList() as ICollection<T>;

				Expression<Func<UserEventTable, bool>> pr_ = pr as Expression<Func<UserEventTable, bool>>;

				return context.userevents.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaTagTable))
			{
				if (pr == null)
					return context.omegatags.ToList() as ICollection<T>;

				Expression<Func<OmegaTagTable, bool>> pr_ = pr as Expression<Func<OmegaTagTable, bool>>;

				return context.omegatags.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(CommonConfigTable))
			{
				if (pr == null)
					return context.commonconfigs.ToList() as ICollection<T>;

				Expression<Func<CommonConfigTable, bool>> pr_ = pr as Expression<Func<CommonConfigTable, bool>>;

				return context.commonconfigs.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaMotorTable))
			{
				if (pr == null)
					return context.omegamotors.ToList() as ICollection<T>;

				Expression<Func<OmegaMotorTable, bool>> pr_ = pr as Expression<Func<OmegaMotorTable, bool>>;

				return context.omegamotors.Where(pr_).ToList() as ICollection<T>;
			}

			if (typeof(T) == typeof(OmegaAuditTable))
			{
				if (pr == null)
					return context.omegaaudits.ToList() as ICollection<T>;

				Expression<Func<OmegaAuditTable, bool>> pr_ = pr as Expression<Func<OmegaAuditTable, bool>>;

				return context.omegaaudits.Where(pr_).ToList() as ICollection<T>;
			}

			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// The TBase query on a fresh context, which is disposed before the rows are returned.
		/// </summary>
		public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, bool>> pr = null) where T : class
		{
			//******************************************************************************
			ICollection<T> ret;

			using (PelvatraGSO_DataContext context = GetDbContext())
			{
				ret = Query<T, TBase>(context, pr);
			}

			return ret;
		}

		//******************************************************************************
		public static int Add<T>(PelvatraGSO_DataContext context, T data, DbAuditUser auditUser = null)
		{
			//******************************************************************************
			if (typeof(T) == typeof(SystemEventTable))
			{
				// Each branch gives the new row a fresh Guid, replacing any uuid the caller set,
				// adds it to the matching DbSet and saves at once. The return value is the
				// SaveChanges count, which also includes any other pending changes in the context.
				SystemEventTable new_data = data as SystemEventTable;
				new_data.uuid = Guid.NewGuid();
				// For tables with a record header, the header is initialized as new (the true
				// flag) with the audit user. The checksum is computed last, so no field this
				// method sets changes after it.
				new_data.record_header.Initialize(true, auditUser);
				new_data.record_header.md5_checksum = new_data.calculateCheckSum();
				context.systemevents.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaGSOTable))
			{
				OmegaGSOTable new_data = data as OmegaGSOTable;
				new_data.uuid = Guid.NewGuid();
				new_data.record_header.Initialize(true, auditUser);
				new_data.record_header.md5_checksum = new_data.calculateCheckSum();
				context.omegagsos.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaUserTable))
			{
				OmegaUserTable new_data = data as OmegaUserTable;
				new_data.uuid = Guid.NewGuid();
				new_data.record_header.Initialize(true, auditUser);
				new_data.record_header.md5_checksum = new_data.calculateCheckSum();
				context.omegausers.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaSecurityTable))
			{
				// OmegaSecurityTable gets only a uuid, with no header and no checksum. The same
				// holds for the lock, cluster, last-run, user-event and audit tables below.
				OmegaSecurityTable new_data = data as OmegaSecurityTable;
				new_data.uuid = Guid.NewGuid();
				context.omegasecuritys.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaLockTable))
			{
				OmegaLockTable new_data = data as OmegaLockTable;
				new_data.uuid = Guid.NewGuid();
				context.omegalocks.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaLocationTable))
			{
				OmegaLocationTable new_data = data as OmegaLocationTable;
				new_data.uuid = Guid.NewGuid();
				// DbSet.Add also marks untracked objects reachable from the row as Added, such as
				// preferred-engine children the caller attached. Those objects count in the
				// returned number.
				new_data.record_header.Initialize(true, auditUser);
				new_data.record_header.md5_checksum = new_data.calculateCheckSum();
				context.omegalocations.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaContactTable))
			{
				OmegaContactTable new_data = data as OmegaContactTable;
				new_data.uuid = Guid.NewGuid();
				new_data.record_header.Initialize(true, auditUser);
				new_data.record_header.md5_checksum = new_data.calculateCheckSum();
				context.omegacontacts.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(ClusterLockTable))
			{
				ClusterLockTable new_data = data as ClusterLockTable;
				new_data.uuid = Guid.NewGuid();
				context.clusterlocks.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaLastRunTable))
			{
				OmegaLastRunTable new_data = data as OmegaLastRunTable;
				new_data.uuid = Guid.NewGuid();
				context.omegalastruns.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(UserEventTable))
			{
				UserEventTable new_data = data as UserEventTable;
				new_data.uuid = Guid.NewGuid();
				context.userevents.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaTagTable))
			{
				OmegaTagTable new_data = data as OmegaTagTable;
				new_data.uuid = Guid.NewGuid();
				new_data.record_header.Initialize(true, auditUser);
				new_data.record_header.md5_checksum = new_data.calculateCheckSum();
				context.omegatags.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(CommonConfigTable))
			{
				CommonConfigTable new_data = data as CommonConfigTable;
				new_data.uuid = Guid.NewGuid();
				new_data.record_header.Initialize(true, auditUser);
				new_data.record_header.md5_checksum = new_data.calculateCheckSum();
				context.commonconfigs.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaMotorTable))
			{
				OmegaMotorTable new_data = data as OmegaMotorTable;
				new_data.uuid = Guid.NewGuid();
				new_data.record_header.Initialize(true, auditUser);
				new_data.record_header.md5_checksum = new_data.calculateCheckSum();
				context.omegamotors.Add(new_data);
				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaAuditTable))
			{
				OmegaAuditTable new_data = data as OmegaAuditTable;
				new_data.uuid = Guid.NewGuid();
				context.omegaaudits.Add(new_data);
				return context.SaveChanges();
			}

			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// Adds one row through a fresh context built with the same audit user that is passed on to
		/// the header, then disposes the context.
		/// </summary>
		public static int Add<T>(T data, DbAuditUser auditUser = null)
		{
			//******************************************************************************
			int ret;

			using (PelvatraGSO_DataContext context = GetDbContext(auditUser))
			{
				ret = Add<T>(context, data, auditUser);
			}

			return ret;
		}

		//******************************************************************************
		public delegate void ProcessData<T>(PelvatraGSO_DataContext context, T data) where T : class;

		/// <summary>
		/// Loads every row of table T that matches pr, lets func change each one, then saves. func
		/// also receives the context, so it can change other entities, which are written by the
		/// same SaveChanges. Returns the sum of all SaveChanges counts; no match gives 0 with no
		/// save.
		/// </summary>
		public static int Update<T, TBase>(PelvatraGSO_DataContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class where TBase : class
		{
			//******************************************************************************
			int nSaved = 0;

			if (typeof(T) == typeof(SystemEventTable))
			{
				Expression<Func<SystemEventTable, bool>> pr_ = pr as Expression<Func<SystemEventTable, bool>>;

				// ToList finishes the query before the loop starts, so no SaveChanges inside the
				// loop runs while rows are still being read.
				foreach (var db_data in context.systemevents.Where(pr_).ToList())
				{
					// func runs before the header refresh and the checksum, so the checksum is
					// taken after func's edits. Initialize(false, ...) treats the row as existing,
					// and bNoUpdateMTime is passed through to it.
					func(context, db_data as T);
					db_data.record_header.Initialize(false, auditUser, bNoUpdateMTime);
					db_data.record_header.md5_checksum = db_data.calculateCheckSum();
					// Each row is saved on its own. With three matches each writing one entry,
					// nSaved is 3, and if the third save throws, the first two rows are already
					// stored.
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaGSOTable))
			{
				Expression<Func<OmegaGSOTable, bool>> pr_ = pr as Expression<Func<OmegaGSOTable, bool>>;

				foreach (var db_data in context.omegagsos.Where(pr_).ToList())
				{
					func(context, db_data as T);
					db_data.record_header.Initialize(false, auditUser, bNoUpdateMTime);
					db_data.record_header.md5_checksum = db_data.calculateCheckSum();
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaUserTable))
			{
				Expression<Func<OmegaUserTable, bool>> pr_ = pr as Expression<Func<OmegaUserTable, bool>>;

				foreach (var db_data in context.omegausers.Where(pr_).ToList())
				{
					func(context, db_data as T);
					db_data.record_header.Initialize(false, auditUser, bNoUpdateMTime);
					db_data.record_header.md5_checksum = db_data.calculateCheckSum();
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaSecurityTable))
			{
				Expression<Func<OmegaSecurityTable, bool>> pr_ = pr as Expression<Func<OmegaSecurityTable, bool>>;

				foreach (var db_data in context.omegasecuritys.Where(pr_).ToList())
				{
					// Security rows get no header refresh and no checksum. The same holds for the
					// lock, cluster, last-run, user-event and audit branches.
					func(context, db_data as T);
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaLockTable))
			{
				Expression<Func<OmegaLockTable, bool>> pr_ = pr as Expression<Func<OmegaLockTable, bool>>;

				foreach (var db_data in context.omegalocks.Where(pr_).ToList())
				{
					func(context, db_data as T);
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaLocationTable))
			{
				Expression<Func<OmegaLocationTable, bool>> pr_ = pr as Expression<Func<OmegaLocationTable, bool>>;

				// Location rows are loaded with their preferred-engine children, so func sees and
				// can change them within the same context.
				foreach (var db_data in context.omegalocations.Include("omegalocationpreferengines").Where(pr_).ToList())
				{
					func(context, db_data as T);
					db_data.record_header.Initialize(false, auditUser, bNoUpdateMTime);
					db_data.record_header.md5_checksum = db_data.calculateCheckSum();
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaContactTable))
			{
				Expression<Func<OmegaContactTable, bool>> pr_ = pr as Expression<Func<OmegaContactTable, bool>>;

				foreach (var db_data in context.omegacontacts.Where(pr_).ToList())
				{
					func(context, db_data as T);
					db_data.record_header.Initialize(false, auditUser, bNoUpdateMTime);
					db_data.record_header.md5_checksum = db_data.calculateCheckSum();
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(ClusterLockTable))
			{
				Expression<Func<ClusterLockTable, bool>> pr_ = pr as Expression<Func<ClusterLockTable, bool>>;

				foreach (var db_data in context.clusterlocks.Where(pr_).ToList())
				{
					func(context, db_data as T);
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaLastRunTable))
			{
				Expression<Func<OmegaLastRunTable, bool>> pr_ = pr as Expression<Func<OmegaLastRunTable, bool>>;

				foreach (var db_data in context.omegalastruns.Where(pr_).ToList())
				{
					func(context, db_data as T);
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(UserEventTable))
			{
				Expression<Func<UserEventTable, bool>> pr_ = pr as Expression<Func<UserEventTable, bool>>;

				foreach (var db_data in context.userevents.Where(pr_).ToList())
				{
					func(context, db_data as T);
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaTagTable))
			{
				Expression<Func<OmegaTagTable, bool>> pr_ = pr as Expression<Func<OmegaTagTable, bool>>;

				foreach (var db_data in context.omegatags.Where(pr_).ToList())
				{
					func(context, db_data as T);
					db_data.record_header.Initialize(false, auditUser, bNoUpdateMTime);
					db_data.record_header.md5_checksum = db_data.calculateCheckSum();
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(CommonConfigTable))
			{
				Expression<Func<CommonConfigTable, bool>> pr_ = pr as Expression<Func<CommonConfigTable, bool>>;

				foreach (var db_data in context.commonconfigs.Where(pr_).ToList())
				{
					func(context, db_data as T);
					db_data.record_header.Initialize(false, auditUser, bNoUpdateMTime);
					db_data.record_header.md5_checksum = db_data.calculateCheckSum();
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaMotorTable))
			{
				Expression<Func<OmegaMotorTable, bool>> pr_ = pr as Expression<Func<OmegaMotorTable, bool>>;

				foreach (var db_data in context.omegamotors.Where(pr_).ToList())
				{
					func(context, db_data as T);
					db_data.record_header.Initialize(false, auditUser, bNoUpdateMTime);
					db_data.record_header.md5_checksum = db_data.calculateCheckSum();
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			if (typeof(T) == typeof(OmegaAuditTable))
			{
				Expression<Func<OmegaAuditTable, bool>> pr_ = pr as Expression<Func<OmegaAuditTable, bool>>;

				foreach (var db_data in context.omegaaudits.Where(pr_).ToList())
				{
					func(context, db_data as T);
					nSaved += context.SaveChanges();
				}

				return nSaved;
			}

			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// Runs the update on a fresh context built with the audit user and disposes it afterwards.
		/// Rows changed by func are saved before disposal.
		/// </summary>
		public static int Update<T, TBase>(ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class where TBase : class
		{
			//******************************************************************************
			int ret;

			using (PelvatraGSO_DataContext context = GetDbContext(auditUser))
			{
				ret = Update<T, TBase>(context, func, pr, auditUser, bNoUpdateMTime);
			}

			return ret;
		}

		/// <summary>
		/// Single-type form: T also serves as TBase, so the predicate type matches the entity type
		/// exactly.
		/// </summary>
		public static int Update<T>(PelvatraGSO_DataContext context, ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
		{
			//******************************************************************************
			return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
		}

		/// <summary>
		/// The same single-type forwarding, on a fresh context.
		/// </summary>
		public static int Update<T>(ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class
		{
			//******************************************************************************
			return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
		}

		//******************************************************************************
		public static int Delete<T, TBase>(PelvatraGSO_DataContext context, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
		{
			//******************************************************************************
			if (typeof(T) == typeof(SystemEventTable))
			{
				// All matching rows are loaded and marked Deleted, then removed by a single
				// SaveChanges call, unlike Update's save per row. The count is the number of
				// entries written, and it is 0 when nothing matched.
				Expression<Func<SystemEventTable, bool>> pr_ = pr as Expression<Func<SystemEventTable, bool>>;

				foreach (var db_data in context.systemevents.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaGSOTable))
			{
				Expression<Func<OmegaGSOTable, bool>> pr_ = pr as Expression<Func<OmegaGSOTable, bool>>;

				foreach (var db_data in context.omegagsos.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaUserTable))
			{
				Expression<Func<OmegaUserTable, bool>> pr_ = pr as Expression<Func<OmegaUserTable, bool>>;

				foreach (var db_data in context.omegausers.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaSecurityTable))
			{
				Expression<Func<OmegaSecurityTable, bool>> pr_ = pr as Expression<Func<OmegaSecurityTable, bool>>;

				foreach (var db_data in context.omegasecuritys.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaLockTable))
			{
				Expression<Func<OmegaLockTable, bool>> pr_ = pr as Expression<Func<OmegaLockTable, bool>>;

				foreach (var db_data in context.omegalocks.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaLocationTable))
			{
				Expression<Func<OmegaLocationTable, bool>> pr_ = pr as Expression<Func<OmegaLocationTable, bool>>;

				// Only the location rows are loaded and marked; their child collection is not
				// included.
				foreach (var db_data in context.omegalocations.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaContactTable))
			{
				Expression<Func<OmegaContactTable, bool>> pr_ = pr as Expression<Func<OmegaContactTable, bool>>;

				foreach (var db_data in context.omegacontacts.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(ClusterLockTable))
			{
				Expression<Func<ClusterLockTable, bool>> pr_ = pr as Expression<Func<ClusterLockTable, bool>>;

				foreach (var db_data in context.clusterlocks.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaLastRunTable))
			{
				Expression<Func<OmegaLastRunTable, bool>> pr_ = pr as Expression<Func<OmegaLastRunTable, bool>>;

				foreach (var db_data in context.omegalastruns.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(UserEventTable))
			{
				Expression<Func<UserEventTable, bool>> pr_ = pr as Expression<Func<UserEventTable, bool>>;

				foreach (var db_data in context.userevents.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaTagTable))
			{
				Expression<Func<OmegaTagTable, bool>> pr_ = pr as Expression<Func<OmegaTagTable, bool>>;

				foreach (var db_data in context.omegatags.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(CommonConfigTable))
			{
				Expression<Func<CommonConfigTable, bool>> pr_ = pr as Expression<Func<CommonConfigTable, bool>>;

				foreach (var db_data in context.commonconfigs.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaMotorTable))
			{
				Expression<Func<OmegaMotorTable, bool>> pr_ = pr as Expression<Func<OmegaMotorTable, bool>>;

				foreach (var db_data in context.omegamotors.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			if (typeof(T) == typeof(OmegaAuditTable))
			{
				Expression<Func<OmegaAuditTable, bool>> pr_ = pr as Expression<Func<OmegaAuditTable, bool>>;

				foreach (var db_data in context.omegaaudits.Where(pr_).ToList())
					context.Entry(db_data).State = EntityState.Deleted;

				return context.SaveChanges();
			}

			throw new MyUserException("Unknown object type: {0}", typeof(T));
		}

		/// <summary>
		/// Runs the delete on a fresh context built with the audit user and disposes it afterwards.
		/// </summary>
		public static int Delete<T, TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
		{
			//******************************************************************************
			int ret;

			using (PelvatraGSO_DataContext context = GetDbContext(auditUser))
			{
				ret = Delete<T, TBase>(context, pr, auditUser);
			}

			return ret;
		}

		/// <summary>
		/// Single-type form with T serving as TBase.
		/// </summary>
		public static int Delete<T>(PelvatraGSO_DataContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
		{
			//******************************************************************************
			return Delete<T, T>(context, pr, auditUser);
		}

		/// <summary>
		/// The same single-type form, on a fresh context.
		/// </summary>
		public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
		{
			//******************************************************************************
			return Delete<T, T>(pr, auditUser);
		}
	}

}
