/*
 * Describes the per-machine audit table for workflow steps: a name constant, the model type name
 * for schema checks, and a creation script for the table and an index on the parent key.
 */
using TorsaTor.Models;
using ElreRen.Common;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Create the table that 'holds' the DATA for the 'table'
    /// </summary>
    public class PrepareWorkflowStepMachineAuditTable : PrepareSqlTables
    {
        private const string SqlTable = "VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT";

        public PrepareWorkflowStepMachineAuditTable(string connectionString) : base(connectionString, null, SqlTable)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowStepMachineAuditTable).Name;
        }

        /// <summary>
        /// Needs the step audit table to exist first because MOTHER_UUID references it; deleting a
        /// step removes its machine rows, which in turn removes their update rows. The MOTHER_UUID
        /// index covers lookups of the rows for one parent step.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [" + SqlTable + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MACHINE] [nvarchar](256) NULL,
	[ACTION] [nvarchar](256) NULL,
	[STATUS] [nvarchar](256) NULL,
	[START_TIME_UTC] [datetime] NULL,
	[END_TIME_UTC] [datetime] NULL,
	[SUMMARY] [ntext] NULL,

	CONSTRAINT [FK_BRIBELIA_WORKFLOWSTEPMACHINEAUDIT_WORKFLOWSTEPAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_DEA04D2A-0C86-40E2-8135-25FD3E0BD1B1] ON [" + SqlTable + @"] ([MOTHER_UUID] ASC)
",
            }.ToArray();
        }
    }
}
