/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_CONFIGURATION to the PrepareSqlTables base
 * class; it is a key/value table with create and modify audit columns. GetCreationScript returns
 * the CREATE TABLE statement followed by a unique index on KEY_NAME.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareConfigTable : PrepareSqlTables
    {
        /// <summary>
        /// The schema and table name passed here must stay in step with the names hard-coded in the
        /// script below.
        /// </summary>
        public PrepareConfigTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_CONFIGURATION")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ConfigTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Because of the unique index, inserting a second row whose KEY_NAME already exists
            // fails, so each key appears once.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_CONFIGURATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [nvarchar](max) NULL,
	[KEY_TYPE] [int] NOT NULL
)
",
@"
CREATE UNIQUE INDEX [IX_KEY_NAME] ON [dbo].[VALNEVO_AAM_CONFIGURATION] ([KEY_NAME] ASC)
"
            }.ToArray();
        }
    }
}
