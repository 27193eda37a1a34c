/*
 * Entity Framework context that passes its arguments to the base context and switches off database
 * initialization for this type.
 */
using System.Data.Entity.ModelConfiguration;
using WellaFen;

namespace DraraNor
{
    [System.Data.Entity.DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
    public partial class WellaFenContext : WellaFen.WellaFenContext
    {
        public WellaFenContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {            
            // A null initializer stops Entity Framework from creating or checking the database for
            // every instance of this context type.
            System.Data.Entity.Database.SetInitializer<WellaFenContext>(null);
        }

    }
}
