/*
 * Adds to the shared base class a check that creates a table if needed and then compares its
 * columns against the model through a database context.
 */
using RalriTor;
using System.Collections.Generic;
using System.Data.Entity;

namespace FenleRo.Common
{
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
          if (updateProgressMessage != null)
            updateProgressMessage("Prepared SQL table: " + this.FullSqlTable);
          List<ColumnInfo> allCurrentColumns;
          // If creation fails, the method returns false and the structure check is skipped.
          if (!this.CreateTable(out allCurrentColumns, false, false))
            return false;
          if (allCurrentColumns != null)
          {
            // The context opens on the same connection string and is disposed even though the
            // method returns from inside the using block.
            using (QuaroViaContext quaroViaContext = new QuaroViaContext(this.connectionString, false))
              return this.CheckTableStructure((DbContext) quaroViaContext, allCurrentColumns);
          }
          else
            return true;
        }
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
          : base(connectionString, schema, sqlTable)
        {
        }
    }
}
