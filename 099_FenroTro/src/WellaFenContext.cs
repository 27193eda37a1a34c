/*
 * Derives from the base context of the same name, passing both constructor arguments through and
 * disabling database initialization.
 */
using System;

using System.Data.Entity;

using WellaFen;

using log4net;

namespace FenroTro
{
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public partial class WellaFenContext : WellaFen.WellaFenContext
    {
        public WellaFenContext(string connectionString, Boolean bLog)
            : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the database
            // schema for this context type.
            Database.SetInitializer<WellaFenContext>(null);
        }
    }
}
