using System.Collections.Generic;

using CAL_DB_MSSQL.Common;
using CAL_DATA;
using CAL_DATA.Models;

namespace CAL_DB_MSSQL.ADO
{
    /// <summary>
    /// Prepare the HOLIDAY table.
    /// </summary>
    public class PrepareHolidayTable : PrepareSqlTables
    {
        #region Constructors

        /// <summary>
        /// Prepare holiday table constructor.
        /// </summary>
        /// <param name="connectionString">A connection string to connect to database.</param>
        public PrepareHolidayTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_HOLIDAY")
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
            return typeof(HolidayTable).Name;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Get create holiday statement.
        /// </summary>
        /// <returns>Create holiday statement.</returns>
        protected override string[] GetCreationScript()
        {
            var statements = new List<string>();

            statements.Add(@"
CREATE TABLE [dbo].[VALNEVO_HOLIDAY](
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
	[HOLIDAY_OPTION] [int] NOT NULL,
	[MONTH] [int] NOT NULL,
	[DAY] [int] NOT NULL,
	[YEAR] [int] NULL,
	[MONTH_WEEKDAY] [int] NOT NULL,
	[MONTH_WEEKDAY_NUMBER] [int] NOT NULL,
	[MONTH_OF_WEEKDAY] [int] NOT NULL,
	[PS_SCRIPT] [nvarchar](max) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
");

            statements.Add(@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_HOLIDAY] ([NAME] ASC)
");

            return statements.ToArray();
        }

        #endregion
    }
}
