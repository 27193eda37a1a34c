using System.Data.Entity;

namespace QuariRix
{
    /// <summary>
    /// SQL Server context of the SNMP rule tables: the table mapping of the SQL Server Compact context (IxbeNia), on SQL Server.
    /// </summary>
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public class SynoRaContext : SynoRa.SynoRaContext
    {
        public SynoRaContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            Database.SetInitializer<SynoRaContext>(null);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            IxbeNia.SynoRaContext.MapSnmpRules(modelBuilder);
        }
    }
}
