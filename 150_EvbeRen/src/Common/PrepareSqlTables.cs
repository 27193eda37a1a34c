/*
 * Adds one test step shared by the table-preparation classes: report progress, call CreateTable to
 * get a column list, then compare that list through a data context.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.SCE;
using System.Data.Entity;

namespace EvbeRen.Common
{
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(
            string connectionString,
            string schema,
            string sqlTable) : 
            base(connectionString, schema, sqlTable) { }

        /// <summary>
        /// Test SQL table
        /// </summary>
        /// <param name="updateProgressMessage">call back function</param>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The callback is optional, and a null one only skips the progress message.
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);

            List<ColumnInfo> columnInfoList;
            // A failed CreateTable returns false at once; both flags are passed as false.
            if (!CreateTable(out columnInfoList, false, false)) return false;

            // A null column list skips the structure check and counts as success. Otherwise the
            // data context opened on the same connection string is disposed once
            // CheckTableStructure returns.
            if (columnInfoList != null)
            {
                using (PelvatraOmegaforSQLServer_DataContext PelvatraOmegaforSQLServerContext = new PelvatraOmegaforSQLServer_DataContext(connectionString, false))
                {
                    return CheckTableStructure(PelvatraOmegaforSQLServerContext, columnInfoList);
                }
            } else return true;
        }
    }
}
