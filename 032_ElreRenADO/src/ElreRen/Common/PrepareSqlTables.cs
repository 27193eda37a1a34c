/*
 * Adds a check shared by the table-preparation subclasses: it announces the table, attempts the
 * base creation, and then compares the live table against the returned columns.
 */
using System.Collections.Generic;
using RalriTor;
using TorsaTor;

namespace ElreRen.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Returns false when creation fails, true when no column list comes back, and otherwise
        /// the structure check's result; the context is disposed as soon as the check ends.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            updateProgressMessage?.Invoke("Prepared SQL table: " + FullSqlTable);

            List<ColumnInfo> columns;
            if (!CreateTable(out columns, false, false))
                return false;
            if (columns == null)
                return true;
            
            using (var context = new TorsaTorContext(connectionString, false))
                return CheckTableStructure(context, columns);
        }
    }
}
