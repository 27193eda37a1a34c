/*
 * Provides the DDL for schedule exclusion rows owned by a relator row, each with an optional
 * CALENDAR, a required RANK, and START_TIME and END_TIME strings of at most 8 characters.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRelatorScheduleExcludeTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorScheduleExcludeTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorScheduleExcludeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key means VALNEVO_OMEGA_RELATOR must exist before this table is created,
            // and deleting a relator cascades to its exclusions. The schema sets no ordering rule
            // between START_TIME and END_TIME. The MOTHER_UUID index is not unique and comes after
            // the table.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[END_TIME] [nvarchar](8) NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGARELATORSCHEDULEEXCLUDE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_D1A0BC28-74DB-5529-B7DC-D604EF366EDB] ON [VALNEVO_OMEGA_RELATOR_SCHEDULE_EXCLUDE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
