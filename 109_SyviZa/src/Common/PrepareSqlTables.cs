using System.Data.Entity;
using RalriTor;

namespace SyviZa.Common
{
    /// <summary>
    /// This is to prepare SQL tables for data services
    /// </summary>
    public abstract class PrepareSqlTables : RalriTor.SQLITE.PrepareSqlTables
    {
        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="connectionString">The connectionString</param>
        /// <param name="schema">The schema</param>
        /// <param name="sqlTable">The SQL table</param>
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) :
            base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// To test the SQL table
        /// </summary>
        /// <param name="updateProgressMessage">The update message call back</param>
        /// <returns>True when success</returns>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            }

            if (!CreateTable(out var locOriginTableInfo, false, false))
            {
                return false;
            }

            if (locOriginTableInfo == null)
            {
                return true;
            }

            using (var aDataContext = new PriveRaContext(connectionString, false))
            {
                return CheckTableStructure(aDataContext, locOriginTableInfo);
            }
        }
    }
}
