/*
 * Supplies PrepareSqlTables with what it needs for the VALNEVO_OMEGA_RELATOR_SCHEDULE table: the
 * table name through the constructor, the model class name for the schema check, and the creation
 * DDL. Each row hangs off a VALNEVO_OMEGA_RELATOR row through MOTHER_UUID and is deleted with it
 * by ON DELETE CASCADE, so the parent table must already exist when this script runs.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRelatorScheduleTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorScheduleTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_SCHEDULE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorScheduleTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The index statement comes after the table it needs.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_SCHEDULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[DYNAMIC] [bit] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGARELATORSCHEDULE_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_3CC21649-4F96-504B-B2C3-E348BB1A32CD] ON [VALNEVO_OMEGA_RELATOR_SCHEDULE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
