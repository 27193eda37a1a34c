/*
 * Deletes the rows of one entity type that match a predicate, inside a context the caller
 * supplies. It picks the DbSet by comparing T exactly against a fixed list of entity types, loads
 * the matching rows, marks each one Deleted, and commits with SaveChanges, whose count it returns.
 * Derived rule and network-scan kinds are reached through their base set with OfType, so their
 * predicate is written against the base type. An unlisted type throws before anything is queried.
 */
using System;
using System.Linq;
using TorsaTor;
using TorsaTorContext = TorsaTor.TorsaTorContext;
using TorsaTor.Models;
using DrareVel;
using log4net;
using GarroLia;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq.Expressions;
using TelroVel;

namespace ObnoLia 
{
	#region BribeLia_COPIA

	public static partial class PelvatraOmega_COPIA 
	{
		/// <summary>
		/// T chooses the branch and TBase fixes the predicate's parameter type. For a plain table
		/// TBase must equal T. For the derived rule kinds it must be OmegaBaselineRuleTable, and
		/// for the derived scan kinds OmegaNetworkScanTable. Each branch converts pr with 'as', and
		/// an expression of another type becomes null, which Where rejects with
		/// ArgumentNullException.
		/// </summary>
		public static int Delete<T, TBase>(TorsaTorContext context, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
		{
			// Each test is exact type equality. A class derived from a listed type does not fall
			// into its parent's branch, and the order of the branches never changes which one
			// runs.
			if (typeof(T) == typeof(OmegaLicenseTable))
			{
				// ToList runs the filtered query once and holds every match in memory before any
				// state changes, so the loop walks a fixed set.
				foreach (var ele2 in context.omegalicenses.Where(pr as Expression<Func<OmegaLicenseTable, bool>>).ToList())
				{
					// The entity was just loaded by this context, so it is already tracked, and
					// setting Deleted queues its removal for the next save.
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				// SaveChanges writes every pending change in the context, including anything the
				// caller changed on it before this call, and returns EF's count of written
				// entries. Example: three matching rows and no other pending work give 3, and no
				// match gives 0.
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaSLAStatusTable))
			{
				// A null pr passes through the cast as null, and Where throws
				// ArgumentNullException before any row is loaded; the same holds in every branch.
				foreach (var ele2 in context.omegaslastatuss.Where(pr as Expression<Func<OmegaSLAStatusTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleExecutionTable))
			{
				foreach (var ele2 in context.omegaruleexecutions.Where(pr as Expression<Func<OmegaRuleExecutionTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaExcessiveAuditFailureTable))
			{
				foreach (var ele2 in context.omegaexcessiveauditfailures.Where(pr as Expression<Func<OmegaExcessiveAuditFailureTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
            else if (typeof(T) == typeof(OmegaDaughterTable))
			{
				foreach (var ele2 in context.omegadaughters.Where(pr as Expression<Func<OmegaDaughterTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
            else if (typeof(T) == typeof(OmegaAgentTable))
			{
				// EF removes these entities one per row at SaveChanges, not with a single
				// set-based statement, so a predicate matching many agents costs a load plus a
				// delete for each.
				foreach (var ele2 in context.omegaagents.Where(pr as Expression<Func<OmegaAgentTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaConfigTable))
			{
				foreach (var ele2 in context.omegaconfigs.Where(pr as Expression<Func<OmegaConfigTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaTaskStateTable))
			{
				foreach (var ele2 in context.omegataskstates.Where(pr as Expression<Func<OmegaTaskStateTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaJobWatermarkTable))
			{
				// If the context already tracks an entity with the same key, the query returns
				// that tracked instance, so the object marked Deleted may be one the caller
				// already holds.
				foreach (var ele2 in context.omegajobwatermarks.Where(pr as Expression<Func<OmegaJobWatermarkTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRelatorTable))
			{
				foreach (var ele2 in context.omegarelators.Where(pr as Expression<Func<OmegaRelatorTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaWorkflowTable))
			{
				// If SaveChanges throws, for instance on a constraint violation, the exception
				// reaches the caller and the loaded workflows stay marked Deleted in the context.
				foreach (var ele2 in context.omegaworkflows.Where(pr as Expression<Func<OmegaWorkflowTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaPerfLastValueTable))
			{
				foreach (var ele2 in context.omegaperflastvalues.Where(pr as Expression<Func<OmegaPerfLastValueTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleExtraTable))
			{
				// pr is translated to SQL when ToList runs, so it may contain only expressions the
				// provider can translate; other .NET calls inside it fail at that point.
				foreach (var ele2 in context.omegaruleextras.Where(pr as Expression<Func<OmegaRuleExtraTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaBaselineRuleTable))
			{
				// The base set also returns rows of every derived rule kind, so this branch
				// deletes matching rules of all kinds at once, not only plain baseline rules.
				foreach (var ele2 in context.omegabaselinerules.Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleSLATable))
			{
				// OfType narrows the base set to this derived kind, and Where then resolves on the
				// base element type through IQueryable covariance, which is why pr is cast to a
				// predicate on OmegaBaselineRuleTable. The predicate can use only base-class
				// members. A predicate typed on the derived class, as the single-type Delete<T>
				// overload passes, becomes null in this cast.
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleSLATable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
            else if (typeof(T) == typeof(OmegaRulePSTable))
			{
				// Only rows of this derived kind that satisfy the base-typed predicate are
				// removed, so the working call shape is Delete<OmegaRulePSTable,
				// OmegaBaselineRuleTable>(context, pr).
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRulePSTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleWMITable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleWMITable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleUnixTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleUnixTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleDownTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleDownTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleServiceTable))
			{
				// A rule of another derived kind is left alone even when it satisfies pr, because
				// OfType drops it before the filter applies.
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleServiceTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleProcTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleProcTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRulePerfTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRulePerfTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleSSLCertTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleSSLCertTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleCommandTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleCommandTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleFileTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleFileTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleConnectTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleConnectTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleRegTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleRegTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRulePrinterTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRulePrinterTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleWUSTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleWUSTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleAS400StatusTable))
			{
				// Each AS400 kind below has its own branch, and a call reaches only one kind.
				// Clearing several kinds takes one call per kind, or one call on
				// OmegaBaselineRuleTable, which covers them all.
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleAS400StatusTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleAS400PerfTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleAS400PerfTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleAS400TextTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleAS400TextTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRuleAS400MsgQTable))
			{
				foreach (var ele2 in context.omegabaselinerules.OfType<OmegaRuleAS400MsgQTable>().Where(pr as Expression<Func<OmegaBaselineRuleTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaNetworkScanTable))
			{
				// As with the rule base set, this set yields every derived scan kind, so matching
				// scans of all kinds go.
				foreach (var ele2 in context.omeganetworkscans.Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaNetworkScanADTable))
			{
				// Derived scan kinds apply OfType on omeganetworkscans with a predicate on
				// OmegaNetworkScanTable. Delete<OmegaNetworkScanADTable,
				// OmegaNetworkScanTable>(context, pr) removes only AD scans matching pr.
				foreach (var ele2 in context.omeganetworkscans.OfType<OmegaNetworkScanADTable>().Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaNetworkScanClusterTable))
			{
				foreach (var ele2 in context.omeganetworkscans.OfType<OmegaNetworkScanClusterTable>().Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaNetworkScanPrinterTable))
			{
				foreach (var ele2 in context.omeganetworkscans.OfType<OmegaNetworkScanPrinterTable>().Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaNetworkScanIPTable))
			{
				foreach (var ele2 in context.omeganetworkscans.OfType<OmegaNetworkScanIPTable>().Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaNetworkScanSnmpTable))
			{
				foreach (var ele2 in context.omeganetworkscans.OfType<OmegaNetworkScanSnmpTable>().Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaNetworkScanVimTable))
			{
				foreach (var ele2 in context.omeganetworkscans.OfType<OmegaNetworkScanVimTable>().Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaNetworkScanAzureTable))
			{
				// A scan class derived from OmegaNetworkScanTable but not named in these branches
				// does not reach any of them; it falls to the final throw.
				foreach (var ele2 in context.omeganetworkscans.OfType<OmegaNetworkScanAzureTable>().Where(pr as Expression<Func<OmegaNetworkScanTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(BookmarkTable))
			{
				// From here on the branches use plain sets again, where T and TBase are the same
				// type.
				foreach (var ele2 in context.bookmarks.Where(pr as Expression<Func<BookmarkTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaReportTable))
			{
				foreach (var ele2 in context.omegareports.Where(pr as Expression<Func<OmegaReportTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaRDLTable))
			{
				foreach (var ele2 in context.omegardls.Where(pr as Expression<Func<OmegaRDLTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaEasyAutomatorTable))
			{
				foreach (var ele2 in context.omegaeasyautomators.Where(pr as Expression<Func<OmegaEasyAutomatorTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaReportGroupTable))
			{
				foreach (var ele2 in context.omegareportgroups.Where(pr as Expression<Func<OmegaReportGroupTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(OmegaDaughterEventTable))
			{
				foreach (var ele2 in context.omegadaughterevents.Where(pr as Expression<Func<OmegaDaughterEventTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(DeviceConfigurationTaskTable))
			{
				// Unlike the Get branch for this type, which includes deviceconfigurationexecjobs,
				// this query loads only the task rows, and only those are marked Deleted.
				foreach (var ele2 in context.deviceconfigurationtasks.Where(pr as Expression<Func<DeviceConfigurationTaskTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(WindowsUpdateManagerTable))
			{
				foreach (var ele2 in context.windowsupdatemanagers.Where(pr as Expression<Func<WindowsUpdateManagerTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(PendingUpdateTable))
			{
				foreach (var ele2 in context.pendingupdates.Where(pr as Expression<Func<PendingUpdateTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else if (typeof(T) == typeof(WorkflowAuditTable))
			{
				foreach (var ele2 in context.workflowaudits.Where(pr as Expression<Func<WorkflowAuditTable, bool>>).ToList())
				{
					context.Entry(ele2).State = System.Data.Entity.EntityState.Deleted;
				}
				return context.SaveChanges();
			}
			else
			{
				// Any type not listed above ends here. The throw comes before any query or
				// SaveChanges, so this call changes neither the database nor the context's pending
				// work.
				throw new MyUserException("Unknown object type: {0}", typeof(T));
			}
		}
	}
	#endregion

}
