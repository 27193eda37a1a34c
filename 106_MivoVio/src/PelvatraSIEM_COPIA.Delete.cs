/*
 * Deletes every row matching a predicate from one of a fixed set of NorveNex tables and returns
 * what SaveChanges reports. The core Delete<T, TBase> picks the table set by comparing T with each
 * supported table class, casts the predicate to that class, loads the matching rows, marks each
 * Deleted and saves. The other overloads open their own context through GetDbContext and dispose
 * it afterwards, fill both type arguments with T, or do both. Callers that hand in a context share
 * its change tracker, so anything else pending in it is saved too.
 */
using log4net;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;


using NorveNex;
using NorveNex.Models;

using ZalleVex;

using CyvaVan;
using SolvaTia;
using GarroLia;

using RalriTor;
using RalriTor.Helper;

using DrareVel;
using NorveNexContext = NorveNex.NorveNexContext;

using Newtonsoft.Json;

using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace MivoVio
{
    public static partial class PelvatraSIEM_COPIA
    {
        /// <summary>
        /// One logger for the whole partial class, named after its declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Callback shape taking a context and one item, with T limited to reference types like the
        /// Delete methods' T.
        /// </summary>
        public delegate void ProcessData<T>(NorveNexContext context, T data) where T : class;

        /// <summary>
        /// T selects the table and TBase types the predicate. Example: Delete&lt;PolicyTable,
        /// PolicyTable&gt;(ctx, x =&gt; true) with 3 policy rows loads all 3, marks them Deleted,
        /// and returns 3 if nothing else is pending in ctx.
        /// </summary>
        public static int Delete<T, TBase>(NorveNexContext context, Expression<Func<TBase,bool>> pr, DbAuditUser auditUser = null) where T : class where TBase:class
        {
            // Types are compared for exact equality, so a class derived from a listed table
            // matches no branch and reaches the final throw.
            if (typeof(T) == typeof(ConfigTable))
            {
                // Expression<> is a class and so invariant: the as-cast succeeds only when TBase
                // is exactly ConfigTable. Otherwise p is null and Queryable.Where throws
                // ArgumentNullException.
                Expression<Func<ConfigTable, bool>> p = pr as Expression<Func<ConfigTable, bool>>;
                // ToList runs the query once and holds every matching row in memory before any
                // state changes; with no match the loop body never runs.
                foreach (var item in context.configs.Where(p).ToList())
                {
                    // Marking the tracked entity Deleted queues one DELETE for that row, and
                    // nothing reaches the database until SaveChanges.
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                // The count covers every pending change in the context, not only these deletions;
                // with zero matches and nothing else pending it is 0.
                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(SIEMCompleteRuntimeTable)) {

                // From here each branch repeats the ConfigTable steps against its own DbSet, and
                // only the entity type and set name change.
                Expression<Func<SIEMCompleteRuntimeTable, bool>> p = pr as Expression<Func<SIEMCompleteRuntimeTable, bool>>;
                foreach (var item in context.siemcompleteruntimes.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();

            }
            else if (typeof(T) == typeof(ArchiveRepositoryTable))
            {
                // Archive repository rows go through the same load, mark and save steps, and the
                // predicate must again be typed exactly on ArchiveRepositoryTable.
                Expression<Func<ArchiveRepositoryTable, bool>> p = pr as Expression<Func<ArchiveRepositoryTable, bool>>;
                foreach (var item in context.archiverepositorys.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();

            }
            else if (typeof(T) == typeof(ComplianceLogArchiveTable))
            {
                // The Compliance tables that follow share this shape, each bound to its lower-case
                // set on the context, such as compliancelogarchives here.
                Expression<Func<ComplianceLogArchiveTable, bool>> p = pr as Expression<Func<ComplianceLogArchiveTable, bool>>;
                foreach (var item in context.compliancelogarchives.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceHotfixTable))
            {
                Expression<Func<ComplianceHotfixTable, bool>> p = pr as Expression<Func<ComplianceHotfixTable, bool>>;
                foreach (var item in context.compliancehotfixs.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceMSITable))
            {
                Expression<Func<ComplianceMSITable, bool>> p = pr as Expression<Func<ComplianceMSITable, bool>>;
                foreach (var item in context.compliancemsis.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceShareAccessTable))
            {
                Expression<Func<ComplianceShareAccessTable, bool>> p = pr as Expression<Func<ComplianceShareAccessTable, bool>>;
                foreach (var item in context.complianceshareaccesss.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceShareTable))
            {
                Expression<Func<ComplianceShareTable, bool>> p = pr as Expression<Func<ComplianceShareTable, bool>>;
                foreach (var item in context.complianceshares.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceAccountManagementTable))
            {
                Expression<Func<ComplianceAccountManagementTable, bool>> p = pr as Expression<Func<ComplianceAccountManagementTable, bool>>;
                foreach (var item in context.complianceaccountmanagements.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceComputerManagementTable))
            {
                Expression<Func<ComplianceComputerManagementTable, bool>> p = pr as Expression<Func<ComplianceComputerManagementTable, bool>>;
                foreach (var item in context.compliancecomputermanagements.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceDSObjectTable))
            {
                Expression<Func<ComplianceDSObjectTable, bool>> p = pr as Expression<Func<ComplianceDSObjectTable, bool>>;
                foreach (var item in context.compliancedsobjects.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceFileSystemTable))
            {
                Expression<Func<ComplianceFileSystemTable, bool>> p = pr as Expression<Func<ComplianceFileSystemTable, bool>>;
                foreach (var item in context.compliancefilesystems.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceGroupManagementTable))
            {
                Expression<Func<ComplianceGroupManagementTable, bool>> p = pr as Expression<Func<ComplianceGroupManagementTable, bool>>;
                foreach (var item in context.compliancegroupmanagements.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceHostSessionTable))
            {
                Expression<Func<ComplianceHostSessionTable, bool>> p = pr as Expression<Func<ComplianceHostSessionTable, bool>>;
                foreach (var item in context.compliancehostsessions.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceKerberosAuthTable))
            {
                Expression<Func<ComplianceKerberosAuthTable, bool>> p = pr as Expression<Func<ComplianceKerberosAuthTable, bool>>;
                foreach (var item in context.compliancekerberosauths.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceLogonLogoffTable))
            {
                Expression<Func<ComplianceLogonLogoffTable, bool>> p = pr as Expression<Func<ComplianceLogonLogoffTable, bool>>;
                foreach (var item in context.compliancelogonlogoffs.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceNPSOperationTable))
            {
                // The cast target and the queried set must name the same entity; pairing a set
                // with another type's cast would leave p null on every call.
                Expression<Func<ComplianceNPSOperationTable, bool>> p = pr as Expression<Func<ComplianceNPSOperationTable, bool>>;
                foreach (var item in context.compliancenpsoperations.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(CompliancePolicyChangeTable))
            {
                Expression<Func<CompliancePolicyChangeTable, bool>> p = pr as Expression<Func<CompliancePolicyChangeTable, bool>>;
                foreach (var item in context.compliancepolicychanges.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceProcessEventTable))
            {
                Expression<Func<ComplianceProcessEventTable, bool>> p = pr as Expression<Func<ComplianceProcessEventTable, bool>>;
                foreach (var item in context.complianceprocessevents.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceSystemEventTable))
            {
                // Event tables like this one can match many rows, and all of them are loaded into
                // memory and removed by one DELETE each within a single SaveChanges.
                Expression<Func<ComplianceSystemEventTable, bool>> p = pr as Expression<Func<ComplianceSystemEventTable, bool>>;
                foreach (var item in context.compliancesystemevents.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(ComplianceTaskEventTable))
            {
                Expression<Func<ComplianceTaskEventTable, bool>> p = pr as Expression<Func<ComplianceTaskEventTable, bool>>;
                foreach (var item in context.compliancetaskevents.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(PolicyTable))
            {
                // PolicyTable, PerfValueTable and WaterMarkTable close the list. Supporting
                // another table needs a new branch here, or calls for it reach the final throw.
                Expression<Func<PolicyTable, bool>> p = pr as Expression<Func<PolicyTable, bool>>;
                foreach (var item in context.policys.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(PerfValueTable))
            {
                Expression<Func<PerfValueTable, bool>> p = pr as Expression<Func<PerfValueTable, bool>>;
                foreach (var item in context.perfvalues.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                return context.SaveChanges();
            }
            else if (typeof(T) == typeof(WaterMarkTable))
            {
                Expression<Func<WaterMarkTable, bool>> p = pr as Expression<Func<WaterMarkTable, bool>>;
                foreach (var item in context.watermarks.Where(p).ToList())
                {
                    context.Entry(item).State = System.Data.Entity.EntityState.Deleted;
                }

                // Each branch returns straight from SaveChanges, and an exception raised while
                // saving is not caught here, so it reaches the caller.
                return context.SaveChanges();
            }
            else
                throw new MyUserException("Unknown object type: {0}", typeof(T));
        }

        /// <summary>
        /// Opens a context from GetDbContext with the given audit user, runs the core Delete on it,
        /// and disposes it when the using block ends, even if the delete throws.
        /// </summary>
        public static int Delete<T,TBase>(Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null) where T : class where TBase : class
        {
            using (var context = GetDbContext(auditUser))
            {
                // auditUser is forwarded to the core overload as well as being used to build the
                // context.
                return Delete<T, TBase>(context, pr, auditUser);
            }
        }

        /// <summary>
        /// Shortcut for callers whose predicate is typed on the table itself: T fills both type
        /// arguments, so the cast in the chosen branch succeeds for any listed table.
        /// </summary>
        public static int Delete<T>(NorveNexContext context, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            // The caller's context is used as given and is not disposed here; the caller keeps
            // ownership of it.
            return Delete<T, T>(context, pr, auditUser);
        }

        /// <summary>
        /// Own-context form of the shortcut. Delete&lt;WaterMarkTable&gt;(w =&gt; false) becomes
        /// Delete&lt;WaterMarkTable, WaterMarkTable&gt;, opens a context, matches no rows, skips
        /// the loop and then runs SaveChanges.
        /// </summary>
        public static int Delete<T>(Expression<Func<T, bool>> pr, DbAuditUser auditUser = null) where T : class
        {
            return Delete<T, T>(pr, auditUser);
        }

    }
}
