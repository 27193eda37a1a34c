/*
 * Type-specific save methods for six rule kinds, all built on one shape. Each opens a context with
 * the audit user, looks the rule up by name, rejects a duplicate when insert is true, rejects a
 * name held by a different rule kind, and then either updates the matched row or creates a new
 * entity. Updates go through PelvatraOmega_COPIA.Update with a lambda that applies the shared base
 * fields through AssignOmegaRuleBaseTable and then copies the kind's own fields. Inserts set the
 * kind's fields in an initializer and call AssignOmegaRuleBaseTable afterwards. Both paths treat a
 * count of zero or less from the data layer as failure and throw, and Save chooses among these
 * methods by the rule's runtime type.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using TelbeTia;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using System;
using System.Data.Entity.Migrations.History;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace DalvoTia
{
    public partial class Api
    {
        /// <summary>
        /// Saves an AS400 text rule. With insert false, it updates the existing rule of that name
        /// or creates one when none exists, and it returns the rule's uuid either way.
        /// </summary>
        private Guid SaveAS400TextRule(OmegaBaselineRuleAS400Text rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable existingRuleTable;
            // One context per call, disposed when the method returns or throws, so the lookup and
            // the write share it.
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // Names are the lookup key across all rule kinds, so an AS400 text rule name can
                // collide with a rule of any other kind.
                existingRuleTable = ctx.GetRuleByName(rule.name);
                // For example, insert true with a rule named 'X' already stored throws here, while
                // insert false with the same name continues to the update path.
                if (insert && existingRuleTable != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existingRuleTable != null)
                {
                    // The is test rejects a name already used by another rule kind, so a save
                    // cannot change the kind of a stored rule.
                    if (!(existingRuleTable is OmegaRuleAS400TextTable)) throw new MyUserException("Rule type does not match existing record");
                    // Update receives the context, a lambda that edits the matched entity, the
                    // name predicate that selects the row, the audit user and a false flag; its
                    // count must be positive or the save fails.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleAS400TextTable, OmegaBaselineRuleTable>(ctx, (db, rc) =>
                        {
                            // Base fields are applied before the text fields, so a member set by
                            // both would keep the value from the lines below; the insert path
                            // applies them in the reverse order.
                            rc.AssignOmegaRuleBaseTable(rule);
                            // The instance fields and the plain condition, value and match fields
                            // are copied as two separate sets, each taken from the rule as given
                            // with no checks here.
                            rc.object_name = rule.object_name;
                            rc.instance_name = rule.instance_name;
                            rc.instance_condition = rule.instance_condition;
                            rc.instance_match_case = rule.instance_match_case;
                            rc.instance_match_whole_word = rule.instance_match_whole_word;
                            rc.condition = rule.condition;
                            rc.value = rule.value;
                            rc.match_case = rule.match_case;
                            rc.match_whole_word = rule.match_whole_word;
                            rc.fire_individual = rule.fire_individual;
                            rc.fina = rule.fina;
                        }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    // Returns the uuid of the row found by the lookup, which the lambda leaves
                    // unchanged.
                    return existingRuleTable.uuid;
                }
                else
                {
                    // Insert path, also reached when insert is false and no rule has this name;
                    // name is set explicitly because no predicate supplies it here.
                    var table = new OmegaRuleAS400TextTable()
                    {
                        name = rule.name,
                        object_name = rule.object_name,
                        instance_name = rule.instance_name,
                        instance_condition = rule.instance_condition,
                        instance_match_case = rule.instance_match_case,
                        instance_match_whole_word = rule.instance_match_whole_word,
                        condition = rule.condition,
                        value = rule.value,
                        match_case = rule.match_case,
                        match_whole_word = rule.match_whole_word,
                        fire_individual = rule.fire_individual,
                        fina = rule.fina,
                    };
                    // Runs after the initializer, so here the base fields are applied last, the
                    // reverse of the update path.
                    table.AssignOmegaRuleBaseTable(rule);
                    // The type argument of Add is inferred from table; a count of zero or less is
                    // a failed insert.
                    if (PelvatraOmega_COPIA.Add(ctx, table, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    // uuid is read after Add returns, so it is whatever value the entity holds
                    // once added.
                    return table.uuid;
                }
            }
        }

        /// <summary>
        /// Saves an AS400 message-queue rule with the same lookup, duplicate and kind checks as the
        /// text rule; only the copied fields differ.
        /// </summary>
        private Guid SaveAS400MsgQRule(OmegaBaselineRuleAS400MsgQ rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable existingRuleTable;
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // A null lookup result is the only route to the insert branch.
                existingRuleTable = ctx.GetRuleByName(rule.name);
                if (insert && existingRuleTable != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existingRuleTable != null)
                {
                    // A stored rule of this name that is not an OmegaRuleAS400MsgQTable stops the
                    // save before any field is touched.
                    if (!(existingRuleTable is OmegaRuleAS400MsgQTable)) throw new MyUserException("Rule type does not match existing record");
                    if (PelvatraOmega_COPIA.Update<OmegaRuleAS400MsgQTable, OmegaBaselineRuleTable>(ctx, (db, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        // Queue, job and message id, the past window with its unit, and the
                        // severity comparison with both of its values are copied unchanged, so a
                        // second severity value is stored whatever the comparison holds.
                        rc.queue_name = rule.queue_name;
                        rc.job_name = rule.job_name;
                        rc.message_id = rule.message_id;
                        rc.condition = rule.condition;
                        rc.value = rule.value;
                        rc.match_case = rule.match_case;
                        rc.match_whole_word = rule.match_whole_word;
                        rc.past = rule.past;
                        rc.past_unit = rule.past_unit;
                        rc.severity_compare = rule.severity_compare;
                        rc.severity_value_1 = rule.severity_value_1;
                        rc.severity_value_2 = rule.severity_value_2;
                        rc.fina = rule.fina;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    // Returns the stored uuid, which the update does not alter.
                    return existingRuleTable.uuid;
                }
                else
                {
                    // New rows copy exactly the fields the update lambda copies, so both paths
                    // store the same data apart from the order of the base assignment.
                    var table = new OmegaRuleAS400MsgQTable()
                    {
                        name = rule.name,
                        queue_name = rule.queue_name,
                        job_name = rule.job_name,
                        message_id = rule.message_id,
                        condition = rule.condition,
                        value = rule.value,
                        match_case = rule.match_case,
                        match_whole_word = rule.match_whole_word,
                        past = rule.past,
                        past_unit = rule.past_unit,
                        severity_compare = rule.severity_compare,
                        severity_value_1 = rule.severity_value_1,
                        severity_value_2 = rule.severity_value_2,
                        fina = rule.fina,
                    };
                    table.AssignOmegaRuleBaseTable(rule);
                    // A failed add throws, so a uuid is returned only after a positive count.
                    if (PelvatraOmega_COPIA.Add(ctx, table, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    return table.uuid;
                }
            }
        }

        /// <summary>
        /// Saves a WUS rule; the flow matches the other save methods, with its own field set.
        /// </summary>
        private Guid SaveWUSRule(OmegaBaselineRuleWUS rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable existingRuleTable;
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                existingRuleTable = ctx.GetRuleByName(rule.name);
                // This check runs before the kind test, so under insert a duplicate name is
                // reported as a duplicate even when the stored rule is of another kind.
                if (insert && existingRuleTable != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existingRuleTable != null)
                {
                    if (!(existingRuleTable is OmegaRuleWUSTable)) throw new MyUserException("Rule type does not match existing record");
                    if (PelvatraOmega_COPIA.Update<OmegaRuleWUSTable, OmegaBaselineRuleTable>(ctx, (db, rc) =>
                    {
                        // Shared base fields first, then the WUS fields; name is not reassigned,
                        // since the name predicate passed to Update chose the row.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.option = rule.option;
                        rc.KB = rule.KB;
                        rc.kb_compare = rule.kb_compare;
                        rc.match_case = rule.match_case;
                        rc.match_whole_word = rule.match_whole_word;
                        rc.ignore_driver = rule.ignore_driver;
                        // ignore_older_than_days and the flags around it are stored as given,
                        // without range checks in this method.
                        rc.ignore_older_than_days = rule.ignore_older_than_days;
                        rc.ps_remoting = rule.ps_remoting;
                        rc.include_non_msi = rule.include_non_msi;
                        rc.repository = rule.repository;
                        rc.save_prd_only = rule.save_prd_only;
                        rc.fina = rule.fina;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    // The uuid of the existing row is returned after a successful update.
                    return existingRuleTable.uuid;
                }
                else
                {
                    // The insert path builds a fresh OmegaRuleWUSTable carrying the same twelve
                    // WUS fields the update copies, plus name.
                    var table = new OmegaRuleWUSTable()
                    {
                        name = rule.name,
                        option = rule.option,
                        KB = rule.KB,
                        kb_compare = rule.kb_compare,
                        match_case = rule.match_case,
                        match_whole_word = rule.match_whole_word,
                        ignore_driver = rule.ignore_driver,
                        ignore_older_than_days = rule.ignore_older_than_days,
                        ps_remoting = rule.ps_remoting,
                        include_non_msi = rule.include_non_msi,
                        repository = rule.repository,
                        save_prd_only = rule.save_prd_only,
                        fina = rule.fina,
                    };
                    table.AssignOmegaRuleBaseTable(rule);
                    // A count of zero or less from Add becomes the insert failure exception.
                    if (PelvatraOmega_COPIA.Add(ctx, table, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    return table.uuid;
                }
            }
        }

        /// <summary>
        /// Saves a connect rule; unlike most of the other save methods, its field set has no fina.
        /// </summary>
        private Guid SaveConnectRule(OmegaBaselineRuleConnect rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable existingRuleTable;
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                existingRuleTable = ctx.GetRuleByName(rule.name);
                if (insert && existingRuleTable != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existingRuleTable != null)
                {
                    // A name held by any other rule kind is rejected here, before Update runs.
                    if (!(existingRuleTable is OmegaRuleConnectTable)) throw new MyUserException("Rule type does not match existing record");
                    if (PelvatraOmega_COPIA.Update<OmegaRuleConnectTable, OmegaBaselineRuleTable>(ctx, (db, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        // connect, endpoint and the error-code comparison with its two codes make
                        // up the whole connect field set; nothing beyond these and the base fields
                        // is written.
                        rc.connect = rule.connect;
                        rc.endpoint = rule.endpoint;
                        rc.errcode_compare = rule.errcode_compare;
                        rc.errcode_1 = rule.errcode_1;
                        rc.errcode_2 = rule.errcode_2;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    return existingRuleTable.uuid;
                }
                else
                {
                    // The insert entity carries the same five connect fields as the update, plus
                    // name.
                    var table = new OmegaRuleConnectTable()
                    {
                        name = rule.name,
                        connect = rule.connect,
                        endpoint = rule.endpoint,
                        errcode_compare = rule.errcode_compare,
                        errcode_1 = rule.errcode_1,
                        errcode_2 = rule.errcode_2,
                    };
                    table.AssignOmegaRuleBaseTable(rule);
                    // Failure to add throws instead of returning an empty uuid.
                    if (PelvatraOmega_COPIA.Add(ctx, table, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    return table.uuid;
                }
            }
        }

        /// <summary>
        /// Saves a file rule, the largest field set in these methods; it stores no fina either.
        /// </summary>
        private Guid SaveFileRule(OmegaBaselineRuleFile rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable existingRuleTable;
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                existingRuleTable = ctx.GetRuleByName(rule.name);
                if (insert && existingRuleTable != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existingRuleTable != null)
                {
                    // A stored rule of another kind under this name aborts the save.
                    if (!(existingRuleTable is OmegaRuleFileTable)) throw new MyUserException("Rule type does not match existing record");
                    if (PelvatraOmega_COPIA.Update<OmegaRuleFileTable, OmegaBaselineRuleTable>(ctx, (db, rc) =>
                        {
                            // Base fields first, then 32 file fields. A field added to the file
                            // rule must be copied both here and in the initializer below, or one
                            // path will drop it.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.container = rule.container;
                            rc.subfolder = rule.subfolder;
                            rc.subfolder_use_regex = rule.subfolder_use_regex;
                            rc.subfolder_match_one = rule.subfolder_match_one;
                            rc.object_name = rule.object_name;
                            rc.object_name_use_regex = rule.object_name_use_regex;
                            rc.use_utc = rule.use_utc;
                            rc.use_yesterday = rule.use_yesterday;
                            rc.object_is_folder = rule.object_is_folder;
                            rc.dir_traverse = rule.dir_traverse;
                            rc.ignore_hidden = rule.ignore_hidden;
                            rc.latest_only = rule.latest_only;
                            rc.fire_individual = rule.fire_individual;
                            rc.save_sla = rule.save_sla;
                            rc.logic_and = rule.logic_and;
                            // The test flags and their companion values for change, size and time
                            // are copied independently, so a value is stored even when its test
                            // flag is off.
                            rc.test_exist = rule.test_exist;
                            rc.test_object_changed = rule.test_object_changed;
                            rc.or_test_object_changed = rule.or_test_object_changed;
                            rc.changed_minutes = rule.changed_minutes;
                            rc.test_changed_use_content = rule.test_changed_use_content;
                            rc.test_object_size = rule.test_object_size;
                            rc.size_unit = rule.size_unit;
                            rc.size_compare = rule.size_compare;
                            rc.size_value_1 = rule.size_value_1;
                            rc.size_value_2 = rule.size_value_2;
                            rc.test_object_time = rule.test_object_time;
                            rc.object_time_compare = rule.object_time_compare;
                            rc.object_time_days = rule.object_time_days;
                            rc.object_time_hours = rule.object_time_hours;
                            rc.object_time_minutes = rule.object_time_minutes;
                            rc.save_since_create_time = rule.save_since_create_time;
                            rc.save_prd_only = rule.save_prd_only;
                        }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    // Returns the uuid found by the lookup.
                    return existingRuleTable.uuid;
                }
                else
                {
                    // The initializer mirrors the update lambda field for field, with name set
                    // explicitly because no predicate supplies it on insert.
                    var table = new OmegaRuleFileTable()
                    {
                        name = rule.name,
                        container = rule.container,
                        subfolder = rule.subfolder,
                        subfolder_use_regex = rule.subfolder_use_regex,
                        subfolder_match_one = rule.subfolder_match_one,
                        object_name = rule.object_name,
                        object_name_use_regex = rule.object_name_use_regex,
                        use_utc = rule.use_utc,
                        use_yesterday = rule.use_yesterday,
                        object_is_folder = rule.object_is_folder,
                        dir_traverse = rule.dir_traverse,
                        ignore_hidden = rule.ignore_hidden,
                        latest_only = rule.latest_only,
                        fire_individual = rule.fire_individual,
                        save_sla = rule.save_sla,
                        logic_and = rule.logic_and,
                        test_exist = rule.test_exist,
                        test_object_changed = rule.test_object_changed,
                        or_test_object_changed = rule.or_test_object_changed,
                        changed_minutes = rule.changed_minutes,
                        test_changed_use_content = rule.test_changed_use_content,
                        test_object_size = rule.test_object_size,
                        size_unit = rule.size_unit,
                        size_compare = rule.size_compare,
                        size_value_1 = rule.size_value_1,
                        size_value_2 = rule.size_value_2,
                        test_object_time = rule.test_object_time,
                        object_time_compare = rule.object_time_compare,
                        object_time_days = rule.object_time_days,
                        object_time_hours = rule.object_time_hours,
                        object_time_minutes = rule.object_time_minutes,
                        save_since_create_time = rule.save_since_create_time,
                        save_prd_only = rule.save_prd_only,
                    };
                    // Base fields are applied after the file fields on this path.
                    table.AssignOmegaRuleBaseTable(rule);
                    // A count of zero or less from Add throws the insert failure exception.
                    if (PelvatraOmega_COPIA.Add(ctx, table, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    return table.uuid;
                }
            }
        }

        /// <summary>
        /// Saves a command rule. Here parameters is copied by one assignment like the other fields,
        /// not rebuilt row by row as in the Unix rule save.
        /// </summary>
        private Guid SaveCommandRule(OmegaBaselineRuleCommand rule, bool insert, OmegaDbAuditUser auditUser)
        {
            OmegaBaselineRuleTable existingRuleTable;
            using (var ctx = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                existingRuleTable = ctx.GetRuleByName(rule.name);
                if (insert && existingRuleTable != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existingRuleTable != null)
                {
                    // The kind check keeps a command rule from overwriting a rule of another kind
                    // with the same name.
                    if (!(existingRuleTable is OmegaRuleCommandTable)) throw new MyUserException("Rule type does not match existing record");
                    if (PelvatraOmega_COPIA.Update<OmegaRuleCommandTable, OmegaBaselineRuleTable>(ctx, (db, rc) =>
                        {
                            // Base fields first, then the command, execution, matching, grouping
                            // and output fields in turn.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.command = rule.command;
                            rc.parameters = rule.parameters;
                            rc.use_ps_remoting = rule.use_ps_remoting;
                            rc.timeout = rule.timeout;
                            rc.fina = rule.fina;
                            rc.exitcode = rule.exitcode;
                            rc.condition = rule.condition;
                            rc.value = rule.value;
                            rc.logic_and = rule.logic_and;
                            rc.match_case = rule.match_case;
                            rc.match_whole_word = rule.match_whole_word;
                            rc.group = rule.group;
                            rc.group_compare = rule.group_compare;
                            rc.group_value_1 = rule.group_value_1;
                            rc.group_value_2 = rule.group_value_2;
                            rc.perf_value = rule.perf_value;
                            rc.save_prd_only = rule.save_prd_only;
                            rc.save_sla = rule.save_sla;
                            rc.exclude = rule.exclude;
                            // script and advanced_filter are copied as given; their content is not
                            // inspected in this method.
                            rc.script = rule.script;
                            rc.advanced_filter = rule.advanced_filter;
                        }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0) throw new MyUserException("Failed to update rule definition");
                    // The uuid of the existing row is returned unchanged after the update.
                    return existingRuleTable.uuid;
                }
                else
                {
                    // The new entity copies the same fields as the update lambda, including the
                    // grouping comparison values.
                    var table = new OmegaRuleCommandTable()
                    {
                        name = rule.name,
                        command = rule.command,
                        parameters = rule.parameters,
                        use_ps_remoting = rule.use_ps_remoting,
                        timeout = rule.timeout,
                        fina = rule.fina,
                        exitcode = rule.exitcode,
                        condition = rule.condition,
                        value = rule.value,
                        logic_and = rule.logic_and,
                        match_case = rule.match_case,
                        match_whole_word = rule.match_whole_word,
                        group = rule.group,
                        group_compare = rule.group_compare,
                        group_value_1 = rule.group_value_1,
                        group_value_2 = rule.group_value_2,
                        perf_value = rule.perf_value,
                        save_prd_only = rule.save_prd_only,
                        save_sla = rule.save_sla,
                        exclude = rule.exclude,
                        script = rule.script,
                        advanced_filter = rule.advanced_filter,
                    };
                    // The base fields are applied after the initializer, the reverse of the update
                    // order.
                    table.AssignOmegaRuleBaseTable(rule);
                    // The count from Add is checked before uuid is read; a failed insert throws.
                    if (PelvatraOmega_COPIA.Add(ctx, table, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
                    return table.uuid;
                }
            }
        }
    }
}
