/*
 * Adds a table check on top of the base table-preparation class. It reports progress, asks the
 * base to create the table, and, when column information comes back, checks the table structure
 * through a data context opened on the same connection string.
 */
using RalriTor;
using ArgentGSO_DATA;
using System.Collections.Generic;
using System.Data.Entity;


namespace ObmeTo.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Test See sql table is created or already exist. Else create him
        /// </summary>
        /// <returns></returns>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The progress callback is optional; a null one is skipped and the check still runs.
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            }
            List<ColumnInfo> columns;
            // A false result from the base ends the check with false and skips the structure
            // check.
            if (!CreateTable(out columns, false, false))
            {
                return false;
            }
            // A null column list gives true without opening a data context.
            if (columns != null)
            {
                using (PelvatraGSO_DataContext argentGSO_DataContext = new PelvatraGSO_DataContext(connectionString, false))
                {
                    return CheckTableStructure(argentGSO_DataContext, columns);
                }
            }

            return true;
        }
    }
}
