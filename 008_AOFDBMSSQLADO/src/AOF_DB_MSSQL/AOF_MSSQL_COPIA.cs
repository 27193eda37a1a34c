/*
 * Routes a table-check request, by exact table name, to a per-table ADO helper. The helper is
 * built from the connection string and reports progress through the `updateProgressMessage`
 * callback inherited from `MSSQL_COPIA`. Thirteen names are recognized, and each returns its
 * helper's own result. An unrecognized name is logged as an error and yields false, so callers
 * cannot tell it apart from a failed check.
 */
using RalriTor;
using RalriTor.MSSQL;

namespace AOF_DB_MSSQL
{
    public class AOF_MSSQL_COPIA : MSSQL_COPIA
    {
        private static readonly log4net.ILog log =
           log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The progress callback goes to the base class, and each table helper later receives it as
        /// `updateProgressMessage`.
        /// </summary>
        public AOF_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        { }

        // Specialize this for AOF table
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Matching is an exact, case-sensitive string comparison. A name that differs only in
            // case, or that carries a schema prefix or brackets, falls to the default branch, and
            // so does a null `sqlTable`.
            switch (sqlTable)
            {
                // Implement specific table tests to make sure they are created with latest table structure
                // Use ADO classes

                case "PELVATRA_FORECASTER_DATASTORE":

                    // A new helper is created on every call, so no helper state carries over from
                    // one check to the next.
                    var dsTable=new ADO.PrepareDataStoreTable(connectionString);
                    return dsTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL":

                    var dsciTable=new ADO.PrepareDataStoreCustomIntervalTable(connectionString);
                    return dsciTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_CONFIGURATION":

                    var configTable=new ADO.PrepareConfigTable(connectionString);
                    return configTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_PERFVIEW_LAYOUT":

                    var plTable = new ADO.PreparePerfViewLayoutTable(connectionString);
                    return plTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_CONSOLE_BOOKMARK":

                    var cbTable = new ADO.PrepareBookmarkTable(connectionString);
                    return cbTable.TestSqlTable(updateProgressMessage);
                    
                case "PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET":

                    var dbTable = new ADO.PrepareBookmarkWidgetTable(connectionString);
                    return dbTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER":

                    var lvbTable=new ADO.PrepareBookmarkLogViewerOtherTable(connectionString);
                    return lvbTable.TestSqlTable(updateProgressMessage);
                    
                case "PELVATRA_FORECASTER_PRD_MOTHER":

                    var pmTable=new ADO.PreparePerfDataMotherTable(connectionString);
                    return pmTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW":

                    var pdTable=new ADO.PreparePerfDataDaughterRawTable(connectionString);
                    return pdTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_PRD_SLA_INTERVAL":

                    var psTable=new ADO.PreparePerfDataSLAIntervalTable(connectionString);
                    return psTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_PRD_AGGR_DATA":

                    var adTable=new ADO.PreparePerfAggrDataTable(connectionString);
                    return adTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_PRD_AGGR_DATA_INTERVAL":

                    var aiTable=new ADO.PreparePerfAggrDataIntervalTable(connectionString);
                    return aiTable.TestSqlTable(updateProgressMessage);

                case "PELVATRA_FORECASTER_ADHOC_DATA":

                    var adhocTable=new ADO.PreparePerfDataAdhocTable(connectionString);
                    return adhocTable.TestSqlTable(updateProgressMessage);

                // A new table needs its own case above; without one, its check always returns
                // false.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
