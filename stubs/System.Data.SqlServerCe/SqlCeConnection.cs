// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0 is not served and does not run here).
// A SqlCeConnection is a System.Data.SQLite connection on the same file ("Data Source=x.sdf").
using System.Data.Common;
using System.Data.SQLite;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EntityFramework.SqlServerCompact")]

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Passes isolationLevel to SQLite's BeginTransaction, not to SQL Server Compact's transaction
    /// engine.
    /// </summary>
    public sealed class SqlCeConnection : DbConnection
    {
        internal readonly SQLiteConnection Inner;

        public SqlCeConnection() : this(null) { }

        public SqlCeConnection(string connectionString)
        {
            Inner = new SQLiteConnection(connectionString);
            Inner.StateChange += (sender, e) => OnStateChange(e);
        }

        public override string ConnectionString { get => Inner.ConnectionString; set => Inner.ConnectionString = value; }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Close() => Inner.Close();

        public override void Open()
        {
            try { Inner.Open(); }
            catch (SQLiteException ex) { throw new SqlCeException(ex.Message, ex); }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel));

        protected override DbCommand CreateDbCommand() => new SqlCeCommand(null, this);

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }

        // SQL Server Compact answers "TABLES" and "Columns" with INFORMATION_SCHEMA rows; restrictions are
        // { catalog, schema, table }. Read here from the SQLite catalogue.
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            string table = restrictionValues != null && restrictionValues.Length > 2 ? restrictionValues[2] : null;
            var dt = new DataTable(collectionName);
            if (string.Compare(collectionName, "TABLES", true) == 0)
            {
                dt.Columns.Add("TABLE_NAME", typeof(string));
                using (var cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND (@t IS NULL OR name = @t COLLATE NOCASE)", Inner))
                {
                    cmd.Parameters.AddWithValue("@t", table);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read()) dt.Rows.Add(r.GetString(0));
                }
                return dt;
            }
            if (string.Compare(collectionName, "Columns", true) == 0)
            {
                dt.Columns.Add("TABLE_NAME", typeof(string));
                dt.Columns.Add("COLUMN_NAME", typeof(string));
                dt.Columns.Add("DATA_TYPE", typeof(string));
                dt.Columns.Add("CHARACTER_MAXIMUM_LENGTH", typeof(object));
                dt.Columns.Add("IS_NULLABLE", typeof(string));
                using (var cmd = new SQLiteCommand("SELECT name, type, [notnull] FROM pragma_table_info(@t)", Inner))
                {
                    cmd.Parameters.AddWithValue("@t", table);
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            // "[nvarchar](256)" -> nvarchar, 256
                            string type = r.GetString(1).Replace("[", "").Replace("]", "").Trim();
                            object width = DBNull.Value;
                            int p = type.IndexOf('(');
                            if (p >= 0)
                            {
                                if (int.TryParse(type.Substring(p + 1).TrimEnd(')', ' '), out int w)) width = w;
                                type = type.Substring(0, p).Trim();
                            }
                            dt.Rows.Add(table, r.GetString(0), type.ToLowerInvariant(), width, r.GetInt64(2) != 0 ? "NO" : "YES");
                        }
                }
                return dt;
            }
            return Inner.GetSchema(collectionName, restrictionValues);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection;
        internal readonly DbTransaction Inner;

        internal SqlCeTransaction(SqlCeConnection connection, DbTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    [Serializable]
    public class SqlCeException : DbException
    {
        /// <summary>
        /// Keeps only a message and an inner exception; the real SqlCeException also reports
        /// NativeError and an Errors collection, which this stub lacks.
        /// </summary>
        public SqlCeException(string message, Exception inner) : base(message, inner) { }
        private SqlCeException(Runtime.Serialization.SerializationInfo info, Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    // Creates the database file named by "Data Source".
    public sealed class SqlCeEngine : IDisposable
    {
        public string LocalConnectionString { get; set; }

        public SqlCeEngine() { }
        public SqlCeEngine(string connectionString) { LocalConnectionString = connectionString; }

        public void CreateDatabase()
        {
            string file = new SQLiteConnectionStringBuilder(LocalConnectionString).DataSource;
            if (System.IO.File.Exists(file))
                throw new SqlCeException("The database file already exists: " + file, null);
            SQLiteConnection.CreateFile(file);
        }

        public void Dispose() { }
    }

    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => new SqlCeCommand();
        /// <summary>
        /// Gives a System.Data.SQLite parameter, whereas the real SqlCeProviderFactory creates a
        /// SqlCeParameter.
        /// </summary>
        public override DbParameter CreateParameter() => new SQLiteParameter();
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new SQLiteConnectionStringBuilder();
    }
}
