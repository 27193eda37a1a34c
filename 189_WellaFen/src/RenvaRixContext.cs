using System;
using System.Data.Entity;

namespace WellaFen
{
    // The Active Directory rules on SQL Server: the table mapping stands once, in SelsaTec's context; the
    // rule table's ROWVERSION is a server-made row version here.
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public class RenvaRixContext : SelsaTec.RenvaRixContext
    {
        public RenvaRixContext(String connectionString, Boolean bLog) : base(connectionString, bLog)
        {
            Database.SetInitializer<RenvaRixContext>(null);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>().Property(c => c.RowVersion).IsRowVersion();
        }
    }
}
