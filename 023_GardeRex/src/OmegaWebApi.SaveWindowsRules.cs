/*
 * Saves three rule kinds, PS rules, Windows compliance rules and Windows event-log rules, all
 * through the same pattern. Optional formula validation comes first. The rule name is then looked
 * up in a context opened for the audit user. A duplicate name on insert, or a row of another rule
 * type on update, is rejected. The method then either calls Update with a lambda that copies
 * fields, or calls Add with a newly built row, and returns the saved rule's uuid. PS and event-log
 * rules also carry child collections, parameters and comments, which are replaced wholesale on
 * update: the loaded child rows are marked deleted before the new ones are attached. In each
 * method, the field list in the update lambda and the one in the insert initializer mirror each
 * other by hand, so a change to one must be made to the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Timers;
using Ionic.Zlib;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;

using DrareVel;
using TellaVo;
using BrireVia;
using RalriTor;
using GarteTra;
using GarteTra.Models;
using GarroLia;
using LorriLix;
using BelraVio;
using DorroRen;

namespace GardeRex
{
	public partial class OmegaWebApi: MyMarshalByRefObject, OmegaWebApiInterface
	{
		/// <summary>
		/// Saves a PS rule together with its parameter list. Returns the existing uuid on update or
		/// the new row's uuid on insert. This method has no formula validation step, so nothing is
		/// checked before the context is opened.
		/// </summary>
		private Guid SavePSRule(OmegaBaselineRulePS rule, bool insert, OmegaDbAuditUser auditUser)
		{
			// The context is disposed when the method returns or throws. Changes are persisted
			// only through the Update or Add call inside the block.
			using (GarteTraContext context = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				OmegaSDKRuleTable existRule = null;

				// When inserting, a throwing lookup counts as "no existing rule". When updating,
				// the exception is rethrown. A null result with insert false still reaches the
				// insert branch.
				try
				{
					existRule = context.GetRuleByName(rule.name);
				}
				catch
				{
					if (!insert)
						throw;
				}

				// A name clash is rejected only on insert. On update, an existing name is the
				// expected case.
				if (insert && existRule != null)
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existRule != null)
				{
					// This prevents a PS rule from overwriting a row of a different rule type that
					// happens to share the name.
					if ((existRule is OmegaSDKRulePSTable) == false)
						throw new MyUserException("Rule type does not match existing record");

					// The lambda copies the base fields, the script settings and a rebuilt
					// parameter collection onto the matched row. The predicate selects rows by
					// name.
					int res = PelvatraComplianceAutomator_COPIA.Update<OmegaSDKRulePSTable, OmegaSDKRuleTable>(context,
						(GarteTraContext ctx, OmegaSDKRulePSTable rc) => {

							// Base rule fields are assigned before the type-specific ones,
							// matching the order used in the insert branch.
							TellaVo.SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(rc, rule);

							rc.timeout = rule.timeout;
							rc.broken_if_timeout = rule.broken_if_timeout;
							rc.script = rule.script;
							rc.pre_script = rule.pre_script;
							rc.title = rule.title;
							rc.title = rule.title;
							rc.hide_script = rule.hide_script;
							rc.pre_script = rule.pre_script;
							// Existing parameter rows are marked Deleted through the context
							// before the collection is replaced. ToList takes a snapshot so the
							// loop does not walk a collection while its entries change state.
							if (rc.omegasdkrulepsparams != null)
							{
								foreach (OmegaSDKRulePSParamTable i in rc.omegasdkrulepsparams.ToList())
									context.Entry(i).State = EntityState.Deleted;
							}

							// A null parameter list leaves the rule with no parameter collection.
							// An empty list produces an empty one. Either way, the old rows have
							// already been marked for deletion.
							if (rule.parameters == null)
								rc.omegasdkrulepsparams = null;
							else
							{
								// Each incoming parameter becomes a new child row with its name,
								// value and type. Input order is kept and duplicates are not
								// filtered.
								rc.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();

								foreach (OmegaRulePSParam param in rule.parameters)
								{
									OmegaSDKRulePSParamTable paramTable = new OmegaSDKRulePSParamTable();
									paramTable.name = param.name;
									paramTable.value = param.value;
									paramTable.type = param.type;
									rc.omegasdkrulepsparams.Add(paramTable);

								}
							}

						}, m => m.name == rule.name, GetDbAuditUser(auditUser));

					// Zero or fewer affected rows is treated as a failed update.
					if (res <= 0)
						throw new MyUserException("Failed to update rule definition");

					// An update keeps the rule's original uuid.
					return existRule.uuid;
				}
				else
				{
					// The initializer holds the same script fields that the update lambda assigns.
					// Base fields are added on the next line.
					OmegaSDKRulePSTable insertRow = new OmegaSDKRulePSTable()
					{
						name = rule.name,
						timeout = rule.timeout,
						broken_if_timeout = rule.broken_if_timeout,
						script = rule.script,
						title = rule.title,
						hide_script = rule.hide_script,
						pre_script = rule.pre_script
					};
					// The base fields are applied after construction so they sit alongside the
					// initializer values.
					TellaVo.SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(insertRow, rule);

					// This follows the same null-versus-empty handling as the update path. A new
					// row has no old children to delete.
					if (rule.parameters == null)
						insertRow.omegasdkrulepsparams = null;
					else
					{
						insertRow.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();

						foreach (OmegaRulePSParam param in rule.parameters)
						{
							OmegaSDKRulePSParamTable paramTable = new OmegaSDKRulePSParamTable();
							paramTable.name = param.name;
							paramTable.value = param.value;
							paramTable.type = param.type;
							insertRow.omegasdkrulepsparams.Add(paramTable);

						}
					}

					// Add receives the whole graph, so the parameter rows are added together with
					// the rule in a single call.
					int res = PelvatraComplianceAutomator_COPIA.Add(context, insertRow, GetDbAuditUser(auditUser));
					if (res <= 0)
						throw new MyUserException("Failed to insert new rule definition");

					// The uuid is read after Add, so it reflects the value the row holds once
					// added.
					return insertRow.uuid;
				}
			}
		}

		/// <summary>
		/// Saves a Windows compliance rule. Only the advanced exclude filter is validated, and only
		/// when it is non-empty. There are no child collections to replace.
		/// </summary>
		private Guid SaveWindowsComplianceRule(OmegaSDKRuleWindowsCompliance rule, bool insert, OmegaDbAuditUser auditUser)
		{
			// Parse is used only as a check. If it throws, the save aborts before a context is
			// opened, and the parsed result is discarded.
			if (!string.IsNullOrEmpty(rule.advanced_exclude_filter))
			{
				EventLogLogicFormula lf = new EventLogLogicFormula();
				lf.Parse(rule.advanced_exclude_filter);
			}

			// The context is opened only after validation succeeds.
			using (GarteTraContext context = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				OmegaSDKRuleTable existRule = null;

				// A failed lookup is swallowed only when inserting. An update requires the lookup
				// to succeed.
				try
				{
					existRule = context.GetRuleByName(rule.name);
				}
				catch
				{
					if (!insert)
						throw;
				}

				// On insert, an existing name is a duplicate and is rejected with the name in the
				// message.
				if (insert && existRule != null)
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existRule != null)
				{
					// An existing row must be the compliance subtype. A name owned by another rule
					// type is refused.
					if ((existRule is OmegaSDKRuleWindowsComplianceTable) == false)
						throw new MyUserException("Rule type does not match existing record");

					// The matched row is overwritten field by field. The set of fields mirrors the
					// insert initializer below.
					int res = PelvatraComplianceAutomator_COPIA.Update<OmegaSDKRuleWindowsComplianceTable, OmegaSDKRuleTable>(context,
						(GarteTraContext ctx, OmegaSDKRuleWindowsComplianceTable rc) => {

							// Base rule fields are copied first, then the exclusion, logon,
							// archive and repository fields.
							TellaVo.SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(rc, rule);

							rc.exclude_account_management = rule.exclude_account_management;
							rc.exclude_computer_management = rule.exclude_computer_management;
							rc.exclude_ds_object = rule.exclude_ds_object;
							rc.exclude_file_system = rule.exclude_file_system;
							rc.exclude_group_management = rule.exclude_group_management;
							rc.exclude_host_session = rule.exclude_host_session;
							rc.exclude_kerberos_auth = rule.exclude_kerberos_auth;
							rc.exclude_logon_logoff = rule.exclude_logon_logoff;
							rc.exclude_nps_operation = rule.exclude_nps_operation;
							rc.exclude_policy_change = rule.exclude_policy_change;
							rc.exclude_process_event = rule.exclude_process_event;
							rc.exclude_system_event = rule.exclude_system_event;
							rc.exclude_task_event = rule.exclude_task_event;
							rc.ignore_repeat_minutes = rule.ignore_repeat_minutes;
							rc.exclude_logon_pelvatra = rule.exclude_logon_pelvatra;
							rc.exclude_logon_machine = rule.exclude_logon_machine;
							rc.exclude_logon_who = rule.exclude_logon_who;
							rc.exclude_logon_who_if_condition = rule.exclude_logon_who_if_condition;
							rc.exclude_logon_who_match_case = rule.exclude_logon_who_match_case;
							rc.exclude_logon_who_match_whole_word = rule.exclude_logon_who_match_whole_word;
							rc.exclude_logon_where = rule.exclude_logon_where;
							rc.include_logon_where = rule.include_logon_where;
							rc.advanced_exclude_filter = rule.advanced_exclude_filter;
							rc.method = rule.method;
							rc.ignore_past = rule.ignore_past;
							rc.past_unit = rule.past_unit;
							rc.fina = rule.fina;
							rc.event_flood = rule.event_flood;
							rc.data_loss = rule.data_loss;
							rc.policy_not_set = rule.policy_not_set;
							rc.archive_audit_failure = rule.archive_audit_failure;
							rc.archive_event_id = rule.archive_event_id;
							rc.archive_event_user = rule.archive_event_user;
							rc.archive_event_user_if_condition = rule.archive_event_user_if_condition;
							rc.archive_event_user_match_case = rule.archive_event_user_match_case;
							rc.archive_event_user_match_whole_word = rule.archive_event_user_match_whole_word;
							rc.archive_event_category = rule.archive_event_category;
							rc.archive_event_category_if_condition = rule.archive_event_category_if_condition;
							rc.archive_event_category_match_case = rule.archive_event_category_match_case;
							rc.archive_event_category_match_whole_word = rule.archive_event_category_match_whole_word;
							rc.archive_event_source = rule.archive_event_source;
							rc.archive_event_source_if_condition = rule.archive_event_source_if_condition;
							rc.archive_event_source_match_case = rule.archive_event_source_match_case;
							rc.archive_event_source_match_whole_word = rule.archive_event_source_match_whole_word;
							rc.archive_event_message = rule.archive_event_message;
							rc.archive_event_message_if_condition = rule.archive_event_message_if_condition;
							rc.archive_event_message_match_case = rule.archive_event_message_match_case;
							rc.archive_event_message_match_whole_word = rule.archive_event_message_match_whole_word;
							rc.use_data_xpath = rule.use_data_xpath;

							rc.repository = rule.repository;

						}, m => m.name == rule.name, GetDbAuditUser(auditUser));

					// Zero or fewer affected rows means the update did not apply and is reported
					// as a failure.
					if (res <= 0)
						throw new MyUserException("Failed to update rule definition");

					return existRule.uuid;
				}
				else
				{
					// The initializer copies the same compliance fields as the update lambda. Base
					// fields follow on the next statement.
					OmegaSDKRuleWindowsComplianceTable insertRow = new OmegaSDKRuleWindowsComplianceTable()
					{
						name = rule.name,
						exclude_account_management = rule.exclude_account_management,
						exclude_computer_management = rule.exclude_computer_management,
						exclude_ds_object = rule.exclude_ds_object,
						exclude_file_system = rule.exclude_file_system,
						exclude_group_management = rule.exclude_group_management,
						exclude_host_session = rule.exclude_host_session,
						exclude_kerberos_auth = rule.exclude_kerberos_auth,
						exclude_logon_logoff = rule.exclude_logon_logoff,
						exclude_nps_operation = rule.exclude_nps_operation,
						exclude_policy_change = rule.exclude_policy_change,
						exclude_process_event = rule.exclude_process_event,
						exclude_system_event = rule.exclude_system_event,
						exclude_task_event = rule.exclude_task_event,
						ignore_repeat_minutes = rule.ignore_repeat_minutes,
						exclude_logon_pelvatra = rule.exclude_logon_pelvatra,
						exclude_logon_machine = rule.exclude_logon_machine,
						exclude_logon_who = rule.exclude_logon_who,
						exclude_logon_who_if_condition = rule.exclude_logon_who_if_condition,
						exclude_logon_who_match_case = rule.exclude_logon_who_match_case,
						exclude_logon_who_match_whole_word = rule.exclude_logon_who_match_whole_word,
						exclude_logon_where = rule.exclude_logon_where,
						include_logon_where = rule.include_logon_where,
						advanced_exclude_filter = rule.advanced_exclude_filter,
						method = rule.method,
						ignore_past = rule.ignore_past,
						past_unit = rule.past_unit,
						fina = rule.fina,
						event_flood = rule.event_flood,
						data_loss = rule.data_loss,
						policy_not_set = rule.policy_not_set,
						archive_audit_failure = rule.archive_audit_failure,
						archive_event_id = rule.archive_event_id,
						archive_event_user = rule.archive_event_user,
						archive_event_user_if_condition = rule.archive_event_user_if_condition,
						archive_event_user_match_case = rule.archive_event_user_match_case,
						archive_event_user_match_whole_word = rule.archive_event_user_match_whole_word,
						archive_event_category = rule.archive_event_category,
						archive_event_category_if_condition = rule.archive_event_category_if_condition,
						archive_event_category_match_case = rule.archive_event_category_match_case,
						archive_event_category_match_whole_word = rule.archive_event_category_match_whole_word,
						archive_event_source = rule.archive_event_source,
						archive_event_source_if_condition = rule.archive_event_source_if_condition,
						archive_event_source_match_case = rule.archive_event_source_match_case,
						archive_event_source_match_whole_word = rule.archive_event_source_match_whole_word,
						archive_event_message = rule.archive_event_message,
						archive_event_message_if_condition = rule.archive_event_message_if_condition,
						archive_event_message_match_case = rule.archive_event_message_match_case,
						archive_event_message_match_whole_word = rule.archive_event_message_match_whole_word,
						use_data_xpath = rule.use_data_xpath,

						repository = rule.repository
					};
					// Base fields are applied after the initializer, in the same order the update
					// path uses.
					TellaVo.SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(insertRow, rule);

					// A result of zero or less from Add is treated as a failed insert.
					int res = PelvatraComplianceAutomator_COPIA.Add(context, insertRow, GetDbAuditUser(auditUser));
					if (res <= 0)
						throw new MyUserException("Failed to insert new rule definition");

					// The uuid returned is the inserted row's, read after Add.
					return insertRow.uuid;
				}
			}
		}

		/// <summary>
		/// Saves a Windows event-log rule and its per-event comments. The advanced filter is
		/// required and validated only when filter_option is 1.
		/// </summary>
		private Guid SaveWindowsEventLogRule(OmegaSDKRuleWindowsEventLog rule, bool insert, OmegaDbAuditUser auditUser)
		{
			// For any other filter_option value the advanced filter is neither required nor
			// parsed, but it is still stored as given.
			if (rule.filter_option == 1)
			{
				// With filter_option 1, a null or empty advanced filter is rejected before parsing
				// is attempted.
				if (string.IsNullOrEmpty(rule.advanced_filter))
					throw new MyUserException("Empty Advanced Event Filter");

				EventLogLogicFormula lf = new EventLogLogicFormula();
				lf.Parse(rule.advanced_filter);
			}

			// The context is opened only after the filter checks pass.
			using (GarteTraContext context = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
			{
				OmegaSDKRuleTable existRule = null;

				// A throwing lookup is tolerated only on insert. On update the exception is
				// rethrown.
				try
				{
					existRule = context.GetRuleByName(rule.name);
				}
				catch
				{
					if (!insert)
						throw;
				}

				// A name clash is rejected only on insert.
				if (insert && existRule != null)
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existRule != null)
				{
					// An existing row must be the event-log subtype before it can be overwritten.
					if ((existRule is OmegaSDKRuleWindowsEventLogTable) == false)
						throw new MyUserException("Rule type does not match existing record");

					// The lambda copies the event-log fields and replaces the comment collection.
					// Rows are matched by rule name.
					int res = PelvatraComplianceAutomator_COPIA.Update<OmegaSDKRuleWindowsEventLogTable, OmegaSDKRuleTable>(context,
						(GarteTraContext ctx, OmegaSDKRuleWindowsEventLogTable rc) => {

							// Base rule fields are assigned first, as in every other save method
							// here.
							TellaVo.SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(rc, rule);

							rc.method = rule.method;
							rc.log_name = rule.log_name;
							rc.severity = rule.severity;
							rc.ignore_past = rule.ignore_past;
							rc.past_unit = rule.past_unit;
							rc.event_format = rule.event_format;
							rc.fina = rule.fina;
							rc.filter_option = rule.filter_option;
							rc.advanced_filter = rule.advanced_filter;
							rc.event_id = rule.event_id;
							rc.event_user = rule.event_user;
							rc.event_user_if_condition = rule.event_user_if_condition;
							rc.event_user_match_case = rule.event_user_match_case;
							rc.event_user_match_whole_word = rule.event_user_match_whole_word;
							rc.event_category = rule.event_category;
							rc.event_category_if_condition = rule.event_category_if_condition;
							rc.event_category_match_case = rule.event_category_match_case;
							rc.event_category_match_whole_word = rule.event_category_match_whole_word;
							rc.event_source = rule.event_source;
							rc.event_source_if_condition = rule.event_source_if_condition;
							rc.event_source_match_case = rule.event_source_match_case;
							rc.event_source_match_whole_word = rule.event_source_match_whole_word;
							rc.event_message = rule.event_message;
							rc.event_message_if_condition = rule.event_message_if_condition;
							rc.event_message_match_case = rule.event_message_match_case;
							rc.event_message_match_whole_word = rule.event_message_match_whole_word;
							rc.user_xpath = rule.user_xpath;
							rc.user_xpath_value = rule.user_xpath_value;
							rc.user_xpath_if_condition = rule.user_xpath_if_condition;
							rc.user_xpath_match_case = rule.user_xpath_match_case;
							rc.user_xpath_match_whole_word = rule.user_xpath_match_whole_word;
							rc.user_data_index = rule.user_data_index;
							rc.user_data = rule.user_data;
							rc.user_data_if_condition = rule.user_data_if_condition;
							rc.user_data_match_case = rule.user_data_match_case;
							rc.user_data_match_whole_word = rule.user_data_match_whole_word;
							rc.treat_same_events = rule.treat_same_events;
							rc.alert_if_more_than = rule.alert_if_more_than;
							rc.alert_if_no_event = rule.alert_if_no_event;
							rc.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
							rc.StartTime = rule.StartTime;
							rc.EndTime = rule.EndTime;
							rc.correct_event_id = rule.correct_event_id;
							rc.perfdata_xpath = rule.perfdata_xpath;
							rc.perfdata_machine = rule.perfdata_machine;
							rc.perfdata_machine_is_xpath = rule.perfdata_machine_is_xpath;
							rc.perfdata_object = rule.perfdata_object;
							rc.perfdata_object_is_xpath = rule.perfdata_object_is_xpath;
							rc.perfdata_counter = rule.perfdata_counter;
							rc.perfdata_counter_is_xpath = rule.perfdata_counter_is_xpath;
							rc.perfdata_instance = rule.perfdata_instance;
							rc.perfdata_instance_is_xpath = rule.perfdata_instance_is_xpath;
							rc.save_archive_only = rule.save_archive_only;

							rc.repository = rule.repository;
							rc.alert_time_option = rule.alert_time_option;

							// Loaded comment rows are marked Deleted through the context. ToList
							// snapshots the collection while the entry states change.
							if (rc.omegasdkrulewindowseventlogcomments != null)
							{
								foreach (OmegaSDKRuleWindowsEventLogCommentTable i in rc.omegasdkrulewindowseventlogcomments.ToList())
									context.Entry(i).State = EntityState.Deleted;
							}

							// A null or empty comment list skips the rebuild, so the rule keeps no
							// comments once the old rows are deleted.
							if (rule.comments?.Count > 0)
							{
								rc.omegasdkrulewindowseventlogcomments = new List<OmegaSDKRuleWindowsEventLogCommentTable>();

								foreach (OmegaSDKRuleWindowsEventLogComment param in rule.comments)
								{
									// Each comment gets a fresh Guid and is linked to the parent
									// through mother_uuid. For example, two incoming comments
									// produce two new rows with distinct uuids, whatever their
									// previous ids were.
									rc.omegasdkrulewindowseventlogcomments.Add(new OmegaSDKRuleWindowsEventLogCommentTable()
									{
										uuid = Guid.NewGuid(),
										mother_uuid = rc.uuid,
										event_id = param.event_id,
										comment = param.comment
									});
								}
							}

						}, m => m.name == rule.name, GetDbAuditUser(auditUser));

					// Zero or fewer affected rows is reported as a failed update.
					if (res <= 0)
						throw new MyUserException("Failed to update rule definition");

					// An update returns the rule's existing uuid.
					return existRule.uuid;
				}
				else
				{
					// The initializer mirrors the update lambda's field list. The comments and
					// base fields are attached after it.
					OmegaSDKRuleWindowsEventLogTable insertRow = new OmegaSDKRuleWindowsEventLogTable()
					{
						name = rule.name,
						method = rule.method,
						log_name = rule.log_name,
						severity = rule.severity,
						ignore_past = rule.ignore_past,
						past_unit = rule.past_unit,
						event_format = rule.event_format,
						fina = rule.fina,
						filter_option = rule.filter_option,
						advanced_filter = rule.advanced_filter,
						event_id = rule.event_id,
						event_user = rule.event_user,
						event_user_if_condition = rule.event_user_if_condition,
						event_user_match_case = rule.event_user_match_case,
						event_user_match_whole_word = rule.event_user_match_whole_word,
						event_category = rule.event_category,
						event_category_if_condition = rule.event_category_if_condition,
						event_category_match_case = rule.event_category_match_case,
						event_category_match_whole_word = rule.event_category_match_whole_word,
						event_source = rule.event_source,
						event_source_if_condition = rule.event_source_if_condition,
						event_source_match_case = rule.event_source_match_case,
						event_source_match_whole_word = rule.event_source_match_whole_word,
						event_message = rule.event_message,
						event_message_if_condition = rule.event_message_if_condition,
						event_message_match_case = rule.event_message_match_case,
						event_message_match_whole_word = rule.event_message_match_whole_word,
						user_xpath = rule.user_xpath,
						user_xpath_value = rule.user_xpath_value,
						user_xpath_if_condition = rule.user_xpath_if_condition,
						user_xpath_match_case = rule.user_xpath_match_case,
						user_xpath_match_whole_word = rule.user_xpath_match_whole_word,
						user_data_index = rule.user_data_index,
						user_data = rule.user_data,
						user_data_if_condition = rule.user_data_if_condition,
						user_data_match_case = rule.user_data_match_case,
						user_data_match_whole_word = rule.user_data_match_whole_word,
						treat_same_events = rule.treat_same_events,
						alert_if_more_than = rule.alert_if_more_than,
						alert_if_no_event = rule.alert_if_no_event,
						no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data,
						StartTime = rule.StartTime,
						EndTime = rule.EndTime,
						correct_event_id = rule.correct_event_id,
						perfdata_xpath = rule.perfdata_xpath,
						perfdata_machine = rule.perfdata_machine,
						perfdata_machine_is_xpath = rule.perfdata_machine_is_xpath,
						perfdata_object = rule.perfdata_object,
						perfdata_object_is_xpath = rule.perfdata_object_is_xpath,
						perfdata_counter = rule.perfdata_counter,
						perfdata_counter_is_xpath = rule.perfdata_counter_is_xpath,
						perfdata_instance = rule.perfdata_instance,
						perfdata_instance_is_xpath = rule.perfdata_instance_is_xpath,
						save_archive_only = rule.save_archive_only,
						repository = rule.repository,
						alert_time_option = rule.alert_time_option
					};
					// Base fields are applied after construction, matching the update path.
					TellaVo.SDKRuleBaseMarshalExtension.AssignOmegaRuleBaseTable(insertRow, rule);
					
					// Comments are attached only when the list is non-null and non-empty.
					// Otherwise the collection is left as constructed.
					if (rule.comments?.Count > 0)
					{
						insertRow.omegasdkrulewindowseventlogcomments = new List<OmegaSDKRuleWindowsEventLogCommentTable>();

						foreach (OmegaSDKRuleWindowsEventLogComment param in rule.comments)
						{
							// mother_uuid is taken from insertRow.uuid as it stands before Add
							// runs.
							insertRow.omegasdkrulewindowseventlogcomments.Add(new OmegaSDKRuleWindowsEventLogCommentTable()
							{
								uuid = Guid.NewGuid(),
								mother_uuid = insertRow.uuid,
								event_id = param.event_id,
								comment = param.comment
							});
						}
					}

					// Add receives the rule together with any attached comments. A result of zero
					// or less means the insert failed.
					int res = PelvatraComplianceAutomator_COPIA.Add(context, insertRow, GetDbAuditUser(auditUser));
					if (res <= 0)
						throw new MyUserException("Failed to insert new rule definition");

					// The returned uuid is read from the row after Add.
					return insertRow.uuid;
				}
			}
		}

	}
}
