/*
 * Validates and stores Linux/Unix file log rules and syslog rules, updating a record found by name
 * or inserting a new one. Each saver first parses the three advanced filter formulas, so a formula
 * that fails to parse ends the call before a context is opened. The context is then disposed in a
 * finally block. The name lookup decides the path: insert refuses a name that exists, and update
 * requires the stored record to have the matching table type. The syslog saver adds message
 * priority and facility and leaves out the path, timeout, scan, time-format, line-context and
 * date-variable fields.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq.Expressions;

using DrareVel;

using TellaVo;

using RalriTor;
using BrireVia;
using BelraVio;
using DorroRen;

using GarroLia;

using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;


namespace GardeRex
{
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{
		#region Trigger

		#region SaveLINUXUnixFileLogRule

		/// <summary>
		/// With insert true, an existing name is rejected. With insert false, the found rule is
		/// updated, or a new one is inserted when the lookup returns null. Returns the uuid of the
		/// updated or inserted record.
		/// </summary>
		private Guid SaveLINUXUnixFileLogRule(OmegaSDKRuleLINUXUnixFileLog rule, bool insert, OmegaDbAuditUser auditUser)
		{
			// Parsing here only validates: the parsed result is discarded, the string is stored as
			// given, and any parse exception propagates.
			if (!string.IsNullOrEmpty(rule.advanced_filter))
			{
				LogicFormula logicFormula = new FileLogLogicFormula();
				logicFormula.Parse(rule.advanced_filter);
			}

			if (!string.IsNullOrEmpty(rule.correct_advanced_filter))
			{
				LogicFormula logicFormula = new FileLogLogicFormula();
				logicFormula.Parse(rule.correct_advanced_filter);
			}

			if (!string.IsNullOrEmpty(rule.archive_advanced_filter))
			{
				LogicFormula logicFormula = new FileLogLogicFormula();
				logicFormula.Parse(rule.archive_advanced_filter);
			}

			// The context is not in a using block; the finally at the end disposes it on every
			// path, including throws.
			var ctx = LorriLix.PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser));

			try
			{
				OmegaSDKRuleTable ort;
				// A lookup exception counts as "not found" only when inserting; on update it is
				// rethrown.
				try
				{
					ort = ctx.GetRuleByName(rule.name);
				}
				catch
				{
					if (!insert)
					{
						throw;
					}
					ort = null;
				}

				if (insert && (ort != null))
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (ort != null)
				{
					// A stored rule of a different table type is rejected rather than converted.
					if (ort is GarteTra.Models.OmegaSDKRuleLINUXUnixFileLogTable == false)
						throw new MyUserException("Rule type does not match existing record");

					// The lambda copies the incoming fields onto the stored record that the name
					// predicate selects; a return of zero or less is treated as failure.
					if (LorriLix.PelvatraComplianceAutomator_COPIA.Update<GarteTra.Models.OmegaSDKRuleLINUXUnixFileLogTable, OmegaSDKRuleTable>(ctx,
						(dbContext, rc) =>
						{
							// Shared base fields are assigned first, then the fields specific to
							// this table type.
							rc.AssignOmegaRuleBaseTable(rule);
							rc.log_path = rule.log_path;
							rc.timeout = rule.timeout;
							rc.log_path_is_regex = rule.log_path_is_regex;
							rc.read_last_lines = rule.read_last_lines;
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

							// This field list must stay identical to the one in the insert branch
							// below, or updates and inserts will store different data.
							rc.group_regex = rule.group_regex;
							rc.group_index_category = rule.group_index_category;
							rc.group_index_keyword = rule.group_index_keyword;
							rc.group_index_severity = rule.group_index_severity;
							rc.group_index_id = rule.group_index_id;
							rc.group_index_message = rule.group_index_message;
							rc.group_index_source = rule.group_index_source;
							rc.group_index_user = rule.group_index_user;
						},
						m => m.name == rule.name,
						GetDbAuditUser(auditUser),
						false
					)
					<= 0)
						throw new MyUserException("Failed to update rule definition");

					// An update keeps the existing record's uuid.
					return ort.uuid;
				}
				else
				{
					// The name is set in the initializer; the other fields follow, in step with
					// the update lambda.
					var rle = new GarteTra.Models.OmegaSDKRuleLINUXUnixFileLogTable
					{
						name = rule.name,
					};

					rle.AssignOmegaRuleBaseTable(rule);
					rle.log_path = rule.log_path;
					rle.timeout = rule.timeout;
					rle.log_path_is_regex = rule.log_path_is_regex;
					rle.read_last_lines = rule.read_last_lines;
					rle.dt_variable_hour_bias = rule.dt_variable_hour_bias;
					rle.dt_variable_use_yesterday = rule.dt_variable_use_yesterday;
					rle.scan_option = rule.scan_option;
					rle.time_format = rule.time_format;
					rle.is_utc = rule.is_utc;
					rle.ignore_past = rule.ignore_past;
					rle.past_unit = rule.past_unit;
					rle.event_format = rule.event_format;
					rle.fina = rule.fina;
					rle.event_id = rule.event_id;
					rle.alert_if_condition = rule.alert_if_condition;
					rle.alert_contain_value = rule.alert_contain_value;
					rle.alert_contain_value_match_case = rule.alert_contain_value_match_case;
					rle.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word;
					rle.correct_if_condition = rule.correct_if_condition;
					rle.correct_contain_value = rule.correct_contain_value;
					rle.correct_contain_value_match_case = rule.correct_contain_value_match_case;
					rle.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word;
					rle.archive_if_condition = rule.archive_if_condition;
					rle.archive_contain_value = rule.archive_contain_value;
					rle.archive_contain_value_match_case = rule.archive_contain_value_match_case;
					rle.archive_contain_value_match_whole_word = rule.archive_contain_value_match_whole_word;
					rle.advanced_filter = rule.advanced_filter;
					rle.correct_advanced_filter = rule.correct_advanced_filter;
					rle.archive_advanced_filter = rule.archive_advanced_filter;
					rle.ps = rule.ps;
					rle.include_lines_before = rule.include_lines_before;
					rle.include_lines_after = rule.include_lines_after;
					rle.alert_if_more_than = rule.alert_if_more_than;
					rle.alert_if_no_event = rule.alert_if_no_event;
					rle.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
					rle.StartTime = rule.StartTime;
					rle.EndTime = rule.EndTime;
					rle.save_archive_all = rule.save_archive_all;
					rle.save_archive_only = rule.save_archive_only;
					rle.repository = rule.repository;
					rle.alert_time_option = rule.alert_time_option;

					rle.group_regex = rule.group_regex;
					rle.group_index_category = rule.group_index_category;
					rle.group_index_keyword = rule.group_index_keyword;
					rle.group_index_severity = rule.group_index_severity;
					rle.group_index_id = rule.group_index_id;
					rle.group_index_message = rule.group_index_message;
					rle.group_index_source = rule.group_index_source;
					rle.group_index_user = rule.group_index_user;

					// A result of zero or less from Add is treated as failure to insert.
					if (LorriLix.PelvatraComplianceAutomator_COPIA.Add(ctx, rle, GetDbAuditUser(auditUser)) <= 0)
						throw new MyUserException("Failed to insert new rule definition");

					// The uuid is read only after Add has succeeded.
					return rle.uuid;
				}
			}
			finally
			{
				// This runs on success, on MyUserException and on lookup rethrow alike.
				if (ctx != null)
					ctx.Dispose();
			}
		}

		#endregion SaveLINUXUnixFileLogRule

		#region SaveSYSLOGRule

		/// <summary>
		/// Follows the same validate, look up, then update-or-insert flow as the Linux/Unix saver,
		/// with the syslog field set. Advanced filters are also checked with FileLogLogicFormula.
		/// </summary>
		private Guid SaveSYSLOGRule(OmegaSDKRuleSYSLOG rule, bool insert, OmegaDbAuditUser auditUser)
		{
			if (!string.IsNullOrEmpty(rule.advanced_filter))
			{
				LogicFormula logicFormula = new FileLogLogicFormula();
				logicFormula.Parse(rule.advanced_filter);
			}

			if (!string.IsNullOrEmpty(rule.correct_advanced_filter))
			{
				LogicFormula logicFormula = new FileLogLogicFormula();
				logicFormula.Parse(rule.correct_advanced_filter);
			}

			if (!string.IsNullOrEmpty(rule.archive_advanced_filter))
			{
				LogicFormula logicFormula = new FileLogLogicFormula();
				logicFormula.Parse(rule.archive_advanced_filter);
			}

			// Disposed in the finally below rather than by a using block.
			var ctx = LorriLix.PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser));

			try
			{
				OmegaSDKRuleTable ort;
				try
				{
					// On insert a lookup exception is treated as no match; on update it is
					// rethrown.
					ort = ctx.GetRuleByName(rule.name);
				}
				catch
				{
					if (!insert)
					{
						throw;
					}
					ort = null;
				}

				// Insert rejects a name that exists. A non-insert call whose lookup returns null
				// falls through to the insert branch.
				if (insert && (ort != null))
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (ort != null)
				{
					// An existing rule of another table type ends the call.
					if (ort is GarteTra.Models.OmegaSDKRuleSYSLOGTable == false)
						throw new MyUserException("Rule type does not match existing record");

					// The update succeeds only when Update returns a positive count; otherwise a
					// user error is thrown.
					if (LorriLix.PelvatraComplianceAutomator_COPIA.Update<GarteTra.Models.OmegaSDKRuleSYSLOGTable, OmegaSDKRuleTable>(ctx,
						(dbContext, rc) =>
						{
							rc.AssignOmegaRuleBaseTable(rule);
							rc.ignore_past = rule.ignore_past;
							rc.past_unit = rule.past_unit;
							// message_priority and message_facility are the two fields this saver
							// has that the Linux/Unix saver lacks.
							rc.message_priority = rule.message_priority;
							rc.message_facility = rule.message_facility;
							rc.event_format = rule.event_format;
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
						},
						m => m.name == rule.name,
						GetDbAuditUser(auditUser),
						false
					)
					<= 0)
						throw new MyUserException("Failed to update rule definition");

					// Existing uuid returned unchanged on update.
					return ort.uuid;
				}
				else
				{
					// The new record mirrors the update lambda's field list; keep both in step
					// when adding fields.
					var rle = new GarteTra.Models.OmegaSDKRuleSYSLOGTable
					{
						name = rule.name,
					};

					rle.AssignOmegaRuleBaseTable(rule);
					rle.ignore_past = rule.ignore_past;
					rle.past_unit = rule.past_unit;
					rle.message_priority = rule.message_priority;
					rle.message_facility = rule.message_facility;
					rle.event_format = rule.event_format;
					rle.event_id = rule.event_id;
					rle.alert_if_condition = rule.alert_if_condition;
					rle.alert_contain_value = rule.alert_contain_value;
					rle.alert_contain_value_match_case = rule.alert_contain_value_match_case;
					rle.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word;
					rle.correct_if_condition = rule.correct_if_condition;
					rle.correct_contain_value = rule.correct_contain_value;
					rle.correct_contain_value_match_case = rule.correct_contain_value_match_case;
					rle.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word;
					rle.archive_if_condition = rule.archive_if_condition;
					rle.archive_contain_value = rule.archive_contain_value;
					rle.archive_contain_value_match_case = rule.archive_contain_value_match_case;
					rle.archive_contain_value_match_whole_word = rule.archive_contain_value_match_whole_word;
					rle.advanced_filter = rule.advanced_filter;
					rle.correct_advanced_filter = rule.correct_advanced_filter;
					rle.archive_advanced_filter = rule.archive_advanced_filter;
					rle.ps = rule.ps;
					rle.alert_if_more_than = rule.alert_if_more_than;
					rle.alert_if_no_event = rule.alert_if_no_event;
					rle.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
					rle.StartTime = rule.StartTime;
					rle.EndTime = rule.EndTime;
					rle.save_archive_all = rule.save_archive_all;
					rle.save_archive_only = rule.save_archive_only;
					rle.repository = rule.repository;
					rle.alert_time_option = rule.alert_time_option;

					rle.group_regex = rule.group_regex;
					rle.group_index_category = rule.group_index_category;
					rle.group_index_keyword = rule.group_index_keyword;
					rle.group_index_severity = rule.group_index_severity;
					rle.group_index_id = rule.group_index_id;
					rle.group_index_message = rule.group_index_message;
					rle.group_index_source = rule.group_index_source;
					rle.group_index_user = rule.group_index_user;

					// Zero or fewer records added raises a user error.
					if (LorriLix.PelvatraComplianceAutomator_COPIA.Add(ctx, rle, GetDbAuditUser(auditUser)) <= 0)
						throw new MyUserException("Failed to insert new rule definition");

					return rle.uuid;
				}
			}
			finally
			{
				// Runs on every exit path, so the context never outlives the call.
				if (ctx != null)
					ctx.Dispose();
			}
		}

		#endregion SaveSYSLOGRule
		#endregion Trigger
	}
}
