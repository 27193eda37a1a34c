/*
 * Supplies the SQLite creation script for the holiday table in the same shape as the calendar one:
 * a fixed table name VALNEVO_HOLIDAY, the HolidayTable type name for the schema check, and a
 * CREATE TABLE followed by a unique index on NAME.
 */
using RalriTor;
using RalriTor.SQLITE;
using CAL_DATA.Models;
using System.Collections.Generic;
using CAL_DB_SQLITE.Common;

namespace CAL_DB_SQLITE.ADO
{
    public class PrepareHolidayTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// The table name given here must match the name written into both statements below.
        /// </summary>
        public PrepareHolidayTable(string connectionString)
            : base(connectionString, null, "VALNEVO_HOLIDAY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields the simple name of HolidayTable without its namespace.
            return typeof(HolidayTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            //Step 1: Create the holiday table
            string table = @"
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
	[ROWVERSION] [timestamp] NULL,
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

            //Step 2: Index the holiday table
            string indexName = "IX_NAME_A8EBC2EB-164E-43CC-8DE1-92EA7A65A6AE";
            // Enforces that holiday names are unique within the table; an insert or update that
            // repeats an existing NAME fails at the database.
            string index0 = "\r\nCREATE UNIQUE INDEX [" +
                            indexName +
                            "] ON [VALNEVO_HOLIDAY] ([NAME] ASC)\r\n";

            // Returned in execution order, table before index, since the index needs the table to
            // exist.
            return new List<string>
                       {
                           table,
                           index0
                       }.ToArray();
        }
    }
}
