// Stand-in for EntityFramework.SqlServerCompact (not served; SQL Server Compact does not run here).
// The EF provider services of System.Data.SQLite.EF6 do the work; commands they make are wrapped as SqlCeCommand
// so that they run on the SqlCeConnection of the context.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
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
            new SqlCeProviderManifest(Inner.GetProviderManifest(manifestToken));

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            new SqlCeCommandDefinition(Inner.CreateCommandDefinition(((SqlCeProviderManifest)providerManifest).Inner, commandTree));

        // The SQLite manifest, plus the "rowversion" store type of SQL Server Compact (IsRowVersion/[Timestamp] columns).
        private sealed class SqlCeProviderManifest : DbProviderManifest
        {
            internal readonly DbProviderManifest Inner;
            private readonly PrimitiveType rowversion;

            public SqlCeProviderManifest(DbProviderManifest inner)
            {
                Inner = inner;
                string xml = "<ProviderManifest Namespace='" + inner.NamespaceName + "' xmlns='http://schemas.microsoft.com/ado/2006/04/edm/providermanifest'>" +
                             "<Types><Type Name='rowversion' PrimitiveTypeKind='Binary'><FacetDescriptions>" +
                             "<MaxLength DefaultValue='8' Constant='true' /><FixedLength DefaultValue='true' Constant='true' />" +
                             "</FacetDescriptions></Type></Types><Functions /></ProviderManifest>";
                rowversion = new RowVersionManifest(XmlReader.Create(new IO.StringReader(xml))).GetStoreTypes().Single();
            }

            public override string NamespaceName => Inner.NamespaceName;
            public override ReadOnlyCollection<PrimitiveType> GetStoreTypes() => Inner.GetStoreTypes().Concat(new[] { rowversion }).ToList().AsReadOnly();
            public override ReadOnlyCollection<EdmFunction> GetStoreFunctions() => Inner.GetStoreFunctions();
            public override ReadOnlyCollection<FacetDescription> GetFacetDescriptions(EdmType edmType) =>
                edmType == rowversion ? rowversion.FacetDescriptions : Inner.GetFacetDescriptions(edmType);
            public override TypeUsage GetEdmType(TypeUsage storeType) =>
                storeType.EdmType == rowversion ? RowVersionManifest.Binary8 : Inner.GetEdmType(storeType);
            /// <summary>
            /// EDM types map to SQLite's store types here, not to the SQL Server Compact types such
            /// as nvarchar or ntext that the real provider uses, and rowversion is recognised only
            /// when going from a store type to an EDM type.
            /// </summary>
            public override TypeUsage GetStoreType(TypeUsage edmType) => Inner.GetStoreType(edmType);
            protected override XmlReader GetDbInformation(string informationType) => Inner.GetInformation(informationType);
            public override bool SupportsEscapingLikeArgument(out char escapeCharacter) => Inner.SupportsEscapingLikeArgument(out escapeCharacter);
            public override string EscapeLikeArgument(string argument) => Inner.EscapeLikeArgument(argument);
        }

        private sealed class RowVersionManifest : DbXmlEnabledProviderManifest
        {
            internal static readonly TypeUsage Binary8 = TypeUsage.CreateBinaryTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Binary), true, 8);
            public RowVersionManifest(XmlReader reader) : base(reader) { }
            public override TypeUsage GetEdmType(TypeUsage storeType) => Binary8;
            public override TypeUsage GetStoreType(TypeUsage edmType) => throw new NotSupportedException();
            protected override XmlReader GetDbInformation(string informationType) => throw new NotSupportedException();
        }

        private sealed class SqlCeCommandDefinition : DbCommandDefinition
        {
            private readonly DbCommandDefinition inner;

            public SqlCeCommandDefinition(DbCommandDefinition inner) { this.inner = inner; }

            public override DbCommand CreateCommand() => new SqlCeCommand(inner.CreateCommand());
        }
    }
}
