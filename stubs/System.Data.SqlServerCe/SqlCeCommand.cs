// Stand-in for System.Data.SqlServerCe (SQL Server Compact 4.0 is not served and does not run here).
// A SqlCeCommand runs its text through a System.Data.SQLite command on the connection's SQLite connection.
using System.Data.Common;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        internal readonly DbCommand Inner;
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;

        public SqlCeCommand() : this(null, null) { }
        public SqlCeCommand(string commandText) : this(commandText, null) { }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            Inner = new SQLiteCommand(commandText);
            Connection = connection;
        }

        // Wraps a command made by the SQLite EF6 provider (see EntityFramework.SqlServerCompact).
        public SqlCeCommand(DbCommand inner) { Inner = inner; }

        public override string CommandText { get => Inner.CommandText; set => Inner.CommandText = value; }
        public override int CommandTimeout { get => Inner.CommandTimeout; set => Inner.CommandTimeout = value; }
        public override CommandType CommandType { get => Inner.CommandType; set => Inner.CommandType = value; }
        public override bool DesignTimeVisible { get => Inner.DesignTimeVisible; set => Inner.DesignTimeVisible = value; }
        public override UpdateRowSource UpdatedRowSource { get => Inner.UpdatedRowSource; set => Inner.UpdatedRowSource = value; }

        public new SqlCeConnection Connection { get => connection; set => DbConnection = value; }

        protected override DbConnection DbConnection
        {
            get => connection;
            set
            {
                connection = (SqlCeConnection)value;
                Inner.Connection = connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => transaction;
            set
            {
                transaction = (SqlCeTransaction)value;
                Inner.Transaction = transaction?.Inner;
            }
        }

        /// <summary>
        /// Gives SQLite's parameter collection, where the real SqlCeCommand gives a
        /// SqlCeParameterCollection of SqlCeParameter objects.
        /// </summary>
        public new SQLiteParameterCollection Parameters => (SQLiteParameterCollection)Inner.Parameters;
        protected override DbParameterCollection DbParameterCollection => Inner.Parameters;
        protected override DbParameter CreateDbParameter() => Inner.CreateParameter();

        public override void Cancel() => Inner.Cancel();
        public override void Prepare() => Inner.Prepare();

        public override int ExecuteNonQuery() => Run(() =>
        {
            string sql = Inner.CommandText ?? string.Empty;
            var table = CreateTable.Match(sql);
            var rowversion = table.Success ? RowVersionColumn.Match(sql) : Match.Empty;
            try
            {
                // A CREATE INDEX gets its table name put in front of the index name, for example
                // CREATE INDEX [IX_Name] ON [Orders] runs as CREATE INDEX [Orders_IX_Name] ON
                // [Orders]; the caller's own text is put back afterwards, and ExecuteScalar and
                // ExecuteReader do no such rewriting.
                Inner.CommandText = rowversion.Success ? sql.Remove(rowversion.Index, rowversion.Length)
                                                              .Insert(rowversion.Index, $"[{rowversion.Groups["column"].Value}] [blob] NOT NULL DEFAULT (randomblob(8))")
                                                       : CreateIndex.Replace(sql, "CREATE ${unique}INDEX [${table}_${index}] ON [${table}]");
                int n = Inner.ExecuteNonQuery();
                if (rowversion.Success)
                {
                    // SQL Server Compact gives a rowversion column a new value on every insert and update.
                    string t = table.Groups["table"].Value, c = rowversion.Groups["column"].Value;
                    // The values are random 8-byte blobs, so unlike a SQL Server Compact
                    // rowversion they do not rise with each change; the WHEN clause skips rows
                    // whose update already changed the column, which includes the trigger's own
                    // update.
                    Inner.CommandText = $"CREATE TRIGGER [{t}_{c}] AFTER UPDATE ON [{t}] FOR EACH ROW WHEN NEW.[{c}] IS OLD.[{c}] " +
                                        $"BEGIN UPDATE [{t}] SET [{c}] = randomblob(8) WHERE rowid = NEW.rowid; END";
                    Inner.ExecuteNonQuery();
                }
                return n;
            }
            finally { Inner.CommandText = sql; }
        });

        // SQL Server Compact dialect that SQLite reads otherwise: index names are per table, rowversion columns fill themselves.
        private static readonly Regex CreateTable = new Regex(@"^\s*CREATE\s+TABLE\s+\[?(?<table>\w+)\]?", RegexOptions.IgnoreCase);
        private static readonly Regex RowVersionColumn = new Regex(@"\[?(?<column>\w+)\]?\s+\[?(timestamp|rowversion)\]?\s+NOT\s+NULL", RegexOptions.IgnoreCase);
        private static readonly Regex CreateIndex = new Regex(@"CREATE\s+(?<unique>UNIQUE\s+)?INDEX\s+\[?(?<index>[^\]\s]+)\]?\s+ON\s+\[?(?<table>\w+)\]?", RegexOptions.IgnoreCase);
        public override object ExecuteScalar() => Run(() => Inner.ExecuteScalar());
        public new SqlCeDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior) => (SqlCeDataReader)ExecuteDbDataReader(behavior);
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Run(() => new SqlCeDataReader(Inner.ExecuteReader(behavior)));

        private static T Run<T>(Func<T> f)
        {
            // Only SQLiteException is turned into SqlCeException, and it carries SQLite's message,
            // not the error numbers the real SqlCeException holds.
            try { return f(); }
            catch (SQLiteException ex) { throw new SqlCeException(ex.Message, ex); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly DbDataReader inner;

        internal SqlCeDataReader(DbDataReader inner) { this.inner = inner; }

        public override object this[int ordinal] => inner[ordinal];
        public override object this[string name] => inner[name];
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override bool GetBoolean(int ordinal) => inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => inner.GetDouble(ordinal);
        public override System.Collections.IEnumerator GetEnumerator() => inner.GetEnumerator();
        public override Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => inner.GetInt64(ordinal);
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override DataTable GetSchemaTable() => inner.GetSchemaTable();
        public override string GetString(int ordinal) => inner.GetString(ordinal);
        public override object GetValue(int ordinal) => inner.GetValue(ordinal);
        public override int GetValues(object[] values) => inner.GetValues(values);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override bool NextResult() => inner.NextResult();
        public override bool Read() => inner.Read();
        public override void Close() => inner.Close();

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
