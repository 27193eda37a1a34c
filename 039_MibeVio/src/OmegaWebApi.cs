/*
 * Exposes SDK rule records stored through the COPIA data layer: it sets up the store, searches and
 * lists rules, returns one rule by name and deletes rules. A host object handed to Initialize
 * receives progress messages, benchmark timings and audit log batches. Calls from the host stay
 * no-ops until Initialize runs. One of the three InitializeCOPIA methods must succeed before any
 * query, because every query opens its own COPIA db context and disposes it before returning. Each
 * result is reported as an OmegaDbObject whose type string comes from the rule's concrete table
 * class.
 */
using PelvatraAD = RenvaRix;
using PelvatraAD_DAL = ObleNia;
using PelvatraAD_DATA = RenvaRix;
using PelvatraAD_D_M = WelmeRix;
using PelvatraAD_MODELS = RenvaRix.Models;
using PelvatraAD_DTO = CyraLix;
using PelvatraAudit = GarroLia;
using PelvatraClassic = RalriTor;
using PelvatraClassicData = RalriTor;
using COPIA = ObleNia.PelvatraOmegaforActiveDirectory_COPIA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using GarroLia;
using DrareVel;
using RalriTor;
using BrireVia;
using TellaVo;
using RenvaRix;
using ObleNia;
using RenvaRix.Models;
using CyraLix;
using WelmeRix;
using Newtonsoft.Json;

namespace MibeVio
{
    [Serializable]
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{
		/// <summary>
		/// Null until Initialize runs; the audit and progress callbacks check for null, so their
		/// output is dropped before a host is set.
		/// </summary>
		DomainHost _host;

        /// <summary>
        /// Set as fnExternalSaveAuditLogs in GetDbAuditUser, so audit batches raised inside a db
        /// context come back here and go to the host with this instance as sender.
        /// </summary>
        public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser)
        {
            if (_host != null)
                _host.SaveAuditLogs(this, logs, batchId, auditUser);
        }

		public void Initialize(DomainHost host)
		{
			_host = host;
			// The benchmark callback is static, so it is shared by every instance and the most
			// recent Initialize decides where BenchmarkTest timings such as
			// PrimeEFInternalViewCache go.
			BenchmarkTest._default_callback = host.fnlogBM;
		}

		public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
		{
			// Before Initialize, _host?.logImportant yields null, so the logger is configured
			// without the host's sink.
			Utilities.ConfigureSDKLogger(path, engineName, _host?.logImportant, false, bUnicodeLog, 5, "5MB");
		}

		// progress message
		void updateProgressMessage(String message)
		{
			// Passed as the progress callback to COPIA.Initialize by each InitializeCOPIA method.
			if (_host != null) _host.DoLogWebApiMessage( OmegaErrLevel.INFORMATIONAL, message);
		}
		#region WebAPI intefaces

		/// <summary>
		/// Three match modes: a "regex:" prefix gives a case-insensitive regex, a pattern with * or
		/// ? is converted by Utilities.IsLikeRegEx, and anything else must equal the name ignoring
		/// case. With bPartial, "disk" becomes "*disk*", but "disk*" and "regex:disk" are left as
		/// given.
		/// </summary>
		public List<OmegaDbObject> Search(String pattern, bool bPartial)
		{
			List<OmegaDbObject> results = new List<OmegaDbObject>();

			// if bPartial is specified - add wildcards - but only if no wildcards were originally specified
			if (bPartial && !String.IsNullOrEmpty(pattern) && !pattern.Contains("*") && !pattern.Contains("?") && !pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase)) { pattern = "*" + pattern + "*"; }

			Regex regex = null;
			// validate that the pattern is not empty
			if (String.IsNullOrEmpty(pattern) || pattern == "*") 
				throw new MyUserException("Search pattern is not specified");

			if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
			{
				// Removes the six-character prefix and leading spaces, so "regex: ^Disk" becomes
				// "^Disk".
				pattern = pattern.Substring(6).TrimStart(' ');
				regex = new Regex(pattern, RegexOptions.IgnoreCase);
			}
			else if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
			{
				regex = Utilities.IsLikeRegEx(pattern, false, false, false);
			}

