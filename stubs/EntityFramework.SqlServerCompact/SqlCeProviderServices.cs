// Stand-in for EntityFramework.SqlServerCompact (not served; SQL Server Compact does not run here).
// The EF provider services of System.Data.SQLite.EF6 do the work; commands they make are wrapped as SqlCeCommand
// so that they run on the SqlCeConnection of the context.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.SqlServerCe;
using System.Data.SQLite.EF6;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";

        public static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

        private static DbProviderServices Inner =>
            (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));

        private SqlCeProviderServices() { }

        private static DbConnection Unwrap(DbConnection connection) => (connection as SqlCeConnection)?.Inner ?? connection;

        protected override string GetDbProviderManifestToken(DbConnection connection) =>
            Inner.GetProviderManifestToken(Unwrap(connection));

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) =>
            Inner.GetProviderManifest(manifestToken);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            new SqlCeCommandDefinition(Inner.CreateCommandDefinition(providerManifest, commandTree));

        private sealed class SqlCeCommandDefinition : DbCommandDefinition
        {
            private readonly DbCommandDefinition inner;

            public SqlCeCommandDefinition(DbCommandDefinition inner) { this.inner = inner; }

            public override DbCommand CreateCommand() => new SqlCeCommand(inner.CreateCommand());
        }
    }
}
