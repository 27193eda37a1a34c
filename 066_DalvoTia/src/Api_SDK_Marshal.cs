/*
 * Persists five kinds of baseline rule (SLA, registry, printer, AS400 status, AS400 performance)
 * from API-layer rule objects into their database tables. Each save method follows the same
 * sequence: open one database context bound to the audit user, look the rule up by name, reject a
 * duplicate when an insert is requested, then either update the existing row through that same
 * context or build and add a new table record. Common fields come from AssignOmegaRuleBaseTable,
 * and type-specific fields are copied one by one. Each method returns the uuid of the row it wrote
 * and reports every failure by throwing MyUserException.
 */
using DrareVel;
using TorsaTor.Models;
using ObnoLia;
using TellaVo;
using TelbeTia;
using RalriTor;
using System;
using System.Linq.Expressions;

namespace DalvoTia {
    public partial class Api {

        // ---- DB save functions for SDK Rules

        private Guid SaveSLARule(OmegaBaselineRuleSLA rule, bool insert, OmegaDbAuditUser auditUser) {

            // With insert true this only creates, failing if the name is taken. With insert false
            // it updates the row of that name if one exists and otherwise creates it, so false
            // behaves as an upsert. Either way the uuid of the row written is returned.
            OmegaBaselineRuleTable dbExisting;
            // One context, bound to the audit user, serves both the lookup and the write, so the
            // update below reuses it instead of opening another. The using block disposes it on
            // every exit, including each throw.
            using (var dbContext = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {

                // Firstly, check to see whether the record already exists..
                dbExisting = dbContext.GetRuleByName(rule.name);

                // Are you trying to insert a duplicate record ?
                if (insert && dbExisting != null) {
                    // The duplicate check is by name only, so an existing rule of any type blocks
                    // the insert, not just another SLA rule. Nothing has been written at this
                    // point.
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                // An existing row only reaches this branch when insert is false. A null lookup
                // result falls through to the create branch instead, whatever insert holds.
                if (dbExisting != null) {
                    // -------- Update a record -----------------------
                    if (!(dbExisting is OmegaRuleSLATable)) {
                        // Names are shared across rule types, so a row of another type with the
                        // same name, for example a printer rule, cannot be overwritten with SLA
                        // fields. The request is refused before any change is made.
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    // The update is keyed by the same name used for the lookup and runs on the
                    // open context, passed with createContext false. Inside the callback the
                    // common fields are assigned first and the SLA fields after, so the four SLA
                    // values below are the ones that finally stand.
                    int numUpdated = PelvatraOmega_COPIA.Update<OmegaRuleSLATable, OmegaBaselineRuleTable>(dbContext, (ctx, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer
                        rc.timeout = rule.timeout;
                        rc.retry_wait = rule.retry_wait;
                        rc.use_snmp = rule.use_snmp;
                        rc.save_response_time = rule.save_response_time;
                    }, m => m.name == rule.name, auditUser: GetDbAuditUser(auditUser), createContext: false);

                    // A count of zero or below is treated as failure and raised as an exception
                    // rather than returned, so callers never receive a uuid for a write that did
                    // not happen.
                    if (numUpdated <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // The update path returns the uuid read during the lookup, giving the caller
                    // the identity of the row that was already stored.
                    return dbExisting.uuid;
                } else {
                    // ----------- Create a new record ------------------
                    var dbRecord = new OmegaRuleSLATable() {
                        name = rule.name,
                        timeout = rule.timeout,
                        retry_wait = rule.retry_wait,
                        use_snmp = rule.use_snmp,
                        save_response_time = rule.save_response_time
                    };
                    // The order here is the reverse of the update branch. The initializer sets
                    // name and the SLA fields first, and the common fields are assigned after, so
                    // any field written by both takes the common value.
                    dbRecord.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer
                    // Add goes through the same context and the same audit user as the lookup, so
                    // the insert is attributed like the update would be.
                    int numSaved =  PelvatraOmega_COPIA.Add(dbContext, dbRecord, auditUser: GetDbAuditUser(auditUser));
                    if (numSaved <= 0) {
                        // Same rule as the update path: a count of zero or less aborts with an
                        // exception and no uuid is returned.
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is read from the new record after Add returns, so it reflects
                    // whatever value the record holds once it has been saved.
                    return dbRecord.uuid;
                }
            }
        }


        /// <summary>
        /// Saves a registry rule with the same insert or upsert flow as the SLA rule. It differs in
        /// storing two registry conditions, reg_1 and reg_2, plus logic_and and fina, with each
        /// condition flattened into columns suffixed _1 and _2.
        /// </summary>
        private Guid SaveRegRule(OmegaBaselineRuleReg rule, bool insert, OmegaDbAuditUser auditUser) {

            OmegaBaselineRuleTable dbExisting;
            using (var dbContext = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {

                // Firstly, check to see whether the record already exists..
                dbExisting = dbContext.GetRuleByName(rule.name);

                // Are you trying to insert a duplicate record ?
                if (insert && dbExisting != null) {
                    // As in every save method here, duplicate names are checked across all rule
                    // types, not just registry rules.
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (dbExisting != null) {
                    // -------- Update a record -----------------------
                    if (!(dbExisting is OmegaRuleRegTable)) {
                        // Refuses to turn a rule of another type into a registry rule under the
                        // same name. Nothing is written before this check.
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    // Each condition slot's fields go to the column with the matching suffix. The
                    // two numeric values carry a second index: reg_2.numeric_value_1 lands in
                    // reg_numeric_value_2_1 and reg_2.numeric_value_2 in reg_numeric_value_2_2.
                    int numUpdated = PelvatraOmega_COPIA.Update<OmegaRuleRegTable, OmegaBaselineRuleTable>(dbContext, (ctx, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer
                        rc.logic_and = rule.logic_and;
                        rc.fina = rule.fina;
                        rc.reg_loc_1 = rule.reg_1.loc;
                        rc.reg_path_1 = rule.reg_1.path;
                        rc.reg_type_1 = rule.reg_1.type;
                        rc.reg_compare_1 = rule.reg_1.compare;
                        rc.reg_numeric_value_1_1 = rule.reg_1.numeric_value_1;
                        rc.reg_numeric_value_1_2 = rule.reg_1.numeric_value_2;
                        rc.reg_string_value_1 = rule.reg_1.string_value;
                        rc.match_case_1 = rule.reg_1.match_case;
                        rc.match_whole_word_1 = rule.reg_1.match_whole_word;
                        // The second slot repeats the first slot's nine fields one for one. Both
                        // slots are always written, so an update replaces every stored value of
                        // both conditions, not only the ones that changed.
                        rc.reg_loc_2 = rule.reg_2.loc;
                        rc.reg_path_2 = rule.reg_2.path;
                        rc.reg_type_2 = rule.reg_2.type;
                        rc.reg_compare_2 = rule.reg_2.compare;
                        rc.reg_numeric_value_2_1 = rule.reg_2.numeric_value_1;
                        rc.reg_numeric_value_2_2 = rule.reg_2.numeric_value_2;
                        rc.reg_string_value_2 = rule.reg_2.string_value;
                        rc.match_case_2 = rule.reg_2.match_case;
                        rc.match_whole_word_2 = rule.reg_2.match_whole_word;
                    }, m => m.name == rule.name, auditUser: GetDbAuditUser(auditUser), createContext: false);

                    // Zero or fewer updated rows raises an exception, so the caller gets no uuid.
                    if (numUpdated <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // Returns the uuid found by the name lookup.
                    return dbExisting.uuid;
                } else {
                    // ----------- Create a new record ------------------
                    var dbRecord = new OmegaRuleRegTable() {
                        name = rule.name,

                        fina = rule.fina,
                        logic_and = rule.logic_and,

                        reg_loc_1 = rule.reg_1.loc,
                        reg_path_1 = rule.reg_1.path,
                        reg_type_1 = rule.reg_1.type,
                        reg_compare_1 = rule.reg_1.compare,
                        reg_numeric_value_1_1 = rule.reg_1.numeric_value_1,
                        reg_numeric_value_1_2 = rule.reg_1.numeric_value_2,
                        reg_string_value_1 = rule.reg_1.string_value,
                        match_case_1 = rule.reg_1.match_case,
                        match_whole_word_1 = rule.reg_1.match_whole_word,

                        reg_loc_2 = rule.reg_2.loc,
                        reg_path_2 = rule.reg_2.path,
                        reg_type_2 = rule.reg_2.type,
                        reg_compare_2 = rule.reg_2.compare,
                        reg_numeric_value_2_1 = rule.reg_2.numeric_value_1,
                        reg_numeric_value_2_2 = rule.reg_2.numeric_value_2,
                        reg_string_value_2 = rule.reg_2.string_value,
                        match_case_2 = rule.reg_2.match_case,
                        match_whole_word_2 = rule.reg_2.match_whole_word,
                    };
                    // Common fields are assigned after the initializer, so they win over any field
                    // the initializer also set.
                    dbRecord.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer
                    // Inserts through the already open context, attributed to the same audit user.
                    int numSaved =  PelvatraOmega_COPIA.Add(dbContext, dbRecord, auditUser: GetDbAuditUser(auditUser));
                    if (numSaved <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The uuid is read from the record once Add has returned.
                    return dbRecord.uuid;
                }
            }
        }

        /// <summary>
        /// Saves a printer rule by the shared flow. Its fields are a queue length and queue minute
        /// pair, two job-state flags, ten printer condition flags, and fina.
        /// </summary>
        private Guid SavePrinterRule(OmegaBaselineRulePrinter rule, bool insert, OmegaDbAuditUser auditUser) {

            OmegaBaselineRuleTable dbExisting;
            using (var dbContext = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {

                // Firstly, check to see whether the record already exists..
                dbExisting = dbContext.GetRuleByName(rule.name);

                // Are you trying to insert a duplicate record ?
                if (insert && dbExisting != null) {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (dbExisting != null) {
                    // -------- Update a record -----------------------
                    if (!(dbExisting is OmegaRulePrinterTable)) {
                        // Refuses to overwrite a rule of another type that shares this name.
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    // The callback assigns the common fields first and then every printer field,
                    // so an update always rewrites the full printer field set.
                    int numUpdated = PelvatraOmega_COPIA.Update<OmegaRulePrinterTable, OmegaBaselineRuleTable>(dbContext, (ctx, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer

                        // The queue length and queue minute values are stored as a pair in both
                        // branches.
                        rc.queue_length = rule.queue_length;
                        rc.queue_minute = rule.queue_minute;

                        rc.job_blocked = rule.job_blocked;
                        rc.include_paused_jobs = rule.include_paused_jobs;

                        // The ten condition flags are copied individually. A flag added to the
                        // rule type needs a line here and one in the initializer below, or the two
                        // branches would store different field sets.
                        rc.printer_error = rule.printer_error;
                        rc.paper_jam = rule.paper_jam;
                        rc.out_of_paper = rule.out_of_paper;
                        rc.paper_problem = rule.paper_problem;
                        rc.output_bin_full = rule.output_bin_full;
                        rc.status_not_available = rule.status_not_available;
                        rc.no_toner = rule.no_toner;
                        rc.out_of_memory = rule.out_of_memory;
                        rc.offline = rule.offline;
                        rc.door_open = rule.door_open;

                        // fina is set last in the update callback and also in the initializer, so
                        // both branches store it.
                        rc.fina = rule.fina;
                    }, m => m.name == rule.name, auditUser: GetDbAuditUser(auditUser), createContext: false);

                    // Zero or fewer updated rows is reported as failure.
                    if (numUpdated <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    return dbExisting.uuid;
                } else {
                    // ----------- Create a new record ------------------
                    var dbRecord = new OmegaRulePrinterTable() {
                        name = rule.name,

                        queue_length = rule.queue_length,
                        queue_minute = rule.queue_minute,

                        job_blocked = rule.job_blocked,
                        include_paused_jobs = rule.include_paused_jobs,

                        printer_error = rule.printer_error,
                        paper_jam = rule.paper_jam,
                        out_of_paper = rule.out_of_paper,
                        paper_problem = rule.paper_problem,
                        output_bin_full = rule.output_bin_full,
                        status_not_available = rule.status_not_available,
                        no_toner = rule.no_toner,
                        out_of_memory = rule.out_of_memory,
                        offline = rule.offline,
                        door_open = rule.door_open,

                        fina = rule.fina,
                    };
                    // Common fields are applied after the printer fields, matching the other
                    // create branches.
                    dbRecord.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer
                    // Adds the new printer record through the shared context.
                    int numSaved =  PelvatraOmega_COPIA.Add(dbContext, dbRecord, auditUser: GetDbAuditUser(auditUser));
                    // Zero or fewer saved rows raises an exception before any uuid is returned.
                    if (numSaved <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // Returns the uuid held by the saved record.
                    return dbRecord.uuid;
                }
            }
        }

        /// <summary>
        /// Saves an AS400 status rule by the shared flow. Its fields come in groups (active job,
        /// TCP stack, abnormal job queue, output queue, subsystem, job queue, config), each with a
        /// condition, a value and match_case and match_whole_word flags. It also stores job_cpu,
        /// max_job_count, fire_individual and fina.
        /// </summary>
        private Guid SaveAS400StatusRule(OmegaBaselineRuleAS400Status rule, bool insert, OmegaDbAuditUser auditUser) {

            OmegaBaselineRuleTable dbExisting;
            using (var dbContext = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {

                // Firstly, check to see whether the record already exists..
                dbExisting = dbContext.GetRuleByName(rule.name);

                // Are you trying to insert a duplicate record ?
                if (insert && dbExisting != null) {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (dbExisting != null) {
                    // -------- Update a record -----------------------
                    if (!(dbExisting is OmegaRuleAS400StatusTable)) {
                        // Refuses the update when the name belongs to a rule of another type.
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    int numUpdated = PelvatraOmega_COPIA.Update<OmegaRuleAS400StatusTable, OmegaBaselineRuleTable>(dbContext, (ctx, rc) => {
                        rc.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer

                        // The active job group carries two more fields beyond the shared
                        // four-field pattern: active_job_type and job_cpu.
                        rc.active_job_condition = rule.active_job_condition;
                        rc.active_job_name = rule.active_job_name;
                        rc.active_job_match_case = rule.active_job_match_case;
                        rc.active_job_match_whole_word = rule.active_job_match_whole_word;
                        rc.active_job_type = rule.active_job_type;
                        rc.job_cpu = rule.job_cpu;

                        rc.active_tcp_stack_condition = rule.active_tcp_stack_condition;
                        rc.active_tcp_stack = rule.active_tcp_stack;
                        rc.active_tcp_stack_match_case = rule.active_tcp_stack_match_case;
                        rc.active_tcp_stack_match_whole_word = rule.active_tcp_stack_match_whole_word;

                        rc.abnormal_job_queue_condition = rule.abnormal_job_queue_condition;
                        rc.abnormal_job_queue = rule.abnormal_job_queue;
                        rc.abnormal_job_queue_match_case = rule.abnormal_job_queue_match_case;
                        rc.abnormal_job_queue_match_whole_word = rule.abnormal_job_queue_match_whole_word;

                        rc.output_queue_condition = rule.output_queue_condition;
                        rc.output_queue = rule.output_queue;
                        rc.output_queue_match_case = rule.output_queue_match_case;
                        rc.output_queue_match_whole_word = rule.output_queue_match_whole_word;

                        rc.subsystem_condition = rule.subsystem_condition;
                        rc.subsystem = rule.subsystem;
                        rc.subsystem_match_case = rule.subsystem_match_case;
                        rc.subsystem_match_whole_word = rule.subsystem_match_whole_word;

                        // max_job_count stands alone and belongs to none of the condition groups.
                        rc.max_job_count = rule.max_job_count;

                        rc.job_queue_condition = rule.job_queue_condition;
                        rc.job_queue = rule.job_queue;
                        rc.job_queue_match_case = rule.job_queue_match_case;
                        rc.job_queue_match_whole_word = rule.job_queue_match_whole_word;

                        // The config group extends the shared pattern with three extra fields, so
                        // it stores seven values in all.
                        rc.config_condition = rule.config_condition;
                        rc.config = rule.config;
                        rc.config_match_case = rule.config_match_case;
                        rc.config_match_whole_word = rule.config_match_whole_word;
                        rc.config_type = rule.config_type;              // Whole String or WordInDelimString 
                        rc.config_is_not = rule.config_is_not;          // IS or IS NOT , Contains or Not Contains
                        rc.config_value = rule.config_value;

                        rc.fina = rule.fina;
                        // fire_individual and fina are written in both branches, so an update and
                        // an insert store the same field set.
                        rc.fire_individual = rule.fire_individual;

                    }, m => m.name == rule.name, auditUser: GetDbAuditUser(auditUser), createContext: false);

                    // Zero or fewer updated rows raises an exception.
                    if (numUpdated <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // Returns the uuid found during the lookup.
                    return dbExisting.uuid;
                } else {
                    // ----------- Create a new record ------------------
                    var dbRecord = new OmegaRuleAS400StatusTable() {
                        name = rule.name,

                        active_job_condition = rule.active_job_condition,
                        active_job_name = rule.active_job_name,
                        active_job_match_case = rule.active_job_match_case,
                        active_job_match_whole_word = rule.active_job_match_whole_word,
                        active_job_type = rule.active_job_type,
                        job_cpu = rule.job_cpu,

                        active_tcp_stack_condition = rule.active_tcp_stack_condition,
                        active_tcp_stack = rule.active_tcp_stack,
                        active_tcp_stack_match_case = rule.active_tcp_stack_match_case,
                        active_tcp_stack_match_whole_word = rule.active_tcp_stack_match_whole_word,

                        abnormal_job_queue_condition = rule.abnormal_job_queue_condition,
                        abnormal_job_queue = rule.abnormal_job_queue,
                        abnormal_job_queue_match_case = rule.abnormal_job_queue_match_case,
                        abnormal_job_queue_match_whole_word = rule.abnormal_job_queue_match_whole_word,

                        output_queue_condition = rule.output_queue_condition,
                        output_queue = rule.output_queue,
                        output_queue_match_case = rule.output_queue_match_case,
                        output_queue_match_whole_word = rule.output_queue_match_whole_word,

                        subsystem_condition = rule.subsystem_condition,
                        subsystem = rule.subsystem,
                        subsystem_match_case = rule.subsystem_match_case,
                        subsystem_match_whole_word = rule.subsystem_match_whole_word,

                        max_job_count = rule.max_job_count,

                        job_queue_condition = rule.job_queue_condition,
                        job_queue = rule.job_queue,
                        job_queue_match_case = rule.job_queue_match_case,
                        job_queue_match_whole_word = rule.job_queue_match_whole_word,

                        config_condition = rule.config_condition,
                        config = rule.config,
                        config_match_case = rule.config_match_case,
                        config_match_whole_word = rule.config_match_whole_word,
                        config_type = rule.config_type,
                        config_is_not = rule.config_is_not,
                        config_value = rule.config_value,

                        fire_individual = rule.fire_individual,
                        fina = rule.fina
                    };
                    // The common fields are assigned after the initializer, so they take
                    // precedence on any field written by both.
                    dbRecord.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer

                    // Adds the status record through the context opened above, with the same audit
                    // user.
                    int numSaved =  PelvatraOmega_COPIA.Add(dbContext, dbRecord, auditUser: GetDbAuditUser(auditUser));
                    if (numSaved <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // Returns the uuid held by the new record after Add.
                    return dbRecord.uuid;
                }
            }
        }

        /// <summary>
        /// Saves an AS400 performance rule by the shared flow. It stores a counter and an instance
        /// filter with its match flags, scale, rule_option, a comparison with two values, five
        /// level fields, save_prd_only, fire_individual and fina.
        /// </summary>
        private Guid SaveAS400PerfRule(OmegaBaselineRuleAS400Perf rule, bool insert, OmegaDbAuditUser auditUser) {

            OmegaBaselineRuleTable dbExisting;
            using (var dbContext = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser))) {

                // Firstly, check to see whether the record already exists..
                dbExisting = dbContext.GetRuleByName(rule.name);

                // Are you trying to insert a duplicate record ?
                if (insert && dbExisting != null) {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (dbExisting != null) {
                    // -------- Update a record -----------------------
                    if (!(dbExisting is OmegaRuleAS400PerfTable)) {
                        // Refuses to overwrite a rule of another type that has the same name.
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    int numUpdated = PelvatraOmega_COPIA.Update<OmegaRuleAS400PerfTable, OmegaBaselineRuleTable>(dbContext, (ctx, rc) => {

                        // Common fields are assigned first, and every performance field after
                        // them.
                        rc.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer
                        rc.counter_name = rule.counter_name;
                        rc.instance_name = rule.instance_name;
                        // The instance filter follows the same pattern as the status rule groups:
                        // a condition, a value, and the two match flags.
                        rc.instance_condition = rule.instance_condition;
                        rc.instance_match_case = rule.instance_match_case;
                        rc.instance_match_whole_word = rule.instance_match_whole_word;

                        rc.scale = rule.scale;

                        rc.rule_option = rule.rule_option;

                        rc.save_prd_only = rule.save_prd_only;
                        rc.fire_individual = rule.fire_individual;

                        // Both value_1 and value_2 are stored whatever compare holds.
                        rc.compare = rule.compare;
                        rc.value_1 = rule.value_1;
                        rc.value_2 = rule.value_2;

                        // The five level fields are copied individually in both branches.
                        rc.acceptable_operation = rule.acceptable_operation;
                        rc.approaching_limit = rule.approaching_limit;
                        rc.at_limit = rule.at_limit;
                        rc.exceed_limit = rule.exceed_limit;
                        rc.major_overload = rule.major_overload;

                        rc.fina = rule.fina;

                    }, m => m.name == rule.name, auditUser: GetDbAuditUser(auditUser), createContext: false);

                    // Zero or fewer updated rows raises an exception.
                    if (numUpdated <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // Returns the uuid from the lookup.
                    return dbExisting.uuid;
                } else {
                    // ----------- Create a new record ------------------
                    var dbRecord = new OmegaRuleAS400PerfTable() {
                        name = rule.name,

                        counter_name = rule.counter_name,
                        instance_name = rule.instance_name,
                        instance_condition = rule.instance_condition,
                        instance_match_case = rule.instance_match_case,
                        instance_match_whole_word = rule.instance_match_whole_word,

                        scale = rule.scale,

                        rule_option = rule.rule_option,

                        save_prd_only = rule.save_prd_only,
                        fire_individual = rule.fire_individual,

                        compare = rule.compare,
                        value_1 = rule.value_1,
                        value_2 = rule.value_2,

                        acceptable_operation = rule.acceptable_operation,
                        approaching_limit = rule.approaching_limit,
                        at_limit = rule.at_limit,
                        exceed_limit = rule.exceed_limit,
                        major_overload = rule.major_overload,

                        fina = rule.fina
                    };
                    // Common fields are applied after the initializer, as in every create branch
                    // here.
                    dbRecord.AssignOmegaRuleBaseTable(rule);      // Assign the set of common fields defined in the WebAPI layer
                    // Adds the performance record through the shared context.
                    int numSaved =  PelvatraOmega_COPIA.Add(dbContext, dbRecord, auditUser: GetDbAuditUser(auditUser));
                    // Zero or fewer saved rows aborts with an exception, and no uuid is returned.
                    if (numSaved <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // Returns the uuid of the new record once it has been saved.
                    return dbRecord.uuid;
                }
            }
        }
    }
}
