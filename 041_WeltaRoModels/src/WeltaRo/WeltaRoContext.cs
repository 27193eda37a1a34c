using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity;
using GarroLia;

namespace WeltaRo
{
    public class WeltaRoContext : DbAuditDataContext<DbAuditTableBase>
    {
        public WeltaRoContext(string connectionString, bool bLog)
            : base(connectionString,bLog) { }

        public override  DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
