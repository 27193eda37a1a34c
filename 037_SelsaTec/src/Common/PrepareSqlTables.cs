/*
 * Wraps the SQLite table-preparation base and adds a test that runs CreateTable and, when column
 * information comes back, compares it with the table.
 */
using RalriTor;

namespace SelsaTec.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString
                                , string schema
                                , string sqlTable)
           : base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        ///  Tests whether the generated table is up to date or not.
        /// </summary>
        /// <param name="updateProgressMessage"></param>
        /// <returns></returns>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // The progress callback is optional, and a null delegate skips the message.
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);

            System.Collections.Generic.List<ColumnInfo> columns;

            // A failed CreateTable ends the test with false before any structure check.
            if (!CreateTable(out columns, false, false))
                return false;

            if (columns != null)
            {
                // The context uses the same connection string and is disposed as soon as the check
                // returns.
                using (var db = new RenvaRixContext(connectionString, false))
                {
                    return CheckTableStructure(db, columns);
                }
            }
            // With no column list there is nothing to compare, so the table counts as up to date.
            return true;
        }

    }
}
