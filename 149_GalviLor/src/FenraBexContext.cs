/*
 * Binds the VMware rule context to the SQLite provider configuration named in the attribute.
 */
using System.Data.Entity;

namespace GalviLor
{
    /// <summary>
    /// The VMware rule context on SQLite.
    /// </summary>
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public class FenraBexContext : FenraBex.FenraBexContext
    {
        public FenraBexContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            // A null initializer keeps Entity Framework from creating or changing the database on
            // first use.
            Database.SetInitializer<FenraBexContext>(null);
        }
    }
}
