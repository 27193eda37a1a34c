/*
 * Applies a caller-supplied edit to every row of one entity set that matches a predicate, saves
 * each row as it goes, and returns the total number of rows written. The main overload picks the
 * DbSet by comparing typeof(T) against a fixed list of table types and casts the predicate to that
 * type. It then loads the matches and, for each one, calls func and then SaveChanges. For
 * ConfigTable, ArchiveRepositoryTable and PolicyTable it also stamps the record header and
 * checksum between those two calls. The other three overloads only fill in defaults: one opens and
 * disposes its own context, and the single-type forms reuse T as TBase.
 */
using System;
using System.Linq;
using GarroLia;
using DrareVel;
using NorveNex;
using NorveNex.Models;
using System.Linq.Expressions;

namespace MivoVio {
    /// <summary>
    /// definizione ArgentSIEM database operations 
    /// </summary>
    public static partial class PelvatraSIEM_COPIA {

        /// <summary>
        /// TBase è il tipo dell'oggetto, T è il tipo dell'elenco di TBase
        /// </summary>
        public static int Update<T, TBase>(NorveNexContext context, ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class where TBase : class {
            // Running total of the SaveChanges results; it stays 0 when nothing matches pr.
            int nAffect = 0;
            // Each branch compares T exactly, so a type derived from a listed table is not matched
            // and falls through to the exception at the end.
            if (typeof(T) == typeof(ConfigTable)) {
                // pr must be an expression over ConfigTable itself; with any other TBase this cast
                // yields null, and Queryable.Where then throws ArgumentNullException.
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ConfigTable, bool>>;
                // ToList loads every match before the loop starts, so the SaveChanges calls inside
                // it run while no query reader is open.
                foreach (var entity in context.configs.Where(propFunc).ToList()) {
                    // In this branch T is ConfigTable, so the as-cast always yields the entity
                    // itself, and func edits the same tracked object that SaveChanges writes.
                    func(context, entity as T);
                    // Runs after func so the header reflects the edited entity; the caller's
                    // auditUser and bNoUpdateMTime are passed through unchanged.
                    entity.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    // Computed last, after both func and Initialize, so the stored checksum is
                    // taken from the entity exactly as it is about to be saved.
                    entity.record_header.md5_checksum = entity.calculateCheckSum();
                    // Each entity is saved on its own, so an exception on one row leaves the rows
                    // before it already written; the count adds whatever SaveChanges reports,
                    // which can include related rows.
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(SIEMCompleteRuntimeTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<SIEMCompleteRuntimeTable, bool>>;
                // This branch and every other one except ConfigTable, ArchiveRepositoryTable and
                // PolicyTable save func's changes without touching record_header or the checksum.
                foreach (var entity in context.siemcompleteruntimes.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }            
            } else if (typeof(T) == typeof(ArchiveRepositoryTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ArchiveRepositoryTable, bool>>;
                foreach (var entity in context.archiverepositorys.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    entity.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    entity.record_header.md5_checksum = entity.calculateCheckSum();
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceLogArchiveTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceLogArchiveTable, bool>>;
                foreach (var entity in context.compliancelogarchives.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceHotfixTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceHotfixTable, bool>>;
                foreach (var entity in context.compliancehotfixs.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceMSITable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceMSITable, bool>>;
                foreach (var entity in context.compliancemsis.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceShareAccessTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceShareAccessTable, bool>>;
                foreach (var entity in context.complianceshareaccesss.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceShareTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceShareTable, bool>>;
                // Include loads each share's sharedacls along with it, so func can read or change
                // those child rows and the same SaveChanges call writes them.
                foreach (var entity in context.complianceshares.Include("sharedacls").Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceAccountManagementTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceAccountManagementTable, bool>>;
                foreach (var entity in context.complianceaccountmanagements.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceComputerManagementTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceComputerManagementTable, bool>>;
                foreach (var entity in context.compliancecomputermanagements.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceDSObjectTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceDSObjectTable, bool>>;
                foreach (var entity in context.compliancedsobjects.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceFileSystemTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceFileSystemTable, bool>>;
                foreach (var entity in context.compliancefilesystems.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceGroupManagementTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceGroupManagementTable, bool>>;
                foreach (var entity in context.compliancegroupmanagements.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceHostSessionTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceHostSessionTable, bool>>;
                foreach (var entity in context.compliancehostsessions.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceKerberosAuthTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceKerberosAuthTable, bool>>;
                foreach (var entity in context.compliancekerberosauths.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceLogonLogoffTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceLogonLogoffTable, bool>>;
                foreach (var entity in context.compliancelogonlogoffs.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceNPSOperationTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceNPSOperationTable, bool>>;
                foreach (var entity in context.compliancenpsoperations.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(CompliancePolicyChangeTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<CompliancePolicyChangeTable, bool>>;
                foreach (var entity in context.compliancepolicychanges.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceProcessEventTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceProcessEventTable, bool>>;
                foreach (var entity in context.complianceprocessevents.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceSystemEventTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceSystemEventTable, bool>>;
                foreach (var entity in context.compliancesystemevents.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(ComplianceTaskEventTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<ComplianceTaskEventTable, bool>>;
                foreach (var entity in context.compliancetaskevents.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(PolicyTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<PolicyTable, bool>>;
                // policyparams are loaded with each policy for func; the header and checksum
                // stamping follows func, as in the ConfigTable branch.
                foreach (var entity in context.policys.Include("policyparams").Where(propFunc).ToList()) {
                    func(context, entity as T);
                    entity.record_header.Initialize(false, auditUser, bNoUpdateMTime);
                    entity.record_header.md5_checksum = entity.calculateCheckSum();
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(PerfValueTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<PerfValueTable, bool>>;
                // perfdayvalues are loaded with each row for func; no header or checksum is set in
                // this branch.
                foreach (var entity in context.perfvalues.Include("perfdayvalues").Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else if (typeof(T) == typeof(WaterMarkTable)) {
                var propFunc = pr as System.Linq.Expressions.Expression<Func<WaterMarkTable, bool>>;
                foreach (var entity in context.watermarks.Where(propFunc).ToList()) {
                    func(context, entity as T);
                    nAffect += context.SaveChanges();
                }
            } else {
                // Reached for any T not listed above, before any query runs, so nothing is read or
                // written.
                throw new MyUserException("Unknown object type: {0}", typeof(T));
            }
            // Example: three matching rows, each saved with one changed row, return 3; no matches
            // return 0.
            return nAffect;
        }

        /// <summary>
        /// TBase è il tipo dell'oggetto, T è il tipo dell'elenco di TBase
        /// </summary>
        public static int Update<T,TBase>(ProcessData<T> func, Expression<Func<TBase, bool>> pr, DbAuditUser auditUser=null, bool bNoUpdateMTime=false) where T:class where TBase:class {
            // Opens a context for this call alone, passing auditUser to GetDbContext as well, and
            // disposes it whether Update returns or throws.
            using (NorveNexContext context = GetDbContext(auditUser)) {
                return Update(context, func, pr, auditUser, bNoUpdateMTime);
            }
        }

        /// <summary>
        /// Single-type form for callers that already hold a context: the predicate is written over
        /// T, which is also passed as TBase.
        /// </summary>
        public static int Update<T>(NorveNexContext context, ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class {
            return Update<T, T>(context, func, pr, auditUser, bNoUpdateMTime);
        }

        /// <summary>
        /// Same as above, but it opens its own context through the two-type wrapper.
        /// </summary>
        public static int Update<T>(ProcessData<T> func, Expression<Func<T, bool>> pr, DbAuditUser auditUser = null, bool bNoUpdateMTime = false) where T : class {
            return Update<T, T>(func, pr, auditUser, bNoUpdateMTime);
        }
    }
}
