using System.Data.Entity;
using RalriTor;
using GarroLia;

namespace PelvatraOmegaforSQLServer_DATA
{
    /// <summary>
    /// The SQL Server monitoring product's rules: one table of rules (one row per rule, its type in DISCRIMINATOR)
    /// and the child tables of the service, performance and PowerShell rules.
    /// </summary>
    public partial class PelvatraOmegaforSQLServer_DataContext : DbAuditDataContext<DbAuditTableBase>
    {
        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        /// <param name="bLog">audit entries are written into the database when true</param>
        public PelvatraOmegaforSQLServer_DataContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
        }

        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
