/*
 * Describes the workflow audit table, the top of a chain of audit tables: step audits reference
 * it, machine audits reference steps, and update audits reference machines, each with cascading
 * delete, so removing one workflow row clears its whole tree. It supplies the table name, the
 * model type name for schema checks, and the creation script.
 */
using TorsaTor.Models;
using ElreRen.Common;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Create the table that 'holds' the DATA for the 'table'
    /// </summary>
    public class PrepareWorkflowAuditTable : PrepareSqlTables
    {
        private const string SqlTable = "VALNEVO_OMEGA_WORKFLOW_AUDIT";

        public PrepareWorkflowAuditTable(string connectionString) : base(connectionString, null, SqlTable)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(WorkflowAuditTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [" + SqlTable + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[WORKFLOW] [nvarchar](256) NOT NULL,
	[JOB_NUMBER] [int] NULL,
	[GENERATOR] [nvarchar](256) NULL,
	[START_TIME_UTC] [datetime] NULL,
	[END_TIME_UTC] [datetime] NULL,
	[STATUS] [nvarchar](256) NOT NULL,
	[NOTIFICATIONS] [ntext] NULL,
	[WARNINGS_AND_ERRORS] [ntext] NULL,
	[TASK_LOG] [ntext] NULL
)
",
                @"
CREATE INDEX [IX_WORKFLOW_4F170331-6814-47BD-AA78-293C3A9A6322] ON [" + SqlTable + @"] ([WORKFLOW] ASC)
",
            }.ToArray();
        }
    }
}
