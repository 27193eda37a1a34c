/*
 * Supplies the DDL for VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT, the deepest level of the audit chain, to
 * the shared PrepareSqlTables base. Each row belongs through MOTHER_UUID to a row of
 * VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT and holds a title, revision, ID, result code and status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;

namespace WelleRex.ADO
{
    public class PrepareWorkflowStepMachineUpdateAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowStepMachineUpdateAuditTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "WorkflowStepMachineUpdateAuditTable", not the namespace-qualified name.
            return typeof(TorsaTor.Models.WorkflowStepMachineUpdateAuditTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT must exist before the foreign key statement
            // runs, so the audit tables must be created in the order workflow, step, machine, then
            // this table.
            List<String> _creationLines = new List<String>();

            //Create the Table
            _creationLines.Add(@"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TITLE] [nvarchar](256) NULL,
	[REVISION] [nvarchar](256) NULL,
	[ID] [nvarchar](256) NULL,
	[RESULT_CODE] [int] NULL,
	[STATUS] [nvarchar](256) NULL
)
");

            //Create the foreign key relations
            _creationLines.Add(@"
ALTER TABLE [VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT] ADD CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPMACHINEUPDATEAUDIT_WORKFLOWSTEPMACHINEAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] ([UUID])
ON DELETE CASCADE
");

            //Create the indexes
            _creationLines.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT] ([MOTHER_UUID] ASC)
");

            return _creationLines.ToArray();
        }
    }
}
