/*
 * Defines a table of update titles with create and modify audit columns, an MD5 checksum and a row
 * version, plus the OK_TO_UPDATE and TITLE_IS_REGEX flags. Unlike the other tables, it returns a
 * single statement, with no index beyond the primary key and no foreign key.
 */
using TelroVel.Common;
using System.Collections.Generic;
using TorsaTor.Models;

namespace TelroVel.ADO
{
    public class PrepareWindowsUpdateManagerTable : PrepareSqlTables
    {
        public PrepareWindowsUpdateManagerTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_WUS")
        { 
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(WindowsUpdateManagerTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ROWVERSION is a SQL Server timestamp column that the server fills and changes on
            // every insert and update, so inserts must not supply it. An nvarchar(32) holds
            // exactly the 32 hex characters of an MD5 digest.
            const string SQLCreateTable = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WUS](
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
	[TITLE] [nvarchar](256) NOT NULL,
	[SEVERITY] [nvarchar](256) NULL,
	[TYPE] [nvarchar](256) NULL,
	[LAST_DEPLOY_CHANGE_TIME_UTC] [datetime2](7) NULL,
	[OPTIONAL] [bit] NOT NULL,
	[OK_TO_UPDATE] [bit] NULL,
	[TITLE_IS_REGEX] [bit] NULL
)
";
            List<string> sql = new List<string>();

            sql.Add(SQLCreateTable);
            return sql.ToArray();
        }
    }
}
