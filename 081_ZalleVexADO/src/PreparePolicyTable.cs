/*
 * Describes the main policy table, which holds audit fields, a checksum, threshold,
 * instance-matching, scheduling and alert settings for each named policy. Parameter rows reference
 * its UUID through a foreign key, so this table's script must have run before the parameter
 * table's constraint is added.
 */
using System.Collections.Generic;
using NorveNex.Models;
using ZalleVex.Common;

namespace ZalleVex.ADO
{
    public class PreparePolicyTable : PrepareSqlTables
    {
        public PreparePolicyTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_SIEM_POLICY")
        { 
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the bare class name without its namespace, here PolicyTable.
            return typeof(PolicyTable).Name;
        }


        protected override string[] GetCreationScript()
        {
            // ROWVERSION uses the timestamp type, which SQL Server fills itself on every insert
            // and update, so inserts must not supply a value for it. MD5_CHECKSUM is sized for the
            // 32 hexadecimal characters of an MD5 digest. The unique index on NAME makes any
            // insert or rename to a policy name that already exists fail.
            return new List<string> { @"
CREATE TABLE [dbo].[VALNEVO_SIEM_POLICY](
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
	[NAME] [nvarchar](256) NOT NULL,
	[LOGIC_UUID] [uniqueidentifier] NOT NULL,
	[IGNORE_PAST] [int] NOT NULL,
	[PAST_UNIT] [int] NOT NULL,
	[REPOSITORY] [nvarchar](max) NULL,
	[THRESHOLD] [int] NULL,
	[WORK_HOUR_THRESHOLD] [int] NULL,
	[OFF_HOUR_THRESHOLD] [int] NULL,
	[USE_PAST_AVERAGE] [bit] NOT NULL,
	[INSTANCES] [nvarchar](max) NULL,
	[INSTANCE_CONDITION] [int] NULL,
	[INSTANCE_MATCH_CASE] [bit] NOT NULL,
	[INSTANCE_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[SAVE_ALL_INSTANCE] [bit] NOT NULL,
	[MONITORING_GROUPS] [nvarchar](max) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[SAVE_TO_APU] [bit] NOT NULL,
	[DATA_STORE] [nvarchar](256) NULL,
	[LOGEACH] [bit] NOT NULL,
	[LOGEACH_AFTER] [int] NULL,
	[CHECK_OCCURRENCE] [bit] NOT NULL,
	[OCCURRENCE] [int] NULL,
	[RESET_AFTER] [int] NULL,
	[IGNORE_SAME_EVENT_LOOKBACK] [int] NULL,
	[URL] [nvarchar](256) NULL,
	[RUNBOOK] [nvarchar](max) NULL,
	[APPLICATION] [nvarchar](256) NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[START_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL,
	[ALERT] [nvarchar](256) NULL,
	[TESTMODE] [bit] NOT NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[SERVICENOW_EXTRA] [nvarchar](max) NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL
)
", @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_SIEM_POLICY] ([NAME] ASC)
"}.ToArray();
        }
    }
}
