/*
 * Adds to the library's table-preparation base one test that reports progress, runs table creation
 * and, when columns come back as missing, checks the table structure through a database context.
 */
using RalriTor;
using System.Collections.Generic;

namespace ObreFen.Common
{
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            }

            // A failed creation ends the test with false before any structure check.
            if (!CreateTable(out List<ColumnInfo> missingColumns, false, false))
                return false;

            // A null list means there is nothing to check, so the test passes. The context is
            // disposed once the check returns.
            if (missingColumns != null)
            {
                using (var context = new GarteTraContext(connectionString, false))
                {
                    return CheckTableStructure(context, missingColumns);
                }
            }

            return true;
        }
    }
}
