/*
 * Creates the performance data mother table, the parent of the raw daughter rows.
 * GetCreationScript returns the table and a non-unique index on MACHINE, and
 * GetSchemaCheckObjectName returns the PerfDataMotherTable type name.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PreparePerfDataMotherTable : PrepareSqlTables
    {
        public PreparePerfDataMotherTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_PRD_MOTHER") { }

        public override string GetSchemaCheckObjectName() { return typeof(PerfDataMotherTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // This table has no foreign keys of its own; the daughter raw table points its
            // MOTHER_UUID at this table's UUID.
            list.Add(@"
CREATE TABLE [PELVATRA_FORECASTER_PRD_MOTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PORT] [nvarchar](256) NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[START_SNAP_TIME_UTC] [datetime] NULL,
	[END_SNAP_TIME_UTC] [datetime] NULL,
	[TOTAL] [int] NULL,
	[AVERVAL] [float] NULL,
	[MAXVAL] [float] NULL,
	[MINVAL] [float] NULL,
	[LASTVAL] [float] NULL
)
");

            // The index is not unique, so any number of rows may share a MACHINE value, and it
            // speeds lookups by MACHINE alone.
            list.Add(@"
CREATE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_PRD_MOTHER] ([MACHINE] ASC)
");

            return list.ToArray();
        }
    }
}
