/*
 * Derives from the base context, passing both constructor arguments unchanged, applies the
 * attribute-named DbConfiguration, and turns off database initialization.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;

namespace ZalleVex
{
    [DbConfigurationType("RalriTor.SqlServerDbConfiguration, RalriTor")]
    public partial class NorveNexContext : NorveNex.NorveNexContext
    {
        public NorveNexContext(String connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // A null initializer keeps Entity Framework from creating or checking the schema for
            // this context type.
            Database.SetInitializer<NorveNexContext>(null);
        }
    }
}
