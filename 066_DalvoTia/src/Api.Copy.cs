/*
 * Clones an existing rule definition under a new name and stores the clone as a new record. Copy
 * opens one database context and looks the source rule up by name. It then picks a branch by the
 * source's runtime type: each branch builds a fresh object of that same type, lets
 * CopyOmegaRuleBaseTable carry the shared base fields, and copies the type's own fields one by
 * one. Some branches also rebuild child lists item by item. Every branch ends with the same
 * PelvatraOmega_COPIA.Add call on the shared context, and one check after the branches turns a
 * non-positive result into an error.
 */
using DrareVel;
using BrireVia;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using TellaVo;
using TelbeTia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalvoTia
{
    public partial class Api
    {
        /// <summary>
        /// Returns the uuid the new rule holds after the insert, and reports the source rule's uuid
        /// through old_uuid. Throws MyUserException in three cases: old_name matches no rule, the
        /// source's type has no branch below, or Add returns zero or less. new_name is passed on
        /// unchanged. Nothing here checks it for null, for emptiness or for a clash with an
        /// existing name, so those cases are decided by whatever Add or the database does with
        /// them.
        /// </summary>
        public Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
        {

            // One context serves both the lookup and the insert, so the source object and its copy
            // live in the same context. The using block disposes the context on every exit,
            // including each exception thrown below. GetDbAuditUser is evaluated again for each
            // Add call rather than kept in a local.
            using (TorsaTorContext dbContext = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // A null result is the only not-found signal handled here. The lookup returns the
                // base type, and the chain below recovers the concrete type before any
                // type-specific field can be read.
                OmegaBaselineRuleTable orBase = dbContext.GetRuleByName(old_name);
                if (orBase == null)
                {
                    // The {0} placeholder is filled with old_name, so the message names the rule
                    // that was asked for rather than the new name.
                    throw new MyUserException("Could not find rule definition ({0})", old_name);
                }
                // old_uuid is set right after the lookup and before any branch runs. This meets
                // the out-parameter rule for the single normal return at the end of the method.
                old_uuid = orBase.uuid;
                // rc and new_uuid get values in every branch that does not throw. The compiler
                // relies on this to allow the shared result check and the return after the chain.
                int rc;
                Guid new_uuid;
                // The type tests run in the order written and the first match wins. Because is
                // also matches derived types, a table class derived from one tested earlier would
                // be taken by the earlier branch, and its extra fields would be lost. A new rule
                // type needs its own branch placed before any base type it derives from; otherwise
                // it reaches the Not implemented exception.
                if (orBase is OmegaRuleSLATable)
                {
                    // The object initializer gives the copy its new name before
                    // CopyOmegaRuleBaseTable runs. If that method also wrote name, its value would
                    // replace new_name, so the order of these two steps matters.
                    OmegaRuleSLATable orNew = new OmegaRuleSLATable { name = new_name };
                    // CopyOmegaRuleBaseTable takes the base-class values from the source. The
                    // assignments after the cast copy only the properties this rule type adds on
                    // top of them.
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    // The cast cannot fail because the is test on this branch has already matched
                    // the type. The same holds for the cast in every later branch.
                    OmegaRuleSLATable orData = (OmegaRuleSLATable)orBase;
                    // Only properties named in an assignment here reach the copy. A property of
                    // this table class that is not listed keeps its default value in every copy.
                    // The same applies to each branch below.
                    orNew.timeout = orData.timeout;
                    orNew.retry_wait = orData.retry_wait;
                    orNew.use_snmp = orData.use_snmp;
                    orNew.save_response_time = orData.save_response_time;
                    //Add
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    // new_uuid is read after Add has run, so it holds whatever uuid the entity
                    // carries once Add returns. This method never assigns a uuid itself.
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRulePrinterTable)
                {
                    // Printer rules copy the queue thresholds and then each status flag one for
                    // one. Each assignment writes a separate property, so their order within the
                    // block has no effect.
                    OmegaRulePrinterTable orNew = new OmegaRulePrinterTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRulePrinterTable orData = (OmegaRulePrinterTable)orBase;
                    // queue_length and queue_minute are copied as they stand, with no range check,
                    // so whatever values the source holds are repeated in the copy.
                    orNew.queue_length = orData.queue_length;
                    orNew.queue_minute = orData.queue_minute;
                    orNew.job_blocked = orData.job_blocked;
                    orNew.include_paused_jobs = orData.include_paused_jobs;
                    orNew.printer_error = orData.printer_error;
                    orNew.paper_jam = orData.paper_jam;
                    orNew.out_of_paper = orData.out_of_paper;
                    orNew.paper_problem = orData.paper_problem;
                    orNew.output_bin_full = orData.output_bin_full;
                    orNew.status_not_available = orData.status_not_available;
                    orNew.no_toner = orData.no_toner;
                    orNew.out_of_memory = orData.out_of_memory;
                    orNew.offline = orData.offline;
                    orNew.door_open = orData.door_open;
                    orNew.fina = orData.fina;
                    // Every branch makes the same Add call. The copy is only staged until this
                    // point, and rc is checked once, after the whole chain.
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleAS400StatusTable)
                {
                    // The status rule groups its matching settings per watched item: a condition,
                    // a value, and match_case and match_whole_word flags. Each group is copied in
                    // full so the copy matches text the same way as the source.
                    OmegaRuleAS400StatusTable orNew = new OmegaRuleAS400StatusTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleAS400StatusTable orData = (OmegaRuleAS400StatusTable)orBase;
                    // Each block of four assignments belongs to one group. Leaving out a single
                    // line would make the copy pair one group's condition or value with default
                    // flags.
                    orNew.active_job_condition = orData.active_job_condition;
                    orNew.active_job_name = orData.active_job_name;
                    orNew.active_job_match_case = orData.active_job_match_case;
                    orNew.active_job_match_whole_word = orData.active_job_match_whole_word;
                    orNew.active_job_type = orData.active_job_type;
                    orNew.job_cpu = orData.job_cpu;
                    orNew.active_tcp_stack_condition = orData.active_tcp_stack_condition;
                    orNew.active_tcp_stack = orData.active_tcp_stack;
                    orNew.active_tcp_stack_match_case = orData.active_tcp_stack_match_case;
                    orNew.active_tcp_stack_match_whole_word = orData.active_tcp_stack_match_whole_word;
                    orNew.abnormal_job_queue_condition = orData.abnormal_job_queue_condition;
                    orNew.abnormal_job_queue = orData.abnormal_job_queue;
                    orNew.abnormal_job_queue_match_case = orData.abnormal_job_queue_match_case;
                    orNew.abnormal_job_queue_match_whole_word = orData.abnormal_job_queue_match_whole_word;
                    orNew.output_queue_condition = orData.output_queue_condition;
                    orNew.output_queue = orData.output_queue;
                    orNew.output_queue_match_case = orData.output_queue_match_case;
                    orNew.output_queue_match_whole_word = orData.output_queue_match_whole_word;
                    orNew.subsystem_condition = orData.subsystem_condition;
                    orNew.subsystem = orData.subsystem;
                    orNew.subsystem_match_case = orData.subsystem_match_case;
                    orNew.subsystem_match_whole_word = orData.subsystem_match_whole_word;
                    // max_job_count sits among the group copies but is a standalone value, copied
                    // unchanged.
                    orNew.max_job_count = orData.max_job_count;
                    orNew.job_queue_condition = orData.job_queue_condition;
                    orNew.job_queue = orData.job_queue;
                    orNew.job_queue_match_case = orData.job_queue_match_case;
                    orNew.job_queue_match_whole_word = orData.job_queue_match_whole_word;
                    orNew.config_condition = orData.config_condition;
                    orNew.config = orData.config;
                    orNew.config_match_case = orData.config_match_case;
                    orNew.config_match_whole_word = orData.config_match_whole_word;
                    // The config group carries three more fields than the other groups:
                    // config_type, config_is_not and config_value. All three are copied along with
                    // the usual condition and match flags.
                    orNew.config_type = orData.config_type;
                    orNew.config_is_not = orData.config_is_not;
                    orNew.config_value = orData.config_value;
                    orNew.fire_individual = orData.fire_individual;
                    orNew.fina = orData.fina;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleAS400PerfTable)
                {
                    // The performance variant copies the counter and instance selection first,
                    // then the comparison and threshold fields.
                    OmegaRuleAS400PerfTable orNew = new OmegaRuleAS400PerfTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleAS400PerfTable orData = (OmegaRuleAS400PerfTable)orBase;
                    orNew.counter_name = orData.counter_name;
                    orNew.instance_name = orData.instance_name;
                    orNew.instance_condition = orData.instance_condition;
                    orNew.instance_match_case = orData.instance_match_case;
                    orNew.instance_match_whole_word = orData.instance_match_whole_word;
                    // scale, compare and the two values are copied as they stand. No recalculation
                    // or unit conversion happens here, so the copy judges readings exactly like
                    // the source.
                    orNew.scale = orData.scale;
                    orNew.rule_option = orData.rule_option;
                    orNew.save_prd_only = orData.save_prd_only;
                    orNew.fire_individual = orData.fire_individual;
                    orNew.compare = orData.compare;
                    orNew.value_1 = orData.value_1;
                    orNew.value_2 = orData.value_2;
                    // The five level fields from acceptable_operation to major_overload are copied
                    // independently. Any ordering between them that the source kept is kept in the
                    // copy simply because each value is repeated.
                    orNew.acceptable_operation = orData.acceptable_operation;
                    orNew.approaching_limit = orData.approaching_limit;
                    orNew.at_limit = orData.at_limit;
                    orNew.exceed_limit = orData.exceed_limit;
                    orNew.major_overload = orData.major_overload;
                    orNew.fina = orData.fina;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleAS400TextTable)
                {
                    // The text variant pairs an instance filter, with its own match flags, with a
                    // separate condition and value that have their own match flags. Both sets are
                    // copied.
                    OmegaRuleAS400TextTable orNew = new OmegaRuleAS400TextTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleAS400TextTable orData = (OmegaRuleAS400TextTable)orBase;
                    orNew.object_name = orData.object_name;
                    orNew.instance_name = orData.instance_name;
                    orNew.instance_condition = orData.instance_condition;
                    orNew.instance_match_case = orData.instance_match_case;
                    orNew.instance_match_whole_word = orData.instance_match_whole_word;
                    orNew.condition = orData.condition;
                    orNew.value = orData.value;
                    orNew.match_case = orData.match_case;
                    orNew.match_whole_word = orData.match_whole_word;
                    orNew.fire_individual = orData.fire_individual;
                    orNew.fina = orData.fina;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleAS400MsgQTable)
                {
                    // Message queue rules copy the queue, job and message filters, the text
                    // condition, the past window with its unit, and the severity comparison with
                    // its two values, all unchanged.
                    OmegaRuleAS400MsgQTable orNew = new OmegaRuleAS400MsgQTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleAS400MsgQTable orData = (OmegaRuleAS400MsgQTable)orBase;
                    orNew.queue_name = orData.queue_name;
                    orNew.job_name = orData.job_name;
                    orNew.message_id = orData.message_id;
                    orNew.condition = orData.condition;
                    orNew.value = orData.value;
                    orNew.match_case = orData.match_case;
                    orNew.match_whole_word = orData.match_whole_word;
                    // past and past_unit are copied together without conversion, so the copy keeps
                    // the same window as the source.
                    orNew.past = orData.past;
                    orNew.past_unit = orData.past_unit;
                    orNew.severity_compare = orData.severity_compare;
                    orNew.severity_value_1 = orData.severity_value_1;
                    orNew.severity_value_2 = orData.severity_value_2;
                    orNew.fina = orData.fina;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleWUSTable)
                {
                    // KB, option and the ignore settings are copied as is. ignore_older_than_days
                    // keeps its numeric value unchanged.
                    OmegaRuleWUSTable orNew = new OmegaRuleWUSTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleWUSTable orData = (OmegaRuleWUSTable)orBase;
                    orNew.option = orData.option;
                    orNew.KB = orData.KB;
                    orNew.kb_compare = orData.kb_compare;
                    orNew.match_case = orData.match_case;
                    orNew.match_whole_word = orData.match_whole_word;
                    orNew.ignore_driver = orData.ignore_driver;
                    orNew.ignore_older_than_days = orData.ignore_older_than_days;
                    orNew.ps_remoting = orData.ps_remoting;
                    orNew.include_non_msi = orData.include_non_msi;
                    orNew.repository = orData.repository;
                    orNew.save_prd_only = orData.save_prd_only;
                    orNew.fina = orData.fina;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleRegTable)
                {
                    // This rule type holds two fixed slots, marked by the suffixes _1 and _2. Each
                    // slot has a location, path, type, comparison, two numeric values, a string
                    // value and match flags. Both slots are always copied, even when the source
                    // uses only one, so an unused slot stays unused in the copy.
                    OmegaRuleRegTable orNew = new OmegaRuleRegTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleRegTable orData = (OmegaRuleRegTable)orBase;
                    // logic_and is copied before the slots. As a scalar it does not depend on the
                    // slot values, so its position in the block has no effect.
                    orNew.logic_and = orData.logic_and;
                    orNew.fina = orData.fina;
                    orNew.reg_loc_1 = orData.reg_loc_1;
                    orNew.reg_path_1 = orData.reg_path_1;
                    orNew.reg_type_1 = orData.reg_type_1;
                    orNew.reg_compare_1 = orData.reg_compare_1;
                    orNew.reg_numeric_value_1_1 = orData.reg_numeric_value_1_1;
                    orNew.reg_numeric_value_1_2 = orData.reg_numeric_value_1_2;
                    orNew.reg_string_value_1 = orData.reg_string_value_1;
                    orNew.match_case_1 = orData.match_case_1;
                    orNew.match_whole_word_1 = orData.match_whole_word_1;
                    orNew.reg_loc_2 = orData.reg_loc_2;
                    orNew.reg_path_2 = orData.reg_path_2;
                    orNew.reg_type_2 = orData.reg_type_2;
                    orNew.reg_compare_2 = orData.reg_compare_2;
                    orNew.reg_numeric_value_2_1 = orData.reg_numeric_value_2_1;
                    orNew.reg_numeric_value_2_2 = orData.reg_numeric_value_2_2;
                    orNew.reg_string_value_2 = orData.reg_string_value_2;
                    orNew.match_case_2 = orData.match_case_2;
                    orNew.match_whole_word_2 = orData.match_whole_word_2;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleConnectTable)
                {
                    // The connect variant has the fewest specific fields: the connect setting, the
                    // endpoint and an error-code comparison with two codes.
                    OmegaRuleConnectTable orNew = new OmegaRuleConnectTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleConnectTable orData = (OmegaRuleConnectTable)orBase;
                    orNew.connect = orData.connect;
                    orNew.endpoint = orData.endpoint;
                    orNew.errcode_compare = orData.errcode_compare;
                    orNew.errcode_1 = orData.errcode_1;
                    orNew.errcode_2 = orData.errcode_2;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleFileTable)
                {
                    // File rules copy the location settings first (container, subfolder, object
                    // name and their regex and traversal flags), then the tests on existence,
                    // change, size and object time.
                    OmegaRuleFileTable orNew = new OmegaRuleFileTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleFileTable orData = (OmegaRuleFileTable)orBase;
                    orNew.container = orData.container;
                    orNew.subfolder = orData.subfolder;
                    orNew.subfolder_use_regex = orData.subfolder_use_regex;
                    orNew.subfolder_match_one = orData.subfolder_match_one;
                    orNew.object_name = orData.object_name;
                    orNew.object_name_use_regex = orData.object_name_use_regex;
                    orNew.use_utc = orData.use_utc;
                    orNew.use_yesterday = orData.use_yesterday;
                    orNew.object_is_folder = orData.object_is_folder;
                    orNew.dir_traverse = orData.dir_traverse;
                    orNew.ignore_hidden = orData.ignore_hidden;
                    orNew.latest_only = orData.latest_only;
                    orNew.fire_individual = orData.fire_individual;
                    orNew.save_sla = orData.save_sla;
                    orNew.logic_and = orData.logic_and;
                    orNew.test_exist = orData.test_exist;
                    orNew.test_object_changed = orData.test_object_changed;
                    orNew.or_test_object_changed = orData.or_test_object_changed;
                    // changed_minutes, the size values with size_unit, and the object_time day,
                    // hour and minute fields are copied raw. For example, a source with
                    // object_time_days 1 and object_time_hours 2 keeps exactly those two numbers
                    // rather than a combined total.
                    orNew.changed_minutes = orData.changed_minutes;
                    orNew.test_changed_use_content = orData.test_changed_use_content;
                    orNew.test_object_size = orData.test_object_size;
                    orNew.size_unit = orData.size_unit;
                    orNew.size_compare = orData.size_compare;
                    orNew.size_value_1 = orData.size_value_1;
                    orNew.size_value_2 = orData.size_value_2;
                    orNew.test_object_time = orData.test_object_time;
                    orNew.object_time_compare = orData.object_time_compare;
                    orNew.object_time_days = orData.object_time_days;
                    orNew.object_time_hours = orData.object_time_hours;
                    orNew.object_time_minutes = orData.object_time_minutes;
                    orNew.save_since_create_time = orData.save_since_create_time;
                    orNew.save_prd_only = orData.save_prd_only;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleCommandTable)
                {
                    // Command rules copy the command and its parameters, the exit-code and text
                    // conditions, the group comparison with its two values, and the script and
                    // advanced_filter strings.
                    OmegaRuleCommandTable orNew = new OmegaRuleCommandTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleCommandTable orData = (OmegaRuleCommandTable)orBase;
                    orNew.command = orData.command;
                    orNew.parameters = orData.parameters;
                    orNew.use_ps_remoting = orData.use_ps_remoting;
                    orNew.timeout = orData.timeout;
                    orNew.fina = orData.fina;
                    orNew.exitcode = orData.exitcode;
                    orNew.condition = orData.condition;
                    orNew.value = orData.value;
                    orNew.logic_and = orData.logic_and;
                    orNew.match_case = orData.match_case;
                    orNew.match_whole_word = orData.match_whole_word;
                    // The group fields travel as one set: group, group_compare and its two values
                    // are copied together so the comparison stays complete in the copy.
                    orNew.group = orData.group;
                    orNew.group_compare = orData.group_compare;
                    orNew.group_value_1 = orData.group_value_1;
                    orNew.group_value_2 = orData.group_value_2;
                    orNew.perf_value = orData.perf_value;
                    orNew.save_prd_only = orData.save_prd_only;
                    orNew.save_sla = orData.save_sla;
                    orNew.exclude = orData.exclude;
                    orNew.script = orData.script;
                    orNew.advanced_filter = orData.advanced_filter;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleSSLCertTable)
                {
                    // Certificate rules copy the location and name filters, the subject and issuer
                    // conditions, the untrusted, expired and expiring checks, and the SSLMode,
                    // service and port settings.
                    OmegaRuleSSLCertTable orNew = new OmegaRuleSSLCertTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleSSLCertTable orData = (OmegaRuleSSLCertTable)orBase;
                    orNew.location = orData.location;
                    orNew.container = orData.container;
                    orNew.subfolder = orData.subfolder;
                    orNew.subfolder_match_one = orData.subfolder_match_one;
                    orNew.subfolder_use_regex = orData.subfolder_use_regex;
                    orNew.object_name = orData.object_name;
                    orNew.object_name_use_regex = orData.object_name_use_regex;
                    // pfx_pass is copied as stored, in whatever form the source holds it. No
                    // transformation happens here.
                    orNew.pfx_pass = orData.pfx_pass;
                    orNew.dir_traverse = orData.dir_traverse;
                    orNew.not_use_ps = orData.not_use_ps;
                    orNew.include_current_user = orData.include_current_user;
                    orNew.subject_condition = orData.subject_condition;
                    orNew.subject_value = orData.subject_value;
                    orNew.subject_match_case = orData.subject_match_case;
                    orNew.subject_match_whole_word = orData.subject_match_whole_word;
                    orNew.issuer_condition = orData.issuer_condition;
                    orNew.issuer_value = orData.issuer_value;
                    orNew.untrusted = orData.untrusted;
                    orNew.expired = orData.expired;
                    orNew.expiring = orData.expiring;
                    orNew.SSLMode = orData.SSLMode;
                    orNew.service = orData.service;
                    orNew.port = orData.port;
                    orNew.fina = orData.fina;
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleDownTable)
                {
                    // Down rules copy their scalar probe settings first and then rebuild two child
                    // lists. All of this is attached to the new object before the single Add
                    // below.
                    OmegaRuleDownTable orNew = new OmegaRuleDownTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleDownTable orData = (OmegaRuleDownTable)orBase;
                    orNew.option = orData.option;
                    orNew.use_snmp = orData.use_snmp;
                    orNew.exist_file_path = orData.exist_file_path;
                    orNew.save_response_time = orData.save_response_time;
                    orNew.rpc_packet_privacy = orData.rpc_packet_privacy;
                    orNew.ping_first = orData.ping_first;
                    orNew.double_check = orData.double_check;
                    orNew.final_method = orData.final_method;
                    orNew.final_unc_path = orData.final_unc_path;
                    orNew.api_timeout = orData.api_timeout;
                    orNew.api_retry = orData.api_retry;
                    orNew.ignore_error_codes = orData.ignore_error_codes;
                    // The ping_blast values are copied unchanged as a set: count, buffer size,
                    // ttl, loss and latency.
                    orNew.ping_blast_count = orData.ping_blast_count;
                    orNew.ping_blast_buffer_size = orData.ping_blast_buffer_size;
                    orNew.ping_blast_ttl = orData.ping_blast_ttl;
                    orNew.ping_blast_loss = orData.ping_blast_loss;
                    orNew.ping_blast_latency = orData.ping_blast_latency;
                    orNew.tcp_port = orData.tcp_port;
                    orNew.ssl = orData.ssl;
                    orNew.query_hardware = orData.query_hardware;
                    orNew.query_hardware_hours = orData.query_hardware_hours;
                    // A null list on the source leaves the copy's list as the constructor set it,
                    // while an empty list gives the copy a new, empty list. This check keeps those
                    // two cases apart.
                    if (orData.omegaruledownscripts != null)
                    {
                        // A new list and new child objects are built instead of reusing the
                        // source's, so the copy never shares child instances with the original
                        // rule. Only the content fields are set; any other properties of each
                        // child keep their defaults.
                        orNew.omegaruledownscripts = new List<OmegaRuleDownScriptTable>();
                        // No sorting is applied to the scripts, unlike the service, process and
                        // counter lists further down. They are added in the order the source
                        // enumerates them, and each rank value is copied unchanged.
                        foreach (var rdown in orData.omegaruledownscripts)
                        {
                            OmegaRuleDownScriptTable scriptT = new OmegaRuleDownScriptTable();
                            scriptT.rank = rdown.rank;
                            scriptT.send = rdown.send;
                            scriptT.keywords = rdown.keywords;
                            scriptT.match_case = rdown.match_case;
                            scriptT.use_regexp = rdown.use_regexp;
                            scriptT.end_with_newline = rdown.end_with_newline;
                            orNew.omegaruledownscripts.Add(scriptT);
                        }
                    }
                    // The cascade logic list follows the same null rule as the script list. A
                    // source with no list leaves the copy's property untouched.
                    if (orData.omegaruledowncascadelogics != null)
                    {
                        orNew.omegaruledowncascadelogics = new List<OmegaRuleDownCascadeLogicTable>();
                        foreach (var rdownconde in orData.omegaruledowncascadelogics)
                        {
                            // The name scriptT is used again here for a different type. Each
                            // loop's variable is scoped to its own block, so the two do not
                            // collide.
                            OmegaRuleDownCascadeLogicTable scriptT = new OmegaRuleDownCascadeLogicTable();
                            scriptT.rank = rdownconde.rank;
                            scriptT.option = rdownconde.option;
                            scriptT.parameters = rdownconde.parameters;
                            scriptT.success = rdownconde.success;
                            scriptT.failure = rdownconde.failure;
                            orNew.omegaruledowncascadelogics.Add(scriptT);
                        }
                    }

                    // One Add stores the down rule together with both rebuilt child lists.
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleServiceTable)
                {
                    // Service rules copy one flag for each service state, then the method,
                    // auto-start checks, action and ignore options, and finally the per-service
                    // list.
                    OmegaRuleServiceTable orNew = new OmegaRuleServiceTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleServiceTable orData = (OmegaRuleServiceTable)orBase;
                    orNew.stalled = orData.stalled;
                    orNew.installed = orData.installed;
                    orNew.not_installed = orData.not_installed;
                    orNew.running = orData.running;
                    orNew.stopped = orData.stopped;
                    orNew.paused = orData.paused;
                    orNew.start_pending = orData.start_pending;
                    orNew.stop_pending = orData.stop_pending;
                    orNew.continue_pending = orData.continue_pending;
                    orNew.pause_pending = orData.pause_pending;
                    orNew.method = orData.method;
                    orNew.check_auto_start = orData.check_auto_start;
                    orNew.auto_name_pattern = orData.auto_name_pattern;
                    orNew.auto_name_use_regexp = orData.auto_name_use_regexp;
                    orNew.action = orData.action;
                    orNew.fire_even_corrected = orData.fire_even_corrected;
                    orNew.fire_individual = orData.fire_individual;
                    orNew.fina = orData.fina;
                    orNew.ignore_disabled = orData.ignore_disabled;
                    orNew.ignore_delay_start = orData.ignore_delay_start;
                    // As elsewhere, a null service list on the source is left alone rather than
                    // replaced by an empty one.
                    if (orData.omegaruleoneservices != null)
                    {
                        orNew.omegaruleoneservices = new List<OmegaRuleOneServiceTable>();
                        // Services are added in display_name order. For example, a source listing
                        // B, A, C is added to the copy as A, B, C. OrderBy is stable, so entries
                        // with equal display names keep their original relative order, and ToList
                        // builds the sorted list before the loop starts.
                        foreach (var one in orData.omegaruleoneservices.OrderBy(m => m.display_name).ToList())
                        {
                            // Each service entry is a new object carrying only display_name,
                            // service_name and the regexp and macro flags.
                            orNew.omegaruleoneservices.Add(new OmegaRuleOneServiceTable
                            {
                                display_name = one.display_name,
                                service_name = one.service_name,
                                use_regexp = one.use_regexp,
                                use_macro = one.use_macro
                            });
                        }
                    }
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleProcTable)
                {
                    // Process rules copy the stopped flag, the op comparison with its two values,
                    // and the method, then rebuild the per-process list.
                    OmegaRuleProcTable orNew = new OmegaRuleProcTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleProcTable orData = (OmegaRuleProcTable)orBase;
                    orNew.stopped = orData.stopped;
                    orNew.op = orData.op;
                    orNew.value_1 = orData.value_1;
                    orNew.value_2 = orData.value_2;
                    orNew.method = orData.method;
                    orNew.fire_individual = orData.fire_individual;
                    orNew.fina = orData.fina;
                    if (orData.omegaruleoneprocs != null)
                    {
                        orNew.omegaruleoneprocs = new List<OmegaRuleOneProcTable>();
                        // Processes are added sorted by name, with ties kept in their source
                        // order. For example, entries named svc, app, app are added as app, app,
                        // svc.
                        foreach (var one in orData.omegaruleoneprocs.OrderBy(m => m.name).ToList())
                        {
                            orNew.omegaruleoneprocs.Add(new OmegaRuleOneProcTable
                            {
                                name = one.name,
                                parameter = one.parameter,
                                use_regexp = one.use_regexp,
                                use_macro = one.use_macro
                            });
                        }
                    }
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRulePerfTable)
                {
                    // Performance rules copy the main counter setup, the comparison and level
                    // fields, the subrule settings and the volume label filter, then rebuild the
                    // counter list.
                    OmegaRulePerfTable orNew = new OmegaRulePerfTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRulePerfTable orData = (OmegaRulePerfTable)orBase;
                    orNew.rule_option = orData.rule_option;
                    orNew.method = orData.method;
                    orNew.perf_object = orData.perf_object;
                    orNew.perf_counter = orData.perf_counter;
                    orNew.perf_instance_include = orData.perf_instance_include;
                    orNew.perf_instance = orData.perf_instance;
                    orNew.instance_use_regexp = orData.instance_use_regexp;
                    orNew.algorithm = orData.algorithm;
                    orNew.calculation = orData.calculation;
                    orNew.delta_interval = orData.delta_interval;
                    orNew.scale = orData.scale;
                    orNew.compare = orData.compare;
                    orNew.value_1 = orData.value_1;
                    orNew.value_2 = orData.value_2;
                    orNew.acceptable_operation = orData.acceptable_operation;
                    orNew.approaching_limit = orData.approaching_limit;
                    orNew.at_limit = orData.at_limit;
                    orNew.exceed_limit = orData.exceed_limit;
                    orNew.major_overload = orData.major_overload;
                    orNew.continue_check = orData.continue_check;
                    // subrule_logic is copied alongside the list rebuilt below. It is a plain
                    // value, so the copy combines its subrules the same way the source does.
                    orNew.subrule_logic = orData.subrule_logic;
                    orNew.fire_individual = orData.fire_individual;
                    orNew.fina = orData.fina;
                    orNew.match_instance = orData.match_instance;
                    orNew.save_prd_only = orData.save_prd_only;
                    orNew.volume_label_condition = orData.volume_label_condition;
                    orNew.volume_label_value = orData.volume_label_value;
                    orNew.volume_label_match_case = orData.volume_label_match_case;
                    orNew.volume_label_match_whole_word = orData.volume_label_match_whole_word;
                    // A null counter list on the source stays unset on the copy, as with the other
                    // child lists.
                    if (orData.omegaruleonecounters != null)
                    {
                        orNew.omegaruleonecounters = new List<OmegaRuleOneCounterTable>();
                        // Counters are added in rank order: ranks 3, 1, 2 are added as 1, 2, 3.
                        // The rank values themselves are copied unchanged, so any gaps or repeats
                        // in the source remain in the copy.
                        foreach (var one in orData.omegaruleonecounters.OrderBy(m => m.rank).ToList())
                        {
                            // Each counter repeats every field of its own comparison, such as
                            // formula, scale, compare and var_name. Each sub-counter is therefore
                            // independent of the parent's values.
                            orNew.omegaruleonecounters.Add(new OmegaRuleOneCounterTable
                            {
                                rank = one.rank,
                                subrule_type = one.subrule_type,
                                formula = one.formula,
                                perf_object = one.perf_object,
                                perf_counter = one.perf_counter,
                                perf_instance_include = one.perf_instance_include,
                                perf_instance = one.perf_instance,
                                instance_use_regexp = one.instance_use_regexp,
                                algorithm = one.algorithm,
                                calculation = one.calculation,
                                delta_interval = one.delta_interval,
                                scale = one.scale,
                                compare = one.compare,
                                value_1 = one.value_1,
                                value_2 = one.value_2,
                                var_name = one.var_name,
                            });
                        }
                    }
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRulePSTable)
                {
                    // Script rules copy the timeout, the broken_if_timeout flag and the script
                    // text, then rebuild their parameter list.
                    OmegaRulePSTable orNew = new OmegaRulePSTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRulePSTable orData = (OmegaRulePSTable)orBase;
                    orNew.timeout = orData.timeout;
                    orNew.broken_if_timeout = orData.broken_if_timeout;
                    orNew.script = orData.script;
                    if (orData.omegarulepsparams != null)
                    {
                        orNew.omegarulepsparams = new List<OmegaRulePSParamTable>();
                        // Parameters are copied in the order the source enumerates them, with no
                        // sorting. Each one keeps its name, value and type.
                        foreach (var _p in orData.omegarulepsparams)
                        {
                            OmegaRulePSParamTable psP = new OmegaRulePSParamTable();
                            psP.name = _p.name;
                            psP.value = _p.value;
                            psP.type = _p.type;
                            orNew.omegarulepsparams.Add(psP);
                        }
                    }
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleWMITable)
                {
                    // The WMI branch has the same shape as the script branch: timeout,
                    // broken_if_timeout, script and an unsorted parameter list with name, value
                    // and type.
                    OmegaRuleWMITable orNew = new OmegaRuleWMITable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleWMITable orData = (OmegaRuleWMITable)orBase;
                    orNew.timeout = orData.timeout;
                    orNew.broken_if_timeout = orData.broken_if_timeout;
                    orNew.script = orData.script;
                    if (orData.omegarulewmiparams != null)
                    {
                        orNew.omegarulewmiparams = new List<OmegaRuleWMIParamTable>();
                        foreach (var _p in orData.omegarulewmiparams)
                        {
                            OmegaRuleWMIParamTable psP = new OmegaRuleWMIParamTable();
                            psP.name = _p.name;
                            psP.value = _p.value;
                            psP.type = _p.type;
                            orNew.omegarulewmiparams.Add(psP);
                        }
                    }
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else if (orBase is OmegaRuleUnixTable)
                {
                    // Unix rules copy the category, timeout, retry, fina, sla_instance and script,
                    // followed by a parameter list built the same way as the script and WMI lists.
                    OmegaRuleUnixTable orNew = new OmegaRuleUnixTable { name = new_name };
                    orNew.CopyOmegaRuleBaseTable(orBase);
                    OmegaRuleUnixTable orData = (OmegaRuleUnixTable)orBase;
                    orNew.category = orData.category;
                    orNew.timeout = orData.timeout;
                    orNew.retry = orData.retry;
                    orNew.fina = orData.fina;
                    orNew.sla_instance = orData.sla_instance;
                    orNew.script = orData.script;
                    // A null parameter list stays unset on the copy, while an empty one becomes a
                    // new empty list.
                    if (orData.omegaruleunixparams != null)
                    {
                        orNew.omegaruleunixparams = new List<OmegaRuleUnixParamTable>();
                        foreach (var _p in orData.omegaruleunixparams)
                        {
                            OmegaRuleUnixParamTable psP = new OmegaRuleUnixParamTable();
                            psP.name = _p.name;
                            psP.value = _p.value;
                            psP.type = _p.type;
                            orNew.omegaruleunixparams.Add(psP);
                        }
                    }
                    rc = PelvatraOmega_COPIA.Add(dbContext, orNew, GetDbAuditUser(auditUser));
                    new_uuid = orNew.uuid;
                }
                else
                {
                    // Reached when the source's type matches none of the branches above. No Add
                    // has run at this point, so nothing has been staged for insertion, and the
                    // using block still disposes the context.
                    throw new MyUserException("Not implemented");
                }
                // rc is whatever value Add returns. Zero or a negative number is treated as
                // failure, and any positive number passes, not only 1.
                if (rc <= 0)
                {
                    throw new MyUserException("Failed to insert record");
                }
                // Returns the uuid captured in the matching branch right after its Add call.
                // old_uuid was already set before the branches ran.
                return new_uuid;
            }
        }
    }
}
