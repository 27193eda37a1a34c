using System.Data.Entity;

namespace DraviTra
{
    /// <summary>
    /// The Exchange rule context on SQL Server Compact: TorvoRia's mapping of the VALNEVO_OMEGA_EXCHANGE_RULE tables,
    /// with the SQL Server Compact provider and the server-made ROWVERSION.
    /// </summary>
    [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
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
