/*
 * Subclasses the base context, passing its connection string and logging flag through, with the
 * configuration type resolved from an assembly-qualified name.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Common;
using System.Data.Entity.Core.Common;

namespace CyvaVan
{
    [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
    public partial class NorveNexContext : NorveNex.NorveNexContext
    {
        public NorveNexContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the schema for
            // this context type.
            Database.SetInitializer<NorveNexContext>(null); // disable
        }
    }
}
