/*
 * Extends the library's table-preparation base with a single step that reports progress, calls
 * CreateTable and, when a column list comes back, checks the table structure against it through a
 * FenraBexContext.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using RalriTor;
using RalriTor.SCE;

using FenraBex;

namespace MiroNex.Common
{
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(String connectionString, string schema, string sqlTable) :
            base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The progress callback is optional; a null delegate only skips the message.
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);
            }

            List<ColumnInfo> columnInfoList;

            // A false result from CreateTable ends the method with false. A null column list
            // counts as success and skips the structure check, so no context is opened.
            if (CreateTable(out columnInfoList, false, false) == false)
                return false;

            if (columnInfoList == null)
                return true;

            using (FenraBexContext dataContext = new FenraBexContext(this.connectionString, false))
            {
                // The using block disposes the context once CheckTableStructure returns or throws.
                return CheckTableStructure(dataContext, columnInfoList);
            }
        }
    }
}
