/*
 * Supplies the SQL Server definition of dbo.VALNEVO_AAM_MACRO_PROGRAM to the PrepareSqlTables
 * base; it is the parent referenced by the macro program item table. Rows carry audit and lock
 * columns, an MD5_CHECKSUM, access values, a BUNDLED flag, a description and a folder path.
 */
using AAM_DATA.Models;

namespace AAM_DB_MSSQL.ADO
{
    using System.Collections.Generic;
    using AAM_DB_MSSQL.Common;

    public class PrepareMacroProgramTable : PrepareSqlTables
    {
        public PrepareMacroProgramTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_AAM_MACRO_PROGRAM")
        {

        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(MacroProgramTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // MD5_CHECKSUM is NOT NULL and 32 characters wide, which is the length of a 16-byte
            // hash written in hex, so every insert must supply it. The unique NAME index rejects a
            // second program with the same name, and deleting a program cascades to its item rows.
            return new List<string>
            {
@"
CREATE TABLE [dbo].[VALNEVO_AAM_MACRO_PROGRAM](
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
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_AAM_MACRO_PROGRAM] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
