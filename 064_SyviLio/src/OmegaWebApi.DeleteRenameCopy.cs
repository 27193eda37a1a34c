/*
 * Implements rule lookup, delete, rename, copy and folder moves, each by name inside one
 * FenraBexContext disposed when the call ends. Every method first resolves the name with
 * GetRuleByName and throws a MyUserException when it is missing, so nothing is written for an
 * unknown name. Rename and MoveGroup change the tracked entity, re-initialize its record header
 * and recompute its checksum before SaveChanges. Delete marks entities deleted and saves once.
 * Copy dispatches on the stored rule's runtime type, builds a fresh entity of that type under the
 * new name, copies base and type fields plus any child rows, and adds it through
 * FenteZo_COPIA.Add.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using FenraBex;
using CyneTec;
using FenraBex.Models;

using DraleTo;


namespace SyviLio
{
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
	{
        #region rule

        /// <summary>
        /// Reads a rule by name and returns it converted by TranslateDbObject. The context gets a
        /// null audit user since nothing is saved.
        /// </summary>
        public OmegaRuleBase GetByName(String name)
        {
            using (FenraBexContext db_context = FenteZo_COPIA.GetDbContext(null))
            {
                OmegaSDKRuleTable rule_table = db_context.GetRuleByName(name);
                // A missing name is reported as an exception rather than a null return.
                if (rule_table == null)
                    throw new MyUserException("Rule '{0}' does not exist", name);

                return rule_table.TranslateDbObject();
            }
        }

        /// <summary>
        /// Deletes one rule by name. Every failure is reported by exception, so the method only
        /// ever returns true.
        /// </summary>
        public bool Delete(String name, OmegaDbAuditUser auditUser)
        {
            using (FenraBexContext db_context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_table = db_context.GetRuleByName(name);
                if (rule_table == null)
                    throw new MyUserException("Rule '{0}' does not exist", name);
                // Setting the entry state to Deleted marks the row for removal; the delete is sent
                // by SaveChanges on the next line.
                db_context.Entry(rule_table).State = System.Data.Entity.EntityState.Deleted;
                db_context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Deletes several rules with one SaveChanges. If any name is missing, the exception is
        /// thrown before SaveChanges, so no rule in the batch is removed; ['a','missing','b']
        /// deletes nothing. An empty array marks nothing and still returns true.
        /// </summary>
        public bool Delete(String[] names, OmegaDbAuditUser auditUser)
        {
            using (FenraBexContext db_context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                foreach (String name in names)
                {
                    OmegaSDKRuleTable rule_table = db_context.GetRuleByName(name);
                    if (rule_table == null)
                        throw new MyUserException("Rule '{0}' does not exist", name);
                    db_context.Entry(rule_table).State = System.Data.Entity.EntityState.Deleted;
                }

                // One save for all marked entities, reached only after every name has been
                // resolved.
                db_context.SaveChanges();

                return true;
            }
        }

        /// <summary>
        /// Renames in place, so the rule keeps its uuid, which is returned.
        /// </summary>
        public Guid Rename(String old_name, String new_name, OmegaDbAuditUser auditUser)
        {
            using (FenraBexContext db_context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_table = db_context.GetRuleByName(old_name);
                if (rule_table == null)
                    throw new MyUserException("Rule '{0}' does not exist", old_name);
                rule_table.name = new_name;
                // The header is reset with the audit user after the new name is set. The checksum
                // is recomputed last so it is taken from the entity as it will be saved; computing
                // it earlier would store a value from before these changes.
                rule_table.record_header.Initialize(
                    false,
                    GetDbAuditUser(auditUser),
                    false
                );
                rule_table.record_header.md5_checksum = rule_table.calculateCheckSum();

                db_context.SaveChanges();

                return rule_table.uuid;
            }
        }

        /// <summary>
        /// Creates a rule named new_name with the settings of old_name and returns the new uuid.
        /// old_uuid is set to the source rule's uuid before any branch runs.
        /// </summary>
        public Guid Copy(String old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
        {

            using (FenraBexContext db_context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_table_old = db_context.GetRuleByName(old_name);
                if (rule_table_old == null)
                    throw new MyUserException("Could not find rule definition ({0})", old_name);
                old_uuid = rule_table_old.uuid;

                // Every path that reaches the final count check has assigned affected_num from
                // Add, because the only branch without an Add throws.
                int affected_num = 0;
                Guid rule_uuid;
                // Dispatch is on the stored rule's runtime type. Each branch creates an entity of
                // that same type, so the copy keeps the rule type; a type without a branch falls
                // to 'Not implemented'.
                if (rule_table_old is OmegaSDKRulePSTable)
                {
                    OmegaSDKRulePSTable rule_table_new = new OmegaSDKRulePSTable() { name = new_name } ;
                    // Base fields are copied from the old entity after the new name is set in the
                    // initializer.
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRulePSTable tmp_new = rule_table_new as OmegaSDKRulePSTable;
                    OmegaSDKRulePSTable tmp_old = rule_table_old as OmegaSDKRulePSTable;
                    tmp_new.timeout = tmp_old.timeout;
                    tmp_new.broken_if_timeout = tmp_old.broken_if_timeout;
                    tmp_new.script = tmp_old.script;
                    // Parameters are rebuilt as new objects holding only name, value and type, so
                    // the copy gets its own child rows rather than the source's tracked ones. A
                    // null collection on the source leaves the copy's collection unset.
                    if (tmp_old.omegasdkrulepsparams != null)
                    {
                        tmp_new.omegasdkrulepsparams = new List<OmegaSDKRulePSParamTable>();
                        foreach (OmegaSDKRulePSParamTable sqp in tmp_old.omegasdkrulepsparams)
                        {
                            OmegaSDKRulePSParamTable sqp_new = new OmegaSDKRulePSParamTable();
                            sqp_new.name = sqp.name;
                            sqp_new.value = sqp.value;
                            sqp_new.type = sqp.type;
                            tmp_new.omegasdkrulepsparams.Add(sqp_new);
                        }
                    }

                    // The count from Add is checked after the branches. The uuid is read after
                    // Add, from the new entity.
                    affected_num = FenteZo_COPIA.Add(db_context, rule_table_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if (rule_table_old is OmegaSDKRuleVMwarePerformanceTable)//for copy
				{
                    OmegaSDKRuleVMwarePerformanceTable rule_table_new = new OmegaSDKRuleVMwarePerformanceTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleVMwarePerformanceTable tmp_new = rule_table_new as OmegaSDKRuleVMwarePerformanceTable;
					OmegaSDKRuleVMwarePerformanceTable tmp_old = rule_table_old as OmegaSDKRuleVMwarePerformanceTable;
					tmp_new.rule_option				= tmp_old.rule_option;
					tmp_new.method					= tmp_old.method;
					tmp_new.perf_object				= tmp_old.perf_object;
					tmp_new.perf_counter			= tmp_old.perf_counter;
					tmp_new.perf_instance_include	= tmp_old.perf_instance_include;
					tmp_new.perf_instance			= tmp_old.perf_instance;
					tmp_new.instance_use_regexp		= tmp_old.instance_use_regexp;
					tmp_new.algorithm				= tmp_old.algorithm;
					tmp_new.calculation				= tmp_old.calculation;
					tmp_new.delta_interval			= tmp_old.delta_interval;
					tmp_new.scale					= tmp_old.scale;
					tmp_new.compare					= tmp_old.compare;
					tmp_new.value_1					= tmp_old.value_1;
					tmp_new.value_2					= tmp_old.value_2;
					tmp_new.acceptable_operation	= tmp_old.acceptable_operation;
					tmp_new.approaching_limit		= tmp_old.approaching_limit;
					tmp_new.at_limit				= tmp_old.at_limit;
					tmp_new.exceed_limit			= tmp_old.exceed_limit;
					tmp_new.major_overload			= tmp_old.major_overload;
					tmp_new.continue_check			= tmp_old.continue_check;
					tmp_new.subrule_logic			= tmp_old.subrule_logic;
					tmp_new.fire_individual			= tmp_old.fire_individual;
					tmp_new.fina					= tmp_old.fina;
                    tmp_new.match_instance          = tmp_old.match_instance;
                    tmp_new.save_prd_only           = tmp_old.save_prd_only;

					if(tmp_old.omegasdkrulevmwareperformanceonecounters != null)
					{
						tmp_new.omegasdkrulevmwareperformanceonecounters = new List<OmegaSDKRuleVMwarePerformanceOneCounterTable>();
						// ToList takes a snapshot of the source counters to iterate, while new
						// entries go into the separate list on the copy.
						foreach(OmegaSDKRuleVMwarePerformanceOneCounterTable sqc in tmp_old.omegasdkrulevmwareperformanceonecounters.ToList())
						{
							// Each counter is copied field by field, with rank and var_name kept
							// as they stand on the source.
							OmegaSDKRuleVMwarePerformanceOneCounterTable sqc_new	= new OmegaSDKRuleVMwarePerformanceOneCounterTable();
							sqc_new.rank					= sqc.rank;
							sqc_new.subrule_type			= sqc.subrule_type;
							sqc_new.formula					= sqc.formula;
							sqc_new.perf_object				= sqc.perf_object;
							sqc_new.perf_counter			= sqc.perf_counter;
							sqc_new.perf_instance_include	= sqc.perf_instance_include;
							sqc_new.perf_instance			= sqc.perf_instance;
							sqc_new.instance_use_regexp		= sqc.instance_use_regexp;
							sqc_new.algorithm				= sqc.algorithm;
							sqc_new.calculation				= sqc.calculation;
							sqc_new.delta_interval			= sqc.delta_interval;
							sqc_new.scale					= sqc.scale;
							sqc_new.compare					= sqc.compare;
							sqc_new.value_1					= sqc.value_1;
							sqc_new.value_2					= sqc.value_2;
							sqc_new.var_name				= sqc.var_name;

							tmp_new.omegasdkrulevmwareperformanceonecounters.Add(sqc_new);
						}
					}
                    affected_num = FenteZo_COPIA.Add(db_context, rule_table_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleVMwareSummaryTable) //for copy
				{
                    OmegaSDKRuleVMwareSummaryTable rule_table_new = new OmegaSDKRuleVMwareSummaryTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleVMwareSummaryTable tmp_new = rule_table_new as OmegaSDKRuleVMwareSummaryTable;
					OmegaSDKRuleVMwareSummaryTable tmp_old = rule_table_old as OmegaSDKRuleVMwareSummaryTable;
					tmp_new.counter_name			= tmp_old.counter_name;
					tmp_new.ignore_total			= tmp_old.ignore_total;
					tmp_new.fire_individual			= tmp_old.fire_individual;
					tmp_new.scale					= tmp_old.scale;
					tmp_new.rule_option				= tmp_old.rule_option;
					tmp_new.compare					= tmp_old.compare;
                    tmp_new.value_1 = tmp_old.value_1;
					tmp_new.value_2					= tmp_old.value_2;
					tmp_new.acceptable_operation	= tmp_old.acceptable_operation;
					tmp_new.approaching_limit		= tmp_old.approaching_limit;
					tmp_new.at_limit				= tmp_old.at_limit;
					tmp_new.exceed_limit			= tmp_old.exceed_limit;
					tmp_new.major_overload			= tmp_old.major_overload;
					tmp_new.save_prd_only			= tmp_old.save_prd_only;
					tmp_new.fina					= tmp_old.fina;
                    // tmp_new refers to the same object as rule_table_new, so passing either to
                    // Add has the same effect.
                    affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleHostStatusTable) //for copy
				{
                    OmegaSDKRuleHostStatusTable rule_table_new = new OmegaSDKRuleHostStatusTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleHostStatusTable tmp_new = rule_table_new as OmegaSDKRuleHostStatusTable;
					OmegaSDKRuleHostStatusTable tmp_old = rule_table_old as OmegaSDKRuleHostStatusTable;
					tmp_new.connected = tmp_old.connected;
					tmp_new.disconnected = tmp_old.disconnected;
                    tmp_new.unresponsive = tmp_old.unresponsive;
					tmp_new.maintenance = tmp_old.maintenance;
					tmp_new.fina = tmp_old.fina;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleVMwareStatusTable) //for copy
				{
                    OmegaSDKRuleVMwareStatusTable rule_table_new = new OmegaSDKRuleVMwareStatusTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleVMwareStatusTable tmp_new = rule_table_new as OmegaSDKRuleVMwareStatusTable;
					OmegaSDKRuleVMwareStatusTable tmp_old = rule_table_old as OmegaSDKRuleVMwareStatusTable;
					tmp_new.green = tmp_old.green;
					tmp_new.yellow = tmp_old.yellow;
					tmp_new.red = tmp_old.red;
					tmp_new.gray = tmp_old.gray;
					tmp_new.fina = tmp_old.fina;
					tmp_new.poweron = tmp_old.poweron;
					tmp_new.poweroff = tmp_old.poweroff;
					tmp_new.suspended = tmp_old.suspended;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleHardwareStatusTable) //for copy
				{
                    OmegaSDKRuleHardwareStatusTable rule_table_new = new OmegaSDKRuleHardwareStatusTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleHardwareStatusTable tmp_new = rule_table_new as OmegaSDKRuleHardwareStatusTable;
					OmegaSDKRuleHardwareStatusTable tmp_old = rule_table_old as OmegaSDKRuleHardwareStatusTable;
					tmp_new.green = tmp_old.green;
					tmp_new.yellow = tmp_old.yellow;
					tmp_new.red = tmp_old.red;
					tmp_new.gray = tmp_old.gray;
					tmp_new.sensor = tmp_old.sensor;
					tmp_new.sensor_condition = tmp_old.sensor_condition;
					tmp_new.sensor_name = tmp_old.sensor_name;
					tmp_new.sensor_match_case = tmp_old.sensor_match_case;
					tmp_new.sensor_match_whole_word = tmp_old.sensor_match_whole_word;
					tmp_new.nic_condition = tmp_old.nic_condition;
					tmp_new.nic_name = tmp_old.nic_name;
					tmp_new.nic_match_case = tmp_old.nic_match_case;
					tmp_new.nic_match_whole_word = tmp_old.nic_match_whole_word;
					tmp_new.fire_individual = tmp_old.fire_individual;
					tmp_new.fina = tmp_old.fina;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleSnapshotTable) //for copy
				{
                    OmegaSDKRuleSnapshotTable rule_table_new = new OmegaSDKRuleSnapshotTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleSnapshotTable tmp_new = rule_table_new as OmegaSDKRuleSnapshotTable;
					OmegaSDKRuleSnapshotTable tmp_old = rule_table_old as OmegaSDKRuleSnapshotTable;
					tmp_new.vm_condition = tmp_old.vm_condition;
					tmp_new.vm_name = tmp_old.vm_name;
					tmp_new.vm_match_case = tmp_old.vm_match_case;
					tmp_new.vm_match_whole_word = tmp_old.vm_match_whole_word;
					tmp_new.older_than = tmp_old.older_than;
					tmp_new.older_than_unit = tmp_old.older_than_unit;
					tmp_new.exceed_count = tmp_old.exceed_count;
					tmp_new.exceed_size = tmp_old.exceed_size;
					tmp_new.exceed_size_unit = tmp_old.exceed_size_unit;
					tmp_new.fina = tmp_old.fina;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleVersionAndPatchTable) //for copy
				{
                    OmegaSDKRuleVersionAndPatchTable rule_table_new = new OmegaSDKRuleVersionAndPatchTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleVersionAndPatchTable tmp_new = rule_table_new as OmegaSDKRuleVersionAndPatchTable;
					OmegaSDKRuleVersionAndPatchTable tmp_old = rule_table_old as OmegaSDKRuleVersionAndPatchTable;
					tmp_new.version = tmp_old.version;
					tmp_new.build = tmp_old.build;
					tmp_new.fina = tmp_old.fina;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRulevCenterIdleSessionTable) //for copy
				{
                    OmegaSDKRulevCenterIdleSessionTable rule_table_new = new OmegaSDKRulevCenterIdleSessionTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRulevCenterIdleSessionTable tmp_new = rule_table_new as OmegaSDKRulevCenterIdleSessionTable;
					OmegaSDKRulevCenterIdleSessionTable tmp_old = rule_table_old as OmegaSDKRulevCenterIdleSessionTable;
					tmp_new.exceed_count = tmp_old.exceed_count;
					tmp_new.idle_more_than_minutes = tmp_old.idle_more_than_minutes;
					tmp_new.terminate_user_condition = tmp_old.terminate_user_condition;
					tmp_new.terminate_user_name = tmp_old.terminate_user_name;
					tmp_new.terminate_user_match_case = tmp_old.terminate_user_match_case;
					tmp_new.terminate_user_match_whole_word = tmp_old.terminate_user_match_whole_word;
					tmp_new.fina = tmp_old.fina;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleGuestToolTable) //for copy
				{
                    OmegaSDKRuleGuestToolTable rule_table_new = new OmegaSDKRuleGuestToolTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleGuestToolTable tmp_new = rule_table_new as OmegaSDKRuleGuestToolTable;
					OmegaSDKRuleGuestToolTable tmp_old = rule_table_old as OmegaSDKRuleGuestToolTable;
					tmp_new.test_version = tmp_old.test_version;
					tmp_new.test_state = tmp_old.test_state;
					tmp_new.test_just_boot_minutes = tmp_old.test_just_boot_minutes;
					tmp_new.green = tmp_old.green;
					tmp_new.yellow = tmp_old.yellow;
					tmp_new.red = tmp_old.red;
					tmp_new.gray = tmp_old.gray;
					tmp_new.fina = tmp_old.fina;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleDatastoreVolumeTable) //for copy
				{
                    OmegaSDKRuleDatastoreVolumeTable rule_table_new = new OmegaSDKRuleDatastoreVolumeTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleDatastoreVolumeTable tmp_new = rule_table_new as OmegaSDKRuleDatastoreVolumeTable;
					OmegaSDKRuleDatastoreVolumeTable tmp_old = rule_table_old as OmegaSDKRuleDatastoreVolumeTable;
					tmp_new.datastore = tmp_old.datastore;
					tmp_new.datastore_if_condition = tmp_old.datastore_if_condition;
					tmp_new.datastore_match_case = tmp_old.datastore_match_case;
					tmp_new.datastore_match_whole_word = tmp_old.datastore_match_whole_word;
					tmp_new.counter = tmp_old.counter;
					tmp_new.only_monitored_object = tmp_old.only_monitored_object;
					tmp_new.ignore_offline = tmp_old.ignore_offline;
					tmp_new.test_delta = tmp_old.test_delta;
					tmp_new.scale = tmp_old.scale;
					tmp_new.rule_option = tmp_old.rule_option;
					tmp_new.compare = tmp_old.compare;
					tmp_new.value_1 = tmp_old.value_1;
					tmp_new.value_2 = tmp_old.value_2;
					tmp_new.acceptable_operation = tmp_old.acceptable_operation;
					tmp_new.approaching_limit = tmp_old.approaching_limit;
					tmp_new.at_limit = tmp_old.at_limit;
					tmp_new.exceed_limit = tmp_old.exceed_limit;
					tmp_new.major_overload = tmp_old.major_overload;
					tmp_new.save_prd_only = tmp_old.save_prd_only;
					tmp_new.fire_individual = tmp_old.fire_individual;
					tmp_new.fina = tmp_old.fina;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
				else if(rule_table_old is OmegaSDKRuleDatastoreVisibilityTable) //for copy
				{
                    OmegaSDKRuleDatastoreVisibilityTable rule_table_new = new OmegaSDKRuleDatastoreVisibilityTable() { name = new_name };
                    rule_table_new.CopyOmegaRuleBaseTable(rule_table_old);

                    OmegaSDKRuleDatastoreVisibilityTable tmp_new = rule_table_new as OmegaSDKRuleDatastoreVisibilityTable;
					OmegaSDKRuleDatastoreVisibilityTable tmp_old = rule_table_old as OmegaSDKRuleDatastoreVisibilityTable;
					tmp_new.datastore = tmp_old.datastore;
					tmp_new.datastore_if_condition = tmp_old.datastore_if_condition;
					tmp_new.datastore_match_case = tmp_old.datastore_match_case;
					tmp_new.datastore_match_whole_word = tmp_old.datastore_match_whole_word;
					tmp_new.fire_individual = tmp_old.fire_individual;
					tmp_new.fina = tmp_old.fina;
					affected_num = FenteZo_COPIA.Add(db_context, tmp_new, GetDbAuditUser(auditUser));
                    rule_uuid = rule_table_new.uuid;
                }
                else
                {
                    // Reached for any rule type without a branch above; nothing has been added at
                    // that point.
                    throw new MyUserException("Not implemented");
                }

                // A count of zero or less from Add is reported as a failed insert.
                if (affected_num <= 0)
                    throw new MyUserException("Failed to insert record");

                return rule_uuid;
            }
        }

        /// <summary>
        /// Moves a rule into folder group and returns its uuid, which the move leaves unchanged.
        /// </summary>
        public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
        {
            using (FenraBexContext db_context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable rule_table = db_context.GetRuleByName(name);
                if (rule_table == null)
                    throw new MyUserException("Could not find Rule definition ({0})", name);

                // A null group and a non-null group that IsEmptyFolderPath accepts are both stored
                // as null, so both mean no folder; any other string is stored as given.
                if (group != null && group.IsEmptyFolderPath())
                    rule_table.folderPath = null;
                else
                    rule_table.folderPath = group;

                // Unlike Rename, the header is re-initialized here with a null audit user.
                rule_table.record_header.Initialize(
                    false,
                    null,
                    false
                );

                // The checksum is recomputed after folderPath and the header change, and before
                // SaveChanges, so the stored value reflects the move.
                rule_table.record_header.md5_checksum = rule_table.calculateCheckSum();

                db_context.SaveChanges();

                return rule_table.uuid;
            }
        }
        #endregion
	}
}
