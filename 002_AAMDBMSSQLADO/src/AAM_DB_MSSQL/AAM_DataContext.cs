/*
 * Wraps the shared data context for SQL Server and turns off automatic database setup.
 */
using AAM_DATA;
using System.Data.Entity;

namespace AAM_DB_MSSQL
{

    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public partial class AAM_DataContext : AAM_DATA.AAM_DataContext
    {

        public AAM_DataContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework creating or changing the schema, so the
            // database must already exist.
            Database.SetInitializer<AAM_DataContext>(null);
        }

    }
}
