/*
 * Saves seven more kinds of rule definition with the same insert-or-update flow. Each method opens
 * a context for the audit user, looks the name up, rejects a duplicate on insert and a subtype
 * mismatch on update. It then rewrites the found row through an Update callback or adds a new one,
 * returning the rule's uuid. Here Update and Add are called on the context object itself. The
 * new-row code follows the update block without an else, since that block always returns or
 * throws, and none of these rule kinds has a child collection.
 */
namespace DrateVo
{
    using System;
    using System.Linq.Expressions;
    using DrareVel;
    using BrireVia;
    using RalriTor;
    using TellaVo;
    using PelvatraOmegaforOracleMarshal;
    using SolraNix;
    using WellaFen;
    using WellaFen.Models;
    using JalreTec;

    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region SDK Rules

        /// <summary>
        /// Writes an object name rule, which stores only the base fields and the two break flags.
        /// insert true with the name taken throws; insert false with the name absent still creates
        /// the rule. Example: a first call with insert false adds the row and returns its uuid; a
        /// second call with the same name updates that row and returns the same uuid.
        /// </summary>
        private Guid SaveObjectNameRule(OmegaSDKRuleObjectName rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context is disposed when the method leaves, whether by return or by any of the
            // MyUserException throws below.
            using (var dbcontext = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable checkExists;
                try
                {
                    // checkExists is declared outside the try so it stays in scope afterwards, and
                    // a lookup exception is rethrown unchanged. The result is typed as the base
                    // rule table, so it can be any subtype.
                    checkExists = dbcontext.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // Checked before the type test: an insert colliding with a rule of any kind
                // reports a duplicate rather than a type mismatch.
                if (insert && checkExists != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (checkExists != null)
                {
                    if (!(checkExists is OmegaSDKRuleObjectNameTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The callback overwrites the base fields and both break flags on the row
                    // matched by name, whatever the caller sent, so a partly filled rule replaces
                    // stored values. A count of zero or less is treated as failure and raises
                    // MyUserException.
                    if (dbcontext.Update<OmegaSDKRuleObjectNameTable, OmegaSDKRuleTable>(
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The stored uuid is kept, so an update through this method does not change a
                    // rule's identifier.
                    return checkExists.uuid;
                }

                // Reached only when no rule has this name. The name goes into the initializer,
                // then the base fields, then the two flags, the same order the callback uses.
                var rect = new OmegaSDKRuleObjectNameTable { name = rule.name };
                rect.AssignOmegaRuleBaseTable(rule);
                rect.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                rect.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                if (dbcontext.Add(rect, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                // rect.uuid is read after Add returns, giving the value the row holds then.
                return rect.uuid;
            }
        }

        /// <summary>
        /// Same flow and fields as SaveObjectNameRule, for backup crashed rules; only the row type
        /// and the type test differ.
        /// </summary>
        private Guid SaveBackupCrashedRule(OmegaSDKRuleBackupCrashed rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var dbcontext = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable checkExists;
                try
                {
                    checkExists = dbcontext.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // An insert with a name already present throws here, before the type of the
                // existing rule is looked at.
                if (insert && checkExists != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (checkExists != null)
                {
                    // Only an existing backup crashed rule may be rewritten; other subtypes with
                    // this name are rejected.
                    if (!(checkExists is OmegaSDKRuleBackupCrashedTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (dbcontext.Update<OmegaSDKRuleBackupCrashedTable, OmegaSDKRuleTable>(
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // Existing identifier returned unchanged after a successful update.
                    return checkExists.uuid;
                }

                var rect = new OmegaSDKRuleBackupCrashedTable { name = rule.name };
                rect.AssignOmegaRuleBaseTable(rule);
                rect.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                rect.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                if (dbcontext.Add(rect, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                return rect.uuid;
            }
        }

        /// <summary>
        /// Same flow for owner count rules, which also store the low, medium and critical values
        /// next to the base fields and break flags.
        /// </summary>
        private Guid SaveOwnerCountRule(OmegaSDKRuleOwnerCount rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var dbcontext = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable checkExists;
                try
                {
                    checkExists = dbcontext.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && checkExists != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (checkExists != null)
                {
                    if (!(checkExists is OmegaSDKRuleOwnerCountTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (dbcontext.Update<OmegaSDKRuleOwnerCountTable, OmegaSDKRuleTable>(
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            // All three level values are overwritten on update, so a caller that
                            // changes only one must still supply the other two.
                            rc.low = rule.low;
                            rc.medium = rule.medium;
                            rc.critical = rule.critical;
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    return checkExists.uuid;
                }

                var rect = new OmegaSDKRuleOwnerCountTable { name = rule.name };
                rect.AssignOmegaRuleBaseTable(rule);
                rect.low = rule.low;
                rect.medium = rule.medium;
                rect.critical = rule.critical;
                rect.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                rect.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                // A result of zero or less from Add raises MyUserException.
                if (dbcontext.Add(rect, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                return rect.uuid;
            }
        }

        /// <summary>
        /// Backup pending rules store the same fields as owner count rules and follow the same
        /// flow.
        /// </summary>
        private Guid SaveBackupPendingRule(OmegaSDKRuleBackupPending rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var dbcontext = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable checkExists;
                try
                {
                    checkExists = dbcontext.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && checkExists != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (checkExists != null)
                {
                    // Only an existing backup pending rule passes; any other subtype with this
                    // name gets the mismatch error.
                    if (!(checkExists is OmegaSDKRuleBackupPendingTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (dbcontext.Update<OmegaSDKRuleBackupPendingTable, OmegaSDKRuleTable>(
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.low = rule.low;
                            rc.medium = rule.medium;
                            rc.critical = rule.critical;
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    return checkExists.uuid;
                }

                var rect = new OmegaSDKRuleBackupPendingTable { name = rule.name };
                rect.AssignOmegaRuleBaseTable(rule);
                rect.low = rule.low;
                rect.medium = rule.medium;
                rect.critical = rule.critical;
                rect.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                rect.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                if (dbcontext.Add(rect, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                return rect.uuid;
            }
        }

        /// <summary>
        /// Table count rules store the same fields as owner count rules: base fields, three level
        /// values and the two break flags.
        /// </summary>
        private Guid SaveTableCountRule(OmegaSDKRuleTableCount rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var dbcontext = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable checkExists;
                try
                {
                    checkExists = dbcontext.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && checkExists != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (checkExists != null)
                {
                    if (!(checkExists is OmegaSDKRuleTableCountTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (dbcontext.Update<OmegaSDKRuleTableCountTable, OmegaSDKRuleTable>(
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.low = rule.low;
                            rc.medium = rule.medium;
                            rc.critical = rule.critical;
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    return checkExists.uuid;
                }

                // New row built in the same order as the other count rules: name, base fields,
                // levels, flags.
                var rect = new OmegaSDKRuleTableCountTable { name = rule.name };
                rect.AssignOmegaRuleBaseTable(rule);
                rect.low = rule.low;
                rect.medium = rule.medium;
                rect.critical = rule.critical;
                rect.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                rect.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                if (dbcontext.Add(rect, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                return rect.uuid;
            }
        }

        /// <summary>
        /// Process count rules: same fields and the same insert-or-update flow as the other count
        /// rules.
        /// </summary>
        private Guid SaveProcessCountRule(OmegaSDKRuleProcessCount rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var dbcontext = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable checkExists;
                try
                {
                    checkExists = dbcontext.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && checkExists != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (checkExists != null)
                {
                    // The existing record must be a process count rule; other subtypes with this
                    // name are rejected.
                    if (!(checkExists is OmegaSDKRuleProcessCountTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (dbcontext.Update<OmegaSDKRuleProcessCountTable, OmegaSDKRuleTable>(
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.low = rule.low;
                            rc.medium = rule.medium;
                            rc.critical = rule.critical;
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    return checkExists.uuid;
                }

                var rect = new OmegaSDKRuleProcessCountTable { name = rule.name };
                rect.AssignOmegaRuleBaseTable(rule);
                rect.low = rule.low;
                rect.medium = rule.medium;
                rect.critical = rule.critical;
                rect.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                rect.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                if (dbcontext.Add(rect, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                return rect.uuid;
            }
        }

        /// <summary>
        /// Datafile offline rules carry a single datafile_name instead of level values, copied on
        /// both branches alongside the base fields and break flags.
        /// </summary>
        private Guid SaveDatafileOfflineRule(OmegaSDKRuleDatafileOffline rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var dbcontext = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable checkExists;
                try
                {
                    checkExists = dbcontext.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                if (insert && checkExists != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (checkExists != null)
                {
                    if (!(checkExists is OmegaSDKRuleDatafileOfflineTable))
                        throw new MyUserException("Rule type does not match existing record");

                    if (dbcontext.Update<OmegaSDKRuleDatafileOfflineTable, OmegaSDKRuleTable>(
                        (ctx, rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            // datafile_name is overwritten on every update, so a null value in the
                            // request clears the stored name.
                            rc.datafile_name = rule.datafile_name;
                            rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                            rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        },
                        m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    return checkExists.uuid;
                }

                var rect = new OmegaSDKRuleDatafileOfflineTable { name = rule.name };
                rect.AssignOmegaRuleBaseTable(rule);
                rect.datafile_name = rule.datafile_name;
                rect.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                rect.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                if (dbcontext.Add(rect, GetDbAuditUser(auditUser)) <= 0)
                {
                    throw new MyUserException("Failed to insert new rule definition");
                }

                // rect.uuid is read after Add, as in the other methods.
                return rect.uuid;
            }
        }

        #endregion
    }
}
