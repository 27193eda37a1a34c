using RalriTor;
using System.Collections.Generic;

namespace IxmeBex.Common
{
    /// <summary>
    /// Base of the SQL Server Compact table preparers of the Web Defender rule tables.
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable) { }

        /// <summary>
        /// Creates the table when it is missing, then checks its columns against the context's model.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            updateProgressMessage?.Invoke("Prepared SQL table: " + FullSqlTable);

            if (!CreateTable(out List<ColumnInfo> missingColumns, false, false))
                return false;

            if (missingColumns != null)
                using (var ds = new ObmeToContext(connectionString, false))
                    return CheckTableStructure(ds, missingColumns);
            else
                return true;
        }
    }
}
