using System.Data.Entity;
using RalriTor;

namespace FenleRo {
    [DbConfigurationType(typeof(SqliteDbConfiguration))]
    public partial class QuaroViaContext : QuaroVia.QuaroViaContext {
        public QuaroViaContext(string connectionString, bool bLog) : base(connectionString, bLog) {
            Database.SetInitializer<QuaroViaContext>(null);
        }

        // SQLite has no server-stamped row version: ROWVERSION ([Timestamp] in the models) stays a plain column here
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.TimestampAttributeConvention>();
        }
    }
}
