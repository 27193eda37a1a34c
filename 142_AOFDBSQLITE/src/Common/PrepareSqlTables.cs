/*
 * Adds to the shared SQLite table preparer one check. It reports progress, calls CreateTable and,
 * when column information comes back, compares the table's structure through a data context.
 */
using RalriTor;
using System.Collections.Generic;

namespace AOF_DB_SQLITE.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        #region Constructor

        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        #endregion

        #region Public methods
        /// <returns>True if database checks out - false otherwise</returns>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);
            }

            // A false result from CreateTable ends the check with false. A null tableInfo yields
            // true with no structure comparison.
            if (!CreateTable(out List<ColumnInfo> tableInfo, false, false))
            { 
                return false; 
            }

            if (tableInfo == null)
            {
                return true;
            }

            // The data context lives only for the comparison and is disposed as soon as
            // CheckTableStructure returns.
            using (AOF_DataContext dataContext = new AOF_DataContext(connectionString, false))
            {
                return CheckTableStructure(dataContext, tableInfo);
            }
        }
        #endregion
    }
}
