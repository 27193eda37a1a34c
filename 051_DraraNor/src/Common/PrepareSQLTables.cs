/*
 * Extends the RalriTor table-preparation base with one entry point that creates a table when
 * needed and then checks its columns. Derived classes supply the table name and creation script.
 * TestSqlTable reports progress, calls CreateTable, and, only if that returns a column list, opens
 * a WellaFenContext on the same connection string to run CheckTableStructure.
 */
using System.Data.Entity;
using System.Collections.Generic;
using RalriTor;
using RalriTor.SCE;
using WellaFen;

namespace DraraNor.Common
{
    /// <summary>
    /// Base class for table creation in SQL
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Create the SQL table if needed and check its structure
        /// </summary>
        public bool TestSqlTable(RalriTor.UpdateProgressMessage updateProgressMessage)
        {
            // The callback is optional; a null callback skips the progress message.
            if (updateProgressMessage != null)
                updateProgressMessage.Invoke("Prepared SQL table: " + FullSqlTable);
            List<ColumnInfo> actualTableDefinition;
            // A false result ends the method here, before any context is opened.
            if (!CreateTable(out actualTableDefinition, false, false))
                return false;

            // A null column list counts as success, with no structure check.
            if (actualTableDefinition != null)
            {
                bool success;
                // The result is kept in a local so the context is disposed before returning.
                using (WellaFenContext context = new WellaFenContext(connectionString, false))
                {
                    success = CheckTableStructure(context, actualTableDefinition);
                }
                return success;
            }
            else
                return true;
        }
    }
}
