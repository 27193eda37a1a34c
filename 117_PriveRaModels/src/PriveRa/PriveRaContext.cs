using System.Data.Entity;
using GarroLia;
using PriveRa.Models;

namespace PriveRa
{
    /// <summary>
    /// Database context for PriveRaContext
    /// </summary>
    public partial class PriveRaContext : DbAuditDataContext<DbAuditTableBase>
    {
        public DbSet<RalriTor.OmegaSDKRuleTable> omegasdkrules { get; set; }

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
