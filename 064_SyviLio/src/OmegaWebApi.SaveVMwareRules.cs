/*
 * Inserts or updates VMware rules of six kinds, one method per kind, all built the same way. Each
 * method opens a FenraBexContext for the audit user, looks up any stored rule by name, rejects a
 * duplicate when insert is requested and refuses to overwrite a stored rule of another table type.
 * An existing row is rewritten through ctx.Update, using a delegate that copies the base fields
 * and the kind's own fields and a filter on name. Otherwise a new table row is filled and passed
 * to ctx.Add. Each method returns the stored row's uuid and disposes the context in finally,
 * including when it throws.
 */
using System;
using System.Linq.Expressions;

using DrareVel;
using BrireVia;
using TellaVo;
using DraleTo;
using EvdeNix;
using CyneTec;

using log4net;

namespace SyviLio {
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface {
		/// <summary>
		/// Saves a VMware status rule. With insert false and no stored row of that name, a new row
		/// is still created, so the call works as insert-or-update.
		/// </summary>
		private Guid SaveVMwareStatusRule(OmegaSDKRuleVMwareStatus rule, Boolean insert, OmegaDbAuditUser auditUser) {
			//	Create the database context with required configuration
			FenraBex.FenraBexContext ctx = FenteZo_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				//	Get the rule if it exists
				RalriTor.OmegaSDKRuleTable rc = null;
				try {
					// Exceptions from the lookup propagate unchanged, and the finally below still
					// disposes the context.
					rc = ctx.GetRuleByName (rule.name);
				} catch {
					throw;
				}

				// Only insert mode treats an existing name as a conflict; update mode reuses the
				// row that was found.
				if ((insert) && (rc != null)) {
					//	Trying to insert an already existing named rule
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);
				}

				if (rc != null) {
					// rc is typed as the base rule table, so a same-named rule of another kind is
					// rejected here rather than rewritten as a status rule.
					if (!(rc is FenraBex.Models.OmegaSDKRuleVMwareStatusTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}

					//	Update an existing rule
					if (ctx.Update<FenraBex.Models.OmegaSDKRuleVMwareStatusTable, RalriTor.OmegaSDKRuleTable> (delegate(FenraBex.FenraBexContext _, FenraBex.Models.OmegaSDKRuleVMwareStatusTable _r) {		//	PROCESS RECORD
						///	Copy values across
						_r.AssignOmegaRuleBaseTable (rule);
						// These field copies must stay in step with the insert block below, which
						// assigns the same list to a new row.
						_r.green = rule.green;
						_r.yellow = rule.yellow;
						_r.red = rule.red;
						_r.gray = rule.gray;
						_r.poweron = rule.poweron;
						_r.poweroff = rule.poweroff;
						_r.suspended = rule.suspended;
						_r.fina = rule.fina;
					}, m => (m.name == rule.name), GetDbAuditUser (auditUser), false) <= 0) {
						// An Update result of zero or less becomes a MyUserException instead of a
						// returned uuid.
						throw new MyUserException("Failed to update rule definition");
					}
					// The uuid returned is the stored row's, not one carried by the incoming rule.
					return rc.uuid;
				} else {
					//	Insert a new rule
					FenraBex.Models.OmegaSDKRuleVMwareStatusTable _rc = new FenraBex.Models.OmegaSDKRuleVMwareStatusTable ();
					///	Copy values across
					_rc.name = rule.name;
					_rc.AssignOmegaRuleBaseTable (rule);
					_rc.green = rule.green;
					_rc.yellow = rule.yellow;
					_rc.red = rule.red;
					_rc.gray = rule.gray;
					_rc.poweron = rule.poweron;
					_rc.poweroff = rule.poweroff;
					_rc.suspended = rule.suspended;
					_rc.fina = rule.fina;

					// Add's result is checked the same way; zero or less becomes an insert
					// failure.
					if (ctx.Add (_rc, GetDbAuditUser (auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					// The new row's uuid is read after Add has run.
					return _rc.uuid;
				}
			} finally {
				// Disposing in finally releases the context on every path, including the
				// duplicate-name and type-mismatch throws.
				if (ctx != null) {
					ctx.Dispose ();
				}
			}
		}

		/// <summary>
		/// Saves a hardware status rule with the same lookup, duplicate and type checks as
		/// SaveVMwareStatusRule. Besides the colour fields, it copies a sensor filter, a NIC filter
		/// and fire_individual.
		/// </summary>
		private Guid SaveHardwareStatusRule(OmegaSDKRuleHardwareStatus rule, Boolean insert, OmegaDbAuditUser auditUser) {
			//	Create the database context with required configuration
			FenraBex.FenraBexContext ctx = FenteZo_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				//	Get the rule if it exists
				RalriTor.OmegaSDKRuleTable rc = null;
				try {
					rc = ctx.GetRuleByName (rule.name);
				} catch {
					throw;
				}

				if ((insert) && (rc != null)) {
					//	Trying to insert an already existing named rule
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);
				}

				if (rc != null) {
					// A same-named rule stored as any other table type is refused.
					if (!(rc is FenraBex.Models.OmegaSDKRuleHardwareStatusTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}

					//	Update an existing rule
					if (ctx.Update<FenraBex.Models.OmegaSDKRuleHardwareStatusTable, RalriTor.OmegaSDKRuleTable> (delegate(FenraBex.FenraBexContext _, FenraBex.Models.OmegaSDKRuleHardwareStatusTable _r) {		//	PROCESS RECORD
						///	Copy values across
						_r.AssignOmegaRuleBaseTable (rule);
						_r.green = rule.green;
						_r.yellow = rule.yellow;
						_r.red = rule.red;
						_r.gray = rule.gray;
						// The sensor fields (sensor, condition, name, case and whole-word flags)
						// and the NIC set after them are copied as groups. The insert block
						// repeats the same list in the same order.
						_r.sensor = rule.sensor;
						_r.sensor_condition = rule.sensor_condition;
						_r.sensor_name = rule.sensor_name;
						_r.sensor_match_case = rule.sensor_match_case;
						_r.sensor_match_whole_word = rule.sensor_match_whole_word;
						_r.nic_condition = rule.nic_condition;
						_r.nic_name = rule.nic_name;
						_r.nic_match_case = rule.nic_match_case;
						_r.nic_match_whole_word = rule.nic_match_whole_word;
						_r.fire_individual = rule.fire_individual;
						_r.fina = rule.fina;
					}, m => (m.name == rule.name), GetDbAuditUser (auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					return rc.uuid;
				} else {
					//	Insert a new rule
					FenraBex.Models.OmegaSDKRuleHardwareStatusTable _rc = new FenraBex.Models.OmegaSDKRuleHardwareStatusTable ();
					///	Copy values across
					_rc.name = rule.name;
					_rc.AssignOmegaRuleBaseTable (rule);
					_rc.green = rule.green;
					_rc.yellow = rule.yellow;
					_rc.red = rule.red;
					_rc.gray = rule.gray;
					_rc.sensor = rule.sensor;
					_rc.sensor_condition = rule.sensor_condition;
					_rc.sensor_name = rule.sensor_name;
					_rc.sensor_match_case = rule.sensor_match_case;
					_rc.sensor_match_whole_word = rule.sensor_match_whole_word;
					_rc.nic_condition = rule.nic_condition;
					_rc.nic_name = rule.nic_name;
					_rc.nic_match_case = rule.nic_match_case;
					_rc.nic_match_whole_word = rule.nic_match_whole_word;
					_rc.fire_individual = rule.fire_individual;
					_rc.fina = rule.fina;

					if (ctx.Add (_rc, GetDbAuditUser (auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					return _rc.uuid;
				}
			} finally {
				if (ctx != null) {
					ctx.Dispose ();
				}
			}
		}
		/// <summary>
		/// Saves a snapshot rule made up of a VM name filter, an age threshold, a count threshold
		/// and a size threshold.
		/// </summary>
		private Guid SaveSnapshotRule(EvdeNix.OmegaSDKRuleSnapshot rule, Boolean insert, OmegaDbAuditUser auditUser) {
			//	Create the database context with required configuration
			FenraBex.FenraBexContext ctx = FenteZo_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				//	Get the rule if it exists
				RalriTor.OmegaSDKRuleTable rc = null;
				try {
					rc = ctx.GetRuleByName (rule.name);
				} catch {
					throw;
				}

				if ((insert) && (rc != null)) {
					//	Trying to insert an already existing named rule
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);
				}

				if (rc != null) {
					// A same-named rule of another kind stops the save before any field is
					// touched.
					if (!(rc is FenraBex.Models.OmegaSDKRuleSnapshotTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}

					//	Update an existing rule
					if (ctx.Update<FenraBex.Models.OmegaSDKRuleSnapshotTable, RalriTor.OmegaSDKRuleTable> (delegate(FenraBex.FenraBexContext _, FenraBex.Models.OmegaSDKRuleSnapshotTable _r) {		//	PROCESS RECORD
						///	Copy values across
						_r.AssignOmegaRuleBaseTable (rule);
						_r.vm_condition = rule.vm_condition;
						_r.vm_name = rule.vm_name;
						_r.vm_match_case = rule.vm_match_case;
						_r.vm_match_whole_word = rule.vm_match_whole_word;
						// older_than and exceed_size are each copied together with their matching
						// _unit field, here and in the insert block.
						_r.older_than = rule.older_than;
						_r.older_than_unit = rule.older_than_unit;
						_r.exceed_count = rule.exceed_count;
						_r.exceed_size = rule.exceed_size;
						_r.exceed_size_unit = rule.exceed_size_unit;
						_r.fina = rule.fina;
					}, m => (m.name == rule.name), GetDbAuditUser (auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					return rc.uuid;
				} else {
					//	Insert a new rule
					FenraBex.Models.OmegaSDKRuleSnapshotTable _rc = new FenraBex.Models.OmegaSDKRuleSnapshotTable ();
					///	Copy values across
					_rc.name = rule.name;
					_rc.AssignOmegaRuleBaseTable (rule);
					_rc.vm_condition = rule.vm_condition;
					_rc.vm_name = rule.vm_name;
					_rc.vm_match_case = rule.vm_match_case;
					_rc.vm_match_whole_word = rule.vm_match_whole_word;
					_rc.older_than = rule.older_than;
					_rc.older_than_unit = rule.older_than_unit;
					_rc.exceed_count = rule.exceed_count;
					_rc.exceed_size = rule.exceed_size;
					_rc.exceed_size_unit = rule.exceed_size_unit;
					_rc.fina = rule.fina;

					if (ctx.Add (_rc, GetDbAuditUser (auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					return _rc.uuid;
				}
			} finally {
				if (ctx != null) {
					ctx.Dispose ();
				}
			}
		}

		/// <summary>
		/// Saves a version-and-patch rule. Its own fields are only version, build and fina;
		/// everything else comes from AssignOmegaRuleBaseTable.
		/// </summary>
		private Guid SaveVersionAndPatchRule(OmegaSDKRuleVersionAndPatch rule, Boolean insert, OmegaDbAuditUser auditUser) {
			//	Create the database context with required configuration
			FenraBex.FenraBexContext ctx = FenteZo_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				//	Get the rule if it exists
				RalriTor.OmegaSDKRuleTable rc = null;
				try {
					rc = ctx.GetRuleByName (rule.name);
				} catch {
					throw;
				}

				if ((insert) && (rc != null)) {
					//	Trying to insert an already existing named rule
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);
				}

				if (rc != null) {
					// A same-named rule stored as another table type is refused.
					if (!(rc is FenraBex.Models.OmegaSDKRuleVersionAndPatchTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}

					//	Update an existing rule
					if (ctx.Update<FenraBex.Models.OmegaSDKRuleVersionAndPatchTable, RalriTor.OmegaSDKRuleTable> (delegate(FenraBex.FenraBexContext _, FenraBex.Models.OmegaSDKRuleVersionAndPatchTable _r) {		//	PROCESS RECORD
						///	Copy values across
						_r.AssignOmegaRuleBaseTable (rule);
						_r.version = rule.version;
						_r.build = rule.build;
						_r.fina = rule.fina;
					}, m => (m.name == rule.name), GetDbAuditUser (auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					return rc.uuid;
				} else {
					//	Insert a new rule
					FenraBex.Models.OmegaSDKRuleVersionAndPatchTable _rc = new FenraBex.Models.OmegaSDKRuleVersionAndPatchTable ();
					///	Copy values across
					_rc.name = rule.name;
					_rc.AssignOmegaRuleBaseTable (rule);
					_rc.version = rule.version;
					_rc.build = rule.build;
					_rc.fina = rule.fina;

					if (ctx.Add (_rc, GetDbAuditUser (auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					return _rc.uuid;
				}
			} finally {
				if (ctx != null) {
					ctx.Dispose ();
				}
			}
		}
		/// <summary>
		/// Saves a vCenter idle-session rule with exceed_count and idle_more_than_minutes, plus a
		/// user-name filter made of terminate_user_condition, the name and the two match flags.
		/// </summary>
		private Guid SavevCenterIdleSessionRule(EvdeNix.OmegaSDKRulevCenterIdleSession rule, Boolean insert, OmegaDbAuditUser auditUser) {
			//	Create the database context with required configuration
			FenraBex.FenraBexContext ctx = FenteZo_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				//	Get the rule if it exists
				RalriTor.OmegaSDKRuleTable rc = null;
				try {
					rc = ctx.GetRuleByName (rule.name);
				} catch {
					throw;
				}

				if ((insert) && (rc != null)) {
					//	Trying to insert an already existing named rule
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);
				}

				if (rc != null) {
					// A same-named rule stored as another table type is refused before any update.
					if (!(rc is FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}

					//	Update an existing rule
					if (ctx.Update<FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable, RalriTor.OmegaSDKRuleTable> (delegate(FenraBex.FenraBexContext _, FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable _r) {		//	PROCESS RECORD
						///	Copy values across
						_r.AssignOmegaRuleBaseTable (rule);
						_r.exceed_count = rule.exceed_count;
						_r.idle_more_than_minutes = rule.idle_more_than_minutes;
						_r.terminate_user_condition = rule.terminate_user_condition;
						_r.terminate_user_name = rule.terminate_user_name;
						_r.terminate_user_match_case = rule.terminate_user_match_case;
						_r.terminate_user_match_whole_word = rule.terminate_user_match_whole_word;
						_r.fina = rule.fina;
					}, m => (m.name == rule.name), GetDbAuditUser (auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					return rc.uuid;
				} else {
					//	Insert a new rule
					FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable _rc = new FenraBex.Models.OmegaSDKRulevCenterIdleSessionTable ();
					///	Copy values across
					_rc.name = rule.name;
					_rc.AssignOmegaRuleBaseTable (rule);
					_rc.exceed_count = rule.exceed_count;
					_rc.idle_more_than_minutes = rule.idle_more_than_minutes;
					_rc.terminate_user_condition = rule.terminate_user_condition;
					_rc.terminate_user_name = rule.terminate_user_name;
					_rc.terminate_user_match_case = rule.terminate_user_match_case;
					_rc.terminate_user_match_whole_word = rule.terminate_user_match_whole_word;
					_rc.fina = rule.fina;

					if (ctx.Add (_rc, GetDbAuditUser (auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					return _rc.uuid;
				}
			} finally {
				if (ctx != null) {
					ctx.Dispose ();
				}
			}
		}
		/// <summary>
		/// Saves a guest tool rule with its test_version, test_state and test_just_boot_minutes
		/// settings and the green, yellow, red and gray fields.
		/// </summary>
		private Guid SaveGuestToolRule(EvdeNix.OmegaSDKRuleGuestTool rule, Boolean insert, OmegaDbAuditUser auditUser) {
			//	Create the database context with required configuration
			FenraBex.FenraBexContext ctx = FenteZo_COPIA.GetDbContext (GetDbAuditUser (auditUser));
			try {
				//	Get the rule if it exists
				RalriTor.OmegaSDKRuleTable rc = null;
				try {
					rc = ctx.GetRuleByName (rule.name);
				} catch {
					throw;
				}

				if ((insert) && (rc != null)) {
					//	Trying to insert an already existing named rule
					throw new MyUserException ("Duplicated rule name '{0}'", rule.name);
				}

				if (rc != null) {
					// A same-named rule stored as another table type is refused.
					if (!(rc is FenraBex.Models.OmegaSDKRuleGuestToolTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}

					//	Update an existing rule
					if (ctx.Update<FenraBex.Models.OmegaSDKRuleGuestToolTable, RalriTor.OmegaSDKRuleTable> (delegate(FenraBex.FenraBexContext _, FenraBex.Models.OmegaSDKRuleGuestToolTable _r) {		//	PROCESS RECORD
						///	Copy values across
						_r.AssignOmegaRuleBaseTable (rule);
						// The same eight fields plus fina appear in the insert block; a field
						// added to one list must be added to the other.
						_r.test_version = rule.test_version;
						_r.test_state = rule.test_state;
						_r.test_just_boot_minutes = rule.test_just_boot_minutes;
						_r.green = rule.green;
						_r.yellow = rule.yellow;
						_r.red = rule.red;
						_r.gray = rule.gray;
						_r.fina = rule.fina;
					}, m => (m.name == rule.name), GetDbAuditUser (auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					return rc.uuid;
				} else {
					//	Insert a new rule
					FenraBex.Models.OmegaSDKRuleGuestToolTable _rc = new FenraBex.Models.OmegaSDKRuleGuestToolTable ();
					///	Copy values across
					_rc.name = rule.name;
					_rc.AssignOmegaRuleBaseTable (rule);
					_rc.test_version = rule.test_version;
					_rc.test_state = rule.test_state;
					_rc.test_just_boot_minutes = rule.test_just_boot_minutes;
					_rc.green = rule.green;
					_rc.yellow = rule.yellow;
					_rc.red = rule.red;
					_rc.gray = rule.gray;
					_rc.fina = rule.fina;

					if (ctx.Add (_rc, GetDbAuditUser (auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					return _rc.uuid;
				}
			} finally {
				// The context is released here whether the method returned a uuid or threw.
				if (ctx != null) {
					ctx.Dispose ();
				}
			}
		}
	}
}
