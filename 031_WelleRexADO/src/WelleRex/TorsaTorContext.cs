/*
 * Entity Framework context configured for SQL Server Compact that passes its arguments to the base
 * context and turns off database initialization.
 */
using RalriTor;
using log4net;
using System.Data.Entity;

namespace WelleRex
{
    [DbConfigurationType(typeof(SqlServerCeDbConfiguration))]
    public partial class TorsaTorContext : TorsaTor.TorsaTorContext
    {
        public TorsaTorContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the database for
            // this context type.
            Database.SetInitializer<TorsaTorContext>(null);
        }
    }
}
