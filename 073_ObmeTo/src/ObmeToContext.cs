using GarroLia;
using System.Data.Entity;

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
        
        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
