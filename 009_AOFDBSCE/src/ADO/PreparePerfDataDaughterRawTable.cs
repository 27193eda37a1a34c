/*
 * Creates the raw metric table, whose rows belong to a PELVATRA_FORECASTER_PRD_MOTHER row.
 * GetCreationScript returns the table, a cascading foreign key and two indexes, and
 * GetSchemaCheckObjectName returns the PerfDataDaughterRawTable type name.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PreparePerfDataDaughterRawTable : PrepareSqlTables
    {
        public PreparePerfDataDaughterRawTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_PRD_DAUGHTER_RAW") { }

        public override string GetSchemaCheckObjectName() { return typeof(PerfDataDaughterRawTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // SQL Server assigns ID, starting at 1 and rising by 1 per insert, so inserts leave it
            // out. As a bigint, it can go past int's limit of 2,147,483,647.
            list.Add(@"
CREATE TABLE [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW](
    [ID] [bigint] IDENTITY(1, 1) PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[METRIC] [float] NOT NULL,
	[SNAP_TIME_UTC] [datetime] NOT NULL
)
");

            list.Add(@"
ALTER TABLE [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ADD CONSTRAINT [FK_AOF_PERFDATADAUGHTERRAW_PERFDATAMOTHER_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_PRD_MOTHER] ([UUID])
ON DELETE CASCADE
");

            list.Add(@"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ([MOTHER_UUID] ASC)
");

            // Lets range filters on SNAP_TIME_UTC seek instead of scanning.
            list.Add(@"
CREATE INDEX [IX_SNAP_TIME] ON [PELVATRA_FORECASTER_PRD_DAUGHTER_RAW] ([SNAP_TIME_UTC] ASC)
");

            return list.ToArray();
        }
    }
}
