/*
 * Exposes rule entities through a single DbSet of the base OmegaSDKRuleTable type on an auditing
 * context whose constructor forwards the connection string and log flag unchanged.
 */
using System.Linq;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

using RalriTor;
using SynoRa.Models;

using GarroLia;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;

namespace SynoRa
{
    // derive from RalriTor.PortalDataContextBase or
    // derive from DbAuditDataContext<DbAuditTableBase> for auditing changes to tables
    public class SynoRaContext : DbAuditDataContext<DbAuditTableBase>
    {
        public SynoRaContext(string connectionString, bool bLog) :
            base(connectionString, bLog)
        {
        }

        public DbSet<OmegaSDKRuleTable> omegasdkrules { get; set; }

        /// <summary>
        /// Returns null instead of a DbSet, so this context supplies no audit entity set to its
        /// base.
        /// </summary>
        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null;
        }
    }
}
