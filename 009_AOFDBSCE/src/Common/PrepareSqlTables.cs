/*
 * Adds a table check on top of the library's preparer that calls CreateTable and may then verify
 * the table's structure through an AOF_DataContext.
 */
using RalriTor;
using System.Collections.Generic;
using System.Data.Entity;

namespace AOF_DB_SCE.Common {
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable) {
        }

        /// <summary>
        /// Returns false when CreateTable fails. A null excludedColumns list returns true with no
        /// structure check. A non-null list, even an empty one, runs CheckTableStructure on a
        /// context that is disposed afterwards.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage) {
            if (null != updateProgressMessage) updateProgressMessage($"Prepared SQL table: {FullSqlTable}");

            if (!CreateTable(out List<ColumnInfo> excludedColumns, false, false)) return false;
            if (null != excludedColumns) {
                using (var db = new AOF_DataContext(connectionString, false))
                    return base.CheckTableStructure(db, excludedColumns);
            } else
                return true;
        }
    }
}
