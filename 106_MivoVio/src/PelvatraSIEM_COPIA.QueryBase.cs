/*
 * Returns the rows of one table as an in-memory collection, with an optional filter. The first
 * overload picks the table by comparing the runtime type of T against a fixed chain of table
 * types, runs the optional filter, materializes the rows with ToList and casts the list back to
 * ICollection<T>. The second overload opens a context from GetDbContext, delegates to the first,
 * and disposes the context once the list is built. The caller names both the row type T and the
 * type TBase that the filter expression is written against.
 */
using DrareVel;
using NorveNex;
using NorveNex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MivoVio
{
    public static partial class PelvatraSIEM_COPIA
    {
        /// <summary>
        ///     Esta función devuelve una lista de objetos T en función de los parámetros recibidos
        /// </summary>
        public static ICollection<T> Query<T, TBase>(NorveNexContext context, Expression<Func<TBase, Boolean>> pr = null) where T: class
        {
            // Each branch first checks T and then converts pr with an as cast to a filter on the
            // same table type. The filter only carries over when TBase is that table type;
            // otherwise the cast yields null, and that null reaches Where. With a null pr the
            // whole table is loaded unfiltered, so an omitted filter means every row.
            if (typeof (T) == typeof (ConfigTable))
                return ((pr == null) ? context.configs.ToList() : context.configs.Where(pr as Expression<Func<ConfigTable, Boolean>>).ToList()) as ICollection<T>;
            // Once T matches, the List built for that table is cast back to ICollection<T>, so the
            // cast never yields null on a matched branch. For example,
            // Query<SIEMCompleteRuntimeTable, SIEMCompleteRuntimeTable>(ctx, r => ...) stops here
            // and returns a List<SIEMCompleteRuntimeTable> holding only the rows the filter
            // accepts.
            if (typeof (T) == typeof (SIEMCompleteRuntimeTable))
                return ((pr == null) ? context.siemcompleteruntimes.ToList() : context.siemcompleteruntimes.Where(pr as Expression<Func<SIEMCompleteRuntimeTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ArchiveRepositoryTable))
                return ((pr == null) ? context.archiverepositorys.ToList() : context.archiverepositorys.Where(pr as Expression<Func<ArchiveRepositoryTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceLogArchiveTable))
                return ((pr == null) ? context.compliancelogarchives.ToList() : context.compliancelogarchives.Where(pr as Expression<Func<ComplianceLogArchiveTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceHotfixTable))
                return ((pr == null) ? context.compliancehotfixs.ToList() : context.compliancehotfixs.Where(pr as Expression<Func<ComplianceHotfixTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceMSITable))
                return ((pr == null) ? context.compliancemsis.ToList() : context.compliancemsis.Where(pr as Expression<Func<ComplianceMSITable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceShareAccessTable))
                return ((pr == null) ? context.complianceshareaccesss.ToList() : context.complianceshareaccesss.Where(pr as Expression<Func<ComplianceShareAccessTable, Boolean>>).ToList()) as ICollection<T>;
            // Share rows are loaded together with their "sharedacls" relation by name. Include is
            // applied before Where, so the related rows come back on both the filtered and the
            // unfiltered path.
            if (typeof (T) == typeof (ComplianceShareTable))
                return ((pr == null) ? context.complianceshares.Include("sharedacls").ToList() : context.complianceshares.Include("sharedacls").Where(pr as Expression<Func<ComplianceShareTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceAccountManagementTable))
                return ((pr == null) ? context.complianceaccountmanagements.ToList() : context.complianceaccountmanagements.Where(pr as Expression<Func<ComplianceAccountManagementTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceComputerManagementTable))
                return ((pr == null) ? context.compliancecomputermanagements.ToList() : context.compliancecomputermanagements.Where(pr as Expression<Func<ComplianceComputerManagementTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceDSObjectTable))
                return ((pr == null) ? context.compliancedsobjects.ToList() : context.compliancedsobjects.Where(pr as Expression<Func<ComplianceDSObjectTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceFileSystemTable))
                return ((pr == null) ? context.compliancefilesystems.ToList() : context.compliancefilesystems.Where(pr as Expression<Func<ComplianceFileSystemTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceGroupManagementTable))
                return ((pr == null) ? context.compliancegroupmanagements.ToList() : context.compliancegroupmanagements.Where(pr as Expression<Func<ComplianceGroupManagementTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceHostSessionTable))
                return ((pr == null) ? context.compliancehostsessions.ToList() : context.compliancehostsessions.Where(pr as Expression<Func<ComplianceHostSessionTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceKerberosAuthTable))
                return ((pr == null) ? context.compliancekerberosauths.ToList() : context.compliancekerberosauths.Where(pr as Expression<Func<ComplianceKerberosAuthTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceLogonLogoffTable))
                return ((pr == null) ? context.compliancelogonlogoffs.ToList() : context.compliancelogonlogoffs.Where(pr as Expression<Func<ComplianceLogonLogoffTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceNPSOperationTable))
                return ((pr == null) ? context.compliancenpsoperations.ToList() : context.compliancenpsoperations.Where(pr as Expression<Func<ComplianceNPSOperationTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (CompliancePolicyChangeTable))
                return ((pr == null) ? context.compliancepolicychanges.ToList() : context.compliancepolicychanges.Where(pr as Expression<Func<CompliancePolicyChangeTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceProcessEventTable))
                return ((pr == null) ? context.complianceprocessevents.ToList() : context.complianceprocessevents.Where(pr as Expression<Func<ComplianceProcessEventTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceSystemEventTable))
                return ((pr == null) ? context.compliancesystemevents.ToList() : context.compliancesystemevents.Where(pr as Expression<Func<ComplianceSystemEventTable, Boolean>>).ToList()) as ICollection<T>;
            if (typeof (T) == typeof (ComplianceTaskEventTable))
                return ((pr == null) ? context.compliancetaskevents.ToList() : context.compliancetaskevents.Where(pr as Expression<Func<ComplianceTaskEventTable, Boolean>>).ToList()) as ICollection<T>;
            // Policies come back with their "policyparams" relation loaded, so callers receive
            // each policy with its parameters already attached.
            if (typeof (T) == typeof (PolicyTable))
                return ((pr == null) ? context.policys.Include("policyparams").ToList() : context.policys.Include("policyparams").Where(pr as Expression<Func<PolicyTable, Boolean>>).ToList()) as ICollection<T>;
            // Performance values are loaded together with their "perfdayvalues" relation, the same
            // way as shares and policies.
            if (typeof (T) == typeof (PerfValueTable))
                return ((pr == null) ? context.perfvalues.Include("perfdayvalues").ToList() : context.perfvalues.Include("perfdayvalues").Where(pr as Expression<Func<PerfValueTable, Boolean>>).ToList()) as ICollection<T>;
            // The branch chain ends here, and each table type is tested once. Because the types in
            // the chain are all distinct, their order does not change which branch runs.
            if (typeof (T) == typeof (WaterMarkTable))
                return ((pr == null) ? context.watermarks.ToList() : context.watermarks.Where(pr as Expression<Func<WaterMarkTable, Boolean>>).ToList())  as ICollection<T>;
            
            // Any T outside the chain reaches this line, including a valid class that simply has
            // no branch. The method throws here instead of returning null or an empty collection,
            // and the message carries the unmatched type.
            throw new MyUserException("Unknown object type: {0}", typeof (T));
        }

        /// <summary>
        /// The overload for callers that hold no context accepts the same optional filter and the
        /// same T and TBase pairing rules as the first overload.
        /// </summary>
        public static ICollection<T> Query<T, TBase>(Expression<Func<TBase, Boolean>> pr = null) where T: class
        {
            // Disposing the context is safe for the returned data because every branch calls
            // ToList before returning, so the rows are already in memory when the using block
            // ends.
            using (var context = GetDbContext())
                return Query<T, TBase>(context, pr);
        }
    }
}
