/*
 * Entity Framework context over the rule tables: it exposes one DbSet of OmegaSDKRuleTable, and
 * its constructor passes the connection string and logging flag unchanged to DbAuditDataContext.
 */
using System.Data.Entity;
using System.Data.SqlClient;

using GarroLia;
using RalriTor;

namespace GarteTra
{
    public partial class GarteTraContext : DbAuditDataContext<GarroLia.DbAuditTableBase>
    {
        
        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        public GarteTraContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        { 
        }        

        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }


    }
}
