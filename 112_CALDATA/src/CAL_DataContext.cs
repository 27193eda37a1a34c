/*
 * Exposes the calendar and holiday tables as Entity Framework sets on an auditing base context,
 * passing the connection string and log flag straight through, and returns no audit entity set.
 */
using GarroLia;
using CAL_DATA.Models;
using System.Data.Entity;
using System.Security.AccessControl;

namespace CAL_DATA
{
    public class CAL_DataContext : DbAuditDataContext<DbAuditTableBase>
    {
        public CAL_DataContext(string connectionString, bool bLog) :
            base(connectionString, bLog)
        {}
        public DbSet<CalendarTable> calendars { get; set; }
        public DbSet<HolidayTable> holidays { get; set; }

        public override DbSet<DbAuditTableBase> GetAuditEntities()
        {
            return null; // do not needed, we don't use audit anymore.
        }
    }
}
