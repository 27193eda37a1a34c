/*
 * Defines the machine audit table, the third level of the audit chain. Each row ties a machine,
 * action, status, start and end times and a summary to one step audit row. The script creates the
 * table, a cascading foreign key to the step audit table, a check of that constraint and an index
 * on MOTHER_UUID. The step audit table must exist first, and the update audit table in turn
 * depends on this one.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareWorkflowStepMachineAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowStepMachineAuditTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT")
        { 
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowStepMachineAuditTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            #region Check_Script 
            const string SQLCreateTable = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MACHINE] [nvarchar](256) NULL,
	[ACTION] [nvarchar](256) NULL,
	[STATUS] [nvarchar](256) NULL,
	[START_TIME_UTC] [datetime2](7) NULL,
	[END_TIME_UTC] [datetime2](7) NULL,
	[SUMMARY] [nvarchar](max) NULL
)
";

            // Deleting a step row deletes its machine rows, which in turn cascades to their update
            // audit rows.
            const string SQLCreateFkOnMotherUUID = @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPMACHINEAUDIT_WORKFLOWSTEPAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] ([UUID])
ON DELETE CASCADE
";

            // Must use the same constraint name as the ADD statement above, or it fails because it
            // cannot find the constraint.
            const string SQLCreateFkOnMotherUUIDCheck = @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] CHECK CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPMACHINEAUDIT_WORKFLOWSTEPAUDIT_MOTHER_UUID]
";

            const string SQLCreateIndexMother = @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] ([MOTHER_UUID] ASC)
";

            List<string> sql = new List<string>();

            sql.Add(SQLCreateTable);
            sql.Add(SQLCreateFkOnMotherUUID);
            sql.Add(SQLCreateFkOnMotherUUIDCheck);
            sql.Add(SQLCreateIndexMother);

            return sql.ToArray();
            #endregion
        }
    }
}
