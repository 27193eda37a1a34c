/*
 * Produces the SQL Server script for schedule exclusion rows under VALNEVO_OMEGA_WORKFLOW. Each
 * row has an optional calendar, a rank, and optional start and end times of at most eight
 * characters. The table, the cascading foreign key and the MOTHER_UUID index are returned in run
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;
using TorsaTor.Models;

namespace WelleRex.ADO
{
    public class PrepareOmegaWorkflowScheduleExcludeTable : PrepareSqlTables
    {
        private const string TABLE_NAME = "VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE";

        public PrepareOmegaWorkflowScheduleExcludeTable(string connectionString)
            : base(connectionString, null, TABLE_NAME)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaWorkflowScheduleExcludeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> toReturn = new List<string>();

            toReturn.Add(
@"
CREATE TABLE [" + TABLE_NAME + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[END_TIME] [nvarchar](8) NULL
)
");

            toReturn.Add(
@"
ALTER TABLE [" + TABLE_NAME + @"] ADD CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSCHEDULEEXCLUDE_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_WORKFLOW] ([UUID])
ON DELETE CASCADE
");

            // SQL Server does not index a foreign key column on its own, so this index is what
            // speeds reading all rows of one workflow and the cascading deletes.
            toReturn.Add(
@"
CREATE INDEX [MOTHER_UUID] ON [" + TABLE_NAME + @"] ([MOTHER_UUID] ASC)
");

            return toReturn.ToArray();
        }
    }
}
