/*
 * Describes the per-step audit table that hangs below a workflow audit row: a name constant, the
 * model type name for schema checks, and a creation script for the table and an index on the
 * parent key.
 */
using TorsaTor.Models;
using ElreRen.Common;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Create the table that 'holds' the DATA for the 'table'
    /// </summary>
    public class PrepareWorkflowStepAuditTable : PrepareSqlTables
    {
        private const string SqlTable = "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT";

        public PrepareWorkflowStepAuditTable(string connectionString) : base(connectionString, null, SqlTable)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowStepAuditTable).Name;
        }

        /// <summary>
        /// Runs only after the workflow audit table exists, since MOTHER_UUID references it;
        /// deleting a workflow audit row cascades to its steps and on to their machine rows.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [" + SqlTable + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[STEP] [int] NOT NULL,
	[STATUS] [nvarchar](256) NULL,
	[LOGIC] [nvarchar](256) NULL,
	[SUCCESS] [int] NOT NULL,
	[FAILURE] [int] NOT NULL,

	CONSTRAINT [FK_BRIBELIA_WORKFLOWSTEPAUDIT_WORKFLOWAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW_AUDIT] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_70BB0B6B-1476-472F-A288-FAA816295801] ON [" + SqlTable + @"] ([MOTHER_UUID] ASC)
",
            }.ToArray();
        }
    }
}
