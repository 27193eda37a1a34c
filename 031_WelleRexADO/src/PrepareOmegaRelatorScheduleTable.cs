/*
 * Produces the SQL Server script for schedule rows under VALNEVO_OMEGA_RELATOR. Each row has an
 * optional calendar and start time, a DYNAMIC flag, and a repeat given by REPEAT_EVERY, its
 * REPEAT_EVERY_UNIT and an optional REPEAT_UNTIL. The table, its cascading foreign key and the
 * MOTHER_UUID index are returned in run order.
 */
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;
using TorsaTor.Models;

namespace WelleRex.ADO
{
    public class PrepareOmegaRelatorScheduleTable : PrepareSqlTables
    {
        private const string TABLE_NAME = "VALNEVO_OMEGA_RELATOR_SCHEDULE";

        public PrepareOmegaRelatorScheduleTable(string connectionString)
            : base(connectionString, null, TABLE_NAME)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorScheduleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> toReturn = new List<string>();

            // REPEAT_EVERY may be NULL while REPEAT_EVERY_UNIT is required, so readers must handle
            // a row that has a unit but no count.
            toReturn.Add(
@"
CREATE TABLE [" + TABLE_NAME + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[DYNAMIC] [bit] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL
)
");

            toReturn.Add(
@"
ALTER TABLE [" + TABLE_NAME + @"] ADD CONSTRAINT [FK_BRIBELIA_OMEGARELATORSCHEDULE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
ON DELETE CASCADE
");

            toReturn.Add(
@"
CREATE INDEX [MOTHER_UUID] ON [" + TABLE_NAME + @"] ([MOTHER_UUID] ASC)
");

            return toReturn.ToArray();
        }
    }
}
