/*
 * Saves monitoring rule definitions of six kinds to the database, each through its own private
 * method that either inserts a new row or updates the row with the same name. Every method opens
 * its own database context for the audit user, looks the rule up by name in the base rule table,
 * and then branches. A name clash is rejected when insert is requested, and a clash with a row of
 * another rule kind is always rejected. Otherwise the matched row is rewritten in place or a new
 * row is added. All six copy the same members (the shared base fields through
 * AssignOmegaRuleBaseTable, then low, medium, critical and the two BreakRule flags) and return the
 * uuid of the row they touched, reporting refusals and zero-row results as MyUserException.
 */
using System;

using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using JalreTec;
using PelvatraOmegaforOracleMarshal;
using WellaFen;
using WellaFen.Models;
using SolraNix;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region rule delete/update/insert
        /// <summary>
        /// With insert true the name must be new; with insert false the call acts as an upsert. For
        /// example, insert false and no row named "A" adds "A", while insert false and an existing
        /// parse-time row "A" overwrites it. The Guid returned is the uuid of the updated or
        /// inserted row.
        /// </summary>
        private Guid SaveExcessiveQueryParseTimeRule(OmegaSDKRuleExcessiveQueryParseTime rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context lives only for this call and is disposed when either branch returns or
            // throws, so lookup and write share one context.
            using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existing;
                try
                {
                    // The lookup goes by name alone and yields the base table type, so a name
                    // already used by any rule kind is found here, not only by parse-time rules.
                    existing = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    // Any failure from the lookup propagates to the caller unchanged; no row is
                    // written in that case.
                    throw;
                }
                // Duplicate check applies only to explicit inserts. For example, insert true with
                // an existing row "A" throws "Duplicated rule name 'A'" before anything is
                // changed.
                if (insert && existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existing != null)
                {
                    // A name taken by another rule kind, such as a buffer-cache rule, cannot be
                    // turned into a parse-time rule; this throws instead of updating a row of the
                    // wrong subtype.
                    if (!(existing is OmegaSDKRuleExcessiveQueryParseTimeTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule
                    if (ctx.Update<OmegaSDKRuleExcessiveQueryParseTimeTable, OmegaSDKRuleTable>((WellaFenContext ctx2, OmegaSDKRuleExcessiveQueryParseTimeTable rc) =>
                    {
                        // This delegate is applied by Update to the record chosen by the name
                        // predicate below, so the stored name is kept and only the copied members
                        // change.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // Returns the uuid read during the lookup, so an update keeps the caller
                    // pointed at the same record identity it had before.
                    return existing.uuid;
                }
                else
                {
                    // insert rule
                    var newrule = new OmegaSDKRuleExcessiveQueryParseTimeTable() { name = rule.name };
                    // The name is set in the initializer before the shared base fields are copied,
                    // then the kind-specific values follow.
                    newrule.AssignOmegaRuleBaseTable(rule);
                    newrule.low = rule.low;
                    newrule.medium = rule.medium;
                    newrule.critical = rule.critical;
                    newrule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newrule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    // Add reports a count; zero or a negative value is treated as failure and
                    // becomes a user-facing exception rather than a silent no-op.
                    if (ctx.Add<OmegaSDKRuleExcessiveQueryParseTimeTable>(newrule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    // The uuid is read from the entity after Add has returned successfully.
                    return newrule.uuid;
                }
            }
        }

        /// <summary>
        /// Same insert-or-update flow as the other save methods, for buffer cache usage rules:
        /// lookup by name, duplicate and type checks, then Update or Add.
        /// </summary>
        private Guid SaveBufferCacheUsageRule(OmegaSDKRuleBufferCacheUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existing;
                try
                {
                    // Name lookup spans all rule kinds, so the type check below is what separates
                    // a real update from a clash with another kind.
                    existing = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                // Only an explicit insert refuses an existing name; insert false with a matching
                // buffer-cache row continues to the update branch.
                if (insert && existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existing != null)
                {
                    // Rejects a matching name whose stored record is not a buffer cache usage
                    // rule.
                    if (!(existing is OmegaSDKRuleBufferCacheUsageTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule
                    if (ctx.Update<OmegaSDKRuleBufferCacheUsageTable, OmegaSDKRuleTable>((WellaFenContext ctx2, OmegaSDKRuleBufferCacheUsageTable rc) =>
                    {
                        // Update applies this to the row whose name equals rule.name; a result of
                        // zero or less throws "Failed to update rule definition".
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // Update path returns the uuid found by the earlier lookup.
                    return existing.uuid;
                }
                else
                {
                    // insert rule
                    var newrule = new OmegaSDKRuleBufferCacheUsageTable() { name = rule.name };
                    newrule.AssignOmegaRuleBaseTable(rule);
                    newrule.low = rule.low;
                    newrule.medium = rule.medium;
                    newrule.critical = rule.critical;
                    newrule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newrule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    // Insert succeeds only when Add returns a positive count.
                    if (ctx.Add<OmegaSDKRuleBufferCacheUsageTable>(newrule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return newrule.uuid;
                }
            }
        }

        /// <summary>
        /// Insert-or-update for library cache usage rules, following the same steps and checks as
        /// the other save methods.
        /// </summary>
        private Guid SaveLibraryCacheUsageRule(OmegaSDKRuleLibraryCacheUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existing;
                try
                {
                    // An exception here leaves the database untouched, since the write happens
                    // only after the lookup.
                    existing = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                if (insert && existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existing != null)
                {
                    // A same-named record of another rule kind blocks both insert and update of
                    // this library cache rule.
                    if (!(existing is OmegaSDKRuleLibraryCacheUsageTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule
                    if (ctx.Update<OmegaSDKRuleLibraryCacheUsageTable, OmegaSDKRuleTable>((WellaFenContext ctx2, OmegaSDKRuleLibraryCacheUsageTable rc) =>
                    {
                        // The base fields are copied first, then low, medium, critical and the two
                        // break flags, matching the insert branch so both paths store the same
                        // values.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    return existing.uuid;
                }
                else
                {
                    // insert rule
                    var newrule = new OmegaSDKRuleLibraryCacheUsageTable() { name = rule.name };
                    newrule.AssignOmegaRuleBaseTable(rule);
                    newrule.low = rule.low;
                    newrule.medium = rule.medium;
                    newrule.critical = rule.critical;
                    newrule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newrule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    // Both branches pass the audit user again to the write call, in addition to
                    // the context opened above.
                    if (ctx.Add<OmegaSDKRuleLibraryCacheUsageTable>(newrule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return newrule.uuid;
                }
            }
        }

        /// <summary>
        /// Insert-or-update for dictionary cache usage rules; returns the uuid of the stored row or
        /// throws MyUserException.
        /// </summary>
        private Guid SaveDictionaryCacheUsageRule(OmegaSDKRuleDictionaryCacheUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existing;
                try
                {
                    existing = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                // With insert true a found name always fails; with insert false a missing name
                // falls through to the insert branch.
                if (insert && existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existing != null)
                {
                    // The subtype test keeps a dictionary cache update from reaching a row stored
                    // as another kind.
                    if (!(existing is OmegaSDKRuleDictionaryCacheUsageTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule
                    if (ctx.Update<OmegaSDKRuleDictionaryCacheUsageTable, OmegaSDKRuleTable>((WellaFenContext ctx2, OmegaSDKRuleDictionaryCacheUsageTable rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // The uuid returned is the one loaded before the update ran.
                    return existing.uuid;
                }
                else
                {
                    // insert rule
                    var newrule = new OmegaSDKRuleDictionaryCacheUsageTable() { name = rule.name };
                    newrule.AssignOmegaRuleBaseTable(rule);
                    newrule.low = rule.low;
                    newrule.medium = rule.medium;
                    newrule.critical = rule.critical;
                    newrule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newrule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    // A non-positive count from Add becomes "Failed to insert new rule
                    // definition".
                    if (ctx.Add<OmegaSDKRuleDictionaryCacheUsageTable>(newrule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return newrule.uuid;
                }
            }
        }

        /// <summary>
        /// Insert-or-update for long session usage rules, using the same lookup, checks and member
        /// copying as the other save methods.
        /// </summary>
        private Guid SaveLongSessionUsageRule(OmegaSDKRuleLongSessionUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existing;
                try
                {
                    existing = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                if (insert && existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existing != null)
                {
                    // A name held by a different rule kind makes this call throw regardless of the
                    // insert flag.
                    if (!(existing is OmegaSDKRuleLongSessionUsageTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule
                    if (ctx.Update<OmegaSDKRuleLongSessionUsageTable, OmegaSDKRuleTable>((WellaFenContext ctx2, OmegaSDKRuleLongSessionUsageTable rc) =>
                    {
                        // The row to change is picked by the name predicate passed alongside this
                        // delegate, not by the uuid from the lookup.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    return existing.uuid;
                }
                else
                {
                    // insert rule
                    var newrule = new OmegaSDKRuleLongSessionUsageTable() { name = rule.name };
                    newrule.AssignOmegaRuleBaseTable(rule);
                    newrule.low = rule.low;
                    newrule.medium = rule.medium;
                    newrule.critical = rule.critical;
                    newrule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newrule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    // The new row carries the name from the initializer plus the copied fields;
                    // its uuid is read once Add succeeds.
                    if (ctx.Add<OmegaSDKRuleLongSessionUsageTable>(newrule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return newrule.uuid;
                }
            }
        }

        /// <summary>
        /// Insert-or-update for session count rules; the last of the six save methods, with the
        /// same checks and return value.
        /// </summary>
        private Guid SaveSessionCountRule(OmegaSDKRuleSessionCount rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable existing;
                try
                {
                    // The lookup result decides the branch: null leads to insert, a session count
                    // row leads to update.
                    existing = ctx.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }
                if (insert && existing != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (existing != null)
                {
                    // Only an existing session count record may be overwritten under this name.
                    if (!(existing is OmegaSDKRuleSessionCountTable))
                        throw new MyUserException("Rule type does not match existing record");
                    // update rule
                    if (ctx.Update<OmegaSDKRuleSessionCountTable, OmegaSDKRuleTable>((WellaFenContext ctx2, OmegaSDKRuleSessionCountTable rc) =>
                    {
                        // Copies the same members as the insert branch below, so insert and update
                        // store identical data for equal input.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");
                    // Returns the uuid of the record that was updated, taken from the lookup.
                    return existing.uuid;
                }
                else
                {
                    // insert rule
                    var newrule = new OmegaSDKRuleSessionCountTable() { name = rule.name };
                    newrule.AssignOmegaRuleBaseTable(rule);
                    newrule.low = rule.low;
                    newrule.medium = rule.medium;
                    newrule.critical = rule.critical;
                    newrule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newrule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    // Add must report at least one row; otherwise the insert is reported as
                    // failed.
                    if (ctx.Add<OmegaSDKRuleSessionCountTable>(newrule, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");
                    return newrule.uuid;
                }
            }
        }
        #endregion 
    }
}
