/*
 * Turns one stored rule row, a subclass of OmegaBaselineRuleTable, into the matching
 * OmegaBaselineRule object, which the Api hands back as an OmegaRuleBase. TranslateDbObject picks
 * a branch by the row's runtime type. Each branch creates a new result, lets
 * AssignOmegaRuleBaseData fill the shared part, copies the type's own fields one by one, rebuilds
 * any child rows as sorted lists, and attaches a new list of supported node type names. The method
 * reads only its argument and its locals, so calls share no state and may come in any order. A row
 * of a type with no branch, or a null row, ends in MyUserException.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using ObnoLia;
using TorsaTor.Models;
using TellaVo;
using TelbeTia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DalvoTia
{
    public partial class Api
    {
        /// <summary>
        /// Translates a single row and returns the base type, so the caller must test or cast the
        /// result to reach the type-specific fields. For example, an OmegaRulePrinterTable row
        /// comes back as an OmegaBaselineRulePrinter whose supported_node_types holds only
        /// "printer_queue".
        /// </summary>
        public OmegaRuleBase TranslateDbObject(OmegaBaselineRuleTable rule)
        {
            // The branches are tried from top to bottom and the first type test that passes wins.
            // A row whose class derives from a type tested higher up would take that earlier
            // branch, so a branch for a derived table type has to sit above its base type's
            // branch. A null row fails every is test and reaches the final throw.
            if (rule is OmegaRuleSLATable)
            {
                OmegaBaselineRuleSLA resRule = new OmegaBaselineRuleSLA();
                // Every branch calls AssignOmegaRuleBaseData before any type-specific assignment.
                // If that call sets a property that the branch also sets, the branch's later value
                // is the one kept.
                resRule.AssignOmegaRuleBaseData(rule);
                // The as cast cannot yield null here, because the is test on the same variable has
                // just passed.
                OmegaRuleSLATable slaRule = rule as OmegaRuleSLATable;
                // SLA fields are copied as they are. No range or null check is made on timeout or
                // retry_wait, so whatever the row holds reaches the result.
                resRule.timeout = slaRule.timeout;
                resRule.retry_wait = slaRule.retry_wait;
                resRule.use_snmp = slaRule.use_snmp;
                resRule.save_response_time = slaRule.save_response_time;
                // Each call builds a new list, so a caller that edits supported_node_types on one
                // result does not change the list on any other result. This list is the Command
                // and SSLCert list plus "link".
                resRule.supported_node_types = new List<string> { "windows", "unix", "ip", "as400", "xenserver", "esx", "internet_object", "link"};
                return resRule;
            }
            else if (rule is OmegaRulePrinterTable)
            {
                // Printer rows map one to one onto the printer result: the queue thresholds and
                // each status flag are copied under the same name.
                OmegaBaselineRulePrinter resRule = new OmegaBaselineRulePrinter();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRulePrinterTable printerRule = rule as OmegaRulePrinterTable;
                resRule.queue_length = printerRule.queue_length;
                resRule.queue_minute = printerRule.queue_minute;
                resRule.job_blocked = printerRule.job_blocked;
                resRule.include_paused_jobs = printerRule.include_paused_jobs;
                resRule.printer_error = printerRule.printer_error;
                resRule.paper_jam = printerRule.paper_jam;
                resRule.out_of_paper = printerRule.out_of_paper;
                resRule.paper_problem = printerRule.paper_problem;
                resRule.output_bin_full = printerRule.output_bin_full;
                resRule.status_not_available = printerRule.status_not_available;
                resRule.no_toner = printerRule.no_toner;
                resRule.out_of_memory = printerRule.out_of_memory;
                resRule.offline = printerRule.offline;
                resRule.door_open = printerRule.door_open;
                resRule.fina = printerRule.fina;
                // Printer rules declare support for the "printer_queue" node type alone.
                resRule.supported_node_types = new List<string> { "printer_queue" };
                return resRule;
            }
            else if (rule is OmegaRuleAS400StatusTable)
            {
                // The four AS400 branches (status, performance, text and message queue) each mark
                // their result as usable on "as400" nodes only.
                OmegaBaselineRuleAS400Status resRule = new OmegaBaselineRuleAS400Status();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleAS400StatusTable omegaRule = rule as OmegaRuleAS400StatusTable;
                // Each AS400 status check is copied as a group of condition, value and match
                // flags. The groups are copied unconditionally, so the result mirrors the row
                // field for field even for checks whose condition is not set.
                resRule.active_job_condition = omegaRule.active_job_condition;
                resRule.active_job_name = omegaRule.active_job_name;
                resRule.active_job_match_case = omegaRule.active_job_match_case;
                resRule.active_job_match_whole_word = omegaRule.active_job_match_whole_word;
                resRule.active_job_type = omegaRule.active_job_type;
                resRule.job_cpu = omegaRule.job_cpu;
                resRule.active_tcp_stack_condition = omegaRule.active_tcp_stack_condition;
                resRule.active_tcp_stack = omegaRule.active_tcp_stack;
                resRule.active_tcp_stack_match_case = omegaRule.active_tcp_stack_match_case;
                resRule.active_tcp_stack_match_whole_word = omegaRule.active_tcp_stack_match_whole_word;
                resRule.abnormal_job_queue_condition = omegaRule.abnormal_job_queue_condition;
                resRule.abnormal_job_queue = omegaRule.abnormal_job_queue;
                resRule.abnormal_job_queue_match_case = omegaRule.abnormal_job_queue_match_case;
                resRule.abnormal_job_queue_match_whole_word = omegaRule.abnormal_job_queue_match_whole_word;
                resRule.output_queue_condition = omegaRule.output_queue_condition;
                resRule.output_queue = omegaRule.output_queue;
                resRule.output_queue_match_case = omegaRule.output_queue_match_case;
                resRule.output_queue_match_whole_word = omegaRule.output_queue_match_whole_word;
                resRule.subsystem_condition = omegaRule.subsystem_condition;
                resRule.subsystem = omegaRule.subsystem;
                resRule.subsystem_match_case = omegaRule.subsystem_match_case;
                resRule.subsystem_match_whole_word = omegaRule.subsystem_match_whole_word;
                resRule.max_job_count = omegaRule.max_job_count;
                resRule.job_queue_condition = omegaRule.job_queue_condition;
                resRule.job_queue = omegaRule.job_queue;
                resRule.job_queue_match_case = omegaRule.job_queue_match_case;
                resRule.job_queue_match_whole_word = omegaRule.job_queue_match_whole_word;
                resRule.config_condition = omegaRule.config_condition;
                resRule.config = omegaRule.config;
                resRule.config_match_case = omegaRule.config_match_case;
                resRule.config_match_whole_word = omegaRule.config_match_whole_word;
                resRule.config_type = omegaRule.config_type;
                resRule.config_is_not = omegaRule.config_is_not;
                resRule.config_value = omegaRule.config_value;
                resRule.fina = omegaRule.fina;
                resRule.fire_individual = omegaRule.fire_individual;
                resRule.supported_node_types = new List<string> { "as400" };
                return resRule;
            }
            else if (rule is OmegaRuleAS400PerfTable)
            {
                OmegaBaselineRuleAS400Perf resRule = new OmegaBaselineRuleAS400Perf();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleAS400PerfTable omegaRule = rule as OmegaRuleAS400PerfTable;
                // Performance fields pair a counter and an instance filter with compare, value_1
                // and value_2, followed by the five level fields from acceptable_operation to
                // major_overload. All of them are copied without conversion.
                resRule.counter_name = omegaRule.counter_name;
                resRule.instance_name = omegaRule.instance_name;
                resRule.instance_condition = omegaRule.instance_condition;
                resRule.instance_match_case = omegaRule.instance_match_case;
                resRule.instance_match_whole_word = omegaRule.instance_match_whole_word;
                resRule.scale = omegaRule.scale;
                resRule.rule_option = omegaRule.rule_option;
                resRule.save_prd_only = omegaRule.save_prd_only;
                resRule.fire_individual = omegaRule.fire_individual;
                resRule.compare = omegaRule.compare;
                resRule.value_1 = omegaRule.value_1;
                resRule.value_2 = omegaRule.value_2;
                resRule.acceptable_operation = omegaRule.acceptable_operation;
                resRule.approaching_limit = omegaRule.approaching_limit;
                resRule.at_limit = omegaRule.at_limit;
                resRule.exceed_limit = omegaRule.exceed_limit;
                resRule.major_overload = omegaRule.major_overload;
                resRule.fina = omegaRule.fina;
                resRule.supported_node_types = new List<string> { "as400" };
                return resRule;
            }
            else if (rule is OmegaRuleAS400TextTable)
            {
                // Text rows carry two separate groups of match settings, one prefixed instance_
                // and one unprefixed. Each setting is copied to the result field of the same name.
                OmegaBaselineRuleAS400Text resRule = new OmegaBaselineRuleAS400Text();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleAS400TextTable omegaRule = rule as OmegaRuleAS400TextTable;
                resRule.object_name = omegaRule.object_name;
                resRule.instance_name = omegaRule.instance_name;
                resRule.instance_condition = omegaRule.instance_condition;
                resRule.instance_match_case = omegaRule.instance_match_case;
                resRule.instance_match_whole_word = omegaRule.instance_match_whole_word;
                resRule.condition = omegaRule.condition;
                resRule.value = omegaRule.value;
                resRule.match_case = omegaRule.match_case;
                resRule.match_whole_word = omegaRule.match_whole_word;
                resRule.fina = omegaRule.fina;
                resRule.fire_individual = omegaRule.fire_individual;
                resRule.supported_node_types = new List<string> { "as400" };
                return resRule;
            }
            else if (rule is OmegaRuleAS400MsgQTable)
            {
                // Message queue rows add past with past_unit and a severity comparison with two
                // values. These are copied without any check that the unit or the two values are
                // consistent.
                OmegaBaselineRuleAS400MsgQ resRule = new OmegaBaselineRuleAS400MsgQ();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleAS400MsgQTable omegaRule = rule as OmegaRuleAS400MsgQTable;
                resRule.queue_name = omegaRule.queue_name;
                resRule.job_name = omegaRule.job_name;
                resRule.message_id = omegaRule.message_id;
                resRule.condition = omegaRule.condition;
                resRule.value = omegaRule.value;
                resRule.match_case = omegaRule.match_case;
                resRule.match_whole_word = omegaRule.match_whole_word;
                resRule.past = omegaRule.past;
                resRule.past_unit = omegaRule.past_unit;
                resRule.severity_compare = omegaRule.severity_compare;
                resRule.severity_value_1 = omegaRule.severity_value_1;
                resRule.severity_value_2 = omegaRule.severity_value_2;
                resRule.fina = omegaRule.fina;
                resRule.supported_node_types = new List<string> { "as400" };
                return resRule;
            }
            else if (rule is OmegaRuleWUSTable)
            {
                // WUS rows copy the KB filter with its comparison and match flags, plus the filter
                // switches. ignore_older_than_days is passed on as stored, with no range check.
                OmegaBaselineRuleWUS resRule = new OmegaBaselineRuleWUS();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleWUSTable wuRule = rule as OmegaRuleWUSTable;
                resRule.option = wuRule.option;
                resRule.KB = wuRule.KB;
                resRule.kb_compare = wuRule.kb_compare;
                resRule.match_case = wuRule.match_case;
                resRule.match_whole_word = wuRule.match_whole_word;
                resRule.ignore_driver = wuRule.ignore_driver;
                resRule.ignore_older_than_days = wuRule.ignore_older_than_days;
                resRule.ps_remoting = wuRule.ps_remoting;
                resRule.include_non_msi = wuRule.include_non_msi;
                resRule.repository = wuRule.repository;
                resRule.save_prd_only = wuRule.save_prd_only;
                resRule.fina = wuRule.fina;
                resRule.supported_node_types = new List<string> { "windows" };
                return resRule;
            }
            else if (rule is OmegaRuleRegTable)
            {
                // Reg rows are stored flat, with the suffixes _1 and _2, while the result nests
                // two sub-objects, reg_1 and reg_2. This branch moves each suffixed column into
                // the matching sub-object. logic_and is copied beside the two sub-objects
                // unchanged.
                OmegaBaselineRuleReg resRule = new OmegaBaselineRuleReg();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleRegTable regRule = rule as OmegaRuleRegTable;
                resRule.logic_and = regRule.logic_and;
                resRule.fina = regRule.fina;
                // These assignments write into reg_1 and reg_2 on the new result rather than
                // creating them. They depend on the OmegaBaselineRuleReg constructor leaving both
                // non-null; otherwise a NullReferenceException is thrown here. As an example of
                // the renaming, reg_numeric_value_1_2 becomes reg_1.numeric_value_2, and
                // match_case_2 becomes reg_2.match_case.
                resRule.reg_1.loc = regRule.reg_loc_1;
                resRule.reg_1.path = regRule.reg_path_1;
                resRule.reg_1.type = regRule.reg_type_1;
                resRule.reg_1.compare = regRule.reg_compare_1;
                resRule.reg_1.numeric_value_1 = regRule.reg_numeric_value_1_1;
                resRule.reg_1.numeric_value_2 = regRule.reg_numeric_value_1_2;
                resRule.reg_1.string_value = regRule.reg_string_value_1;
                resRule.reg_1.match_case = regRule.match_case_1;
                resRule.reg_1.match_whole_word = regRule.match_whole_word_1;
                // The second check uses the same field mapping as the first and is copied even
                // when its columns are empty.
                resRule.reg_2.loc = regRule.reg_loc_2;
                resRule.reg_2.path = regRule.reg_path_2;
                resRule.reg_2.type = regRule.reg_type_2;
                resRule.reg_2.compare = regRule.reg_compare_2;
                resRule.reg_2.numeric_value_1 = regRule.reg_numeric_value_2_1;
                resRule.reg_2.numeric_value_2 = regRule.reg_numeric_value_2_2;
                resRule.reg_2.string_value = regRule.reg_string_value_2;
                resRule.reg_2.match_case = regRule.match_case_2;
                resRule.reg_2.match_whole_word = regRule.match_whole_word_2;
                resRule.supported_node_types = new List<string> { "windows" };
                return resRule;
            }
            else if (rule is OmegaRuleConnectTable)
            {
                // Connect rows copy the connect setting, the endpoint and an error code comparison
                // with two values. The rule is declared for "windows" nodes only.
                OmegaBaselineRuleConnect resRule = new OmegaBaselineRuleConnect();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleConnectTable connectRule = rule as OmegaRuleConnectTable;
                resRule.connect = connectRule.connect;
                resRule.endpoint = connectRule.endpoint;
                resRule.errcode_compare = connectRule.errcode_compare;
                resRule.errcode_1 = connectRule.errcode_1;
                resRule.errcode_2 = connectRule.errcode_2;
                resRule.supported_node_types = new List<string> { "windows" };
                return resRule;
            }
            else if (rule is OmegaRuleFileTable)
            {
                // File rows carry separate test groups (exist, object changed, object size, object
                // time), each with its own switch. Every field is copied whatever the switches
                // say, so disabled tests keep their stored values in the result.
                OmegaBaselineRuleFile resRule = new OmegaBaselineRuleFile();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleFileTable fileRule = rule as OmegaRuleFileTable;
                resRule.container = fileRule.container;
                resRule.subfolder = fileRule.subfolder;
                resRule.subfolder_use_regex = fileRule.subfolder_use_regex;
                resRule.subfolder_match_one = fileRule.subfolder_match_one;
                resRule.object_name = fileRule.object_name;
                resRule.object_name_use_regex = fileRule.object_name_use_regex;
                resRule.use_utc = fileRule.use_utc;
                resRule.use_yesterday = fileRule.use_yesterday;
                resRule.object_is_folder = fileRule.object_is_folder;
                resRule.dir_traverse = fileRule.dir_traverse;
                resRule.ignore_hidden = fileRule.ignore_hidden;
                resRule.latest_only = fileRule.latest_only;
                resRule.fire_individual = fileRule.fire_individual;
                resRule.save_sla = fileRule.save_sla;
                resRule.logic_and = fileRule.logic_and;
                resRule.test_exist = fileRule.test_exist;
                resRule.test_object_changed = fileRule.test_object_changed;
                resRule.or_test_object_changed = fileRule.or_test_object_changed;
                // changed_minutes and the object_time days, hours and minutes are copied as
                // separate numbers; nothing here combines them into one span.
                resRule.changed_minutes = fileRule.changed_minutes;
                resRule.test_changed_use_content = fileRule.test_changed_use_content;
                resRule.test_object_size = fileRule.test_object_size;
                resRule.size_unit = fileRule.size_unit;
                resRule.size_compare = fileRule.size_compare;
                resRule.size_value_1 = fileRule.size_value_1;
                resRule.size_value_2 = fileRule.size_value_2;
                resRule.test_object_time = fileRule.test_object_time;
                resRule.object_time_compare = fileRule.object_time_compare;
                resRule.object_time_days = fileRule.object_time_days;
                resRule.object_time_hours = fileRule.object_time_hours;
                resRule.object_time_minutes = fileRule.object_time_minutes;
                resRule.save_since_create_time = fileRule.save_since_create_time;
                resRule.save_prd_only = fileRule.save_prd_only;
                // File rules are declared for "windows" and "unix" nodes.
                resRule.supported_node_types = new List<string> { "windows" ,"unix"};
                return resRule;
            }
            else if (rule is OmegaRuleCommandTable)
            {
                // Command rows copy the command and its parameters, the exit code and output test,
                // the group comparison and the save options. script and advanced_filter are copied
                // as plain text and are not parsed here.
                OmegaBaselineRuleCommand resRule = new OmegaBaselineRuleCommand();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleCommandTable cmdRule = rule as OmegaRuleCommandTable;
                resRule.command = cmdRule.command;
                resRule.parameters = cmdRule.parameters;
                resRule.use_ps_remoting = cmdRule.use_ps_remoting;
                resRule.timeout = cmdRule.timeout;
                resRule.fina = cmdRule.fina;
                resRule.exitcode = cmdRule.exitcode;
                resRule.condition = cmdRule.condition;
                resRule.value = cmdRule.value;
                resRule.logic_and = cmdRule.logic_and;
                resRule.match_case = cmdRule.match_case;
                resRule.match_whole_word = cmdRule.match_whole_word;
                resRule.group = cmdRule.group;
                resRule.group_compare = cmdRule.group_compare;
                resRule.group_value_1 = cmdRule.group_value_1;
                resRule.group_value_2 = cmdRule.group_value_2;
                resRule.perf_value = cmdRule.perf_value;
                resRule.save_prd_only = cmdRule.save_prd_only;
                resRule.save_sla = cmdRule.save_sla;
                resRule.exclude = cmdRule.exclude;
                resRule.script = cmdRule.script;
                resRule.advanced_filter = cmdRule.advanced_filter;
                // This is the same list as SSLCert's. It differs from the SLA list only by lacking
                // "link".
                resRule.supported_node_types = new List<string> { "windows", "unix", "ip", "as400", "xenserver", "esx", "internet_object" };
                return resRule;
            }
            else if (rule is OmegaRuleSSLCertTable)
            {
                // SSLCert rows copy the same search settings as File rows (container, subfolder
                // and object name with their regex switches), then the subject and issuer filters
                // and the status flags. pfx_pass is the only field in this branch that is not
                // copied as is.
                OmegaBaselineRuleSSLCert resRule = new OmegaBaselineRuleSSLCert();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleSSLCertTable ruleTable = rule as OmegaRuleSSLCertTable;
                resRule.location = ruleTable.location;
                resRule.container = ruleTable.container;
                resRule.subfolder = ruleTable.subfolder;
                resRule.subfolder_match_one = ruleTable.subfolder_match_one;
                resRule.subfolder_use_regex = ruleTable.subfolder_use_regex;
                resRule.object_name = ruleTable.object_name;
                resRule.object_name_use_regex = ruleTable.object_name_use_regex;
                // pfx_pass has three outcomes. A null or empty value becomes null, and this test
                // must come first because Regex.IsMatch throws on null input. A value that is
                // exactly @FILE(...) or @PS(...), with no parentheses inside, is kept verbatim,
                // for example "@PS(Get-Key)". Anything else, including "@PS(a(b))", lowercase
                // "@file(x)" or any text before the @, goes through EncryptOrDecryptPassword with
                // false as its third argument, and that result is stored.
                if (String.IsNullOrEmpty(ruleTable.pfx_pass))
                    resRule.pfx_pass = null;
                else if (Regex.IsMatch(ruleTable.pfx_pass, @"^@(?:FILE|PS)\([^()]*\)$"))
                    resRule.pfx_pass = ruleTable.pfx_pass;
                else
                    resRule.pfx_pass =  DrareVel.Utilities.EncryptOrDecryptPassword("", ruleTable.pfx_pass, false);
                resRule.dir_traverse = ruleTable.dir_traverse;
                resRule.not_use_ps = ruleTable.not_use_ps;
                resRule.include_current_user = ruleTable.include_current_user;
                resRule.subject_condition = ruleTable.subject_condition;
                resRule.subject_value = ruleTable.subject_value;
                resRule.subject_match_case = ruleTable.subject_match_case;
                resRule.subject_match_whole_word = ruleTable.subject_match_whole_word;
                resRule.issuer_condition = ruleTable.issuer_condition;
                resRule.issuer_value = ruleTable.issuer_value;
                resRule.issuer_match_case = ruleTable.issuer_match_case;
                resRule.issuer_match_whole_word = ruleTable.issuer_match_whole_word;
                resRule.ignore_self_signed = ruleTable.ignore_self_signed;
                resRule.untrusted = ruleTable.untrusted;
                resRule.expired = ruleTable.expired;
                resRule.expiring = ruleTable.expiring;
                // SSLMode, service and port are copied as separate values; nothing here ties the
                // port to the service.
                resRule.SSLMode = ruleTable.SSLMode;
                resRule.service = ruleTable.service;
                resRule.port = ruleTable.port;
                resRule.fina = ruleTable.fina;
                resRule.supported_node_types = new List<string> { "windows", "unix", "ip", "as400", "xenserver", "esx", "internet_object" };
                return resRule;
            }
            else if (rule is OmegaRuleDownTable)
            {
                // Down rows copy the detection options and the ping blast and TCP settings, then
                // rebuild two ordered child lists: the scripts and the cascaded logic.
                OmegaBaselineRuleDown resRule = new OmegaBaselineRuleDown();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleDownTable tableRule = rule as OmegaRuleDownTable;
                resRule.option = tableRule.option;
                resRule.use_snmp = tableRule.use_snmp;
                resRule.exist_file_path = tableRule.exist_file_path;
                resRule.save_response_time = tableRule.save_response_time;
                resRule.rpc_packet_privacy = tableRule.rpc_packet_privacy;
                resRule.ping_first = tableRule.ping_first;
                resRule.double_check = tableRule.double_check;
                resRule.final_method = tableRule.final_method;
                resRule.final_unc_path = tableRule.final_unc_path;
                resRule.api_timeout = tableRule.api_timeout;
                resRule.api_retry = tableRule.api_retry;
                resRule.ignore_error_codes = tableRule.ignore_error_codes;
                resRule.ignore_error_codes = tableRule.ignore_error_codes;
                resRule.ping_blast_count = tableRule.ping_blast_count;
                resRule.ping_blast_buffer_size = tableRule.ping_blast_buffer_size;
                resRule.ping_blast_ttl = tableRule.ping_blast_ttl;
                resRule.ping_blast_loss = tableRule.ping_blast_loss;
                resRule.ping_blast_latency = tableRule.ping_blast_latency;
                resRule.tcp_port = tableRule.tcp_port;
                resRule.ssl= tableRule.ssl;
                resRule.query_hardware = tableRule.query_hardware;
                resRule.query_hardware_hours = tableRule.query_hardware_hours;
                // When the row has no script collection, tcp_scripts is not assigned and keeps
                // whatever the new result object was given. An empty collection yields an empty
                // list instead.
                if (tableRule.omegaruledownscripts != null)
                {
                    resRule.tcp_scripts = new List<OmegaRuleDownScript>();
                    // Scripts are sorted by rank in ascending order so that list position carries
                    // the sequence, because rank itself is not copied. For example, rows ranked 3,
                    // 1 and 2 come out as rank 1, rank 2 and rank 3 at positions 0, 1 and 2.
                    // OrderBy is stable, so equal ranks keep the order in which the collection
                    // yields them.
                    foreach (OmegaRuleDownScriptTable s in tableRule.omegaruledownscripts.OrderBy(m => m.rank).ToList())
                    {
                        // Each script becomes a new OmegaRuleDownScript carrying only send,
                        // keywords and the three flags. Rank and any other column of the script
                        // row are dropped.
                        resRule.tcp_scripts.Add(new OmegaRuleDownScript { send = s.send, keywords = s.keywords, match_case = s.match_case, use_regexp = s.use_regexp, end_with_newline = s.end_with_newline });
                    }
                }
                // Cascaded logic follows the same pattern: it is skipped when the collection is
                // null, sorted by rank, and copied into new objects holding option, parameters,
                // success and failure.
                if (tableRule.omegaruledowncascadelogics != null)
                {
                    resRule.cascaded_logic = new List<OmegaRuleDownCascadedLogic>();
                    foreach (OmegaRuleDownCascadeLogicTable cl in tableRule.omegaruledowncascadelogics.OrderBy(m => m.rank).ToList())
                    {
                        resRule.cascaded_logic.Add(new OmegaRuleDownCascadedLogic { option = cl.option, parameters = cl.parameters, success = cl.success, failure = cl.failure });
                    }
                }
                // This is the longest list in the method, with thirteen names. It uses
                // "windows_cluster" and has no "esx", whereas the Service, Proc, Perf and WMI
                // lists use "cluster node".
                resRule.supported_node_types = new List<string> { 
                    "windows", 
                    "unix", 
                    "ip", 
                    "as400", 
                    "xenserver", 
                    "windows_cluster", 
                    "vmware", 
                    "internet_object", 
                    "office365", 
                    "link", 
                    "eap", 
                    "printer_queue", 
                    "sqlmi"
                };
                return resRule;
            }
            else if (rule is OmegaRuleServiceTable)
            {
                // Service rows copy one flag per service state, plus the method, auto-start,
                // action and firing options.
                OmegaBaselineRuleService resRule = new OmegaBaselineRuleService();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleServiceTable svcRule = rule as OmegaRuleServiceTable;
                resRule.stalled = svcRule.stalled;
                resRule.installed = svcRule.installed;
                resRule.not_installed = svcRule.not_installed;
                resRule.running = svcRule.running;
                resRule.stopped = svcRule.stopped;
                resRule.paused = svcRule.paused;
                resRule.start_pending = svcRule.start_pending;
                resRule.stop_pending = svcRule.stop_pending;
                resRule.continue_pending = svcRule.continue_pending;
                resRule.pause_pending = svcRule.pause_pending;
                resRule.method = svcRule.method;
                resRule.check_auto_start = svcRule.check_auto_start;
                resRule.auto_name_pattern = svcRule.auto_name_pattern;
                resRule.auto_name_use_regexp = svcRule.auto_name_use_regexp;
                resRule.action = svcRule.action;
                resRule.fire_even_corrected = svcRule.fire_even_corrected;
                resRule.fire_individual = svcRule.fire_individual;
                resRule.fina = svcRule.fina;
                resRule.ignore_disabled = svcRule.ignore_disabled;
                resRule.ignore_delay_start = svcRule.ignore_delay_start;
                // Services are ordered by display_name with the default string comparer, which is
                // culture-sensitive and puts null names first. Two services with the same display
                // name keep their source order. A null collection leaves the list unassigned.
                if (svcRule.omegaruleoneservices != null)
                {
                    resRule.omegaruleoneservices = new List<OmegaRuleOneService>();
                    foreach (OmegaRuleOneServiceTable one_svc in svcRule.omegaruleoneservices.OrderBy(m => m.display_name).ToList())
                    {
                        resRule.omegaruleoneservices.Add(new OmegaRuleOneService { display_name = one_svc.display_name, service_name = one_svc.service_name, use_regexp = one_svc.use_regexp, use_macro = one_svc.use_macro });
                    }
                }
                // "cluster node" is written with a space, unlike the underscore names in the other
                // lists, and is stored exactly as written.
                resRule.supported_node_types = new List<string> { "windows", "cluster node" };
                return resRule;
            }
            else if (rule is OmegaRuleProcTable)
            {
                // Proc rows copy the stopped flag and a comparison op with value_1 and value_2,
                // then each process entry.
                OmegaBaselineRuleProc resRule = new OmegaBaselineRuleProc();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleProcTable procRule = rule as OmegaRuleProcTable;
                resRule.stopped = procRule.stopped;
                resRule.op = procRule.op;
                resRule.value_1 = procRule.value_1;
                resRule.value_2 = procRule.value_2;
                resRule.method = procRule.method;
                resRule.fire_individual = procRule.fire_individual;
                resRule.fina = procRule.fina;
                if (procRule.omegaruleoneprocs != null)
                {
                    resRule.omegaruleoneprocs = new List<OmegaRuleOneProc>();
                    // Process entries are sorted by name, so the result list follows name order
                    // rather than stored order. Each entry keeps name, parameter and the two
                    // flags.
                    foreach (OmegaRuleOneProcTable one in procRule.omegaruleoneprocs.OrderBy(m => m.name).ToList())
                    {
                        resRule.omegaruleoneprocs.Add(new OmegaRuleOneProc { name = one.name, parameter = one.parameter, use_regexp = one.use_regexp, use_macro = one.use_macro });
                    }
                }
                resRule.supported_node_types = new List<string> { "windows", "cluster node" };
                return resRule;
            }
            else if (rule is OmegaRulePerfTable)
            {
                // Perf rows copy the main counter test and its five level fields, the volume label
                // filter, and then the sub-counters.
                OmegaBaselineRulePerf resRule = new OmegaBaselineRulePerf();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRulePerfTable perfRule = rule as OmegaRulePerfTable;
                resRule.rule_option = perfRule.rule_option;
                resRule.method = perfRule.method;
                resRule.perf_object = perfRule.perf_object;
                resRule.perf_counter = perfRule.perf_counter;
                resRule.perf_instance_include = perfRule.perf_instance_include;
                resRule.perf_instance = perfRule.perf_instance;
                resRule.instance_use_regexp = perfRule.instance_use_regexp;
                resRule.algorithm = perfRule.algorithm;
                resRule.calculation = perfRule.calculation;
                resRule.delta_interval = perfRule.delta_interval;
                resRule.scale = perfRule.scale;
                resRule.compare = perfRule.compare;
                resRule.value_1 = perfRule.value_1;
                resRule.value_2 = perfRule.value_2;
                resRule.acceptable_operation = perfRule.acceptable_operation;
                resRule.approaching_limit = perfRule.approaching_limit;
                resRule.at_limit = perfRule.at_limit;
                resRule.exceed_limit = perfRule.exceed_limit;
                resRule.major_overload = perfRule.major_overload;
                resRule.continue_check = perfRule.continue_check;
                resRule.subrule_logic = perfRule.subrule_logic;
                resRule.fire_individual = perfRule.fire_individual;
                resRule.fina = perfRule.fina;
                resRule.match_instance = perfRule.match_instance;
                resRule.save_prd_only = perfRule.save_prd_only;
                resRule.volume_label_condition = perfRule.volume_label_condition;
                resRule.volume_label_value = perfRule.volume_label_value;
                resRule.volume_label_match_case = perfRule.volume_label_match_case;
                resRule.volume_label_match_whole_word = perfRule.volume_label_match_whole_word;
                // When omegaruleonecounters is null on the row, the result's list is left
                // unassigned.
                if (perfRule.omegaruleonecounters != null)
                {
                    resRule.omegaruleonecounters = new List<OmegaRuleOneCounter>();
                    // Sub-counters are sorted by rank, and rank is then dropped, so position in
                    // the result list is the only record of their order.
                    foreach (OmegaRuleOneCounterTable one in perfRule.omegaruleonecounters.OrderBy(m => m.rank).ToList())
                    {
                        // The fields listed here, including formula and var_name, are copied one
                        // to one into a new OmegaRuleOneCounter.
                        resRule.omegaruleonecounters.Add(new OmegaRuleOneCounter
                        {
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
                            var_name = one.var_name
                        });
                    }
                }
                resRule.supported_node_types = new List<string> { "windows", "cluster node" };
                return resRule;
            }
            else if (rule is OmegaRulePSTable)
            {
                // PS rows copy the script with its timeout, pre_script and display options, then
                // the parameter list.
                OmegaBaselineRulePS resRule = new OmegaBaselineRulePS();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRulePSTable psExTable = rule as OmegaRulePSTable;
                resRule.timeout = psExTable.timeout;
                resRule.broken_if_timeout = psExTable.broken_if_timeout;
                resRule.script = psExTable.script;
                resRule.pre_script = psExTable.pre_script;
                resRule.title = psExTable.title;
                resRule.hide_script = psExTable.hide_script;
                resRule.pre_script = psExTable.pre_script;
                // Parameters are sorted by name, so a row holding "timeout" then "host" yields
                // host first. Only name, value and type are kept for each. A null collection
                // leaves parameters unassigned.
                if (psExTable.omegarulepsparams != null)
                {
                    resRule.parameters = new List<OmegaRulePSParam>();
                    foreach (OmegaRulePSParamTable psEx in psExTable.omegarulepsparams.OrderBy(m => m.name).ToList())
                    {
                        resRule.parameters.Add(new OmegaRulePSParam
                        {
                            name = psEx.name,
                            value = psEx.value,
                            type = psEx.type
                        });
                    }
                }
                // PS rules list eleven node types, including "generic". Unlike the Command list,
                // this list has no "as400" or "esx".
                resRule.supported_node_types = new List<string> {
                    "windows",
                    "unix",
                    "ip",
                    "xenserver",
                    "windows_cluster",
                    "vmware",
                    "internet_object", 
                    "link",
                    "office365",
                    "sqlmi",
                    "generic"
                };
                return resRule;
            }
            else if (rule is OmegaRuleWMITable)
            {
                // WMI rows copy the same script fields as PS rows except pre_script, and build
                // their parameter list the same way.
                OmegaBaselineRuleWMI resRule = new OmegaBaselineRuleWMI();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleWMITable wmiExTable = rule as OmegaRuleWMITable;
                resRule.timeout = wmiExTable.timeout;
                resRule.broken_if_timeout = wmiExTable.broken_if_timeout;
                resRule.script = wmiExTable.script;
                resRule.title = wmiExTable.title;
                resRule.hide_script = wmiExTable.hide_script;
                // Parameters follow the PS pattern: skipped when null, sorted by name, and copied
                // into new OmegaRuleWMIParam objects.
                if (wmiExTable.omegarulewmiparams != null)
                {
                    resRule.parameters = new List<OmegaRuleWMIParam>();
                    foreach (OmegaRuleWMIParamTable wmiEx in wmiExTable.omegarulewmiparams.OrderBy(m => m.name).ToList())
                    {
                        resRule.parameters.Add(new OmegaRuleWMIParam
                        {
                            name = wmiEx.name,
                            value = wmiEx.value,
                            type = wmiEx.type
                        });
                    }
                }
                resRule.supported_node_types = new List<string> { "windows", "cluster node" };
                return resRule;
            }
            else if (rule is OmegaRuleUnixTable)
            {
                // Unix rows add category, retry, sla_instance and fina to the script fields, and
                // build name-sorted parameters as the PS and WMI branches do.
                OmegaBaselineRuleUnix resRule = new OmegaBaselineRuleUnix();
                resRule.AssignOmegaRuleBaseData(rule);
                OmegaRuleUnixTable unixExTable = rule as OmegaRuleUnixTable;
                resRule.category = unixExTable.category;
                resRule.timeout = unixExTable.timeout;
                resRule.retry = unixExTable.retry;
                resRule.fina = unixExTable.fina;
                resRule.sla_instance = unixExTable.sla_instance;
                resRule.script = unixExTable.script;
                resRule.title = unixExTable.title;
                resRule.hide_script = unixExTable.hide_script;
                if (unixExTable.omegaruleunixparams != null)
                {
                    resRule.parameters = new List<OmegaRuleUnixParam>();
                    foreach (OmegaRuleUnixParamTable unixEx in unixExTable.omegaruleunixparams.OrderBy(m => m.name).ToList())
                    {
                        resRule.parameters.Add(new OmegaRuleUnixParam
                        {
                            name = unixEx.name,
                            value = unixEx.value,
                            type = unixEx.type
                        });
                    }
                }
                // Unix rules are declared for "unix" and "esx" nodes. Any runtime type that passes
                // this last test unmatched falls to the else and raises MyUserException with "Not
                // implemented".
                resRule.supported_node_types = new List<string> { "unix", "esx" };
                return resRule;
            }
            else
                throw new MyUserException("Not implemented");
        }

    }
}
