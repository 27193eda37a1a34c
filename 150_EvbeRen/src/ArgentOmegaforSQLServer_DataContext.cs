/*
 * Subclasses a data context, binds it to a named Entity Framework configuration type, and turns
 * off database initialization for it.
 */
using System.Data.Entity;

namespace EvbeRen {
    [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
    public partial class PelvatraOmegaforSQLServer_DataContext : PelvatraOmegaforSQLServer_DATA.PelvatraOmegaforSQLServer_DataContext {
        public PelvatraOmegaforSQLServer_DataContext(string connectionString, bool bLog) : base(connectionString, bLog) {
            // A null initializer stops Entity Framework from creating or checking the database;
            // the setting is per context type, not per instance.
            Database.SetInitializer<PelvatraOmegaforSQLServer_DataContext>(null);
        }
    }
}
