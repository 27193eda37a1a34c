/*
 * Describes the lowest audit table, which holds title, revision, id, result code and status for
 * updates under a machine audit row: a name constant, the model type name for schema checks, and a
 * creation script for the table and an index on the parent key.
 */
using TorsaTor.Models;
using ElreRen.Common;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Create the table that 'holds' the DATA for the 'table'
    /// </summary>
    public class PrepareWorkflowStepMachineUpdateAuditTable : PrepareSqlTables
    {
        private const string SqlTable = "VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT";

        public PrepareWorkflowStepMachineUpdateAuditTable(string connectionString) : base(connectionString, null, SqlTable)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowStepMachineUpdateAuditTable).Name;
        }

        /// <summary>
        /// Must run after the machine audit table is created, because MOTHER_UUID references it; no
        /// table references this one, so cascading deletes from the workflow audit end here.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [" + SqlTable + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TITLE] [nvarchar](256) NULL,
	[REVISION] [nvarchar](256) NULL,
	[ID] [nvarchar](256) NULL,
	[RESULT_CODE] [int] NULL,
	[STATUS] [nvarchar](256) NULL,

	CONSTRAINT [FK_BRIBELIA_WORKFLOWSTEPMACHINEUPDATEAUDIT_WORKFLOWSTEPMACHINEAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_61F50718-21ED-4597-A4C1-E821F2775F86] ON [" + SqlTable + @"] ([MOTHER_UUID] ASC)
",
            }.ToArray();
        }
    }
}
