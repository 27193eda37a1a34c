/*
 * Supplies the SQL Server DDL for the monitoring group table. The constructor fixes schema dbo and
 * the table name for the base class, and GetSchemaCheckObjectName reports the model type's name.
 * GetCreationScript returns the statements in the order they must run: the table first, then its
 * unique name index.
 */
using System.Collections.Generic;

namespace CalleDex.ADO
{
    using Common;
    using QuaroVia.Models;

    public  class PrepareMonitoringGroupTable : PrepareSqlTables
    {
        /// <summary>
        /// Only the connection string varies per instance; the schema and table name are fixed here
        /// and must match the names used inside the creation script.
        /// </summary>
        public PrepareMonitoringGroupTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_MONITORING_GROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the class name without its namespace, so this returns
            // "MonitoringGroupTable".
            return typeof(MonitoringGroupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Each list entry is a separate statement, and the index entry must stay after the
            // CREATE TABLE entry. The table has no foreign keys, and ROWVERSION is a timestamp
            // column that SQL Server changes on every update. Because of the unique index,
            // inserting a second group with an existing NAME fails.
            return new List<string>
            {
                // MonitoringGroupTable
                @"
CREATE TABLE [dbo].[VALNEVO_MONITORING_GROUP](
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
	[SQL_QUERY] [nvarchar](max) NULL,
	[NODES] [nvarchar](max) NULL,
	[EXCLUDE_NODES] [nvarchar](max) NULL,
	[DYNAMIC] [bit] NOT NULL,
	[NODE_NAME_TYPE] [int] NOT NULL,
	[NODE_NAME] [nvarchar](max) NULL,
	[NODE_NAME_IF_CONDITION] [int] NULL,
	[NODE_NAME_MATCH_CASE] [bit] NOT NULL,
	[NODE_NAME_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[TOOLSET] [nvarchar](max) NULL,
	[NODE_TYPE] [nvarchar](max) NULL,
	[LOCATION] [nvarchar](max) NULL,
	[CONTACT] [nvarchar](max) NULL,
	[TAG] [nvarchar](max) NULL,
	[APPLICATION] [nvarchar](max) NULL,
	[ROLE] [nvarchar](max) NULL,
	[TIER] [int] NULL,
	[MONITOR_LEVEL] [int] NULL,
	[EXCLUDE_IGNORED] [bit] NOT NULL,
	[CRITICAL_ONLY] [bit] NOT NULL,
	[INSTALLED] [int] NULL,
	[HOSTING] [int] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_MONITORING_GROUP] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
