/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_WORKFLOW_STEP. Each row is a numbered STEP of a VALNEVO_OMEGA_WORKFLOW row, linked
 * through MOTHER_UUID with ON DELETE CASCADE, so the workflow table must be created first.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaWorkflowStepTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowStepTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_STEP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowStepTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Besides the keys, STEP, MGROUP, ACTION, RUN_ACTION_OPTION, DO_WHEN_SUCCESS,
            // DO_WHEN_FAIL, OS_METHOD and every bit column except SET_AS_SUCCESS are NOT NULL with
            // no default, so an insert must supply each of them. MGROUP is ntext yet still
            // required. No constraint makes STEP unique within a workflow.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_STEP](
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
	[PAUSE_BEFORE_ACTION] [int] NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSTEP_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_97F272EB-5760-5936-ADDC-A7CE56D4C167] ON [VALNEVO_OMEGA_WORKFLOW_STEP] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
