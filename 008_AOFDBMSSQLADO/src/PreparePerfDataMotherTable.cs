/*
 * Defines the SQL Server table of performance data series. Each row names a machine, object,
 * counter and optional instance, and can hold the series' first and last snapshot times, a count,
 * and average, maximum, minimum and last values. The constructor passes the connection string,
 * schema and table name to PrepareSqlTables. GetCreationScript returns the table DDL and an index
 * on MACHINE.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_MSSQL.Common;

namespace AOF_DB_MSSQL.ADO
{
    public class PreparePerfDataMotherTable : PrepareSqlTables
    {
        public PreparePerfDataMotherTable(string connectionString)
            : base(connectionString, "dbo", "PELVATRA_FORECASTER_PRD_MOTHER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(PerfDataMotherTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var scripts = new List<string>();
            scripts.Add(
@"
CREATE TABLE [dbo].[PELVATRA_FORECASTER_PRD_MOTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PORT] [nvarchar](256) NULL,
	[OBJECT] [nvarchar](256) NOT NULL,
	[COUNTER] [nvarchar](256) NOT NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[VENDOR] [nvarchar](256) NULL,
	[START_SNAP_TIME_UTC] [datetime2](7) NULL,
	[END_SNAP_TIME_UTC] [datetime2](7) NULL,
	[TOTAL] [int] NULL,
	[AVERVAL] [float] NULL,
	[MAXVAL] [float] NULL,
	[MINVAL] [float] NULL,
	[LASTVAL] [float] NULL
)
");
            // This index is not unique, so a machine can have many rows, one per counter and
            // instance, for example.
            scripts.Add(
@"
CREATE INDEX [IX_NAME] ON [dbo].[PELVATRA_FORECASTER_PRD_MOTHER] ([MACHINE] ASC)
"
);
            return scripts.ToArray();
        }
    }
}
