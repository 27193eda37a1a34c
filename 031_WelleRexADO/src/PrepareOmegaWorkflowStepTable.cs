/*
 * Produces the SQL Server script for step rows under VALNEVO_OMEGA_WORKFLOW. Each row has a step
 * number, an optional rule with assembly prefix and parameters, a required ntext MGROUP, an action
 * with its parameters, and integer codes for success and failure. It also carries flags for VM
 * shutdown, OS snapshots and PowerShell module use. GetCreationScript returns the table, the
 * cascading foreign key and the MOTHER_UUID index in run order.
 */
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;
using TorsaTor.Models;

namespace WelleRex.ADO
{
    public class PrepareOmegaWorkflowStepTable : PrepareSqlTables
    {
        private const string TABLE_NAME = "VALNEVO_OMEGA_WORKFLOW_STEP";

        public PrepareOmegaWorkflowStepTable(string connectionString)
            : base(connectionString, null, TABLE_NAME)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowStepTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> toReturn = new List<string>();

            // Nothing here makes STEP unique within a workflow, so two rows under one MOTHER_UUID
            // can carry the same step number.
            toReturn.Add(
@"
CREATE TABLE [" + TABLE_NAME + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[STEP] [int] NOT NULL,
	[RULE] [nvarchar](256) NULL,
	[ASSEMBLY_PREFIX] [nvarchar](256) NULL,
	[PARAMETERS] [ntext] NULL,
	[MGROUP] [ntext] NOT NULL,
	[ONE_UP_ALL_UP] [bit] NOT NULL,
	[SUCCESS_RATIO] [int] NULL,
	[RUN_ACTION_OPTION] [int] NOT NULL,
	[SET_AS_SUCCESS] [bit] NULL,
	[ACTION] [nvarchar](256) NOT NULL,
	[ACTION_PARAMETERS] [ntext] NULL,
	[DO_WHEN_SUCCESS] [int] NOT NULL,
	[DO_WHEN_FAIL] [int] NOT NULL,
	[SHUTDOWN_VM] [bit] NOT NULL,
	[CREATE_OS_SNAPSHOT] [bit] NOT NULL,
	[IGNORE_SNAPSHOT_FAILURE] [bit] NOT NULL,
	[STOP_VM_AFTER] [bit] NOT NULL,
	[USE_WINDOWS_SHUTDOWN] [bit] NOT NULL,
	[RDP_AFTER_UPDATE] [bit] NOT NULL,
	[STOP_ONLY_IF_UPDATED] [bit] NOT NULL,
	[OS_METHOD] [int] NOT NULL,
	[INSTALL_PS_MODULE] [bit] NOT NULL,
	[USE_PS_MODULE] [nvarchar](256) NULL,
	[PAUSE_BEFORE_ACTION] [int] NULL
)
");

            // Deleting a workflow row deletes all of its step rows.
            toReturn.Add(
@"
ALTER TABLE [" + TABLE_NAME + @"] ADD CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSTEP_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_WORKFLOW] ([UUID])
ON DELETE CASCADE
");

            toReturn.Add(
@"
CREATE INDEX [MOTHER_UUID] ON [" + TABLE_NAME + @"] ([MOTHER_UUID] ASC)
");

            return toReturn.ToArray();
        }
    }
}
