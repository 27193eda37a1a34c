using System.Data.Entity;

namespace SyviZa
{
    /// <summary>
    /// The Microsoft 365 rules on SQLite: PriveRa's model and mapping, the SQLite provider; ROWVERSION is a plain column here.
    /// </summary>
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public class PriveRaContext : PriveRa.PriveRaContext
    {
        public PriveRaContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            Database.SetInitializer<PriveRaContext>(null);
        }
    }
}
