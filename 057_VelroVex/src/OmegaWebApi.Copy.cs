/*
 * Copies a rule under a new name. Copy finds the source rule by name and creates a new object of
 * the same rule type. It copies the shared rule fields through CopyOmegaRuleBaseTable, then each
 * type-specific field by hand, and stores the result with PelvatraOmegaforSNMP_COPIA.Add on the
 * same context. Child rows (PowerShell parameters, SNMP objects, trap variables) are rebuilt as
 * new objects with their data fields only, so Add's keying gives them fresh keys under the new
 * rule. The source key comes back through old_uuid and the new key as the return value. A missing
 * source, an unlisted rule type or a save that writes nothing throws MyUserException.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Newtonsoft;
using Newtonsoft.Json;
using DrareVel;
using GarroLia;
using TellaVo;
using RalriTor;
using SynoRa;
using GarraTo;
using SynoRa.Models;
using PelriMex;

namespace VelroVex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
		/// <summary>
		/// One context serves the lookup, the new object and the save. Add's single SaveChanges
		/// call writes the new rule and all its child rows together.
		/// </summary>
		public Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
		{
			// The context is disposed when Copy returns or throws. GetDbAuditUser converts the
			// caller's audit user, both for the context and again for Add.
			using (var dbCtx = PelvatraOmegaforSNMP_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
		    {
                // A null result means no rule has that name, and the copy stops here with nothing
                // written.
                OmegaSDKRuleTable old_item = dbCtx.GetRuleByName(old_name);
				if (old_item == null) {throw new MyUserException("Could not find rule definition ({0})", old_name);}
				// Set as soon as the source is found, before any branch runs.
				old_uuid = old_item.uuid;
				
				// Every branch below assigns both values or the final else throws, which lets the
				// compiler accept their use after the chain.
				int rows_added;
				Guid new_uuid;
				
				// The branches test the source's runtime type in order, and the first match wins.
				// A rule type derived from another listed type must be tested before it. A type
				// not listed reaches the final else and throws "Not implemented".
				if (old_item is OmegaSDKRulePSTable) {
					{var new_item = new OmegaSDKRulePSTable {name = new_name};
					// Copies the fields common to all rule types from the source before the
					// type-specific ones.
					new_item.CopyOmegaRuleBaseTable(old_item);
					// Cannot be null, since the is-test above passed.
					var tmp_old_item = old_item as OmegaSDKRulePSTable;
					new_item.timeout = tmp_old_item.timeout;
					new_item.broken_if_timeout = tmp_old_item.broken_if_timeout;
					
					new_item.script = tmp_old_item.script;
					// A new list is built only when the source has one. Each parameter row copies
					// name, value and type and leaves uuid and mother_uuid empty, so KeyChildren
					// in Add keys it under the new rule.
					if (tmp_old_item.omegasdkrulepsparams != null) {
						new_item.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
						foreach (var pc in tmp_old_item.omegasdkrulepsparams) {
							var new_pc = new OmegaSDKRulePSParamTable();
							new_pc.name = pc.name;
							new_pc.value = pc.value;
							new_pc.type = pc.type;
							new_item.omegasdkrulepsparams.Add(new_pc);
						}
					}
					
					// Add assigns the new uuid, keys the children, stamps a new record header and
					// checksum, and saves. Its return value counts all entries written.
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					// Read after Add, because Add replaces whatever uuid the object had.
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleDeviceMagicPortTable) {
					{var new_item = new OmegaSDKRuleDeviceMagicPortTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleDeviceMagicPortTable;
					new_item.context_names = tmp_old_item.context_names;
					new_item.filter_option = tmp_old_item.filter_option;
					new_item.filter_compare = tmp_old_item.filter_compare;
					new_item.filter_value = tmp_old_item.filter_value;
					new_item.ping_host = tmp_old_item.ping_host;
					new_item.ping_neighbors = tmp_old_item.ping_neighbors;
					new_item.port_down = tmp_old_item.port_down;
					new_item.port_status_changed = tmp_old_item.port_status_changed;
					new_item.correct_port_status_changed = tmp_old_item.correct_port_status_changed;
					// Ping blast settings come first (count, buffer size and TTL), then the loss
					// levels.
					new_item.ping_blast_count = tmp_old_item.ping_blast_count;
					new_item.ping_blast_buffer_size = tmp_old_item.ping_blast_buffer_size;
					new_item.ping_blast_ttl = tmp_old_item.ping_blast_ttl;
					new_item.ping_blast_loss_acceptable_operation = tmp_old_item.ping_blast_loss_acceptable_operation;
					new_item.ping_blast_loss_approaching_limit = tmp_old_item.ping_blast_loss_approaching_limit;
					new_item.ping_blast_loss_at_limit = tmp_old_item.ping_blast_loss_at_limit;
					new_item.ping_blast_loss_exceed_limit = tmp_old_item.ping_blast_loss_exceed_limit;
					new_item.ping_blast_loss_exceed_limit = tmp_old_item.ping_blast_loss_exceed_limit;
					new_item.ping_blast_loss_major_overload = tmp_old_item.ping_blast_loss_major_overload;
					new_item.ping_blast_loss_save_prd_only = tmp_old_item.ping_blast_loss_save_prd_only;
					// The latency levels follow the same six-field pattern as the loss levels.
					new_item.ping_blast_latency_acceptable_operation = tmp_old_item.ping_blast_latency_acceptable_operation;
					new_item.ping_blast_latency_approaching_limit = tmp_old_item.ping_blast_latency_approaching_limit;
					new_item.ping_blast_latency_at_limit = tmp_old_item.ping_blast_latency_at_limit;
					new_item.ping_blast_latency_exceed_limit = tmp_old_item.ping_blast_latency_exceed_limit;
					new_item.ping_blast_latency_major_overload = tmp_old_item.ping_blast_latency_major_overload;
					new_item.ping_blast_latency_save_prd_only = tmp_old_item.ping_blast_latency_save_prd_only;
					// The Mbps groups repeat that six-field pattern for in, out and combined
					// traffic.
					new_item.in_mbps_acceptable_operation = tmp_old_item.in_mbps_acceptable_operation;
					new_item.in_mbps_approaching_limit = tmp_old_item.in_mbps_approaching_limit;
					new_item.in_mbps_at_limit = tmp_old_item.in_mbps_at_limit;
					new_item.in_mbps_exceed_limit = tmp_old_item.in_mbps_exceed_limit;
					new_item.in_mbps_major_overload = tmp_old_item.in_mbps_major_overload;
					new_item.in_mbps_save_prd_only = tmp_old_item.in_mbps_save_prd_only;
					new_item.out_mbps_acceptable_operation = tmp_old_item.out_mbps_acceptable_operation;
					new_item.out_mbps_approaching_limit = tmp_old_item.out_mbps_approaching_limit;
					new_item.out_mbps_at_limit = tmp_old_item.out_mbps_at_limit;
					new_item.out_mbps_exceed_limit = tmp_old_item.out_mbps_exceed_limit;
					new_item.out_mbps_major_overload = tmp_old_item.out_mbps_major_overload;
					new_item.out_mbps_save_prd_only = tmp_old_item.out_mbps_save_prd_only;
					new_item.inout_mbps_acceptable_operation = tmp_old_item.inout_mbps_acceptable_operation;
					new_item.inout_mbps_approaching_limit = tmp_old_item.inout_mbps_approaching_limit;
					new_item.inout_mbps_at_limit = tmp_old_item.inout_mbps_at_limit;
					new_item.inout_mbps_exceed_limit = tmp_old_item.inout_mbps_exceed_limit;
					new_item.inout_mbps_major_overload = tmp_old_item.inout_mbps_major_overload;
					new_item.inout_mbps_save_prd_only = tmp_old_item.inout_mbps_save_prd_only;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleCISCORemoteAccessVPNActivityTable) {
					{var new_item = new OmegaSDKRuleCISCORemoteAccessVPNActivityTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleCISCORemoteAccessVPNActivityTable;
					new_item.context_names = tmp_old_item.context_names;
					new_item.check_location = tmp_old_item.check_location;
					new_item.check_multiple = tmp_old_item.check_multiple;
					new_item.duration_limit = tmp_old_item.duration_limit;
					new_item.in_mbps_limit = tmp_old_item.in_mbps_limit;
					new_item.out_mbps_limit = tmp_old_item.out_mbps_limit;
					new_item.inout_mbps_limit = tmp_old_item.inout_mbps_limit;
					new_item.user_compare = tmp_old_item.user_compare;
					new_item.user_value = tmp_old_item.user_value;
					new_item.client_compare = tmp_old_item.client_compare;
					new_item.client_value = tmp_old_item.client_value;
					new_item.save_prd_only = tmp_old_item.save_prd_only;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable) {
					{var new_item = new OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable;
					new_item.context_names = tmp_old_item.context_names;
					new_item.session_total = tmp_old_item.session_total;
					new_item.in_mbps_limit = tmp_old_item.in_mbps_limit;
					new_item.out_mbps_limit = tmp_old_item.out_mbps_limit;
					new_item.inout_mbps_limit = tmp_old_item.inout_mbps_limit;
					new_item.in_drop_packet_limit = tmp_old_item.in_drop_packet_limit;
					new_item.out_drop_packet_limit = tmp_old_item.out_drop_packet_limit;
					new_item.save_prd_only = tmp_old_item.save_prd_only;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable) {
					{var new_item = new OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable;
					new_item.context_names = tmp_old_item.context_names;
					new_item.limit_value = tmp_old_item.limit_value;
					new_item.past_minutes = tmp_old_item.past_minutes;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable) {
					{var new_item = new OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable;
					new_item.context_names = tmp_old_item.context_names;
					new_item.session_total = tmp_old_item.session_total;
					new_item.in_mbps_limit = tmp_old_item.in_mbps_limit;
					new_item.out_mbps_limit = tmp_old_item.out_mbps_limit;
					new_item.inout_mbps_limit = tmp_old_item.inout_mbps_limit;
					new_item.in_drop_packet_limit = tmp_old_item.in_drop_packet_limit;
					new_item.out_drop_packet_limit = tmp_old_item.out_drop_packet_limit;
					new_item.save_prd_only = tmp_old_item.save_prd_only;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleCISCOVPNTunnelPeerLostTable) {
					{var new_item = new OmegaSDKRuleCISCOVPNTunnelPeerLostTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleCISCOVPNTunnelPeerLostTable;
					new_item.context_names = tmp_old_item.context_names;
					new_item.limit_value = tmp_old_item.limit_value;
					new_item.past_minutes = tmp_old_item.past_minutes;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleCISCOVPNTunnelActivityTable) {
					{var new_item = new OmegaSDKRuleCISCOVPNTunnelActivityTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleCISCOVPNTunnelActivityTable;
					new_item.context_names = tmp_old_item.context_names;
					new_item.session_total = tmp_old_item.session_total;
					new_item.check_location = tmp_old_item.check_location;
					new_item.check_multiple = tmp_old_item.check_multiple;
					new_item.alert_create_tunnel = tmp_old_item.alert_create_tunnel;
					new_item.alert_terminate_tunnel = tmp_old_item.alert_terminate_tunnel;
					new_item.save_prd_only = tmp_old_item.save_prd_only;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleGenericVPNTable) {
					{var new_item = new OmegaSDKRuleGenericVPNTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleGenericVPNTable;
					new_item.context_names = tmp_old_item.context_names;
					new_item.vendor = tmp_old_item.vendor;
					new_item.session_total = tmp_old_item.session_total;
					new_item.check_location = tmp_old_item.check_location;
					new_item.check_multiple = tmp_old_item.check_multiple;
					new_item.alert_create_tunnel = tmp_old_item.alert_create_tunnel;
					new_item.alert_terminate_tunnel = tmp_old_item.alert_terminate_tunnel;
					new_item.in_mbps_limit = tmp_old_item.in_mbps_limit;
					new_item.out_mbps_limit = tmp_old_item.out_mbps_limit;
					new_item.inout_mbps_limit = tmp_old_item.inout_mbps_limit;
					new_item.save_prd_only = tmp_old_item.save_prd_only;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleSNMPTable) {
					{var new_item = new OmegaSDKRuleSNMPTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleSNMPTable;
					new_item.mib = tmp_old_item.mib;
					new_item.rule_option = tmp_old_item.rule_option;
					new_item.context_names = tmp_old_item.context_names;
					new_item.table_oid = tmp_old_item.table_oid;
					new_item.table_object_name = tmp_old_item.table_object_name;
					new_item.filter_oid = tmp_old_item.filter_oid;
					new_item.filter_object_name = tmp_old_item.filter_object_name;
					new_item.filter_oid_type = tmp_old_item.filter_oid_type;
					new_item.filter_text_compare = tmp_old_item.filter_text_compare;
					new_item.filter_text_value = tmp_old_item.filter_text_value;
					new_item.continue_checking = tmp_old_item.continue_checking;
					new_item.oid = tmp_old_item.oid;
					new_item.object_name = tmp_old_item.object_name;
					new_item.syntax = tmp_old_item.syntax;
					new_item.oid_type = tmp_old_item.oid_type;
					new_item.instance_oid = tmp_old_item.instance_oid;
					new_item.instance_object_name = tmp_old_item.instance_object_name;
					new_item.instance_value_regex = tmp_old_item.instance_value_regex;
					new_item.calculation = tmp_old_item.calculation;
					new_item.delta_interval = tmp_old_item.delta_interval;
					new_item.scale = tmp_old_item.scale;
					new_item.text_compare = tmp_old_item.text_compare;
					new_item.text_value = tmp_old_item.text_value;
					new_item.compare = tmp_old_item.compare;
					new_item.value_1 = tmp_old_item.value_1;
					new_item.value_2 = tmp_old_item.value_2;
					new_item.acceptable_operation = tmp_old_item.acceptable_operation;
					new_item.approaching_limit = tmp_old_item.approaching_limit;
					new_item.at_limit = tmp_old_item.at_limit;
					new_item.exceed_limit = tmp_old_item.exceed_limit;
					new_item.major_overload = tmp_old_item.major_overload;
					new_item.subrule_logic = tmp_old_item.subrule_logic;
					new_item.fire_individual = tmp_old_item.fire_individual;
					new_item.fina = tmp_old_item.fina;
					new_item.save_prd_only = tmp_old_item.save_prd_only;
					// Each child copies the data fields that match the
					// VALNEVO_OMEGA_SNMP_RULE_ONE_OBJECT columns except UUID and MOTHER_UUID,
					// which Add's keying fills in.
					if (tmp_old_item.omegasdkruleoneobjects != null) {
						new_item.omegasdkruleoneobjects = new List<OmegaSDKRuleOneObjectTable>();
						// ToList returns a List<OmegaSDKRuleOneObjectTable>, so the as-cast yields
						// that snapshot, and the loop reads the copy rather than the source
						// collection.
						foreach (var pc in tmp_old_item.omegasdkruleoneobjects.ToList() as List<OmegaSDKRuleOneObjectTable>) {
							var new_pc = new OmegaSDKRuleOneObjectTable();
							new_pc.rank = pc.rank;
							new_pc.subrule_type = pc.subrule_type;
							new_pc.formula = pc.formula;
							new_pc.oid = pc.oid;
							new_pc.object_name = pc.object_name;
							new_pc.syntax = pc.syntax;
							new_pc.oid_type = pc.oid_type;
							new_pc.instance_oid = pc.instance_oid;
							new_pc.instance_object_name = pc.instance_object_name;
							new_pc.instance_value_regex = pc.instance_value_regex;
							new_pc.calculation = pc.calculation;
							new_pc.delta_interval = pc.delta_interval;
							new_pc.scale = pc.scale;
							new_pc.text_compare = pc.text_compare;
							new_pc.text_value = pc.text_value;
							new_pc.compare = pc.compare;
							new_pc.value_1 = pc.value_1;
							new_pc.value_2 = pc.value_2;
							new_pc.var_name = pc.var_name;
							new_item.omegasdkruleoneobjects.Add(new_pc);
						}
					}
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleSNMPTrapTable) {
					{var new_item = new OmegaSDKRuleSNMPTrapTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleSNMPTrapTable;
					new_item.mib = tmp_old_item.mib;
					new_item.enterprise_oid = tmp_old_item.enterprise_oid;
					new_item.enterprise_id_name = tmp_old_item.enterprise_id_name;
					new_item.trap_name = tmp_old_item.trap_name;
					new_item.generic_type = tmp_old_item.generic_type;
					new_item.specific_type = tmp_old_item.specific_type;
					new_item.subrule_logic = tmp_old_item.subrule_logic;
					new_item.resolve_trap_name = tmp_old_item.resolve_trap_name;
					new_item.resolve_generic_type = tmp_old_item.resolve_generic_type;
					new_item.resolve_specific_type = tmp_old_item.resolve_specific_type;
					new_item.resolve_subrule_logic = tmp_old_item.resolve_subrule_logic;
					new_item.id_variable_name = tmp_old_item.id_variable_name;
					new_item.id_variable_oid = tmp_old_item.id_variable_oid;
					new_item.message_option = tmp_old_item.message_option;
					new_item.format_option = tmp_old_item.format_option;
					new_item.trap_variables = tmp_old_item.trap_variables;
					new_item.resolve_trap_variables = tmp_old_item.resolve_trap_variables;
					// Trap variable children copy every column of
					// VALNEVO_OMEGA_SNMP_RULE_TRAP_ONE_VARIABLE except the two keys, including the
					// resolve bit.
					if (tmp_old_item.omegasdkruleonetrapvars != null) {
						new_item.omegasdkruleonetrapvars = new List<OmegaSDKRuleOneTrapVarTable>();
						foreach (var pc in tmp_old_item.omegasdkruleonetrapvars.ToList() as List<OmegaSDKRuleOneTrapVarTable>) {
							var new_pc = new OmegaSDKRuleOneTrapVarTable();
							new_pc.resolve = pc.resolve;
							new_pc.rank = pc.rank;
							new_pc.subrule_type = pc.subrule_type;
							new_pc.formula = pc.formula;
							new_pc.oid = pc.oid;
							new_pc.object_name = pc.object_name;
							new_pc.syntax = pc.syntax;
							new_pc.oid_type = pc.oid_type;
							new_pc.scale = pc.scale;
							new_pc.text_compare = pc.text_compare;
							new_pc.text_value = pc.text_value;
							new_pc.compare = pc.compare;
							new_pc.value_1 = pc.value_1;
							new_pc.value_2 = pc.value_2;
							new_pc.var_name = pc.var_name;
							new_item.omegasdkruleonetrapvars.Add(new_pc);
						}
					}
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleDeviceConfigurationTable) {
					{var new_item = new OmegaSDKRuleDeviceConfigurationTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleDeviceConfigurationTable;
					new_item.backup_only = tmp_old_item.backup_only;
					new_item.timeout = tmp_old_item.timeout;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else if (old_item is OmegaSDKRuleLINKConnectivityTable) {
					{var new_item = new OmegaSDKRuleLINKConnectivityTable {name = new_name};
					new_item.CopyOmegaRuleBaseTable(old_item);
					var tmp_old_item = old_item as OmegaSDKRuleLINKConnectivityTable;
					new_item.alert_on_lose_neighbor = tmp_old_item.alert_on_lose_neighbor;
					new_item.alert_on_new_link = tmp_old_item.alert_on_new_link;
					new_item.fina = tmp_old_item.fina;
					
					rows_added = PelvatraOmegaforSNMP_COPIA.Add(dbCtx, new_item, GetDbAuditUser(auditUser));
					new_uuid = new_item.uuid;}
				} else {throw new MyUserException("Not implemented");}
				
				// Zero or fewer written entries counts as failure even when SaveChanges raised no
				// exception. The new uuid is returned only after this check passes.
				if (rows_added <= 0) {throw new MyUserException("Failed to insert record");}
				
				// The caller gets the new rule's key; the source's key already went out through
				// old_uuid.
				return new_uuid;
			}
		}
	}
}
