using System.Data.Entity;

namespace NorlaNia
{
    /// <summary>
    /// SQL Server context of the Web Defender rule tables: the table mapping of the SQL Server Compact context (IxmeBex), on SQL Server.
    /// </summary>
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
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
        }
    }
}
