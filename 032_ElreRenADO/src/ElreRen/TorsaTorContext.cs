/*
 * Adapts the shared TorsaTor context to SQLite through the EF6 configuration attribute, with no
 * database initializer and row versioning reported as off.
 */
using RalriTor;
using System.Data.Entity;

namespace ElreRen
{
    [DbConfigurationType(typeof(SqliteDbConfiguration))]
    public partial class TorsaTorContext : TorsaTor.TorsaTorContext
    {
        public TorsaTorContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            Database.SetInitializer<TorsaTorContext>(null);
        }

        protected override bool UseRowVersion { get { return false; } }
    }
}
