/*
 * Extends the inherited table preparation with a test step that reports progress, creates the
 * table and then checks its structure.
 */
using RalriTor;
using System;
using System.Collections.Generic;

namespace SolvaTia.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(String connectionString, String schema, String sqlTable) : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Returns false if CreateTable fails, and true when it yields no column list. Otherwise a
        /// NorveNexContext, disposed afterwards, is passed to CheckTableStructure, and its result
        /// is returned. A null callback skips the progress message.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);

            List<ColumnInfo> columns;
            if (!this.CreateTable(out columns, false, false))
                return false;

            if (columns == null)
                return true;

            using (NorveNexContext context = new NorveNexContext(connectionString, false))
                return this.CheckTableStructure(context, columns);
        }
    }
}
