/*
 * Creates or updates six more rule types, keyed by rule name. Each method opens a database context
 * for the audit user inside a using block, so the context is disposed on a normal return and on
 * every thrown MyUserException. Each method looks up any rule with the same name, rejects a
 * duplicate when insert is true, and rejects a same-named rule stored under a different table
 * type. It then either updates the matched record through PelvatraOmegaforOracle_COPIA.Update or
 * builds a new table entity and stores it with Add. The Update calls here pass one more argument,
 * false, after the audit user. Each method returns the saved rule's GUID.
 */
using DrareVel;
using RalriTor;
using TellaVo;
using JalreTec;
using SolraNix;
using WellaFen;
using WellaFen.Models;
using PelvatraOmegaforOracleMarshal;
using log4net;
using Newtonsoft.Json;
using System;
using System.Data;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Undo Tablespace Size

        /// <summary>
        /// Saves an undo-tablespace rule holding the base fields, the low, medium and critical
        /// thresholds and the two BreakRuleWhen flags. It returns the existing GUID on update, or
        /// the new entity's GUID on insert.
        /// </summary>
        private Guid SaveUndoTablespaceRule(OmegaSDKRuleUndoTablespace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // The context lives only for this call. Both returns below sit inside the using block,
            // so disposal happens after the GUID has been read.
            using (var db = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {

                OmegaSDKRuleTable found;

                try
                {
                    // The lookup is by name across all rule types. Any error it raises reaches the
                    // caller unchanged.
                    found = db.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // Traced cases: with insert true and the name already stored, this throws and
                // nothing is written. With insert false and the name missing, control goes to the
                // insert branch, so a new rule is still created.
                if (insert && (found != null))
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (found != null)
                {
                    // All rule types share one name space. A same-named record of another subclass
                    // is refused instead of being overwritten.
                    if (!(found is OmegaSDKRuleUndoTablespaceTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The lambda copies SDK values onto the entity matched by the name filter. A
                    // result of zero or less from Update is treated as failure.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleUndoTablespaceTable, OmegaSDKRuleTable>(db, (ctx, rc) =>
                    {
                        // The base fields are copied first, then this type's own fields. The same
                        // list appears in the insert branch and must stay in step with it.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false))
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // An update returns the identifier of the record found by the lookup.
                    return found.uuid;
                }
                else
                {
                    // The name is set only here, on creation; the update path never changes it
                    // because it is the match key.
                    var newRule = new OmegaSDKRuleUndoTablespaceTable()
                    {
                        name = rule.name
                    };

                    newRule.AssignOmegaRuleBaseTable(rule);

                    newRule.low = rule.low;
                    newRule.medium = rule.medium;
                    newRule.critical = rule.critical;
                    newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // Add returning zero or less means the new rule was not stored, and the insert
                    // error is raised.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)))
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The GUID is read after Add has run, so it reflects the entity as Add left
                    // it.
                    return newRule.uuid;
                }
            }
        }
        #endregion Undo Tablespace Size

        #region Undo Tablespace Size by Tablespace

        /// <summary>
        /// Saves an undo-tablespace-size-by-tablespace rule. Besides the thresholds and flags, this
        /// type carries UndoTablespaceName, SkipExpiredTablespaces, SkipOfflineTablespaces and
        /// ExcludeSpecified. All four must be copied both in the update lambda and in the insert
        /// branch.
        /// </summary>
        private Guid SaveUndoTablespaceSizeByTablespaceRule(OmegaSDKRuleUndoTablespaceSizeByTablespace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var db = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {

                OmegaSDKRuleTable found;

                try
                {
                    found = db.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // When insert is true, a name already in use fails here whatever the stored rule's
                // type.
                if (insert && (found != null))
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (found != null)
                {
                    // Only an existing record of this exact table type may be updated.
                    if (!(found is OmegaSDKRuleUndoTablespaceSizeByTablespaceTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The lambda receives the matched entity typed as this subclass, which is what
                    // lets it set the undo-tablespace properties.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleUndoTablespaceSizeByTablespaceTable, OmegaSDKRuleTable>(db, (ctx, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        // These four tablespace-specific values are also set on new entities
                        // below; adding a field means adding it in both places.
                        rc.UndoTablespaceName = rule.UndoTablespaceName;
                        rc.SkipExpiredTablespaces = rule.SkipExpiredTablespaces;
                        rc.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                        rc.ExcludeSpecified = rule.ExcludeSpecified;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false))
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // After a successful update, the record's existing GUID is returned.
                    return found.uuid;
                }
                else
                {
                    // This branch runs for a first insert and also for an update request naming a
                    // rule that does not exist.
                    var newRule = new OmegaSDKRuleUndoTablespaceSizeByTablespaceTable()
                    {
                        name = rule.name
                    };

                    newRule.AssignOmegaRuleBaseTable(rule);

                    newRule.low = rule.low;
                    newRule.medium = rule.medium;
                    newRule.critical = rule.critical;
                    newRule.UndoTablespaceName = rule.UndoTablespaceName;
                    newRule.SkipExpiredTablespaces = rule.SkipExpiredTablespaces;
                    newRule.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                    newRule.ExcludeSpecified = rule.ExcludeSpecified;
                    newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // A non-positive Add result aborts with the insert error.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)))
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    return newRule.uuid;
                }
            }
        }

        #endregion Undo Tablespace Size by Tablespace

        #region Undo Tablespace Free Space%

        /// <summary>
        /// Saves an undo-tablespace free-percent rule holding thresholds and flags only. It follows
        /// the same lookup, duplicate check, type check and update-or-add flow as the other
        /// methods.
        /// </summary>
        private Guid SaveUndoTablespaceFreePCTRule(OmegaSDKRuleUndoTablespaceFreePCT rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var db = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {

                OmegaSDKRuleTable found;

                try
                {
                    found = db.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // A duplicate name is rejected only when insert is true.
                if (insert && (found != null))
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (found != null)
                {
                    // A same-named rule stored as any other type, including the by-tablespace
                    // variant, is rejected here.
                    if (!(found is OmegaSDKRuleUndoTablespaceFreePCTTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The update matches on name and copies only thresholds and flags.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleUndoTablespaceFreePCTTable, OmegaSDKRuleTable>(db, (ctx, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false))
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The GUID of the record found before the update is returned.
                    return found.uuid;
                }
                else
                {
                    var newRule = new OmegaSDKRuleUndoTablespaceFreePCTTable()
                    {
                        name = rule.name
                    };

                    newRule.AssignOmegaRuleBaseTable(rule);

                    newRule.low = rule.low;
                    newRule.medium = rule.medium;
                    newRule.critical = rule.critical;
                    newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // Zero or fewer stored rows from Add is reported as a failed insert.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)))
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    return newRule.uuid;
                }
            }
        }
        #endregion Undo Tablespace Free Space%

        #region Undo Tablespace Free Space% by Tablespace

        /// <summary>
        /// Saves an undo-tablespace free-percent-by-tablespace rule. Its fields match the
        /// size-by-tablespace type. Because the type check compares table types, a name already
        /// stored as that type cannot be saved as this one.
        /// </summary>
        private Guid SaveUndoTablespaceFreePCTByTablespaceRule(OmegaSDKRuleUndoTablespaceFreePCTByTablespace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var db = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {

                OmegaSDKRuleTable found;

                try
                {
                    found = db.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // When insert is true, an existing name fails before the type is examined.
                if (insert && (found != null))
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (found != null)
                {
                    // The stored record must be exactly this table type before it is changed.
                    if (!(found is OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // A non-positive count from Update raises the update error, and the lookup's
                    // GUID is not returned.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable, OmegaSDKRuleTable>(db, (ctx, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        // The four undo-tablespace settings copied here must match those set on
                        // new entities below.
                        rc.UndoTablespaceName = rule.UndoTablespaceName;
                        rc.SkipExpiredTablespaces = rule.SkipExpiredTablespaces;
                        rc.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                        rc.ExcludeSpecified = rule.ExcludeSpecified;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false))
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // An update keeps and returns the existing identifier.
                    return found.uuid;
                }
                else
                {
                    var newRule = new OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable()
                    {
                        name = rule.name
                    };

                    newRule.AssignOmegaRuleBaseTable(rule);

                    newRule.low = rule.low;
                    newRule.medium = rule.medium;
                    newRule.critical = rule.critical;
                    newRule.UndoTablespaceName = rule.UndoTablespaceName;
                    newRule.SkipExpiredTablespaces = rule.SkipExpiredTablespaces;
                    newRule.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                    newRule.ExcludeSpecified = rule.ExcludeSpecified;
                    newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // A result of zero or less from Add raises the insert error.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)))
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The new entity's GUID is read after Add has completed.
                    return newRule.uuid;
                }
            }
        }

        #endregion Undo Tablespace Free Space% by Tablespace

        #region Tablespace Offline

        /// <summary>
        /// Saves a tablespace-offline rule. This type has no low, medium or critical thresholds, so
        /// only the base fields and the two BreakRuleWhen flags are stored.
        /// </summary>
        private Guid SaveTablespaceOfflineRule(OmegaSDKRuleTablespaceOffline rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var db = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {

                OmegaSDKRuleTable found;

                try
                {
                    found = db.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // A name already in use is an error only when insert is true.
                if (insert && (found != null))
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (found != null)
                {
                    // A same-named rule of another type is refused instead of losing its own
                    // fields.
                    if (!(found is OmegaSDKRuleTablespaceOfflineTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The update copies just the base fields and the two flags onto the matched
                    // entity.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleTablespaceOfflineTable, OmegaSDKRuleTable>(db, (ctx, rc) =>
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false))
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The existing GUID is returned after a successful update.
                    return found.uuid;
                }
                else
                {
                    var newRule = new OmegaSDKRuleTablespaceOfflineTable()
                    {
                        name = rule.name
                    };

                    // Only the base fields and the two flags are set on the new entity, mirroring
                    // the update lambda.
                    newRule.AssignOmegaRuleBaseTable(rule);
                    newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // Add returning zero or less means nothing was stored.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)))
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    return newRule.uuid;
                }
            }
        }

        #endregion Tablespace Offline

        #region Log files size

        /// <summary>
        /// Saves a log-file-size rule holding the base fields, three thresholds and two flags. It
        /// uses the same name lookup, duplicate check, type check and update-or-add steps as the
        /// other methods.
        /// </summary>
        private Guid SaveTableLogFileSizeRule(OmegaSDKRuleTableLogFileSize rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var db = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {

                OmegaSDKRuleTable found;

                try
                {
                    found = db.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // With insert true and the name present, the save stops before any write.
                if (insert && (found != null))
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (found != null)
                {
                    // The existing record must be this table type; any other type under this name
                    // raises the mismatch error.
                    if (!(found is OmegaSDKRuleTableLogFileSizeTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The record to change is selected by name, and zero or fewer affected records
                    // raises the update error.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleTableLogFileSizeTable, OmegaSDKRuleTable>(db, (ctx, rc) =>
                    {
                        // Keep this list identical to the fields set on new entities below.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false))
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // An update hands back the GUID of the rule found by the lookup.
                    return found.uuid;
                }
                else
                {
                    // The name is fixed at creation and later serves as the update key.
                    var newRule = new OmegaSDKRuleTableLogFileSizeTable()
                    {
                        name = rule.name
                    };

                    newRule.AssignOmegaRuleBaseTable(rule);

                    newRule.low = rule.low;
                    newRule.medium = rule.medium;
                    newRule.critical = rule.critical;
                    newRule.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    newRule.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // A non-positive Add result raises the insert error.
                    if (0 >= PelvatraOmegaforOracle_COPIA.Add(db, newRule, GetDbAuditUser(auditUser)))
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // Returned from inside the using block, so the context is disposed right after
                    // this value is read.
                    return newRule.uuid;
                }
            }
        }

        #endregion Log files size
    }
}
