using RalriTor;
using System.Collections.Generic;
using System.Data.Entity;

namespace NorlaNia.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        #region "Construction"

        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
                : base(connectionString, schema, sqlTable)
        {
        }

        #endregion

        #region "Public database methods"

        /// <summary>
        /// Performs all "test" methods in the correct sequence on the database.
        /// </summary>
        public bool TestSqlTable(RalriTor.UpdateProgressMessage updateProgressMessage)
        {
            // Database preparation variables
            List<ColumnInfo> info = null;

            // Say what our "station" is
            updateProgressMessage?.Invoke("Prepared SQL table: " + this.FullSqlTable);
            // Create the database (will do nothing if not needed)
            if (!this.CreateTable( out info, false, false )) return false;
            // Check the tables
            if (info != null)
                using (ObmeToContext dataContext = new ObmeToContext(this.connectionString, false))
                    return this.CheckTableStructure(dataContext, info);
                else return true;
        }

        #endregion

    }
}
