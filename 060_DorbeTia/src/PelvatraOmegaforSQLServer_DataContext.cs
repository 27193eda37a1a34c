/*
 * Subclasses the base data context so Entity Framework uses the SQL Server configuration type
 * named in the attribute and never initializes the database.
 */
using System.Data.SqlClient;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;
using PelvatraOmegaforSQLServer_DATA;

namespace DorbeTia
{
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public partial class PelvatraOmegaforSQLServer_DataContext : PelvatraOmegaforSQLServer_DATA.PelvatraOmegaforSQLServer_DataContext
    {
        public PelvatraOmegaforSQLServer_DataContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the schema for
            // this context type, so the database must already exist.
            Database.SetInitializer<PelvatraOmegaforSQLServer_DataContext>(null);
        }
    }
}
