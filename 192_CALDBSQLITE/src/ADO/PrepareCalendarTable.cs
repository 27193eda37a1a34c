/*
 * Supplies the SQLite creation script for the calendar table: the constructor fixes the table name
 * VALNEVO_CALENDAR for the shared base, GetSchemaCheckObjectName names the CalendarTable model
 * type, and GetCreationScript returns two statements, the CREATE TABLE and a unique index on NAME,
 * in that order.
 */
using System;
using RalriTor;
using RalriTor.SQLITE;
using CAL_DATA.Models;
using System.Collections.Generic;
using CAL_DB_SQLITE.Common;

namespace CAL_DB_SQLITE.ADO
{
    public class PrepareCalendarTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Passes null for the schema argument along with the fixed table name; the same name is
        /// written into both statements of the creation script, so a rename must change all three
        /// places.
        /// </summary>
        public PrepareCalendarTable(string connectionString)
            : base(connectionString, null, "VALNEVO_CALENDAR")
        {
        }

        /// <summary>
        /// Returns the simple type name of CalendarTable, without its namespace, as the object name
        /// used for the schema check.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(CalendarTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            //Step 1: Create the calendar table
            string table = @"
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
	[ROWVERSION] [timestamp] NULL,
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

            //Step 2: Index the calendar table
            string indexName = "IX_NAME_5BFD9E40-3B65-48D8-9182-C9275656C2C3";
            // The unique index makes the database reject a second calendar row whose NAME matches
            // an existing one; the index name carries its own fixed suffix, distinct from the one
            // on the holiday table's index.
            string index0 = "\r\nCREATE UNIQUE INDEX [" +
                            indexName +
                            "] ON [VALNEVO_CALENDAR] ([NAME] ASC)\r\n";

            // The table statement must stay first, because the index statement refers to the table
            // it creates.
            return new List<string>
                       {
                           table,
                           index0
                       }.ToArray();
        }
    }
}
