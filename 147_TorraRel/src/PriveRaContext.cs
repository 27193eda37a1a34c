using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Configuration;
using PriveRa.Models;

namespace TorraRel
{
    [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
    public class PriveRaContext : PriveRa.PriveRaContext
    {
        public PriveRaContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            Database.SetInitializer<PriveRaContext>(null);
        }

        // The rule table's ROWVERSION is a server-made row version on this back end; the mapping is PriveRa.PriveRaContext's.
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<RalriTor.OmegaSDKRuleTable>().Property(c => c.RowVersion).IsRowVersion();
        }
    }
}
