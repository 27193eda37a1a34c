using System.Data.Entity;

namespace EvbeRen
{
    public partial class PelvatraOmegaforSQLServer_DataContext
    {
        // The rule table's ROWVERSION is a server-made row version on this back end.
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>().Property(c => c.RowVersion).IsRowVersion();
        }
    }
}
