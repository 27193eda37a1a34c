/*
 * Creates the data store table that PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL rows point to
 * through their foreign key, so this script must have run before that table's ALTER TABLE can
 * succeed. The constructor passes the table name to PrepareSqlTables, GetSchemaCheckObjectName
 * returns the DataStoreTable type name, and GetCreationScript returns the table definition
 * followed by a unique index on NAME.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareDataStoreTable : PrepareSqlTables
    {
        public PrepareDataStoreTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_DATASTORE") { }

        public override string GetSchemaCheckObjectName() { return typeof(DataStoreTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // TRUSTSERVERCERTIFICATE, ENCRYPT, SHARDING, SHARDING_UNIT, SAVE_RAW_DATA and the
            // KEEP_ columns are NOT NULL with no DEFAULT, so every insert must supply them.
            // FOLDER_PATH allows 512 characters, where most text columns allow 256.
            list.Add(@"
CREATE TABLE [PELVATRA_FORECASTER_DATASTORE](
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
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON_USER] [nvarchar](256) NULL,
	[SQL_LOGON_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,
	[SQL_SCHEMA] [nvarchar](256) NULL,
	[SHARDING] [int] NOT NULL,
	[SHARDING_UNIT] [int] NOT NULL,
	[SAVE_RAW_DATA] [int] NOT NULL,
	[KEEP_RAW_SHARDING] [int] NOT NULL,
	[KEEP_SLA_INTERVAL] [int] NOT NULL,
	[LAST_USED_UTC] [datetime] NULL
)
");

            // Two data stores cannot share a NAME.
            list.Add(@"
CREATE UNIQUE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_DATASTORE] ([NAME] ASC)
");

            return list.ToArray();
        }
    }
}
