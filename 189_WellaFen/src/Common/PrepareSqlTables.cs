/*
 * Wraps table creation with an optional progress message and, when the creation step returns
 * column info, checks the table structure against it through a data context that is opened and
 * disposed inside the call.
 */
using System.Collections.Generic;
using System.Data.Entity;

using log4net;

using RalriTor;
using RalriTor.MSSQL;
using RenvaRix;

namespace WellaFen.Common
{
    public abstract class PrepareSqlTables : RalriTor.MSSQL.PrepareSqlTables
    {
        public PrepareSqlTables(string connectionString, string schema, string sqlTable) :
            base(connectionString, schema, sqlTable)
        { }

        public bool TestSqlTable(UpdateProgressMessage updateProgressMessage)
        {
            if (updateProgressMessage != null)
            { updateProgressMessage("Prepared SQL table: " + this.FullSqlTable); }

            List<ColumnInfo> columnInfoList;

            // A false result from creation ends the test as failed, and a null column list counts
            // as nothing to verify, so the test passes.
            if (!base.CreateTable(out columnInfoList, false, false))
            { return (false); }

            if (columnInfoList == null)
            { return (true); }

            using (RenvaRixContext omegaSDKDataContext = new RenvaRixContext(base.connectionString, false))
            {
                return (base.CheckTableStructure(omegaSDKDataContext, columnInfoList));
            }
        }
    }
}
