/*
 * Derives from the base context, selects the SqlServerDbConfiguration type and turns off database
 * initialization.
 */
using System.Data.Entity;
using RalriTor;

namespace TelroVel
{
    [DbConfigurationType(typeof(SqlServerDbConfiguration))]
    public partial class TorsaTorContext : TorsaTor.TorsaTorContext
    {
        public TorsaTorContext(string connectionString, bool bLog)
            : base(connectionString, bLog) {
            // A null initializer stops Entity Framework from creating or checking the database
            // schema for this context type.
            Database.SetInitializer<TorsaTorContext>(null);
        }
    }
}
