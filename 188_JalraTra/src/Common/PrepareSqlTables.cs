/*
 * Adds TestSqlTable, which reports progress, runs CreateTable and then checks the returned column
 * list against the database.
 */
using System.Collections.Generic;
using RalriTor;

namespace JalraTra.Common
{
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) :
            base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The callback is optional, and a null one skips progress reporting.
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);
            }

            List<ColumnInfo> tableStructure;

            if (!this.CreateTable(out tableStructure, false, false))
                return false;

            // A null column list skips the structure check and counts as success. Otherwise a
            // context is opened only for the check and disposed by the using block.
            if (tableStructure != null)
            {
                using (RenvaRixContext context = new RenvaRixContext(this.connectionString, false))
                {
                    return this.CheckTableStructure(context, tableStructure);
                }
            }
            else
                return true;
        }
    }
}
