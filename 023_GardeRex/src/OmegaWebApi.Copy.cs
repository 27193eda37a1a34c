/*
 * Duplicates a stored rule under a new name, returns the new rule's uuid and hands back the source
 * rule's uuid through an out parameter. The source is loaded by name inside one database context.
 * An is-chain then picks its concrete type, builds a fresh instance of that same type, copies the
 * shared base fields with CopyOmegaRuleBaseTable and assigns the type's own properties one by one.
 * Only two child collections are rebuilt: the parameter list of OmegaSDKRulePSTable and the
 * per-event-id comment list of OmegaSDKRuleWindowsEventLogTable. Each branch ends by passing the
 * new entity to PelvatraComplianceAutomator_COPIA.Add and reading its uuid. An unknown name, an
 * unhandled rule type or a non-positive result from Add each end in a MyUserException.
 */
using DrareVel;
using GarteTra;
using GarteTra.Models;
using LorriLix;
using RalriTor;
using DorroRen;
using TellaVo;
using GarroLia;
using System.Linq;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Security.Principal;
using System.Linq.Expressions;

namespace GardeRex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Returns the uuid of the copy and sets old_uuid to the uuid of the rule named old_name.
        /// The audit user goes through GetDbAuditUser twice, once to open the context and once for
        /// each Add call. Example: copying a SYSLOG rule "A" to "B" loads "A", builds a new
        /// OmegaSDKRuleSYSLOGTable named "B", adds it and returns its uuid, while old_uuid holds
        /// the uuid of "A". The method does no check of its own on new_name, so whether an empty,
        /// repeated or identical name is accepted is left to Add and the database.
        /// </summary>
        public Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
        {
            // Set by the Add call at the end of whichever branch runs. The definite-assignment
            // check on the later rc test holds because the only path that skips every Add is the
            // final else, and that path throws.
            int rc;
            // Read from the new entity only after Add has returned, so it carries whatever uuid
            // the entity holds at that moment rather than a value captured earlier.
            Guid new_uuid;
            // The context lives only for this call. The using block disposes it on every exit,
            // including each MyUserException thrown inside, so no tracked entity is left behind
            // once the method ends.
            using (var db = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // The lookup returns the shared base type. Its runtime subclass decides which
                // branch below copies the type-specific fields.
                var old_rule = SDKRuleMarshalExtension.GetRuleByName(db, old_name);
                // A missing name stops the copy before any entity is built, so nothing reaches Add
                // and no out value is returned to the caller.
                if (old_rule == null)
                    throw new MyUserException("Could not find rule definition ({0})", old_name);

                // Assigned right after the lookup and before the type dispatch. C# requires an out
                // parameter to be set on every path that returns normally, and this single
                // assignment covers all of them.
                old_uuid = old_rule.uuid;

                // The is tests run top to bottom and the first match wins. If one of these types
                // derived from another one in the chain, the earlier check would claim it, so a
                // new rule type has to be placed with that in mind, and it also needs its own
                // branch or it falls into the final else.
                if (old_rule is OmegaSDKRulePSTable)
                {
                    // The name goes in through the object initializer, so it is set on the
                    // instance before CopyOmegaRuleBaseTable runs.
                    var back_rule = new OmegaSDKRulePSTable { name = new_name };
                    // Copies the fields that every rule type shares. The type-specific properties
                    // below are not covered by this call, and each one needs its own assignment in
                    // this branch.
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    // The as cast cannot give null here because the is test above already matched
                    // the same type. The same holds for every branch below.
                    var old_derived = old_rule as OmegaSDKRulePSTable;

                    // These three scalars are the only PS-specific properties copied. A property
                    // added to OmegaSDKRulePSTable later keeps the new instance's initial value in
                    // the copy unless it is also assigned here.
                    back_rule.timeout = old_derived.timeout;
                    back_rule.broken_if_timeout = old_derived.broken_if_timeout;
                    back_rule.script = old_derived.script;

                    // A null source list leaves the new rule's collection as construction left it.
                    // An empty source list still produces a new, empty list.
                    if (old_derived.omegasdkrulepsparams != null)
                    {
                        // A fresh list is assigned, so the copy never holds the source rule's
                        // collection object, and adding to it cannot touch the source's
                        // parameters.
                        back_rule.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();

                        // Each source parameter becomes a new OmegaSDKRulePSParamTable with only
                        // name, value and type carried over, so no key or parent reference is
                        // taken from the source row. Example: a source with parameters x=1 and y=2
                        // gives the copy two new parameter objects holding those names, values and
                        // types, in the same order the source list enumerates them.
                        foreach (var param in old_derived.omegasdkrulepsparams)
                        {
                            var new_param = new OmegaSDKRulePSParamTable();
                            new_param.name = param.name;
                            new_param.value = param.value;
                            new_param.type = param.type;
                            back_rule.omegasdkrulepsparams.Add(new_param);
                        }
                    }

                    // Add receives the same context that loaded the source. Its return value is
                    // only kept in rc here and is tested once, after the whole if-chain.
                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    // Read after Add, so any uuid assigned during Add is what the caller receives
                    // as the return value.
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleWindowsComplianceTable)
                {
                    // Same pattern as the PS branch: a new instance named new_name, the shared
                    // base copy, the as cast, then the type-specific properties, with no child
                    // collection.
                    var back_rule = new OmegaSDKRuleWindowsComplianceTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleWindowsComplianceTable;

                    // The exclude flags are copied one at a time. A property left out here is not
                    // reported: the copy silently keeps its initial value for it.
                    back_rule.exclude_account_management = old_derived.exclude_account_management;
                    back_rule.exclude_computer_management = old_derived.exclude_computer_management;
                    back_rule.exclude_ds_object = old_derived.exclude_ds_object;
                    back_rule.exclude_file_system = old_derived.exclude_file_system;
                    back_rule.exclude_group_management = old_derived.exclude_group_management;
                    back_rule.exclude_host_session = old_derived.exclude_host_session;
                    back_rule.exclude_kerberos_auth = old_derived.exclude_kerberos_auth;
                    back_rule.exclude_logon_logoff = old_derived.exclude_logon_logoff;
                    back_rule.exclude_nps_operation = old_derived.exclude_nps_operation;
                    back_rule.exclude_policy_change = old_derived.exclude_policy_change;
                    back_rule.exclude_process_event = old_derived.exclude_process_event;
                    back_rule.exclude_system_event = old_derived.exclude_system_event;
                    back_rule.exclude_task_event = old_derived.exclude_task_event;
                    // ignore_repeat_minutes sits among the exclude flags but is copied the same
                    // way, as a straight assignment with no validation.
                    back_rule.ignore_repeat_minutes = old_derived.ignore_repeat_minutes;
                    back_rule.exclude_logon_pelvatra = old_derived.exclude_logon_pelvatra;
                    back_rule.exclude_logon_machine = old_derived.exclude_logon_machine;
                    back_rule.exclude_logon_who = old_derived.exclude_logon_who;
                    // The exclude_logon_who group copies a value together with its if-condition
                    // and two match flags. The archive_event_* groups below follow the same
                    // four-part layout.
                    back_rule.exclude_logon_who_if_condition = old_derived.exclude_logon_who_if_condition;
                    back_rule.exclude_logon_who_match_case = old_derived.exclude_logon_who_match_case;
                    back_rule.exclude_logon_who_match_whole_word = old_derived.exclude_logon_who_match_whole_word;
                    back_rule.exclude_logon_where = old_derived.exclude_logon_where;
                    back_rule.include_logon_where = old_derived.include_logon_where;
                    // advanced_exclude_filter, method and the ignore_past and past_unit pair are
                    // single values. fina, event_flood, data_loss, policy_not_set and
                    // archive_audit_failure follow as single values too.
                    back_rule.advanced_exclude_filter = old_derived.advanced_exclude_filter;
                    back_rule.method = old_derived.method;
                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.fina = old_derived.fina;
                    back_rule.event_flood = old_derived.event_flood;
                    back_rule.data_loss = old_derived.data_loss;
                    back_rule.policy_not_set = old_derived.policy_not_set;
                    back_rule.archive_audit_failure = old_derived.archive_audit_failure;
                    // archive_event_id is a single value. The user, category, source and message
                    // groups after it each take four properties, so adding a new group means
                    // adding all four of its members here.
                    back_rule.archive_event_id = old_derived.archive_event_id;
                    back_rule.archive_event_user = old_derived.archive_event_user;
                    back_rule.archive_event_user_if_condition = old_derived.archive_event_user_if_condition;
                    back_rule.archive_event_user_match_case = old_derived.archive_event_user_match_case;
                    back_rule.archive_event_user_match_whole_word = old_derived.archive_event_user_match_whole_word;
                    back_rule.archive_event_category = old_derived.archive_event_category;
                    back_rule.archive_event_category_if_condition = old_derived.archive_event_category_if_condition;
                    back_rule.archive_event_category_match_case = old_derived.archive_event_category_match_case;
                    back_rule.archive_event_category_match_whole_word = old_derived.archive_event_category_match_whole_word;
                    back_rule.archive_event_source = old_derived.archive_event_source;
                    back_rule.archive_event_source_if_condition = old_derived.archive_event_source_if_condition;
                    back_rule.archive_event_source_match_case = old_derived.archive_event_source_match_case;
                    back_rule.archive_event_source_match_whole_word = old_derived.archive_event_source_match_whole_word;
                    back_rule.archive_event_message = old_derived.archive_event_message;
                    back_rule.archive_event_message_if_condition = old_derived.archive_event_message_if_condition;
                    back_rule.archive_event_message_match_case = old_derived.archive_event_message_match_case;
                    back_rule.archive_event_message_match_whole_word = old_derived.archive_event_message_match_whole_word;
                    // use_data_xpath and repository close the list for this type. The compliance
                    // type gets no child rows from this method and, unlike most later branches, no
                    // save_archive_only value.
                    back_rule.use_data_xpath = old_derived.use_data_xpath;
                    back_rule.repository = old_derived.repository;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleWindowsEventLogTable)
                {

                    // Apart from the PS branch, the event-log branch is the only one that rebuilds
                    // a child collection, here the list of comment rows keyed by event id.
                    var back_rule = new OmegaSDKRuleWindowsEventLogTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleWindowsEventLogTable;

                    // Every scalar from method down to alert_time_option is a plain assignment.
                    // They all run before the comment list is handled.
                    back_rule.method = old_derived.method;
                    back_rule.log_name = old_derived.log_name;
                    back_rule.severity = old_derived.severity;
                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.event_format = old_derived.event_format;
                    back_rule.fina = old_derived.fina;
                    // filter_option and advanced_filter are copied as single values ahead of the
                    // event_id value and the grouped event filters that follow.
                    back_rule.filter_option = old_derived.filter_option;
                    back_rule.advanced_filter = old_derived.advanced_filter;
                    back_rule.event_id = old_derived.event_id;
                    // The user, category, source and message filters each come as a value, an
                    // if-condition, match_case and match_whole_word. Every member of a group is
                    // copied from the same source rule.
                    back_rule.event_user = old_derived.event_user;
                    back_rule.event_user_if_condition = old_derived.event_user_if_condition;
                    back_rule.event_user_match_case = old_derived.event_user_match_case;
                    back_rule.event_user_match_whole_word = old_derived.event_user_match_whole_word;
                    back_rule.event_category = old_derived.event_category;
                    back_rule.event_category_if_condition = old_derived.event_category_if_condition;
                    back_rule.event_category_match_case = old_derived.event_category_match_case;
                    back_rule.event_category_match_whole_word = old_derived.event_category_match_whole_word;
                    back_rule.event_source = old_derived.event_source;
                    back_rule.event_source_if_condition = old_derived.event_source_if_condition;
                    back_rule.event_source_match_case = old_derived.event_source_match_case;
                    back_rule.event_source_match_whole_word = old_derived.event_source_match_whole_word;
                    back_rule.event_message = old_derived.event_message;
                    back_rule.event_message_if_condition = old_derived.event_message_if_condition;
                    back_rule.event_message_match_case = old_derived.event_message_match_case;
                    back_rule.event_message_match_whole_word = old_derived.event_message_match_whole_word;
                    // user_xpath carries an extra user_xpath_value, so its group has five members,
                    // while user_data is paired with the single user_data_index value just after
                    // it.
                    back_rule.user_xpath = old_derived.user_xpath;
                    back_rule.user_xpath_value = old_derived.user_xpath_value;
                    back_rule.user_xpath_if_condition = old_derived.user_xpath_if_condition;
                    back_rule.user_xpath_match_case = old_derived.user_xpath_match_case;
                    back_rule.user_xpath_match_whole_word = old_derived.user_xpath_match_whole_word;
                    back_rule.user_data_index = old_derived.user_data_index;
                    back_rule.user_data = old_derived.user_data;
                    back_rule.user_data_if_condition = old_derived.user_data_if_condition;
                    back_rule.user_data_match_case = old_derived.user_data_match_case;
                    back_rule.user_data_match_whole_word = old_derived.user_data_match_whole_word;
                    // treat_same_events and the alert_if_* values are copied as they stand. This
                    // method checks none of their values.
                    back_rule.treat_same_events = old_derived.treat_same_events;
                    back_rule.alert_if_more_than = old_derived.alert_if_more_than;
                    back_rule.alert_if_no_event = old_derived.alert_if_no_event;
                    back_rule.no_alert_if_no_enough_data = old_derived.no_alert_if_no_enough_data;
                    // StartTime and EndTime are copied as a pair, so the copy keeps exactly the
                    // source's two values.
                    back_rule.StartTime = old_derived.StartTime;
                    back_rule.EndTime = old_derived.EndTime;
                    // correct_event_id is copied as a single value, separate from the event_id
                    // filter above.
                    back_rule.correct_event_id = old_derived.correct_event_id;
                    // The perfdata_* properties after perfdata_xpath come in value and is_xpath
                    // pairs, one pair each for machine, object, counter and instance.
                    back_rule.perfdata_xpath = old_derived.perfdata_xpath;
                    back_rule.perfdata_machine = old_derived.perfdata_machine;
                    back_rule.perfdata_machine_is_xpath = old_derived.perfdata_machine_is_xpath;
                    back_rule.perfdata_object = old_derived.perfdata_object;
                    back_rule.perfdata_object_is_xpath = old_derived.perfdata_object_is_xpath;
                    back_rule.perfdata_counter = old_derived.perfdata_counter;
                    back_rule.perfdata_counter_is_xpath = old_derived.perfdata_counter_is_xpath;
                    back_rule.perfdata_instance = old_derived.perfdata_instance;
                    back_rule.perfdata_instance_is_xpath = old_derived.perfdata_instance_is_xpath;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;
                    back_rule.alert_time_option = old_derived.alert_time_option;

                    // If the new instance already holds comment entities, each one is marked
                    // Deleted on the context before the list is replaced. This loop only touches
                    // back_rule's collection and never the source's.
                    if (back_rule.omegasdkrulewindowseventlogcomments != null)
                    {
                        // ToList takes a snapshot first, so changing entity state during the loop
                        // cannot break enumeration of the live collection.
                        foreach (var comment in back_rule.omegasdkrulewindowseventlogcomments.ToList())
                        {
                            db.Entry(comment).State = EntityState.Deleted;
                        }
                    }

                    // The null-conditional Count gives null for a missing list, and null > 0 is
                    // false, so a null source list and an empty one both skip the copy.
                    if (old_derived.omegasdkrulewindowseventlogcomments?.Count > 0)
                    {
                        // The new list replaces whatever back_rule held, so the copy's comments
                        // come only from the source rule.
                        back_rule.omegasdkrulewindowseventlogcomments = new List<OmegaSDKRuleWindowsEventLogCommentTable>();
                        foreach (var comment in old_derived.omegasdkrulewindowseventlogcomments)
                        {
                            // Each row gets a new key from Guid.NewGuid, so it never shares a uuid
                            // with a source row. mother_uuid takes back_rule.uuid as it stands at
                            // this point, before Add runs. Only event_id and the comment text are
                            // carried over. Example: a source with two comments gives two new
                            // rows, each with its own fresh uuid and both with the same
                            // mother_uuid.
                            back_rule.omegasdkrulewindowseventlogcomments.Add(new OmegaSDKRuleWindowsEventLogCommentTable
                            {
                                uuid = Guid.NewGuid(),
                                mother_uuid = back_rule.uuid,
                                event_id = comment.event_id,
                                comment = comment.comment,
                            });
                        }
                    }

                    // Add runs only after the comment list is built, so the new rule and its
                    // comment rows are passed in together through the rule's collection.
                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleWindowsFileLogTable)
                {
                    // Windows file-log branch: only scalar properties are copied and no child
                    // collection is built.
                    var back_rule = new OmegaSDKRuleWindowsFileLogTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleWindowsFileLogTable;

                    // This branch copies read_last_mb, while the Linux/Unix branch below copies
                    // read_last_lines and timeout instead. Apart from those, the two lists match
                    // property for property.
                    back_rule.log_path = old_derived.log_path;
                    back_rule.log_path_is_regex = old_derived.log_path_is_regex;
                    back_rule.read_last_mb = old_derived.read_last_mb;
                    // dt_variable_hour_bias and dt_variable_use_yesterday are copied as a pair.
                    // Only this branch and the Linux/Unix one copy them.
                    back_rule.dt_variable_hour_bias = old_derived.dt_variable_hour_bias;
                    back_rule.dt_variable_use_yesterday = old_derived.dt_variable_use_yesterday;
                    back_rule.scan_option = old_derived.scan_option;
                    back_rule.time_format = old_derived.time_format;
                    back_rule.is_utc = old_derived.is_utc;
                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.event_format = old_derived.event_format;
                    back_rule.fina = old_derived.fina;
                    back_rule.event_id = old_derived.event_id;
                    // The alert, correct and archive filters each come as an if-condition, a
                    // contain value and two match flags. The three advanced filters follow as
                    // single values.
                    back_rule.alert_if_condition = old_derived.alert_if_condition;
                    back_rule.alert_contain_value = old_derived.alert_contain_value;
                    back_rule.alert_contain_value_match_case = old_derived.alert_contain_value_match_case;
                    back_rule.alert_contain_value_match_whole_word = old_derived.alert_contain_value_match_whole_word;
                    back_rule.correct_if_condition = old_derived.correct_if_condition;
                    back_rule.correct_contain_value = old_derived.correct_contain_value;
                    back_rule.correct_contain_value_match_case = old_derived.correct_contain_value_match_case;
                    back_rule.correct_contain_value_match_whole_word = old_derived.correct_contain_value_match_whole_word;
                    back_rule.archive_if_condition = old_derived.archive_if_condition;
                    back_rule.archive_contain_value = old_derived.archive_contain_value;
                    back_rule.archive_contain_value_match_case = old_derived.archive_contain_value_match_case;
                    back_rule.archive_contain_value_match_whole_word = old_derived.archive_contain_value_match_whole_word;
                    back_rule.advanced_filter = old_derived.advanced_filter;
                    back_rule.correct_advanced_filter = old_derived.correct_advanced_filter;
                    back_rule.archive_advanced_filter = old_derived.archive_advanced_filter;
                    back_rule.ps = old_derived.ps;
                    // include_lines_before and include_lines_after are copied only in the Windows
                    // file-log, Linux/Unix and VMware log branches.
                    back_rule.include_lines_before = old_derived.include_lines_before;
                    back_rule.include_lines_after = old_derived.include_lines_after;
                    back_rule.alert_if_more_than = old_derived.alert_if_more_than;
                    back_rule.alert_if_no_event = old_derived.alert_if_no_event;
                    back_rule.no_alert_if_no_enough_data = old_derived.no_alert_if_no_enough_data;
                    back_rule.StartTime = old_derived.StartTime;
                    back_rule.EndTime = old_derived.EndTime;
                    // save_archive_all is copied only in branches that also copy the group_*
                    // indexes. save_archive_only is copied in every branch except the PS and
                    // compliance ones.
                    back_rule.save_archive_all = old_derived.save_archive_all;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;
                    back_rule.alert_time_option = old_derived.alert_time_option;
                    // group_regex and the seven group_index_* values are copied together. The same
                    // set appears in the file-log, Linux/Unix, SYSLOG, SQL Server and VMware log
                    // branches, and the differing order there has no effect because each line is
                    // an independent assignment reading only the source.
                    back_rule.group_regex = old_derived.group_regex;
                    back_rule.group_index_category = old_derived.group_index_category;
                    back_rule.group_index_keyword = old_derived.group_index_keyword;
                    back_rule.group_index_id = old_derived.group_index_id;
                    back_rule.group_index_message = old_derived.group_index_message;
                    back_rule.group_index_severity = old_derived.group_index_severity;
                    back_rule.group_index_source = old_derived.group_index_source;
                    back_rule.group_index_user = old_derived.group_index_user;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleLINUXUnixFileLogTable)
                {
                    // The Linux/Unix branch mirrors the Windows file-log branch above, apart from
                    // timeout and read_last_lines.
                    var back_rule = new OmegaSDKRuleLINUXUnixFileLogTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleLINUXUnixFileLogTable;

                    back_rule.log_path = old_derived.log_path;
                    // timeout sits between log_path and log_path_is_regex. The order of these
                    // assignments does not matter because each one reads only the source and
                    // writes only the copy.
                    back_rule.timeout = old_derived.timeout;
                    back_rule.log_path_is_regex = old_derived.log_path_is_regex;
                    back_rule.read_last_lines = old_derived.read_last_lines;
                    back_rule.dt_variable_hour_bias = old_derived.dt_variable_hour_bias;
                    back_rule.dt_variable_use_yesterday = old_derived.dt_variable_use_yesterday;
                    back_rule.scan_option = old_derived.scan_option;
                    back_rule.time_format = old_derived.time_format;
                    back_rule.is_utc = old_derived.is_utc;
                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.event_format = old_derived.event_format;
                    back_rule.fina = old_derived.fina;
                    back_rule.event_id = old_derived.event_id;
                    back_rule.alert_if_condition = old_derived.alert_if_condition;
                    back_rule.alert_contain_value = old_derived.alert_contain_value;
                    back_rule.alert_contain_value_match_case = old_derived.alert_contain_value_match_case;
                    back_rule.alert_contain_value_match_whole_word = old_derived.alert_contain_value_match_whole_word;
                    back_rule.correct_if_condition = old_derived.correct_if_condition;
                    back_rule.correct_contain_value = old_derived.correct_contain_value;
                    back_rule.correct_contain_value_match_case = old_derived.correct_contain_value_match_case;
                    back_rule.correct_contain_value_match_whole_word = old_derived.correct_contain_value_match_whole_word;
                    back_rule.archive_if_condition = old_derived.archive_if_condition;
                    back_rule.archive_contain_value = old_derived.archive_contain_value;
                    back_rule.archive_contain_value_match_case = old_derived.archive_contain_value_match_case;
                    back_rule.archive_contain_value_match_whole_word = old_derived.archive_contain_value_match_whole_word;
                    back_rule.advanced_filter = old_derived.advanced_filter;
                    back_rule.correct_advanced_filter = old_derived.correct_advanced_filter;
                    back_rule.archive_advanced_filter = old_derived.archive_advanced_filter;
                    back_rule.ps = old_derived.ps;
                    back_rule.include_lines_before = old_derived.include_lines_before;
                    back_rule.include_lines_after = old_derived.include_lines_after;
                    back_rule.alert_if_more_than = old_derived.alert_if_more_than;
                    back_rule.alert_if_no_event = old_derived.alert_if_no_event;
                    back_rule.no_alert_if_no_enough_data = old_derived.no_alert_if_no_enough_data;
                    back_rule.StartTime = old_derived.StartTime;
                    back_rule.EndTime = old_derived.EndTime;
                    back_rule.save_archive_all = old_derived.save_archive_all;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;
                    back_rule.alert_time_option = old_derived.alert_time_option;
                    back_rule.group_regex = old_derived.group_regex;
                    back_rule.group_index_category = old_derived.group_index_category;
                    back_rule.group_index_keyword = old_derived.group_index_keyword;
                    back_rule.group_index_severity = old_derived.group_index_severity;
                    back_rule.group_index_id = old_derived.group_index_id;
                    back_rule.group_index_message = old_derived.group_index_message;
                    back_rule.group_index_source = old_derived.group_index_source;
                    back_rule.group_index_user = old_derived.group_index_user;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleSYSLOGTable)
                {
                    // SYSLOG copies message_priority and message_facility and no path settings.
                    // Unlike the file-log branches, it copies no fina, time_format, is_utc or
                    // include_lines values.
                    var back_rule = new OmegaSDKRuleSYSLOGTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleSYSLOGTable;

                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.message_priority = old_derived.message_priority;
                    back_rule.message_facility = old_derived.message_facility;
                    back_rule.event_format = old_derived.event_format;
                    // From event_id down to the group indexes, this list matches the SQL Server
                    // branch below property for property.
                    back_rule.event_id = old_derived.event_id;
                    back_rule.alert_if_condition = old_derived.alert_if_condition;
                    back_rule.alert_contain_value = old_derived.alert_contain_value;
                    back_rule.alert_contain_value_match_case = old_derived.alert_contain_value_match_case;
                    back_rule.alert_contain_value_match_whole_word = old_derived.alert_contain_value_match_whole_word;
                    back_rule.correct_if_condition = old_derived.correct_if_condition;
                    back_rule.correct_contain_value = old_derived.correct_contain_value;
                    back_rule.correct_contain_value_match_case = old_derived.correct_contain_value_match_case;
                    back_rule.correct_contain_value_match_whole_word = old_derived.correct_contain_value_match_whole_word;
                    back_rule.archive_if_condition = old_derived.archive_if_condition;
                    back_rule.archive_contain_value = old_derived.archive_contain_value;
                    back_rule.archive_contain_value_match_case = old_derived.archive_contain_value_match_case;
                    back_rule.archive_contain_value_match_whole_word = old_derived.archive_contain_value_match_whole_word;
                    back_rule.advanced_filter = old_derived.advanced_filter;
                    back_rule.correct_advanced_filter = old_derived.correct_advanced_filter;
                    back_rule.archive_advanced_filter = old_derived.archive_advanced_filter;
                    back_rule.ps = old_derived.ps;
                    back_rule.alert_if_more_than = old_derived.alert_if_more_than;
                    back_rule.alert_if_no_event = old_derived.alert_if_no_event;
                    back_rule.no_alert_if_no_enough_data = old_derived.no_alert_if_no_enough_data;
                    back_rule.StartTime = old_derived.StartTime;
                    back_rule.EndTime = old_derived.EndTime;
                    back_rule.save_archive_all = old_derived.save_archive_all;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;
                    back_rule.alert_time_option = old_derived.alert_time_option;
                    back_rule.group_regex = old_derived.group_regex;
                    back_rule.group_index_category = old_derived.group_index_category;
                    back_rule.group_index_keyword = old_derived.group_index_keyword;
                    back_rule.group_index_severity = old_derived.group_index_severity;
                    back_rule.group_index_id = old_derived.group_index_id;
                    back_rule.group_index_message = old_derived.group_index_message;
                    back_rule.group_index_source = old_derived.group_index_source;
                    back_rule.group_index_user = old_derived.group_index_user;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleSQLServerLogTable)
                {
                    // The SQL Server branch copies the same property set as SYSLOG, except that
                    // the single log_type value replaces message_priority and message_facility.
                    var back_rule = new OmegaSDKRuleSQLServerLogTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleSQLServerLogTable;

                    back_rule.log_type = old_derived.log_type;
                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.event_format = old_derived.event_format;
                    back_rule.event_id = old_derived.event_id;
                    back_rule.alert_if_condition = old_derived.alert_if_condition;
                    back_rule.alert_contain_value = old_derived.alert_contain_value;
                    back_rule.alert_contain_value_match_case = old_derived.alert_contain_value_match_case;
                    back_rule.alert_contain_value_match_whole_word = old_derived.alert_contain_value_match_whole_word;
                    back_rule.correct_if_condition = old_derived.correct_if_condition;
                    back_rule.correct_contain_value = old_derived.correct_contain_value;
                    back_rule.correct_contain_value_match_case = old_derived.correct_contain_value_match_case;
                    back_rule.correct_contain_value_match_whole_word = old_derived.correct_contain_value_match_whole_word;
                    back_rule.archive_if_condition = old_derived.archive_if_condition;
                    back_rule.archive_contain_value = old_derived.archive_contain_value;
                    back_rule.archive_contain_value_match_case = old_derived.archive_contain_value_match_case;
                    back_rule.archive_contain_value_match_whole_word = old_derived.archive_contain_value_match_whole_word;
                    back_rule.advanced_filter = old_derived.advanced_filter;
                    back_rule.correct_advanced_filter = old_derived.correct_advanced_filter;
                    back_rule.archive_advanced_filter = old_derived.archive_advanced_filter;
                    back_rule.ps = old_derived.ps;
                    back_rule.alert_if_more_than = old_derived.alert_if_more_than;
                    back_rule.alert_if_no_event = old_derived.alert_if_no_event;
                    back_rule.no_alert_if_no_enough_data = old_derived.no_alert_if_no_enough_data;
                    back_rule.StartTime = old_derived.StartTime;
                    back_rule.EndTime = old_derived.EndTime;
                    back_rule.save_archive_all = old_derived.save_archive_all;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;
                    back_rule.alert_time_option = old_derived.alert_time_option;
                    back_rule.group_regex = old_derived.group_regex;
                    back_rule.group_index_category = old_derived.group_index_category;
                    back_rule.group_index_keyword = old_derived.group_index_keyword;
                    back_rule.group_index_severity = old_derived.group_index_severity;
                    back_rule.group_index_id = old_derived.group_index_id;
                    back_rule.group_index_message = old_derived.group_index_message;
                    back_rule.group_index_source = old_derived.group_index_source;
                    back_rule.group_index_user = old_derived.group_index_user;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleMicrosoft365AuditLogTable)
                {
                    // The Microsoft 365 branch copies its filters as single values, with no
                    // if-condition or match flags. It has no group indexes and no advanced
                    // filters.
                    var back_rule = new OmegaSDKRuleMicrosoft365AuditLogTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleMicrosoft365AuditLogTable;

                    back_rule.log_type = old_derived.log_type;
                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.fina = old_derived.fina;
                    back_rule.event_format = old_derived.event_format;
                    // user_id, client_ip_address, operation, result_status and workload are each
                    // one plain assignment. A new filter for this type needs only one added line.
                    back_rule.user_id = old_derived.user_id;
                    back_rule.client_ip_address = old_derived.client_ip_address;
                    back_rule.operation = old_derived.operation;
                    back_rule.result_status = old_derived.result_status;
                    back_rule.workload = old_derived.workload;
                    // correct_event_status is the only correct-side setting for this type, with no
                    // if-condition or match flags.
                    back_rule.correct_event_status = old_derived.correct_event_status;
                    back_rule.alert_if_more_than = old_derived.alert_if_more_than;
                    back_rule.alert_if_no_event = old_derived.alert_if_no_event;
                    back_rule.no_alert_if_no_enough_data = old_derived.no_alert_if_no_enough_data;
                    back_rule.StartTime = old_derived.StartTime;
                    back_rule.EndTime = old_derived.EndTime;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;
                    back_rule.alert_time_option = old_derived.alert_time_option;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleWindowsNetworkShareTable)
                {
                    // The network-share branch copies no alert_if_*, StartTime, EndTime or
                    // alert_time_option values. Its behaviour settings are all flags or single
                    // values.
                    var back_rule = new OmegaSDKRuleWindowsNetworkShareTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleWindowsNetworkShareTable;

                    // share_name comes with share_compare and one match_case and match_whole_word
                    // pair, which are named without a prefix in this type.
                    back_rule.share_name = old_derived.share_name;
                    back_rule.share_compare = old_derived.share_compare;
                    back_rule.match_case = old_derived.match_case;
                    back_rule.match_whole_word = old_derived.match_whole_word;
                    back_rule.ignore_admin_shares = old_derived.ignore_admin_shares;
                    back_rule.use_audit_log = old_derived.use_audit_log;
                    back_rule.fina = old_derived.fina;
                    // fire_individual, share_test_type and the test_* flags are plain copies.
                    // check_perm_objects sits between the share-change tests and the permission
                    // tests.
                    back_rule.fire_individual = old_derived.fire_individual;
                    back_rule.share_test_type = old_derived.share_test_type;
                    back_rule.test_new_share = old_derived.test_new_share;
                    back_rule.test_delete_share = old_derived.test_delete_share;
                    back_rule.test_share_perm_changes = old_derived.test_share_perm_changes;
                    back_rule.test_share_other_changes = old_derived.test_share_other_changes;
                    back_rule.check_perm_objects = old_derived.check_perm_objects;
                    back_rule.test_read_perm = old_derived.test_read_perm;
                    back_rule.test_write_perm = old_derived.test_write_perm;
                    back_rule.test_execute_perm = old_derived.test_execute_perm;
                    back_rule.test_share_status = old_derived.test_share_status;
                    // ps_remoting, save_archive_only and repository close the list. No child rows
                    // are copied for shares.
                    back_rule.ps_remoting = old_derived.ps_remoting;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleVMwareLogTable)
                {
                    // The VMware log branch matches the Windows file-log list, except that key and
                    // esx_log replace log_path, log_path_is_regex, read_last_mb, the dt_variable
                    // pair and scan_option.
                    var back_rule = new OmegaSDKRuleVMwareLogTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleVMwareLogTable;

                    back_rule.key = old_derived.key;
                    back_rule.esx_log = old_derived.esx_log;
                    back_rule.time_format = old_derived.time_format;
                    back_rule.is_utc = old_derived.is_utc;
                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.event_format = old_derived.event_format;
                    back_rule.fina = old_derived.fina;
                    back_rule.event_id = old_derived.event_id;
                    back_rule.alert_if_condition = old_derived.alert_if_condition;
                    back_rule.alert_contain_value = old_derived.alert_contain_value;
                    back_rule.alert_contain_value_match_case = old_derived.alert_contain_value_match_case;
                    back_rule.alert_contain_value_match_whole_word = old_derived.alert_contain_value_match_whole_word;
                    back_rule.correct_if_condition = old_derived.correct_if_condition;
                    back_rule.correct_contain_value = old_derived.correct_contain_value;
                    back_rule.correct_contain_value_match_case = old_derived.correct_contain_value_match_case;
                    back_rule.correct_contain_value_match_whole_word = old_derived.correct_contain_value_match_whole_word;
                    back_rule.archive_if_condition = old_derived.archive_if_condition;
                    back_rule.archive_contain_value = old_derived.archive_contain_value;
                    back_rule.archive_contain_value_match_case = old_derived.archive_contain_value_match_case;
                    back_rule.archive_contain_value_match_whole_word = old_derived.archive_contain_value_match_whole_word;
                    back_rule.advanced_filter = old_derived.advanced_filter;
                    back_rule.correct_advanced_filter = old_derived.correct_advanced_filter;
                    back_rule.archive_advanced_filter = old_derived.archive_advanced_filter;
                    back_rule.ps = old_derived.ps;
                    back_rule.include_lines_before = old_derived.include_lines_before;
                    back_rule.include_lines_after = old_derived.include_lines_after;
                    back_rule.alert_if_more_than = old_derived.alert_if_more_than;
                    back_rule.alert_if_no_event = old_derived.alert_if_no_event;
                    back_rule.no_alert_if_no_enough_data = old_derived.no_alert_if_no_enough_data;
                    back_rule.StartTime = old_derived.StartTime;
                    back_rule.EndTime = old_derived.EndTime;
                    back_rule.save_archive_all = old_derived.save_archive_all;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;
                    back_rule.alert_time_option = old_derived.alert_time_option;
                    back_rule.group_regex = old_derived.group_regex;
                    back_rule.group_index_category = old_derived.group_index_category;
                    back_rule.group_index_keyword = old_derived.group_index_keyword;
                    back_rule.group_index_severity = old_derived.group_index_severity;
                    back_rule.group_index_id = old_derived.group_index_id;
                    back_rule.group_index_message = old_derived.group_index_message;
                    back_rule.group_index_source = old_derived.group_index_source;
                    back_rule.group_index_user = old_derived.group_index_user;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else if (old_rule is OmegaSDKRuleVMwareEventTable)
                {
                    // The VMware event branch copies six filter groups, namely event_name,
                    // user_name, computeresource, datacenter, host and vm, each with an
                    // if-condition and two match flags. It copies no advanced filters, ps, archive
                    // values or group indexes.
                    var back_rule = new OmegaSDKRuleVMwareEventTable { name = new_name };
                    back_rule.CopyOmegaRuleBaseTable(old_rule);
                    var old_derived = old_rule as OmegaSDKRuleVMwareEventTable;

                    back_rule.event_name = old_derived.event_name;
                    back_rule.event_name_if_condition = old_derived.event_name_if_condition;
                    back_rule.event_name_match_case = old_derived.event_name_match_case;
                    back_rule.event_name_match_whole_word = old_derived.event_name_match_whole_word;
                    // severity, is_utc and only_monitored_object are single values set between the
                    // event_name group and the user_name group.
                    back_rule.severity = old_derived.severity;
                    back_rule.is_utc = old_derived.is_utc;
                    back_rule.only_monitored_object = old_derived.only_monitored_object;
                    back_rule.user_name = old_derived.user_name;
                    back_rule.user_name_if_condition = old_derived.user_name_if_condition;
                    back_rule.user_name_match_case = old_derived.user_name_match_case;
                    back_rule.user_name_match_whole_word = old_derived.user_name_match_whole_word;
                    back_rule.computeresource = old_derived.computeresource;
                    back_rule.computeresource_if_condition = old_derived.computeresource_if_condition;
                    back_rule.computeresource_match_case = old_derived.computeresource_match_case;
                    back_rule.computeresource_match_whole_word = old_derived.computeresource_match_whole_word;
                    back_rule.datacenter = old_derived.datacenter;
                    back_rule.datacenter_if_condition = old_derived.datacenter_if_condition;
                    back_rule.datacenter_match_case = old_derived.datacenter_match_case;
                    back_rule.datacenter_match_whole_word = old_derived.datacenter_match_whole_word;
                    back_rule.host = old_derived.host;
                    back_rule.host_if_condition = old_derived.host_if_condition;
                    back_rule.host_match_case = old_derived.host_match_case;
                    back_rule.host_match_whole_word = old_derived.host_match_whole_word;
                    back_rule.vm = old_derived.vm;
                    back_rule.vm_if_condition = old_derived.vm_if_condition;
                    back_rule.vm_match_case = old_derived.vm_match_case;
                    back_rule.vm_match_whole_word = old_derived.vm_match_whole_word;
                    back_rule.ignore_past = old_derived.ignore_past;
                    back_rule.past_unit = old_derived.past_unit;
                    back_rule.event_format = old_derived.event_format;
                    back_rule.fina = old_derived.fina;
                    // The alert and correct groups use the same contain-value layout as the log
                    // branches.
                    back_rule.alert_if_condition = old_derived.alert_if_condition;
                    back_rule.alert_contain_value = old_derived.alert_contain_value;
                    back_rule.alert_contain_value_match_case = old_derived.alert_contain_value_match_case;
                    back_rule.alert_contain_value_match_whole_word = old_derived.alert_contain_value_match_whole_word;
                    back_rule.correct_if_condition = old_derived.correct_if_condition;
                    back_rule.correct_contain_value = old_derived.correct_contain_value;
                    back_rule.correct_contain_value_match_case = old_derived.correct_contain_value_match_case;
                    back_rule.correct_contain_value_match_whole_word = old_derived.correct_contain_value_match_whole_word;
                    // correct_event_type is a four-part group found only in this branch.
                    back_rule.correct_event_type_if_condition = old_derived.correct_event_type_if_condition;
                    back_rule.correct_event_type_value = old_derived.correct_event_type_value;
                    back_rule.correct_event_type_value_match_case = old_derived.correct_event_type_value_match_case;
                    back_rule.correct_event_type_value_match_whole_word = old_derived.correct_event_type_value_match_whole_word;
                    back_rule.alert_if_more_than = old_derived.alert_if_more_than;
                    back_rule.alert_if_no_event = old_derived.alert_if_no_event;
                    back_rule.no_alert_if_no_enough_data = old_derived.no_alert_if_no_enough_data;
                    back_rule.StartTime = old_derived.StartTime;
                    back_rule.EndTime = old_derived.EndTime;
                    back_rule.save_archive_only = old_derived.save_archive_only;
                    back_rule.repository = old_derived.repository;
                    back_rule.alert_time_option = old_derived.alert_time_option;

                    rc = PelvatraComplianceAutomator_COPIA.Add(db, back_rule, GetDbAuditUser(auditUser));
                    new_uuid = back_rule.uuid;
                }
                else
                {
                    // Any rule type missing from the chain ends here, after the source was loaded
                    // but before anything was built or added, so the context is disposed with no
                    // pending change.
                    throw new MyUserException("Not implemented");
                }

                // rc holds what Add returned, and zero or any negative number counts as failure.
                // The throw happens inside the using block, so the context is disposed as the
                // exception leaves the method and the new uuid is never returned.
                if (rc <= 0)
                    throw new MyUserException("Failed to insert record");

            }

            // new_uuid is a Guid value copied out of the entity, so it stays usable after the
            // context has been disposed.
            return new_uuid;
        }

    }
}
