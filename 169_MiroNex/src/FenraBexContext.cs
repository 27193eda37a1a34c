/*
 * Subclasses an Entity Framework context to use the RalriTor SQL Server Compact configuration,
 * skip database initialization, and treat the rule table's RowVersion as a concurrency token.
 */
using RalriTor;
using FenraBex.Models;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace MiroNex
{
    [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
    public class FenraBexContext : FenraBex.FenraBexContext
    {
        public FenraBexContext(string connectionString, bool bLog):base(connectionString, bLog)
        {
            // A null initializer stops EF from creating or checking the database, so the schema
            // must already exist.
            Database.SetInitializer<FenraBexContext>(null);
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // Updates fail with a concurrency exception when the stored RowVersion no longer
            // matches.
            modelBuilder.Entity<OmegaSDKRuleTable>().Property(c => c.RowVersion).IsRowVersion();
        }
    }
}
