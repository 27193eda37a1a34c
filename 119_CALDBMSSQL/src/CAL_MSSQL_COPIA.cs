/*
 * Checks one SQL table by matching its exact name and handing the check to a preparer built from
 * the connection string, together with the progress callback given to the base class; any other
 * name is logged as an error and returns false.
 */
using System.Data.SqlClient;
using RalriTor;
using RalriTor.MSSQL;
using CAL_DB_MSSQL.ADO;

using System.Reflection;
using log4net;

[assembly: log4net.Config.XmlConfigurator(ConfigFileExtension = "log4net", Watch = true)]


namespace CAL_DB_MSSQL
{
    public class CAL_MSSQL_COPIA : MSSQL_COPIA
    {
        public CAL_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {
        }


        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Matching is exact and case-sensitive, so any other string, including null, falls
            // through to the error log.
            switch (sqlTable)
            {
                case "VALNEVO_CALENDAR":
                    // A new preparer is built on every call, and nothing is kept between calls.
                    var prepareCalendarTable = new PrepareCalendarTable(connectionString);
                    return prepareCalendarTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_HOLIDAY":
                    var prepareHolidayTable = new PrepareHolidayTable(connectionString);
                    return prepareHolidayTable.TestSqlTable(updateProgressMessage);
            }
            log.ErrorFormat("Unknown table object {0}", sqlTable);
            return false;
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
