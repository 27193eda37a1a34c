/*
 * Binds the shared data context to a SQLite Entity Framework configuration through the attribute
 * and passes construction arguments to the base.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using AOF_DATA;

namespace AOF_DB_SQLITE
{
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public partial class AOF_DataContext : AOF_DATA.AOF_DataContext
    {
        public AOF_DataContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the schema, so
            // the database must already exist.
            Database.SetInitializer<AOF_DataContext>(null);
        }
    }
}
