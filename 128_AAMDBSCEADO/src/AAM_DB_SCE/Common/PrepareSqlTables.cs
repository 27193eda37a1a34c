/*
 * Runs a table check for the subclasses in this document. It reports progress, calls the inherited
 * CreateTable and, only when that yields column information, checks the table structure through a
 * data context opened on the same connection string.
 */
using AAM_DATA;
using AAM_DATA.Models;
using RalriTor;
using System.Collections.Generic;

namespace AAM_DB_SCE.Common
{
    /// <summary>
    /// Prepare Sql table
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        /// <summary>
        /// Forwards all three arguments unchanged to the base class; every subclass shown passes a
        /// null schema and its own fixed table name.
        /// </summary>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }
 
        #region Public methods
        /// <summary>
        /// Prepare SQL table
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The callback is optional; a null delegate only skips the message.
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            //
            List<ColumnInfo> columnInfoList;
            // A false from CreateTable ends the check at once, so CheckTableStructure never runs.
            if (!CreateTable(out columnInfoList, false, false))
                return false;
            //
            if (columnInfoList != null)
            {
                // The using block disposes the context as soon as CheckTableStructure returns.
                using (var db = new AAM_DataContext(connectionString, false))
                    return CheckTableStructure(db, columnInfoList);
            }
            else
            {
                // All schemes are passed which checked in CreateTable(), 
                // so no additional checks needed.
                return true;
            }
        }
#endregion
    }
}
