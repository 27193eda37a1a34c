/*
 * Adds to the shared base preparer one entry point that reports progress, calls the base
 * CreateTable, and, when that yields column information, checks the table structure through a new
 * data context.
 */
using System.Collections.Generic;
using System.Data.Entity;
using RalriTor;

namespace DraviTra.Common
{
    /// <summary>
    /// SQL table check
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Returns false when CreateTable fails, and true without any check when it reports no
        /// column information. Otherwise it returns the result of CheckTableStructure. A null
        /// callback only skips the progress message.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            }

            List<ColumnInfo> schemaInfo;
            if (!CreateTable(out schemaInfo, false, false))
            {
                return false;
            }

            if (schemaInfo == null)
            {
                return true;
            }

            // The using block disposes the context even if CheckTableStructure throws, and the
            // context is opened on the same connection string that was given to the constructor.
            using (var dbContext = new WeltaRoContext(connectionString, false))
            {
                return CheckTableStructure(dbContext, schemaInfo);
            }
        }
    }
}
