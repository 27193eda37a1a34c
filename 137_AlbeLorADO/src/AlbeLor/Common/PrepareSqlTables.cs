/*
 * Adds a TestSqlTable routine to the shared table-preparation base. It reports which table it is
 * working on, asks the inherited CreateTable for the table, and then compares the live table with
 * the required column list that step hands back.
 */
using QuaroVia;
using System.Collections.Generic;

namespace AlbeLor.Common
{
    public abstract class PrepareSqlTables: RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString,
                                   string schema,
                                   string sqlTable)
           : base(connectionString, schema, sqlTable)
        { }

        public bool TestSqlTable(RalriTor.UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            }

            // create sql table (if it doesn't exist)
            List<RalriTor.ColumnInfo> requiredstructure;
            if (!CreateTable(out requiredstructure, false, false))
            {
                return false;
            }
            // A null column list means there is nothing to compare, so the test passes without
            // opening a context.
            if (requiredstructure != null)
            {
                // The context is opened only for the structure check and is disposed when the
                // using block ends, even if the check throws.
                using (QuaroViaContext context = new QuaroViaContext(connectionString, false))
                {
                    return CheckTableStructure(context, requiredstructure);
                }
            }

            return true;
        }
    }
}
