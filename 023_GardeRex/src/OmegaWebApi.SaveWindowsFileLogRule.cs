/*
 * Saves a Windows file-log rule definition, either by adding a new row or by overwriting the row
 * that already has the rule's name. The three filter formulas are parsed first, and only to check
 * them: a malformed formula throws before any database work, and the parse results are discarded.
 * A context is then opened for the audit user and the existing rule is looked up by name. The
 * insert flag then decides whether to reject a duplicate, update a matching row of the same rule
 * type, or build a fresh record. The update lambda and the insert path copy the same set of
 * fields, so a field added to one must also be added to the other.
 */
using TellaVo;
using System;
using System.Data.Entity;
using BrireVia;
using BelraVio;
using DrareVel;
using LorriLix;
using GarroLia;
using RalriTor;
using GarteTra;
using GarteTra.Models;
using DorroRen;
using System.Linq.Expressions;

namespace GardeRex
{
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{
		/// <summary>
		/// Returns the uuid of the saved rule. On update this is the existing row's uuid; on insert
		/// it is the new record's uuid, read after Add. Inserting under a name that already exists
		/// is an error. When insert is false, a lookup that throws is rethrown, but a lookup that
		/// returns null falls through to the insert branch and creates a new record.
		/// </summary>
		private Guid SaveWindowsFileLogRule(OmegaSDKRuleWindowsFileLog rule, bool insert, OmegaDbAuditUser auditUser)
		{
			// Null or empty filters skip parsing and are stored as given. A non-empty filter that
			// fails to parse propagates the exception, and nothing is written.
			if (!string.IsNullOrEmpty(rule.advanced_filter))
			{
				new FileLogLogicFormula().Parse(rule.advanced_filter);
			}
			if (!string.IsNullOrEmpty(rule.correct_advanced_filter))
			{
				new FileLogLogicFormula().Parse(rule.correct_advanced_filter);
			}
			if (!string.IsNullOrEmpty(rule.archive_advanced_filter))
			{
				new FileLogLogicFormula().Parse(rule.archive_advanced_filter);
			}

			// One context serves both the lookup and the write. GetDbAuditUser is called again for
			// the Update or Add call below.
			using (var db = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				OmegaSDKRuleTable ruleTable;

				// A failing lookup is tolerated only when inserting, where the rule is then
				// treated as absent. On an update, the exception is rethrown unchanged.
				try
				{
					ruleTable = db.GetRuleByName(rule.name);
				}
				catch
				{
					if (!insert)
					{
						throw;
					}
					ruleTable = null;
				}

				// There are three outcomes. An insert that finds an existing name is rejected. An
				// existing row is updated in place. Otherwise a new record is inserted, including
				// an update call whose lookup returned null.
				if (insert && ruleTable != null)
				{
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				}
				else if (ruleTable != null)
				{
					// The existing row must be the file-log table subtype. Saving a file-log rule
					// under a name used by another rule type is therefore refused rather than
					// overwriting that row.
					if (!(ruleTable is GarteTra.Models.OmegaSDKRuleWindowsFileLogTable))
					{
						throw new MyUserException("Rule type does not match existing record");
					}
					else
					{
						// Update gets a lambda that copies the incoming fields onto the matched
						// row, a predicate that selects rows by rule name, the audit user and a
						// false flag. A result of zero or less is treated as failure.
						if (PelvatraComplianceAutomator_COPIA.Update<OmegaSDKRuleWindowsFileLogTable, OmegaSDKRuleTable>(db, (ctx, rc) =>
						{
							// Shared base fields are assigned first, then each file-log specific
							// field. This list must stay in step with the insert branch below.
							rc.AssignOmegaRuleBaseTable(rule);
							rc.log_path = rule.log_path;
							rc.log_path_is_regex = rule.log_path_is_regex;
							rc.read_last_mb = rule.read_last_mb;
							rc.dt_variable_hour_bias = rule.dt_variable_hour_bias;
							rc.dt_variable_use_yesterday = rule.dt_variable_use_yesterday;
							rc.scan_option = rule.scan_option;
							rc.time_format = rule.time_format;
							rc.is_utc = rule.is_utc;
							rc.ignore_past = rule.ignore_past;
							rc.past_unit = rule.past_unit;
							rc.event_format = rule.event_format;
							rc.fina = rule.fina;
							rc.event_id = rule.event_id;
							rc.alert_if_condition = rule.alert_if_condition;
							rc.alert_contain_value = rule.alert_contain_value;
							rc.alert_contain_value_match_case = rule.alert_contain_value_match_case;
							rc.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word;
							rc.correct_if_condition = rule.correct_if_condition;
							rc.correct_contain_value = rule.correct_contain_value;
							rc.correct_contain_value_match_case = rule.correct_contain_value_match_case;
							rc.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word;
							rc.archive_if_condition = rule.archive_if_condition;
							rc.archive_contain_value = rule.archive_contain_value;
							rc.archive_contain_value_match_case = rule.archive_contain_value_match_case;
							rc.archive_contain_value_match_whole_word = rule.archive_contain_value_match_whole_word;
							rc.advanced_filter = rule.advanced_filter;
							rc.correct_advanced_filter = rule.correct_advanced_filter;
							rc.archive_advanced_filter = rule.archive_advanced_filter;
							rc.ps = rule.ps;
							rc.include_lines_before = rule.include_lines_before;
							rc.include_lines_after = rule.include_lines_after;
							rc.alert_if_more_than = rule.alert_if_more_than;
							rc.alert_if_no_event = rule.alert_if_no_event;
							rc.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
							rc.StartTime = rule.StartTime;
							rc.EndTime = rule.EndTime;
							rc.save_archive_all = rule.save_archive_all;
							rc.save_archive_only = rule.save_archive_only;
							rc.repository = rule.repository;
							rc.alert_time_option = rule.alert_time_option;
							rc.group_regex = rule.group_regex;
							rc.group_index_category = rule.group_index_category;
							rc.group_index_keyword = rule.group_index_keyword;
							rc.group_index_severity = rule.group_index_severity;
							rc.group_index_id = rule.group_index_id;
							rc.group_index_message = rule.group_index_message;
							rc.group_index_source = rule.group_index_source;
							rc.group_index_user = rule.group_index_user;
						}, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
						{
							throw new MyUserException("Failed to update rule definition");
						}

						// The row keeps the uuid it already had, so the caller gets the same
						// identifier back after an update.
						return ruleTable.uuid;
					}
				}
				else
				{
					// Only the name is set in the initializer. The base fields and the same field
					// set as the update lambda are assigned right after.
					OmegaSDKRuleWindowsFileLogTable record = new GarteTra.Models.OmegaSDKRuleWindowsFileLogTable()
					{
						name = rule.name,
					};

					record.AssignOmegaRuleBaseTable(rule);
					record.log_path = rule.log_path;
					record.log_path_is_regex = rule.log_path_is_regex;
					record.read_last_mb = rule.read_last_mb;
					record.dt_variable_hour_bias = rule.dt_variable_hour_bias;
					record.dt_variable_use_yesterday = rule.dt_variable_use_yesterday;
					record.scan_option = rule.scan_option;
					record.time_format = rule.time_format;
					record.is_utc = rule.is_utc;
					record.ignore_past = rule.ignore_past;
					record.past_unit = rule.past_unit;
					record.event_format = rule.event_format;
					record.fina = rule.fina;
					record.event_id = rule.event_id;
					record.alert_if_condition = rule.alert_if_condition;
					record.alert_contain_value = rule.alert_contain_value;
					record.alert_contain_value_match_case = rule.alert_contain_value_match_case;
					record.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word;
					record.correct_if_condition = rule.correct_if_condition;
					record.correct_contain_value = rule.correct_contain_value;
					record.correct_contain_value_match_case = rule.correct_contain_value_match_case;
					record.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word;
					record.archive_if_condition = rule.archive_if_condition;
					record.archive_contain_value = rule.archive_contain_value;
					record.archive_contain_value_match_case = rule.archive_contain_value_match_case;
					record.archive_contain_value_match_whole_word = rule.archive_contain_value_match_whole_word;
					record.advanced_filter = rule.advanced_filter;
					record.correct_advanced_filter = rule.correct_advanced_filter;
					record.archive_advanced_filter = rule.archive_advanced_filter;
					record.ps = rule.ps;
					record.include_lines_before = rule.include_lines_before;
					record.include_lines_after = rule.include_lines_after;
					record.alert_if_more_than = rule.alert_if_more_than;
					record.alert_if_no_event = rule.alert_if_no_event;
					record.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
					record.StartTime = rule.StartTime;
					record.EndTime = rule.EndTime;
					record.save_archive_all = rule.save_archive_all;
					record.save_archive_only = rule.save_archive_only;
					record.group_regex = rule.group_regex;
					record.repository = rule.repository;
					record.alert_time_option = rule.alert_time_option;
					record.group_index_category = rule.group_index_category;
					record.group_index_keyword = rule.group_index_keyword;
					record.group_index_severity = rule.group_index_severity;
					record.group_index_id = rule.group_index_id;
					record.group_index_message = rule.group_index_message;
					record.group_index_source = rule.group_index_source;
					record.group_index_user = rule.group_index_user;

					// The result of Add is checked the same way as Update's: zero or less means
					// the save fails with a user exception.
					if (PelvatraComplianceAutomator_COPIA.Add(db, record, GetDbAuditUser(auditUser)) <= 0)
					{
						throw new MyUserException("Failed to insert new rule definition");
					}

					// The uuid is read after Add, so it reflects whatever value the record holds
					// once it has been added.
					return record.uuid;
				}
			}
		}
	}
}
