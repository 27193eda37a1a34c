/*
 * Adds a TestSqlTable step to the library base class that reports progress, creates the table
 * through the base, and checks the column structure against a data context when column info comes
 * back.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.SQLITE;
using CAL_DATA;

namespace CAL_DB_SQLITE.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {

        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);
            }

            List<ColumnInfo> columns;

            // A failed creation stops here before any structure check; a null column list skips
            // the check and counts as success.
            if (!this.CreateTable(out columns, false, false))
            {
                return false;
            }

            if (columns != null)
            {
                // The context is opened only for the structure check and is disposed when it
                // returns.
                using (var d = new CAL_DataContext(connectionString, false))
                {
                    return this.CheckTableStructure(d, columns);
                }
            }
            else
            {
                return true;
            }
        }
    }
}
