/*
 * Loads every row of one requested entity type from the Entity Framework context, optionally
 * filtered by a predicate, and returns the rows as a list that has already been read. Query<T,
 * TBase> compares typeof(T) with a fixed series of entity types. On a match, it picks the matching
 * DbSet, adds any eager-loaded child collections, casts the predicate to the expression type of
 * the entity or its base, and runs the query with ToList. Rule and network-scan subtypes are
 * narrowed with OfType, filtered by a predicate written against their shared base, and cast back
 * to the subtype in memory. A type with no branch ends in MyUserException.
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
        //  ############################ Object queries ###########################################
        public static ICollection<T> Query<T, TBase>(TorsaTorContext context, Expression<Func<TBase, bool>> pr = null) where T : class
        {
            // Branches match on exact type equality, so the order of the checks never changes
            // which branch runs, and a subclass of a listed type has no branch unless it is listed
            // itself. T must be a class because every branch converts its list with as. For the
            // plain sets TBase must equal T. Query<OmegaLicenseTable, OmegaLicenseTable>(ctx, l =>
            // ...) filters as expected, while any other TBase turns the predicate cast into null.
            if (typeof(T) == typeof(OmegaLicenseTable))
            {
                // Include names the navigation property as text, which the compiler does not
                // check, so renaming omegalicenseproducts on the entity means changing this string
                // too. The products arrive with their licenses in the same query, so callers can
                // read them without more round trips.
                var licenses = context.omegalicenses.Include("omegalicenseproducts");
                // With no predicate, every row of the set comes back; an empty table gives an
                // empty list. ToList runs the query at once. No AsNoTracking is applied, so the
                // returned entities stay tracked by context, and edits to them are written by a
                // later SaveChanges on that same context.
                if (pr == null) return licenses.ToList() as ICollection<T>;
                // The cast yields null whenever TBase is not OmegaLicenseTable, and
                // Queryable.Where throws ArgumentNullException on a null predicate. The predicate
                // is turned into SQL, so it may use only members and methods that Entity Framework
                // can translate; anything else fails with NotSupportedException when ToList runs.
                return licenses.Where(pr as Expression<Func<OmegaLicenseTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaSLAStatusTable))
            {
                // Sets like this one are queried straight from the DbSet with no Include, so no
                // related collections are eager-loaded for them by this call.
                if (pr == null) return context.omegaslastatuss.ToList() as ICollection<T>;
                return context.omegaslastatuss.Where(pr as Expression<Func<OmegaSLAStatusTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleExecutionTable))
            {
                if (pr == null) return context.omegaruleexecutions.ToList() as ICollection<T>;
                return context.omegaruleexecutions.Where(pr as Expression<Func<OmegaRuleExecutionTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaExcessiveAuditFailureTable))
            {
                if (pr == null) return context.omegaexcessiveauditfailures.ToList() as ICollection<T>;
                return context.omegaexcessiveauditfailures.Where(pr as Expression<Func<OmegaExcessiveAuditFailureTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaDaughterTable))
            {
                if (pr == null) return context.omegadaughters.ToList() as ICollection<T>;
                return context.omegadaughters.Where(pr as Expression<Func<OmegaDaughterTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaAgentTable))
            {
                if (pr == null) return context.omegaagents.ToList() as ICollection<T>;
                return context.omegaagents.Where(pr as Expression<Func<OmegaAgentTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaConfigTable))
            {
                if (pr == null) return context.omegaconfigs.ToList() as ICollection<T>;
                return context.omegaconfigs.Where(pr as Expression<Func<OmegaConfigTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaTaskStateTable))
            {
                if (pr == null) return context.omegataskstates.ToList() as ICollection<T>;
                return context.omegataskstates.Where(pr as Expression<Func<OmegaTaskStateTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaJobWatermarkTable))
            {
                // Each watermark carries its omegaexecjobs collection, so a caller moving from a
                // watermark to its jobs gets them from this one query.
                var watermarks = context.omegajobwatermarks.Include("omegaexecjobs");
                if (pr == null) return watermarks.ToList() as ICollection<T>;
                return watermarks.Where(pr as Expression<Func<OmegaJobWatermarkTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRelatorTable))
            {
                // All seven child collections of a relator are eager-loaded together. Entity
                // Framework folds every Include path into the one SQL statement, so each extra
                // path widens what the database returns. Removing a path leaves that collection
                // unloaded for every caller of this branch.
                var relators = context.omegarelators.Include("omegarelatorrules").Include("omegarelatormgroups").Include("omegarelatoralerts").Include("omegarelatorescalations").Include("omegarelatornotifications").Include("omegarelatorschedules").Include("omegarelatorscheduleexcludes");
                if (pr == null) return relators.ToList() as ICollection<T>;
                return relators.Where(pr as Expression<Func<OmegaRelatorTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaWorkflowTable))
            {
                // Workflows load their six child collections in the same single-query way as
                // relators. The predicate still tests only the workflow rows themselves.
                var workflows = context.omegaworkflows.Include("omegaworkflowsteps").Include("omegaworkflowalerts").Include("omegaworkflowescalations").Include("omegaworkflownotifications").Include("omegaworkflowschedules").Include("omegaworkflowscheduleexcludes");
                if (pr == null) return workflows.ToList() as ICollection<T>;
                return workflows.Where(pr as Expression<Func<OmegaWorkflowTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaPerfLastValueTable))
            {
                if (pr == null) return context.omegaperflastvalues.ToList() as ICollection<T>;
                return context.omegaperflastvalues.Where(pr as Expression<Func<OmegaPerfLastValueTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleExtraTable))
            {
                if (pr == null) return context.omegaruleextras.ToList() as ICollection<T>;
                return context.omegaruleextras.Where(pr as Expression<Func<OmegaRuleExtraTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaBaselineRuleTable))
            {
                // Asking for the base rule type returns rules of every subtype, each typed as
                // OmegaBaselineRuleTable. The subtype branches below read this same set.
                if (pr == null) return context.omegabaselinerules.ToList() as ICollection<T>;
                return context.omegabaselinerules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleSLATable))
            {
                // OfType becomes a type filter in the generated SQL, so only rows stored as this
                // subtype are read. The query is already typed as the subtype, which lets the
                // unfiltered case convert directly to ICollection<T>.
                var rules = context.omegabaselinerules.OfType<OmegaRuleSLATable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                // TBase must be OmegaBaselineRuleTable here, not the subtype. Because
                // IQueryable<T> is covariant, Where binds as
                // Queryable.Where<OmegaBaselineRuleTable>, so the filter still runs in SQL but the
                // result is typed as the base. AsEnumerable followed by Cast restores the subtype
                // in memory. Without that step the list would be a List<OmegaBaselineRuleTable>,
                // which is not an ICollection<OmegaRuleSLATable>, and as would return null.
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleSLATable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRulePSTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRulePSTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRulePSTable>().ToList() as ICollection<T>;
            }
            // Each remaining rule subtype repeats the OfType, Where and Cast steps with its own
            // type. A new subtype needs a branch of its own, because the exact type check never
            // falls back to the base rule branch.
            if (typeof(T) == typeof(OmegaRuleWMITable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleWMITable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleWMITable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleUnixTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleUnixTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleUnixTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleDownTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleDownTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleDownTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleServiceTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleServiceTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleServiceTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleProcTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleProcTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleProcTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRulePerfTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRulePerfTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRulePerfTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleSSLCertTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleSSLCertTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleSSLCertTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleCommandTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleCommandTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleCommandTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleFileTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleFileTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleFileTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleConnectTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleConnectTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleConnectTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleRegTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleRegTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleRegTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRulePrinterTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRulePrinterTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRulePrinterTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleWUSTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleWUSTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleWUSTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleAS400StatusTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleAS400StatusTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleAS400StatusTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleAS400PerfTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleAS400PerfTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleAS400PerfTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleAS400TextTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleAS400TextTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleAS400TextTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRuleAS400MsgQTable))
            {
                var rules = context.omegabaselinerules.OfType<OmegaRuleAS400MsgQTable>();
                if (pr == null) return rules.ToList() as ICollection<T>;
                return rules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).AsEnumerable().Cast<OmegaRuleAS400MsgQTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaNetworkScanTable))
            {
                // The base scan type returns scans of every kind, typed as OmegaNetworkScanTable;
                // its subtypes share this set.
                if (pr == null) return context.omeganetworkscans.ToList() as ICollection<T>;
                return context.omeganetworkscans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaNetworkScanADTable))
            {
                // As with rules, OfType narrows the set in SQL. A predicate for this branch must
                // be typed on OmegaNetworkScanTable.
                var scans = context.omeganetworkscans.OfType<OmegaNetworkScanADTable>();
                if (pr == null) return scans.ToList() as ICollection<T>;
                // Cast cannot meet a row of another type here, because OfType has already limited
                // the rows to OmegaNetworkScanADTable before the base predicate is applied.
                return scans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).AsEnumerable().Cast<OmegaNetworkScanADTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaNetworkScanClusterTable))
            {
                var scans = context.omeganetworkscans.OfType<OmegaNetworkScanClusterTable>();
                if (pr == null) return scans.ToList() as ICollection<T>;
                return scans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).AsEnumerable().Cast<OmegaNetworkScanClusterTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaNetworkScanPrinterTable))
            {
                var scans = context.omeganetworkscans.OfType<OmegaNetworkScanPrinterTable>();
                if (pr == null) return scans.ToList() as ICollection<T>;
                return scans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).AsEnumerable().Cast<OmegaNetworkScanPrinterTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaNetworkScanIPTable))
            {
                var scans = context.omeganetworkscans.OfType<OmegaNetworkScanIPTable>();
                if (pr == null) return scans.ToList() as ICollection<T>;
                return scans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).AsEnumerable().Cast<OmegaNetworkScanIPTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaNetworkScanSnmpTable))
            {
                var scans = context.omeganetworkscans.OfType<OmegaNetworkScanSnmpTable>();
                if (pr == null) return scans.ToList() as ICollection<T>;
                return scans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).AsEnumerable().Cast<OmegaNetworkScanSnmpTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaNetworkScanVimTable))
            {
                var scans = context.omeganetworkscans.OfType<OmegaNetworkScanVimTable>();
                if (pr == null) return scans.ToList() as ICollection<T>;
                return scans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).AsEnumerable().Cast<OmegaNetworkScanVimTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaNetworkScanAzureTable))
            {
                var scans = context.omeganetworkscans.OfType<OmegaNetworkScanAzureTable>();
                if (pr == null) return scans.ToList() as ICollection<T>;
                return scans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).AsEnumerable().Cast<OmegaNetworkScanAzureTable>().ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(BookmarkTable))
            {
                if (pr == null) return context.bookmarks.ToList() as ICollection<T>;
                // Bookmarks follow the plain pattern: the predicate type must be exactly
                // BookmarkTable, and no related data is eager-loaded.
                return context.bookmarks.Where(pr as Expression<Func<BookmarkTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaReportTable))
            {
                // A report comes with its parameters, nodes, perf entries and columns loaded, and
                // these four paths are joined into the one query that reads the reports.
                var reports = context.omegareports.Include("omegareportparams").Include("omegareportnodes").Include("omegareportperfs").Include("omegareportcolumns");
                if (pr == null) return reports.ToList() as ICollection<T>;
                return reports.Where(pr as Expression<Func<OmegaReportTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaRDLTable))
            {
                if (pr == null) return context.omegardls.ToList() as ICollection<T>;
                return context.omegardls.Where(pr as Expression<Func<OmegaRDLTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaEasyAutomatorTable))
            {
                if (pr == null) return context.omegaeasyautomators.ToList() as ICollection<T>;
                return context.omegaeasyautomators.Where(pr as Expression<Func<OmegaEasyAutomatorTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaReportGroupTable))
            {
                // The predicate is applied to the groups only. A group that passes keeps all of
                // its items, not just the items a similar test would match.
                var reportGroups = context.omegareportgroups.Include("omegareportgroupitems");
                if (pr == null) return reportGroups.ToList() as ICollection<T>;
                return reportGroups.Where(pr as Expression<Func<OmegaReportGroupTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(OmegaDaughterEventTable))
            {
                // The keyword collection is loaded for every event returned, including when pr is
                // null and the whole table is read.
                var daughterEvents = context.omegadaughterevents.Include("omegadaughtereventkeywords");
                if (pr == null) return daughterEvents.ToList() as ICollection<T>;
                return daughterEvents.Where(pr as Expression<Func<OmegaDaughterEventTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(DeviceConfigurationTaskTable))
            {
                // Include is called on the DbSet before Where, so the eager load applies to both
                // the filtered and the unfiltered query.
                var configTasks = context.deviceconfigurationtasks.Include("deviceconfigurationexecjobs");
                if (pr == null) return configTasks.ToList() as ICollection<T>;
                return configTasks.Where(pr as Expression<Func<DeviceConfigurationTaskTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(WindowsUpdateManagerTable))
            {
                if (pr == null) return context.windowsupdatemanagers.ToList() as ICollection<T>;
                return context.windowsupdatemanagers.Where(pr as Expression<Func<WindowsUpdateManagerTable, bool>>).ToList() as ICollection<T>;
            }
            // Pending updates, like the update managers above, are read without any eager-loaded
            // collections.
            if (typeof(T) == typeof(PendingUpdateTable))
            {
                if (pr == null) return context.pendingupdates.ToList() as ICollection<T>;
                return context.pendingupdates.Where(pr as Expression<Func<PendingUpdateTable, bool>>).ToList() as ICollection<T>;
            }
            if (typeof(T) == typeof(WorkflowAuditTable))
            {
                // Workflow audits bring their step audits. As in every Include branch, only parent
                // rows are filtered.
                var workflowAudits = context.workflowaudits.Include("workflowstepaudits");
                if (pr == null) return workflowAudits.ToList() as ICollection<T>;
                return workflowAudits.Where(pr as Expression<Func<WorkflowAuditTable, bool>>).ToList() as ICollection<T>;
            }
            // This line is reached only when T matches none of the branches above, including a
            // subtype of a listed type. Any entity type added to the context without a branch here
            // makes every Query call for it throw.
            throw new MyUserException("Unknown object type: {0}", new object[] { typeof(T) });
        }
    }
}
