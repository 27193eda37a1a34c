/*
 * Shared base of the SQLite table preparers: TestSqlTable runs the base CreateTable, then checks
 * the table's columns through a GalviLor.FenraBexContext opened on the same connection string.
 */
using System.Collections.Generic;
using RalriTor;

namespace GalviLor.Common
{
    /// <summary>
    /// Base of the SQLite preparers of the VMware rule tables.
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            updateProgressMessage?.Invoke("Prepared SQL table: " + FullSqlTable);

            List<ColumnInfo> columnInfoList;
            // A failed CreateTable ends the test with false, and a null column list counts as
            // nothing to check, so the test passes.
            if (!CreateTable(out columnInfoList, false, false))
                return false;
            if (columnInfoList == null)
                return true;

            using (var dataContext = new FenraBexContext(connectionString, false))
            {
                return CheckTableStructure(dataContext, columnInfoList);
            }
        }
    }
}
