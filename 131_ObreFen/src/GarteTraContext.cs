/*
 * Entity Framework context that applies the DbConfiguration type named in its attribute and passes
 * its arguments unchanged to the base context.
 */
namespace ObreFen
{
    using System.Data.Common;
    using System.Data.Entity;

    [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
    public partial class GarteTraContext : GarteTra.GarteTraContext
    {
        public GarteTraContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the database for
            // this context type, so the existing schema is used as is.
            Database.SetInitializer<GarteTraContext>(null);
        }
    }
}
