/*
 * Adds a table test on top of the RalriTor.SQLITE PrepareSqlTables base. TestSqlTable reports
 * progress and asks the base to create the table. When column information comes back, it compares
 * that information with the table structure through a data context.
 */
using RalriTor;
using RalriTor.SQLITE;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;

namespace SolroZa.Common
{
    public abstract class PrepareSqlTables 
        : RalriTor.SQLITE.PrepareSqlTables
    {
        //=============================================
        /// <summary>
        ///     Constructor, main initializations
        /// </summary>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            :base(connectionString, schema, sqlTable)
        {
        }
        //=============================================
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The progress callback is optional, and a null delegate just skips the message.
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            }

            List<ColumnInfo> columnInfo;
            // If CreateTable fails, the test returns false before any structure check.
            if (!CreateTable(out columnInfo, false, false))
                return false;

            if (columnInfo != null)
            {
                // The data context is opened only for the structure check and is disposed when
                // that check returns.
                using (var dataContext = new PelvatraOmegaforSQLServer_DataContext(connectionString, false))
                {
                    return CheckTableStructure(dataContext, columnInfo);
                }
            }
            else
            {
                // With no column information there is nothing to compare, so the table counts as
                // valid.
                return true;
            }
        }
        //=============================================
    }
}
