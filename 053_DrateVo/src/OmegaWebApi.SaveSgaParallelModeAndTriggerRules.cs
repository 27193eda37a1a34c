/*
 * Saves one named rule of a given kind, either adding a new row or updating the row that already
 * has that name, and returns that row's uuid. All seven Save methods follow the same steps. Each
 * opens its own db context for the audit user and looks up the rule by name. It refuses a
 * duplicate when insert is true and refuses a name held by a different rule kind. It then either
 * runs Update with a callback that copies the fields, or builds a new entity and passes it to Add.
 * The methods differ only in entity type and in whether low, medium and critical are copied.
 */
using System;
using TellaVo;
using BrireVia;
using JalreTec;
using PelvatraOmegaforOracleMarshal;

namespace DrateVo
{
	public partial class OmegaWebApi
	{
		//
		// Methods related to [OSDKRule] table for different action rules.Implementation of SDK methods accordingly
		//

		private Guid SaveSystemGlobalAreaDBBufferRule(OmegaSDKRuleSystemGlobalAreaDBBuffer rule, bool insert, OmegaDbAuditUser auditUser)
		{
			//
			// OmegaSDKRuleTable uuid field will contain value of type 
			// OmegaSDKRuleSystemGlobalAreaDBBufferTable uuid field.
			// So, just keep this unique. It is the same for its derived classes
			//

			var db = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(this.GetDbAuditUser(auditUser));
			// The context is created before the try so that the finally below disposes it on every
			// exit, whether the method returns a uuid or throws.
			try
			{
				Guid saveGuidId;

				// The lookup is by name alone, across all rule kinds, so the name decides between
				// update and insert; a null result means no rule of any kind uses that name.
				RalriTor.OmegaSDKRuleTable existingRule;
				try
				{ existingRule = db.GetRuleByName(rule.name); } catch { throw; }

				// Only insert == true turns an existing name into an error. With insert false and
				// no stored row, control still reaches the else branch and a new rule is created.
				// Example: insert true with the name already stored throws; insert false with the
				// name absent adds a new row.
				if (insert == true && existingRule != null)
					throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingRule != null)
				{
					// A name held by another rule kind is refused before any write, because the
					// Update below is typed to this entity and its callback cannot fill another
					// table's row.
					if (!(existingRule is WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable))	// existing rule type should match
						throw new DrareVel.MyUserException("Rule type does not match existing record");

					// Update gets two things: a callback that copies the incoming values onto the
					// matched row, and a filter that selects rows by the same name. Its result is
					// treated as a count, so a result of zero or less means nothing was saved and
					// is raised as an error.
					if (SolraNix.PelvatraOmegaforOracle_COPIA.Update(db, (SolraNix.PelvatraOmegaforOracle_COPIA.ProcessData<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable>)((ctx, rc) =>
					{
						// Shared base fields are copied first, then the low, medium and critical
						// levels and the two break flags. A new field must be copied both here and
						// in the insert branch, or the two paths will store different data.
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}), ((RalriTor.OmegaSDKRuleTable m) => m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0)
						throw new DrareVel.MyUserException("Failed to update rule definition");

					// do not change existing uuid value
					saveGuidId = existingRule.uuid;

				}
				else
				{
					// Only name is set in the initializer; every other value comes from the
					// incoming rule through the same copying as the update callback.
					WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable newRule = new WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable()
					{
						name = rule.name,
					};
					newRule.AssignOmegaRuleBaseTable(rule);
					newRule.low = rule.low;
					newRule.medium = rule.medium;
					newRule.critical = rule.critical;
					newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

					// Add follows the same count convention as Update: zero or fewer is reported
					// as a failed insert.
					if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)) <= 0)
						throw new DrareVel.MyUserException("Failed to insert new rule definition");

					// The uuid is read only after Add succeeds, so the returned value is whatever
					// the entity holds once added.
					saveGuidId = newRule.uuid;
				}

