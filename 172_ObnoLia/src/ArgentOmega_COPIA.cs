/*
 * Loads rows of one entity type from a TorsaTor context. The caller picks the table through the
 * generic argument T and may pass a filter. The method compares typeof(T) with a fixed list of
 * table types and reads from the matching DbSet. For some types it also eager-loads child
 * collections with Include, applies the optional filter, and runs the query at once with ToList.
 * Each branch re-types the predicate to its concrete table type and casts the list back to
 * ICollection<T>. Any type not on the list raises MyUserException. The caller supplies the context
 * and owns its lifetime.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using DrareVel;
using TorsaTor;
using TorsaTor.Models;


namespace ObnoLia
{
    public static partial class PelvatraOmega_COPIA
    {

        /// <summary>
        /// T must be exactly one of the types tested below, because matching uses Type equality and
        /// not assignability. A subclass of a listed table falls through to the exception. With pr
        /// null, no filter is applied and the whole table is read. Otherwise only rows satisfying
        /// pr come back. In both cases the result is already materialized, so the query has run by
        /// the time the method returns.
        /// </summary>
        public static ICollection<T> Query<T>(TorsaTorContext context, Expression<Func<T, bool>> pr = null) where T : class
        {
            // Because the branches test distinct types, their order does not change the result.
            // Here each licence row is loaded together with its product collection in the same
            // query.
            if (typeof (T) == typeof (OmegaLicenseTable))
            {
                // The null case is handled on its own, since Queryable.Where throws
                // ArgumentNullException when given a null predicate.
                if (pr == null)
                    return context.omegalicenses.Include(t => t.omegalicenseproducts).ToList() as ICollection<T>;
                // This cast cannot produce null. Inside this branch T is OmegaLicenseTable, so pr
                // already has exactly this type. The cast only re-types the variable so that it
                // fits the DbSet's Where overload.
                var pr1 = pr as Expression<Func<OmegaLicenseTable, bool>>;
                // Include is applied before Where. The filter stays an expression tree, so Entity
                // Framework translates it into the database query and does not filter in memory. A
                // predicate that uses members EF cannot translate fails when ToList runs.
                return context.omegalicenses.Include(t => t.omegalicenseproducts).Where(pr1).ToList() as ICollection<T>;
            }

            // Branches without Include, like this one, return the table's rows only. Their child
            // collections are not eager-loaded by this method.
            if (typeof (T) == typeof (OmegaSLAStatusTable))
            {
                if (pr == null) return context.omegaslastatuss.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaSLAStatusTable, bool>>;
                return context.omegaslastatuss.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaRuleExecutionTable))
            {
                if (pr == null) return context.omegaruleexecutions.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaRuleExecutionTable, bool>>;
                return context.omegaruleexecutions.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaExcessiveAuditFailureTable))
            {
                if (pr == null) return context.omegaexcessiveauditfailures.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaExcessiveAuditFailureTable, bool>>;
                return context.omegaexcessiveauditfailures.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaDaughterTable))
            {
                if (pr == null) return context.omegadaughters.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaDaughterTable, bool>>;
                return context.omegadaughters.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaAgentTable))
            {
                if (pr == null) return context.omegaagents.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaAgentTable, bool>>;
                return context.omegaagents.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaConfigTable))
            {
                if (pr == null) return context.omegaconfigs.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaConfigTable, bool>>;
                return context.omegaconfigs.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaTaskStateTable))
            {
                if (pr == null) return context.omegataskstates.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaTaskStateTable, bool>>;
                return context.omegataskstates.Where(pr1).ToList() as ICollection<T>;
            }

            // Watermark rows come back with their exec job collection already loaded. This holds
            // in both the unfiltered and the filtered path.
            if (typeof (T) == typeof (OmegaJobWatermarkTable))
            {
                if (pr == null) return context.omegajobwatermarks.Include(t => t.omegaexecjobs).ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaJobWatermarkTable, bool>>;
                return
                    context.omegajobwatermarks.Include(t => t.omegaexecjobs).Where(pr1).ToList() as ICollection<T>;
            }

            // Relators are read with seven child collections: rules, mgroups, alerts, escalations,
            // notifications, schedules and schedule excludes. The same Include chain is written
            // twice. Any change must be made to both copies, or filtered and unfiltered calls
            // would return differently shaped object graphs.
            if (typeof (T) == typeof (OmegaRelatorTable))
            {
                if (pr == null)
                    return
                        context.omegarelators.Include(t => t.omegarelatorrules).Include(t => t.omegarelatormgroups)
                            .Include(t => t.omegarelatoralerts).Include(t => t.omegarelatorescalations).Include(
                                t => t.omegarelatornotifications).Include(t => t.omegarelatorschedules).Include(
                                    t => t.omegarelatorscheduleexcludes).ToList() as ICollection<T>;
                // Here the filter is applied after all seven Includes. Each matching relator
                // therefore arrives with the same children as in the unfiltered path.
                var pr1 = pr as Expression<Func<OmegaRelatorTable, bool>>;
                return
                    context.omegarelators.Include(t => t.omegarelatorrules).Include(t => t.omegarelatormgroups)
                        .Include(t => t.omegarelatoralerts).Include(t => t.omegarelatorescalations).Include(
                            t => t.omegarelatornotifications).Include(t => t.omegarelatorschedules).Include(
                                t => t.omegarelatorscheduleexcludes).Where(pr1).ToList() as ICollection<T>;
            }

            // Workflows include six collections: steps, alerts, escalations, notifications,
            // schedules and schedule excludes. As with relators, the chain is duplicated across
            // the null and non-null predicate paths and must stay identical in both.
            if (typeof (T) == typeof (OmegaWorkflowTable))
            {
                if (pr == null)
                    return
                        context.omegaworkflows.Include(t => t.omegaworkflowsteps).Include(
                            t => t.omegaworkflowalerts).Include(t => t.omegaworkflowescalations).Include(
                                t => t.omegaworkflownotifications).Include(t => t.omegaworkflowschedules).Include(
                                    t => t.omegaworkflowscheduleexcludes).ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaWorkflowTable, bool>>;
                return
                    context.omegaworkflows.Include(t => t.omegaworkflowsteps).Include(
                        t => t.omegaworkflowalerts).Include(t => t.omegaworkflowescalations).Include(
                            t => t.omegaworkflownotifications).Include(t => t.omegaworkflowschedules).Include(
                                t => t.omegaworkflowscheduleexcludes).Where(pr1).ToList() as
                    ICollection<T>;
            }

            // Last-value performance rows, rule extras, baseline rules and network scans all
            // follow the plain pattern. They have no eager loading and use a direct Where on the
            // DbSet.
            if (typeof (T) == typeof (OmegaPerfLastValueTable))
            {
                if (pr == null) return context.omegaperflastvalues.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaPerfLastValueTable, bool>>;
                return context.omegaperflastvalues.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaRuleExtraTable))
            {
                if (pr == null) return context.omegaruleextras.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaRuleExtraTable, bool>>;
                return context.omegaruleextras.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaBaselineRuleTable))
            {
                if (pr == null) return context.omegabaselinerules.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaBaselineRuleTable, bool>>;
                return context.omegabaselinerules.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaNetworkScanTable))
            {
                if (pr == null) return context.omeganetworkscans.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaNetworkScanTable, bool>>;
                return context.omeganetworkscans.Where(pr1).ToList() as ICollection<T>;
            }

            // BookmarkTable is dispatched the same way as the Omega tables, even though its name
            // differs.
            if (typeof (T) == typeof (BookmarkTable))
            {
                if (pr == null) return context.bookmarks.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<BookmarkTable, bool>>;
                return context.bookmarks.Where(pr1).ToList() as ICollection<T>;
            }

            // Reports are loaded with four collections: params, nodes, perfs and columns. The
            // Include order has no effect on which rows are returned. It only lists the
            // navigations to populate.
            if (typeof (T) == typeof (OmegaReportTable))
            {
                if (pr == null)
                    return
                        context.omegareports.Include(t => t.omegareportparams).Include(
                            t => t.omegareportnodes).Include(t => t.omegareportperfs).Include(
                                t => t.omegareportcolumns).ToList() as
                        ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaReportTable, bool>>;
                return
                    context.omegareports.Include(t => t.omegareportparams).Include(
                        t => t.omegareportnodes).Include(t => t.omegareportperfs).Include(
                            t => t.omegareportcolumns).Where(pr1).ToList() as
                    ICollection<T>;
            }

            // RDL rows are returned without any related data, so callers needing children must
            // query for them separately.
            if (typeof (T) == typeof (OmegaRDLTable))
            {
                if (pr == null) return context.omegardls.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaRDLTable, bool>>;
                return context.omegardls.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (OmegaEasyAutomatorTable))
            {
                if (pr == null) return context.omegaeasyautomators.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaEasyAutomatorTable, bool>>;
                return context.omegaeasyautomators.Where(pr1).ToList() as ICollection<T>;
            }

            // Report groups come back with their item collection loaded. The filter applies to the
            // groups themselves, so every item of a matching group is returned with it.
            if (typeof (T) == typeof (OmegaReportGroupTable))
            {
                if (pr == null)
                    return
                        context.omegareportgroups.Include(t => t.omegareportgroupitems).ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaReportGroupTable, bool>>;
                return
                    context.omegareportgroups.Include(t => t.omegareportgroupitems).Where(pr1).ToList() as
                    ICollection<T>;
            }

            // Daughter events carry their keyword collection. A predicate here is evaluated
            // against the event rows. Keywords are attached to whichever events match.
            if (typeof (T) == typeof (OmegaDaughterEventTable))
            {
                if (pr == null)
                    return
                        context.omegadaughterevents.Include(t => t.omegadaughtereventkeywords).ToList() as
                        ICollection<T>;
                var pr1 = pr as Expression<Func<OmegaDaughterEventTable, bool>>;
                return
                    context.omegadaughterevents.Include(t => t.omegadaughtereventkeywords).Where(pr1).ToList() as
                    ICollection<T>;
            }

            // Device configuration tasks are loaded together with their exec jobs. This mirrors
            // the watermark branch, where a parent table is read with its job history.
            if (typeof (T) == typeof (DeviceConfigurationTaskTable))
            {
                if (pr == null)
                    return
                        context.deviceconfigurationtasks.Include(t => t.deviceconfigurationexecjobs).ToList() as
                        ICollection<T>;
                var pr1 = pr as Expression<Func<DeviceConfigurationTaskTable, bool>>;
                return
                    context.deviceconfigurationtasks.Include(t => t.deviceconfigurationexecjobs).Where(pr1).ToList() as
                    ICollection<T>;
            }

            // Windows update manager rows and pending updates are both read without Include, using
            // the same null-check-then-filter steps as the other plain branches.
            if (typeof (T) == typeof (WindowsUpdateManagerTable))
            {
                if (pr == null) return context.windowsupdatemanagers.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<WindowsUpdateManagerTable, bool>>;
                return context.windowsupdatemanagers.Where(pr1).ToList() as ICollection<T>;
            }

            if (typeof (T) == typeof (PendingUpdateTable))
            {
                if (pr == null) return context.pendingupdates.ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<PendingUpdateTable, bool>>;
                return context.pendingupdates.Where(pr1).ToList() as ICollection<T>;
            }

            // Workflow audits are loaded with their step audits. This is the last supported type,
            // so any T not matched by now reaches the throw below.
            if (typeof (T) == typeof (WorkflowAuditTable))
            {
                if (pr == null)
                    return context.workflowaudits.Include(t => t.workflowstepaudits).ToList() as ICollection<T>;
                var pr1 = pr as Expression<Func<WorkflowAuditTable, bool>>;
                return
                    context.workflowaudits.Include(t => t.workflowstepaudits).Where(pr1).ToList() as ICollection<T>;
            }
            
            // This line runs only when T matches none of the branches above, which includes
            // derived types of listed tables. typeof(T) is passed as the argument for the {0}
            // placeholder, so the message names the type that was requested.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
    }
}
