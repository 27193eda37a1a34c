/*
 * Adds a check step to the shared table preparer. CreateTable runs first. Only when it returns
 * column information does the code open a data context on the same connection string and compare
 * those columns with the table's structure. Disposing the context closes it after the check.
 */
using AAM_DATA;
using RalriTor;
using RalriTor.MSSQL;
using log4net;
using System.Collections.Generic;
using System.Data.Entity;

namespace AAM_DB_MSSQL.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);

            // A false result from CreateTable ends the test with false. A null column list skips
            // the structure comparison and counts as success.
            if (!this.CreateTable(out List<ColumnInfo> columns, false, false))
                return false;

            if (columns != null)
            {
                using (AAM_DataContext db = new AAM_DataContext(this.connectionString, false))
                {
                    return this.CheckTableStructure(db, columns);
                }
            }
            else
                return true;
        }
    }
}
