using System.Collections.Generic;
using System.Data.SqlClient;
using NorveNex;
using RalriTor;
using System.Data.Entity;

namespace CyvaVan.Common
{
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        /// <summary>
        /// Initialize object with Sql connection string, schema, and sql table.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="schema"></param>
        /// <param name="sqlTable"></param>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Test table. Return true if the table exist or has been successfully created.
        /// </summary>
        /// <param name="updateProgressMessage"></param>
        /// <returns></returns>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            }

            // Create table
            List<ColumnInfo> tableStructure;
            if (!CreateTable(out tableStructure, false/*createTriggerRemoveTableRow*/, false/*addColumns*/))
            {
                // The table has not been created
                return false;
            }

            if (tableStructure != null)
            {
                // The table has been created. It means that we have to check that the table structure is correct                
                using (NorveNexContext context = new NorveNexContext(connectionString, false))
                {
                    return CheckTableStructure(context, tableStructure);
                }
            }
            else
            {
                // The existing table structure is valid
                return true;
            }
        }
    }
}
