/*
 * Builds VALNEVO_OMEGA_WORKFLOW, the parent table that the workflow alert, escalation,
 * notification and step tables reference by UUID, so it has to exist before their foreign key
 * statements run. Its script has two statements: the table, then a unique index on NAME.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaWorkflowTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "OmegaWorkflowTable", the type's simple name.
            return typeof(OmegaWorkflowTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ROWVERSION is a timestamp column that SQL Server fills and changes on every insert
            // and update, so inserts must leave it out; MD5_CHECKSUM's 32 characters fit an MD5
            // digest written as hex, 16 bytes times 2; the unique index on NAME makes any insert
            // or update that repeats an existing name fail.
            return new List<string>()
                {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW](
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
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[ENGINE] [nvarchar](256) NULL,
	[ASSIGN_TO] [nvarchar](256) NULL,
	[CONSOLE_COMMENT] [nvarchar](256) NULL,
	[URL] [nvarchar](256) NULL,
	[RUNBOOK] [nvarchar](max) NULL,
	[APPLICATION] [nvarchar](256) NULL,
	[TESTMODE] [bit] NOT NULL,
	[MAX_REPITION] [int] NOT NULL,
	[MAX_STEP_EXECUTION] [int] NOT NULL,
	[MAX_QUIET_TIME] [int] NOT NULL,
	[STEP_TIMEOUT] [int] NOT NULL,
	[TIMEOUT] [int] NOT NULL,
	[SUSPEND_START_TIME_UTC] [datetime2](7) NULL,
	[SUSPEND_MINUTES] [int] NULL,
	[PRIORITY] [int] NULL,
	[CUSTOM_PRIORITY_TEXT] [nvarchar](256) NULL,
	[TRACE_FLAG] [int] NOT NULL,
	[TIME_ZONE] [nvarchar](256) NULL,
	[DST] [bit] NOT NULL,
	[RERUN_IF_CANCELLED] [bit] NOT NULL,
	[FINAL_STATUS_ONE_UP_ALL_UP] [bit] NULL,
	[PS] [nvarchar](max) NULL,
	[NO_AUDIT_DATABASE] [bit] NOT NULL,
	[RUN_USE_MGROUPS] [nvarchar](max) NULL,
	[ASSOCIATE_NODE] [nvarchar](256) NULL,
	[SAVE_SLA] [bit] NOT NULL,
	[CATEGORY] [nvarchar](256) NULL,
	[SUBCATEGORY] [nvarchar](256) NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_WORKFLOW] ([NAME] ASC)
"
                }.ToArray();
        }
    }
}
