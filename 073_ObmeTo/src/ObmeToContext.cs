/*
 * This Entity Framework context exposes rule rows through one DbSet and passes both constructor
 * arguments straight to its base.
 */
using GarroLia;
using System.Data.Entity;
using RalriTor;

namespace ObmeTo
{
    //
    // Entity Framework database context
    //
    public class ObmeToContext : DbAuditDataContext<DbAuditTableBase>
    {
        public ObmeToContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
        }
        
        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            // No audit set is supplied, so callers receive null.
            return null;
        }
    }
}
