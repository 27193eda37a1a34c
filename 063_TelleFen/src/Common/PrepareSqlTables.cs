/*
 * Extends the MSSQL table-preparation base with a single test that reports progress, asks the base
 * to create the table and, when column information comes back, checks the live structure through a
 * FenraBexContext.
 */
using System;
using System.Transactions;
using RalriTor;
using System.Data.SqlClient;
using System.Collections.Generic;
using RalriTor.MSSQL;
using FenraBex;
using System.Data.Entity;

namespace TelleFen.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(String connectionString, String schema, String sqlTable)
            :base(connectionString, schema, sqlTable)
        {
        }

        /// <summary>
        /// Returns false only when CreateTable fails; a null column list skips the structure check
        /// and counts as success.
        /// </summary>
        public Boolean TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage(@"Prepared SQL table: " + FullSqlTable);
            }

            List<ColumnInfo> columnInfoList;

            if (!CreateTable(out columnInfoList, false, false))
            {
                return false;
            }
            else
                if (columnInfoList != null)
            {
                Boolean retVal;

                // The using block disposes the context as soon as the check returns.
                using (FenraBexContext dbcontext =
                        new FenraBexContext(connectionString, false))
                {
                    retVal = base.CheckTableStructure(dbcontext, columnInfoList);
                }

                return retVal;
            }

            return true;
        }
    }
}
