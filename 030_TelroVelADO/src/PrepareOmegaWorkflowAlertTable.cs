/*
 * Builds the workflow alert table, whose MOTHER_UUID points at VALNEVO_OMEGA_WORKFLOW, and gives
 * the base class the schema, the table name and the DDL in run order.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaWorkflowAlertTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowAlertTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW_ALERT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "OmegaWorkflowAlertTable" without its namespace.
            return typeof(OmegaWorkflowAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The parent here is VALNEVO_OMEGA_WORKFLOW, so the table built by
            // PrepareOmegaWorkflowTable must exist before the foreign key statement runs; deleting
            // a workflow row cascades to its alerts, and the MOTHER_UUID index lets both that
            // cascade and per-workflow lookups seek rather than scan.
            return new List<string>()
                {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_ALERT] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGAWORKFLOWALERT_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WORKFLOW] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_ALERT] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGAWORKFLOWALERT_OMEGAWORKFLOW_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WORKFLOW_ALERT] ([MOTHER_UUID] ASC)
"
                }.ToArray();
        }
    }
}
