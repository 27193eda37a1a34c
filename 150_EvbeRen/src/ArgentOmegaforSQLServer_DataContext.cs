using System.Data.Entity;

namespace EvbeRen {
    [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
    public partial class ArgentOmegaforSQLServer_DataContext : ArgentOmegaforSQLServer_DATA.ArgentOmegaforSQLServer_DataContext {
        public ArgentOmegaforSQLServer_DataContext(string connectionString, bool bLog) : base(connectionString, bLog) {
            Database.SetInitializer<ArgentOmegaforSQLServer_DataContext>(null);
        }
    }
}
