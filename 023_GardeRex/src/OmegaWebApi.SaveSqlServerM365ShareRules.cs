/*
 * Validates and stores three kinds of rule definitions: SQL Server log rules, Microsoft 365 audit
 * log rules and Windows network share rules. All three methods follow the same path. They open a
 * database context for the audit user, look the rule up by name, reject a name clash on insert or
 * a type mismatch on update, and then either update the stored row through an update callback or
 * build and add a new row. Only the SQL Server method checks its filter formulas first, and it
 * does so before any database work. Each method returns the uuid of the row it saved, and a save
 * that changes nothing is raised as a MyUserException.
 */
using DrareVel;
using BrireVia;
using LorriLix;
using BelraVio;
using TellaVo;
using log4net;
using Newtonsoft.Json;
using System;
using System.Net.Mime;
using GarteTra;
using RalriTor;
using GarteTra.Models;
using DorroRen;
using System.IO.Compression;

namespace GardeRex
{
    public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
        /// <summary>
        /// Saves a SQL Server log rule and returns its uuid. The insert flag decides whether the
        /// call is a create, which fails if the name is already taken, or an update. An update
        /// keeps the existing row's uuid.
        /// </summary>
        private Guid SaveSQLServerLogRule(OmegaSDKRuleSQLServerLog rule, bool insert, OmegaDbAuditUser auditUser)
        {
          // Each non-empty filter is parsed with a fresh FileLogLogicFormula, and the parsed
          // object is then thrown away. The only effect is that an exception from Parse stops the
          // save before a database context is opened. A null or empty filter skips the check.
          if (! string.IsNullOrEmpty(rule.advanced_filter))
          {
            LogicFormula filter = new FileLogLogicFormula();

            filter.Parse(rule.advanced_filter);
          }

          // The correct filter gets the same parse-only check as the advanced filter. It uses its
          // own formula instance, so no state carries over from the previous parse.
          if (! string.IsNullOrEmpty(rule.correct_advanced_filter))
          {
            LogicFormula filter = new FileLogLogicFormula();

            filter.Parse(rule.correct_advanced_filter);
          }

          // The archive filter is checked last. A rule with a bad archive filter is still rejected
          // even when its other two filters parse.
          if (! string.IsNullOrEmpty(rule.archive_advanced_filter))
          {
            LogicFormula filter = new FileLogLogicFormula();

            filter.Parse(rule.archive_advanced_filter);
          }

          // The context is built with the audit user and disposed when the using block ends, and
          // that includes the exception paths below.
          using (GarteTraContext db = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
          {
            OmegaSDKRuleTable ruleTable;
            
            // On an insert, an exception from the name lookup is taken to mean that no rule
            // exists. On an update, the same exception is rethrown to the caller.
            try
            {
              ruleTable = db.GetRuleByName(rule.name);
            }
            catch
            {
              if (!insert)
                throw;
              ruleTable = null;
            }

            // An insert whose name already belongs to a stored rule of any type is refused. The
            // name is passed as an argument for the message's {0} placeholder.
            if (insert && ruleTable != null)
              throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            // The else branch runs whenever no row was found, whatever the insert flag says. So an
            // update whose lookup returns null without throwing ends up creating a new row.
            if (ruleTable != null)
            {
              // The as cast yields null when the stored rule with this name has another rule type,
              // for example a Microsoft 365 audit rule. That case is rejected instead of being
              // overwritten.
              OmegaSDKRuleSQLServerLogTable sqlTable = ruleTable as OmegaSDKRuleSQLServerLogTable;

              if (sqlTable == null)
                throw new MyUserException("Rule type does not match existing record");

              // Update is given a callback that writes the incoming values onto each matching row,
              // a predicate that selects rows by rule name, the audit user and false. The returned
              // count is checked below.
              int count = PelvatraComplianceAutomator_COPIA.Update<GarteTra.Models.OmegaSDKRuleSQLServerLogTable, OmegaSDKRuleTable>(db, (ctx, table) => {
                // The shared base columns are assigned first, and the SQL Server specific columns
                // follow. The same set of assignments is repeated in the insert branch, so a
                // column added to one branch also has to be added to the other.
                table.AssignOmegaRuleBaseTable(rule);

                table.log_type = rule.log_type;
                table.ignore_past = rule.ignore_past;
                table.past_unit = rule.past_unit;
                table.event_format = rule.event_format;
                table.event_id = rule.event_id;
                table.alert_if_condition = rule.alert_if_condition;
                table.alert_contain_value = rule.alert_contain_value;
                table.alert_contain_value_match_case = rule.alert_contain_value_match_case;
                table.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word;
                table.correct_if_condition = rule.correct_if_condition;
                table.correct_contain_value = rule.correct_contain_value;
                table.correct_contain_value_match_case = rule.correct_contain_value_match_case;
                table.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word;
                table.archive_if_condition = rule.archive_if_condition;
                table.archive_contain_value = rule.archive_contain_value;
                table.archive_contain_value_match_case = rule.archive_contain_value_match_case;
                table.archive_contain_value_match_whole_word = rule.archive_contain_value_match_whole_word;
                table.advanced_filter = rule.advanced_filter;
                table.correct_advanced_filter = rule.correct_advanced_filter;
                table.archive_advanced_filter = rule.archive_advanced_filter;
                table.ps = rule.ps;
                table.alert_if_more_than = rule.alert_if_more_than;
                table.alert_if_no_event = rule.alert_if_no_event;
                table.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
                table.StartTime = rule.StartTime;
                table.EndTime = rule.EndTime;
                table.save_archive_all = rule.save_archive_all;
                table.save_archive_only = rule.save_archive_only;
                table.repository = rule.repository;
                table.alert_time_option = rule.alert_time_option;
                table.group_regex = rule.group_regex;
                table.group_index_category = rule.group_index_category;
                table.group_index_keyword = rule.group_index_keyword;
                table.group_index_severity = rule.group_index_severity;
                table.group_index_id = rule.group_index_id;
                table.group_index_message = rule.group_index_message;
                table.group_index_source = rule.group_index_source;
                table.group_index_user = rule.group_index_user;
              }, m => m.name == rule.name, GetDbAuditUser(auditUser), false);

              // A count of zero or less means no row was changed, for example because the row was
              // renamed or removed after the lookup. That is reported as a failed update.
              if (count <= 0)
                throw new MyUserException("Failed to update rule definition");
      
              // The uuid comes from the row fetched by the lookup, so an update never changes the
              // identity that callers hold.
              return ruleTable.uuid;
            }
            else
            {
              // The name is set in the initializer before the base fields are assigned onto the
              // new row.
              OmegaSDKRuleSQLServerLogTable table = new OmegaSDKRuleSQLServerLogTable { name = rule.name};

              table.AssignOmegaRuleBaseTable(rule);

              table.log_type = rule.log_type;
              table.ignore_past = rule.ignore_past;
              table.past_unit = rule.past_unit;
              table.event_format = rule.event_format;
              table.event_id = rule.event_id;
              table.alert_if_condition = rule.alert_if_condition;
              table.alert_contain_value = rule.alert_contain_value;
              table.alert_contain_value_match_case = rule.alert_contain_value_match_case;
              table.alert_contain_value_match_whole_word = rule.alert_contain_value_match_whole_word; 
              table.correct_if_condition = rule.correct_if_condition;
              table.correct_contain_value = rule.correct_contain_value;
              table.correct_contain_value_match_case = rule.correct_contain_value_match_case;
              table.correct_contain_value_match_whole_word = rule.correct_contain_value_match_whole_word; 
              table.archive_if_condition = rule.archive_if_condition;
              table.archive_contain_value = rule.archive_contain_value;
              table.archive_contain_value_match_case = rule.archive_contain_value_match_case;
              table.archive_contain_value_match_whole_word = rule.archive_contain_value_match_whole_word; 
              table.advanced_filter = rule.advanced_filter;
              table.correct_advanced_filter = rule.correct_advanced_filter;
              table.archive_advanced_filter = rule.archive_advanced_filter;
              table.ps = rule.ps;
              table.alert_if_more_than = rule.alert_if_more_than;
              table.alert_if_no_event = rule.alert_if_no_event;
              table.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
              table.StartTime = rule.StartTime;
              table.EndTime = rule.EndTime;
              table.save_archive_all = rule.save_archive_all;
              table.save_archive_only = rule.save_archive_only;
              table.repository = rule.repository;
              table.alert_time_option = rule.alert_time_option;
              table.group_index_category = rule.group_index_category;
              table.group_index_keyword = rule.group_index_keyword;
              table.group_regex = rule.group_regex;
              table.group_index_severity = rule.group_index_severity;
              table.group_index_id = rule.group_index_id;
              table.group_index_message = rule.group_index_message;
              table.group_index_source = rule.group_index_source;
              table.group_index_user = rule.group_index_user;

              // A result of zero or less from Add is treated as a failed insert, and no uuid is
              // returned.
              if (PelvatraComplianceAutomator_COPIA.Add<OmegaSDKRuleSQLServerLogTable>(db, table, GetDbAuditUser(auditUser)) <= 0)
                throw new MyUserException("Failed to insert new rule definition");

              // The uuid is read from the entity after Add, so whatever value it holds at that
              // point is what the caller receives.
              return table.uuid;
            }
          }
        }

        /// <summary>
        /// Saves a Microsoft 365 audit log rule using the same lookup, update and insert flow as
        /// the SQL Server method. There is no filter parsing step, so the rule's values reach the
        /// database without a formula check.
        /// </summary>
        private Guid SaveMicrosoft365AuditLogRule(OmegaSDKRuleMicrosoft365AuditLog rule, bool insert, OmegaDbAuditUser auditUser)
        {
          using (GarteTraContext db = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
          {
            OmegaSDKRuleTable ruleTable;
            
            try
            {
              ruleTable = db.GetRuleByName(rule.name);
            }
            catch
            {
              // Only an insert treats a lookup failure as "not found". An update passes the
              // exception on.
              if (!insert)
                throw;
              ruleTable = null;
            }

            if (insert && ruleTable != null)
              throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (ruleTable != null)
            {
              // A rule with this name but another type, such as a network share rule, fails this
              // cast and the update is rejected.
              OmegaSDKRuleMicrosoft365AuditLogTable microsoft365Table = ruleTable as OmegaSDKRuleMicrosoft365AuditLogTable;

              if (microsoft365Table == null)
                throw new MyUserException("Rule type does not match existing record");

              // The callback copies the base fields and then the audit-log specific columns: user,
              // client address, operation, result status, workload and correct event status.
              int count = PelvatraComplianceAutomator_COPIA.Update<GarteTra.Models.OmegaSDKRuleMicrosoft365AuditLogTable, OmegaSDKRuleTable>(db, (ctx, table) => {

                table.AssignOmegaRuleBaseTable(rule);

                table.log_type = rule.log_type;
                table.ignore_past = rule.ignore_past;
                table.past_unit = rule.past_unit;
                table.fina = rule.fina;
                table.event_format = rule.event_format;
                table.user_id = rule.user_id;
                table.client_ip_address = rule.client_ip_address;
                table.operation = rule.operation;
                table.result_status = rule.result_status;
                table.workload = rule.workload;
                table.correct_event_status = rule.correct_event_status;
                table.alert_if_more_than = rule.alert_if_more_than;
                table.alert_if_no_event = rule.alert_if_no_event;
                table.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
                table.StartTime = rule.StartTime;
                table.EndTime = rule.EndTime;
                table.save_archive_only = rule.save_archive_only;
                table.repository = rule.repository;
                table.alert_time_option = rule.alert_time_option;              
              }, m => m.name == rule.name, GetDbAuditUser(auditUser), false);
      
              // An update that touches no row is reported as a failure, not treated as a silent
              // success.
              if (count <= 0)
                throw new MyUserException("Failed to update rule definition");

              return ruleTable.uuid;
            }
            else
            {
              // The new row gets the same assignments as the update callback above, so a column
              // added in one branch has to be added in the other as well.
              OmegaSDKRuleMicrosoft365AuditLogTable table = new OmegaSDKRuleMicrosoft365AuditLogTable { name = rule.name};

              table.AssignOmegaRuleBaseTable(rule);

              table.log_type = rule.log_type;
              table.ignore_past = rule.ignore_past;
              table.past_unit = rule.past_unit;
              table.fina = rule.fina;
              table.event_format = rule.event_format;
              table.user_id = rule.user_id;
              table.client_ip_address = rule.client_ip_address;
              table.operation = rule.operation;
              table.result_status = rule.result_status;
              table.workload = rule.workload;
              table.correct_event_status = rule.correct_event_status;
              table.alert_if_more_than = rule.alert_if_more_than;
              table.alert_if_no_event = rule.alert_if_no_event;
              table.no_alert_if_no_enough_data = rule.no_alert_if_no_enough_data;
              table.StartTime = rule.StartTime;
              table.EndTime = rule.EndTime;
              table.save_archive_only = rule.save_archive_only;
              table.repository = rule.repository;
              table.alert_time_option = rule.alert_time_option;                  
              
              // Add returns a count; zero or less raises "Failed to insert new rule definition".
              if (PelvatraComplianceAutomator_COPIA.Add<OmegaSDKRuleMicrosoft365AuditLogTable>(db, table, GetDbAuditUser(auditUser)) <= 0)
                throw new MyUserException("Failed to insert new rule definition");

              return table.uuid;
            }
          }
        }

        /// <summary>
        /// Saves a Windows network share rule through the same lookup, update and insert flow. This
        /// rule type has no alert or time window columns here, only share matching, change tests,
        /// permission tests and archive settings.
        /// </summary>
        private Guid SaveWindowsNetworkShareRule(OmegaSDKRuleWindowsNetworkShare rule, bool insert, OmegaDbAuditUser auditUser)
        {
          using (GarteTraContext db = PelvatraComplianceAutomator_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
          {
            OmegaSDKRuleTable ruleTable;
            
            try
            {
              ruleTable = db.GetRuleByName(rule.name);
            }
            catch
            {
              // As in the other save methods, only an insert tolerates a failing lookup.
              if (!insert)
                throw;
              ruleTable = null;
            }

            if (insert && ruleTable != null)
              throw new MyUserException("Duplicated rule name '{0}'", rule.name);

            if (ruleTable != null)
            {
              // A stored rule of a different type under this name makes this cast null, and the
              // save stops with a type-mismatch error.
              OmegaSDKRuleWindowsNetworkShareTable wnsTable = ruleTable as OmegaSDKRuleWindowsNetworkShareTable;

              if (wnsTable == null)
                throw new MyUserException("Rule type does not match existing record");

              // The callback writes the share name and comparison options, the new, delete,
              // permission and other-change tests, and the read, write and execute permission
              // tests.
              int count = PelvatraComplianceAutomator_COPIA.Update<GarteTra.Models.OmegaSDKRuleWindowsNetworkShareTable, OmegaSDKRuleTable>(db, (ctx, table) => {
                table.AssignOmegaRuleBaseTable(rule);

                table.share_name = rule.share_name;
                table.share_compare = rule.share_compare;
                table.match_case = rule.match_case;
                table.match_whole_word = rule.match_whole_word;
                table.ignore_admin_shares = rule.ignore_admin_shares;
                table.use_audit_log = rule.use_audit_log;
                table.fina = rule.fina;
                table.fire_individual = rule.fire_individual;
                table.share_test_type = rule.share_test_type;
                table.test_new_share = rule.test_new_share;
                table.test_delete_share = rule.test_delete_share;
                table.test_share_perm_changes = rule.test_share_perm_changes;
                table.test_share_other_changes = rule.test_share_other_changes;
                table.check_perm_objects = rule.check_perm_objects;
                table.test_read_perm = rule.test_read_perm;
                table.test_write_perm = rule.test_write_perm;
                table.test_execute_perm = rule.test_execute_perm;
                table.test_share_status = rule.test_share_status;
                table.ps_remoting = rule.ps_remoting;
                table.save_archive_only = rule.save_archive_only;
                table.repository = rule.repository;
              }, m => m.name == rule.name, GetDbAuditUser(auditUser), false);
      
              // A count of zero or less is raised as a failed update.
              if (count <= 0)
                throw new MyUserException("Failed to update rule definition");

              return ruleTable.uuid;
            }
            else
            {
              // The insert branch repeats the update callback's assignments in the same order.
              OmegaSDKRuleWindowsNetworkShareTable table = new OmegaSDKRuleWindowsNetworkShareTable { name = rule.name};

              table.AssignOmegaRuleBaseTable(rule);

              table.share_name = rule.share_name;
              table.share_compare = rule.share_compare;
              table.match_case = rule.match_case;
              table.match_whole_word = rule.match_whole_word;
              table.ignore_admin_shares = rule.ignore_admin_shares;
              table.use_audit_log = rule.use_audit_log;
              table.fina = rule.fina;
              table.fire_individual = rule.fire_individual;
              table.share_test_type = rule.share_test_type;
              table.test_new_share = rule.test_new_share;
              table.test_delete_share = rule.test_delete_share;
              table.test_share_perm_changes = rule.test_share_perm_changes;
              table.test_share_other_changes = rule.test_share_other_changes;
              table.check_perm_objects = rule.check_perm_objects;
              table.test_read_perm = rule.test_read_perm;
              table.test_write_perm = rule.test_write_perm;
              table.test_execute_perm = rule.test_execute_perm;
              table.test_share_status = rule.test_share_status;
              table.ps_remoting = rule.ps_remoting;
              table.save_archive_only = rule.save_archive_only;
              table.repository = rule.repository;

              // The typed Add is called with the new row and the audit user, and a count of zero
              // or less is rejected.
              if (PelvatraComplianceAutomator_COPIA.Add<OmegaSDKRuleWindowsNetworkShareTable>(db, table, GetDbAuditUser(auditUser)) <= 0)
                throw new MyUserException("Failed to insert new rule definition");

              return table.uuid;
            }
          }
        }
    }
}
