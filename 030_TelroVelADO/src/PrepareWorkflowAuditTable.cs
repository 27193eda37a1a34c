/*
 * Defines the workflow audit table, the root of the audit chain. Each row holds a workflow name,
 * job number, generator, start and end times, status, and free text for notifications, warnings
 * and the task log. The step audit table references it by UUID, so this table must be prepared
 * first. The script creates the table and an index on WORKFLOW.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareWorkflowAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowAuditTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW_AUDIT")
        { 
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowAuditTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            #region Check_Script 
            const string SQLCreateTable = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[WORKFLOW] [nvarchar](256) NOT NULL,
	[JOB_NUMBER] [int] NULL,
	[GENERATOR] [nvarchar](256) NULL,
	[START_TIME_UTC] [datetime2](7) NULL,
	[END_TIME_UTC] [datetime2](7) NULL,
	[STATUS] [nvarchar](256) NOT NULL,
	[NOTIFICATIONS] [nvarchar](max) NULL,
	[WARNINGS_AND_ERRORS] [nvarchar](max) NULL,
	[TASK_LOG] [nvarchar](max) NULL
)
";

            // A plain index is not unique, so many runs of the same workflow can be found by name.
            const string SQLCreateIndexOnWorkflow = @"
CREATE INDEX [IX_WORKFLOW] ON [dbo].[VALNEVO_OMEGA_WORKFLOW_AUDIT] ([WORKFLOW] ASC)
";

            List<string> sql = new List<string>();

            sql.Add(SQLCreateTable);
            sql.Add(SQLCreateIndexOnWorkflow);

            return sql.ToArray();
            #endregion
        }
    }
}
