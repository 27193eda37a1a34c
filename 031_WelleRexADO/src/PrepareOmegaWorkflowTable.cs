/*
 * Produces the SQL Server script for the parent workflow table. The step, schedule, exclusion,
 * alert, escalation and notification tables point at it through their MOTHER_UUID foreign keys, so
 * it must be created before any of them. Rows hold audit columns, a checksum, access values,
 * execution limits and timeouts, suspension, priority, time zone and flags. GetCreationScript
 * returns the table and then a unique index on NAME.
 */
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;
using TorsaTor.Models;

namespace WelleRex.ADO
{
    public class PrepareOmegaWorkflowTable : PrepareSqlTables
    {
        private const string TABLE_NAME = "VALNEVO_OMEGA_WORKFLOW";

        public PrepareOmegaWorkflowTable(string connectionString)
            : base(connectionString, null, TABLE_NAME)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> toReturn = new List<string>();

            // ROWVERSION is a SQL Server timestamp column that the server fills and changes on
            // every insert and update, so inserts must leave it out. MD5_CHECKSUM fits the 32 hex
            // digits of a 16-byte MD5 digest.
            toReturn.Add(
@"
CREATE TABLE [" + TABLE_NAME + @"](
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
	[ROWVERSION] [timestamp] NOT NULL,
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
");

            // Workflow names must be unique, so inserting a second row with an existing NAME
            // fails.
            toReturn.Add(
@"
CREATE UNIQUE INDEX [IX_NAME] ON [" + TABLE_NAME + @"] ([NAME] ASC)
");

            return toReturn.ToArray();
        }
    }
}
