/*
 * Checks for, creates, empties and drops one database table, running the same steps through
 * SQLite, SQL Server Compact or, for any other SQLType, SQL Server, as chosen by the argument of
 * each call. Subclasses supply the creation script and any child table names, while the base keeps
 * the connection string, schema and table name given to the constructor. CreateTable first asks
 * DoesTableExist, which also reads the column list. It then either drops the children before the
 * parent and recreates the table, clears its rows, or leaves it as is, and it checks again after
 * creating. Failures are logged and returned as false instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using System.Data;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.Reflection;

namespace RalriTor
{
    /// <summary>
    /// Base for per-table setup objects, where one instance stands for one table. Derived classes
    /// must provide GetCreationScript, whose text is run as a single command, and
    /// GetSchemaCheckObjectName.
    /// </summary>
    public abstract class PrepareSqlTables
    {
        /// <summary>
        /// One logger for the class, shared by every instance, including instances of derived
        /// classes.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passed as is to whichever provider connection each call opens, so it must suit the
        /// SQLType the caller passes.
        /// </summary>
        public string connectionString { get; set; }
        /// <summary>
        /// May be empty, in which case FullSqlTable and DropTable use the bare table name.
        /// </summary>
        public string schema { get; set; }
        public string sqlTable { get; set; }

        public abstract string GetSchemaCheckObjectName();
        /// <summary>
        /// CreateTable runs this as one command only when the table is absent or was just dropped,
        /// and never when bNoCreateTable is set.
        /// </summary>
        protected abstract string GetCreationScript();

        protected bool useInMemoryTable = false;
        /// <summary>
        /// Brackets both parts only when a schema is set: schema 'dbo' and table 'Items' give
        /// '[dbo].[Items]', while an empty schema gives plain 'Items'. Used by the row clearing
        /// command and the creation log messages.
        /// </summary>
        public string FullSqlTable { get { return string.IsNullOrEmpty(schema) ? sqlTable : string.Format("[{0}].[{1}]", schema, sqlTable); } }

        /// <summary>
        /// By default there are no child tables. CreateTable treats null and an empty array alike,
        /// and drops any listed names in array order before the main table.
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
        /// Drops the named table, which may be a child rather than sqlTable, in this instance's
        /// schema, writing 'schema.table' without brackets. Returns true once the command has run.
        /// On failure it logs only if CheckTableExist still finds the table, so dropping a table
        /// that is already gone fails quietly. Every failure returns false.
        /// </summary>
        public bool DropTable (SQLType sqlType, string table)
        {
            try
            {
                if (sqlType == SQLType.SQLite)
                {
                    using (SQLiteConnection sqliteCon = new SQLiteConnection(connectionString))
                    {
                        SQLiteCommand sqliteCmd = new SQLiteCommand(string.IsNullOrEmpty(schema) ? string.Format("DROP TABLE {0}", table) : string.Format("DROP TABLE {0}.{1}", schema, table), sqliteCon);
                        sqliteCon.Open();
                        sqliteCmd.ExecuteNonQuery();
                        log.WarnFormat("*** DROPPED SQL table: {0}", table);

                        return true;
                    }
                }
                else if (sqlType == SQLType.SQLServerCompact)
                {
                    using (SqlCeConnection cn = new SqlCeConnection(connectionString))
                    {
                        SqlCeCommand cmd = new SqlCeCommand(string.IsNullOrEmpty(schema) ? string.Format("DROP TABLE {0}", table) : string.Format("DROP TABLE {0}.{1}", schema, table), cn);
                        cn.Open();
                        cmd.ExecuteNonQuery();
                        log.WarnFormat("*** DROPPED SQL table: {0}", table);

                        return true;
                    }
                }
                else
                {
                    using (SqlConnection cn = new SqlConnection(connectionString))
                    {
                        SqlCommand cmd = new SqlCommand(string.IsNullOrEmpty(schema) ? string.Format("DROP TABLE {0}", table) : string.Format("DROP TABLE {0}.{1}", schema, table), cn);
                        cn.Open();
                        cmd.ExecuteNonQuery();
                        log.WarnFormat("*** DROPPED SQL table: {0}", table);

                        return true;
                    }
                }
            }
            catch (Exception x)
            {
                // The existence check opens a fresh connection with the instance's connection
                // string and schema. If that lookup itself fails, it logs its own error and the
                // table counts as absent.
                if (CheckTableExist(sqlType, connectionString, schema, table))
                {
                    log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                    log.FatalFormat("Exception Trace: {0}", x.StackTrace);
                }
            }
            return false;
        }

        /// <summary>
        /// Ensures the table exists and returns its columns through the out list. The flags are
        /// tested in order. bDropTable drops the children and then the table, and falls through to
        /// recreate it. bTruncateTable removes all rows and returns true with the columns read
        /// before clearing. With neither flag, an existing table is kept. A missing table is
        /// created unless bNoCreateTable is set, in which case the method returns true with columns
        /// null. After creating, both the result and the columns come from a second DoesTableExist
        /// call.
        /// </summary>
        public bool CreateTable(SQLType sqlType, out List<ColumnInfo> columns, bool bTruncateTable = false, bool bDropTable = false, bool bNoCreateTable = false)
        {
            columns = null;
            try
            {
                if (DoesTableExist(sqlType, out columns))
                {
                    if (bDropTable)
                    {
                        string[] childTables = GetChildSqlTableNames();
                        if (childTables != null && childTables.Length > 0)
                        {
                            foreach (string childTable in childTables)
                            {
                                // The DropTable results are ignored, so the flow goes on to the
                                // creation step whatever the drops report.
                                DropTable(sqlType, childTable);
                            }
                        }

                        DropTable(sqlType, sqlTable);
                    }
                    else if (bTruncateTable)
                    {
                        // SQLite has no TRUNCATE statement, so it and SQL Server Compact clear
                        // rows with DELETE FROM, while SQL Server uses TRUNCATE TABLE.
                        if (sqlType == SQLType.SQLite)
                        {
                            using (SQLiteConnection sqliteCon = new SQLiteConnection(connectionString))
                            {
                                SQLiteCommand sqliteCmd = new SQLiteCommand(string.Format("DELETE FROM {0}", this.FullSqlTable), sqliteCon);
                                sqliteCon.Open();
                                sqliteCmd.ExecuteNonQuery();
                                return true;
                            }
                        }
                        else if (sqlType == SQLType.SQLServerCompact)
                        {
                            using (SqlCeConnection cn = new SqlCeConnection(connectionString))
                            {
                                SqlCeCommand cmd = new SqlCeCommand(string.Format("DELETE FROM {0}", this.FullSqlTable), cn);
                                cn.Open();
                                cmd.ExecuteNonQuery();
                                return true;
                            }
                        }
                        else
                        {
                            using (SqlConnection cn = new SqlConnection(connectionString))
                            {
                                SqlCommand cmd = new SqlCommand(string.Format("TRUNCATE TABLE {0}", this.FullSqlTable), cn);
                                cn.Open();
                                cmd.ExecuteNonQuery();
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // The existing table is kept untouched, and columns already hold what
                        // DoesTableExist read.
                        log.DebugFormat("Sql table already exists: [{0}].[{1}]", schema, sqlTable);
                        return true;
                    }
                }

                // Reached only when the table was missing or has just been dropped.
                if (bNoCreateTable)
                    return true;

                string creationScript = GetCreationScript();

                if (sqlType == SQLType.SQLite)
                {
                    using (SQLiteConnection sqliteCon = new SQLiteConnection(connectionString))
                    {
                        SQLiteCommand sqliteCmd = new SQLiteCommand(creationScript, sqliteCon);
                        sqliteCon.Open();
                        sqliteCmd.ExecuteNonQuery();
                        log.WarnFormat("*** CREATED SQL table: {0}", this.FullSqlTable);
                    }
                }
                else if (sqlType == SQLType.SQLServerCompact)
                {
                    using (SqlCeConnection cn = new SqlCeConnection(connectionString))
                    {
                        SqlCeCommand cmd = new SqlCeCommand(creationScript, cn);
                        cn.Open();
                        cmd.ExecuteNonQuery();
                        log.WarnFormat("*** CREATED SQL table: {0}", this.FullSqlTable);
                    }
                }
                else
                {
                    using (SqlConnection cn = new SqlConnection(connectionString))
                    {
                        SqlCommand cmd = new SqlCommand(creationScript, cn);
                        cn.Open();
                        cmd.ExecuteNonQuery();
                        log.WarnFormat("*** CREATED SQL table: {0}", this.FullSqlTable);
                    }
                }
                // Checking again confirms the script produced a table under sqlTable and fills
                // columns for the new table. A script that runs but creates a differently named
                // table yields false.
                return DoesTableExist(sqlType, out columns);
            }
            catch (SqlException sqlX)
            {
                log.ErrorFormat("Could not create SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlX.Message);
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Returns the entity types of the Entity Framework storage model (DataSpace.SSpace) held
        /// in the context's metadata workspace, meaning the database-side shapes rather than the
        /// conceptual classes.
        /// </summary>
        public static List<GlobalItem> GetStorageMetadata(DbContext context)
        {
            return ((IObjectContextAdapter)context).ObjectContext
                .MetadataWorkspace.GetItems(DataSpace.SSpace).Where(s =>
                    s.BuiltInTypeKind == BuiltInTypeKind.EntityType).ToList();
        }

        // Static "version" of DoesTableExist
        public static bool CheckTableExist(SQLType sqlType, string connectionString, string schema, string sqlTable)
        {
            try
            { 
                if (sqlType == SQLType.SQLite)
                {
                    try
                    {
                        using (SQLiteConnection cn = new SQLiteConnection(connectionString))
                        {
                            cn.Open();
                            return cn.GetSchema("TABLES", new[] { null, schema, sqlTable}).Rows.Count > 0;
                        }
                    }
                    catch (SQLiteException sqlx)
                    {
                        log.ErrorFormat("Could not query table info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlx.Message);
                    }
                }
                else if (sqlType == SQLType.SQLServerCompact)
                {
                    try
                    {
                        using (SqlCeConnection cn = new SqlCeConnection(connectionString))
                        {
                            cn.Open();
                            return cn.GetSchema("TABLES", new[] { null, schema, sqlTable }).Rows.Count > 0;
                        }
                    }
                    catch (SqlCeException sqlX)
                    {
                        log.ErrorFormat("Could not query table info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlX.Message);
                    }
                }
                else
                {
                    try
                    {
                        using (SqlConnection cn = new SqlConnection(connectionString))
                        {
                            cn.Open();
                            // For SqlClient the restriction array is catalog, owner (schema),
                            // table. A null entry places no restriction, so a null schema matches
                            // the table name in any schema.
                            return cn.GetSchema("TABLES", new[] { null, schema, sqlTable }).Rows.Count > 0;
                        }
                    }
                    catch (SqlException sqlX)
                    {
                        log.ErrorFormat("Could not query table info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlX.Message);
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
        /// Works like CheckTableExist but uses the instance's connection string, schema and
        /// sqlTable. When the table exists, it also reads each column's name, data type and maximum
        /// character length into columns. A failure while reading columns is logged (provider
        /// errors) or ignored (anything else), and the method still returns true. In that case
        /// columns may be null or hold only the rows read before the failure. Whenever the result
        /// is false, columns stays null.
        /// </summary>
        protected bool DoesTableExist(SQLType sqlType, out List<ColumnInfo> columns)
        {
            columns = null;
            try
            {
                if (sqlType == SQLType.SQLite)
                {
                    try
                    {
                        using (SQLiteConnection cn = new SQLiteConnection(connectionString))
                        {
                            cn.Open();
                            if (cn.GetSchema("TABLES", new[] { null, schema, sqlTable }).Rows.Count > 0)
                            {
                                try
                                {
                                    DataTable columnDataTable = cn.GetSchema("Columns", new[] { null, schema, sqlTable });
                                    columns = new List<ColumnInfo>();
                                    foreach (DataRow row in columnDataTable.Rows)
                                    {
                                        ColumnInfo info = new ColumnInfo() { name = row["COLUMN_NAME"] as string, type = row["DATA_TYPE"] as string };
                                        // Width is set only when the value is boxed as int. DBNull
                                        // for non-character columns, or a length reported as
                                        // another numeric type, leaves width at its default.
                                        var wid = row["CHARACTER_MAXIMUM_LENGTH"];
                                        if (wid is int)
                                            info.width = (int)wid;
                                        columns.Add(info);
                                    }
                                }
                                catch (SQLiteException sqlx)
                                {
                                    log.ErrorFormat("Could not query column info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlx.Message);
                                }
                                catch { }
                                return true;
                            }
                            else
                                return false;
                        }
                    }
                    catch (SQLiteException sqlX)
                    {
                        log.ErrorFormat("Could not query table info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlX.Message);
                    }
                }
                else if (sqlType == SQLType.SQLServerCompact)
                {
                    try
                    {
                        using (SqlCeConnection cn = new SqlCeConnection(connectionString))
                        {
                            cn.Open();
                            if (cn.GetSchema("TABLES", new[] { null, schema, sqlTable }).Rows.Count > 0)
                            {
                                try
                                {
                                    DataTable columnDataTable = cn.GetSchema("Columns", new[] { null, schema, sqlTable });
                                    columns = new List<ColumnInfo>();
                                    foreach (DataRow row in columnDataTable.Rows)
                                    {
                                        ColumnInfo info = new ColumnInfo() { name = row["COLUMN_NAME"] as string, type = row["DATA_TYPE"] as string };
                                        var wid = row["CHARACTER_MAXIMUM_LENGTH"];
                                        if (wid is int)
                                            info.width = (int)wid;
                                        columns.Add(info);
                                    }
                                }
                                catch (SqlCeException sqlx)
                                {
                                    log.ErrorFormat("Could not query column info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlx.Message);
                                }
                                catch { }
                                return true;
                            }
                            else
                                return false;
                        }
                    }
                    catch (SqlCeException sqlX)
                    {
                        log.ErrorFormat("Could not query table info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlX.Message);
                    }
                }
                else
                {
                    try
                    {
                        using (SqlConnection cn = new SqlConnection(connectionString))
                        {
                            cn.Open();
                            if (cn.GetSchema("TABLES", new[] { null, schema, sqlTable }).Rows.Count > 0)
                            {
                                try
                                {
                                    DataTable columnDataTable = cn.GetSchema("Columns", new[] { null, schema, sqlTable });
                                    columns = new List<ColumnInfo>();
                                    foreach (DataRow row in columnDataTable.Rows)
                                    {
                                        ColumnInfo info = new ColumnInfo() { name = row["COLUMN_NAME"] as string, type = row["DATA_TYPE"] as string };
                                        var wid = row["CHARACTER_MAXIMUM_LENGTH"];
                                        if (wid is int)
                                            info.width = (int)wid;
                                        columns.Add(info);
                                    }
                                }
                                catch (SqlException sqlx)
                                {
                                    log.ErrorFormat("Could not query column info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlx.Message);
                                }
                                catch { }
                                return true;
                            }
                            else
                                return false;
                        }
                    }
                    catch (SqlException sqlX)
                    {
                        log.ErrorFormat("Could not query table info for SQL Table:  [{0}].[{1}] ({2})", schema, sqlTable, sqlX.Message);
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
    }

    /// <summary>
    /// Table setup base whose schema check name is the table name in upper case.
    /// </summary>
    public abstract class PrepareTPTSqlTable : PrepareSqlTables
    {
        public PrepareTPTSqlTable(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable) { }

        public override string GetSchemaCheckObjectName()
        {
            // Upper-cases with the current culture, so table 'Orders' gives 'ORDERS'. Throws if
            // sqlTable is null.
            return sqlTable.ToUpper();
        }
    }
}
