/*
 * Adds to the base preparation class one check that reports progress, creates the table through
 * the base class and, when a column layout comes back, compares it with the table in the database.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.SCE;
using PriveRa;

namespace TorraRel.Common
{
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            // A null callback just means no progress message is sent.
            if (updateProgressMessage != null)
            {
                updateProgressMessage($"Prepared SQL table: {FullSqlTable}");
            }

            List<ColumnInfo> tableStructure;

            // A failed create returns false at once; a null layout skips the structure check and
            // counts as success.
            if (base.CreateTable(out tableStructure, false, false) == false)
            {
                return false;
            }
            else if (tableStructure != null)
            {
                using (PriveRaContext db = new PriveRaContext(connectionString, false))
                {
                    return base.CheckTableStructure(db, tableStructure);
                }
            }
            else
            {
                return true;
            }
        }
    }
}
