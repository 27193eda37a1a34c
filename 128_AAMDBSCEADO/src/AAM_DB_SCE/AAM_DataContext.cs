using System.Linq;
using System.Data.Entity;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;

namespace AAM_DB_SCE {
  // Need this to get around:
  // "EntityCommandExecutionException: An error occurred while reading from the store provider's data reader.
  //  See the inner exception for details."
  [DbConfigurationType("RalriTor.SqlServerCeDbConfiguration, RalriTor")]
  public partial class AAM_DataContext : AAM_DATA.AAM_DataContext {
    public AAM_DataContext(string connectionString, bool bLog)
      : base(connectionString, bLog) {
      Database.SetInitializer<AAM_DataContext>(null);
    }
  }
}
