/*
 * Describes the SQL Server calendar table to the shared table-preparation base class. The
 * constructor fixes the schema to "dbo" and the table to "VALNEVO_CALENDAR". One override names
 * the entity type used for the structure check, and the other returns the table's creation
 * statements.
 */
using System.Collections.Generic;

using CAL_DB_MSSQL.Common;
using CAL_DATA;
using CAL_DATA.Models;

namespace CAL_DB_MSSQL.ADO
{
    /// <summary>
    /// Prepare the CALENDAR table.
    /// </summary>
    public class PrepareCalendarTable : PrepareSqlTables
    {
        #region Constructors

        /// <summary>
        /// Prepare calendar table constructor.
        /// </summary>
        /// <param name="connectionString">A connection string to connect to database.</param>
        public PrepareCalendarTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_CALENDAR")
        {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Get entity name for creating Entity Data Model (EDM) for entity framework (EF) CodeFirst checking.
        /// </summary>
        /// <returns>A entity name for checking.</returns>
        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the bare class name without its namespace, so renaming
            // CalendarTable changes the string returned here.
            return typeof(CalendarTable).Name;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Get create calendar statement.
        /// </summary>
        /// <returns>Create calendar statement.</returns>
        protected override string[] GetCreationScript()
        {
            // The statements are kept in a list because their order matters: the index statement
            // refers to the table and must follow it.
            var statements = new List<string>();

            // The table and schema in this literal must match the "dbo" and "VALNEVO_CALENDAR"
            // passed to the base constructor. UUID is the primary key, and the ROWVERSION
            // timestamp column is filled by the server on every write.
            statements.Add(@"
CREATE TABLE [dbo].[VALNEVO_CALENDAR](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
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
	[LOCK_TIME_UTC] [datetime2](7) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[BASE_OPTION] [int] NOT NULL,
	[MONTH] [int] NOT NULL,
	[DAY] [int] NOT NULL,
	[YEAR] [int] NULL,
	[DAY_INTERVAL] [int] NOT NULL,
	[START_DATE_TIME] [datetime2](7) NULL,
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
	[PS_SCRIPT] [nvarchar](max) NULL,
	[OTHER_CALENDARS] [nvarchar](max) NULL,
	[EXCLUDE_CALENDARS] [nvarchar](max) NULL,
	[EXCLUDE] [bit] NOT NULL,
	[HOLIDAY_OPTION] [int] NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
");

            // Because the index is unique, the server rejects any insert or update that would give
            // two rows the same NAME. Reusing the name IX_NAME in other tables is allowed, since
            // SQL Server only requires index names to be unique within one table.
            statements.Add(@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_CALENDAR] ([NAME] ASC)
");

            // The array keeps insertion order, so the CREATE TABLE is at index 0 and the CREATE
            // UNIQUE INDEX is at index 1.
            return statements.ToArray();
        }

        #endregion
    }
}
