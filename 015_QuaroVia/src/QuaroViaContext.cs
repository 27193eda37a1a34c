/*
 * Entity Framework data context, built on DbAuditDataContext, that exposes one DbSet per record
 * model. It passes its connection string and bLog flag straight to the base constructor.
 */
using System.ComponentModel.DataAnnotations.Schema;

using System.Data.Entity;

using System.Data.Entity.ModelConfiguration.Conventions;


using QuaroVia.Models;

using GarroLia;



namespace QuaroVia
{
  public partial class QuaroViaContext : DbAuditDataContext<DbAuditTableBase>
  {
    /// <summary>

    /// This constructor accepts a connection string used to instantiate the underlying System.Data.Entity.DbContext

    /// for this data context.

    /// </summary>

    #pragma warning disable 1591
    public QuaroViaContext(string connectionString, bool bLog)

      : base(connectionString, bLog)

    {



    }

    #pragma warning restore 1591

    public DbSet<MonitoringGroupTable> monitoringgroups { get; set; }

    public DbSet<OmegaKnownApplicationTable> omegaknownapplications { get; set; }

    public DbSet<NetworkGroupTable> networkgroups { get; set; }

    public DbSet<EntityTable> entitys { get; set; }

    public DbSet<DeviceConfigurationTable> deviceconfigurations { get; set; }

    public DbSet<OmegaCredentialTable> omegacredentials { get; set; }



    /// <summary>
    /// Supplies no audit set: the override returns null, so anything calling it on this context
    /// receives null.
    /// </summary>
    public override DbSet<DbAuditTableBase> GetAuditEntities()
    {
      return null;
    }
  }

}
