namespace AOF_DB_MSSQL.Common
{
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.SqlClient;

    using RalriTor;

    /// <summary>
    /// The prepare SQL tables.
    /// </summary>
    public abstract class PrepareSqlTables : global::RalriTor.MSSQL.PrepareSqlTables
    {
        /// <summary>
        /// Initialize a new instance of the <see cref="PrepareSqlTables"/> class.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <param name="schema">
        /// The schema.
        /// </param>
        /// <param name="sqlTable">
        /// The SQL table.
        /// </param>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// The test SQL table.
        /// </summary>
        /// <param name="updateProgressMessage">
        /// The update progress message delegate.
        /// </param>
        /// <returns>
        /// Return TRUE if the table is available with the correct structure, FALSE otherwise.
        /// </returns>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);
            }

            // Ensure that table is created
            List<ColumnInfo> columns;
            if (!this.CreateTable(out columns, false, false))
            {
                return false;
            }

            // Check that table has the correct structure
            if (columns != null)
            {
                using (AOF_DataContext ctx = new AOF_DataContext(this.connectionString, false))
                {
                    return this.CheckTableStructure(ctx, columns);
                }
            }

            return true;
        }
    }
}
