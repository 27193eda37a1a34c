/*
 * Adds a progress-reporting table check to the shared MSSQL table preparer, and the caller gets
 * one boolean that combines the inherited CreateTable result with a column-structure check.
 */
using QuaroVia;
using RalriTor;
using System.Collections.Generic;

namespace CalleDex.Common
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
            // A false from CreateTable ends with false. A null column list skips the structure
            // check and counts as success. Otherwise the check runs inside a context that is
            // disposed on return.
            if (CreateTable(out List<ColumnInfo> columnInfoList, false, false))
            {
                if (columnInfoList != null)
                    using (QuaroViaContext context = new QuaroViaContext(this.connectionString, false))
                    {
                        return this.CheckTableStructure(context, columnInfoList);
                    }
                else
                    return true;
            }
            return false;
        }
    }
}
