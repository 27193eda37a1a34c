/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_WORKFLOW_ESCALATION. It has the alert table's columns plus two timing fields, and
 * each row is tied to a VALNEVO_OMEGA_WORKFLOW row through MOTHER_UUID with ON DELETE CASCADE.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaWorkflowEscalationTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowEscalationTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_ESCALATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowEscalationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // FIRE_AFTER_MINUTES must be set on every row, while REPEAT_EVERY_MINUTES may be NULL;
            // the index statement is listed after the table it needs.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_ESCALATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL,
	[FIRE_AFTER_MINUTES] [int] NOT NULL,
	[REPEAT_EVERY_MINUTES] [int] NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWESCALATION_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_81CB87F9-66F8-5DE5-9001-2FA4A7241BB9] ON [VALNEVO_OMEGA_WORKFLOW_ESCALATION] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
