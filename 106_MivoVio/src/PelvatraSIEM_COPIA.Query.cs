/*
 * Loads entity rows from the database context into a materialized collection, choosing the entity
 * set by the requested element type and optionally filtering with a predicate from the caller. The
 * overload that takes a context holds all the dispatch logic: each branch compares T to one entity
 * type, reads the matching set, adds eager loading for three of the types, and returns a list. The
 * overload without a context obtains one of its own, delegates to the first, and disposes the
 * context once the list has been built. A type outside the listed ones gets an exception, not an
 * empty result.
 */
#region Using directives

using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using DrareVel;
using NorveNex.Models;

#endregion

namespace MivoVio
{
    public static partial class PelvatraSIEM_COPIA
    {
        /// <summary>
        /// Dispatch uses exact type equality, so T must be one of the listed entity classes itself;
        /// a subclass of ConfigTable, for example, fails every check and reaches the throw at the
        /// end. A null predicate means no filter, and the whole set is loaded. The caller keeps
        /// ownership of the context, which is not disposed here. Because ToList runs in every
        /// branch, the query executes immediately and the returned collection no longer needs the
        /// query to stay open.
        /// </summary>
        public static ICollection<T> Query<T>(NorveNex.NorveNexContext context, Expression<System.Func<T, bool>> pr = null) where T : class
        {

            #region CORE

            // Every branch follows the same three steps. Adding a new entity type means copying
            // one block with its own set, placed before the final throw.
            if (typeof(T) == typeof(ConfigTable))
            {
                // With no predicate every row of the set is read, so Query<ConfigTable>(ctx)
                // returns all config rows.
                if (pr == null) return context.configs.ToList() as ICollection<T>;
                // Inside this branch T is ConfigTable, so the as conversion to the concrete
                // expression type always succeeds. It is needed only because the compiler cannot
                // see that T and ConfigTable are the same type.
                Expression<System.Func<ConfigTable, bool>> pr_ = pr as Expression<System.Func<ConfigTable, bool>>;
                // Where receives an expression tree, not a compiled delegate, so the filter
                // becomes part of the database query instead of being applied after loading. The
                // List of ConfigTable converts to ICollection of T for the same reason the
                // predicate conversion succeeds.
                return context.configs.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(SIEMCompleteRuntimeTable))
            {
                if (pr == null) return context.siemcompleteruntimes.ToList() as ICollection<T>;
                Expression<System.Func<SIEMCompleteRuntimeTable, bool>> pr_ = pr as Expression<System.Func<SIEMCompleteRuntimeTable, bool>>;
                return context.siemcompleteruntimes.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ArchiveRepositoryTable))
            {
                if (pr == null) return context.archiverepositorys.ToList() as ICollection<T>;
                Expression<System.Func<ArchiveRepositoryTable, bool>> pr_ = pr as Expression<System.Func<ArchiveRepositoryTable, bool>>;
                return context.archiverepositorys.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceLogArchiveTable))
            {
                if (pr == null) return context.compliancelogarchives.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceLogArchiveTable, bool>> pr_ = pr as Expression<System.Func<ComplianceLogArchiveTable, bool>>;
                return context.compliancelogarchives.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceHotfixTable))
            {
                if (pr == null) return context.compliancehotfixs.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceHotfixTable, bool>> pr_ = pr as Expression<System.Func<ComplianceHotfixTable, bool>>;
                return context.compliancehotfixs.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceMSITable))
            {
                if (pr == null) return context.compliancemsis.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceMSITable, bool>> pr_ = pr as Expression<System.Func<ComplianceMSITable, bool>>;
                return context.compliancemsis.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceShareAccessTable))
            {
                if (pr == null) return context.complianceshareaccesss.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceShareAccessTable, bool>> pr_ = pr as Expression<System.Func<ComplianceShareAccessTable, bool>>;
                return context.complianceshareaccesss.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceShareTable))
            {
                // Include eager-loads the sharedacls navigation in the same query, so shares come
                // back with their related sharedacls entries already filled. The filtered path
                // below keeps the same Include, so both paths return equally complete objects.
                if (pr == null) return context.complianceshares.Include("sharedacls").ToList() as ICollection<T>;
                Expression<System.Func<ComplianceShareTable, bool>> pr_ = pr as Expression<System.Func<ComplianceShareTable, bool>>;
                return context.complianceshares.Include("sharedacls").Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceAccountManagementTable))
            {
                if (pr == null) return context.complianceaccountmanagements.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceAccountManagementTable, bool>> pr_ = pr as Expression<System.Func<ComplianceAccountManagementTable, bool>>;
                return context.complianceaccountmanagements.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceComputerManagementTable))
            {
                if (pr == null) return context.compliancecomputermanagements.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceComputerManagementTable, bool>> pr_ = pr as Expression<System.Func<ComplianceComputerManagementTable, bool>>;
                return context.compliancecomputermanagements.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceDSObjectTable))
            {
                if (pr == null) return context.compliancedsobjects.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceDSObjectTable, bool>> pr_ = pr as Expression<System.Func<ComplianceDSObjectTable, bool>>;
                return context.compliancedsobjects.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceFileSystemTable))
            {
                if (pr == null) return context.compliancefilesystems.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceFileSystemTable, bool>> pr_ = pr as Expression<System.Func<ComplianceFileSystemTable, bool>>;
                return context.compliancefilesystems.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceGroupManagementTable))
            {
                if (pr == null) return context.compliancegroupmanagements.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceGroupManagementTable, bool>> pr_ = pr as Expression<System.Func<ComplianceGroupManagementTable, bool>>;
                return context.compliancegroupmanagements.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceHostSessionTable))
            {
                if (pr == null) return context.compliancehostsessions.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceHostSessionTable, bool>> pr_ = pr as Expression<System.Func<ComplianceHostSessionTable, bool>>;
                return context.compliancehostsessions.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceKerberosAuthTable))
            {
                if (pr == null) return context.compliancekerberosauths.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceKerberosAuthTable, bool>> pr_ = pr as Expression<System.Func<ComplianceKerberosAuthTable, bool>>;
                return context.compliancekerberosauths.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceLogonLogoffTable))
            {
                if (pr == null) return context.compliancelogonlogoffs.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceLogonLogoffTable, bool>> pr_ = pr as Expression<System.Func<ComplianceLogonLogoffTable, bool>>;
                return context.compliancelogonlogoffs.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceNPSOperationTable))
            {
                if (pr == null) return context.compliancenpsoperations.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceNPSOperationTable, bool>> pr_ = pr as Expression<System.Func<ComplianceNPSOperationTable, bool>>;
                return context.compliancenpsoperations.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(CompliancePolicyChangeTable))
            {
                if (pr == null) return context.compliancepolicychanges.ToList() as ICollection<T>;
                Expression<System.Func<CompliancePolicyChangeTable, bool>> pr_ = pr as Expression<System.Func<CompliancePolicyChangeTable, bool>>;
                return context.compliancepolicychanges.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceProcessEventTable))
            {
                if (pr == null) return context.complianceprocessevents.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceProcessEventTable, bool>> pr_ = pr as Expression<System.Func<ComplianceProcessEventTable, bool>>;
                return context.complianceprocessevents.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceSystemEventTable))
            {
                if (pr == null) return context.compliancesystemevents.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceSystemEventTable, bool>> pr_ = pr as Expression<System.Func<ComplianceSystemEventTable, bool>>;
                return context.compliancesystemevents.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(ComplianceTaskEventTable))
            {
                if (pr == null) return context.compliancetaskevents.ToList() as ICollection<T>;
                Expression<System.Func<ComplianceTaskEventTable, bool>> pr_ = pr as Expression<System.Func<ComplianceTaskEventTable, bool>>;
                return context.compliancetaskevents.Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PolicyTable))
            {
                // The policyparams navigation is loaded together with each policy on both the
                // unfiltered and the filtered path. The share and perf-value branches do the same,
                // and every other branch loads only the main rows.
                if (pr == null) return context.policys.Include("policyparams").ToList() as ICollection<T>;
                Expression<System.Func<PolicyTable, bool>> pr_ = pr as Expression<System.Func<PolicyTable, bool>>;
                return context.policys.Include("policyparams").Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(PerfValueTable))
            {
                // The perfdayvalues navigation is pulled in alongside each PerfValueTable row.
                // This matters for callers of the overload below, because its context is already
                // disposed when they receive the list.
                if (pr == null) return context.perfvalues.Include("perfdayvalues").ToList() as ICollection<T>;
                Expression<System.Func<PerfValueTable, bool>> pr_ = pr as Expression<System.Func<PerfValueTable, bool>>;
                return context.perfvalues.Include("perfdayvalues").Where(pr_).ToList() as ICollection<T>;
            }

            if (typeof(T) == typeof(WaterMarkTable))
            {
                if (pr == null) return context.watermarks.ToList() as ICollection<T>;
                Expression<System.Func<WaterMarkTable, bool>> pr_ = pr as Expression<System.Func<WaterMarkTable, bool>>;
                return context.watermarks.Where(pr_).ToList() as ICollection<T>;
            }

            // Reached for any T not matched above. For example, Query<string>(ctx) throws here,
            // with the type passed as the argument for the {0} placeholder in the message.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
            #endregion
        }

        /// <summary>
        /// Convenience overload for callers that have no context. The predicate is forwarded
        /// unchanged, so a null predicate still means every row.
        /// </summary>
        public static ICollection<T> Query<T>(Expression<System.Func<T, bool>> pr = null) where T : class
        {
            // GetDbContext(null) supplies the context. The using block disposes it on a normal
            // return and also when an exception escapes, including the unknown-type exception.
            using (var dbContext = GetDbContext(null))
            {
                // ToList has fully built the list before the using block ends, so the returned
                // items are usable after disposal. Only the navigations named in Include are
                // certain to be loaded.
                return Query(dbContext, pr);
            }
        }
    }
}
