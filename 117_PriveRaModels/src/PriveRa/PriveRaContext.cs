using System.Data.Entity;
using GarroLia;
using PriveRa.Models;

namespace PriveRa
{
    /// <summary>
    /// Database context for PriveRaContext
    /// </summary>
    public class PriveRaContext : DbAuditDataContext<DbAuditTableBase>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionString">Database connection string.</param>
        /// <param name="bLog">Whether or not to log all database calls.</param>
        public PriveRaContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {   
        }

        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
