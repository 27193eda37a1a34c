/*
 * Entity Framework context that hands the connection string and logging flag to its audit-aware
 * base class and exposes the rule table as the omegasdkrules set.
 */
using RalriTor;
using GarroLia;
using System.Data.Entity;

namespace FenraBex
{
    public partial class FenraBexContext : DbAuditDataContext<DbAuditTableBase>

    {
        public FenraBexContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {

        }

        #region VMware entities

        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        #endregion VMware entities


        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
