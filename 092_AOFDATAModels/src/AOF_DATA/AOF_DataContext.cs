/*
 * Entity Framework context over one connection string, with DbSets for the UI tables (datastores,
 * configs, view layouts, bookmarks) and the agent's performance tables. Bookmark subclasses share
 * the bookmarks set. Child rows such as widgets, filters and intervals get no set of their own and
 * are reached through their parent's collections.
 */
using System.Data.Entity;

using AOF_DATA.Models;
using GarroLia;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA {
    public partial class AOF_DataContext:DbAuditDataContext<DbAuditTableBase> {
        /**************************** UI specific tables **************************/
        public DbSet<DataStoreTable> datastores { get; set; }
        public DbSet<ConfigTable> configs { get; set; }
        public DbSet<PerfViewLayoutTable> perfviewlayouts { get; set; }
        public DbSet<BookmarkTable> bookmarks { get; set; }

        /*************************** Arg_Agent tables **************************/
        public DbSet<PerfDataMotherTable> perfdatamothers { get; set; }
        public DbSet<PerfAggrDataTable> perfaggrdatas { get; set; }
        public DbSet<PerfDataAdhocTable> perfdataadhocs { get; set; }

        /// <summary>
        /// Passes the connection string and the logging flag straight to the audit base context and
        /// adds no setup of its own.
        /// </summary>
        public AOF_DataContext(string connectionString, bool bLog):base(connectionString, bLog) {
            
        }

        /// <summary>
        /// Returns null rather than a DbSet of audit rows.
        /// </summary>
        public override DbSet<DbAuditTableBase> GetAuditEntities() {
            return null;
        }
    }
}
