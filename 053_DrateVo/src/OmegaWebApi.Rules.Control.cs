/*
 * Stores seven kinds of threshold rules as insert-or-update operations, matching each rule by
 * name. Each stored rule carries shared base fields, low, medium and critical levels, and two
 * break flags. Each method opens its own database context under the caller's audit identity and
 * looks up any existing rule with the same name. It then either updates that record through a
 * callback or builds and adds a new record of the matching table type. A request marked as an
 * insert fails when the name is already taken, while a non-insert request for an absent name falls
 * through to creating the rule. The returned Guid identifies the stored record, and the context is
 * disposed on every path, including thrown errors.
 */
using System;
using System.Net.Security;
using System.Runtime.CompilerServices;
using DrareVel;
using RalriTor;
using BrireVia;
using TellaVo;
using JalreTec;
using PelvatraOmegaforOracleMarshal;
using SolraNix;
using WellaFen;
using WellaFen.Models;
using log4net;

namespace DrateVo {
	public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface {
		
		//
		// Buffer Nowait Ratio Rule
		//
		private Guid SaveBufferNowaitRatioRule(OmegaSDKRuleBufferNowaitRatio rule, bool insert, OmegaDbAuditUser auditUser) {
			// Holds the identifier returned to the caller; it is assigned only after a successful
			// update or insert, because every failing path throws instead.
			Guid gd;

			// Each call gets its own context, opened with the caller's audit user; the finally
			// block disposes it, so nothing bound to it may outlive this method.
			var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));
			try {
				OmegaSDKRuleTable save_rule;
				try {
					// Names are the lookup key across all rule kinds, so the record found may
					// belong to a different kind; a null result means no rule by that name exists.
					save_rule = ctx.GetRuleByName(rule.name);
				} catch {
					throw;
				}
				// Insert mode rejects a name that is taken. Without insert mode the method is an
				// upsert: for example, insert=false with an unused name "A" skips the update
				// branch and creates "A".
				if (insert && null != save_rule) {
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				}
				if (null != save_rule) {
					// Stops a rule of another kind that shares the name from being overwritten,
					// because the update below is typed to this table.
					if (!(save_rule is OmegaSDKRuleBufferNowaitRatioTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}
					// The callback first copies the shared base fields, then the three levels and
					// the two break flags, onto the stored record; a count of zero or less from
					// Update counts as failure.
					if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleBufferNowaitRatioTable, OmegaSDKRuleTable>(ctx, (_ctx, rc) => {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}, m => (m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					// An updated record keeps its identity, so the uuid already stored is returned
					// rather than a new one.
					gd = save_rule.uuid;
				} else {
					// Only the name is set in the initializer; the remaining assignments follow
					// the update callback, so both paths store the same set of values.
					var ax = new OmegaSDKRuleBufferNowaitRatioTable() {
						name = rule.name,
					};
					ax.AssignOmegaRuleBaseTable(rule);
					ax.low = rule.low;
					ax.medium = rule.medium;
					ax.critical = rule.critical;
					ax.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					ax.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					// A count of zero or less from Add is reported as a user error rather than
					// returning an empty Guid.
					if (PelvatraOmegaforOracle_COPIA.Add(ctx, ax, GetDbAuditUser(auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					// The uuid is read from the record object after Add, so it reflects whatever
					// value the record holds once it has been added.
					gd = ax.uuid;
				}
			} finally {
				// Runs on success and on every thrown error, including a failed lookup, so the
				// context is released before any exception reaches the caller.
				if (null != ctx) ctx.Dispose();
			}
			return gd;
		}
		
		//
		// Redo Nowait Ratio Rule
		//
		private Guid SaveRedoNowaitRatioRule(OmegaSDKRuleRedoNowaitRatio rule, bool insert, OmegaDbAuditUser auditUser) {
			Guid gd;

			var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));
			try {
				OmegaSDKRuleTable save_rule;
				try {
					// Uses the same name lookup as the buffer rule; a rule of any kind with this
					// name counts either as a clash or as a type mismatch.
					save_rule = ctx.GetRuleByName(rule.name);
				} catch {
					throw;
				}
				if (insert && null != save_rule) {
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				}
				if (null != save_rule) {
					// Only an existing redo nowait ratio record can be updated here; any other
					// stored kind with this name is rejected before a write.
					if (!(save_rule is OmegaSDKRuleRedoNowaitRatioTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}
					// The update filters on name, not on uuid, which reaches the record found
					// above because the name serves as the unique key.
					if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleRedoNowaitRatioTable, OmegaSDKRuleTable>(ctx, (_ctx, rc) => {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}, m => (m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					gd = save_rule.uuid;
				} else {
					// This branch is reached whenever no rule has this name, whether or not an
					// insert was requested.
					var ax = new OmegaSDKRuleRedoNowaitRatioTable() {
						name = rule.name,
					};
					ax.AssignOmegaRuleBaseTable(rule);
					ax.low = rule.low;
					ax.medium = rule.medium;
					ax.critical = rule.critical;
					ax.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					ax.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					if (PelvatraOmegaforOracle_COPIA.Add(ctx, ax, GetDbAuditUser(auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					gd = ax.uuid;
				}
			} finally {
				// Disposal happens here even when the update or the add throws.
				if (null != ctx) ctx.Dispose();
			}
			return gd;
		}
		
		//
		// Soft Parse Ratio Rule
		//
		private Guid SaveSoftParseRatioRule(OmegaSDKRuleSoftParseRatio rule, bool insert, OmegaDbAuditUser auditUser) {
			Guid gd;

			var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));
			try {
				OmegaSDKRuleTable save_rule;
				try {
					save_rule = ctx.GetRuleByName(rule.name);
				} catch {
					throw;
				}
				// Example: with insert=true and a stored rule named "B", asking to save "B" throws
				// before any write, leaving the stored rule unchanged.
				if (insert && null != save_rule) {
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				}
				if (null != save_rule) {
					// Prevents a soft parse ratio update from landing on a record of another rule
					// kind.
					if (!(save_rule is OmegaSDKRuleSoftParseRatioTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}
					if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleSoftParseRatioTable, OmegaSDKRuleTable>(ctx, (_ctx, rc) => {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}, m => (m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					// Returns the existing record's uuid, so repeated saves of the same name give
					// the same identifier.
					gd = save_rule.uuid;
				} else {
					var ax = new OmegaSDKRuleSoftParseRatioTable() {
						name = rule.name,
					};
					ax.AssignOmegaRuleBaseTable(rule);
					ax.low = rule.low;
					ax.medium = rule.medium;
					ax.critical = rule.critical;
					ax.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					ax.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					// A failed add leaves nothing to return, so it throws instead of assigning the
					// Guid.
					if (PelvatraOmegaforOracle_COPIA.Add(ctx, ax, GetDbAuditUser(auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					gd = ax.uuid;
				}
			} finally {
				if (null != ctx) ctx.Dispose();
			}
			return gd;
		}
		
		//
		// Physical Reads Rule
		//
		private Guid SavePhysicalReadsRule(OmegaSDKRulePhysicalReads rule, bool insert, OmegaDbAuditUser auditUser) {
			Guid gd;

			var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));
			try {
				OmegaSDKRuleTable save_rule;
				try {
					// Any exception raised by the lookup propagates after the finally block has
					// disposed the context.
					save_rule = ctx.GetRuleByName(rule.name);
				} catch {
					throw;
				}
				if (insert && null != save_rule) {
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				}
				if (null != save_rule) {
					// Updates apply only to stored physical reads records.
					if (!(save_rule is OmegaSDKRulePhysicalReadsTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}
					// The field copies mirror the insert branch below, keeping updated and new
					// records equal in content.
					if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRulePhysicalReadsTable, OmegaSDKRuleTable>(ctx, (_ctx, rc) => {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}, m => (m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					gd = save_rule.uuid;
				} else {
					var ax = new OmegaSDKRulePhysicalReadsTable() {
						name = rule.name,
					};
					ax.AssignOmegaRuleBaseTable(rule);
					ax.low = rule.low;
					ax.medium = rule.medium;
					ax.critical = rule.critical;
					ax.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					ax.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					// An add count of zero or less is reported as a user error.
					if (PelvatraOmegaforOracle_COPIA.Add(ctx, ax, GetDbAuditUser(auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					gd = ax.uuid;
				}
			} finally {
				if (null != ctx) ctx.Dispose();
			}
			return gd;
		}
		
		//
		// Busy Server Rule
		//
		private Guid SaveBusyServerRule(OmegaSDKRuleBusyServer rule, bool insert, OmegaDbAuditUser auditUser) {
			Guid gd;

			var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));
			try {
				OmegaSDKRuleTable save_rule;
				try {
					// The lookup result decides the branch: null creates a record, and non-null
					// updates it or throws.
					save_rule = ctx.GetRuleByName(rule.name);
				} catch {
					throw;
				}
				if (insert && null != save_rule) {
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				}
				if (null != save_rule) {
					// Rejects the save if the stored rule with this name is not a busy server
					// record.
					if (!(save_rule is OmegaSDKRuleBusyServerTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}
					if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleBusyServerTable, OmegaSDKRuleTable>(ctx, (_ctx, rc) => {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}, m => (m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					// Returns the identity of the record that was already stored.
					gd = save_rule.uuid;
				} else {
					var ax = new OmegaSDKRuleBusyServerTable() {
						name = rule.name,
					};
					ax.AssignOmegaRuleBaseTable(rule);
					ax.low = rule.low;
					ax.medium = rule.medium;
					ax.critical = rule.critical;
					ax.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					ax.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					// Insert failures surface as user errors rather than as an empty Guid.
					if (PelvatraOmegaforOracle_COPIA.Add(ctx, ax, GetDbAuditUser(auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					gd = ax.uuid;
				}
			} finally {
				if (null != ctx) ctx.Dispose();
			}
			return gd;
		}
		
		//
		// Available Percentage Rule
		//
		private Guid SaveAvailableProcessPercentageRule(OmegaSDKRuleAvailableProcessPercentage rule, bool insert, OmegaDbAuditUser auditUser) {
			Guid gd;

			var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));
			try {
				OmegaSDKRuleTable save_rule;
				try {
					save_rule = ctx.GetRuleByName(rule.name);
				} catch {
					throw;
				}
				// A taken name is rejected only in insert mode; otherwise the stored rule is
				// updated in place.
				if (insert && null != save_rule) {
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				}
				if (null != save_rule) {
					// Updates apply only to stored available process percentage records.
					if (!(save_rule is OmegaSDKRuleAvailableProcessPercentageTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}
					// The callback copies the base fields, thresholds and break flags onto the
					// stored record, matched by name.
					if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleAvailableProcessPercentageTable, OmegaSDKRuleTable>(ctx, (_ctx, rc) => {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}, m => (m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					gd = save_rule.uuid;
				} else {
					var ax = new OmegaSDKRuleAvailableProcessPercentageTable() {
						name = rule.name,
					};
					ax.AssignOmegaRuleBaseTable(rule);
					ax.low = rule.low;
					ax.medium = rule.medium;
					ax.critical = rule.critical;
					ax.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					ax.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					if (PelvatraOmegaforOracle_COPIA.Add(ctx, ax, GetDbAuditUser(auditUser)) <= 0) {
						throw new MyUserException("Failed to insert new rule definition");
					}
					// The uuid is read from the record after Add.
					gd = ax.uuid;
				}
			} finally {
				if (null != ctx) ctx.Dispose();
			}
			return gd;
		}
		
		//
		// Execution Time Rule
		//
		private Guid SaveExcessiveExecutionTimeRule(OmegaSDKRuleExcessiveExecutionTime rule, bool insert, OmegaDbAuditUser auditUser) {
			Guid gd;

			var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));
			try {
				OmegaSDKRuleTable save_rule;
				try {
					save_rule = ctx.GetRuleByName(rule.name);
				} catch {
					throw;
				}
				// Example: insert=false with an existing execution time rule "C" updates "C" and
				// returns its stored uuid.
				if (insert && null != save_rule) {
					throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				}
				if (null != save_rule) {
					// Stops an update from writing execution time fields onto another kind of
					// rule.
					if (!(save_rule is OmegaSDKRuleExcessiveExecutionTimeTable)) {
						throw new MyUserException("Rule type does not match existing record");
					}
					// A count of zero or less from Update means no stored row took the change, so
					// the save fails.
					if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleExcessiveExecutionTimeTable, OmegaSDKRuleTable>(ctx, (_ctx, rc) => {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}, m => (m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0) {
						throw new MyUserException("Failed to update rule definition");
					}
					gd = save_rule.uuid;
				} else {
					var ax = new OmegaSDKRuleExcessiveExecutionTimeTable() {
						name = rule.name,
					};
					ax.AssignOmegaRuleBaseTable(rule);
					ax.low = rule.low;
					ax.medium = rule.medium;
					ax.critical = rule.critical;
					ax.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					ax.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					if (PelvatraOmegaforOracle_COPIA.Add(ctx, ax, GetDbAuditUser(auditUser)) <= 0) {
						// Insert failures throw, so the Guid below is only assigned after a
						// successful add.
						throw new MyUserException("Failed to insert new rule definition");
					}
					gd = ax.uuid;
				}
			} finally {
				// Disposes the context on every path before the method returns or throws.
				if (null != ctx) ctx.Dispose();
			}
			// The Guid is either the existing record's uuid or the new record's uuid.
			return gd;
		}
	}
}
