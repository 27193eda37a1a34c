/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_WORKFLOW_SCHEDULE. Its columns match the relator schedule table, but the foreign
 * key on MOTHER_UUID points at VALNEVO_OMEGA_WORKFLOW, which must exist first, and cascades
 * deletes from it.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaWorkflowScheduleTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowScheduleTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_SCHEDULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowScheduleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // REPEAT_EVERY may be NULL while REPEAT_EVERY_UNIT is always required; START_TIME and
            // REPEAT_UNTIL hold at most 8 characters.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_SCHEDULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[DYNAMIC] [bit] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSCHEDULE_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_C5601626-4399-509A-A5D2-8EC9D26E323F] ON [VALNEVO_OMEGA_WORKFLOW_SCHEDULE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
