/*
 * Gives PrepareSqlTables the name, schema-check type name and creation SQL of a per-report column
 * table. Each of its rows belongs to one VALNEVO_OMEGA_REPORT row through MOTHER_UUID.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaReportColumnTable : PrepareSqlTables
	{
		public PrepareOmegaReportColumnTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_REPORT_COLUMN") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaReportColumnTable).Name;
		}
		
		protected override string[] GetCreationScript()
		{
			// VALNEVO_OMEGA_REPORT must exist before this runs, because of the foreign key, and
			// deleting a report cascades to its columns. THRESHOLD_VALUE is required even though
			// THRESHOLD_LESS_THAN may be NULL.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_COLUMN](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[HIDE] [bit] NOT NULL,
	[REMOVE_HTML_TAG] [bit] NOT NULL,
	[COLUMN_HEADER_TEXT] [nvarchar](256) NULL,
	[WIDTH] [float] NULL,
	[COLUMN_DISPLAY_FORMAT] [nvarchar](256) NULL,
	[THRESHOLD_LESS_THAN] [bit] NULL,
	[THRESHOLD_VALUE] [float] NOT NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAREPORTCOLUMN_OMEGAREPORT_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_REPORT] ([UUID])
	ON DELETE CASCADE
)
",
				@"
CREATE INDEX [MOTHER_UUID_1A0E067E-D345-4C8A-81BA-120104D598E9] ON [VALNEVO_OMEGA_REPORT_COLUMN] ([MOTHER_UUID] ASC)
"
			}.ToArray();
		}
	}
}
