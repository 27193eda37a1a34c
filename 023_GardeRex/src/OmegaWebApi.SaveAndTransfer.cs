/*
 * Validates and saves rule definitions, moves and renames rule folders and tags, seeds sample
 * rules from JSON, and wraps the shared transfer routines for rules. Save picks a type-specific
 * saver from the rule's runtime type. Before saving, it checks event ID filters for Windows
 * compliance and event log rules. Folder and tag changes either edit one rule through the entity
 * context and recompute its checksum, or run bulk SQL against VALNEVO_OMEGA_COMPLIANCE_RULE. The
 * transfer wrappers build a one-entry table-info dictionary keyed by the upper-cased meta key,
 * pass it to the transfer routine, and report the entry back to the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Reflection;
using System.IO;

using DrareVel;
using TellaVo;
using RalriTor;
using DorroRen;
using GarroLia;
using Newtonsoft.Json;

using BelraVio;
using LorriLix;
using GarteTra;

namespace GardeRex
{
	public partial class OmegaWebApi: MyMarshalByRefObject, OmegaWebApiInterface
	{

		/// <summary>
		/// Checks that an event ID filter parses and returns the string that was actually parsed;
		/// null or empty input is returned unchanged. Tokens starting with "&amp;EID_" become
		/// "1,2,3", and tokens starting with "-&amp;EID_" become "-(1,2,3)", so the IdFilter
		/// constructor can parse them. For example, "4624,&amp;EID_X" returns "4624,1,2,3" when
		/// IdFilter.Split yields those two tokens.
		/// </summary>
		private string ValidateEventIdFilter(string event_id)
		{
			if (!string.IsNullOrEmpty(event_id))
			{
				try
				{
					String[] event_id_list = IdFilter.Split(event_id);
					List<string> event_id_build = new List<string>();

					foreach (string event_id_each in event_id_list)
					{
						if (event_id_each.StartsWith("-&EID_"))
						{
							event_id_build.Add("-(1,2,3)");
						}
						else if (event_id_each.StartsWith("&EID_"))
						{
							event_id_build.Add("1,2,3");
						}
						else
						{
							event_id_build.Add(event_id_each);
						}
					} // foreach

					// The tokens are always rejoined with commas, whatever separators the input
					// used.
					String test_event_id = String.Join(",", event_id_build);
					// The constructed filter is thrown away; only whether its constructor succeeds
					// matters.
					new IdFilter(test_event_id);

					return test_event_id;
				
				} // try
				catch
				{
					// Any failure in splitting or parsing surfaces as one user error that quotes
					// the original, unsubstituted input.
					throw new MyUserException("Invalid Event ID Filter: {0}", event_id);
				} // catch
			} // if

			return event_id;
		} // ValidateEventIdFilter

		/// <summary>
		/// Dispatches on runtime type in the order shown, so a subclass of a listed type goes to
		/// the first branch it matches. A type matching no branch throws "Not implemented".
		/// </summary>
		public Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser)
		{
			if (rule is OmegaBaselineRulePS)
			{
				return SavePSRule(rule as OmegaBaselineRulePS, insert, auditUser);
			}

			if (rule is OmegaSDKRuleWindowsCompliance)
			{
				OmegaSDKRuleWindowsCompliance compliance_rule = rule as OmegaSDKRuleWindowsCompliance;

				// The substituted string, not the raw field, builds the filter, so "&EID_" tokens
				// are judged as the fixed ID list.
				String archive_event_id = ValidateEventIdFilter(compliance_rule.archive_event_id);
				IdFilter event_id_filter = String.IsNullOrEmpty(archive_event_id) ? null : new IdFilter(archive_event_id);

				// A string filter exists only when its if-condition is set; the stored int is
				// mapped to TextCondition, with STARTS_WITH passed as the fallback.
				StringFilter event_user_filter = (compliance_rule.archive_event_user_if_condition == null) ? null : new StringFilter(
					compliance_rule.archive_event_user, compliance_rule.archive_event_user_if_condition.IntOrNull2Enum<TextCondition>(TextCondition.STARTS_WITH),
					compliance_rule.archive_event_user_match_case, compliance_rule.archive_event_user_match_whole_word);

				StringFilter event_source_filter = (compliance_rule.archive_event_source_if_condition == null) ? null : new StringFilter(
					compliance_rule.archive_event_source, compliance_rule.archive_event_source_if_condition.IntOrNull2Enum<TextCondition>(TextCondition.STARTS_WITH),
					compliance_rule.archive_event_source_match_case, compliance_rule.archive_event_source_match_whole_word);

				StringFilter event_category_filter = (compliance_rule.archive_event_category_if_condition == null) ? null : new StringFilter(
					compliance_rule.archive_event_category, compliance_rule.archive_event_category_if_condition.IntOrNull2Enum<TextCondition>(TextCondition.STARTS_WITH),
					compliance_rule.archive_event_category_match_case, compliance_rule.archive_event_category_match_whole_word);

				StringFilter event_message_filter = (compliance_rule.archive_event_message_if_condition == null) ? null : new StringFilter(
					compliance_rule.archive_event_message, compliance_rule.archive_event_message_if_condition.IntOrNull2Enum<TextCondition>(TextCondition.STARTS_WITH),
					compliance_rule.archive_event_message_match_case, compliance_rule.archive_event_message_match_whole_word);

				// When any archive filter is present, at least one must be a positive predicate;
				// "!= true" counts a null filter as not positive. For example, a lone user filter
				// that is not positive throws here.
				if (event_id_filter != null || event_user_filter != null || event_source_filter != null || event_category_filter != null || event_message_filter != null)
				{
					if (event_id_filter?.IsPositivePredicate != true
						&& event_user_filter?.IsPositivePredicate != true
						&& event_source_filter?.IsPositivePredicate != true
						&& event_category_filter?.IsPositivePredicate != true
						&& event_message_filter?.IsPositivePredicate != true)
					{
						throw new MyUserException("No inclusive filter is specified for additional security events. It can cause excessive growth of Compliance database");
					}
				}

				return SaveWindowsComplianceRule(rule as OmegaSDKRuleWindowsCompliance, insert, auditUser);
			}

			if (rule is OmegaSDKRuleWindowsEventLog)
			{
				OmegaSDKRuleWindowsEventLog eventlog_rule = rule as OmegaSDKRuleWindowsEventLog;
				// The returned string is discarded; this call only rejects an unparseable event_id
				// before the save.
				ValidateEventIdFilter(eventlog_rule.event_id);

				return SaveWindowsEventLogRule(rule as OmegaSDKRuleWindowsEventLog, insert, auditUser);
			}

			if (rule is OmegaSDKRuleWindowsFileLog)
			{
				return SaveWindowsFileLogRule(rule as OmegaSDKRuleWindowsFileLog, insert, auditUser);
			}

			if (rule is OmegaSDKRuleLINUXUnixFileLog)
			{
				return SaveLINUXUnixFileLogRule(rule as OmegaSDKRuleLINUXUnixFileLog, insert, auditUser);
			}

			if (rule is OmegaSDKRuleSYSLOG)
			{
				return SaveSYSLOGRule(rule as OmegaSDKRuleSYSLOG, insert, auditUser);
			}

			if (rule is OmegaSDKRuleSQLServerLog)
			{
				return SaveSQLServerLogRule(rule as OmegaSDKRuleSQLServerLog, insert, auditUser);
			}

			if (rule is OmegaSDKRuleMicrosoft365AuditLog)
			{
				return SaveMicrosoft365AuditLogRule(rule as OmegaSDKRuleMicrosoft365AuditLog, insert, auditUser);
			}

			if (rule is OmegaSDKRuleWindowsNetworkShare)
			{
				return SaveWindowsNetworkShareRule(rule as OmegaSDKRuleWindowsNetworkShare, insert, auditUser);
			}

			if (rule is OmegaSDKRuleVMwareLog)
			{
				return SaveVMwareLogRule(rule as OmegaSDKRuleVMwareLog, insert, auditUser);
			}

			if (rule is OmegaSDKRuleVMwareEvent)
			{
				return SaveVMwareEventRule(rule as OmegaSDKRuleVMwareEvent, insert, auditUser);
			}

			throw new MyUserException("Not implemented");
		}

		/// <summary>
		/// Moves one rule, found by name, into a folder, resets its header, recomputes its
		/// checksum, saves, and returns its uuid.
		/// </summary>
		public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
		{
			using (GarteTraContext db = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				OmegaSDKRuleTable sdkRule = db.GetRuleByName(name);
				if (sdkRule == null)
				{
					throw new MyUserException("Could not find Rule definition ({0})", name);
				} // if

				// A group that counts as an empty folder path is stored as null, and a null group
				// also becomes null through the else branch.
				if (group != null  &&  group.IsEmptyFolderPath())
				{
					sdkRule.folderPath = null;
				}
				else
				{
					sdkRule.folderPath = group;
				}

				// The header is reset before the checksum is computed, so the checksum reflects
				// the new folder.
				sdkRule.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
				sdkRule.record_header.md5_checksum = sdkRule.calculateCheckSum();

				db.SaveChanges();
				return sdkRule.uuid;
			} // using
		} // MoveGroup

		public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
		{
			using (GarteTraContext db = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				string sql_command;

				// An empty old group means the default folder: rows with a null, '' or '_Default'
				// path get new_group as their path.
				if (old_group == null || old_group.IsEmptyFolderPath())
				{
					sql_command = String.Format(
							"UPDATE {0} SET FOLDER_PATH=@p0 " +
							"WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') " +
							"AND NAME LIKE @p3",
							"VALNEVO_OMEGA_COMPLIANCE_RULE");
				}
				else
				{
					// An empty new group clears the matched folder and its subfolders to null
					// instead of re-parenting them.
					if (string.IsNullOrEmpty(new_group))
					{
						sql_command = String.Format("UPDATE {0} SET FOLDER_PATH = null " +
							"WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3",
							"VALNEVO_OMEGA_COMPLIANCE_RULE");
					}
					else
					{
						// STUFF swaps the first LEN(@p1) characters for the new group, so
						// subfolders keep their tail. With old "A\B" and new "X", "A\B" becomes
						// "X" and "A\B\C" becomes "X\C"; "A\BC" does not match either condition.
						sql_command = String.Format(
							"UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) " +
							"WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) " +
							"AND NAME LIKE @p3",
							"VALNEVO_OMEGA_COMPLIANCE_RULE");
					}
				}

				// All three commands get the same argument list; a command simply ignores
				// parameters it does not mention.
				db.Database.ExecuteSqlCommand(sql_command, new_group, old_group, old_group + "\\%", prefix + "%");  // p0, p1, p2, p3

			} // using
		} // RenameGroup

		/// <summary>
		/// First tries a file at "&lt;assembly directory&gt;\&lt;section&gt;\&lt;json&gt;", so a
		/// file placed there is read instead of the embedded copy. Otherwise it opens the manifest
		/// resource "&lt;section&gt;WebAPI.JSON.&lt;json&gt;", and StreamReader throws if that
		/// stream is null. The caller disposes the reader.
		/// </summary>
		static private StreamReader GetJsonStreamReader(string section, string json)
		{
			// Open the file containing the data that you want to deserialize
			Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			string file = System.IO.Path.GetDirectoryName(thisExe.Location) +
				String.Format("\\{0}\\{1}", section, json);

			if (File.Exists(file))
				return new StreamReader(file);
			return new StreamReader(thisExe.GetManifestResourceStream(String.Format("{0}WebAPI.JSON.{1}", section, json)));
		}

		/// <summary>
		/// Loads sample rules of type T from "&lt;name in lower case&gt;.json" and writes them to
		/// the rule table, either replacing all rows of type T or merging entry by entry. Any
		/// exception, including database errors, is caught and logged as a read failure without
		/// being rethrown.
		/// </summary>
		void SeedOneTable<T>(string name, bool bRefresh) where T : OmegaSDKRuleTable
		{
			try
			{
				string json;
				using (StreamReader sr = GetJsonStreamReader("PelvatraComplianceAutomator", name.ToLower()+".json"))
					json = sr.ReadToEnd();

				var results = JsonConvert.DeserializeObject<List<T>>(json);
				// Every header is initialized with true before the records reach the database.
				results.ForEach(m => m.record_header.Initialize(true));

				if (bRefresh)
				{
					using (GarteTraContext data_context = PelvatraComplianceAutomator_COPIA.GetDbContext(null))
					using (var transaction = data_context.Database.BeginTransaction())
					{
						// In refresh mode, all existing rows of type T are deleted and the samples
						// added in one transaction. The deletes are flushed before the adds, and a
						// failure before Commit leaves the old rows.
						List<T> toDelete = data_context.omegasdkrules.OfType<T>().ToList();
						data_context.omegasdkrules.RemoveRange(toDelete);
						data_context.SaveChanges();

						data_context.omegasdkrules.AddRange(results);
						data_context.SaveChanges();
						transaction.Commit();

						_host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, String.Format("Successfully inserted sample {0} Rules (record count: {1})", name, results.Count()));
					} // using

				} // if

				else
				{
					// In merge mode, each sample gets a fresh context, so an entity whose save
					// failed stays out of the next iteration.
					foreach (var entry in results)
					{
						using (GarteTraContext data_context = PelvatraComplianceAutomator_COPIA.GetDbContext(null))
						{
							// A match on either uuid or name counts as existing, so such a sample
							// is never inserted.
							var existing_rule = data_context.omegasdkrules.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();

							if (existing_rule == null)
							{
								data_context.omegasdkrules.Add(entry);
								Int32 count = 0;

								// A failed save leaves count at 0, which is logged as a failed
								// add; the loop goes on.
								try
								{
									count = data_context.SaveChanges();
								}
								catch
								{
									;
								}

								if (count > 0)
									_host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, String.Format("Added sample Rule: {0}", entry.name));
								else
									_host?.DoLogWebApiMessage(OmegaErrLevel.ERROR, String.Format("Failed to add sample Rule: {0}", entry.name));
							}
							else if (existing_rule.bundled == false)
							{
								// An existing rule that is not yet flagged bundled is only
								// flagged; its other fields keep their stored values.
								existing_rule.bundled = true;
								data_context.SaveChanges();
								_host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, String.Format("Flagged sample Rule: {0}", entry.name));
							}
							else
							{
								// A rule already flagged bundled is left untouched.
								_host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, String.Format("SKIPPED sample Rule: {0}", entry.name));
							}
						}
					} // foreach
				} // else
			}
			catch
			{
				_host?.DoLogWebApiMessage(OmegaErrLevel.ERROR, String.Format("Failed to read sample Rules: {0}", name));
			}
		} // SeedOneTable

		/// <summary>
		/// Runs the rule import with a one-entry table-info dictionary, seeded only when rowCount
		/// &gt; 0, under the upper-cased meta_key. After the import, the entry is read back and
		/// reported to the host. If the entry is absent, the KeyNotFoundException is swallowed and
		/// the host is not told. With no host, the logger, subtype and names arguments are null.
		/// </summary>
		public bool ImportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC,
			string folder, bool bForced, OmegaRestoreOption option, Guid taskUuid,
			bool bNoClear, bool bSimulate)
		{
			Dictionary<string, OmegaXferDataInfo> importZip_sqlDataInfo = new Dictionary<string, OmegaXferDataInfo>();

			if (rowCount > 0)
			{
				importZip_sqlDataInfo[meta_key.ToUpper()] = new OmegaXferDataInfo
				{
					SqlTableName = SqlTableName,
					rowCount = rowCount,
					lastModifyUTC = lastModifyUTC
				};
			}

			// meta_key goes to the import unchanged, while the dictionary key is upper-cased.
			bool importResults = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>(folder, bForced, option,
				_host == null ? null : new OmegaXferLogger(_host.DoXferLogger), taskUuid, bNoClear, bSimulate,
				_host?.subtype, _host?.names_to_restore,
				importZip_sqlDataInfo, meta_key);

			try
			{
				OmegaXferDataInfo one = importZip_sqlDataInfo[meta_key.ToUpper()];
				_host?.DoSetXferDataInfo(one.SqlTableName, one.rowCount, one.lastModifyUTC);
			}
			catch
			{
				;
			}

			return importResults;
		} // ImportControlInfo

		/// <summary>
		/// Same pattern as ImportControlInfo, but for export: one optional entry, the export call,
		/// then the read-back reported to the host.
		/// </summary>
		public bool ExportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC,
			string workFolder, bool bForced, string subtype, string folderPath)
		{
			Dictionary<string, OmegaXferDataInfo> exportZip_sqlDataInfo = new Dictionary<string, OmegaXferDataInfo>();

			if (rowCount > 0)
			{
				exportZip_sqlDataInfo[meta_key.ToUpper()] = new OmegaXferDataInfo
				{
					SqlTableName = SqlTableName,
					rowCount = rowCount,
					lastModifyUTC = lastModifyUTC
				};
			}

			bool exportResults = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>(workFolder, bForced, exportZip_sqlDataInfo,
						meta_key, subtype, folderPath);

			try
			{
				OmegaXferDataInfo one = exportZip_sqlDataInfo[meta_key.ToUpper()];
				_host?.DoSetXferDataInfo(one.SqlTableName, one.rowCount, one.lastModifyUTC);
			}
			catch
			{
				;
			}

			return exportResults;
		} // ExportControlInfo

		/// <summary>
		/// Unlike the import and export wrappers, this passes the upper-cased key and reports
		/// nothing to the host.
		/// </summary>
		public ImportSelection ReadImportZIP(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC,
			string workFolder, string subtype)
		{
			Dictionary<string, OmegaXferDataInfo> importZip_sqlDataInfo = new Dictionary<string, OmegaXferDataInfo>();

			if (rowCount > 0)
			{
				importZip_sqlDataInfo[meta_key.ToUpper()] = new OmegaXferDataInfo
				{
					SqlTableName = SqlTableName,
					rowCount = rowCount,
					lastModifyUTC = lastModifyUTC
				};
			}

			ImportSelection result = OmegaXferDataJson.ReadImportZIP<OmegaRuleXferDataJson>(workFolder, subtype,
				importZip_sqlDataInfo, meta_key.ToUpper());

			return result;
		} // ReadImportZIP

		/// <summary>
		/// Replaces or clears one tag value in tag_1, tag_2 and tag_3, with a separate statement
		/// for each column, matching on exact equality. With old "PCI" and new "", each column
		/// equal to "PCI" becomes null; with new "SOX", each becomes "SOX". Headers and checksums
		/// are not touched.
		/// </summary>
		public void UpdateTag(string old_name, string new_name)
		{
			using (GarteTraContext data_context = PelvatraComplianceAutomator_COPIA.GetDbContext(null))
			{
				string sql_command;

				if (string.IsNullOrEmpty(new_name))
				{
					// set null to ones matching old_name
					sql_command = String.Format("update {0} set tag_1 = null where tag_1 = @p0", "VALNEVO_OMEGA_COMPLIANCE_RULE");
					data_context.Database.ExecuteSqlCommand(sql_command, old_name);  // p0
				}
				else
				{
					// replace old_name with new_name
					sql_command = String.Format("update {0} set tag_1 = @p0 where tag_1 = @p1", "VALNEVO_OMEGA_COMPLIANCE_RULE");
					data_context.Database.ExecuteSqlCommand(sql_command, new_name, old_name);  // p0, p1
				}

				if (string.IsNullOrEmpty(new_name))
				{
					// set null to ones matching old_name
					sql_command = String.Format("update {0} set tag_2 = null where tag_2 = @p0", "VALNEVO_OMEGA_COMPLIANCE_RULE");
					data_context.Database.ExecuteSqlCommand(sql_command, old_name);  // p0
				}
				else
				{
					// replace old_name with new_name
					sql_command = String.Format("update {0} set tag_2 = @p0 where tag_2 = @p1", "VALNEVO_OMEGA_COMPLIANCE_RULE");
					data_context.Database.ExecuteSqlCommand(sql_command, new_name, old_name);  // p0, p1
				}

				if (string.IsNullOrEmpty(new_name))
				{
					// set null to ones matching old_name
					sql_command = String.Format("update {0} set tag_3 = null where tag_3 = @p0", "VALNEVO_OMEGA_COMPLIANCE_RULE");
					data_context.Database.ExecuteSqlCommand(sql_command, old_name);  // p0
				}
				else
				{
					// replace old_name with new_name
					sql_command = String.Format("update {0} set tag_3 = @p0 where tag_3 = @p1", "VALNEVO_OMEGA_COMPLIANCE_RULE");
					data_context.Database.ExecuteSqlCommand(sql_command, new_name, old_name);  // p0, p1
				}

			} // using
		} // UpdateTag

	} // OmegaWebApi
} // GardeRex
