/*
 * Creates or updates SSL certificate, down and service rule definitions under a rule name that is
 * unique across rule types. Each method opens its own context, finds any rule with that name, and
 * refuses the save when insert is true and the name is taken, or when the stored row is a
 * different rule subtype. A stored rule is changed through PelvatraOmega_COPIA.Update with a
 * field-copying lambda; otherwise a new entity is built and passed to Add. The SSL saver first
 * normalises the PFX password, the down saver rebuilds two ranked child lists, and the service
 * saver rebuilds one unranked list of service entries.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Data.Entity.Infrastructure;
using System.Web;
using System.Web.Http;
using System.Security.Principal;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;
using System.Data.Entity;
using AAMHelper;

using AAM_DATA;
using AAM_DATA.Models;
using AAM_DAL;

using TorsaTor;
using TorsaTor.Models;
using ObnoLia;

using DrareVel;
using TellaVo;

using RalriTor;
using GarroLia;
using static AAM_DAL.AAM_COPIA;
using static ObnoLia.PelvatraOmega_COPIA;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices.Protocols;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Serialization;
using BrireVia;
using TelbeTia;

namespace DalvoTia
{
    public partial class Api
    {
        /// <summary>
        /// Saves an SSL certificate rule. With insert false and no stored rule of that name it
        /// inserts instead, so the call is an upsert. Returns the saved row's uuid.
        /// </summary>
        private Guid SaveSSLCertRule(OmegaBaselineRuleSSLCert rule, bool insert, OmegaDbAuditUser auditUser)
        {
            string pfx_pass;
            // The password is normalised once, before the context opens, so both branches store
            // the same value. Null, empty, or "{default}" in any letter case (the comparison
            // ignores case) become null, so "{Default}" is stored as null. A value starting with
            // "@" is kept unchanged, so "@x" stays "@x". Any other value goes through
            // EncryptOrDecryptPassword with an empty first argument and the flag true, and that
            // result is stored.
            if (string.IsNullOrEmpty(rule.pfx_pass) || string.Compare(rule.pfx_pass, "{default}", true) == 0)
                pfx_pass = null;
            else if (rule.pfx_pass.StartsWith("@"))
                pfx_pass = rule.pfx_pass;
            else
                pfx_pass = DrareVel.Utilities.EncryptOrDecryptPassword(string.Empty, rule.pfx_pass, true);

            // The context is disposed on every exit from the block, including when an exception is
            // thrown.
            using (TorsaTorContext context = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaBaselineRuleTable rt = null;
                // The lookup uses only the name and returns the base rule type, so same-named
                // rules of other kinds are found too.
                rt = SDKRuleMarshalExtension.GetRuleByName(context, rule.name);

                // With insert true, any existing rule of that name stops the save before anything
                // is written.
                if (insert && rt != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (rt != null)
                {
                    // A same-named rule of another subtype is not converted in place, so the save
                    // is refused.
                    if (!(rt is OmegaRuleSSLCertTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Update gets the context, a lambda that copies fields onto the entity it is
                    // handed, a name predicate, the audit user and a trailing false. A result of
                    // zero or less is treated as a failed update.
                    if (PelvatraOmega_COPIA.Update<OmegaRuleSSLCertTable, OmegaBaselineRuleTable>
                        (
                            context,
                            (ctx, rc) =>
                            {
                                // Base fields are copied first, so the certificate-specific
                                // assignments below override anything this helper sets.
                                rc.AssignOmegaRuleBaseTable(rule);
                                rc.location = rule.location;
                                rc.container = rule.container;
                                rc.subfolder = rule.subfolder;
                                rc.subfolder_match_one = rule.subfolder_match_one;
                                rc.subfolder_use_regex = rule.subfolder_use_regex;
                                rc.object_name = rule.object_name;
                                rc.object_name_use_regex = rule.object_name_use_regex;
                                rc.dir_traverse = rule.dir_traverse;
                                // The normalised pfx_pass from above is stored here, not the raw
                                // input.
                                rc.pfx_pass = pfx_pass;
                                rc.not_use_ps = rule.not_use_ps;
                                rc.include_current_user = rule.include_current_user;
                                rc.subject_condition = rule.subject_condition;
                                rc.subject_value = rule.subject_value;
                                rc.subject_match_case = rule.subject_match_case;
                                rc.subject_match_whole_word = rule.subject_match_whole_word;
                                rc.issuer_condition = rule.issuer_condition;
                                rc.issuer_value = rule.issuer_value;
                                rc.issuer_match_case = rule.issuer_match_case;
                                rc.issuer_match_whole_word = rule.issuer_match_whole_word;
                                rc.ignore_self_signed = rule.ignore_self_signed;
                                rc.untrusted = rule.untrusted;
                                rc.expiring = rule.expiring;
                                rc.expired = rule.expired;
                                rc.SSLMode = rule.SSLMode;
                                rc.service = rule.service;
                                rc.port = rule.port;
                                // This rule type has no child collections, so the update consists
                                // only of scalar copies.
                                rc.fina = rule.fina;
                            },
                            m => m.name == rule.name, GetDbAuditUser(auditUser), false
                        ) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // Updating keeps the row's identity, so the uuid found by name is returned.
                    return rt.uuid;
                }
                else
                {
                    // Reached whenever no rule with this name exists, whatever the insert flag
                    // was.
                    OmegaRuleSSLCertTable rtNew = new OmegaRuleSSLCertTable
                        {
                            name = rule.name,
                            location = rule.location,
                            container = rule.container,
                            subfolder = rule.subfolder,
                            subfolder_match_one = rule.subfolder_match_one,
                            subfolder_use_regex = rule.subfolder_use_regex,
                            object_name = rule.object_name,
                            object_name_use_regex = rule.object_name_use_regex,
                            pfx_pass = pfx_pass,
                            dir_traverse = rule.dir_traverse,
                            not_use_ps = rule.not_use_ps,
                            include_current_user = rule.include_current_user,
                            subject_condition = rule.subject_condition,
                            subject_value = rule.subject_value,
                            subject_match_case = rule.subject_match_case,
                            subject_match_whole_word = rule.subject_match_whole_word,
                            issuer_condition = rule.issuer_condition,
                            issuer_value = rule.issuer_value,
                            issuer_match_case = rule.issuer_match_case,
                            issuer_match_whole_word = rule.issuer_match_whole_word,
                            ignore_self_signed = rule.ignore_self_signed,
                            untrusted = rule.untrusted,
                            expired = rule.expired,
                            expiring = rule.expiring,
                            SSLMode = rule.SSLMode,
                            service = rule.service,
                            port = rule.port,
                            fina = rule.fina
                        };

                    OmegaRuleSSLCertTable r = rtNew;
                    // Called after the initializer, so anything it sets overrides the values given
                    // there.
                    r.AssignOmegaRuleBaseTable(rule);

                    // A result of zero or less from Add counts as a failed insert.
                    if (PelvatraOmega_COPIA.Add<OmegaRuleSSLCertTable>(context, r, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The uuid is read only after Add succeeds.
                    return r.uuid;
                }
            }
        }

        /// <summary>
        /// Saves a down rule. Besides its scalar fields, it rebuilds two child lists, TCP scripts
        /// and cascaded logic steps, and each list carries its own rank.
        /// </summary>
        private Guid SaveDownRule(OmegaBaselineRuleDown rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (TorsaTorContext context = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaBaselineRuleTable rt = null;
                // The name lookup spans all rule types.
                rt = SDKRuleMarshalExtension.GetRuleByName(context, rule.name);

                // With insert true, a taken name throws before any write.
                if (insert && rt != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (rt != null)
                {
                    // Refuses to overwrite a same-named rule of another subtype.
                    if (!(rt is OmegaRuleDownTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The lambda edits the tracked down entity. Child deletions are recorded on
                    // the outer context, not on the lambda's ctx argument.
                    if (ObnoLia.PelvatraOmega_COPIA.Update<OmegaRuleDownTable, OmegaBaselineRuleTable>
                        (
                            context,
                            (ctx, rc) =>
                            {
                                // Base fields first, so the down-specific assignments win.
                                rc.AssignOmegaRuleBaseTable(rule);
                                rc.option = rule.option;
                                rc.use_snmp = rule.use_snmp;
                                rc.exist_file_path = rule.exist_file_path;
                                rc.save_response_time = rule.save_response_time;
                                rc.rpc_packet_privacy = rule.rpc_packet_privacy;
                                rc.ping_first = rule.ping_first;
                                rc.double_check = rule.double_check;
                                rc.final_method = rule.final_method;
                                rc.final_unc_path = rule.final_unc_path;
                                rc.api_timeout = rule.api_timeout;
                                rc.api_retry = rule.api_retry;
                                rc.ignore_error_codes = rule.ignore_error_codes;

                                rc.ping_blast_count = rule.ping_blast_count;
                                rc.ping_blast_buffer_size = rule.ping_blast_buffer_size;
                                rc.ping_blast_ttl = rule.ping_blast_ttl;
                                rc.ping_blast_loss = rule.ping_blast_loss;
                                rc.ping_blast_latency = rule.ping_blast_latency;

                                rc.tcp_port = rule.tcp_port;
                                rc.ssl = rule.ssl;


                                rc.query_hardware = rule.query_hardware;
                                rc.query_hardware_hours = rule.query_hardware_hours;

                                // Each child list is handled on its own. A null list clears that
                                // navigation without marking stored rows deleted. There is no
                                // early return, so the cascaded logic below is processed either
                                // way.
                                if (rule.tcp_scripts == null)
                                    rc.omegaruledownscripts = null;
                                else
                                {
                                    // ToList snapshots the collection so that marking entries
                                    // deleted does not disturb the loop.
                                    if (rc.omegaruledownscripts != null)
                                        foreach (OmegaRuleDownScriptTable rd in rc.omegaruledownscripts.ToList())
                                            context.Entry(rd).State = System.Data.Entity.EntityState.Deleted;

                                    // This counter exists only in this block, so scripts are
                                    // ranked 1..n in input order on every save.
                                    int r = 0;
                                    rc.omegaruledownscripts = new List<OmegaRuleDownScriptTable>();
                                    foreach (OmegaRuleDownScript rs in rule.tcp_scripts)
                                    {
                                        OmegaRuleDownScriptTable st = new OmegaRuleDownScriptTable
                                        {
                                            rank = ++r,
                                            send = rs.send,
                                            keywords = rs.keywords,
                                            match_case = rs.match_case,
                                            use_regexp = rs.use_regexp,
                                            end_with_newline = rs.end_with_newline
                                        };
                                        rc.omegaruledownscripts.Add(st);
                                    }
                                }

                                // The cascaded logic list follows the same null rule, independent
                                // of the scripts. Example: tcp_scripts null and two logic steps
                                // gives a null scripts navigation and logic rebuilt with ranks 1
                                // and 2.
                                if (rule.cascaded_logic == null)
                                    rc.omegaruledowncascadelogics = null;
                                else
                                {
                                    // Stored logic rows are marked deleted only when a new,
                                    // non-null list is supplied.
                                    if (rc.omegaruledowncascadelogics != null)
                                        foreach (OmegaRuleDownCascadeLogicTable rl in rc.omegaruledowncascadelogics.ToList())
                                            context.Entry(rl).State = System.Data.Entity.EntityState.Deleted;

                                    // A separate counter starts at 0, so logic ranks begin at 1
                                    // however many scripts there are.
                                    int r = 0;
                                    rc.omegaruledowncascadelogics = new List<OmegaRuleDownCascadeLogicTable>();
                                    foreach (OmegaRuleDownCascadedLogic rl in rule.cascaded_logic)
                                    {
                                        OmegaRuleDownCascadeLogicTable lt = new OmegaRuleDownCascadeLogicTable
                                        {
                                            rank = ++r,
                                            option = rl.option,
                                            parameters = rl.parameters,
                                            success = rl.success,
                                            failure = rl.failure
                                        };
                                        rc.omegaruledowncascadelogics.Add(lt);
                                    }

                                }
                            },
                            m => m.name == rule.name, GetDbAuditUser(auditUser), false
                        ) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The uuid of the row found by name is returned unchanged.
                    return rt.uuid;
                }
                else
                {
                    // The insert path starts from the scalar fields the initializer sets.
                    OmegaRuleDownTable rtTCP = new OmegaRuleDownTable
                        {
                            name = rule.name,
                            option = rule.option,
                            use_snmp = rule.use_snmp,
                            exist_file_path = rule.exist_file_path,
                            save_response_time = rule.save_response_time,
                            rpc_packet_privacy = rule.rpc_packet_privacy,
                            ping_first = rule.ping_first,
                            double_check = rule.double_check,
                            api_timeout = rule.api_timeout,
                            api_retry = rule.api_retry,
                            ignore_error_codes = rule.ignore_error_codes,
                            final_method = rule.final_method,
                            final_unc_path = rule.final_unc_path,
                            ping_blast_count = rule.ping_blast_count,
                            ping_blast_buffer_size = rule.ping_blast_buffer_size,
                            ping_blast_ttl = rule.ping_blast_ttl,
                            ping_blast_loss = rule.ping_blast_loss,
                            ping_blast_latency = rule.ping_blast_latency
                        };
                    // The base-rule helper runs after the initializer, so it can override those
                    // values.
                    rtTCP.AssignOmegaRuleBaseTable(rule);
                    // tcp_port, ssl and the two query_hardware fields are set after the helper, so
                    // they always hold the rule's own values.
                    rtTCP.tcp_port = rule.tcp_port;
                    rtTCP.ssl = rule.ssl;
                    rtTCP.query_hardware = rule.query_hardware;
                    rtTCP.query_hardware_hours = rule.query_hardware_hours;


                    // Null leaves no script rows; an empty list gives an empty collection.
                    if (rule.tcp_scripts == null)
                        rtTCP.omegaruledownscripts = null;
                    else
                    {
                        rtTCP.omegaruledownscripts = new List<OmegaRuleDownScriptTable>();
                        // Scripts are ranked 1..n in input order, matching the update path.
                        int r = 0;
                        foreach (OmegaRuleDownScript ru in rule.tcp_scripts)
                        {
                            OmegaRuleDownScriptTable st = new OmegaRuleDownScriptTable
                            {
                                rank = ++r,
                                send = ru.send,
                                keywords = ru.keywords,
                                match_case = ru.match_case,
                                use_regexp = ru.use_regexp,
                                end_with_newline = ru.end_with_newline
                            };
                            rtTCP.omegaruledownscripts.Add(st);
                        }

                    }

                    // Cascaded logic is built independently of the scripts, with its own rank
                    // sequence starting at 1.
                    if (rule.cascaded_logic == null)
                        rtTCP.omegaruledowncascadelogics = null;
                    else
                    {
                        rtTCP.omegaruledowncascadelogics = new List<OmegaRuleDownCascadeLogicTable>();
                        int r = 0;
                        foreach (OmegaRuleDownCascadedLogic rl in rule.cascaded_logic)
                        {
                            OmegaRuleDownCascadeLogicTable lt = new OmegaRuleDownCascadeLogicTable
                            {
                                rank = ++r,
                                option = rl.option,
                                parameters = rl.parameters,
                                success = rl.success,
                                failure = rl.failure
                            };
                            rtTCP.omegaruledowncascadelogics.Add(lt);
                        }

                    }

                    // Parent and both child lists go to Add as one graph, and a result of zero or
                    // less fails the insert.
                    if (ObnoLia.PelvatraOmega_COPIA.Add<OmegaRuleDownTable>(context, rtTCP, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The uuid is read only after a successful Add.
                    return rtTCP.uuid;
                }
            }
        }

        /// <summary>
        /// Saves a service rule. Its child rows are individual service entries taken from
        /// rule.omegaruleoneservices.
        /// </summary>
        private Guid SaveServiceRule(OmegaBaselineRuleService rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (TorsaTorContext context = PelvatraOmega_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaBaselineRuleTable rt = null;
                // The lookup covers every rule type.
                rt = SDKRuleMarshalExtension.GetRuleByName(context, rule.name);

                // With insert true, a taken name throws before any write.
                if (insert && rt != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (rt != null)
                {
                    // Refuses to overwrite a same-named rule of another subtype.
                    if (!(rt is OmegaRuleServiceTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The lambda edits the tracked service entity, and entry deletions go through
                    // the outer context. A result of zero or less fails the update.
                    if (ObnoLia.PelvatraOmega_COPIA.Update<OmegaRuleServiceTable, OmegaBaselineRuleTable>
                        (
                            context,
                            (ctx, rc) =>
                            {
                                // Base fields are copied before the service-specific ones, so the
                                // latter take precedence.
                                rc.AssignOmegaRuleBaseTable(rule);
                                rc.stalled = rule.stalled;
                                rc.installed = rule.installed;
                                rc.not_installed = rule.not_installed;
                                rc.running = rule.running;
                                rc.stopped = rule.stopped;
                                rc.paused = rule.paused;
                                rc.start_pending = rule.start_pending;
                                rc.stop_pending = rule.stop_pending;
                                rc.continue_pending = rule.continue_pending;
                                rc.pause_pending = rule.pause_pending;
                                rc.method = rule.method;
                                rc.check_auto_start = rule.check_auto_start;
                                rc.auto_name_pattern = rule.auto_name_pattern;
                                rc.auto_name_use_regexp = rule.auto_name_use_regexp;
                                rc.action = rule.action;
                                rc.fire_even_corrected = rule.fire_even_corrected;
                                rc.fire_individual = rule.fire_individual;
                                rc.fina = rule.fina;
                                rc.ignore_disabled = rule.ignore_disabled;
                                rc.ignore_delay_start = rule.ignore_delay_start;

                                // A null entry list clears the navigation without marking stored
                                // entries deleted.
                                if (rule.omegaruleoneservices == null)
                                    rc.omegaruleoneservices = null;
                                else
                                {
                                    // The ToList snapshot lets the loop mark each stored entry
                                    // deleted without disturbing the enumeration.
                                    if (rc.omegaruleoneservices != null)
                                        foreach (OmegaRuleOneServiceTable ro in rc.omegaruleoneservices.ToList())
                                            context.Entry(ro).State = System.Data.Entity.EntityState.Deleted;

                                    // Service entries have no rank; their order is only the order
                                    // in which they are added here.
                                    rc.omegaruleoneservices = new List<OmegaRuleOneServiceTable>();
                                    foreach (OmegaRuleOneService ro in rule.omegaruleoneservices)
                                    {
                                        OmegaRuleOneServiceTable ot = new OmegaRuleOneServiceTable
                                        {
                                            display_name = ro.display_name,
                                            service_name = ro.service_name,
                                            use_regexp = ro.use_regexp,
                                            use_macro = ro.use_macro
                                        };
                                        rc.omegaruleoneservices.Add(ot);
                                    }
                                }
                            },
                            m => m.name == rule.name, GetDbAuditUser(auditUser), false
                        ) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The existing row keeps its identity, so its uuid is returned.
                    return rt.uuid;
                }
                else
                {

                    // Reached whenever no rule with this name exists.
                    OmegaRuleServiceTable rtService = new OmegaRuleServiceTable
                        {
                            name = rule.name,
                            stalled = rule.stalled,
                            installed = rule.installed,
                            not_installed = rule.not_installed,
                            running = rule.running,
                            stopped = rule.stopped,
                            paused = rule.paused,
                            start_pending = rule.start_pending,
                            stop_pending = rule.stop_pending,
                            continue_pending = rule.continue_pending,
                            pause_pending = rule.pause_pending,
                            method = rule.method,
                            check_auto_start = rule.check_auto_start,
                            auto_name_pattern = rule.auto_name_pattern,
                            auto_name_use_regexp = rule.auto_name_use_regexp,
                            action = rule.action,
                            fire_even_corrected = rule.fire_even_corrected,
                            fire_individual = rule.fire_individual,
                            fina = rule.fina,
                            ignore_disabled = rule.ignore_disabled,
                            ignore_delay_start = rule.ignore_delay_start
                        };
                    // Runs after the initializer, so its writes take precedence over the values
                    // above.
                    rtService.AssignOmegaRuleBaseTable(rule);
                    // Null gives no entry rows; an empty list gives an empty collection.
                    if (rule.omegaruleoneservices == null)
                        rtService.omegaruleoneservices = null;
                    else
                    {
                        rtService.omegaruleoneservices = new List<OmegaRuleOneServiceTable>();
                        foreach (OmegaRuleOneService ro in rule.omegaruleoneservices)
                        {
                            OmegaRuleOneServiceTable ot = new OmegaRuleOneServiceTable
                            {
                                display_name = ro.display_name,
                                service_name = ro.service_name,
                                use_regexp = ro.use_regexp,
                                use_macro = ro.use_macro
                            };
                            rtService.omegaruleoneservices.Add(ot);
                        }
                    }
                    // A result of zero or less from Add is reported as a failed insert.
                    if (ObnoLia.PelvatraOmega_COPIA.Add<OmegaRuleServiceTable>(context, rtService, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The uuid is read only after Add succeeds.
                    return rtService.uuid;
                }
            }
        }
    }
}
