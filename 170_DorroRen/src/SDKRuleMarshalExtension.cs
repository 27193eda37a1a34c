/*
 * Converts rule rows loaded through the Entity Framework context into the matching rule objects,
 * and finds those rows by name. TranslateDbObject tests the runtime type of a row against a fixed
 * chain of table types. It builds the matching rule object, passes it the shared base data, copies
 * the type-specific columns and attaches a new list of supported node types. GetRuleByName first
 * reads the raw discriminator column for a name with SQL and maps it to a table type through
 * DetermineRuleType. It then calls the private generic query through reflection, so the typed set
 * is filtered by that type. Its result has the type TranslateDbObject takes as input, and no state
 * is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using GarteTra;
using System.Data.Entity;
using GarteTra.Models;
using TellaVo;
using RalriTor;
using BelraVio;

namespace DorroRen
{
    /// <summary>
    /// Holds only static methods and no fields, so every call works solely on its arguments; the
    /// two public methods extend the rule table type and the context type.
    /// </summary>
    public static class SDKRuleMarshalExtension
    {
        /// <summary>
        /// Returns null for a null row; otherwise it returns the object built by the first branch
        /// whose type test matches. The tests run top to bottom, so a table type derived from one
        /// tested earlier would be handled by the earlier branch. Every branch runs in the same
        /// order: create the target, call AssignOmegaRuleBaseData, cast the row to its concrete
        /// table type, copy fields, then set supported_node_types. Rows of any other type reach the
        /// throw at the end.
        /// </summary>
        public static OmegaRuleBase TranslateDbObject(this OmegaSDKRuleTable rule)
        {
            // A null row comes back as null instead of raising an error, so a null from
            // GetRuleByName for an unknown name can be passed straight in.
            if (rule == null)
            {
                return null;
            }
            else if (rule is OmegaSDKRulePSTable)
            {
                // Script rule branch: the only one that also sets product and copies a child
                // collection of parameters, and the one with the longest supported node type list.
                var v = new OmegaBaselineRulePS();
                // The base data is assigned before any branch field. If it sets a member that a
                // branch also assigns below, the branch's later assignment wins.
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                // The second cast cannot yield null, because the type test above already passed;
                // rule and m refer to the same object, typed differently.
                var m = rule as OmegaSDKRulePSTable;
                // timeout is copied as stored, with no range check, so zero or a negative value
                // reaches the result unchanged.
                v.timeout = m.timeout;
                v.broken_if_timeout = m.broken_if_timeout;
                v.script = m.script;
                v.title = m.title;
                v.hide_script = m.hide_script;
                v.pre_script = m.pre_script;

                // product is not read from the row but comes from Marshal.GetProductName(), called
                // again on each translation.
                v.product = Marshal.GetProductName();
                // When the parameter collection is null, parameters is not assigned here and keeps
                // whatever value the new object starts with; an empty collection instead produces
                // an empty list.
                if (m.omegasdkrulepsparams != null)
                {
                    v.parameters = new List<OmegaRulePSParam>();
                    // Parameters come out sorted by name: stored rows named timeout, path and mode
                    // come out as mode, path, timeout. OrderBy is stable, so rows sharing a name
                    // keep their relative order, and string keys use the default culture-sensitive
                    // comparer.
                    foreach (var n in m.omegasdkrulepsparams.OrderBy(p => p.name).ToList())
                    {
                        // Each parameter is copied into a new OmegaRulePSParam holding only name,
                        // value and type, so the result holds none of the table rows themselves.
                        v.parameters.Add(new OmegaRulePSParam()
                        {
                            name = n.name,
                            value = n.value,
                            type = n.type
                        });
                    }
                }

                // A new list is built on every call, so changing supported_node_types on one
                // result leaves other results untouched.
                v.supported_node_types = new List<string>() { "windows", "unix", "ip", "xenserver", "windows_cluster", "vmware", "internet_object", "link", "office365" };

                return v;
            }
            else if (rule is OmegaSDKRuleWindowsComplianceTable)
            {
                // Windows compliance branch: every column is a plain scalar copy, with no child
                // collections or derived values. It copies neither save_archive flag.
                var v = new OmegaSDKRuleWindowsCompliance();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleWindowsComplianceTable;

                v.exclude_account_management = m.exclude_account_management;
                v.exclude_computer_management = m.exclude_computer_management;
                v.exclude_ds_object = m.exclude_ds_object;
                v.exclude_file_system = m.exclude_file_system;
                v.exclude_group_management = m.exclude_group_management;
                v.exclude_host_session = m.exclude_host_session;
                v.exclude_kerberos_auth = m.exclude_kerberos_auth;
                v.exclude_logon_logoff = m.exclude_logon_logoff;
                v.exclude_nps_operation = m.exclude_nps_operation;
                v.exclude_policy_change = m.exclude_policy_change;
                v.exclude_process_event = m.exclude_process_event;
                v.exclude_system_event = m.exclude_system_event;
                v.exclude_task_event = m.exclude_task_event;
                // ignore_repeat_minutes is copied with no range check, so zero or a negative count
                // reaches the result as stored.
                v.ignore_repeat_minutes = m.ignore_repeat_minutes;
                v.exclude_logon_pelvatra = m.exclude_logon_pelvatra;
                v.exclude_logon_machine = m.exclude_logon_machine;
                v.exclude_logon_who = m.exclude_logon_who;
                // Text filters travel as groups of four columns: the value, if_condition,
                // match_case and match_whole_word. The logon_who group and the archive_event
                // groups below each copy all four, and a new filter needs all four copied here.
                v.exclude_logon_who_if_condition = m.exclude_logon_who_if_condition;
                v.exclude_logon_who_match_case = m.exclude_logon_who_match_case;
                v.exclude_logon_who_match_whole_word = m.exclude_logon_who_match_whole_word;
                v.exclude_logon_where = m.exclude_logon_where;
                v.include_logon_where = m.include_logon_where;
                v.advanced_exclude_filter = m.advanced_exclude_filter;
                v.method = m.method;
                // ignore_past with past_unit recurs in every branch except the script and network
                // share ones, and is copied the same way each time.
                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.fina = m.fina;
                v.event_flood = m.event_flood;
                v.data_loss = m.data_loss;
                v.policy_not_set = m.policy_not_set;
                v.archive_audit_failure = m.archive_audit_failure;
                v.archive_event_id = m.archive_event_id;
                v.archive_event_user = m.archive_event_user;
                v.archive_event_user_if_condition = m.archive_event_user_if_condition;
                v.archive_event_user_match_case = m.archive_event_user_match_case;
                v.archive_event_user_match_whole_word = m.archive_event_user_match_whole_word;
                v.archive_event_category = m.archive_event_category;
                v.archive_event_category_if_condition = m.archive_event_category_if_condition;
                v.archive_event_category_match_case = m.archive_event_category_match_case;
                v.archive_event_category_match_whole_word = m.archive_event_category_match_whole_word;
                v.archive_event_source = m.archive_event_source;
                v.archive_event_source_if_condition = m.archive_event_source_if_condition;
                v.archive_event_source_match_case = m.archive_event_source_match_case;
                v.archive_event_source_match_whole_word = m.archive_event_source_match_whole_word;
                v.archive_event_message = m.archive_event_message;
                v.archive_event_message_if_condition = m.archive_event_message_if_condition;
                v.archive_event_message_match_case = m.archive_event_message_match_case;
                v.archive_event_message_match_whole_word = m.archive_event_message_match_whole_word;
               

                // use_data_xpath and repository finish the copy; this rule lists a single node
                // type.
                v.use_data_xpath = m.use_data_xpath;
                v.repository = m.repository;
                v.supported_node_types = new List<string>() { "windows" };

                return v;

            }
            else if (rule is OmegaSDKRuleWindowsEventLogTable)
            {
                // Event log branch: besides scalar columns, it is the only branch that copies a
                // comments collection. Unlike the script branch, it writes null rather than an
                // empty list when there is nothing to copy.
                var v = new OmegaSDKRuleWindowsEventLog();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleWindowsEventLogTable;

                v.method = m.method;
                v.log_name = m.log_name;
                v.severity = m.severity;
                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.event_format = m.event_format;
                v.fina = m.fina;
                v.filter_option = m.filter_option;
                v.advanced_filter = m.advanced_filter;
                v.event_id = m.event_id;

                // The user, category, source and message filters repeat the four-column pattern.
                // user_xpath and user_data each add one more column, user_xpath_value and
                // user_data_index, to the same group.
                v.event_user = m.event_user;
                v.event_user_if_condition = m.event_user_if_condition;
                v.event_user_match_case = m.event_user_match_case;
                v.event_user_match_whole_word = m.event_user_match_whole_word;

                v.event_category = m.event_category;
                v.event_category_if_condition = m.event_category_if_condition;
                v.event_category_match_case = m.event_category_match_case;
                v.event_category_match_whole_word = m.event_category_match_whole_word;

                v.event_source = m.event_source;
                v.event_source_if_condition = m.event_source_if_condition;
                v.event_source_match_case = m.event_source_match_case;
                v.event_source_match_whole_word = m.event_source_match_whole_word;

                v.event_message = m.event_message;
                v.event_message_if_condition = m.event_message_if_condition;
                v.event_message_match_case = m.event_message_match_case;
                v.event_message_match_whole_word = m.event_message_match_whole_word;

                v.user_xpath = m.user_xpath;
                v.user_xpath_value = m.user_xpath_value;
                v.user_xpath_if_condition = m.user_xpath_if_condition;
                v.user_xpath_match_case = m.user_xpath_match_case;
                v.user_xpath_match_whole_word = m.user_xpath_match_whole_word;

                v.user_data_index = m.user_data_index;
                v.user_data = m.user_data;
                v.user_data_if_condition = m.user_data_if_condition;
                v.user_data_match_case = m.user_data_match_case;
                v.user_data_match_whole_word = m.user_data_match_whole_word;

                // The counting and time-window settings are copied without checks. For example, an
                // EndTime earlier than StartTime, or a negative alert_if_more_than, reaches the
                // result unchanged.
                v.treat_same_events = m.treat_same_events;
                v.alert_if_more_than = m.alert_if_more_than;
                v.alert_if_no_event = m.alert_if_no_event;
                v.no_alert_if_no_enough_data = m.no_alert_if_no_enough_data;
                v.StartTime = m.StartTime;
                v.EndTime = m.EndTime;
                v.correct_event_id = m.correct_event_id;

                // Each perfdata value has an _is_xpath flag beside it, and each pair is copied
                // together.
                v.perfdata_xpath = m.perfdata_xpath;
                v.perfdata_machine = m.perfdata_machine;
                v.perfdata_machine_is_xpath = m.perfdata_machine_is_xpath;
                v.perfdata_object = m.perfdata_object;
                v.perfdata_object_is_xpath = m.perfdata_object_is_xpath;
                v.perfdata_counter = m.perfdata_counter;
                v.perfdata_counter_is_xpath = m.perfdata_counter_is_xpath;
                v.perfdata_instance = m.perfdata_instance;
                v.perfdata_instance_is_xpath = m.perfdata_instance_is_xpath;
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;
                v.alert_time_option = m.alert_time_option;

                // The null-conditional Count yields a nullable int, and null > 0 is false, so a
                // missing collection and an empty one both take the else branch. For example, a
                // row with three comment rows gives a three-element list, while a row with none
                // gives null.
                if (m.omegasdkrulewindowseventlogcomments?.Count > 0)
                {
                    v.comments = new List<OmegaSDKRuleWindowsEventLogComment>();
                    // ToList copies the children before the loop. Comments are not sorted, so they
                    // keep the collection's enumeration order, unlike the parameters in the script
                    // branch.
                    foreach (var n in m.omegasdkrulewindowseventlogcomments.ToList())
                    {
                        // Only event_id and comment are carried over into each new comment object.
                        v.comments.Add(new OmegaSDKRuleWindowsEventLogComment()
                        {
                            event_id = n.event_id,
                            comment = n.comment
                        });
                    }
                }
                else
                {
                    // The explicit null means code reading comments has to handle null rather than
                    // an empty list.
                    v.comments = null;
                }

                v.supported_node_types = new List<string>() { "windows" };
                return v;
            }
            else if (rule is OmegaSDKRuleWindowsFileLogTable)
            {
                // Windows file log branch: a plain copy of the path, scanning, time parsing, the
                // alert, correct and archive filters, context line counts and the group index
                // columns. It reads read_last_mb, where the Unix branch reads read_last_lines and
                // timeout.
                var v = new OmegaSDKRuleWindowsFileLog();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleWindowsFileLogTable;

                v.log_path = m.log_path;
                v.log_path_is_regex = m.log_path_is_regex;
                v.read_last_mb = m.read_last_mb;
                v.dt_variable_hour_bias = m.dt_variable_hour_bias;
                v.dt_variable_use_yesterday = m.dt_variable_use_yesterday;
                v.scan_option = m.scan_option;
                v.time_format = m.time_format;
                v.is_utc = m.is_utc;
                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.event_format = m.event_format;
                v.fina = m.fina;
                v.event_id = m.event_id;

                // The alert, correct and archive groups each carry an if_condition, a
                // contain_value and its two match flags; an advanced filter for each group follows
                // below.
                v.alert_if_condition = m.alert_if_condition;
                v.alert_contain_value = m.alert_contain_value;
                v.alert_contain_value_match_case = m.alert_contain_value_match_case;
                v.alert_contain_value_match_whole_word = m.alert_contain_value_match_whole_word;

                v.correct_if_condition = m.correct_if_condition;
                v.correct_contain_value = m.correct_contain_value;
                v.correct_contain_value_match_case = m.correct_contain_value_match_case;
                v.correct_contain_value_match_whole_word = m.correct_contain_value_match_whole_word;

                v.archive_if_condition = m.archive_if_condition;
                v.archive_contain_value = m.archive_contain_value;
                v.archive_contain_value_match_case = m.archive_contain_value_match_case;
                v.archive_contain_value_match_whole_word = m.archive_contain_value_match_whole_word;

                v.advanced_filter = m.advanced_filter;
                v.correct_advanced_filter = m.correct_advanced_filter;
                v.archive_advanced_filter = m.archive_advanced_filter;

                // include_lines_before and include_lines_after appear only in the two file log
                // branches and the VMware log branch.
                v.ps = m.ps;
                v.include_lines_before = m.include_lines_before;
                v.include_lines_after = m.include_lines_after;
                v.alert_if_more_than = m.alert_if_more_than;
                v.alert_if_no_event = m.alert_if_no_event;
                v.no_alert_if_no_enough_data = m.no_alert_if_no_enough_data;
                v.StartTime = m.StartTime;
                v.EndTime = m.EndTime;

                // save_archive_all sits beside save_archive_only here and in the Unix, syslog, SQL
                // Server and VMware log branches. The event log, Microsoft 365, network share and
                // VMware event branches copy only save_archive_only.
                v.save_archive_all = m.save_archive_all;
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;
                v.alert_time_option = m.alert_time_option;
                // group_regex and the seven group_index columns are copied as one set. The same
                // block ends the Unix, syslog, SQL Server and VMware log branches.
                v.group_regex = m.group_regex;
                v.group_index_category = m.group_index_category;
                v.group_index_keyword = m.group_index_keyword;
                v.group_index_severity = m.group_index_severity;
                v.group_index_id = m.group_index_id;
                v.group_index_message = m.group_index_message;
                v.group_index_source = m.group_index_source;
                v.group_index_user = m.group_index_user;

                v.supported_node_types = new List<string>() { "windows" };
                return v;
            }
            else if (rule is OmegaSDKRuleLINUXUnixFileLogTable)
            {
                // Unix file log branch: matches the Windows file log copy field for field, except
                // that it adds timeout, takes read_last_lines instead of read_last_mb, and lists a
                // different node type.
                var v = new OmegaSDKRuleLINUXUnixFileLog();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleLINUXUnixFileLogTable;

                v.log_path = m.log_path;
                v.timeout = m.timeout;
                v.log_path_is_regex = m.log_path_is_regex;
                v.read_last_lines = m.read_last_lines;
                v.dt_variable_hour_bias = m.dt_variable_hour_bias;
                v.dt_variable_use_yesterday = m.dt_variable_use_yesterday;
                v.scan_option = m.scan_option;
                v.time_format = m.time_format;
                v.is_utc = m.is_utc;
                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.event_format = m.event_format;
                v.fina = m.fina;
                v.event_id = m.event_id;

                v.alert_if_condition = m.alert_if_condition;
                v.alert_contain_value = m.alert_contain_value;
                v.alert_contain_value_match_case = m.alert_contain_value_match_case;
                v.alert_contain_value_match_whole_word = m.alert_contain_value_match_whole_word;

                v.correct_if_condition = m.correct_if_condition;
                v.correct_contain_value = m.correct_contain_value;
                v.correct_contain_value_match_case = m.correct_contain_value_match_case;
                v.correct_contain_value_match_whole_word = m.correct_contain_value_match_whole_word;

                v.archive_if_condition = m.archive_if_condition;
                v.archive_contain_value = m.archive_contain_value;
                v.archive_contain_value_match_case = m.archive_contain_value_match_case;
                v.archive_contain_value_match_whole_word = m.archive_contain_value_match_whole_word;

                v.advanced_filter = m.advanced_filter;
                v.correct_advanced_filter = m.correct_advanced_filter;
                v.archive_advanced_filter = m.archive_advanced_filter;

                v.ps = m.ps;
                v.include_lines_before = m.include_lines_before;
                v.include_lines_after = m.include_lines_after;
                v.alert_if_more_than = m.alert_if_more_than;
                v.alert_if_no_event = m.alert_if_no_event;
                v.no_alert_if_no_enough_data = m.no_alert_if_no_enough_data;
                v.StartTime = m.StartTime;
                v.EndTime = m.EndTime;

                v.save_archive_all = m.save_archive_all;
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;
                v.alert_time_option = m.alert_time_option;
                v.group_regex = m.group_regex;
                v.group_index_category = m.group_index_category;
                v.group_index_keyword = m.group_index_keyword;
                v.group_index_severity = m.group_index_severity;
                v.group_index_id = m.group_index_id;
                v.group_index_message = m.group_index_message;
                v.group_index_source = m.group_index_source;
                v.group_index_user = m.group_index_user;

                v.supported_node_types = new List<string>() { "unix" };
                return v;
            }
            else if (rule is OmegaSDKRuleSYSLOGTable)
            {
                // Syslog branch: adds message_priority and message_facility, and has no fina, path
                // or include_lines columns. It shares the alert, correct and archive filter blocks
                // and the group index block with the file log branches.
                var v = new OmegaSDKRuleSYSLOG();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleSYSLOGTable;

                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.message_priority = m.message_priority;
                v.message_facility = m.message_facility;
                v.event_format = m.event_format;
                v.event_id = m.event_id;

                v.alert_if_condition = m.alert_if_condition;
                v.alert_contain_value = m.alert_contain_value;
                v.alert_contain_value_match_case = m.alert_contain_value_match_case;
                v.alert_contain_value_match_whole_word = m.alert_contain_value_match_whole_word;

                v.correct_if_condition = m.correct_if_condition;
                v.correct_contain_value = m.correct_contain_value;
                v.correct_contain_value_match_case = m.correct_contain_value_match_case;
                v.correct_contain_value_match_whole_word = m.correct_contain_value_match_whole_word;

                v.archive_if_condition = m.archive_if_condition;
                v.archive_contain_value = m.archive_contain_value;
                v.archive_contain_value_match_case = m.archive_contain_value_match_case;
                v.archive_contain_value_match_whole_word = m.archive_contain_value_match_whole_word;

                v.advanced_filter = m.advanced_filter;
                v.correct_advanced_filter = m.correct_advanced_filter;
                v.archive_advanced_filter = m.archive_advanced_filter;

                v.ps = m.ps;
                v.alert_if_more_than = m.alert_if_more_than;
                v.alert_if_no_event = m.alert_if_no_event;
                v.no_alert_if_no_enough_data = m.no_alert_if_no_enough_data;
                v.StartTime = m.StartTime;
                v.EndTime = m.EndTime;

                v.save_archive_all = m.save_archive_all;
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;
                v.alert_time_option = m.alert_time_option;
                v.group_regex = m.group_regex;
                v.group_index_category = m.group_index_category;
                v.group_index_keyword = m.group_index_keyword;
                v.group_index_severity = m.group_index_severity;
                v.group_index_id = m.group_index_id;
                v.group_index_message = m.group_index_message;
                v.group_index_source = m.group_index_source;
                v.group_index_user = m.group_index_user;

                v.supported_node_types = new List<string>() { "windows", "unix", "ip" };
                return v;
            }
            else if (rule is OmegaSDKRuleSQLServerLogTable)
            {
                // SQL Server log branch: the syslog copy with log_type in place of the priority
                // and facility columns, and with two node types instead of three.
                var v = new OmegaSDKRuleSQLServerLog();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleSQLServerLogTable;

                v.log_type = m.log_type;
                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.event_format = m.event_format;
                v.event_id = m.event_id;

                v.alert_if_condition = m.alert_if_condition;
                v.alert_contain_value = m.alert_contain_value;
                v.alert_contain_value_match_case = m.alert_contain_value_match_case;
                v.alert_contain_value_match_whole_word = m.alert_contain_value_match_whole_word;

                v.correct_if_condition = m.correct_if_condition;
                v.correct_contain_value = m.correct_contain_value;
                v.correct_contain_value_match_case = m.correct_contain_value_match_case;
                v.correct_contain_value_match_whole_word = m.correct_contain_value_match_whole_word;

                v.archive_if_condition = m.archive_if_condition;
                v.archive_contain_value = m.archive_contain_value;
                v.archive_contain_value_match_case = m.archive_contain_value_match_case;
                v.archive_contain_value_match_whole_word = m.archive_contain_value_match_whole_word;

                v.advanced_filter = m.advanced_filter;
                v.correct_advanced_filter = m.correct_advanced_filter;
                v.archive_advanced_filter = m.archive_advanced_filter;

                v.ps = m.ps;
                v.alert_if_more_than = m.alert_if_more_than;
                v.alert_if_no_event = m.alert_if_no_event;
                v.no_alert_if_no_enough_data = m.no_alert_if_no_enough_data;
                v.StartTime = m.StartTime;
                v.EndTime = m.EndTime;

                v.save_archive_all = m.save_archive_all;
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;
                v.alert_time_option = m.alert_time_option;
                v.group_regex = m.group_regex;
                v.group_index_category = m.group_index_category;
                v.group_index_keyword = m.group_index_keyword;
                v.group_index_severity = m.group_index_severity;
                v.group_index_id = m.group_index_id;
                v.group_index_message = m.group_index_message;
                v.group_index_source = m.group_index_source;
                v.group_index_user = m.group_index_user;

                v.supported_node_types = new List<string>() { "windows", "unix" };
                return v;
            }
            else if (rule is OmegaSDKRuleMicrosoft365AuditLogTable)
            {
                // Microsoft 365 audit log branch: it has no four-column filter groups and no group
                // indexes. user_id, client_ip_address, operation, result_status, workload and
                // correct_event_status are copied as single values.
                var v = new OmegaSDKRuleMicrosoft365AuditLog();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleMicrosoft365AuditLogTable;

                v.log_type = m.log_type;
                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.fina = m.fina;
                v.event_format = m.event_format;
                v.user_id = m.user_id;
                v.client_ip_address = m.client_ip_address;
                v.operation = m.operation;
                v.result_status = m.result_status;
                v.workload = m.workload;
                v.correct_event_status = m.correct_event_status;
                v.alert_if_more_than = m.alert_if_more_than;
                v.alert_if_no_event = m.alert_if_no_event;
                v.no_alert_if_no_enough_data = m.no_alert_if_no_enough_data;
                v.StartTime = m.StartTime;
                v.EndTime = m.EndTime;
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;
                v.alert_time_option = m.alert_time_option;

                v.supported_node_types = new List<string>() { "office365" };
                return v;
            }
            else if (rule is OmegaSDKRuleWindowsNetworkShareTable)
            {
                // Network share branch: copies the share name test with its own match_case and
                // match_whole_word flags, the change, permission and status tests, and
                // ps_remoting. It has no time window, counting or past-event columns.
                var v = new OmegaSDKRuleWindowsNetworkShare();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleWindowsNetworkShareTable;

                v.share_name = m.share_name;
                v.share_compare = m.share_compare;
                v.match_case = m.match_case;
                v.match_whole_word = m.match_whole_word;

                v.ignore_admin_shares = m.ignore_admin_shares;
                v.use_audit_log = m.use_audit_log;

                v.fina = m.fina;

                v.fire_individual = m.fire_individual;

                // The test flags are copied independently and no combination is checked during the
                // copy; for example, a rule with every test switched off is translated as is.
                v.share_test_type = m.share_test_type;
                v.test_new_share = m.test_new_share;
                v.test_delete_share = m.test_delete_share;
                v.test_share_perm_changes = m.test_share_perm_changes;
                v.test_share_other_changes = m.test_share_other_changes;

                v.check_perm_objects = m.check_perm_objects;
                v.test_read_perm = m.test_read_perm;
                v.test_write_perm = m.test_write_perm;
                v.test_execute_perm = m.test_execute_perm;

                v.test_share_status = m.test_share_status;

                v.ps_remoting = m.ps_remoting;
                    
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;

                v.supported_node_types = new List<string>() { "windows" };
                return v;
            }
            else if (rule is OmegaSDKRuleVMwareLogTable)
            {
                // VMware log branch: the file log copy with no path, scan or date-variable
                // columns. It uses key and esx_log, plus time_format with is_utc, and is the only
                // branch listing esx together with windows.
                var v = new OmegaSDKRuleVMwareLog();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleVMwareLogTable;

                v.key = m.key;
                v.esx_log = m.esx_log;
                v.time_format = m.time_format;
                v.is_utc = m.is_utc;

                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.event_format = m.event_format;
                v.fina = m.fina;
                v.event_id = m.event_id;

                v.alert_if_condition = m.alert_if_condition;
                v.alert_contain_value = m.alert_contain_value;
                v.alert_contain_value_match_case = m.alert_contain_value_match_case;
                v.alert_contain_value_match_whole_word = m.alert_contain_value_match_whole_word;

                v.correct_if_condition = m.correct_if_condition;
                v.correct_contain_value = m.correct_contain_value;
                v.correct_contain_value_match_case = m.correct_contain_value_match_case;
                v.correct_contain_value_match_whole_word = m.correct_contain_value_match_whole_word;

                v.archive_if_condition = m.archive_if_condition;
                v.archive_contain_value = m.archive_contain_value;
                v.archive_contain_value_match_case = m.archive_contain_value_match_case;
                v.archive_contain_value_match_whole_word = m.archive_contain_value_match_whole_word;

                v.advanced_filter = m.advanced_filter;
                v.correct_advanced_filter = m.correct_advanced_filter;
                v.archive_advanced_filter = m.archive_advanced_filter;

                v.ps = m.ps;
                v.include_lines_before = m.include_lines_before;
                v.include_lines_after = m.include_lines_after;
                v.alert_if_more_than = m.alert_if_more_than;
                v.alert_if_no_event = m.alert_if_no_event;
                v.no_alert_if_no_enough_data = m.no_alert_if_no_enough_data;
                v.StartTime = m.StartTime;
                v.EndTime = m.EndTime;

                v.save_archive_all = m.save_archive_all;
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;
                v.alert_time_option = m.alert_time_option;
                v.group_regex = m.group_regex;
                v.group_index_category = m.group_index_category;
                v.group_index_keyword = m.group_index_keyword;
                v.group_index_severity = m.group_index_severity;
                v.group_index_id = m.group_index_id;
                v.group_index_message = m.group_index_message;
                v.group_index_source = m.group_index_source;
                v.group_index_user = m.group_index_user;

                v.supported_node_types = new List<string>() { "esx", "windows" };
                return v;
            }
            else if (rule is OmegaSDKRuleVMwareEventTable)
            {
                // VMware event branch: it filters on event name, user, compute resource,
                // datacenter, host and vm, each with the four-column pattern, plus severity and
                // only_monitored_object. It has no archive filter group and no group indexes, and
                // it adds a correct_event_type group.
                var v = new OmegaSDKRuleVMwareEvent();
                v.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTable);

                var m = rule as OmegaSDKRuleVMwareEventTable;

                v.event_name = m.event_name;
                v.event_name_if_condition = m.event_name_if_condition;
                v.event_name_match_case = m.event_name_match_case;
                v.event_name_match_whole_word = m.event_name_match_whole_word;
                v.severity = m.severity;
                v.is_utc = m.is_utc;
                v.only_monitored_object = m.only_monitored_object;

                v.user_name = m.user_name;
                v.user_name_if_condition = m.user_name_if_condition;
                v.user_name_match_case = m.user_name_match_case;
                v.user_name_match_whole_word = m.user_name_match_whole_word;

                v.computeresource = m.computeresource;
                v.computeresource_if_condition = m.computeresource_if_condition;
                v.computeresource_match_case = m.computeresource_match_case;
                v.computeresource_match_whole_word = m.computeresource_match_whole_word;

                v.datacenter = m.datacenter;
                v.datacenter_if_condition = m.datacenter_if_condition;
                v.datacenter_match_case = m.datacenter_match_case;
                v.datacenter_match_whole_word = m.datacenter_match_whole_word;

                v.host = m.host;
                v.host_if_condition = m.host_if_condition;
                v.host_match_case = m.host_match_case;
                v.host_match_whole_word = m.host_match_whole_word;

                v.vm = m.vm;
                v.vm_if_condition = m.vm_if_condition;
                v.vm_match_case = m.vm_match_case;
                v.vm_match_whole_word = m.vm_match_whole_word;

                v.ignore_past = m.ignore_past;
                v.past_unit = m.past_unit;
                v.event_format = m.event_format;
                v.fina = m.fina;

                v.alert_if_condition = m.alert_if_condition;
                v.alert_contain_value = m.alert_contain_value;
                v.alert_contain_value_match_case = m.alert_contain_value_match_case;
                v.alert_contain_value_match_whole_word = m.alert_contain_value_match_whole_word;

                v.correct_if_condition = m.correct_if_condition;
                v.correct_contain_value = m.correct_contain_value;
                v.correct_contain_value_match_case = m.correct_contain_value_match_case;
                v.correct_contain_value_match_whole_word = m.correct_contain_value_match_whole_word;

                v.correct_event_type_if_condition = m.correct_event_type_if_condition;
                v.correct_event_type_value = m.correct_event_type_value;
                v.correct_event_type_value_match_case = m.correct_event_type_value_match_case;
                v.correct_event_type_value_match_whole_word = m.correct_event_type_value_match_whole_word;

                // The counting, time-window and archive settings close the copy as in the other
                // event branches, with no range checks.
                v.alert_if_more_than = m.alert_if_more_than;
                v.alert_if_no_event = m.alert_if_no_event;
                v.no_alert_if_no_enough_data = m.no_alert_if_no_enough_data;
                v.StartTime = m.StartTime;
                v.EndTime = m.EndTime;
                v.save_archive_only = m.save_archive_only;
                v.repository = m.repository;
                v.alert_time_option = m.alert_time_option;

                v.supported_node_types = new List<string>() { "esx" };
                return v;
            }
            else
            {
                // Any row whose runtime type matches none of the tests above, such as a plain
                // OmegaSDKRuleTable, ends here with a general Exception. A new rule table type
                // needs its own branch before this else.
                throw new Exception("Not implemented");
            }
        }


        /// <summary>
        /// Maps a stored discriminator to a rule table type by name. It looks for a class derived
        /// from OmegaSDKRuleTable whose name equals the discriminator followed by table, ignoring
        /// case; for example, OmegaSDKRuleSYSLOG matches OmegaSDKRuleSYSLOGTable. The
        /// GarteTraContext assembly is searched first, then the OmegaSDKRuleTable assembly, and the
        /// base type is the fallback, so the result always meets the constraint of
        /// InternalGetRuleByNameAndType.
        /// </summary>
        static Type DetermineRuleType(string discriminator)
        {

            // IsSubclassOf leaves out OmegaSDKRuleTable itself, so only derived types are
            // candidates. If two candidates differ only in case, FirstOrDefault takes whichever
            // GetTypes lists first. Nothing is cached, so the assembly's types are listed again on
            // every call.
            var v = (from m in typeof(GarteTraContext)
                             .Assembly.GetTypes().ToList().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable)))
                     where
                        string.Compare(m.Name, discriminator + "table", true) == 0
                     select m).FirstOrDefault();

            if (v != null)
            {
                return v;
            }

            // The second search covers table types defined next to the base type. When both typeof
            // expressions resolve to the same assembly, it gives the same result as the first
            // search.
            v = (from m in typeof(OmegaSDKRuleTable).Assembly.GetTypes().ToList().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable)))
                 where
                    string.Compare(m.Name, discriminator + "table", true) == 0
                 select m).FirstOrDefault();

            if (v != null)
            {
                return v;
            }

            // With the base type as fallback, the typed query filters by OmegaSDKRuleTable alone,
            // so a row whose discriminator maps to no class is still looked up by name.
            return typeof(OmegaSDKRuleTable);
        }

        /// <summary>
        /// Generic lookup called through reflection: OfType&lt;T&gt; narrows the rule set to T and
        /// its subtypes, and the name test with FirstOrDefault becomes part of the query. It
        /// returns null when no row of that type has the name. GetRuleByName finds this method by
        /// its name as a string, so renaming it breaks that lookup.
        /// </summary>
        static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>(GarteTraContext context, string name) where T : OmegaSDKRuleTable
        {

            return context.omegasdkrules.OfType<T>().Where(m => m.name == name).FirstOrDefault();

        }

        /// <summary>
        /// Finds a rule row by name in two steps: a raw SQL read of the discriminator column, then
        /// a typed query for the type that discriminator maps to. It returns null when no row has
        /// the name, and when several rows share a name, each step takes its own first result.
        /// </summary>
        public static OmegaSDKRuleTable GetRuleByName(this GarteTraContext context, string name)
        {

            // The name is bound as the @p0 parameter of SqlQuery rather than joined into the SQL
            // text, and only the first discriminator returned is used.
            var discriminator = context.Database.SqlQuery<string>("select [DISCRIMINATOR] from VALNEVO_OMEGA_COMPLIANCE_RULE where NAME = @p0", name).FirstOrDefault();
            // When no row matches, FirstOrDefault gives null, and the method returns before any
            // type lookup or reflection.
            if (discriminator == null)
            {
                return null;
            }

            // A discriminator with no matching class yields the base type rather than null, so the
            // typed lookup below still runs.
            var type = DetermineRuleType(discriminator);

            // GetMethod finds the private static generic method by name, MakeGenericMethod closes
            // it over the chosen type, and Invoke passes the context and name. The as cast keeps a
            // null query result as null. An exception raised inside the query reaches the caller
            // wrapped in a TargetInvocationException, as is standard for reflection calls.
            return typeof(SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type).Invoke(null, new object[] { context, name }) as OmegaSDKRuleTable;

        }

    }

}
