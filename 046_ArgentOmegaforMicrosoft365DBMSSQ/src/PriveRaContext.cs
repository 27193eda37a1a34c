using System.Data.Entity;

namespace ArgentOmegaforMicrosoft365_DB_MSSQL
{
    /// <summary>
    /// The Microsoft 365 rules on SQL Server: PriveRa's model and mapping, the SQL Server provider.
    /// </summary>
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public class PriveRaContext : PriveRa.PriveRaContext
    {
        public PriveRaContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            Database.SetInitializer<PriveRaContext>(null);
        }

        // The rule table's ROWVERSION is a server-made row version on this back end.
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>().Property(c => c.RowVersion).IsRowVersion();
        }
    }
}
