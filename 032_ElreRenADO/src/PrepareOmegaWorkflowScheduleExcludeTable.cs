/*
 * Gives PrepareSqlTables the table name, schema-check class name and DDL for
 * VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE. Each row is tied to a VALNEVO_OMEGA_WORKFLOW row by
 * MOTHER_UUID and is deleted along with it.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaWorkflowScheduleExcludeTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowScheduleExcludeTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowScheduleExcludeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // START_TIME and END_TIME are strings capped at 8 characters, so longer time text does
            // not fit. Both may be NULL, as may CALENDAR.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[END_TIME] [nvarchar](8) NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSCHEDULEEXCLUDE_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_WORKFLOW] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_65D35A32-E92F-5851-BFCB-6BA571972D99] ON [VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
