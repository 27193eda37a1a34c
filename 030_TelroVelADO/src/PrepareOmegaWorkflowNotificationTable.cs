/*
 * Builds VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION, child rows of VALNEVO_OMEGA_WORKFLOW joined
 * by MOTHER_UUID, and hands the schema, the table name and the ordered DDL to the base class.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaWorkflowNotificationTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowNotificationTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // The returned name omits RESOLUTE, so it cannot be turned into the table name by
            // simple string rules.
            return typeof(OmegaWorkflowNotificationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // ALERT and RANK are NOT NULL, while PARAM_1 and PARAM_2 may be null; the table is
            // created before the key that references VALNEVO_OMEGA_WORKFLOW, and that key cascades
            // the delete of a workflow into these rows.
            return new List<string>()
                {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGAWORKFLOWNOTIFICATION_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WORKFLOW] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGAWORKFLOWNOTIFICATION_OMEGAWORKFLOW_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION] ([MOTHER_UUID] ASC)
"
                }.ToArray();
        }
    }
}
