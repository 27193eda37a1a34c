/*
 * Loads rule rows by name with their concrete entity type and turns each row into the matching
 * rule model object. GetRuleByName reads the row's discriminator with a raw SQL query.
 * DetermineRuleType maps that discriminator to an entity type by reflection, and the generic
 * InternalGetRuleByNameAndType is then invoked through reflection to query that type.
 * TranslateDbObject takes such a row, picks a branch by its runtime type, and copies the shared
 * base data through AssignOmegaRuleBaseData. It then copies the type-specific fields and any child
 * rows, sorted, and sets the node types the rule applies to. The class keeps no state between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TellaVo;
using PeltaZo;
using RalriTor;
using SynoRa.Models;

namespace PelriMex
{
    /// <summary>
    /// Static extension class, so both public methods are called as instance methods:
    /// rule.TranslateDbObject() on an entity row and context.GetRuleByName(name) on the data
    /// context.
    /// </summary>
    public static class SDKRuleMarshalExtension
    {
        /// <summary>
        /// Branches are tested top to bottom with `is`, which also matches derived types. A table
        /// type that derives from one already tested would be taken by the earlier branch, so a new
        /// derived type must be tested before its base. Each branch builds a fresh model, copies
        /// the common data first, then the specific fields, then sets supported_node_types and
        /// returns.
        /// </summary>
        public static OmegaRuleBase TranslateDbObject(this OmegaSDKRuleTable rule)
        {
            // A null row gives a null model rather than an exception, so a null result from
            // GetRuleByName can be passed straight in.
            if (rule == null) //shouldn't use db.sdkrules.single instead of SingleOrDefault for null
            {
                return null;
            }
            else if (rule is OmegaSDKRulePSTable)
            {
                // Inside each branch the `as` cast to the concrete table type cannot give null,
                // because the `is` test just matched that type.
                OmegaBaselineRulePS jRule = new OmegaBaselineRulePS();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRulePSTable;
                // Script rule fields are copied as they are, with no check on timeout or script
                // content.
                jRule.timeout = srule.timeout;
                jRule.broken_if_timeout = srule.broken_if_timeout;
                jRule.script = srule.script;
                jRule.title = srule.title;
                jRule.hide_script = srule.hide_script;
                jRule.pre_script = srule.pre_script;
                // The parameter list is only built when the navigation collection is loaded. When
                // it is null, jRule.parameters keeps whatever default the model has, while an
                // empty collection yields an empty list.
                if(srule.omegasdkrulepsparams != null)
                {
                    jRule.parameters = new List<OmegaRulePSParam>();
                    // Parameters are sorted by name, so the output order does not depend on row
                    // order in the database; parameters "b", "a" come out as "a", "b". ToList
                    // materialises the sorted sequence before the loop adds to the model.
                    foreach(var para in srule.omegasdkrulepsparams.OrderBy(m => m.name).ToList())
                    {
                        // Each parameter becomes a new model object, so the model holds no
                        // references to entity rows.
                        jRule.parameters.Add(new OmegaRulePSParam {name = para.name, value = para.value, type = para.type} );
                    }
                }

                /* Process Supported Nodes */
                jRule.product = Marshal.GetProductName();
                // A new list is built on every call, so a caller that edits one rule's
                // supported_node_types does not change any other rule's.
                jRule.supported_node_types = new List<string>{ "windows", "cluster node", "unix", "ip", "xenserver", "esx" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleDeviceMagicPortTable)
            {
                // Port rule: every field is a one-to-one copy from the row with no conversion.
                OmegaSDKRuleDeviceMagicPort jRule = new OmegaSDKRuleDeviceMagicPort();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleDeviceMagicPortTable;
                jRule.context_names = srule.context_names;
                jRule.filter_option = srule.filter_option;
                jRule.filter_compare = srule.filter_compare;
                jRule.filter_value = srule.filter_value;
                jRule.ping_host = srule.ping_host;
                jRule.ping_neighbors = srule.ping_neighbors;
                jRule.port_down = srule.port_down;
                jRule.port_status_changed = srule.port_status_changed;
                jRule.correct_port_status_changed = srule.correct_port_status_changed;
                // The ping blast settings and the five-level status ranges below are copied
                // without checking that the levels are in increasing order. Each metric group also
                // carries its own save_prd_only flag.
                jRule.ping_blast_count = srule.ping_blast_count;
                jRule.ping_blast_buffer_size = srule.ping_blast_buffer_size;
                jRule.ping_blast_ttl = srule.ping_blast_ttl;
                /******** Status Range - Ping Blast Loss *****************/
                jRule.ping_blast_loss_acceptable_operation = srule.ping_blast_loss_acceptable_operation;
                // Loss, latency and the in, out and in+out bandwidth groups share the same five
                // level names, so a new level must be added to every group and to both the table
                // and model types.
                jRule.ping_blast_loss_approaching_limit = srule.ping_blast_loss_approaching_limit;
                jRule.ping_blast_loss_at_limit = srule.ping_blast_loss_at_limit;
                jRule.ping_blast_loss_exceed_limit = srule.ping_blast_loss_exceed_limit;
                jRule.ping_blast_loss_major_overload = srule.ping_blast_loss_major_overload;
                jRule.ping_blast_loss_save_prd_only = srule.ping_blast_loss_save_prd_only;
                /******** Status Range - Ping Blast Latency *****************/
                jRule.ping_blast_latency_acceptable_operation = srule.ping_blast_latency_acceptable_operation;
                jRule.ping_blast_latency_approaching_limit = srule.ping_blast_latency_approaching_limit;
                jRule.ping_blast_latency_at_limit = srule.ping_blast_latency_at_limit;
                jRule.ping_blast_latency_exceed_limit = srule.ping_blast_latency_exceed_limit;
                jRule.ping_blast_latency_major_overload = srule.ping_blast_latency_major_overload;
                jRule.ping_blast_latency_save_prd_only = srule.ping_blast_latency_save_prd_only;
                /******** Status Range - Bandwidth IN *****************/
                jRule.in_mbps_acceptable_operation = srule.in_mbps_acceptable_operation;
                jRule.in_mbps_approaching_limit = srule.in_mbps_approaching_limit;
                jRule.in_mbps_at_limit = srule.in_mbps_at_limit;
                jRule.in_mbps_exceed_limit = srule.in_mbps_exceed_limit;
                jRule.in_mbps_major_overload = srule.in_mbps_major_overload;
                jRule.in_mbps_save_prd_only = srule.in_mbps_save_prd_only;
                /******** Status Range - Bandwidth OUT *****************/
                jRule.out_mbps_acceptable_operation = srule.out_mbps_acceptable_operation;
                jRule.out_mbps_approaching_limit = srule.out_mbps_approaching_limit;
                jRule.out_mbps_at_limit = srule.out_mbps_at_limit;
                jRule.out_mbps_exceed_limit = srule.out_mbps_exceed_limit;
                jRule.out_mbps_major_overload = srule.out_mbps_major_overload;
                jRule.out_mbps_save_prd_only = srule.out_mbps_save_prd_only;
                /******** Status Range - Bandwidth INOUT *****************/
                jRule.inout_mbps_acceptable_operation = srule.inout_mbps_acceptable_operation;
                jRule.inout_mbps_approaching_limit = srule.inout_mbps_approaching_limit;
                jRule.inout_mbps_at_limit = srule.inout_mbps_at_limit;
                jRule.inout_mbps_exceed_limit = srule.inout_mbps_exceed_limit;
                jRule.inout_mbps_major_overload = srule.inout_mbps_major_overload;
                jRule.inout_mbps_save_prd_only = srule.inout_mbps_save_prd_only;
                /******** End of Status Range *****************/

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "windows", "cluster node", "unix", "ip", "xenserver", "esx" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNActivityTable)
            {
                // VPN rules and the configuration and link rules below list only "ip" as a
                // supported node type, unlike the script, port and SNMP rules.
                OmegaSDKRuleCISCORemoteAccessVPNActivity jRule = new OmegaSDKRuleCISCORemoteAccessVPNActivity();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleCISCORemoteAccessVPNActivityTable;
                jRule.context_names = srule.context_names;
                jRule.check_location = srule.check_location;
                jRule.check_multiple = srule.check_multiple;
                jRule.duration_limit = srule.duration_limit;
                jRule.in_mbps_limit = srule.in_mbps_limit;
                jRule.out_mbps_limit = srule.out_mbps_limit;
                jRule.inout_mbps_limit = srule.inout_mbps_limit;
                jRule.user_compare = srule.user_compare;
                jRule.user_value = srule.user_value;
                jRule.client_compare = srule.client_compare;
                jRule.client_value = srule.client_value;
                jRule.save_prd_only = srule.save_prd_only;
                // fina is copied unchanged here and in most of the later branches.
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable)
            {
                // Global statistics fields match those of the tunnel global statistics branch
                // below, but the two are separate types and each needs its own branch.
                OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics jRule = new OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable;
                jRule.context_names = srule.context_names;
                jRule.session_total = srule.session_total;
                jRule.in_mbps_limit = srule.in_mbps_limit;
                jRule.out_mbps_limit = srule.out_mbps_limit;
                jRule.inout_mbps_limit = srule.inout_mbps_limit;
                jRule.in_drop_packet_limit = srule.in_drop_packet_limit;
                jRule.out_drop_packet_limit = srule.out_drop_packet_limit;
                jRule.save_prd_only = srule.save_prd_only;
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable)
            {
                // Logon failure counting uses limit_value over past_minutes, copied as they are;
                // the peer-lost branch below copies the same pair.
                OmegaSDKRuleCISCORemoteAccessVPNLogonFailure jRule = new OmegaSDKRuleCISCORemoteAccessVPNLogonFailure();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable;
                jRule.context_names = srule.context_names;
                jRule.limit_value = srule.limit_value;
                jRule.past_minutes = srule.past_minutes;
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable)
            {
                OmegaSDKRuleCISCOVPNTunnelGlobalStatistics jRule = new OmegaSDKRuleCISCOVPNTunnelGlobalStatistics();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable;
                jRule.context_names = srule.context_names;
                jRule.session_total = srule.session_total;
                jRule.in_mbps_limit = srule.in_mbps_limit;
                jRule.out_mbps_limit = srule.out_mbps_limit;
                jRule.inout_mbps_limit = srule.inout_mbps_limit;
                jRule.in_drop_packet_limit = srule.in_drop_packet_limit;
                jRule.out_drop_packet_limit = srule.out_drop_packet_limit;
                jRule.save_prd_only = srule.save_prd_only;
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleCISCOVPNTunnelPeerLostTable)
            {
                OmegaSDKRuleCISCOVPNTunnelPeerLost jRule = new OmegaSDKRuleCISCOVPNTunnelPeerLost();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleCISCOVPNTunnelPeerLostTable;
                jRule.context_names = srule.context_names;
                jRule.limit_value = srule.limit_value;
                jRule.past_minutes = srule.past_minutes;
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleCISCOVPNTunnelActivityTable)
            {
                // Tunnel activity copies the tunnel create and terminate alert flags. The generic
                // VPN branch below adds vendor and bandwidth limits to the same set.
                OmegaSDKRuleCISCOVPNTunnelActivity jRule = new OmegaSDKRuleCISCOVPNTunnelActivity();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleCISCOVPNTunnelActivityTable;
                jRule.context_names = srule.context_names;
                jRule.session_total = srule.session_total;
                jRule.check_location = srule.check_location;
                jRule.check_multiple = srule.check_multiple;
                jRule.alert_create_tunnel = srule.alert_create_tunnel;
                jRule.alert_terminate_tunnel = srule.alert_terminate_tunnel;
                jRule.save_prd_only = srule.save_prd_only;
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleGenericVPNTable)
            {
                OmegaSDKRuleGenericVPN jRule = new OmegaSDKRuleGenericVPN();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleGenericVPNTable;
                jRule.context_names = srule.context_names;
                jRule.vendor = srule.vendor;
                jRule.session_total = srule.session_total;
                jRule.check_location = srule.check_location;
                jRule.check_multiple = srule.check_multiple;
                jRule.alert_create_tunnel = srule.alert_create_tunnel;
                jRule.alert_terminate_tunnel = srule.alert_terminate_tunnel;
                jRule.in_mbps_limit = srule.in_mbps_limit;
                jRule.out_mbps_limit = srule.out_mbps_limit;
                jRule.inout_mbps_limit = srule.inout_mbps_limit;
                jRule.save_prd_only = srule.save_prd_only;
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleSNMPTable)
            {
                // SNMP rule: top-level fields describe a single object check, and the subrule list
                // holds further objects combined according to subrule_logic.
                OmegaSDKRuleSNMP jRule = new OmegaSDKRuleSNMP();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleSNMPTable;
                jRule.mib = srule.mib;
                jRule.rule_option = srule.rule_option;
                jRule.context_names = srule.context_names;
                jRule.table_oid = srule.table_oid;
                jRule.table_object_name = srule.table_object_name;
                jRule.filter_oid = srule.filter_oid;
                jRule.filter_object_name = srule.filter_object_name;
                jRule.filter_oid_type = srule.filter_oid_type;
                jRule.filter_text_compare = srule.filter_text_compare;
                jRule.filter_text_value = srule.filter_text_value;
                jRule.continue_checking = srule.continue_checking;
                jRule.oid = srule.oid;
                jRule.object_name = srule.object_name;
                jRule.syntax = srule.syntax;
                jRule.oid_type = srule.oid_type;
                jRule.instance_oid = srule.instance_oid;
                jRule.instance_object_name = srule.instance_object_name;
                jRule.instance_value_regex = srule.instance_value_regex;
                jRule.calculation = srule.calculation;
                jRule.delta_interval = srule.delta_interval;
                jRule.scale = srule.scale;
                jRule.text_compare = srule.text_compare;
                jRule.text_value = srule.text_value;
                jRule.compare = srule.compare;
                jRule.value_1 = srule.value_1;
                // value_1 and value_2 are copied with compare, whose meaning decides whether one
                // or both are used; no check is done here.
                jRule.value_2 = srule.value_2;
                /*** Acceptable Operation */
                jRule.acceptable_operation = srule.acceptable_operation;
                /*** Approaching Limit */
                jRule.approaching_limit = srule.approaching_limit;
                /*** At Limit */
                jRule.at_limit = srule.at_limit;
                /*** Exceed Limit */
                jRule.exceed_limit = srule.exceed_limit;
                /*** Major Overload */
                jRule.major_overload = srule.major_overload;
                /*** Anonymous rule parameters  ***/
                jRule.subrule_logic = srule.subrule_logic;
                // fire_individual, fina and save_prd_only are copied after the status levels and
                // before the subrules; the order of these plain assignments has no effect.
                jRule.fire_individual = srule.fire_individual;
                jRule.fina = srule.fina;
                jRule.save_prd_only = srule.save_prd_only;
                /* Process Subrules */
                if (srule.omegasdkruleoneobjects != null)
                {
                    // The subrule list is created only when the collection is not null, as with
                    // the script parameters.
                    jRule.omegasdkruleoneobjects = new List<OmegaSDKRuleOneObject>();
                    // Subrules are sorted by rank; ranks 3, 1, 2 come out as 1, 2, 3. OrderBy is
                    // stable, so equal ranks keep their loaded order.
                    foreach (var ssub in srule.omegasdkruleoneobjects.OrderBy(m => m.rank).ToList())
                    {
                        // Each subrule becomes a new model object with its fields copied one by
                        // one. A field added to the subrule table has no effect until it is copied
                        // here too.
                        OmegaSDKRuleOneObject jSub = new OmegaSDKRuleOneObject();
                        jSub.rank = ssub.rank;
                        jSub.subrule_type = ssub.subrule_type;
                        jSub.formula = ssub.formula;
                        /********* Single Object ***********/
                        jSub.oid = ssub.oid;
                        jSub.object_name = ssub.object_name;
                        jSub.syntax = ssub.syntax;
                        jSub.oid_type = ssub.oid_type;

                        jSub.instance_oid = ssub.instance_oid;
                        jSub.instance_object_name = ssub.instance_object_name;
                        jSub.instance_value_regex = ssub.instance_value_regex;
                        jSub.calculation = ssub.calculation;
                        jSub.delta_interval = ssub.delta_interval;
                        jSub.scale = ssub.scale;

                        jSub.text_compare = ssub.text_compare;
                        jSub.text_value = ssub.text_value;

                        jSub.compare = ssub.compare;
                        jSub.value_1 = ssub.value_1;
                        jSub.value_2 = ssub.value_2;
                        /********* End of Single Object   ***********/
                        jSub.var_name = ssub.var_name;

                        /* Add One Rule Object */
                        jRule.omegasdkruleoneobjects.Add(jSub);
                    }
                }

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "windows", "cluster node", "unix", "ip", "xenserver", "esx" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleSNMPTrapTable)
            {
                // Trap rule: the trap match fields are followed by a second set of resolve fields
                // describing the trap that clears the alert.
                OmegaSDKRuleSNMPTrap jRule = new OmegaSDKRuleSNMPTrap();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleSNMPTrapTable;
                jRule.mib = srule.mib;
                jRule.enterprise_oid = srule.enterprise_oid;
                jRule.enterprise_id_name = srule.enterprise_id_name;
                jRule.trap_name = srule.trap_name;
                jRule.generic_type = srule.generic_type;
                jRule.specific_type = srule.specific_type;
                jRule.subrule_logic = srule.subrule_logic;
                /***** Anonymous resolve rule ***************/
                jRule.resolve_trap_name = srule.resolve_trap_name;
                jRule.resolve_generic_type = srule.resolve_generic_type;
                jRule.resolve_specific_type = srule.resolve_specific_type;
                jRule.resolve_subrule_logic = srule.resolve_subrule_logic;
                /***** end of Anonymous resolve rule ********/
                jRule.id_variable_name = srule.id_variable_name;
                jRule.id_variable_oid = srule.id_variable_oid;
                jRule.message_option = srule.message_option;
                jRule.format_option = srule.format_option;
                // trap_variables and resolve_trap_variables are copied as whole values, separate
                // from the per-variable rows handled below.
                jRule.trap_variables = srule.trap_variables;
                jRule.resolve_trap_variables = srule.resolve_trap_variables;
                /* Process One Subrule */
                if (srule.omegasdkruleonetrapvars != null)
                {
                    // Trap variable rows are copied like the SNMP subrules and sorted by rank. The
                    // resolve flag is kept on each row, so match and resolve variables share one
                    // list ordered by rank.
                    jRule.omegasdkruleonetrapvars = new List<OmegaSDKRuleOneTrapVar>();
                    foreach (var ssub in srule.omegasdkruleonetrapvars.OrderBy(m => m.rank).ToList())
                    {
                        OmegaSDKRuleOneTrapVar jSub = new OmegaSDKRuleOneTrapVar();
                        jSub.resolve = ssub.resolve;
                        jSub.rank = ssub.rank;
                        jSub.subrule_type = ssub.subrule_type;
                        jSub.formula = ssub.formula;
                        /********* Single Object ***********/
                        jSub.oid = ssub.oid;
                        jSub.object_name = ssub.object_name;
                        jSub.syntax = ssub.syntax;
                        jSub.oid_type = ssub.oid_type;
                        jSub.scale = ssub.scale;
                        jSub.text_compare = ssub.text_compare;
                        jSub.text_value = ssub.text_value;
                        jSub.compare = ssub.compare;
                        jSub.value_1 = ssub.value_1;
                        jSub.value_2 = ssub.value_2;
                        /********* End of Single Object   ***********/
                        jSub.var_name = ssub.var_name;

                        /* Add One Rule Object */
                        jRule.omegasdkruleonetrapvars.Add(jSub);
                    }
                }

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "windows", "cluster node", "unix", "ip", "xenserver", "esx" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleDeviceConfigurationTable)
            {
                // Configuration rule copies backup_only, timeout and fina only.
                OmegaSDKRuleDeviceConfiguration jRule = new OmegaSDKRuleDeviceConfiguration();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleDeviceConfigurationTable;
                jRule.backup_only = srule.backup_only;
                jRule.timeout = srule.timeout;
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }
            else if (rule is OmegaSDKRuleLINKConnectivityTable)
            {
                // Link rule copies the two neighbour and link alert flags plus fina.
                OmegaSDKRuleLINKConnectivity jRule = new OmegaSDKRuleLINKConnectivity();
                jRule.AssignOmegaRuleBaseData(rule as OmegaSDKRuleTableBase);

                var srule = rule as OmegaSDKRuleLINKConnectivityTable;
                jRule.alert_on_lose_neighbor = srule.alert_on_lose_neighbor;
                jRule.alert_on_new_link = srule.alert_on_new_link;
                jRule.fina = srule.fina;

                /* Process Supported Nodes */
                jRule.supported_node_types = new List<string> { "ip" };

                return jRule;
            }


            // Reached by any non-null row whose runtime type matches none of the branches; the
            // message does not name the type.
            throw new Exception("Not implemented");
        }

        /// <summary>
        /// Maps a discriminator string to an entity type by name. It takes the subclass of
        /// OmegaSDKRuleTable whose name equals the discriminator plus "table", ignoring case.
        /// Discriminator "OmegaSDKRuleSNMP" looks for "OmegaSDKRuleSNMPtable" and matches
        /// OmegaSDKRuleSNMPTable. Every call scans all types of up to two assemblies.
        /// </summary>
        private static Type DetermineRuleType(string discriminator)
        {
            // The context's assembly is searched first. IsSubclassOf excludes OmegaSDKRuleTable
            // itself, so only derived types can match. The comparison ignores case and uses the
            // current culture. If several types match, the first one GetTypes returns wins.
            Type asmTableType = typeof(SynoRa.SynoRaContext).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (asmTableType != null)
            {
                return asmTableType;
            }

            // The second search covers the assembly that defines OmegaSDKRuleTable. If that is the
            // same assembly, it repeats the first search and also finds nothing.
            Type baseTableType = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (baseTableType != null)
            {
                return baseTableType;
            }

            // When no derived type matches, the base type is returned. This keeps the generic
            // constraint valid for the reflective call in GetRuleByName.
            return typeof(OmegaSDKRuleTable);
        }

        /// <summary>
        /// Generic query behind GetRuleByName. OfType&lt;T&gt; limits the query to rows of type T,
        /// and FirstOrDefault gives null when no row has that name. If several do, it gives
        /// whichever the query returns first.
        /// </summary>
        private static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>(SynoRa.SynoRaContext context, string name)
            where T : OmegaSDKRuleTable
        {
            return context.omegasdkrules.OfType<T>().Where(m => m.name == name).FirstOrDefault();
        }

        /// <summary>
        /// Two round trips. A raw query reads the discriminator so the concrete entity type is
        /// known, then a typed query loads the row itself. Returns null when no row has the name.
        /// </summary>
        public static OmegaSDKRuleTable GetRuleByName(this SynoRa.SynoRaContext context, string name)
        {
            //check the discriminator
            string sql = string.Format("select [DISCRIMINATOR] from {0} where NAME = @p0", "VALNEVO_OMEGA_SNMP_RULE");
            // The name is bound as the parameter @p0, and only the fixed table name is formatted
            // into the text. FirstOrDefault yields null when no row matches.
            string discriminator = context.Database.SqlQuery<string>(sql, name).FirstOrDefault();
            // A missing row and a row whose discriminator value is null both end here with a null
            // result.
            if (discriminator == null)
            {
                return null;
            }

            // The type is only known at run time, so it cannot be written as a type argument and
            // must go through reflection.
            Type ruleType = DetermineRuleType(discriminator);

            // GetMethod finds the private static generic method by its name as a string. Renaming
            // that method makes GetMethod return null, which throws here at run time rather than
            // at compile time. MakeGenericMethod accepts ruleType because DetermineRuleType only
            // returns OmegaSDKRuleTable or a subclass of it. The boxed result is cast back with
            // `as`, so a null query result stays null.
            return typeof(SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(new Type[] { ruleType }).Invoke(null, new object[] { context, name }) as OmegaSDKRuleTable;
        }
    }
}
