/*
 * Declares the Entity Framework context for the TorsaTor tables, with one DbSet per listed table
 * type. It is built on DbAuditDataContext with DbAuditTableBase as its audit type. The connection
 * string and logging flag go straight to the base constructor.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

using GarroLia;
using RalriTor;
using RalriTor.Helper;
using TorsaTor.Models;


namespace TorsaTor
{
    public partial class TorsaTorContext : DbAuditDataContext<DbAuditTableBase>
    {
        public TorsaTorContext(String connectionString, bool bLog)
            : base(connectionString, bLog)
        {
        }

        #region table DbSet
        /// <summary>
        /// OmegaRelatorRuleTable, OmegaExecJobTable and OmegaLicenseProductTable have no set in
        /// this list; they are reached through the navigation collections of their parent entities.
        /// </summary>
        public DbSet<OmegaLicenseTable> omegalicenses { get; set; }
        public DbSet<OmegaSLAStatusTable> omegaslastatuss { get; set; }
        public DbSet<OmegaRuleExecutionTable> omegaruleexecutions { get; set; }
        public DbSet<OmegaExcessiveAuditFailureTable> omegaexcessiveauditfailures { get; set; }
        public DbSet<OmegaDaughterTable> omegadaughters { get; set; }
        public DbSet<OmegaAgentTable> omegaagents { get; set; }
        public DbSet<OmegaConfigTable> omegaconfigs { get; set; }
        public DbSet<OmegaTaskStateTable> omegataskstates { get; set; }
        public DbSet<OmegaJobWatermarkTable> omegajobwatermarks { get; set; }
        public DbSet<OmegaRelatorTable> omegarelators { get; set; }
        public DbSet<OmegaWorkflowTable> omegaworkflows { get; set; }
        public DbSet<OmegaPerfLastValueTable> omegaperflastvalues { get; set; }
        public DbSet<OmegaRuleExtraTable> omegaruleextras { get; set; }
        public DbSet<OmegaBaselineRuleTable> omegabaselinerules { get; set; }
        public DbSet<OmegaNetworkScanTable> omeganetworkscans { get; set; }
        public DbSet<BookmarkTable> bookmarks { get; set; }
        public DbSet<OmegaReportTable> omegareports { get; set; }
        public DbSet<OmegaRDLTable> omegardls { get; set; }
        public DbSet<OmegaEasyAutomatorTable> omegaeasyautomators { get; set; }
        public DbSet<OmegaReportGroupTable> omegareportgroups { get; set; }
        public DbSet<OmegaDaughterEventTable> omegadaughterevents { get; set; }
        public DbSet<DeviceConfigurationTaskTable> deviceconfigurationtasks { get; set; }
        public DbSet<WindowsUpdateManagerTable> windowsupdatemanagers { get; set; }
        public DbSet<PendingUpdateTable> pendingupdates { get; set; }
        public DbSet<WorkflowAuditTable> workflowaudits { get; set; }
        #endregion
        /// <summary>
        /// Returns null, so this override supplies no DbSet of audit entities for this context.
        /// </summary>
        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
