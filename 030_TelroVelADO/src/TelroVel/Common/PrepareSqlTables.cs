/*
 * Adds one table check to the library base class: it reports which table is being prepared, calls
 * the base CreateTable, and compares the table with the returned column model when there is one.
 */
using RalriTor;
using RalriTor.MSSQL;
using TorsaTor;
using System.Collections.Generic;

namespace TelroVel.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) 
            : base(connectionString, schema, sqlTable)
        {
        }
        /// <summary>
        /// Returns false only when CreateTable fails. When a model comes back, it returns the
        /// result of CheckTableStructure, run on a context that is disposed before returning. A
        /// null model yields true. A null progress delegate just skips the message.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // Print the SQL Table being updated
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);

            List<ColumnInfo> model;
            if (CreateTable(out model, false, false) == false) { return false; }
            if (model != null) { using (TorsaTorContext db = new TorsaTorContext(connectionString, false)) { return CheckTableStructure(db, model); } }
            else { return true; }
        }
    }
}
