using System.Data.Entity;
using RalriTor;
using RalriTor.Helper;
using GarroLia;

using System.Data.Entity.ModelConfiguration.Conventions;

namespace WellaFen
{
    public partial class WellaFenContext : DbAuditDataContext<DbAuditTableBase>
    {
        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        /// <summary>
        /// constructor to create
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="bLog">
        /// audit auditEntries in a database table. true: auditEntries are written into the database
        /// </param>
        public WellaFenContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
        }

        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }

    }
}
