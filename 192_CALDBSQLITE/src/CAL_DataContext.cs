/*
    CAL Data Context (SQLite)
    =========================

    CAL Data Context based on the SQLite location.

    */

using System.Data.Entity;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Configuration;
using CAL_DATA.Models;

namespace CAL_DB_SQLITE
{
    /// <summary>
    /// EF6 reads this attribute to load the named DbConfiguration type by its assembly-qualified
    /// name at run time. A misspelt type or assembly name therefore fails only when the context is
    /// first used, not at build time.
    /// </summary>
    [DbConfigurationType("RalriTor.SqliteDbConfiguration, RalriTor")]
    public class CAL_DataContext : CAL_DATA.CAL_DataContext
    {
        /// <summary>
        /// Both arguments go unchanged to the shared base context. This class only swaps the
        /// provider configuration and the table mapping.
        /// </summary>
        public CAL_DataContext(string connectionString, bool bLog) : base(connectionString, bLog)
        {
            // A null initializer stops EF from creating, migrating or checking the database on
            // first use, so the tables must already exist with exactly the names and columns
            // mapped below. The setting belongs to the context type, so repeating it on each
            // construction changes nothing.
            Database.SetInitializer<CAL_DataContext>(null);
        }
        /// <summary>
        /// EF builds the model once per context type and caches it, so these mappings are fixed for
        /// the process once the first context has been used.
        /// </summary>
        protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
        {
            // The base mapping runs first, and the table, column and index settings below are
            // applied on top of it.
            base.OnModelCreating(modelBuilder);

            // CalendarTable
            modelBuilder.Entity<CalendarTable>().ToTable("VALNEVO_CALENDAR").HasKey(c => c.uuid);
            // With DatabaseGeneratedOption.None, EF inserts the uuid the application set and reads
            // nothing back. Each new calendar must therefore be given its own unique uuid before
            // SaveChanges.
            modelBuilder.Entity<CalendarTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // record header
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            // Nested property paths flatten the record_header members into columns of the calendar
            // row itself. EF checks the 256-character limits during its validation on SaveChanges,
            // so a longer user, machine or domain name fails before any SQL is sent.
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").HasMaxLength(256);
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").HasMaxLength(256);
            // The modify time uses the same datetime column type as the create time, so both
            // stamps are stored in one form.
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").HasMaxLength(256);
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").HasMaxLength(256);
            // 32 characters fit an MD5 digest written as hex: 16 bytes at two characters each.
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").HasMaxLength(32);
            // record lock
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.status).HasColumnName("LOCK_STATUS");
            // The lock members get a LOCK_ prefix, which keeps LOCK_USER, LOCK_MACHINE and
            // LOCK_DOMAIN apart from the CREATE_ and MODIFY_ columns of the same row.
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.component).HasColumnName("LOCK_COMPONENT");
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.user_type).HasColumnName("LOCK_USER_TYPE");
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.user).HasColumnName("LOCK_USER").HasMaxLength(256);
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.domain).HasColumnName("LOCK_DOMAIN").HasMaxLength(256);
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.machine).HasColumnName("LOCK_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.module).HasColumnName("LOCK_MODULE").HasMaxLength(256);
            // No type or length is given for the process and thread ids, so EF derives their
            // column types from the property types.
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.process_id).HasColumnName("LOCK_PROCESS_ID");
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.thread_id).HasColumnName("LOCK_THREAD_ID");
            // The lock time is a datetime column, like the header stamps.
            modelBuilder.Entity<CalendarTable>().Property(c => c.record_lock.lock_time_utc).HasColumnName("LOCK_TIME_UTC").HasColumnType("datetime");
            // row version (SQLite has no rowversion type: a plain column, as the table script makes it)
            modelBuilder.Entity<CalendarTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION");
            // Calendar fields
            modelBuilder.Entity<CalendarTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            // Option maps to BASE_OPTION because HOLIDAY_OPTION in this table belongs to
            // HolidayOption further down, so each of the two properties keeps its own column.
            modelBuilder.Entity<CalendarTable>().Property(c => c.Option).HasColumnName("BASE_OPTION").IsRequired();
            // Month and Day are required. Year is mapped without IsRequired, so it is the one date
            // part that may be left empty where its type allows a null.
            modelBuilder.Entity<CalendarTable>().Property(c => c.Month).HasColumnName("MONTH").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.Day).HasColumnName("DAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.Year).HasColumnName("YEAR");
            // DayInterval is required, while StartDateTime below is optional and stored as
            // datetime.
            modelBuilder.Entity<CalendarTable>().Property(c => c.DayInterval).HasColumnName("DAY_INTERVAL").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.StartDateTime).HasColumnName("START_DATE_TIME").HasColumnType("datetime");
            // All seven weekday columns are required, so a calendar row must carry a value for
            // every day of the week.
            modelBuilder.Entity<CalendarTable>().Property(c => c.Sunday).HasColumnName("SUNDAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.Monday).HasColumnName("MONDAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.Tuesday).HasColumnName("TUESDAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.Wednesday).HasColumnName("WEDNESDAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.Thursday).HasColumnName("THURSDAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.Friday).HasColumnName("FRIDAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.Saturday).HasColumnName("SATURDAY").IsRequired();
            // The monthly settings (option, date, weekday and weekday number) are all required
            // columns.
            modelBuilder.Entity<CalendarTable>().Property(c => c.MonthlyOption).HasColumnName("MONTHLY_OPTION").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.MonthDate).HasColumnName("MONTH_DATE").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.MonthWeekDay).HasColumnName("MONTH_WEEKDAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.MonthWeekDayNumber).HasColumnName("MONTH_WEEKDAY_NUMBER").IsRequired();
            // All twelve month columns, January through December, are required, as are the weekday
            // columns.
            modelBuilder.Entity<CalendarTable>().Property(c => c.January).HasColumnName("JANUARY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.February).HasColumnName("FEBRUARY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.March).HasColumnName("MARCH").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.April).HasColumnName("APRIL").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.May).HasColumnName("MAY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.June).HasColumnName("JUNE").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.July).HasColumnName("JULY").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.August).HasColumnName("AUGUST").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.September).HasColumnName("SEPTEMBER").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.October).HasColumnName("OCTOBER").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.November).HasColumnName("NOVEMBER").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.December).HasColumnName("DECEMBER").IsRequired();
            // IsMaxLength gives the script column no fixed length limit.
            modelBuilder.Entity<CalendarTable>().Property(c => c.PSScript).HasColumnName("PS_SCRIPT").IsMaxLength();
            // OtherCalendars and ExcludeCalendars are also stored as unbounded text. EXCLUDE below
            // holds the separate bExclude flag.
            modelBuilder.Entity<CalendarTable>().Property(c => c.OtherCalendars).HasColumnName("OTHER_CALENDARS").IsMaxLength();
            modelBuilder.Entity<CalendarTable>().Property(c => c.ExcludeCalendars).HasColumnName("EXCLUDE_CALENDARS").IsMaxLength();
            modelBuilder.Entity<CalendarTable>().Property(c => c.bExclude).HasColumnName("EXCLUDE").IsRequired();
            // HolidayOption takes the column name HOLIDAY_OPTION, the same name the holiday table
            // gives to its own Option property.
            modelBuilder.Entity<CalendarTable>().Property(c => c.HolidayOption).HasColumnName("HOLIDAY_OPTION").IsRequired();
            // The access columns are not marked required, unlike bundled.
            modelBuilder.Entity<CalendarTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<CalendarTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            modelBuilder.Entity<CalendarTable>().Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();
            modelBuilder.Entity<CalendarTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            // Folder paths may run to 512 characters, twice the 256 allowed for a name.
            modelBuilder.Entity<CalendarTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);
            // A unique index on name means two calendars cannot share a name. Since EF never
            // creates the database here, the index must exist in the database itself for this to
            // be enforced.
            modelBuilder.Entity<CalendarTable>().HasIndex("IX_NAME", System.Data.Entity.IndexOptions.Unique, e => e.Property(x => x.name));



            // HolidayTable
            modelBuilder.Entity<HolidayTable>().ToTable("VALNEVO_HOLIDAY").HasKey(c => c.uuid);
            // Holidays follow the same key rule: the application supplies each uuid and EF reads
            // none back.
            modelBuilder.Entity<HolidayTable>().Property(c => c.uuid).HasColumnName("UUID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // record header
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.create_time_utc).HasColumnName("CREATE_TIME_UTC").HasColumnType("datetime");
            // The holiday header uses the same column names and the same 256-character limits as
            // the calendar table.
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.create_user).HasColumnName("CREATE_USER").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.create_machine).HasColumnName("CREATE_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.create_domain).HasColumnName("CREATE_DOMAIN").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.modify_time_utc).HasColumnName("MODIFY_TIME_UTC").HasColumnType("datetime");
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.modify_user).HasColumnName("MODIFY_USER").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.modify_machine).HasColumnName("MODIFY_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.modify_domain).HasColumnName("MODIFY_DOMAIN").HasMaxLength(256);
            // The checksum column again allows 32 characters.
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_header.md5_checksum).HasColumnName("MD5_CHECKSUM").HasMaxLength(32);
            // record lock
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.status).HasColumnName("LOCK_STATUS");
            // The lock columns repeat the calendar mapping name for name.
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.component).HasColumnName("LOCK_COMPONENT");
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.user_type).HasColumnName("LOCK_USER_TYPE");
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.user).HasColumnName("LOCK_USER").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.domain).HasColumnName("LOCK_DOMAIN").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.machine).HasColumnName("LOCK_MACHINE").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.module).HasColumnName("LOCK_MODULE").HasMaxLength(256);
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.process_id).HasColumnName("LOCK_PROCESS_ID");
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.thread_id).HasColumnName("LOCK_THREAD_ID");
            // As in the calendar table, the lock time is a datetime column.
            modelBuilder.Entity<HolidayTable>().Property(c => c.record_lock.lock_time_utc).HasColumnName("LOCK_TIME_UTC").HasColumnType("datetime");
            // row version (SQLite has no rowversion type: a plain column, as the table script makes it)
            modelBuilder.Entity<HolidayTable>().Property(c => c.RowVersion).HasColumnName("ROWVERSION");
            // Holiday fields
            modelBuilder.Entity<HolidayTable>().Property(c => c.name).HasColumnName("NAME").HasMaxLength(256).IsRequired();
            // Here Option maps to HOLIDAY_OPTION, whereas the calendar table maps its Option to
            // BASE_OPTION.
            modelBuilder.Entity<HolidayTable>().Property(c => c.Option).HasColumnName("HOLIDAY_OPTION").IsRequired();
            modelBuilder.Entity<HolidayTable>().Property(c => c.Month).HasColumnName("MONTH").IsRequired();
            modelBuilder.Entity<HolidayTable>().Property(c => c.Day).HasColumnName("DAY").IsRequired();
            // Year is again the only optional date part.
            modelBuilder.Entity<HolidayTable>().Property(c => c.Year).HasColumnName("YEAR");
            // Unlike the calendar table, holidays have no weekday or month flag columns, and the
            // three weekday fields here are all required.
            modelBuilder.Entity<HolidayTable>().Property(c => c.MonthWeekDay).HasColumnName("MONTH_WEEKDAY").IsRequired();
            modelBuilder.Entity<HolidayTable>().Property(c => c.MonthWeekDayNumber).HasColumnName("MONTH_WEEKDAY_NUMBER").IsRequired();
            modelBuilder.Entity<HolidayTable>().Property(c => c.MonthOfWeekDay).HasColumnName("MONTH_OF_WEEKDAY").IsRequired();
            // The script text has no length limit, as in the calendar table.
            modelBuilder.Entity<HolidayTable>().Property(c => c.PSScript).HasColumnName("PS_SCRIPT").IsMaxLength();
            modelBuilder.Entity<HolidayTable>().Property(c => c.group_access).HasColumnName("GROUP_ACCESS");
            modelBuilder.Entity<HolidayTable>().Property(c => c.other_access).HasColumnName("OTHER_ACCESS");
            // bundled is required here too, while the two access columns above are not.
            modelBuilder.Entity<HolidayTable>().Property(c => c.bundled).HasColumnName("BUNDLED").IsRequired();
            modelBuilder.Entity<HolidayTable>().Property(c => c.description).HasColumnName("DESCRIPTION").IsMaxLength();
            modelBuilder.Entity<HolidayTable>().Property(c => c.folderPath).HasColumnName("FOLDER_PATH").HasMaxLength(512);
            // Name uniqueness applies per table, so this index does not stop a holiday from
            // sharing a name with a calendar.
            modelBuilder.Entity<HolidayTable>().HasIndex("IX_NAME", System.Data.Entity.IndexOptions.Unique, e => e.Property(x => x.name));

        }
    }
}
