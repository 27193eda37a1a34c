/*
 * Exposes a rule database to a host object. Initialize stores the host and points benchmark
 * logging at it, and audit logs and progress messages are then routed back to that host. The three
 * InitializeCOPIA methods configure the COPIA library for SQL Server, SQL Server Compact or
 * SQLite. Search, GetCommonRuleSubFolders and PrimeEFInternalViewCache each open their own
 * short-lived context from that library. Search matches rule names exactly, by wildcard or by
 * regex, and returns a summary object per hit, including a type string.
 */
using LorriLix;
using DorroRen;
using DrareVel;
using BrireVia;
using RalriTor;
using GarroLia;
using TellaVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.Entity.Migrations;
using System.Data.Entity;
using System.Linq.Expressions;
using GarteTra;
using System.Reflection;
using GarteTra.Models;

namespace GardeRex
{
	[Serializable]
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{
		/// <summary>
		/// Stays null until Initialize runs; the null-conditional calls below make logging and
		/// audit forwarding silent no-ops before then.
		/// </summary>
		private DomainHost _host = null;

		public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser)
		{
			_host?.SaveAuditLogs(this, logs, batchId, auditUser);
		}
		public void Initialize(DomainHost host)
		{
			_host = host;
			// The callback is static, so every BenchmarkTest in the process reports through the
			// most recently initialized host.
			BenchmarkTest._default_callback = _host.fnlogBM;
		}

		public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
		{
			Utilities.ConfigureSDKLogger(path, engineName, _host?.logImportant, false, bUnicodeLog, 5, "5MB");
		}

