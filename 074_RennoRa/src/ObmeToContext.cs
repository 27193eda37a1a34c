using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using RalriTor;

namespace RennoRa
{
    /// <summary>
    /// SQLite context of the Web Defender rule tables: the table mapping of the SQL Server Compact context (IxmeBex), on SQLite.
    /// </summary>
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public class ObmeToContext : ObmeTo.ObmeToContext
    {
        public ObmeToContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            Database.SetInitializer<ObmeToContext>(null);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            IxmeBex.ObmeToContext.MapWebDefenderRules(modelBuilder);
            // SQLite makes no row version: ROWVERSION is a plain nullable column here.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.RowVersion).IsConcurrencyToken(false).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None).HasColumnType("blob");
        }
    }
}
