/*
 * Supplies the DDL for VALNEVO_OMEGA_WORKFLOW_AUDIT to the shared PrepareSqlTables base. It is the
 * root of the audit chain: VALNEVO_OMEGA_WORKFLOW_STEP_AUDIT references it, and the machine and
 * update audit tables hang below that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;

namespace WelleRex.ADO
{
    public class PrepareWorkflowAuditTable : PrepareSqlTables
    {
        public PrepareWorkflowAuditTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_AUDIT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(TorsaTor.Models.WorkflowAuditTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // With no foreign key, this table can be created before the step audit tables that
            // depend on it. WORKFLOW is NOT NULL and indexed for lookups by workflow name.
            List<String> _creationLines = new List<String>();

            //Create the Table
            _creationLines.Add(@"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_AUDIT](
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
");

            //Create the indexes
            _creationLines.Add(@"
CREATE INDEX [IX_WORKFLOW] ON [VALNEVO_OMEGA_WORKFLOW_AUDIT] ([WORKFLOW] ASC)
");

            return _creationLines.ToArray();
        }
    }
}
