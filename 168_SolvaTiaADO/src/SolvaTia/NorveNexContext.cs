/*
 * Adapts the base context with its own DbConfiguration type, no database initializer, and row
 * versioning switched off.
 */
namespace SolvaTia
{
    using System.Data.Entity;

    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public partial class NorveNexContext:NorveNex.NorveNexContext
    {
        public NorveNexContext(string connectionString, bool bLog)
            : base(connectionString, bLog)
        {
            // A null initializer stops Entity Framework from creating or checking the schema for
            // this context type.
            Database.SetInitializer<NorveNexContext>(null);
        }      

        protected override bool UseRowVersion { get { return false; } }
    }
}
