/*
 * Edits rules in the Active Directory rule table on behalf of the web API: delete, rename, copy,
 * save, folder moves and folder renames, plus a loader for JSON definitions. Each database
 * operation opens its own context with the caller's audit user, looks up rules with GetRuleByName
 * and throws MyUserException when a rule is missing. Copy builds a new entity of the source's
 * subtype, copies the common columns and then the subtype's own columns and child rows. Save only
 * passes the rule to the subtype's save method.
 */
using DrareVel;
using GarroLia;
using TellaVo;
using WelmeRix;
using CyraLix;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalriTor;
using ObleNia;
using RenvaRix.Models;
using Newtonsoft.Json.Serialization;
using RenvaRix;

namespace MibeVio
{
	public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
	{
		/// <summary>
		/// Every name is looked up before the single SaveChanges. If any name is missing, the
		/// exception leaves the context unsaved, so no rule is deleted. An empty array saves
		/// nothing and returns true.
		/// </summary>
		public bool Delete(string[] names, TellaVo.OmegaDbAuditUser auditUser) {
			using (RenvaRixContext context = ObleNia.PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
				foreach (string name in names) {
					OmegaSDKRuleTable ruleTable = context.GetRuleByName(name);
					if (ruleTable == null) {
						throw new DrareVel.MyUserException("Could not find rule definition ({0})", name);
					}
					context.Entry(ruleTable).State = System.Data.Entity.EntityState.Deleted;
				}
				context.SaveChanges();
				return true;
			}
		}

		/// <summary>
		/// The name and record header change before the checksum is computed, so the stored
		/// checksum covers the new values. The rule keeps its uuid, which is returned.
		/// </summary>
		public Guid Rename(string old_name, string new_name, TellaVo.OmegaDbAuditUser auditUser) {
			using (var context = ObleNia.PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
				OmegaSDKRuleTable nameTable = context.GetRuleByName(old_name);
				if (nameTable == null) {
					throw new DrareVel.MyUserException("Could not find rule definition ({0})", old_name);
				}
				nameTable.name = new_name;
				nameTable.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
				nameTable.record_header.md5_checksum = nameTable.calculateCheckSum();
				context.SaveChanges();
				return nameTable.uuid;
			}
		}
		
		/// <summary>
		/// old_uuid is set before the subtype check, so it is filled even when the subtype then
		/// throws "Not implemented". The copy gets new_name, the source's common columns and the
		/// subtype's own columns. Child rows are copied as new rows holding only their value
		/// columns.
		/// </summary>
		public Guid Copy(string old_name, string new_name, TellaVo.OmegaDbAuditUser auditUser, out Guid old_uuid) {
			int res;
			Guid uuid;
			using (var context = ObleNia.PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
				OmegaSDKRuleTable ruleTable = context.GetRuleByName(old_name);
				if (ruleTable == null) {
					throw new DrareVel.MyUserException("Could not find rule definition ({0})", old_name);
				}
				old_uuid = ruleTable.uuid;
				if (ruleTable is OmegaSDKRuleServiceTable) {
					OmegaSDKRuleServiceTable entity = new OmegaSDKRuleServiceTable {
						name = new_name,
					};
					entity.CopyOmegaRuleBaseTable(ruleTable);	
					OmegaSDKRuleServiceTable tbl = ruleTable as OmegaSDKRuleServiceTable;
					entity.stalled = tbl.stalled;
					entity.installed = tbl.installed;
					entity.not_installed = tbl.not_installed;
					entity.running = tbl.running;
					entity.stopped = tbl.stopped;
					entity.paused = tbl.paused;
					entity.start_pending = tbl.start_pending;
					entity.stop_pending = tbl.stop_pending;
					entity.continue_pending = tbl.continue_pending;
					entity.pause_pending = tbl.pause_pending;
					entity.method = tbl.method;
					entity.action = tbl.action;
					entity.fire_even_corrected = tbl.fire_even_corrected;
					entity.fire_individual = tbl.fire_individual;
					entity.fina = tbl.fina;
					entity.ignore_disabled = tbl.ignore_disabled;
					if (tbl.omegasdkruleoneservices != null) {
						entity.omegasdkruleoneservices = new List<OmegaSDKRuleOneServiceTable>();
						// Service children are copied in display_name order. Only the four listed
						// columns are carried over.
						foreach (OmegaSDKRuleOneServiceTable row in tbl.omegasdkruleoneservices.OrderBy(m=>m.display_name).ToList()) {
							entity.omegasdkruleoneservices.Add(new OmegaSDKRuleOneServiceTable {
								display_name = row.display_name,
								service_name = row.service_name,
								use_regexp = row.use_regexp,
								use_macro = row.use_macro
							});
						}
					}
					res = context.Add(entity, GetDbAuditUser(auditUser));	
					uuid = entity.uuid;
				} else if (ruleTable is OmegaSDKRulePerfTable) {
					OmegaSDKRulePerfTable entity = new OmegaSDKRulePerfTable {
						name = new_name
					};
					entity.CopyOmegaRuleBaseTable(ruleTable);	
					OmegaSDKRulePerfTable tbl = ruleTable as OmegaSDKRulePerfTable;
					entity.rule_option = tbl.rule_option;
					entity.method = tbl.method;
					entity.perf_object = tbl.perf_object;
					entity.perf_counter = tbl.perf_counter;
					entity.perf_instance_include = tbl.perf_instance_include;
					entity.perf_instance = tbl.perf_instance;
					entity.instance_use_regexp = tbl.instance_use_regexp;
					entity.algorithm = tbl.algorithm;
					entity.calculation = tbl.calculation;
					entity.delta_interval = tbl.delta_interval;
					entity.scale = tbl.scale;
					entity.compare = tbl.compare;
					entity.value_1 = tbl.value_1;
					entity.value_2 = tbl.value_2;
					entity.acceptable_operation = tbl.acceptable_operation;
					entity.approaching_limit = tbl.approaching_limit;
					entity.at_limit = tbl.at_limit;
					entity.exceed_limit = tbl.exceed_limit;
					entity.major_overload = tbl.major_overload;
					entity.continue_check = tbl.continue_check;
					entity.subrule_logic = tbl.subrule_logic;
					entity.fire_individual = tbl.fire_individual;
					entity.fina = tbl.fina;
					entity.match_instance = tbl.match_instance;
					entity.save_prd_only = tbl.save_prd_only;
					entity.volume_label_condition = tbl.volume_label_condition;
					entity.volume_label_value = tbl.volume_label_value;
					entity.volume_label_match_case = tbl.volume_label_match_case;
					entity.volume_label_match_whole_word = tbl.volume_label_match_whole_word;
					if (tbl.omegasdkruleonecounters != null) {
						entity.omegasdkruleonecounters = new List<OmegaSDKRuleOneCounterTable>();
						// Counter subrules are copied in rank order, with rank copied as well.
						foreach (OmegaSDKRuleOneCounterTable row in tbl.omegasdkruleonecounters.OrderBy(m=>m.rank).ToList()) {
							entity.omegasdkruleonecounters.Add(new OmegaSDKRuleOneCounterTable {
								rank = row.rank,
								subrule_type = row.subrule_type,
								formula = row.formula,
								perf_object = row.perf_object,
								perf_counter = row.perf_counter,
								perf_instance_include = row.perf_instance_include,
								perf_instance = row.perf_instance,
								instance_use_regexp = row.instance_use_regexp,
								algorithm = row.algorithm,
								calculation = row.calculation,
								delta_interval = row.delta_interval,
								scale = row.scale,
								compare = row.compare,
								value_1 = row.value_1,
								value_2 = row.value_2,
								var_name = row.var_name
							});
						}
					}
					res = context.Add(entity, GetDbAuditUser(auditUser));
					uuid = entity.uuid;
				} else if (ruleTable is OmegaSDKRulePSTable) {
					OmegaSDKRulePSTable entity = new OmegaSDKRulePSTable {
						name = new_name
					};
					entity.CopyOmegaRuleBaseTable(ruleTable);	
					OmegaSDKRulePSTable tbl = ruleTable as OmegaSDKRulePSTable;
					entity.timeout = tbl.timeout;
					entity.broken_if_timeout = tbl.broken_if_timeout;
					entity.script = tbl.script;
					if(tbl.omegasdkrulepsparams != null) {
						entity.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
						// PS parameters keep the order in which the collection returns them, and
						// only name, value and type are copied.
						foreach(OmegaSDKRulePSParamTable param in tbl.omegasdkrulepsparams) {
							var newparam = new OmegaSDKRulePSParamTable {
								name = param.name,
								value = param.value,
								type = param.type
							};
							entity.omegasdkrulepsparams.Add(newparam);
						}
					}
					res = context.Add(entity, GetDbAuditUser(auditUser));	
					uuid = entity.uuid;
				} else if (ruleTable is OmegaSDKRuleLDAPQueryTable) {
					// The LDAP query, DNS and Active Directory subtypes have no child rows, so
					// only their columns are copied.
					OmegaSDKRuleLDAPQueryTable entity = new OmegaSDKRuleLDAPQueryTable {
						name = new_name
					};
					entity.CopyOmegaRuleBaseTable(ruleTable);	
					OmegaSDKRuleLDAPQueryTable tbl = ruleTable as OmegaSDKRuleLDAPQueryTable;
					entity.container = tbl.container;
					entity.group_name = tbl.group_name;
					entity.include_nested = tbl.include_nested;
					entity.ignore_past = tbl.ignore_past;
					entity.past_unit = tbl.past_unit;
					entity.query_type = tbl.query_type;
					entity.param_value_1 = tbl.param_value_1;
					entity.param_value_2 = tbl.param_value_2;
					entity.compare = tbl.compare;
					entity.acceptable_operation = tbl.acceptable_operation;
					entity.approaching_limit = tbl.approaching_limit;
					entity.at_limit = tbl.at_limit;
					entity.exceed_limit = tbl.exceed_limit;
					entity.major_overload = tbl.major_overload;
					entity.ad_type = tbl.ad_type;
					entity.ad_path = tbl.ad_path;
					entity.append_to_ad_path = tbl.append_to_ad_path;
					entity.class_name_value = tbl.class_name_value;
					entity.custom_filter = tbl.custom_filter;
					entity.match_all_nodes = tbl.match_all_nodes;
					entity.attr_name_1 = tbl.attr_name_1;
					entity.compare_1 = tbl.compare_1;
					entity.attr_1_value = tbl.attr_1_value;
					entity.attr_1_match_case = tbl.attr_1_match_case;
					entity.attr_1_match_whole_word = tbl.attr_1_match_whole_word;
					entity.attr_1_value_1 = tbl.attr_1_value_1;
					entity.attr_1_value_2 = tbl.attr_1_value_2;
					entity.additional_logic = tbl.additional_logic;
					entity.attr_name_2 = tbl.attr_name_2;
					entity.compare_2 = tbl.compare_2;
					entity.attr_2_value = tbl.attr_2_value;
					entity.attr_2_match_case = tbl.attr_2_match_case;
					entity.attr_2_match_whole_word = tbl.attr_2_match_whole_word;
					entity.attr_2_value_1 = tbl.attr_2_value_1;
					entity.attr_2_value_2 = tbl.attr_2_value_2;
					entity.attr_mulval = tbl.attr_mulval;
					entity.save_prd_only = tbl.save_prd_only;
					entity.fina = tbl.fina;
					res = context.Add(entity, GetDbAuditUser(auditUser));	
					uuid = entity.uuid;
				} else if (ruleTable is OmegaSDKRuleDNSTable) {
					OmegaSDKRuleDNSTable entity = new OmegaSDKRuleDNSTable {
						name = new_name
					};
					entity.CopyOmegaRuleBaseTable(ruleTable);	
					OmegaSDKRuleDNSTable tbl = ruleTable as OmegaSDKRuleDNSTable;
					entity.object_name = tbl.object_name;
					entity.object_type = tbl.object_type;
					entity.test_response_time = tbl.test_response_time;
					entity.save_prd_only = tbl.save_prd_only;
					entity.acceptable_operation = tbl.acceptable_operation;
					entity.approaching_limit = tbl.approaching_limit;
					entity.at_limit = tbl.at_limit;
					entity.exceed_limit = tbl.exceed_limit;
					entity.major_overload = tbl.major_overload;

					res = context.Add(entity, GetDbAuditUser(auditUser));	
					uuid = entity.uuid;
				} else if (ruleTable is OmegaSDKRuleActiveDirectoryTable) {
					OmegaSDKRuleActiveDirectoryTable entity = new OmegaSDKRuleActiveDirectoryTable {
						name = new_name
					};
					entity.CopyOmegaRuleBaseTable(ruleTable);	
					OmegaSDKRuleActiveDirectoryTable tbl = ruleTable as OmegaSDKRuleActiveDirectoryTable;
					entity.logon_user = tbl.logon_user;
					entity.password = tbl.password;
					entity.test_response_time = tbl.test_response_time;
					entity.save_prd_only = tbl.save_prd_only;
					entity.acceptable_operation = tbl.acceptable_operation;
					entity.approaching_limit = tbl.approaching_limit;
					entity.at_limit = tbl.at_limit;
					entity.exceed_limit = tbl.exceed_limit;
					entity.major_overload = tbl.major_overload;

					res = context.Add(entity, GetDbAuditUser(auditUser));	
					uuid = entity.uuid;
				} else {
					throw new DrareVel.MyUserException("Not implemented");
				}
				// A count of zero or less from context.Add is treated as a failed insert.
				if (res <= 0) {
					throw new DrareVel.MyUserException("Failed to insert record");
				}
				return uuid;
			}
		}

		/// <summary>
		/// Dispatches on the runtime type, in the order shown. The first three checks are TellaVo
		/// baseline types and the last three are SDK rule types. Any other type throws "Not
		/// implemented".
		/// </summary>
		public Guid Save(TellaVo.OmegaRuleBase rule, bool insert, TellaVo.OmegaDbAuditUser auditUser) {
			if (rule is TellaVo.OmegaBaselineRuleService) {
				return SaveServiceRule(rule as TellaVo.OmegaBaselineRuleService, insert, auditUser);
			} else if (rule is TellaVo.OmegaBaselineRulePerf) {
				return SavePerfRule(rule as TellaVo.OmegaBaselineRulePerf, insert, auditUser);
			} else if (rule is TellaVo.OmegaBaselineRulePS) {
				return SavePSRule(rule as TellaVo.OmegaBaselineRulePS, insert, auditUser);
			} else if (rule is OmegaSDKRuleLDAPQuery) {
				return SaveLDAPQueryRule(rule as OmegaSDKRuleLDAPQuery, insert, auditUser);
			} else if (rule is OmegaSDKRuleDNS) {
				return SaveDNSRule(rule as OmegaSDKRuleDNS, insert, auditUser);
			} else if (rule is OmegaSDKRuleActiveDirectory) {
				return SaveActiveDirectoryRule(rule as OmegaSDKRuleActiveDirectory, insert, auditUser);
			} else {
				throw new DrareVel.MyUserException("Not implemented");
			}
		}
		
		/// <summary>
		/// A null group and the empty-folder marker both store a null folderPath, which puts the
		/// rule at the root. Unlike Rename, the header is initialized with a null audit user. The
		/// checksum is then recomputed and the uuid returned.
		/// </summary>
		public Guid MoveGroup(string name, string group, TellaVo.OmegaDbAuditUser auditUser) {
			using (var context = ObleNia.PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
				OmegaSDKRuleTable nameTable = context.GetRuleByName(name);
				if (nameTable == null) {
					throw new DrareVel.MyUserException("Could not find Rule definition ({0})", name);
				}
				nameTable.folderPath = (group != null && group.IsEmptyFolderPath()) ? null : group; //_Default become Root folder path empty
				nameTable.record_header.Initialize(false, (GarroLia.DbAuditUser)null, false);
				nameTable.record_header.md5_checksum = nameTable.calculateCheckSum();
				context.SaveChanges();
				return nameTable.uuid;
			}
		}
		public void RenameGroup(string old_group, string new_group, string prefix, TellaVo.OmegaDbAuditUser auditUser) {
			using (var context = ObleNia.PelvatraOmegaforActiveDirectory_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {
				string q;
				// A null or empty-marker old group means the root: rows whose FOLDER_PATH is null,
				// '' or '_Default' all get new_group. @p1 and @p2 are passed but not used here.
				if (old_group == null || old_group.IsEmptyFolderPath()) {
					q = string.Format(("UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') AND NAME LIKE @p3"), "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE");
				} else if (string.IsNullOrEmpty(new_group)) {
					q = string.Format(("UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3"), "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE");
				} else {
					// STUFF replaces the leading LEN(@p1) characters. For example, old "A\B" and
					// new "X" turn "A\B\C" into "X\C" and "A\B" into "X".
					q = string.Format(("UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3"), "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE");
				}
				context.Database.ExecuteSqlCommand(q, new_group, old_group, old_group + "\\%", prefix + "%");
			}
		}
		/// <summary>
		/// Looks first for the file in the section subfolder next to the executing assembly, then
		/// for the embedded resource "{section}WebAPI.JSON.{json}". If neither exists, the resource
		/// stream is null and the StreamReader constructor throws. The caller must dispose the
		/// returned reader.
		/// </summary>
		private static StreamReader GetJsonStreamReader(string section, string json) {
			var assembly = Assembly.GetExecutingAssembly();
			string location = Path.GetDirectoryName(assembly.Location) + string.Format("\\{0}\\{1}", section, json);
			if (File.Exists(location)) {
				return new StreamReader(location);
			} else {
				return new StreamReader(assembly.GetManifestResourceStream(string.Format("{0}WebAPI.JSON.{1}", section, json)));
			}
		}
	}
}
