/*
 * Saves five kinds of VPN rule definition, each through one private method that takes the client
 * rule, an insert flag and an audit user, and returns the stored rule's uuid. Each method opens
 * its own database context and looks the rule up by name. It then either updates the matching row
 * in place or builds a new row of its table type, copying the same fields in both branches. The
 * lookup returns the base rule type, so a name already held by any rule type is found and checked
 * against the expected table type. The context is disposed in a finally block on every exit,
 * including each MyUserException thrown along the way.
 */
using System;
using DrareVel;
using RalriTor;
using TellaVo;
using GarraTo;
using SynoRa;
using SynoRa.Models;
using PelriMex;
using PeltaZo;
using Newtonsoft.Json;

namespace VelroVex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        //
        // Rule management
        //
        private Guid SaveCISCORemoteAccessVPNLogonFailureRule( OmegaSDKRuleCISCORemoteAccessVPNLogonFailure rule, bool insert, OmegaDbAuditUser auditUser )
        {
            // The context is created for this call and shared by the name lookup and by the Update
            // or Add call below, so all of them work in one database session that ends in the
            // finally block.
            SynoRaContext context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            
            try
            {
                Guid uuid;
                OmegaSDKRuleTable ruleDefinition;
                try
                {
                    // The lookup is by name only and returns the base rule type, so a row of any
                    // rule type with this name is found here; null means no rule has this name.
                    ruleDefinition = context.GetRuleByName(rule.name);
                }
                catch
                {
                    // The bare rethrow passes any lookup failure to the caller unchanged, with its
                    // original stack trace, and the finally block still disposes the context.
                    throw;
                }

                // The insert flag only forbids overwriting an existing name. When insert is false
                // and no rule has the name, the else branch below still creates the rule, so a
                // save with insert false acts as an upsert: insert false with an unknown name "A"
                // inserts "A" and returns its new uuid.
                if ( insert && ruleDefinition != null )
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if ( ruleDefinition != null )
                {
                    // A name held by a different rule type is refused rather than converted; for
                    // example, saving this rule under a name already used by a tunnel peer-lost
                    // rule fails here.
                    if ( !(ruleDefinition is OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable) )
                        throw new MyUserException("Rule type does not match existing record");

                    // The rows to change are matched by name again, not by the uuid just read. The
                    // lambda receives each matched row as rc and overwrites its fields from the
                    // incoming rule.
                    int result = PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable, OmegaSDKRuleTable>(context, (ctx,rc) => 
                        {
                            // The shared base-rule fields are copied first and the type-specific
                            // ones after. Any field added to this rule type must be copied here
                            // and in the insert branch below, or updates and inserts will store
                            // different data.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.context_names = rule.context_names;
                            rc.limit_value = rule.limit_value;
                            rc.past_minutes = rule.past_minutes;
                            rc.fina = rule.fina;
                        }, m=>m.name == rule.name, GetDbAuditUser(auditUser), false);
                    // The returned value is treated as a count of rows written, so zero or less is
                    // reported as a failed update instead of returning a uuid.
                    if (result <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // The uuid comes from the record found by the lookup, so an update keeps the
                    // rule's existing identity.
                    uuid = ruleDefinition.uuid;
                }
                else
                {
                    // Only the name is set in the initializer; the remaining fields get the same
                    // assignments as in the update branch.
                    OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable ndr = new OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable()
                    {
                        name = rule.name
                    };

                    ndr.AssignOmegaRuleBaseTable(rule);
                    ndr.context_names = rule.context_names;
                    ndr.limit_value = rule.limit_value;
                    ndr.past_minutes = rule.past_minutes;
                    ndr.fina = rule.fina;

                    // The new row is added through the same context that did the lookup, with a
                    // freshly converted audit user.
                    var result = PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable>(context, ndr, GetDbAuditUser(auditUser));
                    // A count of zero or less is reported as a failed insert, and no uuid is
                    // returned.
                    if (result <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    // The uuid is read from the new row only after Add returns, so it holds
                    // whatever value the row carries once added.
                    uuid = ndr.uuid;
                }

                // Both branches assign uuid before reaching this point, because every other path
                // throws.
                return uuid;
            }
            finally
            {
                // Disposal runs whether the method returns a uuid or throws.
                if (context != null)
                    context.Dispose();
            }
        }

        /// <summary>
        /// Works like SaveCISCORemoteAccessVPNLogonFailureRule, but for tunnel global statistics
        /// rules, whose own fields are context_names, session_total, the in, out and inout Mbps
        /// limits, the in and out drop-packet limits, save_prd_only and fina.
        /// </summary>
        private Guid SaveCISCOVPNTunnelGlobalStatisticsRule( OmegaSDKRuleCISCOVPNTunnelGlobalStatistics rule, bool insert, OmegaDbAuditUser auditUser )
        {
            SynoRaContext context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            
            try
            {
                Guid uuid;
                OmegaSDKRuleTable ruleDefinition;
                try
                {
                    ruleDefinition = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // As in the other savers, insert false with an unknown name still falls through to
                // the insert branch.
                if ( insert && ruleDefinition != null )
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if ( ruleDefinition != null )
                {
                    // A name held by a rule of another type stops the save before any field is
                    // changed.
                    if ( !(ruleDefinition is OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable) )
                        throw new MyUserException("Rule type does not match existing record");

                    int result = PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable, OmegaSDKRuleTable>(context, (ctx,rc) => 
                        {
                            // Nine type-specific fields follow the base fields, and the insert
                            // branch must copy the same nine.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.context_names = rule.context_names;
                            rc.session_total = rule.session_total;
                            rc.in_mbps_limit = rule.in_mbps_limit;
                            rc.out_mbps_limit = rule.out_mbps_limit;
                            rc.inout_mbps_limit = rule.inout_mbps_limit;
                            rc.in_drop_packet_limit = rule.in_drop_packet_limit;
                            rc.out_drop_packet_limit = rule.out_drop_packet_limit;
                            rc.save_prd_only = rule.save_prd_only;
                           rc.fina = rule.fina;
                        }, m=>m.name == rule.name, GetDbAuditUser(auditUser), false);
                    // Zero rows written counts as a failure.
                    if (result <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // An update returns the uuid of the existing record.
                    uuid = ruleDefinition.uuid;
                }
                else
                {
                    OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable ndr = new OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable()
                    {
                        name = rule.name
                    };

                    ndr.AssignOmegaRuleBaseTable(rule);
                    ndr.context_names = rule.context_names;
                    ndr.session_total = rule.session_total;
                    ndr.in_mbps_limit = rule.in_mbps_limit;
                    ndr.out_mbps_limit = rule.out_mbps_limit;
                    ndr.inout_mbps_limit = rule.inout_mbps_limit;
                    ndr.in_drop_packet_limit = rule.in_drop_packet_limit;
                    ndr.out_drop_packet_limit = rule.out_drop_packet_limit;
                    ndr.save_prd_only = rule.save_prd_only;
                    ndr.fina = rule.fina;

                    // The insert goes through the shared context.
                    var result = PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>(context, ndr, GetDbAuditUser(auditUser));
                    if (result <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    uuid = ndr.uuid;
                }

                return uuid;
            }
            finally
            {
                if (context != null)
                    context.Dispose();
            }
        }

        /// <summary>
        /// Handles tunnel peer-lost rules, which carry the same type-specific fields as
        /// logon-failure rules (context_names, limit_value, past_minutes, fina) but are stored as
        /// their own table type, so the type check keeps the two apart.
        /// </summary>
        private Guid SaveCISCOVPNTunnelPeerLostRule( OmegaSDKRuleCISCOVPNTunnelPeerLost rule, bool insert, OmegaDbAuditUser auditUser )
        {
            SynoRaContext context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            
            try
            {
                Guid uuid;
                OmegaSDKRuleTable ruleDefinition;
                try
                {
                    ruleDefinition = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if ( insert && ruleDefinition != null )
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if ( ruleDefinition != null )
                {
                    // A logon-failure rule with the same name is rejected here, even though its
                    // fields match.
                    if ( !(ruleDefinition is OmegaSDKRuleCISCOVPNTunnelPeerLostTable) )
                        throw new MyUserException("Rule type does not match existing record");

                    int result = PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleCISCOVPNTunnelPeerLostTable, OmegaSDKRuleTable>(context, (ctx,rc) => 
                        {
                            // The four type-specific fields here must match the four in the insert
                            // branch.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.context_names = rule.context_names;
                            rc.limit_value = rule.limit_value;
                            rc.past_minutes = rule.past_minutes;
                            rc.fina = rule.fina;
                        }, m=>m.name == rule.name, GetDbAuditUser(auditUser), false);
                    if (result <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    uuid = ruleDefinition.uuid;
                }
                else
                {
                    OmegaSDKRuleCISCOVPNTunnelPeerLostTable ndr = new OmegaSDKRuleCISCOVPNTunnelPeerLostTable()
                    {
                        name = rule.name
                    };

                    ndr.AssignOmegaRuleBaseTable(rule);
                    ndr.context_names = rule.context_names;
                    ndr.limit_value = rule.limit_value;
                    ndr.past_minutes = rule.past_minutes;
                    ndr.fina = rule.fina;

                    var result = PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleCISCOVPNTunnelPeerLostTable>(context, ndr, GetDbAuditUser(auditUser));
                    if (result <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    // The new uuid is read after Add returns.
                    uuid = ndr.uuid;
                }

                return uuid;
            }
            finally
            {
                if (context != null)
                    context.Dispose();
            }
        }

        /// <summary>
        /// Handles tunnel activity rules, whose own fields are session_total, check_location,
        /// check_multiple, the create and terminate tunnel alert flags, save_prd_only and fina,
        /// next to context_names.
        /// </summary>
        private Guid SaveCISCOVPNTunnelActivityRule( OmegaSDKRuleCISCOVPNTunnelActivity rule, bool insert, OmegaDbAuditUser auditUser )
        {
            SynoRaContext context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            
            try
            {
                Guid uuid;
                OmegaSDKRuleTable ruleDefinition;
                try
                {
                    ruleDefinition = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if ( insert && ruleDefinition != null )
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if ( ruleDefinition != null )
                {
                    // A name held by another rule type is refused.
                    if ( !(ruleDefinition is OmegaSDKRuleCISCOVPNTunnelActivityTable) )
                        throw new MyUserException("Rule type does not match existing record");

                    int result = PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleCISCOVPNTunnelActivityTable, OmegaSDKRuleTable>(context, (ctx,rc) => 
                        {
                            // The insert branch must copy the same eight fields in the same way.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.context_names = rule.context_names;
                            rc.session_total = rule.session_total;
                            rc.check_location = rule.check_location;
                            rc.check_multiple = rule.check_multiple;
                            rc.alert_create_tunnel = rule.alert_create_tunnel;
                            rc.alert_terminate_tunnel = rule.alert_terminate_tunnel;
                            rc.save_prd_only = rule.save_prd_only;
                            rc.fina = rule.fina;
                        }, m=>m.name == rule.name, GetDbAuditUser(auditUser), false);
                    if (result <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    uuid = ruleDefinition.uuid;
                }
                else
                {
                    OmegaSDKRuleCISCOVPNTunnelActivityTable ndr = new OmegaSDKRuleCISCOVPNTunnelActivityTable()
                    {
                        name = rule.name
                    };

                    // The base fields are copied before the type-specific ones, as in the update
                    // branch.
                    ndr.AssignOmegaRuleBaseTable(rule);
                                ndr.context_names = rule.context_names;
                                ndr.session_total = rule.session_total;
                                ndr.check_location = rule.check_location;
                                ndr.check_multiple = rule.check_multiple;
                                ndr.alert_create_tunnel = rule.alert_create_tunnel;
                                ndr.alert_terminate_tunnel = rule.alert_terminate_tunnel;
                                ndr.save_prd_only = rule.save_prd_only;
                                ndr.fina = rule.fina;

                    var result = PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleCISCOVPNTunnelActivityTable>(context, ndr, GetDbAuditUser(auditUser));
                    if (result <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    uuid = ndr.uuid;
                }

                return uuid;
            }
            finally
            {
                if (context != null)
                    context.Dispose();
            }
        }

        /// <summary>
        /// Handles generic VPN rules, which hold the largest field set here: vendor, session and
        /// location checks, tunnel alert flags, the three Mbps limits, save_prd_only and fina, next
        /// to context_names.
        /// </summary>
        private Guid SaveGenericVPNRule( OmegaSDKRuleGenericVPN rule, bool insert, OmegaDbAuditUser auditUser )
        {
            SynoRaContext context = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            
            try
            {
                Guid uuid;
                OmegaSDKRuleTable ruleDefinition;
                try
                {
                    ruleDefinition = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if ( insert && ruleDefinition != null )
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if ( ruleDefinition != null )
                {
                    // A rule of any other type with this name stops the save.
                    if ( !(ruleDefinition is OmegaSDKRuleGenericVPNTable) )
                        throw new MyUserException("Rule type does not match existing record");

                    int result = PelvatraOmegaforSNMP_COPIA.Update<OmegaSDKRuleGenericVPNTable, OmegaSDKRuleTable>(context, (ctx,rc) => 
                        {
                            // Twelve type-specific fields follow the base fields, and the insert
                            // branch must copy the same twelve.
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.context_names = rule.context_names;
                            rc.vendor = rule.vendor;
                            rc.session_total = rule.session_total;
                            rc.check_location = rule.check_location;
                            rc.check_multiple = rule.check_multiple;
                            rc.alert_create_tunnel = rule.alert_create_tunnel;
                            rc.alert_terminate_tunnel = rule.alert_terminate_tunnel;
                            rc.in_mbps_limit = rule.in_mbps_limit;
                            rc.out_mbps_limit = rule.out_mbps_limit;
                            rc.inout_mbps_limit = rule.inout_mbps_limit;
                            rc.save_prd_only = rule.save_prd_only;
                            rc.fina = rule.fina;
                        }, m=>m.name == rule.name, GetDbAuditUser(auditUser), false);
                    if (result <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    uuid = ruleDefinition.uuid;
                }
                else
                {
                    OmegaSDKRuleGenericVPNTable ndr = new OmegaSDKRuleGenericVPNTable()
                    {
                        name = rule.name
                    };

                    ndr.AssignOmegaRuleBaseTable(rule);
                                ndr.context_names = rule.context_names;
                                ndr.vendor = rule.vendor;
                                ndr.session_total = rule.session_total;
                                ndr.check_location = rule.check_location;
                                ndr.check_multiple = rule.check_multiple;
                                ndr.alert_create_tunnel = rule.alert_create_tunnel;
                                ndr.alert_terminate_tunnel = rule.alert_terminate_tunnel;
                                ndr.in_mbps_limit = rule.in_mbps_limit;
                                ndr.out_mbps_limit = rule.out_mbps_limit;
                                ndr.inout_mbps_limit = rule.inout_mbps_limit;
                                ndr.save_prd_only = rule.save_prd_only;
                                ndr.fina = rule.fina;

                    // The result is checked the same way as in the other savers.
                    var result = PelvatraOmegaforSNMP_COPIA.Add<OmegaSDKRuleGenericVPNTable>(context, ndr, GetDbAuditUser(auditUser));
                    if (result <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    uuid = ndr.uuid;
                }

                return uuid;
            }
            finally
            {
                // Disposal ends the session used for both the lookup and the write.
                if (context != null)
                    context.Dispose();
            }
        }
    }
}
