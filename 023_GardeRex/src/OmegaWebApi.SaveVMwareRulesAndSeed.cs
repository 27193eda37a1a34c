/*
 * Saves VMware log rules and VMware event rules, and seeds the default rows of every SDK rule
 * table. Both save methods look the rule up by name in a context opened for the audit user. They
 * refuse a duplicate on insert or a type mismatch on update, then either change the matching row
 * through an update callback or add a new row, and return the rule's uuid. Only the log rule
 * checks its three filter formulas first. SeedDatabase calls SeedOneTable once for each of eleven
 * rule tables in a fixed order and passes its fresh flag through unchanged.
 */
using System;


using System.Collections.Concurrent;

using log4net;
using log4net.Repository.Hierarchy;

using Newtonsoft.Json;

using DrareVel;
using TellaVo;
using GarroLia;
using DorroRen;

using RalriTor;

using GarteTra.Models;
using GarteTra;
using LorriLix;

using System.Linq.Expressions;
using System.Data.Entity.Infrastructure;

using System.Security.Policy;

using System.Security.Cryptography.X509Certificates;

using System.Runtime.InteropServices;


using BrireVia;


using BelraVio;


using System.Data.Entity.Core.Objects;

using System.Security;

using System.Xml.Serialization;
using System.Net.Sockets;
using System.Net.NetworkInformation;


