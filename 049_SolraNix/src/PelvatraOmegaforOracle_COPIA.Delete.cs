/*
 * Deletes entities from the context's omegasdkrules set that match a caller-supplied predicate,
 * choosing how to narrow the set by comparing typeof(T) against a fixed list of rule classes. For
 * OmegaSDKRuleTable itself the whole set is filtered; for every other listed class the set is
 * first narrowed with OfType, then the predicate, always typed against OmegaSDKRuleTable, is
 * applied. Matching rows are loaded, marked Deleted one by one, and written by a single
 * SaveChanges on the caller's context, whose result is returned. A T missing from the list reaches
 * the throw without any query being run.
 */
using System;
using System.Linq;
using RalriTor;
using WellaFen;
using WellaFenContext = WellaFen.WellaFenContext;
using WellaFen.Models;
using GarroLia;
using System.Linq.Expressions;
using FenroTro;
using System.Data.Entity;
using log4net;
using DrareVel;
using System.Data.Entity.Infrastructure;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        /// <summary>
        /// T only selects the branch; TBase is the predicate's declared element type and must be
        /// exactly OmegaSDKRuleTable, because every branch reuses pr through an as-cast to that
        /// type. The context belongs to the caller and is not disposed here. Its SaveChanges
        /// commits anything else already pending in it, so the returned count can include those
        /// entries.
        /// </summary>
        public static int Delete<T,TBase>(WellaFenContext context, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null)
            where T : class
            where TBase : class
        {
            // Exact type comparison: a class derived from OmegaSDKRuleTable that is not listed
            // below fails every test and reaches the throw, even though its rows live in the same
            // set.
            if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
                // The cast succeeds only when TBase is exactly OmegaSDKRuleTable; otherwise pr2 is
                // null and Queryable.Where throws ArgumentNullException before any row is touched.
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // No OfType here, so the predicate runs over the whole set and can delete rows of
                // every subclass, not only base-class rows. ToList loads the matches first, so
                // their tracked state changes only after the query has finished reading.
                foreach (var t in context.omegasdkrules.Where(pr2).ToList())
                {
                    // Marking a tracked entity Deleted only queues a DELETE for its key; nothing
                    // reaches the database until SaveChanges.
                    context.Entry(t).State = EntityState.Deleted;
                }
                // SaveChanges writes every pending change in the caller's context, not only these
                // deletions, and returns the number of entries written; with no matches and
                // nothing else pending it returns 0.
                return context.SaveChanges();
            }
            // From here on, each branch narrows the set with OfType before filtering, and OfType
            // also keeps rows of classes derived from the requested one.
            if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                // OfType yields a subclass-typed query, but IQueryable is covariant, so Where
                // binds to the base-typed pr2 and the loop variable stays typed as
                // OmegaSDKRuleTable.
                foreach (var t in context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                // Example: if 4 service rows exist and pr matches 2 of them, two entries are
                // marked Deleted and, with no other pending changes, this returns 2.
                return context.SaveChanges();
            }
            // Perf branch: same load, mark and save sequence; only rows whose runtime type is
            // OmegaSDKRulePerfTable or derives from it are candidates for pr.
            if (typeof(T) == typeof(OmegaSDKRulePerfTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // Each branch returns, so at most one SaveChanges runs per call; the order of these
            // tests does not matter, because T can equal only one listed type.
            if (typeof(T) == typeof(OmegaSDKRulePSTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            
            // The qualified name points into the WellaFen.Models namespace already imported above;
            // from this branch on, every listed class is written that way.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleDataFileTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleDataFileTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleDataFileSizeByFileNameTable rows that fail pr are neither loaded nor
            // marked, so a predicate that is always false deletes nothing from this set.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleDataFileSizeByFileNameTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleDataFileSizeByFileNameTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // For OmegaSDKRuleDataFileSizeByTablespaceTable the provider translates OfType and pr
            // together into one SELECT, and the deletes follow as separate statements inside
            // SaveChanges.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleDataFileSizeByTablespaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleDataFileSizeByTablespaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // When T is OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable, matching rows are
            // loaded as full entities before deletion, so memory use grows with the number of
            // matches.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleDataFileFreeSpaceTable: pr is applied to an IQueryable, so it must be
            // translatable by the provider; a predicate that calls arbitrary .NET methods fails
            // when ToList runs.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleDataFileFreeSpaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleDataFileFreeSpaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // Exact match on OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable; a T that
            // merely derives from it is not routed here and ends at the throw.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleTablespaceExtentsPercentageTable rows are read through the same
            // omegasdkrules set as every other branch, so all these types share one DbSet and one
            // predicate shape.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleTablespaceExtentsPercentageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleTablespaceExtentsPercentageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // For OmegaSDKRuleTemporaryTablespaceTable, OfType also keeps rows of any class
            // derived from it, so if another listed type inherits from it, that type's matching
            // rows are deleted here too.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleTemporaryTablespaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable: entries are marked one at a time
            // but committed together by the single SaveChanges below.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleUndoTablespaceTable: if SaveChanges throws, the exception leaves this
            // method as is, because nothing in Delete catches it.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleUndoTablespaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleUndoTablespaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleUndoTablespaceSizeByTablespaceTable: the returned count comes from
            // SaveChanges, not from the loop, so it can exceed the matches when the context
            // already held other changes.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleUndoTablespaceSizeByTablespaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleUndoTablespaceSizeByTablespaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleUndoTablespaceFreePCTTable: pr2 is declared against the base class in
            // every branch, so pr is written against OmegaSDKRuleTable's members rather than this
            // subclass's.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable has its own typeof test, separate
            // from OmegaSDKRuleUndoTablespaceFreePCTTable above; T picks how the set is narrowed,
            // and pr picks the rows within it.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleTablespaceOfflineTable: an empty match list skips the loop, but
            // SaveChanges still runs and returns 0 if nothing else is pending.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleTablespaceOfflineTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleTablespaceOfflineTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleTableLogFileSizeTable: the foreach walks the materialized List, so
            // setting State inside the loop cannot disturb the enumeration.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleTableLogFileSizeTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleTableLogFileSizeTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRulePartitionTableFreeSpaceTable: once SaveChanges succeeds, the deleted
            // entries are detached from the context, so the loaded objects are no longer tracked
            // afterward.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRulePartitionTableFreeSpaceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRulePartitionTableFreeSpaceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // A caller who wants every row of this branch's type passes a predicate that always
            // returns true; base-class rows and other subclasses stay untouched because of OfType.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleOracleQueryTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleOracleQueryTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleParseCPUUsageTable: if TBase was anything but OmegaSDKRuleTable, the
            // null pr2 fails here inside Where, not at the cast.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleParseCPUUsageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleParseCPUUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleExcessiveCPUUsageTable: the list holds entities typed as
            // OmegaSDKRuleTable, but Entry works on each object's runtime type, so the delete
            // targets the subclass's mapping.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleExcessiveCPUUsageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleExcessiveCPUUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleRecursiveCPUUsageTable: T is only inspected with typeof and never
            // instantiated, so the class constraint is the only requirement the compiler enforces
            // on it.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleRecursiveCPUUsageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleRecursiveCPUUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleMemoryUsageTable, worked case: 10 rows of this type and pr keeps 3,
            // giving three Deleted entries and one SaveChanges, which returns 3 on an otherwise
            // unchanged context.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleMemoryUsageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleMemoryUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleBufferNowaitRatioTable: SaveChanges sends all these deletes in one
            // transaction, so either every delete in the batch is written or none is.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleBufferNowaitRatioTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleBufferNowaitRatioTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleRedoNowaitRatioTable: the query and the delete are separate round trips,
            // so a matching row inserted between them is not deleted.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleRedoNowaitRatioTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleRedoNowaitRatioTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleSoftParseRatioTable: adding a new rule class means adding another block
            // like this one before the throw, or Delete rejects that type.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleSoftParseRatioTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleSoftParseRatioTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRulePhysicalReadsTable: the as-cast sits inside each branch, so it is
            // evaluated only after the type test has passed.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRulePhysicalReadsTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRulePhysicalReadsTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleBusyServerTable: the caller keeps the context alive afterward, since
            // Delete does not dispose it, unlike the Add overload that creates its own.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleBusyServerTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleBusyServerTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleAvailableProcessPercentageTable: rows matched here are loaded with all
            // their mapped columns, because ToList materializes full entities rather than keys.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleAvailableProcessPercentageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleAvailableProcessPercentageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleExcessiveExecutionTimeTable: the typeof tests run in order on every call
            // until one matches, so types listed later pass through every earlier test first.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleExcessiveExecutionTimeTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleExcessiveExecutionTimeTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleExcessiveQueryParseTimeTable: a predicate that is always false returns
            // an empty list, no entries change, and the result reflects only other pending
            // changes.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleExcessiveQueryParseTimeTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleExcessiveQueryParseTimeTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleBufferCacheUsageTable: T and TBase are independent, so
            // Delete<OmegaSDKRuleBufferCacheUsageTable, OmegaSDKRuleTable> is the form of call
            // that reaches this branch and passes the cast.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleBufferCacheUsageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleBufferCacheUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleLibraryCacheUsageTable: entities the context already tracks are returned
            // by ToList as the same instances, so any pending edits on them are replaced by the
            // delete.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleLibraryCacheUsageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleLibraryCacheUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleDictionaryCacheUsageTable: each branch repeats the same four steps,
            // cast, filter, mark and save, and only the OfType argument changes.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleDictionaryCacheUsageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleDictionaryCacheUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleLongSessionUsageTable: the database evaluates pr, so string comparisons
            // follow the column's collation, not .NET string rules.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleLongSessionUsageTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleLongSessionUsageTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleSessionCountTable: the change tracker gains one entry per match until
            // SaveChanges, so very large match sets cost memory and time.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleSessionCountTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleSessionCountTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleSystemGlobalAreaDBBufferTable: when T is this type, OfType excludes rows
            // of the sibling SystemGlobalArea classes below, even if pr would match them.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleSystemGlobalAreaRedoBufferTable: a distinct typeof test; only a T of
            // exactly this class reaches this OfType filter.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleSystemGlobalAreaVariableTable: the SaveChanges call in this branch
            // produces the return value, since the loop itself counts nothing.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleParallelProcessingTable: variables that pr closes over are read when
            // ToList executes the query, not when pr was built.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleParallelProcessingTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleParallelProcessingTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleBadFileCountTable: when nothing else is pending, SaveChanges' count of
            // written entries equals the number of rows marked here.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleBadFileCountTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleBadFileCountTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleDatabaseModeTable: the base branch at the top has no OfType, so a call
            // with T = OmegaSDKRuleTable and the same pr would also delete these rows.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleDatabaseModeTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleDatabaseModeTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleLogonTriggerStatusTable: a null context throws NullReferenceException at
            // the first access to context.omegasdkrules in whichever branch matched.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleObjectNameTable: filtering happens in the database, so only rows that
            // pass both OfType and pr are transferred and marked.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleObjectNameTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleObjectNameTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleBackupCrashedTable: if another process already deleted a matched row,
            // SaveChanges throws a concurrency exception, because EF expects one affected row per
            // delete.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleBackupCrashedTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleBackupCrashedTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleOwnerCountTable: the generic arguments are fixed at the call site, so
            // the caller's code chooses the branch, not the data.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleOwnerCountTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleOwnerCountTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleBackupPendingTable: rows that match pr but belong to other subclasses
            // are left alone here; clearing them takes another call with their own T.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleBackupPendingTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleBackupPendingTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleTableCountTable: the load, mark and save cycle uses synchronous calls,
            // so the caller blocks until SaveChanges returns.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleTableCountTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleTableCountTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleProcessCountTable: the matches are fetched with change tracking, which
            // lets Entry(t) find each one without attaching it first.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleProcessCountTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleProcessCountTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleDatafileOfflineTable is spelled with a lowercase f, unlike the
            // OmegaSDKRuleDataFile types above; it is its own class and needs its own branch.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleDatafileOfflineTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleDatafileOfflineTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleSortToDiskRatioTable: rows first become Deleted entries only in memory,
            // and the database sees them only in the SaveChanges two lines below.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleSortToDiskRatioTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleSortToDiskRatioTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleControlFileCountTable: one predicate instance can be reused across calls
            // with different T, because it is typed only against the base class.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleControlFileCountTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleControlFileCountTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleActivityTable: the context returns one tracked instance per key, so no
            // entity appears twice in the list or is marked twice.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleActivityTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleActivityTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleBlockedSessionTable: if OmegaSDKRuleLongestBlockedSessionTable below
            // derives from it, its rows also pass OfType here; the model classes set that
            // relation, not this method.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleBlockedSessionTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleBlockedSessionTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleLongestBlockedSessionTable: a separate exact-type test, so T must name
            // this class to reach it.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleLongestBlockedSessionTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleLongestBlockedSessionTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // OmegaSDKRuleSequenceTable: same four steps, and the returned integer passes straight
            // through from SaveChanges.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleSequenceTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleSequenceTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            // Last branch in the list: if this test also fails, no query has run and no entry has
            // been marked.
            if (typeof(T) == typeof(WellaFen.Models.OmegaSDKRuleOracleLogonTable))
            {
                Expression<Func<OmegaSDKRuleTable, bool>> pr2 = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
                foreach (var t in context.omegasdkrules.OfType<WellaFen.Models.OmegaSDKRuleOracleLogonTable>().Where(pr2).ToList())
                {
                    context.Entry(t).State = EntityState.Deleted;
                }
                return context.SaveChanges();
            }
            
            
            // MyUserException receives the format string and the Type; when it is thrown, the
            // caller's context holds no new Deleted entries from this call.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
    }
}
