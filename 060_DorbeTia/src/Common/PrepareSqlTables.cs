/*
 * Adapts the library's table-preparation base for this back end. It exposes the bare table name to
 * subclass scripts and adds a test that creates or inspects the table and then checks its columns.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.MSSQL;

namespace DorbeTia.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        // the table name without its schema, as the creation scripts of this back end format it
        protected string SqlTable { get { return sqlTable; } }

        /// <summary>
        /// Returns false if CreateTable fails and true when it yields no column list. Otherwise it
        /// returns the result of CheckTableStructure against a data context opened on the same
        /// connection string and disposed afterwards. Passing null for updateProgressMessage skips
        /// the progress message.
        /// </summary>
        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);

            List<ColumnInfo> columnInfoList;
            if (!CreateTable(out columnInfoList, false, false))
            {
                return false;
            }

            if (columnInfoList == null)
            {
                return true;
            }

            bool checkResult;
            using (var dataContext = new PelvatraOmegaforSQLServer_DataContext(connectionString, false))
            {
                checkResult = CheckTableStructure(dataContext, columnInfoList);
            }

            return checkResult;
        } // END TestSqlTable
    }
}
