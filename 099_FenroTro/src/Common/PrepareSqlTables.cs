/*
 * Adds a test-and-prepare step on top of the library base class, which every table-preparation
 * class here derives from.
 */
using RalriTor.MSSQL;
using RalriTor;
using System.Collections.Generic;

namespace FenroTro.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {

        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            updateProgressMessage?.Invoke("Prepared SQL table: " + FullSqlTable);
            List<ColumnInfo> columnInfos;
            // If preparation fails, the method returns false. If it succeeds but yields no column
            // list, it returns true without a structure check. Otherwise the columns are compared
            // through a context that is disposed when the check finishes.
            if (CreateTable(out columnInfos, false, false))
            {
                if (columnInfos != null)
                {
                    using (WellaFenContext context = new WellaFenContext(connectionString, false))
                    {
                        return CheckTableStructure(context, columnInfos);
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
