/*
 * Subclasses the base context, binds it by attribute to a SQLite EF configuration type, and
 * disables database initialization.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using GarteTra;

using log4net;

namespace SydaLin
{
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public partial class GarteTraContext: GarteTra.GarteTraContext
    {
        public GarteTraContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the schema, so
            // the database must already match the model.
            Database.SetInitializer<GarteTraContext>(null);
        }
    }
}
