/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_WORKFLOW_ALERT. Rows are children of VALNEVO_OMEGA_WORKFLOW through MOTHER_UUID,
 * so the table PrepareOmegaWorkflowTable creates must exist first, and deleting a workflow deletes
 * its alerts.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaWorkflowAlertTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowAlertTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_ALERT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ALERT and RANK are required; PARAM_1 and PARAM_2 are optional strings of up to 256
            // characters.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWALERT_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_5230EAE0-FB62-5CB7-B2BA-558EA7ED63AD] ON [VALNEVO_OMEGA_WORKFLOW_ALERT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
