/*
 * Creates or updates rule definitions for six rule types, each keyed by rule name, as part of the
 * partial OmegaWebApi class. Every method follows the same steps. It opens a database context for
 * the audit user and looks up any rule with the same name. A matching record of the right table
 * type is updated through PelvatraOmegaforOracle_COPIA.Update. If no record exists, a new table
 * entity is built from the SDK rule and stored with Add. The insert flag only forbids reusing a
 * name; it never stops a new row from being created. Each method returns the rule's GUID and
 * disposes its context on every exit path.
 */
using System;
using System.Net.Mail;
using System.IO.Compression;


using System.Linq.Expressions;

using System.Xml.Serialization;

using System.Runtime.Remoting.Channels;


using DrareVel;
using BrireVia;
using TellaVo;

using PelvatraOmegaforOracleMarshal;

using RalriTor;
using GarroLia;

using WellaFen;
using SolraNix;
using WellaFen.Models;

using System.Collections.Concurrent;

using log4net;
using log4net.Config;

using Newtonsoft.Json;

using JalreTec;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Saves a temporary-tablespace-size-by-tablespace rule and returns its GUID. Besides the
        /// shared base fields and the low, medium and critical thresholds, this type also carries
        /// TempTablespaceName, ExcludeSpecified and SkipOfflineTablespaces. All three must be
        /// copied both in the update delegate and in the insert branch.
        /// </summary>
        Guid SaveTemporaryTablespaceSizeByTablespaceRule(OmegaSDKRuleTemporaryTablespaceSizeByTablespace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Assigned in exactly one of the two branches below. Every other path throws before it
            // reaches the return.
            Guid uuid;

            // The audit user is converted here for the context, and converted again for the Update
            // or Add call below, so both the read and the write carry the caller's audit identity.
            WellaFenContext ws = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));

            // The finally below disposes the context on every path, including the MyUserException
            // throws for a duplicate name, a type mismatch or a failed write.
            try
            {
                OmegaSDKRuleTable op;
                try
                {
                    // The lookup uses the name only, so it finds a rule of any type with this
                    // name; that is why the type check below is needed. Errors raised by the
                    // lookup reach the caller unchanged.
                    op = ws.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // Traced cases: with insert true and a rule named X already stored, the call fails
                // with the duplicate error and writes nothing. With insert false, an existing X is
                // updated. With insert false and no X stored, control falls into the insert
                // branch, so an update request for an unknown name creates a new rule.
                if (insert && op != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (op != null)
                {
                    // All rule types share one name space. A same-named record of another subclass
                    // is rejected here instead of being overwritten with fields it does not have.
                    if (!(op is OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Update receives the subclass and base table types, a delegate that copies
                    // the SDK values onto the matched entity, and a filter on name. A result of
                    // zero or less is treated as a failed update. The name is not reassigned,
                    // because it is the match key.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable, OmegaSDKRuleTable>(ws, delegate(WellaFenContext ctx, OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable rc)
                    {
                        // AssignOmegaRuleBaseTable copies the fields common to every rule type,
                        // and the lines after it copy the fields of this type. This list must stay
                        // identical to the insert branch, or inserted and updated rules would
                        // store different values.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.TempTablespaceName = rule.TempTablespaceName;
                        rc.ExcludeSpecified = rule.ExcludeSpecified;
                        rc.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The GUID is taken from the record found before the update, so an update
                    // returns the identifier the rule already had.
                    uuid = op.uuid;
                }
                else
                {
                    // A new entity gets its name only here, in the initializer; the update branch
                    // never touches the name.
                    OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable rc = new OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable()
                    {
                        name = rule.name
                    };
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.TempTablespaceName = rule.TempTablespaceName;
                    rc.ExcludeSpecified = rule.ExcludeSpecified;
                    rc.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                    rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // A result of zero or less from Add counts as a failed insert, and no GUID is
                    // returned.
                    if (PelvatraOmegaforOracle_COPIA.Add(ws, rc, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // This is read only after Add has run, so it reflects the entity as Add left
                    // it.
                    uuid = rc.uuid;
                }

                return uuid;
            }
            finally { if (ws != null) ws.Dispose(); }
        }

        /// <summary>
        /// Saves a data-file free-space rule. This type stores only the base fields, the three
        /// thresholds and the two BreakRuleWhen flags, with no tablespace name or exclusion
        /// options.
        /// </summary>
        Guid SaveDataFileFreeSpaceRule(OmegaSDKRuleDataFileFreeSpace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid uuid;

            WellaFenContext ws = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));

            try
            {
                OmegaSDKRuleTable op;
                try
                {
                    // The lookup is by name across all rule types, exactly as in the other save
                    // methods.
                    op = ws.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // When insert is true, any existing rule with this name is an error, whatever its
                // type.
                if (insert && op != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (op != null)
                {
                    // A rule of another type under this name stops the save before any write.
                    if (!(op is OmegaSDKRuleDataFileFreeSpaceTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The predicate selects by name, the same key the lookup used. Zero or fewer
                    // affected records raises the update error.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleDataFileFreeSpaceTable, OmegaSDKRuleTable>(ws, delegate(WellaFenContext ctx, OmegaSDKRuleDataFileFreeSpaceTable rc)
                    {
                        // Keep this field list in step with the insert branch below.
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // An update returns the GUID of the record found earlier, not a new one.
                    uuid = op.uuid;
                }
                else
                {
                    OmegaSDKRuleDataFileFreeSpaceTable rc = new OmegaSDKRuleDataFileFreeSpaceTable()
                    {
                        name = rule.name
                    };
                    // The base fields are copied first, then the thresholds and flags, matching
                    // the update delegate.
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // Add is given the audit user again, so the insert is attributed the same way
                    // as an update.
                    if (PelvatraOmegaforOracle_COPIA.Add(ws, rc, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The GUID is read from the new entity after Add has returned.
                    uuid = rc.uuid;
                }

                return uuid;
            }
            finally { if (ws != null) ws.Dispose(); }
        }

        /// <summary>
        /// Saves a temporary-tablespace free-percent-by-tablespace rule. Its fields are the same as
        /// the size-by-tablespace type: thresholds, TempTablespaceName, ExcludeSpecified,
        /// SkipOfflineTablespaces and the two flags. Because the type check compares table types, a
        /// name already stored as the size-by-tablespace type cannot be saved as this type, even
        /// though the fields coincide.
        /// </summary>
        Guid SaveTemporaryTablespaceFreePCTByTableSpaceRule(OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid uuid;

            WellaFenContext ws = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));

            try
            {
                OmegaSDKRuleTable op;
                try
                {
                    op = ws.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // When insert is true, a name already in use fails here before any type check.
                if (insert && op != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (op != null)
                {
                    // Only an existing record of this exact table type can be updated.
                    if (!(op is OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The delegate runs against the matched entity typed as this subclass, so the
                    // tablespace-specific properties can be set.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable, OmegaSDKRuleTable>(ws, delegate(WellaFenContext ctx, OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable rc)
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        // These three tablespace-specific values must also be copied in the insert
                        // branch.
                        rc.TempTablespaceName = rule.TempTablespaceName;
                        rc.ExcludeSpecified = rule.ExcludeSpecified;
                        rc.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The identifier of the existing record is returned unchanged.
                    uuid = op.uuid;
                }
                else
                {
                    // This branch is reached either for insert true with an unused name, or for
                    // insert false when no rule of that name exists.
                    OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable rc = new OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable()
                    {
                        name = rule.name
                    };
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.TempTablespaceName = rule.TempTablespaceName;
                    rc.ExcludeSpecified = rule.ExcludeSpecified;
                    rc.SkipOfflineTablespaces = rule.SkipOfflineTablespaces;
                    rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // A non-positive result from Add raises the insert error.
                    if (PelvatraOmegaforOracle_COPIA.Add(ws, rc, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    uuid = rc.uuid;
                }

                return uuid;
            }
            finally { if (ws != null) ws.Dispose(); }
        }

        /// <summary>
        /// Saves a tablespace-extents-percentage rule. It holds only thresholds and flags, and
        /// follows the same lookup, duplicate check, type check and update-or-add flow.
        /// </summary>
        Guid SaveTablespaceExtentsPercentageRule(OmegaSDKRuleTablespaceExtentsPercentage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid uuid;

            WellaFenContext ws = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));

            try
            {
                OmegaSDKRuleTable op;
                try
                {
                    op = ws.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // Duplicate names are refused only when insert is true.
                if (insert && op != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (op != null)
                {
                    // A same-named rule of any other type is rejected here.
                    if (!(op is OmegaSDKRuleTablespaceExtentsPercentageTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Zero or fewer affected records from Update is reported as a failed update.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleTablespaceExtentsPercentageTable, OmegaSDKRuleTable>(ws, delegate(WellaFenContext ctx, OmegaSDKRuleTablespaceExtentsPercentageTable rc)
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The GUID comes from the record found before the update.
                    uuid = op.uuid;
                }
                else
                {
                    // The name is set only on creation and is the key later updates match on.
                    OmegaSDKRuleTablespaceExtentsPercentageTable rc = new OmegaSDKRuleTablespaceExtentsPercentageTable()
                    {
                        name = rule.name
                    };
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // A result of zero or less from Add aborts with the insert error.
                    if (PelvatraOmegaforOracle_COPIA.Add(ws, rc, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    uuid = rc.uuid;
                }

                return uuid;
            }
            finally { if (ws != null) ws.Dispose(); }
        }

        /// <summary>
        /// Saves a temporary-tablespace rule that holds thresholds and flags only. The flow matches
        /// the other methods, with this type's table class used for both the type check and the new
        /// entity.
        /// </summary>
        Guid SaveTemporaryTablespaceRule(OmegaSDKRuleTemporaryTablespace rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid uuid;

            WellaFenContext ws = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));

            try
            {
                OmegaSDKRuleTable op;
                try
                {
                    op = ws.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // When insert is true and the name already exists, the method stops here.
                if (insert && op != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (op != null)
                {
                    // The existing record must be this exact table type before any update.
                    if (!(op is OmegaSDKRuleTemporaryTablespaceTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The update matches by name and copies only the threshold and flag fields.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleTemporaryTablespaceTable, OmegaSDKRuleTable>(ws, delegate(WellaFenContext ctx, OmegaSDKRuleTemporaryTablespaceTable rc)
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // An update hands back the GUID the existing rule already had.
                    uuid = op.uuid;
                }
                else
                {
                    OmegaSDKRuleTemporaryTablespaceTable rc = new OmegaSDKRuleTemporaryTablespaceTable()
                    {
                        name = rule.name
                    };
                    // The base fields are copied before the type-specific ones, in the same order
                    // as the update delegate.
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // Add returning zero or less is treated as a failed insert.
                    if (PelvatraOmegaforOracle_COPIA.Add(ws, rc, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    uuid = rc.uuid;
                }

                return uuid;
            }
            finally { if (ws != null) ws.Dispose(); }
        }

        /// <summary>
        /// Saves a temporary-tablespace free-space-percent rule with thresholds and flags only. Its
        /// lookup, duplicate check, type check and update-or-add steps match the other methods
        /// here.
        /// </summary>
        Guid SaveTemporaryTablespaceFreeSpacePCTRule(OmegaSDKRuleTemporaryTablespaceFreeSpacePCT rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid uuid;

            WellaFenContext ws = PelvatraOmegaforOracle_COPIA.GetDbContext(GetDbAuditUser(auditUser));

            try
            {
                OmegaSDKRuleTable op;
                try
                {
                    op = ws.GetRuleByName(rule.name);
                }
                catch
                {
                    throw;
                }

                // A duplicate name is an error only when the caller asked for an insert.
                if (insert && op != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (op != null)
                {
                    // A rule of another type under this name is rejected instead of being
                    // converted.
                    if (!(op is OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The predicate on name selects the rows to change, and a non-positive count
                    // raises the update error.
                    if (PelvatraOmegaforOracle_COPIA.Update<OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable, OmegaSDKRuleTable>(ws, delegate(WellaFenContext ctx, OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable rc)
                    {
                        rc.AssignOmegaRuleBaseTable(rule);
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to update rule definition");

                    // The existing record's GUID is returned after a successful update.
                    uuid = op.uuid;
                }
                else
                {
                    OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable rc = new OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable()
                    {
                        name = rule.name
                    };
                    // The new entity is filled with the same fields the update delegate sets.
                    rc.AssignOmegaRuleBaseTable(rule);
                    rc.low = rule.low;
                    rc.medium = rule.medium;
                    rc.critical = rule.critical;
                    rc.BreakRuleWhenOracleNotAvailable = rule.BreakRuleWhenOracleNotAvailable;
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    // A non-positive result from Add raises the insert error.
                    if (PelvatraOmegaforOracle_COPIA.Add(ws, rc, GetDbAuditUser(auditUser)) <= 0)
                        throw new MyUserException("Failed to insert new rule definition");

                    // The GUID is read only once Add has completed.
                    uuid = rc.uuid;
                }

                // Both branches converge here. The finally still runs, so the context is disposed
                // after the GUID is returned.
                return uuid;
            }
            finally { if (ws != null) ws.Dispose(); }
        }
    }
}
