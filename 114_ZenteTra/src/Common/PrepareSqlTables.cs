/*
 * Adds a table-preparation routine to the shared MSSQL base class for this program's tables,
 * opening a GarteTraContext when the structure check needs one.
 */
using RalriTor;
using System.Collections.Generic;
using System.Data.Entity;

namespace ZenteTra.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Returns false if CreateTable fails. Returns true with no structure check if CreateTable
        /// yields null column info. Otherwise it returns the result of CheckTableStructure, run
        /// with a context on the same connection string that is disposed afterward.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The progress callback is optional and is sent its message before any database work
            // starts.
            if (updateProgressMessage != null) updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            if (!CreateTable(out List<ColumnInfo> columnInfos, false, false))
            {
                return false;
            }
            if (columnInfos != null)
            {
                using (GarteTraContext DbContext = new GarteTraContext(base.connectionString, false))
                {
                    return base.CheckTableStructure(DbContext, columnInfos);
                }
            }
            else return true;
        }
    }
}
