/*
 * Adds to RalriTor.SCE.PrepareSqlTables a constructor without schema and TestSqlTable.
 * TestSqlTable runs CreateTable and, when that returns column information, checks the table's
 * structure through a TorsaTorContext.
 */
using System;
using System.Collections.Generic;

namespace WelleRex.Common
{
    public abstract class PrepareSqlTables : RalriTor.SCE.PrepareSqlTables
    {
        public PrepareSqlTables(String connectionString, String schema, String sqlTable)
            : base(connectionString, schema, sqlTable)
        {
        }

        public PrepareSqlTables(String connectionString, String tableName)
            : this(connectionString, null, tableName)
        {
        }

        public Boolean TestSqlTable(RalriTor.UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            {
                updateProgressMessage("Prepared SQL table: " + FullSqlTable);
            }

            List<RalriTor.ColumnInfo> _columnInfo;

            // A false result from CreateTable ends the test at once, skipping the structure check.
            if (!CreateTable(out _columnInfo, false, false))
            {
                return false;
            }

            // A null column list skips the structure check and counts as success.
            if (_columnInfo != null)
            {
                // The context is opened only for the check and is disposed by the using block once
                // CheckTableStructure returns.
                using (TorsaTorContext _pelvatraOmegaContext = new TorsaTorContext(connectionString, false))
                {
                    return CheckTableStructure(_pelvatraOmegaContext, _columnInfo);
                }
            }
            else
            {
                return true;
            }
        }
    }
}
