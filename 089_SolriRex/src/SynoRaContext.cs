using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using RalriTor;

namespace SolriRex
{
    /// <summary>
    /// SQLite context of the SNMP rule tables: the table mapping of the SQL Server Compact context (IxbeNia), on SQLite.
    /// </summary>
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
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
            // SQLite makes no row version: ROWVERSION is a plain nullable column here.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.RowVersion).IsConcurrencyToken(false).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None).HasColumnType("blob");
        }
    }
}
