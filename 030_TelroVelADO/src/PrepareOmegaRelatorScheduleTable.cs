/*
 * Builds the schedule table, child rows of VALNEVO_OMEGA_RELATOR linked by MOTHER_UUID, and passes
 * the schema, the table name and the run-ordered DDL to the base class.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaRelatorScheduleTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorScheduleTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_RELATOR_SCHEDULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "OmegaRelatorScheduleTable", with the namespace excluded.
            return typeof(OmegaRelatorScheduleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // REPEAT_EVERY is nullable but REPEAT_EVERY_UNIT is not, so a unit must be stored even
            // when no interval is; START_TIME and REPEAT_UNTIL hold at most 8 characters, and
            // DYNAMIC needs an explicit bit on insert.
            return new List<string>()
                {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_RELATOR_SCHEDULE](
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
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_SCHEDULE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORSCHEDULE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_RELATOR] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_SCHEDULE] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORSCHEDULE_OMEGARELATOR_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_RELATOR_SCHEDULE] ([MOTHER_UUID] ASC)
"
                }.ToArray();
        }
    }
}
