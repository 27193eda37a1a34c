using RalriTor;
using System.Collections.Generic;

namespace IxbeNia.Common
{
    /// <summary>
    /// Base of the SQL Server Compact table preparers of the SNMP rule tables (the same tables as the SQLite back end).
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable) { }

        /// <summary>
        /// Create the SQL table if needed and check its structure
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
