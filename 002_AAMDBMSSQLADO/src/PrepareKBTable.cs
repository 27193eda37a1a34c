/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_KB to the PrepareSqlTables base: content
 * text keyed by application, machine, machine type, rule and vendor, with audit, lock and checksum
 * columns. The script is a single CREATE TABLE with no secondary index, so only the UUID primary
 * key is indexed.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareKBTable : PrepareSqlTables
    {
        public PrepareKBTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_KB")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(KBTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // All seven columns from APPLICATION to AUTHOR are NOT NULL with no defaults, so every
            // insert must supply them. ROWVERSION is a timestamp column that SQL Server sets
            // itself and changes on each update, so inserts cannot give it a value.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_KB](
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
	[APPLICATION] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[MACHINE_TYPE] [nvarchar](256) NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[VENDOR] [nvarchar](256) NOT NULL,
	[CONTENT] [nvarchar](max) NOT NULL,
	[AUTHOR] [nvarchar](256) NOT NULL
)
"
            }.ToArray();
        }
    }
}
