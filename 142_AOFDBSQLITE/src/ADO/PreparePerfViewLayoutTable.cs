/*
 * Supplies the SQL for the performance view layout table, which stores layout entries keyed by
 * KEY_NAME with audit columns, a checksum and a row version. The class passes its connection
 * string and table name to the PrepareSqlTables base, and names PerfViewLayoutTable for the schema
 * check. It returns the table statement before the index statement that depends on it.
 */
using System.Linq;
using System.Security.Principal;
using System.Collections.Generic;

using AOF_DB_SQLITE.Common;
using AOF_DATA;
using AOF_DATA.Models;

namespace AOF_DB_SQLITE.ADO
{
    public class PreparePerfViewLayoutTable : PrepareSqlTables
    {
        public PreparePerfViewLayoutTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_PERFVIEW_LAYOUT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfViewLayoutTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var result = new List<string>
            {
                SqlCreatePart1,
                SqlCreatePart2
            };

            return result.ToArray();
        }

        #region Create Performance View Layout Table
        /// <summary>
        /// KEY_NAME must be given on insert, while KEY_VALUE may be NULL.
        /// </summary>
        string SqlCreatePart1 =
            @"
CREATE TABLE [PELVATRA_FORECASTER_PERFVIEW_LAYOUT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL
)
";

        /// <summary>
        /// The unique KEY_NAME index stores each layout key once, so inserting an existing key
        /// fails.
        /// </summary>
        string SqlCreatePart2 =
            @"
CREATE UNIQUE INDEX [IX_NAME_6D33391E-4EEB-4BBD-9EE8-48B2F2A662C0] ON [PELVATRA_FORECASTER_PERFVIEW_LAYOUT] ([KEY_NAME] ASC)
";
        #endregion
    }
};
