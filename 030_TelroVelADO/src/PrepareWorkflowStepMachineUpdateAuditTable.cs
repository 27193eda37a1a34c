/*
 * Defines the update audit table, the last level of the audit chain. Each row records an update's
 * title, revision, id, result code and status under one machine audit row. The script creates the
 * table, a cascading foreign key to the machine audit table, a check of that constraint and an
 * index on MOTHER_UUID. So the machine audit table, and every table above it, must be prepared
 * first.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareWorkflowStepMachineUpdateAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowStepMachineUpdateAuditTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT")
        { 
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowStepMachineUpdateAuditTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            #region Check_Script 
            const string SQLCreateTable = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[TITLE] [nvarchar](256) NULL,
	[REVISION] [nvarchar](256) NULL,
	[ID] [nvarchar](256) NULL,
	[RESULT_CODE] [int] NULL,
	[STATUS] [nvarchar](256) NULL
)
";

            // Deleting a machine audit row removes all update rows that reference it.
            const string SQLCreateFkOnMotherUUID = @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPMACHINEUPDATEAUDIT_WORKFLOWSTEPMACHINEAUDIT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WORKFLOW_MACHINE_AUDIT] ([UUID])
ON DELETE CASCADE
";

            const string SQLCreateFkOnMotherUUIDCheck = @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT] CHECK CONSTRAINT [FK_ARGENTOMEGA_WORKFLOWSTEPMACHINEUPDATEAUDIT_WORKFLOWSTEPMACHINEAUDIT_MOTHER_UUID]
";

            // The index name MOTHER_UUID also appears on other tables. SQL Server requires index
            // names to be unique only within one table, so this does not clash.
            const string SQLCreateIndexMother = @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WORKFLOW_WUS_AUDIT] ([MOTHER_UUID] ASC)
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
