/*
 * Entity Framework context that hands a connection string and logging flag to its base and turns
 * off database initialization.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace DraleBex
{
    [DbConfigurationTypeAttribute("RalriTor.SqliteDbConfiguration, RalriTor")]
    public partial class WellaFenContext : WellaFen.WellaFenContext
    {
        public WellaFenContext(string connectionString, Boolean bLog)
            : base(connectionString, bLog)
        {
            // A null initializer makes Entity Framework never create or migrate the database for
            // this context type.
            Database.SetInitializer<WellaFenContext>(null);

        }

    }
}
