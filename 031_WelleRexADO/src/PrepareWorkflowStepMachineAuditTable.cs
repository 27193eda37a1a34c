/*
 * Supplies the DDL for VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT to the shared PrepareSqlTables base,
 * the third level of the audit chain. Each row belongs through MOTHER_UUID to a row of
 * VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT and holds a machine name, action, status, start and end times
 * and a summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;

namespace WelleRex.ADO
{
    public class PrepareWorkflowStepMachineAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowStepMachineAuditTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "WorkflowStepMachineAuditTable", the type's name without its namespace.
            return typeof(TorsaTor.Models.WorkflowStepMachineAuditTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // The step audit table must exist before the foreign key statement runs. Deleting a
            // step row cascades to its machine rows and from there to their rows in
            // VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT.
            List<String> _creationLines = new List<String>();

            //Create the Table
            _creationLines.Add(@"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MACHINE] [nvarchar](256) NULL,
	[ACTION] [nvarchar](256) NULL,
	[STATUS] [nvarchar](256) NULL,
	[START_TIME_UTC] [datetime] NULL,
	[END_TIME_UTC] [datetime] NULL,
	[SUMMARY] [ntext] NULL
)
");

            //Create the foreign key relations
            _creationLines.Add(@"
ALTER TABLE [VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] ADD CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPMACHINEAUDIT_WORKFLOWSTEPAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] ([UUID])
ON DELETE CASCADE
");

            //Create the indexes
            _creationLines.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] ([MOTHER_UUID] ASC)
");

            return _creationLines.ToArray();
        }
    }
}
