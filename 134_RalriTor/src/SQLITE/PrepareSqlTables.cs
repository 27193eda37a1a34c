/*
 * Creates, empties, drops and extends SQLite tables for the one optionally schema-qualified table
 * held on the instance. CreateTable uses DoesTableExist to choose between dropping (child tables
 * first), deleting all rows, keeping the table, or running the subclass creation script, and it
 * returns the column list read back from the database. That list goes to CheckTableStructure,
 * which compares it with a store-side Entity Framework entity type and runs ALTER TABLE ... ADD
 * for each property that has no column. The static helpers work from their arguments alone, and
 * every operation opens a new connection.
 */
namespace RalriTor.SQLITE
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data.SQLite;
    using System.Data;
    using DrareVel;
    using System.Reflection;
    using log4net;
    using System.Data.Entity;

    /// <summary>
    /// Subclasses provide the creation script, the entity name for the structure check and,
    /// optionally, the child tables to drop first.
    /// </summary>
    public abstract class PrepareSqlTables
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string connectionString { get; set; }
        public string schema { get; set; }
        public string sqlTable { get; set; }
        protected bool useInMemoryTable;
        
        /// <summary>
        /// Name of the store entity type that CheckTableStructure looks for. It is compared
        /// ignoring case.
        /// </summary>
        public abstract string GetSchemaCheckObjectName();

        public string FullSqlTable
        {
            get
            {
                return GetFullSqlTable(schema, sqlTable);
            }
        }

        /// <summary>
        /// Schema "main" with table "Items" gives "[main].[Items]". A null or empty schema gives
        /// the bare "Items" with no brackets.
        /// </summary>
        public static string GetFullSqlTable(string schema, string sqlTable)
        {
            if (String.IsNullOrEmpty(schema)) return sqlTable;
            return String.Format("[{0}].[{1}]", schema, sqlTable);
        }

        protected abstract string[] GetCreationScript();

        /// <summary>
        /// Returning null means CreateTable drops no child tables before the main table. Overrides
        /// return the tables that must be dropped first.
        /// </summary>
        public virtual string[] GetChildSqlTableNames()
        {
            return null;
        }

        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
        {
            this.connectionString = connectionString;
            this.schema = schema;
            this.sqlTable = sqlTable;
        }

        /// <summary>
        /// Drops the named table under the instance schema; it need not be sqlTable. On any
        /// exception it returns false, and it logs the exception only if the table still exists
        /// afterwards, so dropping a table that is already gone stays quiet.
        /// </summary>
        public bool DropTable(string table)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(
                    String.Format
                    (
                        "DROP TABLE {0}",
                        GetFullSqlTable(schema, table)
                    ), conn))
                    {
                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                    
                    log.WarnFormat("*** DROPPED SQL table: {0}", table);
                    return true;

                }
            }
            catch (Exception x)
            {
                if (CheckTableExist(connectionString, schema, table))
                {
                    log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                    log.FatalFormat("Exception Trace: {0}", x.StackTrace);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true with columns filled when the table exists or was created, and false after
        /// logging on error. bDropTable takes precedence over bTruncateTable.
        /// </summary>
        public bool CreateTable(out List<ColumnInfo> columns,
                                    bool bTruncateTable = false,
                                    bool bDropTable = false)
        {
            columns = null;
            try
            {
                // columns is read here from the existing table and is what the caller gets back on
                // the keep and truncate paths.
                if(DoesTableExist(out columns))
                {
                    if (bDropTable)
                    {
                        // Child tables are dropped before the parent. The results of DropTable are
                        // not checked, and control falls through to run the creation script.
                        string[] childSqlTables = GetChildSqlTableNames();
                        if (childSqlTables != null && childSqlTables.Length > 0)
                            foreach (string table in childSqlTables)
                                DropTable(table);

                        DropTable(sqlTable);
                    }
                    else
                    {
                        // With neither flag set, the existing table and its current columns are
                        // returned unchanged.
                        if (!bTruncateTable)
                        {
                            log.DebugFormat("Sql table already exists: {0}", FullSqlTable);
                            return true;
                        }
                        else
                        {
                            // Emptying uses DELETE FROM on a new connection. The structure and the
                            // columns read above are kept.
                            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                            {
                                using (SQLiteCommand cmd = new SQLiteCommand(
                                String.Format
                                (
                                    "DELETE FROM {0}",
                                    FullSqlTable
                                ), conn))
                                {
                                    conn.Open();
                                    cmd.ExecuteNonQuery();
                                }
                                return true;

                            }
                        }
                    }
                }

                // Reached when the table was absent or has just been dropped. The statements run
                // in script order on one open connection, so later ones can depend on earlier
                // ones.
                string[] script = GetCreationScript();

                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();

                    foreach (string sql in script)
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }

                    log.WarnFormat("*** CREATED SQL table: {0}", FullSqlTable);
                }

                // Reads the table back so that columns reflects what the database now holds.
                // Returns false if the script left no such table.
                return DoesTableExist(out columns);

            }
            catch (SQLiteException x)
            {
                log.ErrorFormat("Could not create SQL Table: {0} ({1})",
                    FullSqlTable,
                    x.Message);
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Only adds missing columns; columns already present are never changed or removed, even
        /// when their type differs. Returns true when columns is null, when every property already
        /// has a column, or when all ALTERs succeed. Returns false on the first failed ALTER, on
        /// any other exception, or when no store entity type has the expected name.
        /// </summary>
        public bool CheckTableStructure(DbContext context, List<ColumnInfo> columns)
        {
            try
            {
                string sSchemaCheckObjectName = GetSchemaCheckObjectName();

                log.Info(Utilities.PairValues("Checking SQL Table", FullSqlTable, 40));

                // A null list means no column info was read, so the check is skipped and reported
                // as success rather than adding every property.
                if (columns == null)
                {
                    log.Info(Utilities.PairValues("Result", "SKIPPED. See log for detail", 40));
                    return true;
                }

                // Set as soon as any ALTER is attempted, so the OK result line is logged only when
                // nothing needed adding.
                bool reported = false;

                // SSpace is the store side of the model, so each property TypeName is a database
                // type name such as varchar or int.
                var edmType = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.MetadataWorkspace.GetItems(System.Data
                    .Entity.Core.Metadata.Edm.DataSpace.SSpace)
                    .Where(s => s.BuiltInTypeKind == System.Data.Entity.Core.Metadata.Edm.BuiltInTypeKind.EntityType);

                foreach (var item in edmType)
                {
                    var i = item as System.Data.Entity.Core.Metadata.Edm.EntityType;
                    // Only the first entity type whose name matches, ignoring case, is checked;
                    // the method returns inside this block.
                    if (String.Compare(i.Name, sSchemaCheckObjectName, true) == 0)
                    {
                        foreach (var inner in i.Properties)
                        {
                            string alter = String.Empty;

                            // Column names are matched ignoring case. A property that has a
                            // matching column produces no ALTER.
                            ColumnInfo col = columns.Where(c => String.Compare(c.name, inner.Name, true) == 0).FirstOrDefault();
                                
                            if (col == null)
                            {
                                // Records whether a case has already appended its own null or
                                // not-null clause. The string and binary cases leave it false and
                                // get the shared clause further down.
                                bool bDefaultsSet = false;
                                switch (inner.TypeName.ToLower())
                                {
                                    case "varchar":
                                        // MaxLength 200 gives varchar(200). No MaxLength, or 5000
                                        // and above, gives text.
                                        if (!inner.MaxLength.HasValue || inner.MaxLength >= 5000)
                                            alter = String.Format("alter table {0} add [{1}] text", FullSqlTable, inner.Name);
                                        else
                                            alter = String.Format("alter table {0} add [{1}] varchar({2})", FullSqlTable, inner.Name, inner.MaxLength);
                                        break;
                                        
                                    case "varchar(max)":
                                    case "text":
                                        alter = String.Format("alter table {0} add [{1}] text", FullSqlTable, inner.Name);
                                        break;

                                    // Uses the same 5000 threshold as varchar, with ntext as the
                                    // unbounded form.
                                    case "nvarchar":
                                        if (!inner.MaxLength.HasValue || inner.MaxLength >= 5000)
                                            alter = String.Format("alter table {0} add [{1}] ntext", FullSqlTable, inner.Name);
                                        else
                                            alter = String.Format("alter table {0} add [{1}] nvarchar({2})", FullSqlTable, inner.Name, inner.MaxLength);
                                        break;

                                    case "nvarchar(max)":
                                    case "ntext":
                                        alter = String.Format("alter table {0} add [{1}] ntext", FullSqlTable, inner.Name);
                                        break;


                                    // A non-nullable datetime needs a default so that existing
                                    // rows get a value. A fixed minimum date string is used.
                                    case "datetime":
                                        alter = String.Format("alter table {0} add [{1}] datetime", FullSqlTable, inner.Name);
                                        bDefaultsSet = true;
                                        if (inner.Nullable)
                                            alter += " null";
                                        else
                                            alter += " not null default '0001-01-01 00:00:00'";
                                        break;

                                    // Numeric and bit columns get default 0 even when nullable, so
                                    // existing rows read 0 rather than null.
                                    case "int":
                                        alter = String.Format("alter table {0} add [{1}] int", FullSqlTable, inner.Name);
                                        bDefaultsSet = true;
                                        if (inner.Nullable)
                                            alter += " null default 0";
                                        else
                                            alter += " not null default 0";
                                        break;

                                    case "float":
                                        alter = String.Format("alter table {0} add [{1}] float", FullSqlTable, inner.Name);
                                        bDefaultsSet = true;
                                        if (inner.Nullable)
                                            alter += " null default 0";
                                        else
                                            alter += " not null default 0";
                                        break;

                                    case "bit":
                                        alter = String.Format("alter table {0} add [{1}] bit", FullSqlTable, inner.Name);
                                        bDefaultsSet = true;
                                        if (inner.Nullable)
                                            alter += " null default 0";
                                        else
                                            alter += " not null default 0";
                                        break;

                                    // MaxLength is inserted as it stands. varbinary leaves
                                    // bDefaultsSet false, so it gets the shared clause below.
                                    case "varbinary":
                                        alter = String.Format("alter table {0} add [{1}] varbinary({2})", FullSqlTable, inner.Name, inner.MaxLength);
                                        break;

                                    case "varbinary(max)":
                                        alter = String.Format("alter table {0} add [{1}] varbinary(max)", FullSqlTable, inner.Name);
                                        break;

                                    // A non-nullable uniqueidentifier gets a constant default so
                                    // that existing rows have a value.
                                    case "uniqueidentifier":
                                        alter = String.Format("alter table {0} add [{1}] uniqueidentifier", FullSqlTable, inner.Name);
                                        bDefaultsSet = true;
                                        if (inner.Nullable)
                                            alter += " null";
                                        else
                                            alter += " not null default '00000000-0000-0000-0000-000000000000'";
                                        break;

                                    // Unknown types are logged and alter stays empty, so no
                                    // statement runs. Setting bDefaultsSet stops the shared clause
                                    // from making alter non-empty.
                                    default:
                                        log.ErrorFormat("Could not add column '{0}' ({1}) to SQL table {2}", inner.Name, inner.TypeName, FullSqlTable);
                                        bDefaultsSet = true;
                                        break;
                                }

                                // A non-nullable varchar(50) becomes "... varchar(50) not null
                                // default ''". Non-nullable varbinary types get the empty binary
                                // literal X'' instead.
                                if (!bDefaultsSet)
                                {
                                    if (inner.Nullable)
                                        alter += " null";
                                    else if (inner.TypeName.ToLower().StartsWith("varbinary"))
                                        alter += " not null default X''";
                                    else
                                        alter += " not null default ''";
                                }
                                
                                if (!String.IsNullOrEmpty(alter))
                                {
                                    log.Warn(Utilities.PairValues
                                        (
                                            "*** Add Column",
                                            String.Format("{0} ({1})", inner.Name, inner.TypeName), 
                                            40
                                        ));
                                }
                            }

                            // The ALTER runs on the DbContext connection string, not on the
                            // instance connectionString, with a new connection for each column.
                            if (!String.IsNullOrEmpty(alter))
                            {
                                try
                                {
                                    using (SQLiteConnection conn = new SQLiteConnection(context.Database.Connection.ConnectionString))
                                    {
                                        // Set before executing. A failure still returns false
                                        // below.
                                        reported = true;

                                        using (SQLiteCommand cmd = new SQLiteCommand(alter, conn))
                                        {
                                            conn.Open();
                                            cmd.ExecuteNonQuery();
                                        }
                                        log.WarnFormat("Successfully executed: {0}", alter);
                                    }
                                }
                                catch (Exception x)
                                {
                                    // Stops at the first failed ALTER. Columns added earlier in
                                    // this loop stay added.
                                    log.ErrorFormat("SQL failed: {0} ({1})", alter, x.ExceptionToString());

                                    return false;
                                }
                            }
                        }
                        
                        if (!reported)
                        {
                            log.Info(Utilities.PairValues("Result", "OK", 40));
                        }

                        return true;
                    }
                }
                
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Queries the provider TABLES schema collection, restricted by any catalog, the given
        /// schema and the given table, and returns true when at least one row matches. Errors are
        /// logged and reported as false, so false means either absent or unknown.
        /// </summary>
        public static bool CheckTableExist(string connectionString, string schema, string sqlTable)
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    DataTable tableInfo = conn.GetSchema("TABLES", new string[3] { null, schema, sqlTable });
                    return (tableInfo.Rows.Count > 0);

                }
            }
            catch (SQLiteException x)
            {
                log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})",
                    GetFullSqlTable(schema, sqlTable), x.Message);
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Returns true whenever the table is listed, even if reading its columns fails. In that
        /// case columns is null, or holds the rows read before the failure, and CheckTableStructure
        /// treats null as nothing to check.
        /// </summary>
        protected bool DoesTableExist(out List<ColumnInfo> columns)
        {
            columns = null;
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {
                    conn.Open();
                    DataTable tableInfo = conn.GetSchema("TABLES", new string[3] { null, schema, sqlTable });
                    if (tableInfo.Rows.Count > 0)
                    {
                        try
                        {
                            DataTable columnInfo = conn.GetSchema("Columns", new string[3] { null, schema, sqlTable });

                            columns = new List<ColumnInfo>();

                            foreach (DataRow row in columnInfo.Rows)
                            {
                                ColumnInfo col = new ColumnInfo();
                                
                                col.name = row["COLUMN_NAME"] as string;
                                col.type = row["DATA_TYPE"] as string;

                                // width is set only when the provider returns a boxed int. A null
                                // or any other numeric type leaves it at 0.
                                object oWidth = row["CHARACTER_MAXIMUM_LENGTH"];
                                if(oWidth is int)
                                    col.width = (int)oWidth;

                                columns.Add(col);
                            }
                        }
                        catch (SQLiteException x)
                        {
                            log.ErrorFormat("Could not query column info for SQL Table: {0} ({1})",
                                GetFullSqlTable(schema, sqlTable), x.Message);
                        }
                        catch { }   //// ignore

                        return true;
                    }

                    return false;

                }
            }
            catch (SQLiteException x)
            {
                log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})",
                    GetFullSqlTable(schema, sqlTable), x.Message);
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Takes the Data Source value from the connection string and creates a database file at
        /// that path. For example, "Data Source=app.db;Persist Security Info=False;" splits on ';'
        /// into three parts, which are trimmed; "Data Source=app.db" is kept and yields "app.db".
        /// The prefix must match exactly, including case, after trimming; otherwise the method logs
        /// and returns false.
        /// </summary>
        public static bool CreateDatabase(string connectionString)
        {
            try
            {
                string s = connectionString.Split(';').ToList().ConvertAll(p => p.Trim()).Where(m => m.StartsWith("Data Source=")).FirstOrDefault();

                if (String.IsNullOrEmpty(s))
                {
                    log.ErrorFormat("Invalid connection string: {0}", connectionString);
                    return false;
                }

                s = s.Substring("Data Source=".Length);
                                
                SQLiteConnection.CreateFile(s);
                
                return true;
            }
            catch (SQLiteException x)
            {
                log.ErrorFormat("Could not create database: {0} ({1})",
                    connectionString, x.Message);
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
            return false;
        }
    }
}
