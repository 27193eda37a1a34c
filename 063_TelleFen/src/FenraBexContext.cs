using System.Data.Entity;

namespace TelleFen
{
    /// <summary>
    /// The VMware rule context on SQL Server; the rule table's ROWVERSION is a server-made row version here.
    /// </summary>
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public class FenraBexContext : FenraBex.FenraBexContext
    {
        public FenraBexContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            Database.SetInitializer<FenraBexContext>(null);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>().Property(c => c.RowVersion).IsRowVersion();
        }
    }
}
