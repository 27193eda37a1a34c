/*
 * Gives PrepareSqlTables the name, schema-check type name and creation SQL of a performance
 * counter selection table. Each row belongs to one VALNEVO_OMEGA_REPORT row. The table is named
 * VALNEVO_OMEGA_REPORT_PERF_OBJECT, while the schema-check name is OmegaReportPerfTable.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaReportPerfTable : PrepareSqlTables
	{
		public PrepareOmegaReportPerfTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_REPORT_PERF_OBJECT") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaReportPerfTable).Name;
		}
		
		protected override string[] GetCreationScript()
		{
			// PERF_OBJECT, PERF_COUNTER, USE_REGEX and EXCLUDED are required, while SCALE,
			// THRESHOLD and the FILTER columns may be NULL. The report table must exist first, and
			// deleting a report cascades to these rows.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_PERF_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[PERF_OBJECT] [nvarchar](256) NOT NULL,
	[PERF_COUNTER] [nvarchar](256) NOT NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[USE_REGEX] [bit] NOT NULL,
	[EXCLUDED] [bit] NOT NULL,
	[SCALE] [int] NULL,
	[THRESHOLD] [int] NULL,
	[FILTER_UPPER] [bit] NULL,
	[FILTER_VALUE] [int] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTPERF_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT] ([UUID])
	ON DELETE CASCADE
)
",
				@"
CREATE INDEX [MOTHER_UUID_CC91A33C-2919-4E02-9BB3-C0DD7A247F55] ON [VALNEVO_OMEGA_REPORT_PERF_OBJECT] ([MOTHER_UUID] ASC)
"
			}.ToArray();
		}
	}
}
