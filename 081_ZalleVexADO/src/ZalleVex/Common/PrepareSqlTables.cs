/*
 * Adds a test step to the library's table-preparation class: it reports progress, asks the base
 * class to create the table, then checks the columns through a database context.
 */
using System.Collections.Generic;
using RalriTor;
using System.Data.SqlClient;
using System.Data.Entity;

namespace ZalleVex.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        { 
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);

            // A failed create ends the test with false.
            if (!this.CreateTable(out List<RalriTor.ColumnInfo> columnSchemaInformation, false, false))
                return false;

            // When no column list comes back, the structure check is skipped and the test counts
            // as passed; otherwise the context lives only for the check and is disposed by the
            // using block.
            if (columnSchemaInformation != null)
                using (var context = new NorveNexContext(this.connectionString, false))
                    return CheckTableStructure(context, columnSchemaInformation);
            else
                return true;
        }
    }
}
