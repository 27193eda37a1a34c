/*
 * Supplies the DDL for VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT to the shared PrepareSqlTables base,
 * linking each step row through MOTHER_UUID to a row of VALNEVO_OMEGA_WORKFLOW_AUDIT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;

namespace WelleRex.ADO
{
    public class PrepareWorkflowStepAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowStepAuditTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.WorkflowStepAuditTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The foreign key statement needs VALNEVO_OMEGA_WORKFLOW_AUDIT to exist already. With
            // ON DELETE CASCADE, deleting a workflow audit row deletes its step rows and, through
            // the tables below, their machine and update rows too.
            List<String> _creationLines = new List<String>();

            //Create the Table
            _creationLines.Add(@"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[STEP] [int] NOT NULL,
	[STATUS] [nvarchar](256) NULL,
	[LOGIC] [nvarchar](256) NULL,
	[SUCCESS] [int] NOT NULL,
	[FAILURE] [int] NOT NULL
)
");

            //Create the foreign key relations
            _creationLines.Add(@"
ALTER TABLE [VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] ADD CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPAUDIT_WORKFLOWAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_WORKFLOW_AUDIT] ([UUID])
ON DELETE CASCADE
");

            //Create the indexes
            _creationLines.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] ([MOTHER_UUID] ASC)
");

            // The index name MOTHER_UUID recurs in other tables; SQL Server only requires index
            // names to be unique within one table.
            return _creationLines.ToArray();
        }
    }
}
