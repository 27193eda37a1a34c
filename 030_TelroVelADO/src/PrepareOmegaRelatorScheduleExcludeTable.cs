/*
 * Builds the schedule exclusion table, whose rows belong to a VALNEVO_OMEGA_RELATOR row via
 * MOTHER_UUID, and hands the schema, the table name and the ordered DDL to the base class.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaRelatorScheduleExcludeTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorScheduleExcludeTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the bare name "OmegaRelatorScheduleExcludeTable".
            return typeof(OmegaRelatorScheduleExcludeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // START_TIME and END_TIME are text capped at 8 characters, so a 9-character string
            // fails on insert under SQL Server's default settings; CALENDAR may be null, but RANK
            // may not.
            return new List<string>()
                {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[END_TIME] [nvarchar](8) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORSCHEDULEEXCLUDE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_RELATOR] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORSCHEDULEEXCLUDE_OMEGARELATOR_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE] ([MOTHER_UUID] ASC)
"
                }.ToArray();
        }
    }
}
