using System.Data.Entity;

namespace ZenteTra
{
    public partial class GarteTraContext
    {
        // The rule table's ROWVERSION is a server-made row version on this back end.
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>().Property(c => c.RowVersion).IsRowVersion();
        }
    }
}
