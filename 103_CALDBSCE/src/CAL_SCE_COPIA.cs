/*
 * Checks that a named SQL table is ready by handing the test to that table's own preparer, built
 * on the given connection string. Unknown names are logged and fail.
 */
using log4net;
using RalriTor;
using RalriTor.SCE;

namespace CAL_DB_SCE
{
    public class CAL_SCE_COPIA : SCE_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CAL_SCE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {
        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Each known table gets a new preparer on every call, passed the progress callback the
            // base class holds, and the preparer's answer is returned as is.
            switch (sqlTable)
            {
                case "VALNEVO_CALENDAR":
                    var prepareCalendarTable = new CAL_DB_SCE.ADO.PrepareCalendarTable(connectionString);
                    return prepareCalendarTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_HOLIDAY":
                    var prepareHolidayTable = new CAL_DB_SCE.ADO.PrepareHolidayTable(connectionString);
                    return prepareHolidayTable.TestSqlTable(updateProgressMessage);

                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
