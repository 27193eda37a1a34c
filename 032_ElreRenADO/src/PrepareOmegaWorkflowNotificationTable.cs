/*
 * Gives PrepareSqlTables the table name VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION, the
 * schema-check class name and the DDL. Rows share the alert table's layout and belong to a
 * VALNEVO_OMEGA_WORKFLOW row through MOTHER_UUID; the workflow table must exist first, and
 * deleting a workflow removes its rows here.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaWorkflowNotificationTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowNotificationTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns OmegaWorkflowNotificationTable's type name, which differs from the SQL table
            // name passed to the base constructor.
            return typeof(OmegaWorkflowNotificationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWNOTIFICATION_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_082AF86A-8834-5E6B-B4E6-DC81CE4A9E36] ON [VALNEVO_OMEGA_WORKFLOW_RESOLUTE_NOTIFICATION] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
