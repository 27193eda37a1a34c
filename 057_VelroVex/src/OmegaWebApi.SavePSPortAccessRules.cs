/*
 * Stores rule definitions by name for four rule kinds: PS rules, DeviceMagicPort rules,
 * remote-access VPN activity rules and remote-access VPN global statistics rules. Each method
 * opens a database context under the caller's audit user and looks the rule up by name. It rejects
 * a name clash when an insert is requested, and also rejects a row of a different rule type. It
 * then either hands a field-copying lambda to the shared Update helper or builds a new table
 * object for Add. A count of zero or less from either helper becomes a user exception; otherwise
 * the method returns the stored row's uuid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaVo;
using PelriMex;

namespace VelroVex
{
    public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
        /// <summary>
        /// Inserts or updates a PS rule, including its child parameter rows. The insert flag only
        /// forbids an existing name; it does not forbid a missing one. With insert=true and a row
        /// named "r1" present, the call throws a duplicate error. With insert=false and no such
        /// row, the call takes the insert branch, so an update request for an unknown name creates
        /// the rule.
        /// </summary>
        private Guid SavePSRule(TellaVo.OmegaBaselineRulePS rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
        {
            // This one context is passed to the name lookup, to Update and to Add, and the using
            // block disposes it on every exit path, including the user exceptions thrown below.
            using (var context = GarraTo.PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // The lookup returns the base rule type, so o can hold a row of any rule kind. A
                // null value means no rule carries this name.
                RalriTor.OmegaSDKRuleTable o;
                try
                {
                    // The name is the only key used for the lookup. The Update predicate further
                    // down matches on the same name, so both calls address the same row.
                    o = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                // Checking duplicates before anything else means a rejected insert leaves the
                // stored rule untouched.
                if (insert && o != null)
                {
                    throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                // A row with this name exists, and insert is false, so the branch below overwrites
                // it in place.
                if (o != null)
                {
                    // A rule of another kind may already own the name, because the lookup is not
                    // limited to PS rows. Throwing here keeps a PS save from writing PS fields
                    // onto, for example, a DeviceMagicPort row.
                    if (!(o is RalriTor.OmegaSDKRulePSTable))
                    {
                        throw new DrareVel.MyUserException("Rule type does not match existing record");
                    }
                    // Update receives the context, a lambda that copies the request onto the
                    // matched row, a predicate selecting the row by name, and the audit user. Its
                    // int result is compared with zero, and any value of zero or less is reported
                    // as a failed update.
                    if (GarraTo.PelvatraOmegaforSNMP_COPIA.Update<RalriTor.OmegaSDKRulePSTable, RalriTor.OmegaSDKRuleTable>(context, (c, r) =>
                    {
                        // The shared base fields are copied first, and the PS-specific columns
                        // follow. Any field added to the PS rule must be copied both here and in
                        // the insert branch, or it will be saved on only one of the two paths.
                        r.AssignOmegaRuleBaseTable(rule);
                        r.timeout = rule.timeout;
                        r.broken_if_timeout = rule.broken_if_timeout;
                        r.script = rule.script;
                        r.title = rule.title;
                        r.title = rule.title;
                        r.hide_script = rule.hide_script;
                        r.pre_script = rule.pre_script;
                        // The old parameter rows are removed before the collection is replaced.
                        // Without this step, the previous child rows would be left in the database
                        // next to the new ones. ToList takes a snapshot so that changing entity
                        // states, which can alter the navigation collection, does not disturb the
                        // loop.
                        if (r.omegasdkrulepsparams != null)
                        {
                            foreach (var p in r.omegasdkrulepsparams.ToList())
                            {
                                // In Entity Framework, an entity marked Deleted is removed from
                                // the database when the context's pending changes are saved.
                                context.Entry(p).State = System.Data.Entity.EntityState.Deleted;
                            }
                        }
                        // A null parameter list and an empty one differ only in what the
                        // navigation property holds afterwards. In both cases, every old parameter
                        // row has already been marked for deletion above.
                        if (rule.parameters == null)
                        {
                            r.omegasdkrulepsparams = null;
                        }
                        else
                        {
                            // The request's parameters are rebuilt as fresh entities, so an update
                            // with 2 parameters on a rule that had 3 ends with 3 rows deleted and
                            // 2 new rows added. Matching old and new rows is never attempted.
                            r.omegasdkrulepsparams = new List<RalriTor.OmegaSDKRulePSParamTable>();
                            foreach (var p in rule.parameters)
                            {
                                var paramp = new RalriTor.OmegaSDKRulePSParamTable();
                                paramp.name = p.name;
                                paramp.value = p.value;
                                paramp.type = p.type;
                                r.omegasdkrulepsparams.Add(paramp);
                            }
                        }
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        // This is reached when Update reports a count of zero or less, for example
                        // when the name predicate matched nothing.
                        throw new DrareVel.MyUserException("Failed to update rule definition");
                    }
                    // The uuid comes from the row found by the lookup, not from anything Update
                    // returns.
                    return o.uuid;
                }
                else
                {
                    // No row with this name exists, so a new PS table object is created.
                    var ro = new RalriTor.OmegaSDKRulePSTable();
                    ro.name = rule.name;
                    ro.timeout = rule.timeout;
                    ro.broken_if_timeout = rule.broken_if_timeout;
                    ro.script = rule.script;
                    ro.title = rule.title;
                    ro.hide_script = rule.hide_script;
                    ro.pre_script = rule.pre_script;
                    // On this path the base fields are copied after the PS-specific ones. On the
                    // update path they are copied first, so a base assignment that touched the
                    // same columns would win here but lose there.
                    ro.AssignOmegaRuleBaseTable(rule);
                    // The child list is built the same way as on the update path, with no
                    // deletions needed because the rule is new.
                    if (rule.parameters == null)
                    {
                        ro.omegasdkrulepsparams = null;
                    }
                    else
                    {
                        ro.omegasdkrulepsparams = new List<RalriTor.OmegaSDKRulePSParamTable>();
                        foreach (var p in rule.parameters)
                        {
                            var paramp = new RalriTor.OmegaSDKRulePSParamTable();
                            paramp.name = p.name;
                            paramp.value = p.value;
                            paramp.type = p.type;
                            ro.omegasdkrulepsparams.Add(paramp);
                        }
                    }
                    // Add is given the new object and the audit user. A count of zero or less is
                    // reported as a failed insert.
                    if (GarraTo.PelvatraOmegaforSNMP_COPIA.Add(context, ro, GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new DrareVel.MyUserException("Failed to insert new rule definition");
                    }
                    // The uuid returned is whatever ro carries after Add has run.
                    return ro.uuid;
                }
            }
        }

        /// <summary>
        /// Inserts or updates a DeviceMagicPort rule, which holds only flat columns and no child
        /// rows. The flow matches the PS method: name lookup, duplicate check, type check, then
        /// Update or Add. Here the context is released by try/finally instead of a using block.
        /// </summary>
        private Guid SaveDeviceMagicPortRule(PeltaZo.OmegaSDKRuleDeviceMagicPort rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
        {
            // The context is created before the try block, so a failure inside GetDbContext never
            // reaches the finally block. The null check there guards the Dispose call.
            var context = GarraTo.PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            try
            {
                RalriTor.OmegaSDKRuleTable o;
                try
                {
                    // The lookup searches rules of every kind, and a null result means the name is
                    // unused.
                    o = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                // With insert=false and no matching row, control falls to the else branch below
                // and creates the rule.
                if (insert && o != null)
                {
                    throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                if (o != null)
                {
                    // A row of another rule kind that holds this name is rejected rather than
                    // being overwritten with port fields.
                    if (!(o is SynoRa.Models.OmegaSDKRuleDeviceMagicPortTable))
                    {
                        throw new DrareVel.MyUserException("Rule type does not match existing record");
                    }
                    // The lambda copies the filter, ping and port-status flags. It then copies
                    // five threshold groups of six fields each: ping blast loss, ping blast
                    // latency, inbound Mbps, outbound Mbps and combined Mbps. Each group runs from
                    // acceptable_operation to major_overload and ends with a save_prd_only field.
                    // The insert branch repeats the same list, so the two must be kept in step.
                    if (GarraTo.PelvatraOmegaforSNMP_COPIA.Update<SynoRa.Models.OmegaSDKRuleDeviceMagicPortTable, RalriTor.OmegaSDKRuleTable>(context, (c, r) =>
                    {
                        r.AssignOmegaRuleBaseTable(rule);
                        r.context_names = rule.context_names;
                        r.filter_option = rule.filter_option;
                        r.filter_compare = rule.filter_compare;
                        r.filter_value = rule.filter_value;
                        r.ping_host = rule.ping_host;
                        r.ping_neighbors = rule.ping_neighbors;
                        r.port_down = rule.port_down;
                        r.port_status_changed = rule.port_status_changed;
                        r.correct_port_status_changed = rule.correct_port_status_changed;
                        r.ping_blast_count = rule.ping_blast_count;
                        r.ping_blast_buffer_size = rule.ping_blast_buffer_size;
                        r.ping_blast_ttl = rule.ping_blast_ttl;
                        r.ping_blast_loss_acceptable_operation = rule.ping_blast_loss_acceptable_operation;
                        r.ping_blast_loss_approaching_limit = rule.ping_blast_loss_approaching_limit;
                        r.ping_blast_loss_at_limit = rule.ping_blast_loss_at_limit;
                        r.ping_blast_loss_exceed_limit = rule.ping_blast_loss_exceed_limit;
                        r.ping_blast_loss_major_overload = rule.ping_blast_loss_major_overload;
                        r.ping_blast_loss_save_prd_only = rule.ping_blast_loss_save_prd_only;
                        r.ping_blast_latency_acceptable_operation = rule.ping_blast_latency_acceptable_operation;
                        r.ping_blast_latency_approaching_limit = rule.ping_blast_latency_approaching_limit;
                        r.ping_blast_latency_at_limit = rule.ping_blast_latency_at_limit;
                        r.ping_blast_latency_exceed_limit = rule.ping_blast_latency_exceed_limit;
                        r.ping_blast_latency_major_overload = rule.ping_blast_latency_major_overload;
                        r.ping_blast_latency_save_prd_only = rule.ping_blast_latency_save_prd_only;
                        r.in_mbps_acceptable_operation = rule.in_mbps_acceptable_operation;
                        r.in_mbps_approaching_limit = rule.in_mbps_approaching_limit;
                        r.in_mbps_at_limit = rule.in_mbps_at_limit;
                        r.in_mbps_exceed_limit = rule.in_mbps_exceed_limit;
                        r.in_mbps_major_overload = rule.in_mbps_major_overload;
                        r.in_mbps_save_prd_only = rule.in_mbps_save_prd_only;
                        r.out_mbps_acceptable_operation = rule.out_mbps_acceptable_operation;
                        r.out_mbps_approaching_limit = rule.out_mbps_approaching_limit;
                        r.out_mbps_at_limit = rule.out_mbps_at_limit;
                        r.out_mbps_exceed_limit = rule.out_mbps_exceed_limit;
                        r.out_mbps_major_overload = rule.out_mbps_major_overload;
                        r.out_mbps_save_prd_only = rule.out_mbps_save_prd_only;
                        r.inout_mbps_acceptable_operation = rule.inout_mbps_acceptable_operation;
                        r.inout_mbps_approaching_limit = rule.inout_mbps_approaching_limit;
                        r.inout_mbps_at_limit = rule.inout_mbps_at_limit;
                        r.inout_mbps_exceed_limit = rule.inout_mbps_exceed_limit;
                        r.inout_mbps_major_overload = rule.inout_mbps_major_overload;
                        r.inout_mbps_save_prd_only = rule.inout_mbps_save_prd_only;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        throw new DrareVel.MyUserException("Failed to update rule definition");
                    }
                    // The uuid is taken from the row located by the earlier lookup.
                    return o.uuid;
                }
                else
                {
                    // The insert branch copies the same fields as the update lambda, but sets the
                    // name explicitly before the base fields.
                    var ro = new SynoRa.Models.OmegaSDKRuleDeviceMagicPortTable();
                    ro.name = rule.name;
                    ro.AssignOmegaRuleBaseTable(rule);
                    ro.context_names = rule.context_names;
                    ro.filter_option = rule.filter_option;
                    ro.filter_compare = rule.filter_compare;
                    ro.filter_value = rule.filter_value;
                    ro.ping_host = rule.ping_host;
                    ro.ping_neighbors = rule.ping_neighbors;
                    ro.port_down = rule.port_down;
                    ro.port_status_changed = rule.port_status_changed;
                    ro.correct_port_status_changed = rule.correct_port_status_changed;
                    ro.ping_blast_count = rule.ping_blast_count;
                    ro.ping_blast_buffer_size = rule.ping_blast_buffer_size;
                    ro.ping_blast_ttl = rule.ping_blast_ttl;
                    ro.ping_blast_loss_acceptable_operation = rule.ping_blast_loss_acceptable_operation;
                    ro.ping_blast_loss_approaching_limit = rule.ping_blast_loss_approaching_limit;
                    ro.ping_blast_loss_at_limit = rule.ping_blast_loss_at_limit;
                    ro.ping_blast_loss_exceed_limit = rule.ping_blast_loss_exceed_limit;
                    ro.ping_blast_loss_major_overload = rule.ping_blast_loss_major_overload;
                    ro.ping_blast_loss_save_prd_only = rule.ping_blast_loss_save_prd_only;
                    ro.ping_blast_latency_acceptable_operation = rule.ping_blast_latency_acceptable_operation;
                    ro.ping_blast_latency_approaching_limit = rule.ping_blast_latency_approaching_limit;
                    ro.ping_blast_latency_at_limit = rule.ping_blast_latency_at_limit;
                    ro.ping_blast_latency_exceed_limit = rule.ping_blast_latency_exceed_limit;
                    ro.ping_blast_latency_major_overload = rule.ping_blast_latency_major_overload;
                    ro.ping_blast_latency_save_prd_only = rule.ping_blast_latency_save_prd_only;
                    ro.in_mbps_acceptable_operation = rule.in_mbps_acceptable_operation;
                    ro.in_mbps_approaching_limit = rule.in_mbps_approaching_limit;
                    ro.in_mbps_at_limit = rule.in_mbps_at_limit;
                    ro.in_mbps_exceed_limit = rule.in_mbps_exceed_limit;
                    ro.in_mbps_major_overload = rule.in_mbps_major_overload;
                    ro.in_mbps_save_prd_only = rule.in_mbps_save_prd_only;
                    ro.out_mbps_acceptable_operation = rule.out_mbps_acceptable_operation;
                    ro.out_mbps_approaching_limit = rule.out_mbps_approaching_limit;
                    ro.out_mbps_at_limit = rule.out_mbps_at_limit;
                    ro.out_mbps_exceed_limit = rule.out_mbps_exceed_limit;
                    ro.out_mbps_major_overload = rule.out_mbps_major_overload;
                    ro.out_mbps_save_prd_only = rule.out_mbps_save_prd_only;
                    ro.inout_mbps_acceptable_operation = rule.inout_mbps_acceptable_operation;
                    ro.inout_mbps_approaching_limit = rule.inout_mbps_approaching_limit;
                    ro.inout_mbps_at_limit = rule.inout_mbps_at_limit;
                    ro.inout_mbps_exceed_limit = rule.inout_mbps_exceed_limit;
                    ro.inout_mbps_major_overload = rule.inout_mbps_major_overload;
                    ro.inout_mbps_save_prd_only = rule.inout_mbps_save_prd_only;
                    // A non-positive count from Add becomes a user exception. Otherwise the new
                    // object's uuid is returned.
                    if (GarraTo.PelvatraOmegaforSNMP_COPIA.Add(context, ro, GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new DrareVel.MyUserException("Failed to insert new rule definition");
                    }
                    return ro.uuid;
                }
            }
            finally
            {
                // This disposes the context on both the normal return and the exception paths
                // above.
                if (context != null)
                {
                    context.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts or updates a remote-access VPN activity rule, using the same name-keyed flow as
        /// the other methods in this file. Its fields are session checks (location, multiple), a
        /// duration limit, three Mbps limits, and user and client comparisons with their values.
        /// </summary>
        private Guid SaveCISCORemoteAccessVPNActivityRule(PeltaZo.OmegaSDKRuleCISCORemoteAccessVPNActivity rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
        {
            // Creation happens outside the try block, so a context that fails to open is never
            // disposed here, and none exists to dispose.
            var context = GarraTo.PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            try
            {
                RalriTor.OmegaSDKRuleTable o;
                try
                {
                    // A null result sends the call to the insert branch, whatever the insert flag
                    // says.
                    o = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                // Only an insert request turns an existing name into an error. An update with an
                // existing name proceeds.
                if (insert && o != null)
                {
                    throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                if (o != null)
                {
                    // This type check stops the save from overwriting a different rule kind that
                    // happens to share the name.
                    if (!(o is SynoRa.Models.OmegaSDKRuleCISCORemoteAccessVPNActivityTable))
                    {
                        throw new DrareVel.MyUserException("Rule type does not match existing record");
                    }
                    // The predicate selects the row by the request's name, and the lambda copies
                    // the base fields first, then the activity-specific ones. A result of zero or
                    // less is treated as a failed update.
                    if (GarraTo.PelvatraOmegaforSNMP_COPIA.Update<SynoRa.Models.OmegaSDKRuleCISCORemoteAccessVPNActivityTable, RalriTor.OmegaSDKRuleTable>(context, (c, r) =>
                    {
                        r.AssignOmegaRuleBaseTable(rule);
                        r.context_names = rule.context_names;
                        r.check_location = rule.check_location;
                        r.check_multiple = rule.check_multiple;
                        r.duration_limit = rule.duration_limit;
                        r.in_mbps_limit = rule.in_mbps_limit;
                        r.out_mbps_limit = rule.out_mbps_limit;
                        r.inout_mbps_limit = rule.inout_mbps_limit;
                        r.user_compare = rule.user_compare;
                        r.user_value = rule.user_value;
                        r.client_compare = rule.client_compare;
                        r.client_value = rule.client_value;
                        r.save_prd_only = rule.save_prd_only;
                        r.fina = rule.fina;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        throw new DrareVel.MyUserException("Failed to update rule definition");
                    }
                    // The existing row's uuid is returned unchanged by the update.
                    return o.uuid;
                }
                else
                {
                    // New activity rule. The field list here must match the update lambda above
                    // for an inserted rule to equal an updated one.
                    var ro = new SynoRa.Models.OmegaSDKRuleCISCORemoteAccessVPNActivityTable();
                    ro.name = rule.name;
                    ro.AssignOmegaRuleBaseTable(rule);
                    ro.context_names = rule.context_names;
                    ro.check_location = rule.check_location;
                    ro.check_multiple = rule.check_multiple;
                    ro.duration_limit = rule.duration_limit;
                    ro.in_mbps_limit = rule.in_mbps_limit;
                    ro.out_mbps_limit = rule.out_mbps_limit;
                    ro.inout_mbps_limit = rule.inout_mbps_limit;
                    ro.user_compare = rule.user_compare;
                    ro.user_value = rule.user_value;
                    ro.client_compare = rule.client_compare;
                    ro.client_value = rule.client_value;
                    ro.save_prd_only = rule.save_prd_only;
                    ro.fina = rule.fina;
                    // Add writes the new row under the audit user, and a count of zero or less
                    // becomes a user exception.
                    if (GarraTo.PelvatraOmegaforSNMP_COPIA.Add(context, ro, GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new DrareVel.MyUserException("Failed to insert new rule definition");
                    }
                    return ro.uuid;
                }
            }
            finally
            {
                // This releases the context opened at the top of the method, on every exit.
                if (context != null)
                {
                    context.Dispose();
                }
            }
        }

        /// <summary>
        /// Inserts or updates a remote-access VPN global statistics rule. It follows the same
        /// sequence: open the context, look up by name, check for duplicates and type, then run the
        /// Update lambda or build an object for Add. Its specific fields are a session total, three
        /// Mbps limits and two drop-packet limits.
        /// </summary>
        private Guid SaveCISCORemoteAccessVPNGlobalStatisticsRule(PeltaZo.OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics rule, bool insert, TellaVo.OmegaDbAuditUser auditUser)
        {
            // The context is opened before the try block, so the finally block below only runs
            // once it exists.
            var context = GarraTo.PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            try
            {
                RalriTor.OmegaSDKRuleTable o;
                try
                {
                    // The name lookup covers all rule kinds, which is why the type check further
                    // down is needed.
                    o = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                // An insert request on a name that is already taken is refused before any field is
                // touched.
                if (insert && o != null)
                {
                    throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                if (o != null)
                {
                    // An existing row of another rule kind under this name ends the call with a
                    // user exception.
                    if (!(o is SynoRa.Models.OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable))
                    {
                        throw new DrareVel.MyUserException("Rule type does not match existing record");
                    }
                    // The lambda copies the base fields and then the statistics limits onto the
                    // matched row. The name predicate ties the update to the row found above.
                    if (GarraTo.PelvatraOmegaforSNMP_COPIA.Update<SynoRa.Models.OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable, RalriTor.OmegaSDKRuleTable>(context, (c, r) =>
                    {
                        r.AssignOmegaRuleBaseTable(rule);
                        r.context_names = rule.context_names;
                        r.session_total = rule.session_total;
                        r.in_mbps_limit = rule.in_mbps_limit;
                        r.out_mbps_limit = rule.out_mbps_limit;
                        r.inout_mbps_limit = rule.inout_mbps_limit;
                        r.in_drop_packet_limit = rule.in_drop_packet_limit;
                        r.out_drop_packet_limit = rule.out_drop_packet_limit;
                        r.save_prd_only = rule.save_prd_only;
                        r.fina = rule.fina;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        throw new DrareVel.MyUserException("Failed to update rule definition");
                    }
                    // On success, the uuid of the previously stored row is returned.
                    return o.uuid;
                }
                else
                {
                    // No row with this name exists, so the rule is built from scratch with the
                    // same fields as the update lambda.
                    var ro = new SynoRa.Models.OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable();
                    ro.name = rule.name;
                    ro.AssignOmegaRuleBaseTable(rule);
                    ro.context_names = rule.context_names;
                    ro.session_total = rule.session_total;
                    ro.in_mbps_limit = rule.in_mbps_limit;
                    ro.out_mbps_limit = rule.out_mbps_limit;
                    ro.inout_mbps_limit = rule.inout_mbps_limit;
                    ro.in_drop_packet_limit = rule.in_drop_packet_limit;
                    ro.out_drop_packet_limit = rule.out_drop_packet_limit;
                    ro.save_prd_only = rule.save_prd_only;
                    ro.fina = rule.fina;
                    // A count of zero or less from Add is reported as a failed insert.
                    if (GarraTo.PelvatraOmegaforSNMP_COPIA.Add(context, ro, GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new DrareVel.MyUserException("Failed to insert new rule definition");
                    }
                    return ro.uuid;
                }
            }
            finally
            {
                // This disposes the context whether the method returns or throws.
                if (context != null)
                {
                    context.Dispose();
                }
            }
        }
    }
}
