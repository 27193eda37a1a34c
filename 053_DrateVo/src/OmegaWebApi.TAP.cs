/*
 * Creates or updates stored monitoring rule definitions of six kinds, keyed by rule name, each
 * through a database context opened with the caller's audit user. Every Save method looks up the
 * existing rule by name and rejects the call when an insert is requested and the name is already
 * taken. It also rejects the call when the stored row belongs to a different rule subtype.
 * Otherwise it either runs an Update whose lambda copies the input fields, or builds a new row and
 * Adds it, and returns that row's uuid. The OracleQuery variant also replaces the rule's child
 * query-parameter rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using DrareVel;
using WellaFen;
using SolraNix;
using RalriTor;
using System.Data.Entity.Infrastructure;
using WellaFen.Models;
using JalreTec;
using TellaVo;
using PelvatraOmegaforOracleMarshal;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        //Save PartitionTableFreeSpace
        private Guid SavePartitionTableFreeSpaceRule(OmegaSDKRulePartitionTableFreeSpace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context is bound to the audit user and is disposed when the method returns or
            // throws; the lookup, update and insert below all use this one context.
            using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext( this.GetDbAuditUser(auditUser) ))
            {
				OmegaSDKRuleTable DbContextRow;
                try
                {
                    // The lookup goes by name alone, so a rule of any other kind with the same
                    // name is found here too; the catch only rethrows, so lookup errors reach the
                    // caller unchanged.
                    DbContextRow = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // The insert flag only guards against overwriting: with insert false and no row
                // found, control still falls through to the insert branch and a new rule is
                // created.
                if (insert && DbContextRow != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);


                if (DbContextRow != null)
                {
                    // Same name, different subtype: refusing here keeps the typed Update below
                    // from being pointed at a row of another rule kind.
                    if (!(DbContextRow is OmegaSDKRulePartitionTableFreeSpaceTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Update applies the lambda to rows matching the name filter and gets its own
                    // audit user; a result of zero or less is treated as failure and turned into a
                    // user-facing error.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRulePartitionTableFreeSpaceTable, OmegaSDKRuleTable>(context, (ctx, rc) =>
                    {
						// Shared base fields are copied first, then this kind's thresholds low,
						// medium and critical and the two break flags.
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The returned uuid is the one read from the row found by the lookup, not from
                    // the updated entity.
                    return DbContextRow.uuid;
                }
                else
                {
					// Only the name is set in the initializer; every other field is copied from
					// the input just below, and uuid is left for the Add step.
					OmegaSDKRulePartitionTableFreeSpaceTable DbRow = new OmegaSDKRulePartitionTableFreeSpaceTable()
					{
						name = rule.name, 
					};
					DbRow.AssignOmegaRuleBaseTable(rule);
					DbRow.low = rule.low;
					DbRow.medium = rule.medium;
					DbRow.critical = rule.critical;
					DbRow.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					DbRow.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;



                    // A result of zero or less from Add becomes a user error, so a silently
                    // ignored insert never returns a uuid.
                    if (PelvatraOmegaforOracle_COPIA.Add(context, DbRow, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // uuid is read after Add, so whatever value the row carries once Add has run
                    // is what the caller receives.
                    return DbRow.uuid;
                }
            }
        }

        //Save OracleQuery
        private Guid SaveOracleQueryRule(OmegaSDKRuleOracleQuery rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Same lookup, duplicate and type checks as the other Save methods; this kind differs
            // only in its query fields and child parameter rows.
            using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext( this.GetDbAuditUser(auditUser) ))
            {
				OmegaSDKRuleTable DbContextRow;
                try
                {
                    DbContextRow = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && DbContextRow != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);


                if (DbContextRow != null)
                {
                    // Guards the typed Update against a same-named rule of another kind.
                    if (!(DbContextRow is OmegaSDKRuleOracleQueryTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Besides copying the scalar query settings, this lambda discards the stored
                    // parameter rows and rebuilds them from the input.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleOracleQueryTable, OmegaSDKRuleTable>(context, (ctx, rc) =>
                    {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.StatementToExecute = rule.StatementToExecute;
						rc.SQLTimeout = rule.SQLTimeout;
						rc.CheckOption = rule.CheckOption;
						rc.ComparisonColumn = rule.ComparisonColumn;
						rc.ExecuteOption = rule.ExecuteOption;
						rc.PerfColumn = rule.PerfColumn;
						rc.RuleCondition = rule.RuleCondition;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
						rc.IncludeCompleteQueryResult = rule.IncludeCompleteQueryResult;
						rc.SaveFirstRow = rule.SaveFirstRow;
						rc.SavePerfData = rule.SavePerfData;
						rc.ShowQueryInResult = rule.ShowQueryInResult;
						rc.ShowResultInTabularFormat = rule.ShowResultInTabularFormat;
						rc.Object = rule.Object;
						rc.Counter = rule.Counter;
						rc.Instance = rule.Instance;
                        //Remove old childs
                        if (rc.omegasdkrulequeryparams != null)
                        {
                            // ToList takes a snapshot before each child is marked Deleted, so the
                            // loop does not walk a collection that the state change may alter;
                            // deleting through the context removes the old rows instead of leaving
                            // them orphaned.
                            foreach (var child in rc.omegasdkrulequeryparams.ToList())
                                context.Entry(child).State = EntityState.Deleted;
                        }
                        //Create new childs
                        if (rule.omegasdkrulequeryparams == null)
                            rc.omegasdkrulequeryparams = null;
                        else
                        {
                            // Every input parameter becomes a new table row, so old and new counts
                            // need not match: three stored parameters and two in the input give
                            // three deletions and two insertions, while a null input list leaves
                            // the rule with none.
                            rc.omegasdkrulequeryparams = new List<OmegaSDKRuleQueryParamTable>();
                            foreach (var child in rule.omegasdkrulequeryparams)
                            {
                                var obj = new OmegaSDKRuleQueryParamTable()
                                {
                                    name = child.name,
                                    type = child.type,
                                    value = child.value,
                                    direction = child.direction,
                                };
                                // The new rows are attached only through the collection; nothing
                                // here sets a key or parent link on them.
                                rc.omegasdkrulequeryparams.Add(obj);
                            }
                        }
                    }, m => m.name == rule.name, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // Returns the uuid from the lookup row, as in the other update paths.
                    return DbContextRow.uuid;
                }
                else
                {
					// New query rule: the name goes in the initializer, then every setting is
					// copied the same way as in the update lambda.
					OmegaSDKRuleOracleQueryTable DbRow = new OmegaSDKRuleOracleQueryTable()
					{
						name = rule.name, 
					};
					DbRow.AssignOmegaRuleBaseTable(rule);
					DbRow.StatementToExecute = rule.StatementToExecute;
					DbRow.SQLTimeout = rule.SQLTimeout;
					DbRow.CheckOption = rule.CheckOption;
					DbRow.ComparisonColumn = rule.ComparisonColumn;
					DbRow.ExecuteOption = rule.ExecuteOption;
					DbRow.PerfColumn = rule.PerfColumn;
					DbRow.RuleCondition = rule.RuleCondition;
					DbRow.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					DbRow.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
					DbRow.IncludeCompleteQueryResult = rule.IncludeCompleteQueryResult;
					DbRow.SaveFirstRow = rule.SaveFirstRow;
					DbRow.SavePerfData = rule.SavePerfData;
					DbRow.ShowQueryInResult = rule.ShowQueryInResult;
					DbRow.ShowResultInTabularFormat = rule.ShowResultInTabularFormat;
					DbRow.Object = rule.Object;
					DbRow.Counter = rule.Counter;
					DbRow.Instance = rule.Instance;
                    // A null parameter list is kept as null; otherwise each input parameter is
                    // copied into a fresh row, so the stored rule never shares objects with the
                    // caller's list.
                    if (rule.omegasdkrulequeryparams == null)
                        DbRow.omegasdkrulequeryparams = null;
                    else
                    {
                        DbRow.omegasdkrulequeryparams = new List<OmegaSDKRuleQueryParamTable>();
                        foreach (var child in rule.omegasdkrulequeryparams)
                        {
                            var obj = new OmegaSDKRuleQueryParamTable()
                            {
                                name = child.name,
                                type = child.type,
                                value = child.value,
                                direction = child.direction,
                            };
                            DbRow.omegasdkrulequeryparams.Add(obj);
                        }
                    }


                    // Add receives the row together with its parameter collection; a result of
                    // zero or less is reported as a failed insert.
                    if (PelvatraOmegaforOracle_COPIA.Add(context, DbRow, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The uuid of the newly added row is returned.
                    return DbRow.uuid;
                }
            }
        }

        //Save ParseCPUUsage
        private Guid SaveParseCPUUsageRule(OmegaSDKRuleParseCPUUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Same flow as the partition free-space rule; only the entity type differs, and the
            // fields are the same thresholds and break flags.
            using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext( this.GetDbAuditUser(auditUser) ))
            {
				OmegaSDKRuleTable DbContextRow;
                try
                {
                    // Name lookup across all rule kinds; errors are rethrown unchanged.
                    DbContextRow = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // A duplicate name is rejected only when insert was requested.
                if (insert && DbContextRow != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);


                if (DbContextRow != null)
                {
                    // Guards the typed Update against a same-named rule of another kind.
                    if (!(DbContextRow is OmegaSDKRuleParseCPUUsageTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The update lambda copies the base fields, thresholds and break flags; a
                    // result of zero or less fails the call.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleParseCPUUsageTable, OmegaSDKRuleTable>(context, (ctx, rc) =>
                    {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The uuid is taken from the row found by the lookup.
                    return DbContextRow.uuid;
                }
                else
                {
					// Insert path, reached whenever no row has this name, whatever the insert flag
					// says.
					OmegaSDKRuleParseCPUUsageTable DbRow = new OmegaSDKRuleParseCPUUsageTable()
					{
						name = rule.name, 
					};
					DbRow.AssignOmegaRuleBaseTable(rule);
					DbRow.low = rule.low;
					DbRow.medium = rule.medium;
					DbRow.critical = rule.critical;
					DbRow.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					DbRow.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;



                    // A non-positive Add result is reported as a failed insert.
                    if (PelvatraOmegaforOracle_COPIA.Add(context, DbRow, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The row's uuid after Add is returned.
                    return DbRow.uuid;
                }
            }
        }

        //Save ExcessiveCPUUsage
        private Guid SaveExcessiveCPUUsageRule(OmegaSDKRuleExcessiveCPUUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Same create-or-update flow, using the excessive CPU usage entity type.
            using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext( this.GetDbAuditUser(auditUser) ))
            {
				OmegaSDKRuleTable DbContextRow;
                try
                {
                    // The lookup matches names across every rule kind.
                    DbContextRow = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // The insert flag only blocks reuse of an existing name.
                if (insert && DbContextRow != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);


                if (DbContextRow != null)
                {
                    // A stored row of another subtype with this name aborts the save.
                    if (!(DbContextRow is OmegaSDKRuleExcessiveCPUUsageTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Copies the base fields, the three thresholds and the break flags; a result
                    // of zero or less fails.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleExcessiveCPUUsageTable, OmegaSDKRuleTable>(context, (ctx, rc) =>
                    {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // Returns the looked-up row's uuid.
                    return DbContextRow.uuid;
                }
                else
                {
					// New row built from the input when the name is unused.
					OmegaSDKRuleExcessiveCPUUsageTable DbRow = new OmegaSDKRuleExcessiveCPUUsageTable()
					{
						name = rule.name, 
					};
					DbRow.AssignOmegaRuleBaseTable(rule);
					DbRow.low = rule.low;
					DbRow.medium = rule.medium;
					DbRow.critical = rule.critical;
					DbRow.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					DbRow.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;



                    // A non-positive Add result throws.
                    if (PelvatraOmegaforOracle_COPIA.Add(context, DbRow, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The uuid of the added row is returned.
                    return DbRow.uuid;
                }
            }
        }

        //Save RecursiveCPUUsage
        private Guid SaveRecursiveCPUUsageRule(OmegaSDKRuleRecursiveCPUUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Same create-or-update flow, using the recursive CPU usage entity type.
            using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext( this.GetDbAuditUser(auditUser) ))
            {
				OmegaSDKRuleTable DbContextRow;
                try
                {
                    // The name lookup spans all rule kinds.
                    DbContextRow = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // A duplicate name is rejected only for an explicit insert.
                if (insert && DbContextRow != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);


                if (DbContextRow != null)
                {
                    // Type mismatch with the stored row aborts the save.
                    if (!(DbContextRow is OmegaSDKRuleRecursiveCPUUsageTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Copies the thresholds and break flags onto the matched row; a result of zero
                    // or less throws.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleRecursiveCPUUsageTable, OmegaSDKRuleTable>(context, (ctx, rc) =>
                    {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // Returns the uuid found at lookup.
                    return DbContextRow.uuid;
                }
                else
                {
					// The insert branch runs when the name is absent, even if insert was false.
					OmegaSDKRuleRecursiveCPUUsageTable DbRow = new OmegaSDKRuleRecursiveCPUUsageTable()
					{
						name = rule.name, 
					};
					DbRow.AssignOmegaRuleBaseTable(rule);
					DbRow.low = rule.low;
					DbRow.medium = rule.medium;
					DbRow.critical = rule.critical;
					DbRow.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					DbRow.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;



                    // A non-positive Add result is reported as a failed insert.
                    if (PelvatraOmegaforOracle_COPIA.Add(context, DbRow, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // Returns the new row's uuid.
                    return DbRow.uuid;
                }
            }
        }

        //Save MemoryUsage
        private Guid SaveMemoryUsageRule(OmegaSDKRuleMemoryUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Same create-or-update flow, using the memory usage entity type.
            using (var context = PelvatraOmegaforOracle_COPIA.GetDbContext( this.GetDbAuditUser(auditUser) ))
            {
				OmegaSDKRuleTable DbContextRow;
                try
                {
                    // The lookup matches this name across all rule kinds.
                    DbContextRow = context.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // With insert true, an existing name is an error.
                if (insert && DbContextRow != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);


                if (DbContextRow != null)
                {
                    // Refuses to overwrite a same-named rule of another kind.
                    if (!(DbContextRow is OmegaSDKRuleMemoryUsageTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Copies the base fields, thresholds and break flags; a result of zero or less
                    // fails the call.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleMemoryUsageTable, OmegaSDKRuleTable>(context, (ctx, rc) =>
                    {
						rc.AssignOmegaRuleBaseTable(rule);
						rc.low = rule.low;
						rc.medium = rule.medium;
						rc.critical = rule.critical;
						rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
						rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // Returns the looked-up row's uuid.
                    return DbContextRow.uuid;
                }
                else
                {
					// A new memory rule row is created when no rule has this name.
					OmegaSDKRuleMemoryUsageTable DbRow = new OmegaSDKRuleMemoryUsageTable()
					{
						name = rule.name, 
					};
					DbRow.AssignOmegaRuleBaseTable(rule);
					DbRow.low = rule.low;
					DbRow.medium = rule.medium;
					DbRow.critical = rule.critical;
					DbRow.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
					DbRow.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;



                    // A non-positive Add result throws.
                    if (PelvatraOmegaforOracle_COPIA.Add(context, DbRow, this.GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The uuid of the inserted row is returned to the caller.
                    return DbRow.uuid;
                }
            }
        }
    }
}
