/*
 * Extends the library's table-preparation base with a single test step. That step creates the
 * table if needed and then checks its columns against the calendar data context.
 */
using RalriTor;
using RalriTor.SCE;
using System.Collections.Generic;

namespace CAL_DB_SCE.Common
{
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
          : base(connectionString, schema, sqlTable)
        {

        }

        /// <summary>
        /// The callback is optional; a null delegate only skips the progress message.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null) updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);

            List<ColumnInfo> columnInfos;
            var created = this.CreateTable(out columnInfos, false, false);
            // A failed creation returns false at once, so no structure check is attempted.
            if (!created) return false;
            // When no column information comes back, the method treats the table as valid and
            // returns true without opening a context.
            if (columnInfos != null)
            {
                // The context lives only for the check and is disposed when the using block ends,
                // even if the check throws.
                using (var context = new CAL_DataContext(connectionString, false))
                {
                    return CheckTableStructure(context, columnInfos);
                }
            }
            else
            {
                return true;
            }
        }
    }
}
