using System.Data.Entity;

namespace SolviVex
{
    /// <summary>
    /// The Exchange rule context on SQL Server: TorvoRia's mapping of the VALNEVO_OMEGA_EXCHANGE_RULE tables,
    /// with the SQL Server provider and the server-made ROWVERSION.
    /// </summary>
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public class WeltaRoContext : WeltaRo.WeltaRoContext
    {
        public WeltaRoContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            Database.SetInitializer<WeltaRoContext>(null);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            TorvoRia.WeltaRoContext.MapRules(modelBuilder);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>().Property(c => c.RowVersion).IsRowVersion();
        }
    }
}
