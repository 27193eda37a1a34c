using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.Entity.Infrastructure;

using RalriTor;

namespace AAM_DB_SQLITE
{
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    
    public partial class AAM_DataContext : AAM_DATA.AAM_DataContext
    {
        public AAM_DataContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            Database.SetInitializer<AAM_DataContext>(null);
        }

        // SQLite has no server-stamped row version: ROWVERSION ([Timestamp] in the models) stays a plain column here
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.TimestampAttributeConvention>();
        }

    }

}
