/*
 * Creates or updates stored rule definitions of seven rule kinds, with one private method per
 * kind, each reached from the public Save dispatcher. Every method opens a database context for
 * the audit user and looks the rule up by name. It then either rewrites the matching record
 * through ctx.Update or builds a new table record and passes it to ctx.Add. The insert flag only
 * forbids reusing a name: with insert false and no existing record, a new record is still created.
 * Failures surface as MyUserException, and the returned Guid is the uuid of the record written.
 */
using System;
using System.Timers;
using System.Data;
using Newtonsoft.Json;
using DrareVel;
using TellaVo;
using BrireVia;
using JalreTec;
using RalriTor;
using SolraNix;
using WellaFen;
using WellaFen.Models;
using PelvatraOmegaforOracleMarshal;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
    	/// <summary>
    	/// Saves a sort-to-disk-ratio rule. Besides the shared base fields and the two break flags,
    	/// it copies the low, medium and critical thresholds. The update lambda and the insert
    	/// block must list the same fields, or inserted and updated records will differ. Example:
    	/// with insert true, a name already stored throws the duplicate error; with insert false,
    	/// the record of that name is overwritten and the uuid of the found record is returned.
    	/// </summary>
    	private Guid SaveSortToDiskRatioRule(OmegaSDKRuleSortToDiskRatio rule, Boolean insert, OmegaDbAuditUser auditUser)
        {
        	// The context is disposed at the end of the using block, so the lookup, the update and
        	// the add all share this one context and its audit user.
        	using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
	        	OmegaSDKRuleTable existing;
	        	try
	        	{
	        		// The lookup goes by name only and yields a base rule table record, so it may
	        		// belong to another rule kind; that is why the type check below is needed.
	        		existing = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
	        	}
	        	catch
	        	{
	        		// Rethrows the original exception, so a lookup failure reaches the caller
	        		// unchanged.
	        		throw;
	        	}
				
	        	// An insert must not reuse a name; MyUserException receives the name as a format
	        	// argument for the message.
	        	if (insert && existing != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				
	        	if (existing != null)
	        	{
	        		// A name already held by a different rule kind is refused instead of being
	        		// turned into this kind.
	        		if (!(existing is OmegaSDKRuleSortToDiskRatioTable)) throw new MyUserException("Rule type does not match existing record");

	        		// Rewrites the record matched by name through the callback and yields a count
	        		// that is checked below. GetDbAuditUser is called again here, separately from
	        		// the call made when creating the context.
	        		var mm = ctx.Update<OmegaSDKRuleSortToDiskRatioTable, OmegaSDKRuleTable>(
						(db, rec) => 
						{
							// Base fields first, then the kind-specific thresholds and break
							// flags.
							rec.AssignOmegaRuleBaseTable(rule);
							rec.low = rule.low;
							rec.medium = rule.medium;
							rec.critical = rule.critical;
							rec.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
							rec.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
						}, 
	        			m => m.name == rule.name, 
	        			GetDbAuditUser(auditUser),
	        			false);
	        		
					// A count of zero or less means the update changed no row, and this is
					// reported as a failure.
					if (mm <= 0) throw new MyUserException("Failed to update rule definition");

	        		// Returns the uuid of the record found by the lookup.
	        		return existing.uuid;
	        	}
	        	else
	        	{
	        		// The name is set in the initializer because later lookups and updates match
	        		// records on it.
	        		var newRecord =
        				new OmegaSDKRuleSortToDiskRatioTable
        				{
       						name = rule.name
        				};

        			newRecord.AssignOmegaRuleBaseTable(rule);
        			newRecord.low = rule.low;
					newRecord.medium = rule.medium;
					newRecord.critical = rule.critical;
        			newRecord.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
        			newRecord.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
        				
					// Add returns a count; zero or less is treated as a failed insert.
					if (ctx.Add(newRecord, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
			
	        		// The caller gets the uuid the new record holds after Add.
	        		return newRecord.uuid;
	        	}
			}
        }
        /// <summary>
        /// Saves a control-file-count rule with the same lookup, duplicate, type and
        /// update-or-insert steps as the other save methods here. It copies only the base fields
        /// and the two break flags; this kind has no thresholds.
        /// </summary>
        private Guid SaveControlFileCountRule(OmegaSDKRuleControlFileCount rule, Boolean insert, OmegaDbAuditUser auditUser)
        {
        	using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
	        	OmegaSDKRuleTable existing;
	        	try
	        	{
	        		existing = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
	        	}
	        	catch
	        	{
	        		throw;
	        	}
				
	        	if (insert && existing != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				
	        	if (existing != null)
	        	{
	        		// Same cross-kind guard: a name used by another rule kind is refused.
	        		if (!(existing is OmegaSDKRuleControlFileCountTable)) throw new MyUserException("Rule type does not match existing record");

	        		var mm = ctx.Update<OmegaSDKRuleControlFileCountTable, OmegaSDKRuleTable>(
						(db, rec) => 
						{
							// Only base fields and break flags are copied; keep this list equal to
							// the insert block below.
							rec.AssignOmegaRuleBaseTable(rule);
							rec.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
							rec.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
						}, 
	        			m => m.name == rule.name, 
	        			GetDbAuditUser(auditUser),
	        			false);
	        		
					if (mm <= 0) throw new MyUserException("Failed to update rule definition");

	        		return existing.uuid;
	        	}
	        	else
	        	{
	        		var newRecord =
        				new OmegaSDKRuleControlFileCountTable
        				{
       						name = rule.name
        				};

        			// Same field list as the update lambda above.
        			newRecord.AssignOmegaRuleBaseTable(rule);
        			newRecord.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
        			newRecord.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
        				
					if (ctx.Add(newRecord, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
			
	        		return newRecord.uuid;
	        	}
			}
        }
        /// <summary>
        /// Saves an activity rule; like the control-file-count rule, it stores only the base fields
        /// and the two break flags.
        /// </summary>
        private Guid SaveActivityRule(OmegaSDKRuleActivity rule, Boolean insert, OmegaDbAuditUser auditUser)
        {
        	using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
	        	OmegaSDKRuleTable existing;
	        	try
	        	{
	        		existing = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
	        	}
	        	catch
	        	{
	        		throw;
	        	}
				
	        	// With insert false and no record of this name, execution falls through to the
	        	// insert branch below instead of failing.
	        	if (insert && existing != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				
	        	if (existing != null)
	        	{
	        		if (!(existing is OmegaSDKRuleActivityTable)) throw new MyUserException("Rule type does not match existing record");

	        		var mm = ctx.Update<OmegaSDKRuleActivityTable, OmegaSDKRuleTable>(
						(db, rec) => 
						{
							rec.AssignOmegaRuleBaseTable(rule);
							rec.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
							rec.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
						}, 
	        			m => m.name == rule.name, 
	        			GetDbAuditUser(auditUser),
	        			false);
	        		
					if (mm <= 0) throw new MyUserException("Failed to update rule definition");

	        		return existing.uuid;
	        	}
	        	else
	        	{
	        		var newRecord =
        				new OmegaSDKRuleActivityTable
        				{
       						name = rule.name
        				};

        			newRecord.AssignOmegaRuleBaseTable(rule);
        			newRecord.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
        			newRecord.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
        				
					// An insert count of zero or less is turned into a user-facing failure.
					if (ctx.Add(newRecord, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
			
	        		return newRecord.uuid;
	        	}
			}
        }
        /// <summary>
        /// Saves a blocked-session rule using the same steps; only base fields and break flags are
        /// stored.
        /// </summary>
        private Guid SaveBlockedSessionRule(OmegaSDKRuleBlockedSession rule, Boolean insert, OmegaDbAuditUser auditUser)
        {
        	using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
	        	OmegaSDKRuleTable existing;
	        	try
	        	{
	        		existing = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
	        	}
	        	catch
	        	{
	        		throw;
	        	}
				
	        	if (insert && existing != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				
	        	if (existing != null)
	        	{
	        		// Rejects a name whose stored record is not a blocked-session record.
	        		if (!(existing is OmegaSDKRuleBlockedSessionTable)) throw new MyUserException("Rule type does not match existing record");

	        		var mm = ctx.Update<OmegaSDKRuleBlockedSessionTable, OmegaSDKRuleTable>(
						(db, rec) => 
						{
							rec.AssignOmegaRuleBaseTable(rule);
							rec.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
							rec.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
						}, 
	        			m => m.name == rule.name, 
	        			GetDbAuditUser(auditUser),
	        			false);
	        		
					if (mm <= 0) throw new MyUserException("Failed to update rule definition");

	        		return existing.uuid;
	        	}
	        	else
	        	{
	        		var newRecord =
        				new OmegaSDKRuleBlockedSessionTable
        				{
       						name = rule.name
        				};

        			newRecord.AssignOmegaRuleBaseTable(rule);
        			newRecord.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
        			newRecord.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
        				
					if (ctx.Add(newRecord, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
			
	        		return newRecord.uuid;
	        	}
			}
        }
        /// <summary>
        /// Saves a longest-blocked-session rule. Like the sort-to-disk-ratio rule, it also stores
        /// the low, medium and critical thresholds, in both the update and the insert path.
        /// </summary>
        private Guid SaveLongestBlockedSessionRule(OmegaSDKRuleLongestBlockedSession rule, Boolean insert, OmegaDbAuditUser auditUser)
        {
        	using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
	        	OmegaSDKRuleTable existing;
	        	try
	        	{
	        		existing = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
	        	}
	        	catch
	        	{
	        		throw;
	        	}
				
	        	if (insert && existing != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				
	        	if (existing != null)
	        	{
	        		if (!(existing is OmegaSDKRuleLongestBlockedSessionTable)) throw new MyUserException("Rule type does not match existing record");

	        		var mm = ctx.Update<OmegaSDKRuleLongestBlockedSessionTable, OmegaSDKRuleTable>(
						(db, rec) => 
						{
							rec.AssignOmegaRuleBaseTable(rule);
							// Thresholds are copied as given, with no check of their order or
							// range.
							rec.low = rule.low;
							rec.medium = rule.medium;
							rec.critical = rule.critical;
							rec.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
							rec.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
						}, 
	        			m => m.name == rule.name, 
	        			GetDbAuditUser(auditUser),
	        			false);
	        		
					if (mm <= 0) throw new MyUserException("Failed to update rule definition");

	        		return existing.uuid;
	        	}
	        	else
	        	{
	        		var newRecord =
        				new OmegaSDKRuleLongestBlockedSessionTable
        				{
       						name = rule.name
        				};

        			// Base fields first, then thresholds, then the break flags, matching the
        			// update lambda.
        			newRecord.AssignOmegaRuleBaseTable(rule);
        			newRecord.low = rule.low;
					newRecord.medium = rule.medium;
					newRecord.critical = rule.critical;
        			newRecord.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
        			newRecord.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
        				
					if (ctx.Add(newRecord, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
			
	        		return newRecord.uuid;
	        	}
			}
        }
        /// <summary>
        /// Saves a sequence rule, storing the low, medium and critical thresholds along with the
        /// base fields and break flags.
        /// </summary>
        private Guid SaveSequenceRule(OmegaSDKRuleSequence rule, Boolean insert, OmegaDbAuditUser auditUser)
        {
        	using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
	        	OmegaSDKRuleTable existing;
	        	try
	        	{
	        		existing = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
	        	}
	        	catch
	        	{
	        		throw;
	        	}
				
	        	if (insert && existing != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				
	        	if (existing != null)
	        	{
	        		// Rejects a name whose stored record is not a sequence record.
	        		if (!(existing is OmegaSDKRuleSequenceTable)) throw new MyUserException("Rule type does not match existing record");

	        		var mm = ctx.Update<OmegaSDKRuleSequenceTable, OmegaSDKRuleTable>(
						(db, rec) => 
						{
							rec.AssignOmegaRuleBaseTable(rule);
							rec.low = rule.low;
							rec.medium = rule.medium;
							rec.critical = rule.critical;
							rec.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
							rec.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
						}, 
	        			m => m.name == rule.name, 
	        			GetDbAuditUser(auditUser),
	        			false);
	        		
					if (mm <= 0) throw new MyUserException("Failed to update rule definition");

	        		return existing.uuid;
	        	}
	        	else
	        	{
	        		var newRecord =
        				new OmegaSDKRuleSequenceTable
        				{
       						name = rule.name
        				};

        			newRecord.AssignOmegaRuleBaseTable(rule);
        			newRecord.low = rule.low;
					newRecord.medium = rule.medium;
					newRecord.critical = rule.critical;
        			newRecord.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
        			newRecord.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
        				
					if (ctx.Add(newRecord, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
			
	        		return newRecord.uuid;
	        	}
			}
        }
        /// <summary>
        /// Saves an Oracle logon rule; as with the other kinds without thresholds, only base fields
        /// and break flags are stored.
        /// </summary>
        private Guid SaveOracleLogonRule(OmegaSDKRuleOracleLogon rule, Boolean insert, OmegaDbAuditUser auditUser)
        {
        	using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
	        	OmegaSDKRuleTable existing;
	        	try
	        	{
	        		existing = SDKRuleMarshalExtension.GetRuleByName(ctx, rule.name);
	        	}
	        	catch
	        	{
	        		throw;
	        	}
				
	        	if (insert && existing != null) throw new MyUserException("Duplicated rule name '{0}'", rule.name);
				
	        	if (existing != null)
	        	{
	        		if (!(existing is OmegaSDKRuleOracleLogonTable)) throw new MyUserException("Rule type does not match existing record");

	        		var mm = ctx.Update<OmegaSDKRuleOracleLogonTable, OmegaSDKRuleTable>(
						(db, rec) => 
						{
							rec.AssignOmegaRuleBaseTable(rule);
							rec.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
							rec.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
						}, 
	        			m => m.name == rule.name, 
	        			GetDbAuditUser(auditUser),
	        			false);
	        		
					if (mm <= 0) throw new MyUserException("Failed to update rule definition");

	        		return existing.uuid;
	        	}
	        	else
	        	{
	        		var newRecord =
        				new OmegaSDKRuleOracleLogonTable
        				{
       						name = rule.name
        				};

        			newRecord.AssignOmegaRuleBaseTable(rule);
        			newRecord.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
        			newRecord.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
        				
					// An insert failure produces the same message in every save method of this
					// file.
					if (ctx.Add(newRecord, GetDbAuditUser(auditUser)) <= 0) throw new MyUserException("Failed to insert new rule definition");
			
	        		return newRecord.uuid;
	        	}
			}
        }
    }	
}
