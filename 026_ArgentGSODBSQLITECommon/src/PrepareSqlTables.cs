/*
 * Prepares and tests one SQLite table: TestSqlTable reports progress, has the base class create
 * the table, then checks its structure through a data context when column information comes back.
 */
using System.Data.Entity;
using System.Collections.Generic;
using RalriTor;
using ArgentGSO_DATA;

namespace ArgentGSO_DB_SQLITE.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // Reporting is optional; a null callback skips it.
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);

            List<ColumnInfo> listOfColumnInfo;
            // A failed create returns false before any structure check.
            if (!CreateTable(out listOfColumnInfo,false, false))
                return false;

            if (listOfColumnInfo != null)
            {
                // The using block disposes the context after the check.
                using (PelvatraGSO_DataContext dataContext = new PelvatraGSO_DataContext(connectionString, false))
                {
                    return CheckTableStructure(dataContext, listOfColumnInfo);
                }
            }
            return true; // no check table structure needs to be performed, so return true
        }
    }
}