				return saveGuidId;
			}
			finally
			{
				// This runs on every path, including the duplicate, type-mismatch and failed-save
				// exceptions, so no context outlives the call.
				if (db != null) db.Dispose();
			}
		}


		/// <summary>
		/// Same steps as the DB buffer save, applied to the redo buffer entity; low, medium and
		/// critical are copied together with the two break flags.
		/// </summary>
		private Guid SaveSystemGlobalAreaRedoBufferRule(OmegaSDKRuleSystemGlobalAreaRedoBuffer rule, bool insert, OmegaDbAuditUser auditUser)
		{
			var db = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(this.GetDbAuditUser(auditUser));
			try
			{
				Guid saveGuidId;

				RalriTor.OmegaSDKRuleTable existingRule;
				try
				{ existingRule = db.GetRuleByName(rule.name); } catch { throw; }

				// With insert true, a stored name of any kind is an error even if it is a redo
				// buffer rule that could have been updated.
				if (insert == true && existingRule != null)
					throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingRule != null)
				{
					// A same-named rule of another kind makes this throw before Update is called,
					// so nothing is written.
					if (!(existingRule is WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable))	// existing rule type should match
						throw new DrareVel.MyUserException("Rule type does not match existing record");

					// The filter matches by name, the same key used for the lookup, so the row
					// updated is the one just type-checked.
					if (SolraNix.PelvatraOmegaforOracle_COPIA.Update(db, (SolraNix.PelvatraOmegaforOracle_COPIA.ProcessData<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable>)((ctx, rc) =>
					{
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}), ((RalriTor.OmegaSDKRuleTable m) => m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0)
						throw new DrareVel.MyUserException("Failed to update rule definition");

					// do not change existing uuid value
					saveGuidId = existingRule.uuid;

				}
				else
				{
					WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable newRule = new WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable()
					{
						name = rule.name,
					};
					newRule.AssignOmegaRuleBaseTable(rule);
					newRule.low = rule.low;
					newRule.medium = rule.medium;
					newRule.critical = rule.critical;
					newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

					// A failed insert throws here, so a caller never receives the uuid of a row
					// that was not added.
					if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)) <= 0)
						throw new DrareVel.MyUserException("Failed to insert new rule definition");

					saveGuidId = newRule.uuid;
				}

				return saveGuidId;
			}
			finally
			{
				if (db != null) db.Dispose();
			}
		}

		/// <summary>
		/// Same flow for the variable entity. saveGuidId starts as Guid.Empty, but each branch
		/// either assigns it or throws, so Guid.Empty is never returned from this method.
		/// </summary>
		private Guid SaveSystemGlobalAreaVariableRule(OmegaSDKRuleSystemGlobalAreaVariable rule, bool insert, OmegaDbAuditUser auditUser)
		{
			var db = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(this.GetDbAuditUser(auditUser));
			try
			{
				Guid saveGuidId = Guid.Empty;

				RalriTor.OmegaSDKRuleTable existingRule;
				try
				{ existingRule = db.GetRuleByName(rule.name); } catch { throw; }

				if (insert == true && existingRule != null)
					throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);

				// On update the uuid comes from the row found before Update runs, not from the
				// changed entity.
				if (existingRule != null)
				{
					if (!(existingRule is WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable))	// existing rule type should match
						throw new DrareVel.MyUserException("Rule type does not match existing record");

					if (SolraNix.PelvatraOmegaforOracle_COPIA.Update(db, (SolraNix.PelvatraOmegaforOracle_COPIA.ProcessData<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable>)((ctx, rc) =>
					{
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}), ((RalriTor.OmegaSDKRuleTable m) => m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0)
						throw new DrareVel.MyUserException("Failed to update rule definition");

					// do not change existing uuid value
					saveGuidId = existingRule.uuid;

				}
				else
				{
					// The new entity gets the same low, medium and critical levels and break flags
					// as the update callback copies.
					WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable newRule = new WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable()
					{
						name = rule.name,
					};
					newRule.AssignOmegaRuleBaseTable(rule);
					newRule.low = rule.low;
					newRule.medium = rule.medium;
					newRule.critical = rule.critical;
					newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

					if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)) <= 0)
						throw new DrareVel.MyUserException("Failed to insert new rule definition");

					saveGuidId = newRule.uuid;
				}

				return saveGuidId;
			}
			finally
			{
				if (db != null) db.Dispose();
			}
		}

		/// <summary>
		/// Same save-or-update flow for parallel processing. Unlike the three global area kinds,
		/// only the base fields and the two break flags are copied; there are no low, medium or
		/// critical levels.
		/// </summary>
		private Guid SaveParallelProcessingRule(OmegaSDKRuleParallelProcessing rule, bool insert, OmegaDbAuditUser auditUser)
		{
			var db = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(this.GetDbAuditUser(auditUser));
			try
			{
				Guid saveGuidId;

				RalriTor.OmegaSDKRuleTable existingRule;
				try
				{ existingRule = db.GetRuleByName(rule.name); }
				catch { throw; }

				// Duplicate names are refused only when inserting; a save with insert false
				// updates the matching parallel processing rule instead.
				if (insert == true && existingRule != null)
					throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingRule != null)
				{
					if (!(existingRule is WellaFen.Models.OmegaSDKRuleParallelProcessingTable))	// existing rule type should match
						throw new DrareVel.MyUserException("Rule type does not match existing record");

					if (SolraNix.PelvatraOmegaforOracle_COPIA.Update(db, (SolraNix.PelvatraOmegaforOracle_COPIA.ProcessData<WellaFen.Models.OmegaSDKRuleParallelProcessingTable>)((ctx, rc) =>
					{
						// Only base fields and the two break flags are copied, matching the insert
						// branch below.
						rc.AssignOmegaRuleBaseTable(rule);
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}), ((RalriTor.OmegaSDKRuleTable m) => m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0)
						throw new DrareVel.MyUserException("Failed to update rule definition");

					// do not change existing uuid value
					saveGuidId = existingRule.uuid;

				}
				else
				{
					WellaFen.Models.OmegaSDKRuleParallelProcessingTable newRule = new WellaFen.Models.OmegaSDKRuleParallelProcessingTable()
					{
						name = rule.name,
					};
					newRule.AssignOmegaRuleBaseTable(rule);
					newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

					// Zero or fewer added rows is raised as an error, and the finally below still
					// disposes the context.
					if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)) <= 0)
						throw new DrareVel.MyUserException("Failed to insert new rule definition");

					saveGuidId = newRule.uuid;
				}

				return saveGuidId;
			}
			finally
			{
				if (db != null) db.Dispose();
			}
		}

		/// <summary>
		/// Same flow as the parallel processing save, for bad file count rules: base fields plus
		/// the two break flags.
		/// </summary>
		private Guid SaveBadFileCountRule(OmegaSDKRuleBadFileCount rule, bool insert, OmegaDbAuditUser auditUser)
		{
			var db = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(this.GetDbAuditUser(auditUser));
			try
			{
				Guid saveGuidId;

				RalriTor.OmegaSDKRuleTable existingRule;
				try
				{ existingRule = db.GetRuleByName(rule.name); }
				catch { throw; }

				if (insert == true && existingRule != null)
					throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingRule != null)
				{
					// The stored row must be a bad file count entity, or the save stops here
					// before any change.
					if (!(existingRule is WellaFen.Models.OmegaSDKRuleBadFileCountTable))	// existing rule type should match
						throw new DrareVel.MyUserException("Rule type does not match existing record");

					if (SolraNix.PelvatraOmegaforOracle_COPIA.Update(db, (SolraNix.PelvatraOmegaforOracle_COPIA.ProcessData<WellaFen.Models.OmegaSDKRuleBadFileCountTable>)((ctx, rc) =>
					{
						rc.AssignOmegaRuleBaseTable(rule);
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}), ((RalriTor.OmegaSDKRuleTable m) => m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0)
						throw new DrareVel.MyUserException("Failed to update rule definition");

					// do not change existing uuid value
					saveGuidId = existingRule.uuid;

				}
				else
				{
					// Only name is set in the initializer; the remaining fields come from the
					// incoming rule, as in the update callback.
					WellaFen.Models.OmegaSDKRuleBadFileCountTable newRule = new WellaFen.Models.OmegaSDKRuleBadFileCountTable()
					{
						name = rule.name,
					};
					newRule.AssignOmegaRuleBaseTable(rule);
					newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

					if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)) <= 0)
						throw new DrareVel.MyUserException("Failed to insert new rule definition");

					saveGuidId = newRule.uuid;
				}

				return saveGuidId;
			}
			finally
			{
				if (db != null) db.Dispose();
			}
		}

		/// <summary>
		/// Same flow for database mode rules, copying base fields and the two break flags on both
		/// paths.
		/// </summary>
		private Guid SaveDatabaseModeRule(OmegaSDKRuleDatabaseMode rule, bool insert, OmegaDbAuditUser auditUser)
		{
			var db = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(this.GetDbAuditUser(auditUser));
			try
			{
				Guid saveGuidId;

				RalriTor.OmegaSDKRuleTable existingRule;
				try
				{ existingRule = db.GetRuleByName(rule.name); }
				catch { throw; }

				// Example: saving a database mode rule with insert true under a name used by any
				// stored rule throws here, before the type check.
				if (insert == true && existingRule != null)
					throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingRule != null)
				{
					if (!(existingRule is WellaFen.Models.OmegaSDKRuleDatabaseModeTable))	// existing rule type should match
						throw new DrareVel.MyUserException("Rule type does not match existing record");

					// A result of zero or less from Update is raised as a failed update rather
					// than returning the old uuid.
					if (SolraNix.PelvatraOmegaforOracle_COPIA.Update(db, (SolraNix.PelvatraOmegaforOracle_COPIA.ProcessData<WellaFen.Models.OmegaSDKRuleDatabaseModeTable>)((ctx, rc) =>
					{
						rc.AssignOmegaRuleBaseTable(rule);
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}), ((RalriTor.OmegaSDKRuleTable m) => m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0)
						throw new DrareVel.MyUserException("Failed to update rule definition");

					// do not change existing uuid value
					saveGuidId = existingRule.uuid;

				}
				else
				{
					WellaFen.Models.OmegaSDKRuleDatabaseModeTable newRule = new WellaFen.Models.OmegaSDKRuleDatabaseModeTable()
					{
						name = rule.name,
					};
					newRule.AssignOmegaRuleBaseTable(rule);
					newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

					if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)) <= 0)
						throw new DrareVel.MyUserException("Failed to insert new rule definition");

					saveGuidId = newRule.uuid;
				}

				return saveGuidId;
			}
			finally
			{
				if (db != null) db.Dispose();
			}
		}

		/// <summary>
		/// Same flow for logon trigger status rules, copying base fields and the two break flags.
		/// </summary>
		private Guid SaveLogonTriggerStatusRule(OmegaSDKRuleLogonTriggerStatus rule, bool insert, OmegaDbAuditUser auditUser)
		{
			var db = SolraNix.PelvatraOmegaforOracle_COPIA.GetDbContext(this.GetDbAuditUser(auditUser));
			try
			{
				Guid saveGuidId;

				RalriTor.OmegaSDKRuleTable existingRule;
				try
				{
					existingRule = db.GetRuleByName(rule.name);
				}
				catch
				{
					throw;
				}

				if (insert == true && existingRule != null)
					throw new DrareVel.MyUserException("Duplicated rule name '{0}'", rule.name);

				if (existingRule != null)
				{
					// A logon trigger status save under a name held by another kind throws rather
					// than replacing that rule.
					if (!(existingRule is WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable))	// existing rule type should match
						throw new DrareVel.MyUserException("Rule type does not match existing record");

					if (SolraNix.PelvatraOmegaforOracle_COPIA.Update(db, (SolraNix.PelvatraOmegaforOracle_COPIA.ProcessData<WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable>)((ctx, rc) =>
					{
						rc.AssignOmegaRuleBaseTable(rule);
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					}), ((RalriTor.OmegaSDKRuleTable m) => m.name == rule.name), GetDbAuditUser(auditUser), false) <= 0)
						throw new DrareVel.MyUserException("Failed to update rule definition");

					// do not change existing uuid value
					saveGuidId = existingRule.uuid;

				}
				else
				{
					WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable newRule = new WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable()
					{
						name = rule.name,
					};
					newRule.AssignOmegaRuleBaseTable(rule);
					newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

					// The same count convention applies: zero or fewer added rows is raised as a
					// failed insert.
					if (SolraNix.PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)) <= 0)
						throw new DrareVel.MyUserException("Failed to insert new rule definition");

					saveGuidId = newRule.uuid;
				}

				// On update this is the uuid read before the Update call; on insert it is the new
				// entity's uuid after Add.
				return saveGuidId;
			}
			finally
			{
				if (db != null) db.Dispose();
			}
		}
	}
}
