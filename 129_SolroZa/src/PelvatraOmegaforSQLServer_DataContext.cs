/*
 * Subclasses the base data context under an Entity Framework configuration type named by string,
 * passing the connection string and log flag straight through.
 */
using PelvatraOmegaforSQLServer_DATA;
using System.Data.Entity;

namespace SolroZa
{
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public partial class PelvatraOmegaforSQLServer_DataContext: PelvatraOmegaforSQLServer_DATA.PelvatraOmegaforSQLServer_DataContext
    {
        public PelvatraOmegaforSQLServer_DataContext(string connectionString, bool bLog): base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or changing the database for
            // this context type on first use.
            Database.SetInitializer<PelvatraOmegaforSQLServer_DataContext>(null);
        }
    }
}
