using System.Collections.Generic;

using RalriTor;

using CAL_DATA;

namespace CAL_DB_MSSQL.Common
{
    /// <summary>
    /// Prepare sql tables.
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        #region Constructors

        /// <summary>
        /// Sql table creation and checking constructor.
        /// </summary>
        /// <param name="connectionString">A connection string.</param>
        /// <param name="schema">A MS SQL schema (Example: dbo).</param>
        /// <param name="sqlTable">A MS SQL table (Example: CALENDAR).</param>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Test sql table.
        /// </summary>
        /// <param name="updateProgressMessage">A update progress message method.</param>
        /// <returns>True if test sql finish successfully.</returns>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);
            }

            List<ColumnInfo> createMainTableColumns;

            if (!this.CreateTable(out createMainTableColumns, false, false))
            {
                return false;              
            }

            if (createMainTableColumns != null)
            {
                using (var dbContext = new CAL_DataContext(this.connectionString, false))
                {                    
                    return this.CheckTableStructure(dbContext, createMainTableColumns);
                }
            }

            return true;
        }

        #endregion
    }
}
