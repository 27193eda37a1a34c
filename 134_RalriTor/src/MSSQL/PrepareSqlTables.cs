/*
 * Abstract base that keeps one SQL Server table in step with an Entity Framework model. Subclasses
 * supply the creation statements and the model entity name, and may supply child tables.
 * CreateTable uses DoesTableExist to test for the table and read its columns. It then returns
 * early, truncates, or drops and recreates the table, handing back the column list.
 * CheckTableStructure takes that list and a DbContext, finds the matching store-model entity, adds
 * missing columns, changes string and binary widths, and drops columns the model lacks. Failures
 * are logged and reported as false rather than thrown.
 */
using DrareVel;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;

using System.Transactions;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace RalriTor.MSSQL
{
    public abstract class PrepareSqlTables
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected bool useInMemoryTable = false;

        public string connectionString { get; set; }
        public string schema { get; set; }
        public string sqlTable { get; set; }

        /// <summary>
        /// Bracketed schema-qualified name used in all generated SQL for this table.
        /// </summary>
        public string FullSqlTable {
            get { return GetFullSqlTable(schema, sqlTable); }
        }

        /// <summary>
        /// Without a schema the table name is returned bare; with one, both parts are bracketed,
        /// e.g. ("dbo", "Items") gives "[dbo].[Items]".
        /// </summary>
        public static string GetFullSqlTable(string schema, string sqlTable) {
            if (string.IsNullOrEmpty(schema)) {
                return sqlTable;
            } else {
                return string.Format("[{0}].[{1}]", schema, sqlTable);
            }
        }

        /// <summary>
        /// Names returned by an override are dropped before the main table when CreateTable is
        /// asked to drop it, and are looked up in this instance's schema.
        /// </summary>
        public virtual string[] GetChildSqlTableNames() {
            return null;
        }

        public PrepareSqlTables( string connectionString, string schema, string sqlTable ) {
            this.connectionString = connectionString;
            this.schema = schema;
            this.sqlTable = sqlTable;
        }
        /// <summary>
        /// Drops the named table in this instance's schema, so child tables must share it. On
        /// failure it checks whether the table still exists and logs a fatal error only then, so
        /// dropping an absent table fails silently. Either failure returns false.
        /// </summary>
        public bool DropTable(string table) {
            try {
                using (SqlConnection conn = new SqlConnection(connectionString)) {
                    SqlCommand sqlCommand = new SqlCommand(
                        string.Format("DROP TABLE {0}", GetFullSqlTable(this.schema, table))
                        , conn);
                    conn.Open();
                    sqlCommand.ExecuteNonQuery();
                    log.WarnFormat("*** DROPPED SQL table: {0}", table); ;

                    return true;
                }
            } catch (Exception ex) {
                if (CheckTableExist(this.connectionString, this.schema, table)) {
                    log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString()); ;
                    log.FatalFormat("Exception Trace: {0}", ex.StackTrace); ;
                }
            }
            return false;
        }
        /// <summary>
        /// columns is null on entry and on every failure. It holds the table's columns whenever the
        /// method returns true.
        /// </summary>
        public bool CreateTable(out List<ColumnInfo> columns, bool bTruncateTable = false, bool bDropTable = false) {
            columns = null;

            try {
                // Existing table: with bDropTable, children then the main table are dropped and
                // control falls through to recreation. Otherwise the table is either left as is or
                // truncated. The columns read here are what the early returns hand back.
                if (this.DoesTableExist(out columns)) {
                    if (bDropTable) {
                        var childTables = this.GetChildSqlTableNames();
                        if (childTables != null && childTables.Length > 0) {
                            foreach (var childTable in childTables) {
                                DropTable(childTable);
                            }
                        }
                        // Drop results are ignored; creation below runs regardless, and its SQL
                        // errors are caught and logged.
                        DropTable(sqlTable);
                    } else {
                        // bTruncateTable is only looked at when bDropTable is false, so drop takes
                        // precedence over truncate.
                        if (!bTruncateTable) {
							log.DebugFormat("Sql table already exists: {0}", this.FullSqlTable);
                            return true;
                        }
                        using (SqlConnection conn = new SqlConnection(connectionString)) {
                            SqlCommand sqlCommand = new SqlCommand(String.Format("TRUNCATE TABLE {0}", this.FullSqlTable), conn);
                            conn.Open();
                            sqlCommand.ExecuteNonQuery();
                            return true;
                        }
                    }
                }

                // Statements run in order on one connection with no transaction around them. If
                // one throws, earlier ones stay applied and the catch below returns false.
                string[] statements = this.GetCreationScript();
                using (SqlConnection conn = new SqlConnection(connectionString)) {
                    conn.Open();
                    foreach (var statement in statements) {
                        SqlCommand sqlCommand = new SqlCommand(statement, conn);
                        sqlCommand.ExecuteNonQuery();
                    }
                    log.WarnFormat("*** CREATED SQL table: {0}", this.FullSqlTable); ;
                }
                // Re-reads the table so true means it is now visible, and columns describes the
                // newly created table rather than any dropped one.
                return this.DoesTableExist(out columns);

            } catch (SqlException ex) {
                log.ErrorFormat("Could not create SQL Table: {0} ({1})", this.FullSqlTable, ex.Message); ;
            } catch (Exception ex) {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString()); ;
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace); ;
            }

            return false;
        }

        /// <summary>
        /// Name compared case-insensitively against entity type names in the store model to pick
        /// the definition this table is checked against.
        /// </summary>
        public abstract string GetSchemaCheckObjectName();

        public bool CheckTableStructure(DbContext context, List<ColumnInfo> columns) {
            try {
                var scheckObjectName = this.GetSchemaCheckObjectName();
                log.Info(Utilities.PairValues("Checking SQL Table", this.FullSqlTable));

                // A null list means DoesTableExist did not find the table or could not read its
                // columns; the check is skipped and reported as success.
                if (columns == null) {
                    log.Info(Utilities.PairValues("Result", "SKIPPED. See log for detail"));
                    return true;
                }

                bool bWarnAlter = false;
                string sql;

                // SSpace holds the store model, so property TypeName values are SQL type names
                // such as "int" or "nvarchar" rather than CLR types.
                var query = (context as IObjectContextAdapter).ObjectContext.MetadataWorkspace
                .GetItems(DataSpace.SSpace)
                .Where(s => s.BuiltInTypeKind == BuiltInTypeKind.EntityType);

                // Only the first entity whose name matches is processed, and its return ends the
                // method. If no entity matches, the loop ends and the method returns false without
                // a log entry.
                foreach (EntityType etype in query) {
                    if (string.Compare(etype.Name, scheckObjectName, true) == 0) {
                        var defined_columns = new List<String>();
                        foreach (var item in etype.Properties) {
                            defined_columns.Add(item.Name);
                            sql = string.Empty;
                            // Model and database columns are matched by name, ignoring case.
                            var c = columns.Where(c0 => string.Compare(c0.name, item.Name, true) == 0).FirstOrDefault();
                            // bAlterOnly means the chosen case has already written its own
                            // null/default clause, or, in the default case, that no SQL should
                            // run. Either way the generic suffix below is skipped.
                            var bAlterOnly = false;
                            if (c == null) {
                                // a totally new column
                                switch (item.TypeName.ToLower()) {
                                    // For a non-nullable int the result is "alter table [s].[t]
                                    // add [n] int not null default 0". The nullable form uses
                                    // "with values" so existing rows get 0 instead of NULL.
                                    case "int":
                                        sql = String.Format("alter table {0} add [{1}] int", this.FullSqlTable, item.Name);
                                        bAlterOnly = true;
                                        if (item.Nullable) {
                                            sql += " null default 0 with values";
                                        } else {
                                            sql += " not null default 0";
                                        }
                                        break;

                                    // String and binary cases leave bAlterOnly false, so the
                                    // suffix below adds the null or default clause. MaxLength is
                                    // inserted as the width.
                                    case "varchar":
                                        sql = String.Format("alter table {0} add [{1}] varchar({2})", this.FullSqlTable, item.Name, item.MaxLength);
                                        break;
                                    case "varchar(max)":
                                        sql = String.Format("alter table {0} add [{1}] varchar(max)", this.FullSqlTable, item.Name);
                                        break;
                                    case "nvarchar":
                                        sql = String.Format("alter table {0} add [{1}] nvarchar({2})", this.FullSqlTable, item.Name, item.MaxLength);
                                        break;
                                    case "nvarchar(max)":
                                        sql = String.Format("alter table {0} add [{1}] nvarchar(max)", this.FullSqlTable, item.Name);
                                        break;

                                    case "float":
                                        sql = String.Format("alter table {0} add [{1}] float", this.FullSqlTable, item.Name);
                                        bAlterOnly = true;
                                        if (item.Nullable) {
                                            sql += " null default 0 with values";
                                        } else {
                                            sql += " not null default 0";
                                        }
                                        break;

                                    // A non-nullable datetime2 is back-filled with getdate(),
                                    // which is the server's local time. A nullable one starts as
                                    // NULL.
                                    case "datetime2":
                                        sql = String.Format("alter table {0} add [{1}] datetime2(7)", this.FullSqlTable, item.Name);
                                        bAlterOnly = true;
                                        if (item.Nullable) {
                                            sql += " null";
                                        } else {
                                            sql += " not null default getdate()";
                                        }
                                        break;

                                    case "bit":
                                        sql = String.Format("alter table {0} add [{1}] bit", this.FullSqlTable, item.Name);
                                        bAlterOnly = true;
                                        if (item.Nullable) {
                                            sql += " null default 0 with values";
                                        } else {
                                            sql += " not null default 0";
                                        }
                                        break;

                                    case "varbinary":
                                        sql = String.Format("alter table {0} add [{1}] varbinary({2})", this.FullSqlTable, item.Name, item.MaxLength);
                                        break;
                                    case "varbinary(max)":
                                        sql = String.Format("alter table {0} add [{1}] varbinary(max)", this.FullSqlTable, item.Name);
                                        break;

                                    // A non-nullable uniqueidentifier gives each existing row its
                                    // own newid() value.
                                    case "uniqueidentifier":
                                        sql = string.Format("alter table {0} add [{1}] uniqueidentifier", this.FullSqlTable, item.Name);
                                        bAlterOnly = true;
                                        if (item.Nullable) {
                                            sql += " null";
                                        } else {
                                            sql += " not null default newid()";
                                        }
                                        break;

                                    // Unknown types leave sql empty, so nothing is executed for
                                    // this column and the check carries on.
                                    default:
                                        log.ErrorFormat("Could not add column '{0}' ({1}) to SQL table {2}", item.Name, item.TypeName, this.FullSqlTable); ;
                                        bAlterOnly = true;
                                        break;
                                }
                                // For example, a non-nullable nvarchar of length 50 becomes "...
                                // nvarchar(50) not null default ''". A non-nullable varbinary or
                                // varbinary(max) defaults to 0x, the empty binary value.
                                if (!bAlterOnly) {
                                    if (item.Nullable) {
                                        sql += " null";
                                    } else if (item.TypeName.ToLower().StartsWith("varbinary")) {
                                        sql += " not null default 0x";
                                    } else {
                                        sql += " not null default ''";
                                    }
                                }
                                if (!string.IsNullOrEmpty(sql)) {
                                    log.Warn(Utilities.PairValues("*** Add Column", string.Format("{0} ({1})", item.Name, item.TypeName)));
                                }
                            } else {
                                // For an existing column, only a width difference is acted on.
                                // Type or nullability differences produce no SQL. Columns with no
                                // positive database width are skipped, which covers non-character
                                // types and max columns that report -1.
                                if (c.width > 0 && item.MaxLength.HasValue && item.MaxLength.Value != c.width) {
                                    if (c.type.ToLower() == "nvarchar") {
                                        // A model length of 5000 or more becomes max. For example,
                                        // nvarchar(100) with model length 200 becomes
                                        // nvarchar(200), while model length 6000 becomes
                                        // nvarchar(max). A smaller model length narrows the column
                                        // the same way.
                                        if (item.MaxLength >= 5000) {
                                            sql = string.Format("alter table {0} alter column [{1}] nvarchar(max)",
                                                this.FullSqlTable, c.name);
                                            log.Warn(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => max)", item.Name, c.width)));
                                        } else {
                                            sql = string.Format("alter table {0} alter column [{1}] nvarchar({2})",
                                                this.FullSqlTable, c.name, item.MaxLength);
                                            log.Warn(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => {2})", item.Name, c.width, item.MaxLength)));
                                        }
                                    } else if (c.type.ToLower() == "varchar") {
                                        if (item.MaxLength >= 5000) {
                                            sql = string.Format("alter table {0} alter column [{1}] varchar(max)",
                                                this.FullSqlTable, c.name);
                                            log.Warn(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => max)", item.Name, c.width)));
                                        } else {
                                            sql = string.Format("alter table {0} alter column [{1}] varchar({2})",
                                                this.FullSqlTable, c.name, item.MaxLength);
                                            log.Warn(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => {2})", item.Name, c.width, item.MaxLength)));
                                        }
                                    } else if (c.type.ToLower() == "varbinary") {
                                        if (item.MaxLength >= 5000) {
                                            sql = string.Format("alter table {0} alter column [{1}] varbinary(max)",
                                                this.FullSqlTable, c.name);
                                            log.Warn(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => max)", item.Name, c.width)));
                                        } else {
                                            sql = string.Format("alter table {0} alter column [{1}] varbinary({2})",
                                                this.FullSqlTable, c.name, item.MaxLength);
                                            log.Warn(Utilities.PairValues("*** Alter Column", string.Format("{0} (Width {1} => {2})", item.Name, c.width, item.MaxLength)));
                                        }
                                    } else {
                                        // Other width-bearing types, such as char or nchar, are
                                        // logged and left unchanged.
                                        log.ErrorFormat("Could not alter column '{0}' ({1}) in SQL table {2}", c.name, c.type, this.FullSqlTable); ;
                                    }
                                }
                            }
                            // Each statement runs on its own connection built from the context's
                            // connection string, not from connectionString.
                            if (!string.IsNullOrEmpty(sql)) {
                                try {
                                    using (SqlConnection conn = new SqlConnection(context.Database.Connection.ConnectionString)) {
                                        // Set before execution so the final "OK" is suppressed
                                        // whenever a change was attempted.
                                        bWarnAlter = true;
                                        SqlCommand sqlCommand = new SqlCommand(sql, conn);
                                        conn.Open();
                                        sqlCommand.ExecuteNonQuery();

                                        log.WarnFormat("Successfully executed: {0}", sql);
                                    }
                                } catch (Exception ex) {
                                    log.ErrorFormat("SQL failed: {0} ({1})", sql, ex.ExceptionToString()); ;
                                    // An add or alter failure aborts the whole check with false.
                                    // Changes already made stay applied, and the column drops
                                    // below are not attempted.
                                    return false;
                                }
                            }
                        }

                        // Database columns with no case-insensitive match among the model's
                        // properties; each one is dropped.
                        var toBeDeleted = columns.Where(c => !defined_columns.Any(x => string.Compare(x, c.name, true) == 0)).ToList();
                        foreach (var item in toBeDeleted) {
                            // The batch repeatedly looks up one default constraint on the column
                            // and drops it until none remain, because SQL Server refuses to drop a
                            // column that still has a default constraint. OBJECT_ID accepts the
                            // bracketed full name passed in @table.
                            sql = @"DECLARE @sql NVARCHAR(MAX)
WHILE 1=1
BEGIN
    SELECT TOP 1 @sql = N'alter table ' + @table + N' drop constraint ['+dc.NAME+N']'
    from sys.default_constraints dc
    JOIN sys.columns c
        ON c.default_object_id = dc.object_id
    WHERE 
        dc.parent_object_id = OBJECT_ID(@table)
    AND c.name = @column
    IF @@ROWCOUNT = 0 BREAK
    EXEC (@sql)
END";
                            try {
                                using (SqlConnection conn = new SqlConnection(context.Database.Connection.ConnectionString)) {
                                    bWarnAlter = true;
                                    SqlCommand sqlCommand = new SqlCommand(sql, conn);
                                    sqlCommand.Parameters.AddWithValue("@table", this.FullSqlTable);
                                    sqlCommand.Parameters.AddWithValue("@column", item.name);
                                    conn.Open();
                                    sqlCommand.ExecuteNonQuery();

                                    log.WarnFormat("Successfully executed: {0}", sql);
                                }
                            } catch (Exception ex) {
                                // Failures while dropping constraints or columns are only logged:
                                // the loop continues and the method still returns true.
                                log.ErrorFormat("SQL failed: {0} ({1})", sql, ex.ExceptionToString()); ;
                            }

                            sql = $@"alter table {this.FullSqlTable} drop column [{item.name}]";
                            try {
                                using (SqlConnection conn = new SqlConnection(context.Database.Connection.ConnectionString)) {
                                    bWarnAlter = true;
                                    SqlCommand sqlCommand = new SqlCommand(sql, conn);
                                    conn.Open();
                                    sqlCommand.ExecuteNonQuery();

                                    log.WarnFormat("Successfully executed: {0}", sql);
                                }
                            } catch (Exception ex) {
                                log.ErrorFormat("SQL failed: {0} ({1})", sql, ex.ExceptionToString()); ;
                            }
                            bWarnAlter = true;
                        }
                        // "OK" is logged only when no statement was attempted; the method returns
                        // true whether or not changes were made.
                        if (!bWarnAlter) {
                            log.Info(Utilities.PairValues("Result", "OK"));
                        }
                        return true;
                    }
                }
            } catch (Exception ex) {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString()); ;
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace); ;
            }

            return false;
        }

        /// <summary>
        /// GetSchema restrictions are catalog, schema and table name, and a null entry means no
        /// restriction, so a null schema matches the table in any schema. Errors are logged and
        /// give false.
        /// </summary>
        public static bool CheckTableExist(string connectionString, string schema, string sqlTable) {
            try {
                using (SqlConnection conn = new SqlConnection(connectionString)) {
                    conn.Open();
                    var table = conn.GetSchema("TABLES", new string[] { null, schema, sqlTable });
                    return (table.Rows.Count > 0);
                }
            } catch (System.Data.SqlClient.SqlException ex) {
                log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})", PrepareSqlTables.GetFullSqlTable(schema, sqlTable), ex.Message); ;
            } catch (Exception ex) {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString()); ;
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace); ;
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever the table is found, even if reading its columns failed. In that
        /// case columns is null, or only partly filled if the failure came mid-loop.
        /// </summary>
        protected bool DoesTableExist(out List<ColumnInfo> columns) {
            columns = null;
            try {
                using (SqlConnection conn = new SqlConnection(connectionString)) {
                    conn.Open();
                    var table = conn.GetSchema("TABLES", new string[] { null, this.schema, this.sqlTable });
                    if (table.Rows.Count > 0) {
                        try {
                            var tableColumns = conn.GetSchema("Columns", new string[] { null, this.schema, this.sqlTable });
                            columns = new List<ColumnInfo>();
                            foreach (DataRow row in tableColumns.Rows) {
                                var column = new ColumnInfo {
                                    name = row["COLUMN_NAME"] as string,
                                    type = row["DATA_TYPE"] as string,
                                };
                                // CHARACTER_MAXIMUM_LENGTH is DBNull for non-character types, so
                                // the width is set only when an int comes back.
                                // CheckTableStructure relies on this when it compares widths.
                                var width = row["CHARACTER_MAXIMUM_LENGTH"];
                                if (width is int) {
                                    column.width = (int)width;
                                }
                                columns.Add(column);
                            }
                        } catch (SqlException ex) {
                            log.ErrorFormat("Could not query column info for SQL Table: {0} ({1})", PrepareSqlTables.GetFullSqlTable(schema, sqlTable), ex.Message); ;
                        } catch {
                        }
                        return true;
                    } else {
                        return false;
                    }
                }
            } catch (System.Data.SqlClient.SqlException ex) {
                log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})", PrepareSqlTables.GetFullSqlTable(schema, sqlTable), ex.Message); ;
            } catch (Exception ex) {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString()); ;
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace); ;
            }

            return false;
        }
        /// <summary>
        /// Statements that CreateTable executes one by one, in array order, to build the table when
        /// it is absent or was just dropped.
        /// </summary>
        protected abstract string[] GetCreationScript();
    }
}
