/*
 * Moves compliance rule records between eleven typed in-memory lists and the database table behind
 * context.omegasdkrules. GetSubTypes turns the comma-separated subtype string into prefixed names,
 * and that selection decides which lists SyncFromDatabase loads and SyncToDatabase writes; a null
 * or empty selection, or the bare prefix "omegasdkrule", selects all of them. SyncFromDatabase
 * merges each list with database rows through GetEntityList, keeping in-memory records whose
 * modify time still matches. SyncToDatabase hands each list to SetEntityList, which deletes,
 * renames, skips or inserts rows according to the restore option. GetDataRecords and
 * GetChangeFilter turn the same subtype into a summary list and a SQL filter.
 */
using DrareVel;
using GarteTra;
using GarteTra.Models;
using RalriTor;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace GardeRex
{
	public class OmegaRuleXferDataJson : OmegaXferDataJson
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public List<OmegaSDKRulePSTable> PsRules { get; set; }

		public List<OmegaSDKRuleWindowsComplianceTable> WindowsCompliance { get; set; }

		public List<OmegaSDKRuleWindowsEventLogTable> WindowsEventLog { get; set; }

		public List<OmegaSDKRuleWindowsFileLogTable> WindowsFileLog { get; set; }

		public List<OmegaSDKRuleLINUXUnixFileLogTable> LINUXUnixFileLog { get; set; }

		public List<OmegaSDKRuleSYSLOGTable> SYSLOG { get; set; }

		public List<OmegaSDKRuleSQLServerLogTable> SQLServerLog { get; set; }

		public List<OmegaSDKRuleMicrosoft365AuditLogTable> Microsoft365AuditLog { get; set; }

		public List<OmegaSDKRuleWindowsNetworkShareTable> WindowsNetworkShare { get; set; }

		public List<OmegaSDKRuleVMwareLogTable> VMwareLog { get; set; }

		public List<OmegaSDKRuleVMwareEventTable> VMwareEvent { get; set; }

		/// <summary>
		/// Builds a name-and-modify-header summary for the single list named by subtype, compared
		/// in lower case. Only the PS list also answers to the short form "ps"; every other list
		/// needs the full "omegasdkrule…" spelling, unlike GetSubTypes, which adds the prefix
		/// itself. Returns null when no branch matches, and the result's objects is null when the
		/// chosen list is null. Each record must have a record_header, since it is read without a
		/// null check.
		/// </summary>
		public override ImportSelection GetDataRecords()
		{
			if (subtype?.ToLower() == "omegasdkruleps" || subtype?.ToLower() == "ps")
				return new ImportSelection
				{
					objects = PsRules?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulewindowscompliance")
				return new ImportSelection
				{
					objects = WindowsCompliance?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulewindowseventlog")
				return new ImportSelection
				{
					objects = WindowsEventLog?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulewindowsfilelog")
				return new ImportSelection
				{
					objects = WindowsFileLog?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulelinuxunixfilelog")
				return new ImportSelection
				{
					objects = LINUXUnixFileLog?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulesyslog")
				return new ImportSelection
				{
					objects = SYSLOG?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulesqlserverlog")
				return new ImportSelection
				{
					objects = SQLServerLog?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulemicrosoft365auditlog")
				return new ImportSelection
				{
					objects = Microsoft365AuditLog?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulewindowsnetworkshare")
				return new ImportSelection
				{
					objects = WindowsNetworkShare?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulevmwarelog")
				return new ImportSelection
				{
					objects = VMwareLog?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			if (subtype?.ToLower() == "omegasdkrulevmwareevent")
				return new ImportSelection
				{
					objects = VMwareEvent?.Select(m => new ImportObject
					{
						name = m.name,
						modify_time_utc = m.record_header.modify_time_utc,
						modify_user = m.record_header.modify_user,
						modify_domain = m.record_header.modify_domain,
						modify_machine = m.record_header.modify_machine
					}).ToList(),
				};
			return null;
		}

		/// <summary>
		/// Each selected list is replaced by GetEntityList's merge of the current list with the
		/// database, so a list can become null when nothing matches. All lists share one context
		/// that is disposed at the end of the using block.
		/// </summary>
		public override void SyncFromDatabase(bool bForced)
		{
			if (IsChanged(this) || bForced)
			{
				var subtypes = GetSubTypes();
				using (var context = LorriLix.PelvatraComplianceAutomator_COPIA.GetDbContext())
				{
					// The third test matches a subtype written as "Pelvatra Omega Baseline", which
					// GetSubTypes prefixes and lowercases into "omegasdkrulepelvatra omega
					// baseline".
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleps") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
						PsRules = GetEntityList(context, PsRules);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulewindowscompliance"))
						WindowsCompliance = GetEntityList(context, WindowsCompliance);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulewindowseventlog"))
						WindowsEventLog = GetEntityList(context, WindowsEventLog);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulewindowsfilelog"))
						WindowsFileLog = GetEntityList(context, WindowsFileLog);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelinuxunixfilelog"))
						LINUXUnixFileLog = GetEntityList(context, LINUXUnixFileLog);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesyslog"))
						SYSLOG = GetEntityList(context, SYSLOG);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesqlserverlog"))
						SQLServerLog = GetEntityList(context, SQLServerLog);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemicrosoft365auditlog"))
						Microsoft365AuditLog = GetEntityList(context, Microsoft365AuditLog);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulewindowsnetworkshare"))
						WindowsNetworkShare = GetEntityList(context, WindowsNetworkShare);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwarelog"))
						VMwareLog = GetEntityList(context, VMwareLog);
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwareevent"))
						VMwareEvent = GetEntityList(context, VMwareEvent);
				}
			}
		}

		/// <summary>
		/// Applies each selected list to the database in turn, using one shared context. The lists
		/// run in a fixed order and each SetEntityList call saves its own batches, so a failure
		/// partway through leaves earlier lists already written. The bool that SetEntityList
		/// returns is discarded here.
		/// </summary>
		public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
		{
			if (IsChanged(this) || bForced)
			{
				var subtypes = GetSubTypes();
				using (var context =  LorriLix.PelvatraComplianceAutomator_COPIA.GetDbContext())
				{
					// Uses the same selection test as SyncFromDatabase, so a given subtype string
					// reads and writes the same set of lists.
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleps") || subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
					{
						SetEntityList(context, PsRules, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulewindowscompliance"))
					{
						SetEntityList(context, WindowsCompliance, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulewindowseventlog"))
					{
						SetEntityList(context, WindowsEventLog, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulewindowsfilelog"))
					{
						SetEntityList(context, WindowsFileLog, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulelinuxunixfilelog"))
					{
						SetEntityList(context, LINUXUnixFileLog, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesyslog"))
					{
							SetEntityList(context, SYSLOG, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesqlserverlog"))
					{
						SetEntityList(context, SQLServerLog, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulemicrosoft365auditlog"))
					{
						SetEntityList(context, Microsoft365AuditLog, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulewindowsnetworkshare"))
					{
						SetEntityList(context, WindowsNetworkShare, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwarelog"))
					{
						SetEntityList(context, VMwareLog, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
					if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwareevent"))
					{
						SetEntityList(context, VMwareEvent, option, funcLogger, taskUuid, bSimulate, names_to_restore);
					}
				}
			}
		}

		/// <summary>
		/// Sets the inherited schema field as a side effect: empty for SQLite and MySQL, "dbo" for
		/// every other type. Callers that read schema must call this method first.
		/// </summary>
		public override SQLType GetSqlType(out string connectionString)
		{
			connectionString = LorriLix.PelvatraComplianceAutomator_COPIA.GetConnectionString();
			SQLType sqlType = LorriLix.PelvatraComplianceAutomator_COPIA.GetDBType().Int2Enum<SQLType>();
			if (sqlType == SQLType.SQLite || sqlType == SQLType.MYSQL)
				schema = string.Empty;
			else
				schema = "dbo";
			return sqlType;
		}

		public override string GetCategory()
		{
			return "Pelvatra Compliance Automator Rule";
		}

		public override List<string> GetSubTypes()
		{
			if (string.IsNullOrEmpty(subtype))
				return null;
			var subtypes = Array.ConvertAll(subtype.Split(','), (p) =>
			{
				var m = p.Trim().ToLower();
				if (!m.StartsWith("@") && !m.StartsWith("omegasdkrule"))
					m = "omegasdkrule" + m;
				return m;
			}).ToList();
			//remove unknown subtypes
			subtypes.RemoveAll(m => m.StartsWith("@"));
			return subtypes;
		}

		/// <summary>
		/// Combines a DISCRIMINATOR test from the subtypes with a FOLDER_PATH test, joined by AND,
		/// and doubles single quotes so values stay inside SQL literals. Example: subtypes
		/// "omegasdkruleps" and "omegasdkrulesyslog" with folder "A" give "DISCRIMINATOR in
		/// ('omegasdkruleps','omegasdkrulesyslog') AND FOLDER_PATH = 'A'". The result is an empty
		/// string when neither part applies.
		/// </summary>
		protected override string GetChangeFilter()
		{
			string filter = string.Empty;
			if (!string.IsNullOrEmpty(subtype) && string.Compare(subtype, "{PRODUCT_NAME}", true) != 0)
			{
				var subtypes = GetSubTypes();
				// An empty list from GetSubTypes falls through both branches and adds no
				// discriminator test.
				if (subtypes.Count > 1)
				{
					filter = string.Format("DISCRIMINATOR in ({0})", "'" + string.Join("','", subtypes.Select(m => m.Replace("'", "''"))) + "'");
				}
				else if (subtypes.Count == 1)
				{
					filter = string.Format("DISCRIMINATOR = '{0}'", subtypes[0].Replace("'", "''"));
				}
			}
			if (!string.IsNullOrEmpty(folder))
			{
				if (!string.IsNullOrEmpty(filter))
				{
					filter += " AND ";
				}
				filter += string.Format("FOLDER_PATH = '{0}'", folder.Replace("'", "''"));
			}
			return filter;
		}

		public override string GetSqlTableName()
		{
			return "VALNEVO_OMEGA_COMPLIANCE_RULE";
		}

		#region Private Methods
		/// <summary>
		/// Returns the merged list for one rule type, limited to the folder scope: all folders,
		/// rows with no folder path, or one exact path. When dataList has items, it is edited in
		/// place: entries missing from the database are dropped, entries with an unchanged modify
		/// time are kept as they are, and changed ones are reloaded from the database. Returns null
		/// instead of an empty list.
		/// </summary>
		private List<T> GetEntityList<T>(GarteTraContext context, List<T> dataList) where T : OmegaSDKRuleTable
		{
			List<T> entityList;
			if (dataList != null && dataList.Count > 0)
			{
				// Maps each upper-cased database name to its modify time, so matching ignores
				// case. If two rows differ only in case, the last one read wins.
				var dict = new Dictionary<string, DateTime>();
				if (string.IsNullOrEmpty(folder))
				{
					context.omegasdkrules.OfType<T>()
									.Select(m => new { m.name, m.record_header.modify_time_utc })
									.ToList()
									.ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
				}
				else if (folder.IsEmptyFolderPath())
				{
					context.omegasdkrules.OfType<T>()
									.Where(m => string.IsNullOrEmpty(m.folderPath))
									.Select(m => new { m.name, m.record_header.modify_time_utc })
									.ToList()
									.ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
				}
				else
				{
					context.omegasdkrules.OfType<T>()
									.Where(m => m.folderPath == folder)
									.Select(m => new { m.name, m.record_header.modify_time_utc })
									.ToList()
									.ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
				}
				// Example: database A(t1), B(t2), C(t3) and data A(t1), B(t9), D(t4). D is dropped
				// here. A matches, so it leaves the dictionary; B differs, so it goes to
				// changeList. The dictionary ends with B and C, which are the rows reloaded below,
				// and the final list is A from memory plus B and C from the database.
				dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
				var changeList = new List<string>();
				foreach (var m in dataList)
				{
					if (dict[m.name.ToUpper()] != m.record_header.modify_time_utc)
						changeList.Add(m.name);
					else
						dict.Remove(m.name.ToUpper());
				}
				if (changeList.Count > 0)
				{
					// This name test is case-sensitive, unlike the dictionary lookups above.
					dataList.RemoveAll(m => changeList.Contains(m.name));
				}
				// Loads the rows still in the dictionary: those whose time changed plus database
				// rows that were never in the list.
				entityList = context.omegasdkrules.OfType<T>()
					.Where(m => dict.Keys.Contains(m.name.ToUpper()))
					.OrderBy(m => m.name)
					.ToList();
			}
			else
			{
				if (string.IsNullOrEmpty(folder))
				{
					entityList = context.omegasdkrules.OfType<T>()
						.OrderBy(m => m.name)
						.ToList();
				}
				else if (folder.IsEmptyFolderPath())
				{
					entityList = context.omegasdkrules.OfType<T>()
						.Where(m => string.IsNullOrEmpty(m.folderPath))
						.OrderBy(m => m.name)
						.ToList();
				}
				else
				{
					entityList = context.omegasdkrules.OfType<T>()
						.Where(m => m.folderPath == folder)
						.OrderBy(m => m.name)
						.ToList();
				}
			}
			// The child collections are copied to a new list and reassigned after each child's
			// parent is cleared.
			entityList.ForEach((rule) =>
			{//解除父子关系，以免子关系再被重复导出
				if (rule is OmegaSDKRulePSTable)
				{
					var rulePs = rule as OmegaSDKRulePSTable;
					//解除循环引用
					var lstParams = rulePs.omegasdkrulepsparams.ToList();
					lstParams.ForEach(m => m.parent = null);
					rulePs.omegasdkrulepsparams = lstParams;
				}
				else if (rule is OmegaSDKRuleWindowsEventLogTable)
				{
					var rw = rule as OmegaSDKRuleWindowsEventLogTable;
					//解除循环引用
					var lstC = rw.omegasdkrulewindowseventlogcomments.ToList();
					lstC.ForEach(m => m.parent = null);
					rw.omegasdkrulewindowseventlogcomments = lstC;
				}
			});
			// Database rows arrive sorted by the query's OrderBy, so the merged list is sorted
			// again, this time without regard to case.
			if (dataList != null && dataList.Count > 0)
			{
				entityList.AddRange(dataList);
				entityList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
			}
			if (entityList.Count <= 0)
				return null;
			return entityList;
		}

		/// <summary>
		/// Writes dataList for one rule type against every row of that type, with no folder filter,
		/// and returns whether any row was deleted or queued for insertion. Removals and additions
		/// are saved every batchSize operations, plus once at the end. In simulate mode only the
		/// logger is called and the context is never saved.
		/// </summary>
		private bool SetEntityList<T>(GarteTraContext context, List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : OmegaSDKRuleTable
		{
			bool bChanged = false;
			var count = 0;
			var entityList = context.omegasdkrules.OfType<T>().ToList();
			// RowVersion is cleared on every incoming record before any of them is compared or
			// added.
			dataList?.ForEach(m => m.RowVersion = null);
			if (dataList == null || dataList.Count <= 0)
			{//Need to clean all
				// With nothing to restore, RESTORE deletes every existing row of this type. Other
				// options delete only rows named in names_to_restore, matched without regard to
				// case, and log them as a type change; this path leaves bChanged false.
				foreach (var entity in entityList)
				{
					if (option != OmegaRestoreOption.RESTORE)
					{
						if (names_to_restore?.Any(x => string.Compare(x, entity.name, true) == 0) == true)
						{
							funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE,
								entity.name + " *** TYPE CHANGED ***", null);
							if (!bSimulate)
							{
								context.omegasdkrules.Remove(entity);
								count++;
								if (count >= batchSize)
								{
									context.SaveChanges();
									count = 0;
								}
							}
						}
					}
					else
					{
						funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
						if (!bSimulate)
						{
							context.omegasdkrules.Remove(entity);
							count++;
							if (count >= batchSize)
							{
								context.SaveChanges();
								count = 0;
							}
						}
						bChanged = true;
					}
				}
				if (count > 0)
					context.SaveChanges();
			}
			else
			{//Strip records
				if (names_to_restore != null)
				{
					// This name filter is case-sensitive, while the matching against existing rows
					// below ignores case.
					dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
				}
				var dict = new Dictionary<string, DateTime>();
				entityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
				count = 0;
				var updatedNames = new Dictionary<string, string>();
				foreach (var entity in entityList)
				{
					var isDelete = false;
					// Each existing row is resolved one of four ways. With no incoming match it is
					// deleted only under RESTORE, and only if unnamed or named in
					// names_to_restore. An equal modify time skips it and drops the incoming copy.
					// A different time renames the incoming copy under RENAME; under any other
					// option the existing row is deleted so the copy replaces it.
					var foundData = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
					if (foundData == null)
					{
						isDelete = (option == OmegaRestoreOption.RESTORE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
					}
					else if (foundData.record_header.modify_time_utc != entity.record_header.modify_time_utc)
					{
						if (option == OmegaRestoreOption.RENAME)
						{
							// Example: incoming "Rule" differs from stored "Rule", and "Rule_1"
							// already exists; i=1 is taken, so the copy becomes "Rule_2". Only
							// names that existed before are checked, not ones assigned during this
							// loop.
							int i = 1;
							while (true)
							{
								string newName = string.Format("{0}_{1}", foundData.name, i);
								if (!dict.ContainsKey(newName.ToUpper()))
								{
									// Keyed by the new name, holding the name before renaming, so
									// the insert loop can log a RENAME.
									updatedNames[newName.ToUpper()] = foundData.name;
									foundData.name = newName;
									break;
								}
								i++;
							}
						}
						else
						{
							// The empty value marks a replacement, so the insert loop logs INSERT
							// and the DELETE log below is skipped for this row.
							updatedNames[foundData.name.ToUpper()] = string.Empty;
							isDelete = true;
						}
					}
					else
					{
						funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, foundData.name, null);
						dataList.Remove(foundData);
					}
					if (isDelete)
					{
						if (!updatedNames.ContainsKey(entity.name.ToUpper()))
							funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
						if (!bSimulate)
						{
							context.omegasdkrules.Remove(entity);
							count++;
							if (count >= batchSize)
							{
								context.SaveChanges();
								count = 0;
							}
						}
						bChanged = true;
					}
				}
				// Deletions are flushed before any insert starts, so a replaced row is removed
				// before its same-named successor is added.
				if ((!bSimulate) && count > 0)
				{
					context.SaveChanges();
					count = 0;
				}
				//Insert data
				foreach (var data in dataList)
				{
					// Outside RESTORE each inserted record, along with its PS parameters or
					// event-log comments, gets fresh uuids, and the children are re-pointed at the
					// parent's new uuid. RESTORE keeps the uuids from the data.
					if (option != OmegaRestoreOption.RESTORE)
					{
						data.uuid = Guid.NewGuid();
						if (data is OmegaSDKRulePSTable)
						{
							(data as OmegaSDKRulePSTable).omegasdkrulepsparams?.ToList().ForEach(m =>
							{
								m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid;
							});
						}
						else if (data is OmegaSDKRuleWindowsEventLogTable)
						{
							(data as OmegaSDKRuleWindowsEventLogTable).omegasdkrulewindowseventlogcomments?.ToList().ForEach(m =>
							{
								m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid;
							});
						}						
					}
					// The checksum is computed after any rename, so it reflects the final name.
					data.record_header.md5_checksum = data.calculateCheckSum();
					data.RowVersion = null;
					if (funcLogger != null)
					{
						try
						{
							// The local newName actually holds the name before renaming, so the
							// RENAME entry logs the new name first and the old name second.
							var newName = updatedNames.ContainsKey(data.name.ToUpper()) ? updatedNames[data.name.ToUpper()] : string.Empty;
							if (string.IsNullOrEmpty(newName))
							{
								funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
							}
							else
							{
								funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, newName);
							}
						}
						catch
						{
							funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, data.name, null);
						}
					}
					if ((!bSimulate))
					{
						context.omegasdkrules.Add(data);
						count++;
						if (count >= batchSize)
						{
							context.SaveChanges();
							count = 0;
						}
					}
					bChanged = true;
				}
				if (count > 0)
					context.SaveChanges();
			}
			return bChanged;
		}
		#endregion Private Methods
	}
}
