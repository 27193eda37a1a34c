/*
 * Entity Framework context for the NorveNex tables, built on DbAuditDataContext<DbAuditTableBase>
 * and declared partial, so more of its members can live in another file. The constructor passes
 * the connection string and the bLog flag straight to the base class and adds nothing of its own.
 * Each DbSet property exposes one model type, for example configs for ConfigTable and
 * complianceshares for ComplianceShareTable. ShareDACLTable has no set here and is reached through
 * ComplianceShareTable.sharedacls.
 */
using NorveNex.Models;
using GarroLia;
using System.Data.Entity;

namespace NorveNex
{
    public partial class NorveNexContext : DbAuditDataContext<DbAuditTableBase>
    {
        public NorveNexContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
        }

        public DbSet<ConfigTable> configs { get; set; }
        public DbSet<SIEMCompleteRuntimeTable> siemcompleteruntimes { get; set; }
        public DbSet<ArchiveRepositoryTable> archiverepositorys { get; set; }
        public DbSet<ComplianceLogArchiveTable> compliancelogarchives { get; set; }
        public DbSet<ComplianceHotfixTable> compliancehotfixs { get; set; }
        public DbSet<ComplianceMSITable> compliancemsis { get; set; }
        public DbSet<ComplianceShareAccessTable> complianceshareaccesss { get; set; }
        public DbSet<ComplianceShareTable> complianceshares { get; set; }
        public DbSet<ComplianceAccountManagementTable> complianceaccountmanagements { get; set; }
        public DbSet<ComplianceComputerManagementTable> compliancecomputermanagements { get; set; }
        public DbSet<ComplianceDSObjectTable> compliancedsobjects { get; set; }
        public DbSet<ComplianceFileSystemTable> compliancefilesystems { get; set; }
        public DbSet<ComplianceGroupManagementTable> compliancegroupmanagements { get; set; }
        public DbSet<ComplianceHostSessionTable> compliancehostsessions { get; set; }
        public DbSet<ComplianceKerberosAuthTable> compliancekerberosauths { get; set; }
        public DbSet<ComplianceLogonLogoffTable> compliancelogonlogoffs { get; set; }
        public DbSet<ComplianceNPSOperationTable> compliancenpsoperations { get; set; }
        public DbSet<CompliancePolicyChangeTable> compliancepolicychanges { get; set; }
        public DbSet<ComplianceProcessEventTable> complianceprocessevents { get; set; }
        public DbSet<ComplianceSystemEventTable> compliancesystemevents { get; set; }
        public DbSet<ComplianceTaskEventTable> compliancetaskevents { get; set; }
        public DbSet<PolicyTable> policys { get; set; }
        public DbSet<PerfValueTable> perfvalues { get; set; }
        public DbSet<WaterMarkTable> watermarks { get; set; }

        /// <summary>
        /// Overrides the base hook by returning null, so this context hands no audit entity set to
        /// its caller.
        /// </summary>
        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
   }

}
