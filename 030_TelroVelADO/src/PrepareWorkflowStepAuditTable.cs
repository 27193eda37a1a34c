/*
 * Defines the step audit table, the second level of the audit chain. Each row is one numbered STEP
 * of a workflow audit row, with status, logic and integer SUCCESS and FAILURE columns. The script
 * creates the table, a cascading foreign key to the workflow audit table, a check of that
 * constraint and an index on MOTHER_UUID. Because of that key, the workflow audit table must
 * already exist.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareWorkflowStepAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowStepAuditTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT")
        { 
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowStepAuditTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            #region Check_Script 
            const string SQLCreateTable = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[STEP] [int] NOT NULL,
	[STATUS] [nvarchar](256) NULL,
	[LOGIC] [nvarchar](256) NULL,
	[SUCCESS] [int] NOT NULL,
	[FAILURE] [int] NOT NULL
)
";

            // Deleting a workflow audit row removes its step rows. Through the cascading keys on
            // the lower tables, it also removes their machine rows and update rows.
            const string SQLCreateFkOnMotherUUID = @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPAUDIT_WORKFLOWAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WORKFLOW_AUDIT] ([UUID])
ON DELETE CASCADE
";

            // Must use the same constraint name as the ADD statement above, or it fails because it
            // cannot find the constraint.
            const string SQLCreateFkOnMotherUUIDCheck = @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] CHECK CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPAUDIT_WORKFLOWAUDIT_MOTHER_UUID]
";

            const string SQLCreateIndexMother = @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT] ([MOTHER_UUID] ASC)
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
