using System.Collections.Generic;
using RalriTor;

namespace SolviVex.Common
{
    /// <summary>
    /// Base of the Exchange rule table preparers: creates the table, then checks its columns through the data context.
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            updateProgressMessage?.Invoke("Prepared SQL table: " + FullSqlTable);
            List<ColumnInfo> columnInfos;
            if (!CreateTable(out columnInfos, false, false))
                return false;
            if (columnInfos == null)
                return true;
            using (var context = new WeltaRoContext(connectionString, false))
            {
                return CheckTableStructure(context, columnInfos);
            }
        }
    }
}
