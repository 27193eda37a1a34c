/*
 * Entity Framework context built on the audit data base class that exposes rule rows through one
 * set and returns null as its audit entity set.
 */
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity;
using GarroLia;
using RalriTor;

namespace WeltaRo
{
    public class WeltaRoContext : DbAuditDataContext<DbAuditTableBase>
    {
        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        public WeltaRoContext(string connectionString, bool bLog)
            : base(connectionString,bLog) { }

        public override  DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
