using GarroLia;
using System.Data.Entity;

namespace RenvaRix
{
    public class RenvaRixContext : DbAuditDataContext<DbAuditTableBase>
    {
        public DbSet<RalriTor.OmegaSDKRuleTable> omegasdkrules { get; set; }

        #region Constructor   

        //This constructor is required for some reason...
        public RenvaRixContext(string connectionString, bool bLog) : base(connectionString, bLog) 
        {       
                           
        }
        #endregion

        public override DbSet<DbAuditTableBase> GetAuditEntities() 
        {            
            return null; //There are no auditable tables so this function is not supported.                 
        }
    }
}
