/*
 * Checks a named table by sending it to a table-specific preparer that is built on the given
 * connection string, and returns that preparer's result. The preparer also receives the inherited
 * progress callback. Names with no preparer are logged and reported as false.
 */
using log4net;
using System.Data.SqlClient;
using RalriTor;
using RalriTor.SQLITE;

namespace CAL_DB_SQLITE
{
   public class CAL_SQLITE_COPIA : SQLITE_COPIA
   {

      private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      public CAL_SQLITE_COPIA( UpdateProgressMessage updateProgressMessage ) : base( updateProgressMessage )
      {
      }


      /// <summary>
      /// Table names are matched exactly and case-sensitively, and each call creates a new
      /// preparer.
      /// </summary>
      public override bool TestSqlTable( string connectionString, string sqlTable )
      {

         switch ( sqlTable )
         {
            case "VALNEVO_CALENDAR":
               CAL_DB_SQLITE.ADO.PrepareCalendarTable prepareCalendarTable = new CAL_DB_SQLITE.ADO.PrepareCalendarTable( connectionString );
               return prepareCalendarTable.TestSqlTable( updateProgressMessage );

            case "VALNEVO_HOLIDAY":
               CAL_DB_SQLITE.ADO.PrepareHolidayTable prepareHolidayTable = new CAL_DB_SQLITE.ADO.PrepareHolidayTable( connectionString );
               return prepareHolidayTable.TestSqlTable( updateProgressMessage );

            default:
               // An unknown name returns false instead of throwing, so callers cannot tell it
               // apart from a failed test.
               log.ErrorFormat( "Unknown table object {0}", sqlTable );
               return false;
         }
      }

   }


}
