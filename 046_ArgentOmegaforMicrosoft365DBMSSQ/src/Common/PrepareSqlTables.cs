/*
 * Checks an SQL table for the Microsoft 365 rule store. TestSqlTable reports progress, has the
 * base class create the table and, when column information comes back, compares the table's
 * structure with it through a PriveRaContext on the same connection string.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.MSSQL;

namespace ArgentOmegaforMicrosoft365_DB_MSSQL.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);

            List<ColumnInfo> columnInfoList;
            if (!CreateTable(out columnInfoList, false, false))
                return false;
            // A null column list leaves nothing to compare, so the check counts as passed.
            if (columnInfoList == null)
                return true;

            using (var dataContext = new PriveRaContext(connectionString, false))
            {
                return CheckTableStructure(dataContext, columnInfoList);
            }
        }
    }
}