namespace GardeRex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        // Call this API to save a VMware Log rule
        private Guid SaveVMwareLogRule(OmegaSDKRuleVMwareLog rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Verify filter formulas
            if (!string.IsNullOrEmpty(rule.advanced_filter))
            {
                // Each non-empty filter is parsed by its own FileLogLogicFormula instance, and the
                // result is discarded. A malformed formula surfaces as the exception from Parse
                // before the database is touched, and a null or empty filter is not checked at
                // all.
                var logicFormula = new FileLogLogicFormula();

                logicFormula.Parse(rule.advanced_filter);
            }

            // The correct filter is validated in the same parse-only way.
            if (!string.IsNullOrEmpty(rule.correct_advanced_filter))
            {
                var logicFormula = new FileLogLogicFormula();

                logicFormula.Parse(rule.correct_advanced_filter);
            }

            // The archive filter is validated last. Any of the three failing stops the whole save.
            if (!string.IsNullOrEmpty(rule.archive_advanced_filter))
            {
                var logicFormula = new FileLogLogicFormula();

                logicFormula.Parse(rule.archive_advanced_filter);
            }

            // The context is created for the audit user and disposed at the end of the using
            // block, whether the method returns or throws.
            using (var context = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRuleTable;

                // The same name lookup serves both paths. On insert it detects a clash, and on
                // update it finds the row to change and supplies the uuid to return.
                try
                {
                    // check if rule name is duplicated.
                    existingRuleTable = context.GetRuleByName(rule.name);
                }
                catch
                {
                    // On an update, a lookup failure is passed on to the caller. On an insert, it
                    // counts as "no rule with this name".
                    if (!insert)
                        throw;
                    existingRuleTable = null;
                }

                // A name already used by a rule of any type blocks an insert.
                if (insert && existingRuleTable != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                // A null lookup falls through to the add branch even when insert is false. So an
                // update for an unknown name that does not throw creates the rule.
                if (existingRuleTable != null)
                {
                    // check if this is the same type of rules
                    if (!(existingRuleTable is OmegaSDKRuleVMwareLogTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The update is called on the context. It gets a callback that rewrites each
                    // row matched by name, the audit user and false, and it returns the number of
                    // changes.
                    var nChanges = context.Update<OmegaSDKRuleVMwareLogTable, OmegaSDKRuleTable>
                    (
                        (ctx, rc) =>
                        {
                            // update rc                            
                            rc.AssignOmegaRuleBaseTable(rule);

                            // VMware log specific columns follow the base fields: key, esx log,
                            // time format and the UTC flag. These decide how the log is read
                            // before the alert, correct and archive conditions are applied.
                            rc.key = rule.key;

                            rc.esx_log = rule.esx_log;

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

                            // Only the VMware log rule carries lines-before and lines-after
                            // counts. The event rule below has no such columns.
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

                            // The group regex and its group indexes are copied as a set. Each
                            // index names the capture group that supplies category, keyword,
                            // severity, id, message, source or user.
                            rc.group_regex = rule.group_regex;

                            rc.group_index_category = rule.group_index_category;

                            rc.group_index_keyword = rule.group_index_keyword;

                            rc.group_index_severity = rule.group_index_severity;

                            rc.group_index_id = rule.group_index_id;

                            rc.group_index_message = rule.group_index_message;

                            rc.group_index_source = rule.group_index_source;

                            rc.group_index_user = rule.group_index_user;
                        }, k => k.name == rule.name, GetDbAuditUser(auditUser), false);

                    // Zero or fewer changes means the name no longer matched a row, and that is
                    // raised as a failed update.
                    if (nChanges <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The uuid is taken from the looked-up row, not from the callback, so an
                    // updated rule keeps the uuid callers already hold.
                    return existingRuleTable.uuid;
                }
                else
                {
                    // add new rule
                    var sdkRuleVMwareLogTable = new OmegaSDKRuleVMwareLogTable
                    {
                        name = rule.name
                    };

                    // Now assign all property value                   
                    sdkRuleVMwareLogTable.AssignOmegaRuleBaseTable(rule);

                    // The add branch sets the same columns as the update callback and in the same
                    // order. Keeping the two lists in step is what makes an insert and a later
                    // update store identical values.
                    sdkRuleVMwareLogTable.key = rule.key;

                    sdkRuleVMwareLogTable.esx_log = rule.esx_log;

                    sdkRuleVMwareLogTable.time_format = rule.time_format;

                    sdkRuleVMwareLogTable.is_utc = rule.is_utc;

                    sdkRuleVMwareLogTable.ignore_past = rule.ignore_past;

                    sdkRuleVMwareLogTable.past_unit = rule.past_unit;

                    sdkRuleVMwareLogTable.event_format = rule.event_format;

                    sdkRuleVMwareLogTable.fina = rule.fina;

                    sdkRuleVMwareLogTable.event_id = rule.event_id;

                    sdkRuleVMwareLogTable.alert_if_condition = rule.alert_if_condition;

                    sdkRuleVMwareLogTable.alert_contain_value = rule.alert_contain_value;

                    sdkRuleVMwareLogTable.alert_contain_value_match_case = rule.alert_contain_value_match_case;

                    sdkRuleVMwareLogTable.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word;

                    sdkRuleVMwareLogTable.correct_if_condition = rule.correct_if_condition;

                    sdkRuleVMwareLogTable.correct_contain_value = rule.correct_contain_value;

                    sdkRuleVMwareLogTable.correct_contain_value_match_case = rule.correct_contain_value_match_case;

                    sdkRuleVMwareLogTable.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word;

                    sdkRuleVMwareLogTable.archive_if_condition = rule.archive_if_condition;

                    sdkRuleVMwareLogTable.archive_contain_value = rule.archive_contain_value;

                    sdkRuleVMwareLogTable.archive_contain_value_match_case = rule.archive_contain_value_match_case;

                    sdkRuleVMwareLogTable.archive_contain_value_match_whole_word = rule.archive_contain_value_match_whole_word;

                    sdkRuleVMwareLogTable.advanced_filter = rule.advanced_filter;

                    sdkRuleVMwareLogTable.correct_advanced_filter = rule.correct_advanced_filter;

                    sdkRuleVMwareLogTable.archive_advanced_filter = rule.archive_advanced_filter;

                    sdkRuleVMwareLogTable.ps = rule.ps;

                    sdkRuleVMwareLogTable.include_lines_before = rule.include_lines_before;

                    sdkRuleVMwareLogTable.include_lines_after = rule.include_lines_after;

                    sdkRuleVMwareLogTable.alert_if_more_than = rule.alert_if_more_than;

                    sdkRuleVMwareLogTable.alert_if_no_event = rule.alert_if_no_event;

                    sdkRuleVMwareLogTable.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;

                    sdkRuleVMwareLogTable.StartTime = rule.StartTime;

                    sdkRuleVMwareLogTable.EndTime = rule.EndTime;

                    sdkRuleVMwareLogTable.save_archive_all = rule.save_archive_all;

                    sdkRuleVMwareLogTable.save_archive_only = rule.save_archive_only;

                    sdkRuleVMwareLogTable.repository = rule.repository;

                    sdkRuleVMwareLogTable.alert_time_option = rule.alert_time_option;

                    sdkRuleVMwareLogTable.group_regex = rule.group_regex;

                    sdkRuleVMwareLogTable.group_index_category = rule.group_index_category;

                    sdkRuleVMwareLogTable.group_index_keyword = rule.group_index_keyword;

                    sdkRuleVMwareLogTable.group_index_severity = rule.group_index_severity;

                    sdkRuleVMwareLogTable.group_index_id = rule.group_index_id;

                    sdkRuleVMwareLogTable.group_index_message = rule.group_index_message;

                    sdkRuleVMwareLogTable.group_index_source = rule.group_index_source;

                    sdkRuleVMwareLogTable.group_index_user = rule.group_index_user;

                    // A count of zero or less from Add is rejected, so a rule is reported as saved
                    // only when the context recorded a change.
                    var nChanges = context.Add(sdkRuleVMwareLogTable, GetDbAuditUser(auditUser));

                    if (nChanges <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The uuid is read from the new entity after Add has run.
                    return sdkRuleVMwareLogTable.uuid;
                }
            };
        }


        // Call this API to save a VMware event rule
        private Guid SaveVMwareEventRule(OmegaSDKRuleVMwareEvent rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The event rule has no filter formulas to parse, so the method goes straight to the
            // database lookup.
            using (var context = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existingRuleTable;

                try
                {
                    // check if rule name is duplicated.
                    existingRuleTable = context.GetRuleByName(rule.name);
                }
                catch
                {
                    // As in the log rule, only an insert may treat a lookup exception as "not
                    // found".
                    if (!insert)
                        throw;
                    existingRuleTable = null;
                }

                // Insert refuses a name already in use, whatever that rule's type.
                if (insert && existingRuleTable != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                // A stored rule of another type with the same name, such as a VMware log rule, is
                // rejected before any write.
                if (existingRuleTable != null)
                {
                    // check if this is the same type of rules
                    if (!(existingRuleTable is OmegaSDKRuleVMwareEventTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The callback rewrites each row that matches by name. The number of changed
                    // rows decides success below.
                    var nChanges = context.Update<OmegaSDKRuleVMwareEventTable, OmegaSDKRuleTable>
                    (
                        (ctx, rc) =>
                        {
                            // update rc                            
                            rc.AssignOmegaRuleBaseTable(rule);

                            // The event filters come in groups of four: a value, its if-condition,
                            // a match-case flag and a match-whole-word flag. The same pattern
                            // repeats for user name, compute resource, datacenter, host and VM, so
                            // all four fields of a group must be copied together.
                            rc.event_name = rule.event_name;

                            rc.event_name_if_condition = rule.event_name_if_condition;

                            rc.event_name_match_case = rule.event_name_match_case;

                            rc.event_name_match_whole_word = rule.event_name_match_whole_word;

                            rc.severity = rule.severity;

                            rc.is_utc = rule.is_utc;

                            // only_monitored_object sits between the severity and UTC settings and
                            // the first filter group. It is copied like any other flag.
                            rc.only_monitored_object = rule.only_monitored_object;
                            rc.user_name = rule.user_name;
                            rc.user_name_if_condition = rule.user_name_if_condition;
                            rc.user_name_match_case = rule.user_name_match_case;
                            rc.user_name_match_whole_word = rule.user_name_match_whole_word;

                            rc.computeresource = rule.computeresource;
                            rc.computeresource_if_condition = rule.computeresource_if_condition;
                            rc.computeresource_match_case = rule.computeresource_match_case;
                            rc.computeresource_match_whole_word = rule.computeresource_match_whole_word;

                            rc.datacenter = rule.datacenter;
                            rc.datacenter_if_condition = rule.datacenter_if_condition;
                            rc.datacenter_match_case = rule.datacenter_match_case;
                            rc.datacenter_match_whole_word = rule.datacenter_match_whole_word;

                            rc.host = rule.host;
                            rc.host_if_condition = rule.host_if_condition;
                            rc.host_match_case = rule.host_match_case;
                            rc.host_match_whole_word = rule.host_match_whole_word;

                            rc.vm = rule.vm;
                            rc.vm_if_condition = rule.vm_if_condition;
                            rc.vm_match_case = rule.vm_match_case;
                            rc.vm_match_whole_word = rule.vm_match_whole_word;

                            rc.ignore_past = rule.ignore_past;
                            rc.past_unit = rule.past_unit;
                            rc.event_format = rule.event_format;
                            rc.fina = rule.fina;

                            rc.alert_if_condition = rule.alert_if_condition;

                            rc.alert_contain_value = rule.alert_contain_value;

                            rc.alert_contain_value_match_case = rule.alert_contain_value_match_case;

                            rc.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word;

                            rc.correct_if_condition = rule.correct_if_condition;

                            rc.correct_contain_value = rule.correct_contain_value;

                            rc.correct_contain_value_match_case = rule.correct_contain_value_match_case;

                            rc.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word;

                            // Besides the correct contain-value group, the event rule has its own
                            // correct event-type group, made up of a condition, a value, match
                            // case and match whole word.
                            rc.correct_event_type_if_condition = rule.correct_event_type_if_condition;

                            rc.correct_event_type_value = rule.correct_event_type_value;

                            rc.correct_event_type_value_match_case = rule.correct_event_type_value_match_case;

                            rc.correct_event_type_value_match_whole_word = rule.correct_event_type_value_match_whole_word;

                            rc.alert_if_more_than = rule.alert_if_more_than;

                            rc.alert_if_no_event = rule.alert_if_no_event;

                            rc.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;

                            rc.StartTime = rule.StartTime;

                            rc.EndTime = rule.EndTime;


                            // Unlike the VMware log rule, this rule sets save_archive_only but no
                            // save_archive_all column, and it has no group regex fields.
                            rc.save_archive_only = rule.save_archive_only;

                            rc.repository = rule.repository;

                            rc.alert_time_option = rule.alert_time_option;
                        }, k => k.name == rule.name, GetDbAuditUser(auditUser), false);

                    // A result of zero or fewer changes is raised as a failed update, not returned
                    // as success.
                    if (nChanges <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // An update returns the uuid of the row found by the name lookup.
                    return existingRuleTable.uuid;
                }
                else
                {
                    // add new rule
                    var sdkRuleVMwareEventTable = new OmegaSDKRuleVMwareEventTable
                    {
                        name = rule.name
                    };

                    // Now assign all property value                   
                    sdkRuleVMwareEventTable.AssignOmegaRuleBaseTable(rule);

                    // The new row receives exactly the update callback's assignments, group by
                    // group, so both paths store the same column set.
                    sdkRuleVMwareEventTable.event_name = rule.event_name;

                    sdkRuleVMwareEventTable.event_name_if_condition = rule.event_name_if_condition;

                    sdkRuleVMwareEventTable.event_name_match_case = rule.event_name_match_case;

                    sdkRuleVMwareEventTable.event_name_match_whole_word = rule.event_name_match_whole_word;

                    sdkRuleVMwareEventTable.severity = rule.severity;

                    sdkRuleVMwareEventTable.is_utc = rule.is_utc;

                    sdkRuleVMwareEventTable.only_monitored_object = rule.only_monitored_object;
                    sdkRuleVMwareEventTable.user_name = rule.user_name;
                    sdkRuleVMwareEventTable.user_name_if_condition = rule.user_name_if_condition;
                    sdkRuleVMwareEventTable.user_name_match_case = rule.user_name_match_case;
                    sdkRuleVMwareEventTable.user_name_match_whole_word = rule.user_name_match_whole_word;

                    sdkRuleVMwareEventTable.computeresource = rule.computeresource;
                    sdkRuleVMwareEventTable.computeresource_if_condition = rule.computeresource_if_condition;
                    sdkRuleVMwareEventTable.computeresource_match_case = rule.computeresource_match_case;
                    sdkRuleVMwareEventTable.computeresource_match_whole_word = rule.computeresource_match_whole_word;

                    sdkRuleVMwareEventTable.datacenter = rule.datacenter;
                    sdkRuleVMwareEventTable.datacenter_if_condition = rule.datacenter_if_condition;
                    sdkRuleVMwareEventTable.datacenter_match_case = rule.datacenter_match_case;
                    sdkRuleVMwareEventTable.datacenter_match_whole_word = rule.datacenter_match_whole_word;

                    sdkRuleVMwareEventTable.host = rule.host;
                    sdkRuleVMwareEventTable.host_if_condition = rule.host_if_condition;
                    sdkRuleVMwareEventTable.host_match_case = rule.host_match_case;
                    sdkRuleVMwareEventTable.host_match_whole_word = rule.host_match_whole_word;

                    sdkRuleVMwareEventTable.vm = rule.vm;
                    sdkRuleVMwareEventTable.vm_if_condition = rule.vm_if_condition;
                    sdkRuleVMwareEventTable.vm_match_case = rule.vm_match_case;
                    sdkRuleVMwareEventTable.vm_match_whole_word = rule.vm_match_whole_word;

                    sdkRuleVMwareEventTable.ignore_past = rule.ignore_past;
                    sdkRuleVMwareEventTable.past_unit = rule.past_unit;
                    sdkRuleVMwareEventTable.event_format = rule.event_format;
                    sdkRuleVMwareEventTable.fina = rule.fina;

                    sdkRuleVMwareEventTable.alert_if_condition = rule.alert_if_condition;

                    sdkRuleVMwareEventTable.alert_contain_value = rule.alert_contain_value;

                    sdkRuleVMwareEventTable.alert_contain_value_match_case = rule.alert_contain_value_match_case;

                    sdkRuleVMwareEventTable.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word;

                    sdkRuleVMwareEventTable.correct_if_condition = rule.correct_if_condition;

                    sdkRuleVMwareEventTable.correct_contain_value = rule.correct_contain_value;

                    sdkRuleVMwareEventTable.correct_contain_value_match_case = rule.correct_contain_value_match_case;

                    sdkRuleVMwareEventTable.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word;

                    sdkRuleVMwareEventTable.correct_event_type_if_condition = rule.correct_event_type_if_condition;

                    sdkRuleVMwareEventTable.correct_event_type_value = rule.correct_event_type_value;

                    sdkRuleVMwareEventTable.correct_event_type_value_match_case = rule.correct_event_type_value_match_case;

                    sdkRuleVMwareEventTable.correct_event_type_value_match_whole_word = rule.correct_event_type_value_match_whole_word;

                    sdkRuleVMwareEventTable.alert_if_more_than = rule.alert_if_more_than;

                    sdkRuleVMwareEventTable.alert_if_no_event = rule.alert_if_no_event;

                    sdkRuleVMwareEventTable.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;

                    sdkRuleVMwareEventTable.StartTime = rule.StartTime;

                    sdkRuleVMwareEventTable.EndTime = rule.EndTime;


                    sdkRuleVMwareEventTable.save_archive_only = rule.save_archive_only;

                    sdkRuleVMwareEventTable.repository = rule.repository;

                    sdkRuleVMwareEventTable.alert_time_option = rule.alert_time_option;

                    // The context's Add is used with the new row and the audit user, and its count
                    // decides success.
                    var nChanges = context.Add(sdkRuleVMwareEventTable, GetDbAuditUser(auditUser));

                    if (nChanges <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The uuid is returned from the entity after Add.
                    return sdkRuleVMwareEventTable.uuid;
                }
            };
        }


        // Seeds the default rows of every SDK rule table
        public void SeedDatabase(bool bFresh)
        {
            // SeedOneTable is called once for each rule table type, here PS first. Each call gets
            // a type argument and a matching label, so adding a rule table means adding one line
            // to this list.
            SeedOneTable<OmegaSDKRulePSTable>("PS", bFresh);
            SeedOneTable<OmegaSDKRuleWindowsComplianceTable>("WindowsCompliance", bFresh);
            SeedOneTable<OmegaSDKRuleWindowsEventLogTable>("WindowsEventLog", bFresh);
            SeedOneTable<OmegaSDKRuleWindowsFileLogTable>("WindowsFileLog", bFresh);
            SeedOneTable<OmegaSDKRuleLINUXUnixFileLogTable>("LINUXUnixFileLog", bFresh);
            SeedOneTable<OmegaSDKRuleSYSLOGTable>("SYSLOG", bFresh);
            SeedOneTable<OmegaSDKRuleSQLServerLogTable>("SQLServerLog", bFresh);
            // The three table types saved in the other file are seeded in the same order in which
            // their save methods appear.
            SeedOneTable<OmegaSDKRuleMicrosoft365AuditLogTable>("Microsoft365AuditLog", bFresh);
            SeedOneTable<OmegaSDKRuleWindowsNetworkShareTable>("WindowsNetworkShare", bFresh);
            SeedOneTable<OmegaSDKRuleVMwareLogTable>("VMwareLog", bFresh);
            // The VMware event table is seeded last. No further work is done after the eleventh
            // call.
            SeedOneTable<OmegaSDKRuleVMwareEventTable>("VMwareEvent", bFresh);
        }
    }
}
