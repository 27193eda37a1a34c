/*
 * Binds the shared AOF context to the `RalriTor.SqlServerDbConfiguration` settings and passes a
 * null initializer, so Entity Framework never creates or alters the schema.
 */
using System.Data.Entity;

namespace AOF_DB_MSSQL
{
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public partial class AOF_DataContext : AOF_DATA.AOF_DataContext
    {
        public AOF_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            Database.SetInitializer<AOF_DataContext>(null);
        }
    }
}
