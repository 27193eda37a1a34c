/*
 * Declares the main policy table, which holds audit columns for creation and modification, a
 * checksum and the policy settings. A unique index forbids two policies with the same NAME.
 */
using RalriTor;
using NorveNex.Models;
using SolvaTia.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolvaTia.ADO
{
    public class PreparePolicyTable : Common.PrepareSqlTables
    {
        public PreparePolicyTable(String connectionString) : base(connectionString, null, "VALNEVO_SIEM_POLICY")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            // Returns the PolicyTable type's name for the schema check, which differs from the
            // VALNEVO_SIEM_POLICY table name.
            return typeof(PolicyTable).Name;
        }

        /// <summary>
        /// Inserting a second policy with an existing NAME fails on the unique index. This table
        /// must be created before VALNEVO_SIEM_POLICY_PARAM, whose foreign key references its UUID.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // ROWVERSION is a timestamp column, which the server changes on each update of the
            // row. MD5_CHECKSUM holds at most 32 characters, the length of a hex MD5 digest, while
            // START_TIME and REPEAT_UNTIL hold at most 8 characters each.
            return new List<String>
            {
@"
CREATE TABLE [VALNEVO_SIEM_POLICY](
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
	[NAME] [nvarchar](256) NOT NULL,
	[LOGIC_UUID] [uniqueidentifier] NOT NULL,
	[IGNORE_PAST] [int] NOT NULL,
	[PAST_UNIT] [int] NOT NULL,
	[REPOSITORY] [ntext] NULL,
	[THRESHOLD] [int] NULL,
	[WORK_HOUR_THRESHOLD] [int] NULL,
	[OFF_HOUR_THRESHOLD] [int] NULL,
	[USE_PAST_AVERAGE] [bit] NOT NULL,
	[INSTANCES] [ntext] NULL,
	[INSTANCE_CONDITION] [int] NULL,
	[INSTANCE_MATCH_CASE] [bit] NOT NULL,
	[INSTANCE_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[SAVE_ALL_INSTANCE] [bit] NOT NULL,
	[MONITORING_GROUPS] [ntext] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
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
	[RUNBOOK] [ntext] NULL,
	[APPLICATION] [nvarchar](256) NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[START_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL,
	[ALERT] [nvarchar](256) NULL,
	[TESTMODE] [bit] NOT NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[SERVICENOW_EXTRA] [ntext] NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME_69C0525C-E83A-4AA8-BA85-F10FCA61774A] ON [VALNEVO_SIEM_POLICY] ([NAME] ASC)
"
            }.ToArray();
        }

    }
}
