using RalriTor;
using RalriTor.SQLITE;
using System.Collections.Generic;

namespace SolriRex.Common
{
    /// <summary>
    /// Prepare Sql Tables
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        /// <summary>
        /// initializing PrepareSqlTables
        /// </summary>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable) { }

        /// <summary>
        /// Test Sql table to make sure we can create one.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            updateProgressMessage?.Invoke("Prepared SQL table: " + FullSqlTable);

            if (!CreateTable(out List<ColumnInfo> missingColumns, false, false))
                return false;

            if (missingColumns != null)
                using (var ds = new SynoRaContext(connectionString, false))
                    return CheckTableStructure(ds, missingColumns);
            else
                return true;
        }
    }
}
