/*
 * Adds a test on top of the SQLite base class that reports progress, calls CreateTable and checks
 * the table's structure against the returned column list.
 */
using RalriTor;
using log4net;
using System.Collections.Generic;
using System.Data.Common;

namespace SydaLin.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) : base(connectionString, schema, sqlTable) { }
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null) { updateProgressMessage("Prepared SQL table: " + this.FullSqlTable); }

            List<ColumnInfo> Schema;
            // A failed CreateTable gives false; a null column list means nothing to check, so
            // true.
            if (!CreateTable(out Schema, false, false)) { return (false); }
            if (Schema == null) { return (true); }
            else
            {
                // The context is disposed as soon as the structure check returns.
                using (GarteTraContext ds = new GarteTraContext(connectionString, false))
                {
                    return (CheckTableStructure(ds, Schema));
                }
            }
        }
    }
}
