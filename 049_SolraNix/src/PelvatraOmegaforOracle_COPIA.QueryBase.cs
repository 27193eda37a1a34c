/*
 * Returns rows from the context's omegasdkrules set, narrowed to a requested rule type T and
 * optionally filtered by a predicate written against either T or OmegaSDKRuleTable. A first check
 * handles types derived from OmegaSDKRuleTable when a predicate is supplied, applying it after or
 * before OfType narrowing depending on which expression type it casts to. Otherwise control walks
 * a chain of exact type comparisons, one branch per listed rule type, each returning every row of
 * that type or the rows matching the predicate. A type that matches nothing ends in
 * MyUserException. Every branch that returns runs the query at once with ToList, so the rows are
 * read before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using DrareVel;
using RalriTor;
using WellaFen;

using WellaFen.Models;
namespace SolraNix
{
	public static partial class PelvatraOmegaforOracle_COPIA
	{
		/// <summary>
		/// TBase has no constraint, so the predicate's parameter type is checked only at run time
		/// through the as-casts below; a wrong type gives null there rather than a compile error.
		/// The context belongs to the caller and is neither created nor disposed here. A null
		/// predicate means no filter at all.
		/// </summary>
		public static ICollection<T> Query<T, TBase>(WellaFenContext context, Expression<Func<TBase, bool>> pr = null) where T : class
        {
			// Generic path for filtered queries on derived types. The base type is excluded so
			// that it reaches its own branch below. IsAssignableFrom accepts any type derived from
			// OmegaSDKRuleTable, whether or not it has a branch in the chain, so an unlisted
			// derived type can still be queried this way. A null predicate skips the block and
			// leaves everything to the chain.
			if (pr != null && typeof(T) != typeof(OmegaSDKRuleTable) && typeof(OmegaSDKRuleTable).IsAssignableFrom(typeof(T)))
			{
				// This cast succeeds when TBase is T, as in Query<OmegaSDKRuleSessionCountTable,
				// OmegaSDKRuleSessionCountTable>(ctx, r => ...). Expression<TDelegate> is a class
				// and is not variant, so a predicate typed on OmegaSDKRuleTable gives null here
				// and falls to the next cast.
				var prSub = pr as Expression<Func<T, bool>>;
				if (prSub != null)
				{
					// Narrows first and filters second, because the predicate can read members
					// that only T has and needs elements of type T. The resulting List<T> converts
					// to ICollection<T> without any cast.
					return context.omegasdkrules.OfType<T>().Where(prSub).ToList();
				}
				// This cast succeeds when TBase is OmegaSDKRuleTable, as in
				// Query<OmegaSDKRuleSessionCountTable, OmegaSDKRuleTable>(ctx, r => ...), where
				// the filter reads only members declared on the base type.
				var prBase = pr as Expression<Func<OmegaSDKRuleTable, bool>>;
				if (prBase != null)
				{
					// Filters on base-type members across the whole set, then keeps only rows of
					// type T or of types derived from T. If neither cast matched, because TBase is
					// some third type, control drops out of this block into the exact-type chain
					// below.
					return context.omegasdkrules.Where(prBase).OfType<T>().ToList();
				}
			}
			// From here on each test compares T by exact equality, so at most one branch matches.
			// A type derived from a listed type matches none of them and ends in the exception at
			// the bottom.
			if (typeof(T) == typeof(OmegaSDKRuleTable))
            {
				// Reached for the base type with or without a predicate, because the first block
				// excludes OmegaSDKRuleTable.
				if (pr == null)
                {
					// Every row of the set comes back, of whatever derived type, typed as
					// OmegaSDKRuleTable. The as-cast succeeds here because T is exactly that type.
					return context.omegasdkrules.ToList() as ICollection<T>;
                }
				else
                {
					// A predicate typed on any TBase other than OmegaSDKRuleTable casts to null
					// here, and Queryable.Where rejects a null predicate with
					// ArgumentNullException.
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					// Filtering is translated into the database query rather than run in memory.
					// No match gives an empty list, not null, because ToList always creates a
					// list.
					return context.omegasdkrules.Where(prT).ToList() as ICollection<T>;
                }
            }
			else if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
			{
				// For a T derived from OmegaSDKRuleTable, a non-null predicate arrives here only
				// when neither cast in the first block matched. That block has already returned
				// for predicates typed on T or on the base type.
				if (pr == null)
				{
					// OfType narrows the base set to this rule type, so the list holds that type
					// and converts to ICollection<T> because T is the same type. For example,
					// Query<OmegaSDKRuleServiceTable, OmegaSDKRuleServiceTable>(ctx) skips the
					// first block, fails the base test, and returns only service rules here.
					return context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().ToList() as ICollection<T>;
				}
				else
				{
					// This uses the same base-typed cast as the base branch. A predicate typed on
					// anything else yields null here.
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRulePerfTable))
			{
				if (pr == null)
				{
					// OfType keeps rows whose runtime type is OmegaSDKRulePerfTable or derives
					// from it, so subtypes of this rule type appear in the result as well.
					return context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRulePSTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleDataFileTable))
			{
				// Trace for Query<OmegaSDKRuleDataFileTable, OmegaSDKRuleDataFileTable>(ctx,
				// null): the null predicate skips the first block, then the base, service, perf
				// and PS tests each fail, and this test matches.
				if (pr == null)
				{
					// An empty table still gives a non-null empty list, so callers can iterate the
					// result without checking for null when a branch matches.
					return context.omegasdkrules.OfType<OmegaSDKRuleDataFileTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleDataFileTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleDataFileSizeByFileNameTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleDataFileSizeByFileNameTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleDataFileSizeByFileNameTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleDataFileSizeByTablespaceTable))
			{
				// The tablespace-size branches are independent exact matches, so a query for one
				// never includes rows of a sibling type unless that row's type derives from the
				// requested one.
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleDataFileSizeByTablespaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleDataFileSizeByTablespaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleDataFileFreeSpaceTable))
			{
				// Each pair of branches repeats the same shape: the null predicate returns
				// everything of the type, and a non-null predicate is filtered with the base-typed
				// cast.
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleDataFileFreeSpaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleDataFileFreeSpaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleTablespaceExtentsPercentageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleTablespaceExtentsPercentageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleTablespaceExtentsPercentageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleTemporaryTablespaceTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceSizeByTablespaceTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceSizeByTablespaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceSizeByTablespaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceFreePCTTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceFreePCTTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceFreePCTTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleTablespaceOfflineTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleTablespaceOfflineTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleTablespaceOfflineTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleTableLogFileSizeTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleTableLogFileSizeTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleTableLogFileSizeTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRulePartitionTableFreeSpaceTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRulePartitionTableFreeSpaceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRulePartitionTableFreeSpaceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleOracleQueryTable))
			{
				// Query<OmegaSDKRuleOracleQueryTable, OmegaSDKRuleTable>(ctx, r => ...) never gets
				// this far, because the first block has already served it through the base-typed
				// cast followed by OfType.
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleOracleQueryTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleOracleQueryTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleParseCPUUsageTable))
			{
				// A branch in this chain is what makes a type queryable with a null predicate.
				// Without its branch, a call such as Query<OmegaSDKRuleParseCPUUsageTable,
				// OmegaSDKRuleParseCPUUsageTable>(ctx) would end in the exception.
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleParseCPUUsageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleParseCPUUsageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleExcessiveCPUUsageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleExcessiveCPUUsageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleExcessiveCPUUsageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleRecursiveCPUUsageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleRecursiveCPUUsageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleRecursiveCPUUsageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleMemoryUsageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleMemoryUsageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleMemoryUsageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleBufferNowaitRatioTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleBufferNowaitRatioTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleBufferNowaitRatioTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleRedoNowaitRatioTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleRedoNowaitRatioTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleRedoNowaitRatioTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleSoftParseRatioTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleSoftParseRatioTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleSoftParseRatioTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRulePhysicalReadsTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRulePhysicalReadsTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRulePhysicalReadsTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleBusyServerTable))
			{
				if (pr == null)
				{
					// Rows are read through the context passed in, so its change tracking and
					// lifetime decide whether these objects stay attached after the call.
					return context.omegasdkrules.OfType<OmegaSDKRuleBusyServerTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleBusyServerTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleAvailableProcessPercentageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleAvailableProcessPercentageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleAvailableProcessPercentageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleExcessiveExecutionTimeTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleExcessiveExecutionTimeTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleExcessiveExecutionTimeTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleExcessiveQueryParseTimeTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleExcessiveQueryParseTimeTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleExcessiveQueryParseTimeTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleBufferCacheUsageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleBufferCacheUsageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleBufferCacheUsageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleLibraryCacheUsageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleLibraryCacheUsageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleLibraryCacheUsageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleDictionaryCacheUsageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleDictionaryCacheUsageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleDictionaryCacheUsageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleLongSessionUsageTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleLongSessionUsageTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleLongSessionUsageTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleSessionCountTable))
			{
				// Trace for Query<OmegaSDKRuleSessionCountTable,
				// OmegaSDKRuleSessionCountTable>(ctx) with no predicate: every earlier exact test
				// fails, this one matches, and only session-count rules are listed.
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleSessionCountTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleSessionCountTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaDBBufferTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaDBBufferTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaDBBufferTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaRedoBufferTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaRedoBufferTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaRedoBufferTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaVariableTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaVariableTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaVariableTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleParallelProcessingTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleParallelProcessingTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleParallelProcessingTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleBadFileCountTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleBadFileCountTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleBadFileCountTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleDatabaseModeTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleDatabaseModeTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleDatabaseModeTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleLogonTriggerStatusTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleLogonTriggerStatusTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleLogonTriggerStatusTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleObjectNameTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleObjectNameTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleObjectNameTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleBackupCrashedTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleBackupCrashedTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleBackupCrashedTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleOwnerCountTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleOwnerCountTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleOwnerCountTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleBackupPendingTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleBackupPendingTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleBackupPendingTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleTableCountTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleTableCountTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleTableCountTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleProcessCountTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleProcessCountTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleProcessCountTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleDatafileOfflineTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleDatafileOfflineTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleDatafileOfflineTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleSortToDiskRatioTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleSortToDiskRatioTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleSortToDiskRatioTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleControlFileCountTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleControlFileCountTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleControlFileCountTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleActivityTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleActivityTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleActivityTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleBlockedSessionTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleBlockedSessionTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleBlockedSessionTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleLongestBlockedSessionTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleLongestBlockedSessionTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleLongestBlockedSessionTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleSequenceTable))
			{
				// A newly added rule type needs its own branch in this chain to be listed without
				// a predicate. With a predicate typed on it or on the base type, the first block
				// already serves it.
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleSequenceTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleSequenceTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else if (typeof(T) == typeof(OmegaSDKRuleOracleLogonTable))
			{
				if (pr == null)
				{
					return context.omegasdkrules.OfType<OmegaSDKRuleOracleLogonTable>().ToList() as ICollection<T>;
				}
				else
				{
					var prT = pr as Expression<Func<OmegaSDKRuleTable, bool>>;

					return context.omegasdkrules.OfType<OmegaSDKRuleOracleLogonTable>().Where(prT).ToList() as ICollection<T>;
				}
			}
			else
			{
                // Reached when T is unrelated to OmegaSDKRuleTable, when T is derived but unlisted
                // and the predicate is null, or when the predicate matched neither cast and T has
                // no branch. The message carries the type name so the failing call can be
                // identified.
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
        }
    }
}
