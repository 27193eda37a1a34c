/*
 * Entity Framework context that reuses the base constructor and turns off database initialization.
 */
using System.Data.Entity;

namespace ZenteTra
{
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public partial class GarteTraContext : GarteTra.GarteTraContext

    {
        public GarteTraContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            // A null initializer stops EF from creating or checking the schema for this context
            // type.
            Database.SetInitializer<GarteTraContext>(null);
        }
    }
}