		private void updateProgressMessage(string message)
		{
			_host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, message);
		}
		public List<OmegaDbObject> Search(string pattern, bool bPartial)
		{
			List<OmegaDbObject> hm = new List<OmegaDbObject>();

			// Partial search wraps a plain term in asterisks, so "disk" becomes "*disk*". Terms
			// that already hold a wildcard or start with "regex:" are left as given.
			if(bPartial && !string.IsNullOrEmpty(pattern) && !pattern.Contains("*") && !pattern.Contains("?") && !pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
			{
				pattern = "*" + pattern + "*";
			}

			Regex rx = null;
			// Runs after the wrapping step, so an empty pattern or a lone "*" is rejected whether
			// or not bPartial is set.
			if(string.IsNullOrEmpty(pattern) || pattern == "*")
			{
				throw new MyUserException("Search pattern is not specified");
			}
			if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
			{
				// Drops the six-character "regex:" prefix and any leading spaces, so "regex: ^Win"
				// becomes "^Win", matched ignoring case.
				pattern = pattern.Substring(6).TrimStart(' ');
				rx = new Regex(pattern, RegexOptions.IgnoreCase);
			}
			else if(pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
			{
				rx = Utilities.IsLikeRegEx(pattern, false, false, false);
			}

			using(var context = PelvatraComplianceAutomator_COPIA.GetDbContext(null))
			{
				// Names are loaded sorted, so the results come back in name order. Each match then
				// loads the full rule separately through GetRuleByName.
				var names = context.omegasdkrules.OrderBy(m => m.name).Select(m => m.name).ToList();

				foreach (var name in names)
				{
					bool bMatch = false;
					// Without a regex, a name matches only when it equals the pattern, ignoring
					// case.
					if(rx != null)
					{
						if(rx.IsMatch(name))
						{
							bMatch = true;
						}
					}
					else if(string.Compare(name, pattern, true) == 0)
					{
						bMatch = true;
					}
					
					if(bMatch)
					{
						var rule = context.GetRuleByName(name);

						var obj = new OmegaDbObject()
						{
							uuid = rule.uuid,
							create_time_utc = rule.record_header.create_time_utc,
							modify_time_utc = rule.record_header.modify_time_utc,
							name = rule.name,
							description = rule.description,
							folderPath = rule.folderPath,
							type = GetRuleTypeString(rule)
						};

						hm.Add(obj);
					}
				}

				return hm;
			}
		}

		/// <summary>
		/// Returns null when there is no user name, so no audit user is supplied. Otherwise the
		/// copy carries a delegate back to ExternalSaveAuditLogs, so saved audit logs reach the
		/// host.
		/// </summary>
		private DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
		{
			
			if(auditUser != null && !string.IsNullOrEmpty(auditUser.user))
			{
				return new DbAuditUser()
				{
					user = auditUser.user,
					workstation = auditUser.workstation,
					newOwner = auditUser.newOwner,
					fnExternalSaveAuditLogs = new ExternalSaveAuditLogs(ExternalSaveAuditLogs)
				};
			}
			else
			{
				return null;
			}
		}
		public void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
		{
			// Each initializer sets this static flag before building the connection JSON. A false
			// result from Initialize is turned into a MyUserException.
			DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
			// A null sqlmi passes null; otherwise the option's enum description is passed.
			var json = PelvatraComplianceAutomator_COPIA.GetSqlServerJson(sqlserver, database, sqlmi.HasValue ? Utilities.GetEnumDescription(sqlmi.GetValueOrDefault()) : null, logon, password, trust_server_certificate, encrypt, bSqlLog);
			if(!PelvatraComplianceAutomator_COPIA.Initialize(PelvatraComplianceAutomator_DBType.SQLServer, json, string.Empty, updateProgressMessage)) {
				throw new MyUserException("Failed to initialize COPIA library");
			}
		}
		public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
		{
			DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
			var json = PelvatraComplianceAutomator_COPIA.GetSqlServerCompactJson(path, bSqlLog);
			if (!PelvatraComplianceAutomator_COPIA.Initialize(PelvatraComplianceAutomator_DBType.SQLServerCompact, json, string.Empty, updateProgressMessage))
			{
				throw new MyUserException("Failed to initialize COPIA library");
			}

		}
		public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
		{
			DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
			var json = PelvatraComplianceAutomator_COPIA.GetSqliteJson(path, bSqlLog);
			if (!PelvatraComplianceAutomator_COPIA.Initialize(PelvatraComplianceAutomator_DBType.SQLite, json, string.Empty, updateProgressMessage))
			{
				throw new MyUserException("Failed to initialize COPIA library");
			}

		}

		public void CheckDatabase()
		{
			if(!PelvatraComplianceAutomator_COPIA.CheckDatabase())
			{
				throw new MyUserException("Database integrity checking failed");
			}
		}

		void InternalPrimeEFType<T>(GarteTraContext context) where T : OmegaSDKRuleTable
		{
			// The result is discarded; the query runs only to make EF prepare its handling of type
			// T.
			context.omegasdkrules.OfType<T>().FirstOrDefault();
		}
		public void PrimeEFInternalViewCache()
		{
			using(var context = PelvatraComplianceAutomator_COPIA.GetDbContext(null))
			{

				using(new BenchmarkTest("Pelvatra Compliance Automator: PrimeEFInternalViewCache", null, true))
				{
					// Reflection collects every subclass of OmegaSDKRuleTable in that assembly.
					// The service and perf tables are skipped, and the generic method is built per
					// type because OfType needs T as a type argument.
					List<Type> tableTypes = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList();

					var oSDKRuleService = typeof(OmegaSDKRuleServiceTable);
					var oSDKRulePerf = typeof(OmegaSDKRulePerfTable);
					MethodInfo method = typeof(OmegaWebApi).GetMethod("InternalPrimeEFType", BindingFlags.NonPublic | BindingFlags.Instance);

					foreach (var type in tableTypes)
					{
						if (type == oSDKRuleService || type == oSDKRulePerf) { continue; }
						method.MakeGenericMethod(type).Invoke(this, new object[] { context });
					}
				}
			}
		}
		/// <summary>
		/// Maps the concrete rule class to its type string. An unrecognized class throws, which
		/// ends a Search that reaches such a rule.
		/// </summary>
		string GetRuleTypeString(OmegaSDKRuleTable rule)
		{
			if (rule is OmegaSDKRulePSTable)
			{ 
				return "PS"; 
			}
			else if (rule is OmegaSDKRuleWindowsComplianceTable)
			{ 
				return "WINDOWSCOMPLIANCE"; 
			}
			else if (rule is OmegaSDKRuleWindowsEventLogTable)
			{ 
				return "WINDOWSEVENTLOG"; 
			}
			else if (rule is OmegaSDKRuleWindowsFileLogTable)
			{ 
				return "WINDOWSFILELOG"; 
			}
			else if (rule is OmegaSDKRuleLINUXUnixFileLogTable)
			{ 
				return "LINUXUNIXFILELOG"; 
			}
			else if (rule is OmegaSDKRuleSYSLOGTable)
			{
				return "SYSLOG";
			}
			else if (rule is OmegaSDKRuleSQLServerLogTable)
			{
				return "SQLSERVERLOG";
			}
			else if (rule is OmegaSDKRuleMicrosoft365AuditLogTable)
			{
				return "MICROSOFT365AUDITLOG";
			}
			else if (rule is OmegaSDKRuleWindowsNetworkShareTable)
			{
				return "WINDOWSNETWORKSHARE";
			}
			else if (rule is OmegaSDKRuleVMwareLogTable)
			{
				return "VMWARELOG";
			}
			else if (rule is OmegaSDKRuleVMwareEventTable)
			{
				return "VMWAREEVENT";
			}
			throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
		}

		public List<string> GetCommonRuleSubFolders(string type)
		{
			using (var context = PelvatraComplianceAutomator_COPIA.GetDbContext(null))
			{
				// Only "PS" is handled, in any letter case, returning distinct non-empty folder
				// paths. Any other type yields an empty list.
				switch(type.ToUpper())
				{
					case "PS": return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(m => string.IsNullOrEmpty(m.folderPath) == false).Select(m => m.folderPath).Distinct().ToList();
				}

				return new List<string>();
			}

		}

	}
}
