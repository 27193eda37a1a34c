/*
 * Defines the VALNEVO_MONITORING_GROUP table through the PrepareSqlTables base: the constructor
 * supplies the table name, GetSchemaCheckObjectName returns the model class name used for schema
 * checks, and GetCreationScript returns the statements that build it. The table stands alone, with
 * no foreign keys, so its script does not depend on any other table existing first.
 */
#region Header

using QuaroVia.Models;

using System.Collections.Generic;
using System.Linq;

using AlbeLor.Common;


#endregion // Using

namespace AlbeLor.ADO
{
    public class PrepareMonitoringGroupTable : PrepareSqlTables
    {
        public PrepareMonitoringGroupTable(string connectionString) 
            : base(connectionString, null, "VALNEVO_MONITORING_GROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the simple class name "MonitoringGroupTable", which differs from the SQL
            // table name passed to the base constructor.
            return typeof(MonitoringGroupTable).Name;
        }

        #region Table Structure

        protected override string[] GetCreationScript()
        {
            // SQL Server sets the ROWVERSION timestamp column itself on every insert and update,
            // so inserts must leave it out. MD5_CHECKSUM is 32 characters wide, which fits the hex
            // form of a 128-bit MD5 digest. The unique index is a separate statement that runs
            // after the table exists; once it is in place, inserting a second row with an existing
            // NAME fails.
            return new List<string>()
            {
            @"
CREATE TABLE [VALNEVO_MONITORING_GROUP](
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
	[SQL_QUERY] [ntext] NULL,
	[NODES] [ntext] NULL,
	[EXCLUDE_NODES] [ntext] NULL,
	[DYNAMIC] [bit] NOT NULL,
	[NODE_NAME_TYPE] [int] NOT NULL,
	[NODE_NAME] [ntext] NULL,
	[NODE_NAME_IF_CONDITION] [int] NULL,
	[NODE_NAME_MATCH_CASE] [bit] NOT NULL,
	[NODE_NAME_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[TOOLSET] [ntext] NULL,
	[NODE_TYPE] [ntext] NULL,
	[LOCATION] [ntext] NULL,
	[CONTACT] [ntext] NULL,
	[TAG] [ntext] NULL,
	[APPLICATION] [ntext] NULL,
	[ROLE] [ntext] NULL,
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
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_MONITORING_GROUP] ([NAME] ASC)
",
            }.ToArray();
        }
        #endregion // Table Structure
    }
}
