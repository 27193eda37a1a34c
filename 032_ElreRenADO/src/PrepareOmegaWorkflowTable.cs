/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_WORKFLOW. This is the parent table that the alert, escalation, notification,
 * schedule, schedule-exclude and step tables reference by foreign key, so it has to be created
 * before any of them. It has no foreign key of its own and carries creation and modification audit
 * columns plus an MD5_CHECKSUM sized for 32 characters.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaWorkflowTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ROWVERSION uses SQL Server's timestamp type, which the server sets on every insert
            // and update and which cannot be written directly. The unique index on NAME rejects a
            // second workflow with the same name; whether names that differ only in case collide
            // depends on the database collation.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW](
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
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[ENGINE] [nvarchar](256) NULL,
	[ASSIGN_TO] [nvarchar](256) NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[URL] [nvarchar](256) NULL,
	[RUNBOOK] [ntext] NULL,
	[APPLICATION] [nvarchar](256) NULL,
	[TESTMODE] [bit] NOT NULL,
	[MAX_REPITION] [int] NOT NULL,
	[MAX_STEP_EXECUTION] [int] NOT NULL,
	[MAX_QUIET_TIME] [int] NOT NULL,
	[STEP_TIMEOUT] [int] NOT NULL,
	[TIMEOUT] [int] NOT NULL,
	[SUSPEND_START_TIME_UTC] [datetime] NULL,
	[SUSPEND_MINUTES] [int] NULL,
	[PRIORITY] [int] NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[TIME_ZONE] [nvarchar](256) NULL,
	[DST] [bit] NOT NULL,
	[RERUN_IF_CANCELLED] [bit] NOT NULL,
	[FINAL_STATUS_ONE_UP_ALL_UP] [bit] NULL,
	[PS] [ntext] NULL,
	[NO_AUDIT_DATABASE] [bit] NOT NULL,
	[RUN_USE_MGROUPS] [ntext] NULL,
	[ASSOCIATE_NODE] [nvarchar](256) NULL,
	[SAVE_SLA] [bit] NOT NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_90A22B2D-62C8-5A0E-81D7-D2D9610F758E] ON [VALNEVO_OMEGA_WORKFLOW] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
