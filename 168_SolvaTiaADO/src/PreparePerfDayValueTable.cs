/*
 * Declares the table of per-day aggregate rows, each tied by MOTHER_UUID to a row of the
 * performance-value mother table, and an index on that key. The inherited table-preparation logic
 * consumes these through the two overrides.
 */
using RalriTor;
using NorveNex.Models;
using SolvaTia.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolvaTia.ADO
{
    public class PreparePerfDayValueTable : Common.PrepareSqlTables
    {
        public PreparePerfDayValueTable(String connectionString) : base(connectionString, null, "VALNEVO_SIEM_PERF_DAY_VALUE")
        {
        }

        /// <summary>
        /// Returns the simple name of the PerfDayValueTable type, not the SQL table name passed to
        /// the base constructor.
        /// </summary>
        public override String GetSchemaCheckObjectName()
        {
            return typeof(PerfDayValueTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The table comes first and the index second, since the index needs the table to
            // exist. The foreign key also needs VALNEVO_SIEM_PERF_VALUE_MOTHER to be created
            // already, and deleting a mother row cascades to these rows.
            return new List<String>
            {
@"
CREATE TABLE [VALNEVO_SIEM_PERF_DAY_VALUE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[DATE_UTC] [datetime] NOT NULL,
	[TOTAL] [int] NOT NULL,
	[AVERVAL] [float] NOT NULL,
	[MAXVAL] [float] NOT NULL,
	[MINVAL] [float] NOT NULL,
	[LASTVAL] [float] NOT NULL,
	[WORKHOURS_TOTAL] [int] NOT NULL,
	[WORKHOURS_AVERVAL] [float] NOT NULL,
	[WORKHOURS_MAXVAL] [float] NOT NULL,
	[WORKHOURS_MINVAL] [float] NOT NULL,
	[WORKHOURS_LASTVAL] [float] NOT NULL,
	[OFFHOURS_TOTAL] [int] NOT NULL,
	[OFFHOURS_AVERVAL] [float] NOT NULL,
	[OFFHOURS_MAXVAL] [float] NOT NULL,
	[OFFHOURS_MINVAL] [float] NOT NULL,
	[OFFHOURS_LASTVAL] [float] NOT NULL,
	[LAST_DATA_POINT_UTC] [datetime] NOT NULL,

	CONSTRAINT [FK_ARGENTSIEM_PERFDAYVALUE_PERFVALUE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_SIEM_PERF_VALUE_MOTHER] ([UUID])
	ON DELETE CASCADE
)
",
@"
CREATE INDEX [MOTHER_UUID_AC14D76D-D39D-4FA3-96CF-88EA75BEFF53] ON [VALNEVO_SIEM_PERF_DAY_VALUE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
