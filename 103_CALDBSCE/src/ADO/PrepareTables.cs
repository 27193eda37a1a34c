/*
 * Two table-preparation classes, one for a calendar table and one for a holiday table, each pass
 * the shared base a connection string, a null schema and a fixed table name. Each also supplies
 * the simple name of a model type for schema checks and an ordered pair of SQL statements: a
 * CREATE TABLE followed by a unique index on NAME. The table name literal passed to the base must
 * match the name used inside the scripts.
 */
using RalriTor;
using CAL_DB_SCE.Common;
using System.Linq;

namespace CAL_DB_SCE.ADO
{
    /// <summary>
    /// Describes the VALNEVO_CALENDAR table; passes null as the schema argument to the base.
    /// </summary>
    public class PrepareCalendarTable : Common.PrepareSqlTables
    {
        public PrepareCalendarTable(string connectionString)
          : base(connectionString, null, "VALNEVO_CALENDAR")
        {

        }

        /// <summary>
        /// Type.Name gives the class name without its namespace, so renaming the CalendarTable
        /// model changes this value.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(CAL_DATA.Models.CalendarTable).Name;
        }

        /// <summary>
        /// Statements are added in execution order, and the table must come before the index
        /// because the index statement refers to it.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            var sqlStrings = new System.Collections.Generic.List<string>();
            var sql = string.Empty;

            // ROWVERSION uses the timestamp type, which SQL Server fills and updates on every row
            // change, so inserts must not supply it. MD5_CHECKSUM is sized at 32 characters, the
            // length of an MD5 digest written as hex.
            sql = @"
CREATE TABLE [VALNEVO_CALENDAR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[BASE_OPTION] [int] NOT NULL,
	[MONTH] [int] NOT NULL,
	[DAY] [int] NOT NULL,
	[YEAR] [int] NULL,
	[DAY_INTERVAL] [int] NOT NULL,
	[START_DATE_TIME] [datetime] NULL,
	[SUNDAY] [bit] NOT NULL,
	[MONDAY] [bit] NOT NULL,
	[TUESDAY] [bit] NOT NULL,
	[WEDNESDAY] [bit] NOT NULL,
	[THURSDAY] [bit] NOT NULL,
	[FRIDAY] [bit] NOT NULL,
	[SATURDAY] [bit] NOT NULL,
	[MONTHLY_OPTION] [int] NOT NULL,
	[MONTH_DATE] [int] NOT NULL,
	[MONTH_WEEKDAY] [int] NOT NULL,
	[MONTH_WEEKDAY_NUMBER] [int] NOT NULL,
	[JANUARY] [bit] NOT NULL,
	[FEBRUARY] [bit] NOT NULL,
	[MARCH] [bit] NOT NULL,
	[APRIL] [bit] NOT NULL,
	[MAY] [bit] NOT NULL,
	[JUNE] [bit] NOT NULL,
	[JULY] [bit] NOT NULL,
	[AUGUST] [bit] NOT NULL,
	[SEPTEMBER] [bit] NOT NULL,
	[OCTOBER] [bit] NOT NULL,
	[NOVEMBER] [bit] NOT NULL,
	[DECEMBER] [bit] NOT NULL,
	[PS_SCRIPT] [ntext] NULL,
	[OTHER_CALENDARS] [ntext] NULL,
	[EXCLUDE_CALENDARS] [ntext] NULL,
	[EXCLUDE] [bit] NOT NULL,
	[HOLIDAY_OPTION] [int] NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
";
            sqlStrings.Add(sql);

            // With a unique index, any insert or update that repeats an existing NAME fails. The
            // index name IX_NAME is reused in the holiday table, which SQL Server allows because
            // index names are scoped per table.
            sql = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_CALENDAR] ([NAME] ASC)
";
            sqlStrings.Add(sql);

            // The array keeps the list order, so the CREATE TABLE stays first.
            return sqlStrings.ToArray();
        }
    }

    /// <summary>
    /// Follows the same pattern as the calendar class, for the VALNEVO_HOLIDAY table.
    /// </summary>
    public class PrepareHolidayTable : Common.PrepareSqlTables
    {
        public PrepareHolidayTable(string connectionString)
          : base(connectionString, null, "VALNEVO_HOLIDAY")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(CAL_DATA.Models.HolidayTable).Name;
        }

        /// <summary>
        /// Builds the same two-statement sequence as the calendar script. It has the same audit,
        /// lock, checksum and rowversion columns but its own date-rule columns.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            var sqlStrings = new System.Collections.Generic.List<string>();
            var sql = string.Empty;

            sql = @"
CREATE TABLE [VALNEVO_HOLIDAY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[HOLIDAY_OPTION] [int] NOT NULL,
	[MONTH] [int] NOT NULL,
	[DAY] [int] NOT NULL,
	[YEAR] [int] NULL,
	[MONTH_WEEKDAY] [int] NOT NULL,
	[MONTH_WEEKDAY_NUMBER] [int] NOT NULL,
	[MONTH_OF_WEEKDAY] [int] NOT NULL,
	[PS_SCRIPT] [ntext] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
";
            sqlStrings.Add(sql);

            // Enforces unique holiday names in the same way as the calendar index.
            sql = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_HOLIDAY] ([NAME] ASC)
";
            sqlStrings.Add(sql);

            return sqlStrings.ToArray();
        }
    }
}
