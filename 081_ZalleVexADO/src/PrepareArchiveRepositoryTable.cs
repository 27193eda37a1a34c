/*
 * Builds the creation DDL for the archive repository table for the PrepareSqlTables base. The
 * constructor fixes the schema and table name. GetCreationScript returns the CREATE TABLE followed
 * by a unique index, which needs the table to exist first.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareArchiveRepositoryTable : PrepareSqlTables
    {
        /// <summary>
        /// The schema and table name here are repeated literally in the script, so both must change
        /// together.
        /// </summary>
        public PrepareArchiveRepositoryTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_SIEM_ARCHIVE_REPOSITORY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Type.Name omits the namespace, so this yields "ArchiveRepositoryTable"; renaming
            // that model class changes the value.
            return typeof(NorveNex.Models.ArchiveRepositoryTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index makes SQL Server reject a duplicate NAME. ROWVERSION is filled by
            // the server on every insert and update, so inserts do not supply it. The NOT NULL bit
            // columns have no default, so inserts must give them.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_SIEM_ARCHIVE_REPOSITORY](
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
	[FOLDER_PATH] [nvarchar](512) NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON_USER] [nvarchar](256) NULL,
	[SQL_LOGON_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,
	[SQL_SCHEMA] [nvarchar](256) NULL,
	[SQL_TABLE_PREFIX] [nvarchar](256) NULL,
	[SHARDING] [int] NOT NULL,
	[SHARDING_UNIT] [int] NOT NULL,
	[RETAIN_DAYS] [int] NOT NULL,
	[LONG_TERM_ARCHIVE] [nvarchar](max) NULL,
	[LTA_RETAIN_DAYS] [int] NOT NULL,
	[LAST_USED_UTC] [datetime2](7) NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_SIEM_ARCHIVE_REPOSITORY] ([NAME] ASC)
",
            }.ToArray();
        }
    }
}