			using (var ctx = COPIA.GetDbContext())
			{ 
				// Names are read in sorted order and materialized first, so results come out
				// sorted by name. Each match then costs one more lookup through GetRuleByName.
				foreach (var rulename in ctx.omegasdkrules.OrderBy(m => m.name).Select(m => m.name).ToList())
				{
					bool add = false;
					if (regex != null)
                    {
						if (regex.IsMatch(rulename))
						{
							add = true;
						}
                    }					
					else if (String.Compare(rulename, pattern, true) == 0) add = true;
					if (add)
					{
						OmegaSDKRuleTable rule = ctx.GetRuleByName(rulename);
						OmegaDbObject oObject = new OmegaDbObject()
						{
							uuid = rule.uuid,
							create_time_utc = rule.record_header.create_time_utc,
							modify_time_utc = rule.record_header.modify_time_utc,
							name = rule.name,
							description = rule.description,
							folderPath = rule.folderPath,
							type = GetRuleTypeString(rule)
						};
						results.Add(oObject);
					}

				}
				return results;
			}

		}

        private DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            // Returns null for a null user or an empty user name, and that null is what Delete
            // passes to GetDbContext.
            var dbAuditUser = auditUser != null && !String.IsNullOrEmpty(auditUser.user) ?
                new DbAuditUser() { user = auditUser.user, workstation = auditUser.workstation, newOwner = auditUser.newOwner, fnExternalSaveAuditLogs = ExternalSaveAuditLogs } : null;
            return dbAuditUser;
        }

		/// <summary>
		/// All three initializers follow one sequence: set the static EDMX flag, build the provider
		/// JSON, then call COPIA.Initialize. A false result becomes a MyUserException. A null sqlmi
		/// passes a null description into the JSON builder.
		/// </summary>
		public void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi,
			string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
		{
			// The flag is static, so it affects every later context in the process and not only
			// this store.
			PelvatraClassic.DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
			string providerJson = COPIA.GetSqlServerJson(sqlserver, database, sqlmi?.GetEnumDescription(), logon, password,
				trust_server_certificate, encrypt, bSqlLog);
			if (!COPIA.Initialize(PelvatraAD_DAL.PelvatraOmegaforActiveDirectory_DBType.SQLServer, providerJson, String.Empty, updateProgressMessage))
			{
				throw new MyUserException("Failed to initialize COPIA library");
			}
		}
		public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
		{
			PelvatraClassic.DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
			string providerJson = COPIA.GetSqlServerCompactJson(path, bSqlLog);
			if (!COPIA.Initialize(PelvatraAD_DAL.PelvatraOmegaforActiveDirectory_DBType.SQLServerCompact, providerJson, String.Empty, updateProgressMessage))
			{
				throw new MyUserException("Failed to initialize COPIA library");
			}
		}
		public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
		{
			PelvatraClassic.DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
			string providerJson = COPIA.GetSqliteJson(path, bSqlLog);
			if (!COPIA.Initialize(PelvatraAD_DAL.PelvatraOmegaforActiveDirectory_DBType.SQLite, providerJson, String.Empty, updateProgressMessage))
			{
				throw new MyUserException("Failed to initialize COPIA library");
			}
		}
		public void CheckDatabase()
		{
			if (!COPIA.CheckDatabase())
				throw new MyUserException("Database integrity checking failed");
		}
		public void PrimeEFInternalViewCache()
		{
			// EF builds its mapping views on the first query, so a throwaway FirstOrDefault here
			// pays that cost once, timed by BenchmarkTest, instead of on a later user call.
			using (var ctx = COPIA.GetDbContext())
			{
				using (new BenchmarkTest("Pelvatra Omega for Active Directory: PrimeEFInternalViewCache"))
				{
					ctx.omegasdkrules.FirstOrDefault();
				}
			}
		}

		// BASIC RULE MANAGEMENT
		string GetRuleTypeString(OmegaSDKRuleTable rule)
		{
			// The six type strings returned here must match the case labels in GetList, which
			// accepts them back as filters. Any other rule class throws a plain Exception, not a
			// MyUserException.
			if (rule is OmegaSDKRuleServiceTable) return "SERVICE";
			if (rule is OmegaSDKRulePerfTable) return "PERFORMANCE";
			if (rule is OmegaSDKRulePSTable) return "PS";

			if (rule is PelvatraAD_MODELS.OmegaSDKRuleLDAPQueryTable) return "LDAPQUERY";
			if (rule is PelvatraAD_MODELS.OmegaSDKRuleDNSTable) return "DNS";
			if (rule is PelvatraAD_MODELS.OmegaSDKRuleActiveDirectoryTable) return "ACTIVEDIRECTORY";
			throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
		}

		public List<String> GetCommonRuleSubFolders(String type)
		{
			var results = new List<OmegaDbObject>();
			using (var ctx = COPIA.GetDbContext())
			{
				// Only SERVICE, PERFORMANCE and PS are queried; LDAPQUERY, DNS, ACTIVEDIRECTORY
				// and any other value return an empty list. Matching ignores case, and a null type
				// throws on ToUpper.
				switch (type.ToUpper())
				{
					case "SERVICE":
						// Rules with a null or empty folderPath are excluded, and Distinct removes
						// repeated folders, so two rules in the same folder yield one entry.
						return ctx.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().
							Where(m => String.IsNullOrEmpty(m.folderPath) == false).
							Select(m => m.folderPath).Distinct().ToList();
					case "PERFORMANCE":
						return ctx.omegasdkrules.OfType<OmegaSDKRulePerfTable>().
							Where(m => String.IsNullOrEmpty(m.folderPath) == false).
							Select(m => m.folderPath).Distinct().ToList();
					case "PS":
						return ctx.omegasdkrules.OfType<OmegaSDKRulePSTable>().
							Where(m => String.IsNullOrEmpty(m.folderPath) == false).
							Select(m => m.folderPath).Distinct().ToList();
					default: return new List<String>();
				}
			}
		}

		public List<OmegaDbObject> GetList(String type)
		{
			List<OmegaDbObject> results = new List<OmegaDbObject>();
			// A null or empty type means every rule type.
			if (String.IsNullOrEmpty(type)) type = "*";
			switch (type.ToUpper())
			{
				case "*":
					// The wildcard case loads every rule and resolves each type in memory through
					// GetRuleTypeString, then sorts by name.
					foreach (var record in COPIA.Query<OmegaSDKRuleTable>())
					{
						var rec = new OmegaDbObject()
						{
							uuid = record.uuid,
							create_time_utc = record.record_header.create_time_utc,
							create_domain = record.record_header.create_domain,
							create_user = record.record_header.create_user,
							modify_time_utc = record.record_header.modify_time_utc,
							bundled = record.bundled,
							name = record.name,
							description = record.description,
							folderPath = record.folderPath,
							type = GetRuleTypeString(record)
						};
						results.Add(rec);
					}
					return results.OrderBy(m => m.name).ToList();
				case "SERVICE":
					// Each typed branch projects in the query, materializes with ToList, then
					// sorts by name in memory. The type string is written in literally and must
					// stay equal to what GetRuleTypeString returns for that class.
					return COPIA.Query<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>().
						Select(m => new OmegaDbObject()
						{
							uuid = m.uuid,
							create_time_utc = m.record_header.create_time_utc,
							create_domain = m.record_header.create_domain,
							create_user = m.record_header.create_user,
							modify_time_utc = m.record_header.modify_time_utc,
							bundled = m.bundled,
							name = m.name,
							description = m.description,
							folderPath = m.folderPath,
							type = "SERVICE"
						}).ToList().
						OrderBy(m => m.name).ToList();
				case "PERFORMANCE":
					return COPIA.Query<OmegaSDKRulePerfTable, OmegaSDKRuleTable>().
						Select(m => new OmegaDbObject()
						{
							uuid = m.uuid,
							create_time_utc = m.record_header.create_time_utc,
							create_domain = m.record_header.create_domain,
							create_user = m.record_header.create_user,
							modify_time_utc = m.record_header.modify_time_utc,
							bundled = m.bundled,
							name = m.name,
							description = m.description,
							folderPath = m.folderPath,
							type = "PERFORMANCE"
						}).ToList().
						OrderBy(m => m.name).ToList();
				case "PS":
					return COPIA.Query<OmegaSDKRulePSTable, OmegaSDKRuleTable>().
						Select(m => new OmegaDbObject()
						{
							uuid = m.uuid,
							create_time_utc = m.record_header.create_time_utc,
							create_domain = m.record_header.create_domain,
							create_user = m.record_header.create_user,
							modify_time_utc = m.record_header.modify_time_utc,
							bundled = m.bundled,
							name = m.name,
							description = m.description,
							folderPath = m.folderPath,
							type = "PS"
						}).ToList().
						OrderBy(m => m.name).ToList();
				case "LDAPQUERY":
					return COPIA.Query<OmegaSDKRuleLDAPQueryTable, OmegaSDKRuleTable>().
						Select(m => new OmegaDbObject()
						{
							uuid = m.uuid,
							create_time_utc = m.record_header.create_time_utc,
							create_domain = m.record_header.create_domain,
							create_user = m.record_header.create_user,
							modify_time_utc = m.record_header.modify_time_utc,
							bundled = m.bundled,
							name = m.name,
							description = m.description,
							folderPath = m.folderPath,
							type = "LDAPQUERY"
						}).ToList().
						OrderBy(m => m.name).ToList();
				case "DNS":
					return COPIA.Query<OmegaSDKRuleDNSTable, OmegaSDKRuleTable>().
						Select(m => new OmegaDbObject()
						{
							uuid = m.uuid,
							create_time_utc = m.record_header.create_time_utc,
							create_domain = m.record_header.create_domain,
							create_user = m.record_header.create_user,
							modify_time_utc = m.record_header.modify_time_utc,
							bundled = m.bundled,
							name = m.name,
							description = m.description,
							folderPath = m.folderPath,
							type = "DNS"
						}).ToList().
						OrderBy(m => m.name).ToList();
				case "ACTIVEDIRECTORY":
					return COPIA.Query<OmegaSDKRuleActiveDirectoryTable, OmegaSDKRuleTable>().
						Select(m => new OmegaDbObject()
						{
							uuid = m.uuid,
							create_time_utc = m.record_header.create_time_utc,
							create_domain = m.record_header.create_domain,
							create_user = m.record_header.create_user,
							modify_time_utc = m.record_header.modify_time_utc,
							bundled = m.bundled,
							name = m.name,
							description = m.description,
							folderPath = m.folderPath,
							type = "ACTIVEDIRECTORY"
						}).ToList().
						OrderBy(m => m.name).ToList();

				// Type names are compared in upper case, so "dns" and "DNS" pick the same branch;
				// anything unlisted is rejected.
				default:
					throw new MyUserException("Rule type '{0} is not supported", type);
			}
		}


		public OmegaRuleBase GetByName(String name)
		{
			using (var ctx = COPIA.GetDbContext())
			{
				// The rule is converted by TranslateDbObject while the context is still open. A
				// missing name raises MyUserException instead of returning null.
				var obj = ctx.GetRuleByName(name);
				if (obj == null) throw new MyUserException("Rule '{0}' does not exist", name);
				return obj.TranslateDbObject();
			}
		}

		public bool Delete(String name, OmegaDbAuditUser auditUser)
		{
			// Opens the context with the audit user, if one was given, so the deletion can be
			// audited and any batch comes back through ExternalSaveAuditLogs.
			using (var ctx = COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				var obj = ctx.GetRuleByName(name);
				if (obj == null) throw new MyUserException("Rule '{0}' does not exist", name);
				// Marking the entity Deleted and then calling SaveChanges removes the rule. The
				// method either returns true or throws, including when the name does not exist.
				ctx.Entry(obj).State = System.Data.Entity.EntityState.Deleted;
				ctx.SaveChanges();
				return true;
			}
		}

		#endregion
	}
}
