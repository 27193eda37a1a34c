/*
 * Creates, empties, drops and brings up to date one SQL Server Compact table, plus any child
 * tables a subclass names. The subclass supplies the creation script and the Entity Framework
 * entity name to compare against. CreateTable reads the table's columns through DoesTableExist and
 * hands them to the caller. CheckTableStructure then compares those columns with the store-side
 * entity model of a DbContext. It adds missing columns and resizes character columns with ALTER
 * TABLE statements. Each method opens its own short-lived connection or engine. Errors are logged
 * and reported as a false return rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.Linq;
using System.Reflection;

namespace RalriTor.SCE
{
    using DrareVel;

    /// <summary>
    /// Each instance stands for one table, named by schema and sqlTable. Subclasses provide its
    /// DDL, the entity name to check it against, and any child tables.
    /// </summary>
    public abstract class PrepareSqlTables
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected bool useInMemoryTable = false;

        public string connectionString { get; set; }

        public string schema { get; set; }
        public string sqlTable { get; set; }

        public string FullSqlTable { get { return GetFullSqlTable(schema, sqlTable); } }

        /// <summary>
        /// With no schema the bare table name is returned without brackets. With one, both parts
        /// are bracketed, e.g. schema dbo and table Items give [dbo].[Items].
        /// </summary>
        public static string GetFullSqlTable(string schema, string sqlTable)
        {
            if (String.IsNullOrEmpty(schema)) return sqlTable;
            else return String.Format("[{0}].[{1}]", schema, sqlTable);
        }

        /// <summary>
        /// Name of the store-model entity type that CheckTableStructure compares with this table.
        /// The match ignores case.
        /// </summary>
        public abstract string GetSchemaCheckObjectName();

        /// <summary>
        /// Null by default, meaning there are no child tables. When CreateTable is told to drop, it
        /// drops the tables listed here before the main one.
        /// </summary>
        public virtual string[] GetChildSqlTableNames()
        {
            return null;
        }

        /// <summary>
        /// Each string runs as its own command, in array order, on one shared connection.
        /// </summary>
        protected abstract string[] GetCreationScript();

        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
        {
            this.connectionString = connectionString;

            this.schema = schema;
            this.sqlTable = sqlTable;
        }

        /// <summary>
        /// Drops the given table within this object's schema, which need not be sqlTable. If the
        /// DROP throws, the error is logged as fatal only when the table still exists. Dropping a
        /// table that is already absent returns false without noise.
        /// </summary>
        public bool DropTable(string table)
        {
            try
            {
                using (SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(connectionString))
                {
                    using (var cmd = new SqlCeCommand(String.Format("DROP TABLE {0}", GetFullSqlTable(schema, table)), conn))
                    {
                        conn.Open();

                        cmd.ExecuteNonQuery();
                        log.WarnFormat("*** DROPPED SQL table: {0}", table);

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (CheckTableExist(connectionString, schema, table))
                {
                    log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                    log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the table ends up existing. If it already exists, bDropTable wins:
        /// child tables and then the table are dropped, and it is rebuilt. Otherwise bTruncateTable
        /// removes all rows, and with neither flag the method returns at once. columns holds the
        /// columns read from the database, or null if they could not be read.
        /// </summary>
        public bool CreateTable(out List<ColumnInfo> columns, bool bTruncateTable = false, bool bDropTable = false)
        {
            columns = null;
            try
            {
                if (DoesTableExist(out columns))
                {
                    if (bDropTable)
                    {
                        // A failed drop is only logged. The creation script still runs afterwards,
                        // and if the table is still there that fails and the method returns false.
                        string[] childTables = GetChildSqlTableNames();
                        if (childTables != null && childTables.Length > 0)
                        {
                            foreach (string childTable in childTables)
                            {
                                DropTable(childTable);
                            }
                        }
                        DropTable(sqlTable);
                    }
                    else
                    {
                        if (!bTruncateTable)
                        {
                            log.DebugFormat("Sql table already exists: {0}", FullSqlTable);
                            return true;
                        }
                        else
                        {
                            using (SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(connectionString))
                            {
                                // The truncate option empties the table with DELETE FROM. It
                                // returns without re-reading, so columns keeps the list read just
                                // above.
                                using (var cmd = new SqlCeCommand(String.Format("DELETE FROM {0}", FullSqlTable), conn))
                                {
                                    conn.Open();

                                    cmd.ExecuteNonQuery();

                                    return true;
                                }
                            }
                        }
                    }
                }

                // Reached when the table was missing or has just been dropped.
                string[] creationScript = GetCreationScript();

                using (SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(connectionString))
                {
                    conn.Open();

                    foreach (string sql in creationScript)
                    {
                        using (var cmd = new SqlCeCommand(sql, conn))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }

                    log.WarnFormat("*** CREATED SQL table: {0}", FullSqlTable);
                }

                // Reads the table again so columns matches the new structure. The method returns
                // false if the table still cannot be found.
                return DoesTableExist(out columns);
            }
            catch (SqlCeException sqlEx)
            {
                log.ErrorFormat("Could not create SQL Table: {0} ({1})", FullSqlTable, sqlEx.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Returns true when columns is null (the check is skipped) or when the matching entity was
        /// processed with every needed ALTER succeeding. Returns false on the first failed ALTER,
        /// when no entity matches GetSchemaCheckObjectName, or on any other exception. Only adds or
        /// resizes columns. Database columns without a model property are never dropped.
        /// </summary>
        public bool CheckTableStructure(DbContext context, List<ColumnInfo> columns)
        {
            try
            {
                string schemaCheckObjectName = GetSchemaCheckObjectName();

                log.Info(Utilities.PairValues("Checking SQL Table", FullSqlTable, 40));

                if (columns == null)
                {
                    log.Info(Utilities.PairValues("Result", "SKIPPED. See log for detail", 40));
                    return true;
                }

                bool bAlteredTable = false;

                // Walks the store-space (SSpace) entity types of the model. Their properties carry
                // database type names such as nvarchar rather than CLR types, which is what the
                // switch below compares against.
                foreach (var obj in ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext.MetadataWorkspace.GetItems(System.Data.Entity.Core.Metadata.Edm.DataSpace.SSpace).Where(s => s.BuiltInTypeKind == System.Data.Entity.Core.Metadata.Edm.BuiltInTypeKind.EntityType))
                {
                    var entity = obj as System.Data.Entity.Core.Metadata.Edm.EntityType;

                    // Only the first entity whose name matches, ignoring case, is checked, because
                    // the method returns at the end of this block.
                    if (String.Compare(entity.Name, schemaCheckObjectName, true) == 0)
                    {
                        foreach (var p in entity.Properties)
                        {
                            string sql = String.Empty;

                            // Model properties are matched to database columns by name, ignoring
                            // case.
                            ColumnInfo column = columns.Where(c => String.Compare(c.name, p.Name, true) == 0).FirstOrDefault();

                            if (column == null)
                            {
                                bool bSuppressDefaultNullErrorLogic = false;

                                // Builds an ALTER TABLE ADD from the model's type name. For
                                // varchar and nvarchar, a missing MaxLength or one of 5000 or more
                                // becomes text or ntext. For example, nvarchar with MaxLength 200
                                // gives nvarchar(200), and with MaxLength 8000 it gives ntext.
                                switch (p.TypeName.ToLower())
                                {
                                    case "varchar":
                                        if (!p.MaxLength.HasValue || p.MaxLength >= 5000)
                                            sql = String.Format("alter table {0} add [{1}] text", FullSqlTable, p.Name);
                                        else
                                            sql = String.Format("alter table {0} add [{1}] varchar({2})", FullSqlTable, p.Name, p.MaxLength);
                                        break;
                                    case "varchar(max)":
                                    case "text":
                                        sql = String.Format("alter table {0} add [{1}] text", FullSqlTable, p.Name);
                                        break;
                                    case "nvarchar":
                                        if (!p.MaxLength.HasValue || p.MaxLength >= 5000)
                                            sql = String.Format("alter table {0} add [{1}] ntext", FullSqlTable, p.Name);
                                        else
                                            sql = String.Format("alter table {0} add [{1}] nvarchar({2})", FullSqlTable, p.Name, p.MaxLength);
                                        break;
                                    case "nvarchar(max)":
                                    case "ntext":
                                        sql = String.Format("alter table {0} add [{1}] ntext", FullSqlTable, p.Name);
                                        break;
                                    // Types that write their own null or default clause set the
                                    // suppress flag so the generic clause below is not added
                                    // twice. A non-null datetime gets default getdate() so rows
                                    // already in the table have a value for the new column.
                                    case "datetime":
                                        sql = String.Format("alter table {0} add [{1}] datetime", FullSqlTable, p.Name);
                                        bSuppressDefaultNullErrorLogic = true;
                                        if (p.Nullable)
                                            sql += " null";
                                        else
                                            sql += " not null default getdate()";
                                        break;
                                    case "int":
                                        sql = String.Format("alter table {0} add [{1}] int", FullSqlTable, p.Name);
                                        bSuppressDefaultNullErrorLogic = true;
                                        // int, float and bit columns get default 0 whether or not
                                        // they are nullable.
                                        if (p.Nullable)
                                            sql += " null default 0";
                                        else
                                            sql += " not null default 0";
                                        break;
                                    case "float":
                                        sql = String.Format("alter table {0} add [{1}] float", FullSqlTable, p.Name);
                                        bSuppressDefaultNullErrorLogic = true;
                                        if (p.Nullable)
                                            sql += " null default 0";
                                        else
                                            sql += " not null default 0";
                                        break;
                                    case "bit":
                                        sql = String.Format("alter table {0} add [{1}] bit", FullSqlTable, p.Name);
                                        bSuppressDefaultNullErrorLogic = true;
                                        if (p.Nullable)
                                            sql += " null default 0";
                                        else
                                            sql += " not null default 0";
                                        break;
                                    case "varbinary":
                                        // MaxLength goes into the size as it is. The generic
                                        // clause below then adds null, or not null default 0x.
                                        sql = String.Format("alter table {0} add [{1}] varbinary({2})", FullSqlTable, p.Name, p.MaxLength);
                                        break;
                                    case "varbinary(max)":
                                        sql = String.Format("alter table {0} add [{1}] varbinary(max)", FullSqlTable, p.Name);
                                        break;
                                    case "uniqueidentifier":
                                        sql = String.Format("alter table {0} add [{1}] uniqueidentifier", FullSqlTable, p.Name);
                                        bSuppressDefaultNullErrorLogic = true;
                                        if (p.Nullable)
                                            sql += " null";
                                        else
                                            sql += " not null default newid()";
                                        break;
                                    // An unknown type leaves sql empty, so nothing runs and the
                                    // column stays missing. The suppress flag matters here:
                                    // without it, the clause below would make sql non-empty and a
                                    // bare " null" would be executed.
                                    default:
                                        log.ErrorFormat("Could not add column '{0}' ({1}) to SQL table {2}", p.Name, p.TypeName, FullSqlTable);
                                        bSuppressDefaultNullErrorLogic = true;
                                        break;
                                }

                                // Reached for the character and binary types. A non-null string
                                // column defaults to an empty string, and a non-null varbinary to
                                // the empty binary 0x.
                                if (!bSuppressDefaultNullErrorLogic)
                                {
                                    if (p.Nullable)
                                    {
                                        sql += " null";
                                    }
                                    else if (p.TypeName.ToLower().StartsWith("varbinary"))
                                    {
                                        sql += " not null default 0x";
                                    }
                                    else
                                    {
                                        sql += " not null default ''";
                                    }
                                }

                                if (!String.IsNullOrEmpty(sql))
                                {
                                    log.Warn(Utilities.PairValues("*** Add Column", String.Format("{0} ({1})", p.Name, p.TypeName), 40));
                                }
                            }
                            else
                            {
                                // Existing columns are only resized. That happens only when the
                                // database reports a width above zero and the model's MaxLength
                                // differs from it. nvarchar and varchar move to ntext or text at
                                // 5000 or more; ntext and text move back to a sized type below
                                // 5000. For example, varchar(50) with MaxLength 100 becomes
                                // varchar(100). image columns are left as they are.
                                if (column.width > 0)
                                {
                                    if (p.MaxLength.HasValue && p.MaxLength != column.width)
                                    {
                                        if (column.type.ToLower() == "nvarchar")
                                        {
                                            if (p.MaxLength >= 5000)
                                            {
                                                sql = String.Format("alter table {0} alter column [{1}] ntext", FullSqlTable, column.name);
                                                log.Warn(Utilities.PairValues("*** Alter Column", String.Format("{0} (Width {1} => max)", p.Name, column.width), 40));
                                            }
                                            else
                                            {
                                                sql = String.Format("alter table {0} alter column [{1}] nvarchar({2})", FullSqlTable, column.name, p.MaxLength);
                                                log.Warn(Utilities.PairValues("*** Alter Column", String.Format("{0} (Width {1} => {2})", p.Name, column.width, p.MaxLength), 40));
                                            }
                                        }
                                        else if (column.type.ToLower() == "varchar")
                                        {
                                            if (p.MaxLength >= 5000)
                                            {
                                                sql = String.Format("alter table {0} alter column [{1}] text", FullSqlTable, column.name);
                                                log.Warn(Utilities.PairValues("*** Alter Column", String.Format("{0} (Width {1} => max)", p.Name, column.width), 40));
                                            }
                                            else
                                            {
                                                sql = String.Format("alter table {0} alter column [{1}] varchar({2})", FullSqlTable, column.name, p.MaxLength);
                                                log.Warn(Utilities.PairValues("*** Alter Column", String.Format("{0} (Width {1} => {2})", p.Name, column.width, p.MaxLength), 40));
                                            }
                                        }
                                        else if (column.type.ToLower() == "ntext")
                                        {
                                            if (p.MaxLength < 5000)
                                            {
                                                sql = String.Format("alter table {0} alter column [{1}] nvarchar({2})", FullSqlTable, column.name, p.MaxLength);
                                                log.Warn(Utilities.PairValues("*** Alter Column", String.Format("{0} (Width {1} => {2})", p.Name, column.width, p.MaxLength), 40));
                                            }
                                        }
                                        else if (column.type.ToLower() == "text")
                                        {
                                            if (p.MaxLength < 5000)
                                            {
                                                sql = String.Format("alter table {0} alter column [{1}] varchar({2})", FullSqlTable, column.name, p.MaxLength);
                                                log.Warn(Utilities.PairValues("*** Alter Column", String.Format("{0} (Width {1} => {2})", p.Name, column.width, p.MaxLength), 40));
                                            }
                                        }
                                        else if (column.type.ToLower() == "image")
                                        {
                                        }
                                        else
                                        {
                                            log.ErrorFormat("Could not alter column '{0}' ({1}) in SQL table {2}", column.name, column.type, FullSqlTable);
                                        }
                                    }
                                }
                            }

                            // Every ALTER runs through the DbContext's own connection string, on a
                            // new connection per statement. bAlteredTable is set before running,
                            // so any attempted change stops the closing OK line from being logged.
                            if (!String.IsNullOrEmpty(sql))
                            {
                                try
                                {
                                    using (SqlCeConnection conn2 = new System.Data.SqlServerCe.SqlCeConnection(context.Database.Connection.ConnectionString))
                                    {
                                        bAlteredTable = true;

                                        using (var cmd = new SqlCeCommand(sql, conn2))
                                        {
                                            conn2.Open();

                                            cmd.ExecuteNonQuery();

                                            log.WarnFormat("Successfully executed: {0}", sql);
                                        }
                                    }
                                }
                                catch (Exception exVA)
                                {
                                    // The first failing statement ends the check with false.
                                    // Statements already executed for earlier properties stay
                                    // applied.
                                    log.ErrorFormat("SQL failed: {0} ({1})", sql, exVA.ExceptionToString());
                                    return false;
                                }
                            }
                        }

                        if (!bAlteredTable)
                        {
                            log.Info(Utilities.PairValues("Result", "OK", 40));
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Queries the TABLES schema collection with restrictions catalog (null), schema and table
        /// name. An error is logged and gives false, the same result as a missing table.
        /// </summary>
        public static bool CheckTableExist(string connectionString, string schema, string sqlTable)
        {
            try
            {
                using (SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(connectionString))
                {
                    conn.Open();

                    return conn.GetSchema("TABLES", new string[] { null, schema, sqlTable }).Rows.Count > 0;
                }
            }
            catch (SqlCeException sqlEx)
            {
                log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})", GetFullSqlTable(schema, sqlTable), sqlEx.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever the table is listed, even if reading its columns then fails. In
        /// that case columns is null, or holds only the rows read before the failure. A null list
        /// makes CheckTableStructure skip the check. Every exception from the column read is
        /// swallowed, and only SqlCeException is logged.
        /// </summary>
        protected bool DoesTableExist(out List<ColumnInfo> columns)
        {
            columns = null;

            try
            {
                using (SqlCeConnection conn = new System.Data.SqlServerCe.SqlCeConnection(connectionString))
                {
                    conn.Open();

                    if (conn.GetSchema("TABLES", new string[] { null, this.schema, this.sqlTable }).Rows.Count > 0)
                    {
                        try
                        {
                            DataTable dt = conn.GetSchema("Columns", new string[] { null, this.schema, this.sqlTable });

                            columns = new List<ColumnInfo>();

                            foreach (DataRow row in dt.Rows)
                            {
                                ColumnInfo sci = new ColumnInfo();

                                sci.name = row["COLUMN_NAME"] as string;
                                sci.type = row["DATA_TYPE"] as string;

                                // width is set only when the value is an int. Anything else, such
                                // as DBNull, leaves it unset, and then the resize logic in
                                // CheckTableStructure never touches the column.
                                object maxLength = row["CHARACTER_MAXIMUM_LENGTH"];
                                if (maxLength is int)
                                    sci.width = (int)maxLength;

                                columns.Add(sci);
                            }
                        }
                        catch (SqlCeException sqlEx)
                        {
                            log.ErrorFormat("Could not query column info for SQL Table: {0} ({1})", GetFullSqlTable(this.schema, this.sqlTable), sqlEx.Message);
                        }
                        catch { }

                        return true;
                    }

                    return false;
                }
            }
            catch (SqlCeException sqlEx)
            {
                log.ErrorFormat("Could not query table info for SQL Table: {0} ({1})", GetFullSqlTable(this.schema, this.sqlTable), sqlEx.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Creates the database file described by the connection string through SqlCeEngine. Any
        /// failure is logged together with the full connection string and returns false.
        /// </summary>
        public static bool CreateDatabase(string connectionString)
        {
            try
            {
                using (SqlCeEngine engine = new SqlCeEngine(connectionString))
                {
                    engine.CreateDatabase();
                }

                return true;
            }
            catch (SqlCeException sqlEx)
            {
                log.ErrorFormat("Could not create database: {0} ({1})", connectionString, sqlEx.Message);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }
    }
}
