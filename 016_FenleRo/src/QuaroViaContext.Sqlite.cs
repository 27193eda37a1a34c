using System.Data.Entity;
using RalriTor;

namespace FenleRo {
    [DbConfigurationType(typeof(SqliteDbConfiguration))]
    public partial class QuaroViaContext : QuaroVia.QuaroViaContext {
        public QuaroViaContext(string connectionString, bool bLog) : base(connectionString, bLog) {
            Database.SetInitializer<QuaroViaContext>(null);
        }
    }
}
