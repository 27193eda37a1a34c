using System.Data.Entity;

namespace AlbeLor
{
    [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]

    public partial class QuaroViaContext : QuaroVia.QuaroViaContext
    {

        public QuaroViaContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            Database.SetInitializer<QuaroViaContext>(null);
            // Comment the above line to let to do a database creation automatically
        }
    }
}
