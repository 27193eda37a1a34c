/*
 * Entity Framework context that forwards connection string and logging flag to its base, disabling
 * database initialization.
 */
using System.Data.Entity;

namespace CalleDex
{
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public partial class QuaroViaContext : QuaroVia.QuaroViaContext
    {
        public QuaroViaContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the database for
            // this context type.
            Database.SetInitializer<QuaroViaContext>(null);
        }
    }
}
